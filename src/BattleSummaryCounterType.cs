/// <summary>
/// Four battle-summary counters valued 0 to 3.
/// </summary>
public enum BattleSummaryCounterType
{
	SoldiersDeaths,
	SoldiersWounds,
	WallsDamage,
	MoraleChange
}
