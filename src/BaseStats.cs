/// <summary>
/// Character stat identifiers: None at 0, then Hunger through LongTermMorale as 1 to 8.
/// </summary>
public enum BaseStats
{
	None,
	Hunger,
	Thirst,
	Fatigue,
	HitPoints,
	Morale,
	Health,
	Stamina,
	LongTermMorale
}
