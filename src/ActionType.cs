/// <summary>
/// Four action modes with implicit values 0 through 3, starting at Init.
/// </summary>
public enum ActionType
{
	Init,
	Fight,
	RunAway,
	Passive
}
