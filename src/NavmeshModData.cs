/*
 * Holds navmesh vertex positions and triangle indices for serialization.
 */
using UnityEngine.AI;
using UnityEngine;

[System.Serializable]
public class NavmeshModData
{
	public Vector3[] Vertices;
	public int[] Triangles = new int[2000];

	public NavmeshModData()
	{

	}
}
