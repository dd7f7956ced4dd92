/*
 * Wraps Unity NavMesh queries and baking. Static helpers snap points onto the navmesh, optionally
 * requiring a complete path from a source point. They also measure paths and skip redundant agent
 * destination updates. Instance methods rebuild surfaces, switch between the main surface and a
 * cubes surface, and export or import the triangulation as XML under the persistent data path. All
 * calls share static scratch objects (ray, hits, test path), so each query overwrites the results
 * of the previous one.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.AI;

/// <summary> Used to (re)build Navmesh after you change the level. It is using the new Navmesh system for 2019.
/// The navmesh is included as a prefab and is standing still, never changing. (Except when using it for debug purposes). 
/// </summary>
public class NavmeshController : MonoBehaviour
{
	public bool EnableCastleLoading;
	public bool DynamicNavmesh;
	public NavMeshSurface NavMeshSurface;
	[HideInInspector]
	public NavMeshSurface NavMeshCubes;
	/// <summary>
	/// CalculateGeometry recomputes this only when NavMeshObstacleNotify flags a change.
	/// BakeNavmesh resets it to an empty triangulation.
	/// </summary>
	private static NavMeshTriangulation _triangulation;

	private static Ray _ray;
	private static NavMeshHit _navHit;
	private static RaycastHit _rayHit;
	private static NavMeshPath _testPath;

	public void BakeNavmesh()
	{
		if (DynamicNavmesh)
		{
			NavMeshSurface.BuildNavMesh();
			_triangulation = new NavMeshTriangulation(); //refreshing after baking
		}
	}
	/// <summary>
	/// Uses a zero source, so no path check is made. If nothing is found, the destination comes
	/// back unchanged.
	/// </summary>
	public static Vector3 GetClosestPoint(Vector3 destination)
	{
		Vector3 targetPos;
		GetClosestPoint(destination, Vector3.zero, out targetPos);
		return targetPos;
	}

	/// <summary>
	/// A zero sourcePos means no source, so the path check is skipped. This means the world origin
	/// cannot act as a real source.
	/// </summary>
	public static bool GetClosestPoint(Vector3 destination, Vector3 sourcePos, out Vector3 targetPos, int hitRange = 1, bool forceFind = false)
	{
		// The search radius is hitRange + 12. With the default of 1 that gives 13, and tempRange =
		// 169 is the squared limit for the fallback.
		hitRange += 12;
		int tempRange = hitRange * hitRange;

		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
		sw.Start();
		if (_testPath == null)
		{
			_testPath = new NavMeshPath();
		}
		targetPos = destination;
		bool isHit = NavMesh.SamplePosition(destination, out _navHit, hitRange, NavMesh.AllAreas);
		if (isHit)
		{
			if (sourcePos != Vector3.zero)
			{
				NavMesh.CalculatePath(sourcePos, _navHit.position, NavMesh.AllAreas, _testPath);
			}

			// The && binds tighter than the ||. A hit is accepted when there is no source, or when
			// a complete path with corners reaches it.
			if (sourcePos == Vector3.zero || _testPath.status == NavMeshPathStatus.PathComplete && _testPath.corners.Length > 0)
			{
				targetPos = _navHit.position;
				sw.Stop();
				return true;
			}
			else
			{
				isHit = false;
			}
		}

		if (!isHit)
		{
			// The fallback casts straight down from the destination, up to 1000 units, onto
			// terrain and indestructible models, then samples the navmesh near the ground point.
			_ray.origin = destination;
			_ray.direction = Vector3.down;
			if (Physics.Raycast(_ray, out _rayHit, 1000.0f, LayerMasks.TerrainAndIndestructableModels)
					&& NavMesh.SamplePosition(_rayHit.point, out _navHit, hitRange, NavMesh.AllAreas))
			{
				// Comparing squared distances avoids a square root. The accepted point must lie
				// within hitRange (13 by default) of the destination.
				if ((_navHit.position - destination).sqrMagnitude < tempRange)
				{
					if (sourcePos != Vector3.zero)
					{
						NavMesh.CalculatePath(sourcePos, _navHit.position, NavMesh.AllAreas, _testPath);
					}
					if (sourcePos == Vector3.zero || _testPath.status == NavMeshPathStatus.PathComplete && _testPath.corners.Length > 0)
					{
						targetPos = _navHit.position;
						sw.Stop();
						return true;
					}
				}
			}
		}
		// When this returns false, targetPos is still the original destination.
		return false;
	}

	public static void CalculateGeometry()
	{
		if (NavMeshObstacleNotify.NavMeshChanged)
		{
			_triangulation = NavMesh.CalculateTriangulation();
			NavMeshObstacleNotify.NavMeshChanged = false;
		}
	}

	/// <summary>
	/// Adds the surface's data and updates it in place instead of calling BuildNavMesh.
	/// </summary>
	public void BakeNavmeshAsync()
	{
		NavMeshSurface.AddData();
		NavMeshSurface.UpdateNavMesh(NavMeshSurface.navMeshData);
	}

	/// <summary>
	/// The sum is of squared segment lengths. Corners (0,0,0), (3,0,4), (3,0,10) give 25 + 36 = 61.
	/// A path with one corner gives 0. Invalid or corner-less paths return float.MaxValue.
	/// </summary>
	public static float GetPathLength(NavMeshPath path)
	{
		float lng = 0.0f;
		if (path.status != NavMeshPathStatus.PathInvalid && path.corners.Length > 0)
		{
			for (int i = 1; i < path.corners.Length; ++i)
			{
				lng += (path.corners[i - 1] - path.corners[i]).sqrMagnitude;
			}
		}
		else
		{
			lng = float.MaxValue;
		}
		return lng;
	}

	/// <summary>
	/// For performance reasons let's chceck if we still need to change destination to the same as current(it's quite slow if we are not handling it).
	/// </summary>
	public static void SetDestinationIfDifferent(Vector3 targetDestination, NavMeshAgent agent)
	{
		float delta = Vector3.SqrMagnitude(targetDestination - agent.destination);
		// The squared threshold 0.1 means the destination changes only when the new target is more
		// than about 0.316 units from the current one.
		if (Mathf.Abs(delta) > 0.1f) //we should be checking Dest != TargetDest in here, but sqrMagnitude has better performance approach
		{
			agent.SetDestination(targetDestination);
		}
	}

	/// <summary>
	/// Forced path calculation cause we need it. Usefull when save game is loaded
	/// </summary>
	public static void ForcePath(Vector3 targetDestination, NavMeshAgent agent, NavMeshPath path)
	{
		float delta = Vector3.SqrMagnitude(targetDestination - agent.destination);
		if (Mathf.Abs(delta) > 0.1f)
		{
			// Writes the result into the caller's path, starting from the agent's position. It
			// does not set the agent's destination.
			NavMesh.CalculatePath(agent.transform.position, targetDestination, NavMesh.AllAreas, path);
		}
	}

	/// <summary>
	/// Vertices and indices of the current triangulation are packed into NavmeshModData and written
	/// to NavmeshTest/navData.xml.
	/// </summary>
	public void TryExportNavmesh()
	{
		var vertices = NavMesh.CalculateTriangulation().vertices;
		var triangles = NavMesh.CalculateTriangulation().indices;

		NavmeshModData data = new NavmeshModData
		{
			Vertices = vertices,
			Triangles = triangles
		};

		SaveNavmeshToFile(data);
	}

	public void BakeNavCubesAndTerrain()
	{
		// Only the cubes surface is enabled for this build. BakeAllNavMeshSurfaces reverses the
		// switch.
		NavMeshCubes.enabled = true;
		NavMeshSurface.enabled = false;
		NavMeshCubes.BuildNavMesh();
		Debug.Log(NavMeshCubes.layerMask.value);
	}

	public void BakeAllNavMeshSurfaces()
	{
		NavMeshCubes.enabled = false;
		NavMeshSurface.enabled = true;
		NavMeshSurface.BuildNavMesh();
	}

	public void ClearAllNavMeshSurfaces()
	{
		var navMeshSurfaces = FindObjectsOfType<NavMeshSurface>();

		for(int i = 0; i < navMeshSurfaces.Length; i++)
		{
			// Surfaces on any GameObject that has a NavmeshController stay enabled. Every other
			// surface in the scene is disabled.
			if(navMeshSurfaces[i].gameObject.GetComponent<NavmeshController>() == null)
			{
				Debug.Log("Clearing for: " + navMeshSurfaces[i].gameObject.name);
				navMeshSurfaces[i].enabled = false;
			}
		}
	}

	public void TryImportNavmesh()
	{
		NavmeshModData data = null;
		XmlSerializer serializer = new XmlSerializer(typeof(NavmeshModData));
		// Reads the file that SaveNavmeshToFile writes, with DTD processing ignored and no XML
		// resolver. Only the counts are logged.
		StreamReader reader = new StreamReader(Application.persistentDataPath + "/NavmeshTest/navData.xml");
		XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });
		data = (NavmeshModData)serializer.Deserialize(xmlReader);
		reader.Close();

		Debug.LogFormat("Navmesh loaded. vertices: {0}, triangles: {1} ", data.Vertices.Length, data.Triangles.Length);
	}

	private void SaveNavmeshToFile(NavmeshModData navData)
	{
		if (!Directory.Exists(Application.persistentDataPath + "/NavmeshTest"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/NavmeshTest");
		}
		string path = Path.Combine(Application.persistentDataPath, "NavmeshTest");
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		if (SaveToFile(navData, Application.persistentDataPath + "/NavmeshTest/navData.xml"))
		{
			Debug.Log("Navmesh saved");
		}
	}

	/// <summary>
	/// Serialize given data into given file
	/// </summary>
	public bool SaveToFile(NavmeshModData fileData, string filePath)
	{
		if (!Directory.Exists(Application.streamingAssetsPath))
		{
			Directory.CreateDirectory(Application.streamingAssetsPath);
		}

		try
		{
			XmlSerializer ser = new XmlSerializer(typeof(NavmeshModData));
			TextWriter writer = new StreamWriter(filePath);
			ser.Serialize(writer, fileData);
			writer.Close();
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e);
			return false;
		}
		return true;
	}

	public static bool GetPath(NavMeshPath path, Vector3 fromPos, Vector3 toPos, int passableMask)
	{
		// Corners are cleared first, so a failed calculation returns false with no stale corners.
		path.ClearCorners();
		if (!NavMesh.CalculatePath(fromPos, toPos, passableMask, path))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The result comes from GetPathLength, so it is a sum of squared segments, or float.MaxValue
	/// when the path is invalid.
	/// </summary>
	public static float GetDistanceOnNavmesh(Vector3 startPos, Vector3 endPos)
	{
        NavMeshPath path = new NavMeshPath();
        GetPath(path, startPos, endPos, NavMesh.AllAreas);
        return GetPathLength(path);
    }
}
