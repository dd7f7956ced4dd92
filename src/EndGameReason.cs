/// <summary>
/// Why a game ended: one win and three loss conditions.
/// </summary>
public enum EndGameReason
{
	Win,
	LoseCharactersDied,
	LoseSoldiersDied,
	LoseBastionLossPoints
}
