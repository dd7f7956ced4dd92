/// <summary>
/// Equipment prefab kinds: ten weapon and shield entries, then seven body parts for each armour
/// weight. Each armour block keeps the same part order, so the Medium part is the Light part plus 7
/// and the Heavy part is the Light part plus 14. For example, LightChest is 12, MediumChest 19 and
/// HeavyChest 26.
/// </summary>
public enum EquipmentPrefabType
{
	//order is important - same as in HumanoidAppearance.WeaponType + HumanoidAppearance.ArmorType.BodyPart
	OneHandedSword,
	OneHandedAxe,
	OneHandedMace,
	OneHandedSpear,
	TwoHandedSword,
	TwoHandedAxe,
	TwoHandedMace,
	TwoHandedSpear,
	Bow,
	Shield,

	LightHelmet,
	LightShoulders,
	LightChest,
	LightGloves,
	LightBelt,
	LightLegs,
	LightBoots,

	MediumHelmet,
	MediumShoulders,
	MediumChest,
	MediumGloves,
	MediumBelt,
	MediumLegs,
	MediumBoots,

	HeavyHelmet,
	HeavyShoulders,
	HeavyChest,
	HeavyGloves,
	HeavyBelt,
	HeavyLegs,
	HeavyBoots,
}
