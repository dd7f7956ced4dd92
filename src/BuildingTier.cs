/// <summary>
/// Tiers start at I = 1, so X is 10 and default(BuildingTier), which is 0, names no member.
/// </summary>
public enum BuildingTier
{
	I = 1,
	II,
	III,
	IV,
	V,
	VI,
	VII,
	VIII,
	IX,
	X
}
