/// <summary>
/// Attack directions with None at zero; Animal0 and Animal1 are 7 and 8.
/// </summary>
public enum AttackDirection
{
	None,
	Overhead,
	LeftToRight,
	RightToLeft,
	Stab,
	Kick,
	BodyHit,
	Animal0,
	Animal1
}
