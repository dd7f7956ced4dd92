/*
 * Item component that is always usable; it holds a demolish time and the item id and amount that
 * follow it.
 */
using System;

[Serializable]
public class ItemComponentDemolish : ItemComponentBase
{
	public float DemolishTime = 10f;
	public int NextItemId = 3;
	public int NextItemAmount = 1;
	public ItemComponentDemolish()
	{
	}

	public ItemComponentDemolish(ItemComponentType type) : base(type)
	{
	}

	public override bool CanBeUsed(int itemId, Character character)
	{
		return true;
	}
}
