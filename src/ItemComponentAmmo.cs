/*
 * Ammunition item component holding a flat damage bonus; ToString shows it as "Bonus Damage: N".
 */
using System;

[Serializable]
public class ItemComponentAmmo : ItemComponentBase
{
	public float BonusDamage;

	public ItemComponentAmmo(ItemComponentType type) : base(type)
	{
	}

	public ItemComponentAmmo()
	{
	}

	public override string ToString()
	{
		return $"Bonus Damage: {BonusDamage}";
	}
}
