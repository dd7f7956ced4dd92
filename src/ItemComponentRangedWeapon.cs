/*
 * Ranged weapon item component holding a Damage value that defaults to 15.
 */
using System;

[Serializable]
public class ItemComponentRangedWeapon : ItemComponentBase
{
	public float Damage = 15f;

	public ItemComponentRangedWeapon(ItemComponentType type) : base(type)
	{
	}

	public ItemComponentRangedWeapon()
	{
	}
}
