/*
 * Melee weapon item component holding Damage (default 10) and AssasinateHealthTake (default 30).
 */
using System;

[Serializable]
public class ItemComponentMeleeWeapon : ItemComponentBase
{
	public float Damage = 10f;
	public float AssasinateHealthTake = 30f;

	public ItemComponentMeleeWeapon()
	{
	}

	public ItemComponentMeleeWeapon(ItemComponentType type) : base(type)
	{
	}
}
