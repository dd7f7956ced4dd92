/// <summary>
/// Morale states from High at 0 down to GameLost at 3.
/// </summary>
public enum BastionMoraleState
{
	High,
	Medium,
	Low,
	GameLost
}
