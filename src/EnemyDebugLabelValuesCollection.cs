/*
 * Settings for one debug text label: text, offset and bold flag.
 */
using UnityEngine;

public class EnemyDebugLabelValuesCollection
{
	public string Value;

	public Vector3 Offset;

	public bool Bold;
}
