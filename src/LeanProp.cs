/// <summary>
/// Property a tween drives: position, a single axis, scale or colour.
/// </summary>
public enum LeanProp
{
	position,
	localPosition,
	x,
	y,
	z,
	localX,
	localY,
	localZ,
	scale,
	color,
}
