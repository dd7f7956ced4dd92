/// <summary>
/// Axis selector with None at 0 and Any at 4, with X, Y and Z between them.
/// </summary>
public enum Axis
{
	None,
	X,
	Y,
	Z,
	Any
}
