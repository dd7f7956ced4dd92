/// <summary>
/// Alert levels; None is -1, so ZeroLevel through FourthLevel take 0 to 4.
/// </summary>
public enum AlertLevel
{
	None = -1,
	ZeroLevel,
	FirstLevel,
	SecondLevel,
	ThirdLevel,
	FourthLevel
}
