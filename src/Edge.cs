/// <summary>
/// Rectangle sides and corners. None is -1, so Left starts at 0.
/// </summary>
public enum Edge
{
	None = -1,
	Left,
	Right,
	Top,
	Bottom,
	LeftBottomCorner,
	RightBottomCorner,
	LeftTopCorner,
	RightTopCorner
}
