/*
 * Rotting item component holding a rot time and the item id it changes into.
 */
using System;

[Serializable]
public class ItemComponentRotting : ItemComponentBase
{
	public float RotTime;

	public int ItemIdAfterChange;

	public ItemComponentRotting(ItemComponentType type) : base(type)
	{
	}

	public ItemComponentRotting()
	{
	}
}
