/// <summary>
/// State of the battle bar animation. None is 0: the darken bars stay full and nothing advances.
/// </summary>
public enum UiBattleAnimationState
{
	None,
	FillingDarkenBars,
	FlashingValues
}
