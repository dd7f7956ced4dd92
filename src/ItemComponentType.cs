/// <summary>
/// Item component kinds. None is -1, so Demolish is 0 and Resistant is 13.
/// </summary>
public enum ItemComponentType
{
	None = -1,
	Demolish,
	Drink,
	Food,
	HealSickness,
	HealWounds,
	MeleeWeapon,
	RangedWeapon,
	Rotting,
	Light,
	Resource,
	AddSicnkess,
	Ammo,
	InHand,
	Resistant
}
