/// <summary>
/// Direction of motion: left or right, up or down.
/// </summary>
public enum MIDirection
{
	LeftToRight,
	RightToLeft,
	UpToDown,
	DownToUp
}
