/// <summary>
/// Notification kinds valued 0 to 23. Values 0 to 11 run outcome by outcome, with three targets
/// each, and 12 to 15 hold the four enemy outcomes. Inserting a member shifts every later value.
/// </summary>
public enum BastionNotificationType
{
	BattleTickBigVictorySoldiers,
	BattleTickBigVictoryArmament,
	BattleTickBigVictoryFortifications,
	BattleTickSmallVictorySoldiers,
	BattleTickSmallVictoryArmament,
	BattleTickSmallVictoryFortifications,
	BattleTickSmallDefeatSoldiers,
	BattleTickSmallDefeatArmament,
	BattleTickSmallDefeatFortifications,
	BattleTickBigDefeatSoldiers,
	BattleTickBigDefeatArmament,
	BattleTickBigDefeatFortifications,
	BattleTickBigVictoryEnemy,
	BattleTickSmallVictoryEnemy,
	BattleTickSmallDefeatEnemy,
	BattleTickBigDefeatEnemy,
	BattleHasStarted,
	BattleHasStartedSiegeEngines,
	BattleNotEnoughSoldiers,
	TrebuchetShotVeryEffective,
	TrebuchetShotEffective,
	TrebuchetShotNotEffective,
	BattleTickEnemyFled,
	BastionMoraleLost
}
