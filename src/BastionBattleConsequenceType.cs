/// <summary>
/// Battle outcomes ordered from BigVictory at 0 down to BigLoss at 3.
/// </summary>
public enum BastionBattleConsequenceType
{
	BigVictory,
	SmallVictory,
	SmallLoss,
	BigLoss
}
