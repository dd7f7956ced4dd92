/*
 * Reports whether any navmesh area has a point within the given distance of a position.
 */
using UnityEngine;
using UnityEngine.AI;

public static class NavmeshUtility {

	public static bool CheckIfPositionIsOnNavmesh(Vector3 pos, float tolerance)
	{
		NavMeshHit hit;
		return NavMesh.SamplePosition(pos, out hit, tolerance, NavMesh.AllAreas);
	}
}
