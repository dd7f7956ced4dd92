/*
 * Per-enemy debug record: the enemy and its overlay objects keyed by type.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyDebugValues
{
	public EnemyAi EnemyAi;

	public Dictionary<EnemyDebugCircleTypes, GameObject> Debugs = new Dictionary<EnemyDebugCircleTypes, GameObject>();
}
