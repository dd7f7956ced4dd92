/// <summary>
/// Block directions with None at 0 and Shield last at 4.
/// </summary>
public enum BlockDirection
{
	None,
	Center,
	Left,
	Right,
	Shield
}
