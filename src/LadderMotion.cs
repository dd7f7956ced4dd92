/// <summary>
/// Ladder state: not climbing, climbing up, idle on the ladder, or climbing down.
/// </summary>
public enum LadderMotion
{
	NotClimbing,
	ClimbingUp,
	IdleOnTheLadder,
	ClimbingDown
}
