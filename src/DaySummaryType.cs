/// <summary>
/// Kind of day summary, from a calm day to battles and deaths.
/// </summary>
public enum DaySummaryType
{
	Calm,
	Battle,
	IncomingBattle,
	BattleHistory,
	AlertLevelRaised,
	CharacterDied,
	ScavengeKill
}
