/// <summary>
/// Kind of weapon held; AnimatorMisc maps each to the animator's weapon set.
/// </summary>
public enum WeaponType
{
    None,
    OneHandedSword,
    OneHandedAxe,
    OneHandedMace,
    OneHandedHammer,
    OneHandedSpear,
    Bow,
    Knife,
    TwoHandedHammer,
    Bardiche,
    TwoHandedSpear,
    TwoHandedSword,
}
