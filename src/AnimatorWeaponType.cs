/// <summary>
/// Weapon stances valued 0 to 9 in order; SHIELDUSER is set apart at 15.
/// </summary>
public enum AnimatorWeaponType
{
	Unarmed,
	OneHanded,
	OneHandedShield,
	TwoHandedAxe,
	TwoHandedSword,
	Bow,
	Dagger,
	DaggerWithShield,
	FistsArmed,
	FistWithShield,
	SHIELDUSER = 15
}
