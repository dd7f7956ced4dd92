/*
 * Settings for one debug sight circle: range, arc start and span, offset, color.
 */
using UnityEngine;

public class EnemyDebugCircleValuesCollection
{
	public float Range;

	public int StartAngle;

	public int Angle;

	public Vector3 Offset;

	public Color Color;
}
