/// <summary>
/// Battle progression states, from None at 0 through AllBattlesFinished at 4.
/// </summary>
public enum BattleState
{
	None,
	IncomingFirstBattle,
	FirstBattleStarted,
	OngoingBattle,
	AllBattlesFinished
}
