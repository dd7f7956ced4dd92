/// <summary>
/// Interaction speeds: default, slowed or critically slowed.
/// </summary>
public enum InteractionSpeedType
{
	Default,
	Slowed,
	CriticallySlowed
}
