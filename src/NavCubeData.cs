/*
 * Captures a GameObject's world position, rotation and accumulated scale in Siege types for
 * saving.
 */
using UnityEngine;

[System.Serializable]
public class NavCubeData
{
	public SiegeVector3 Position;
	public SiegeQuaternion Rotation;
	public SiegeVector3 Scale;

	public NavCubeData()
	{

	}

	public NavCubeData(GameObject go)
	{
		Position = go.transform.position.ToSiegeVector3();
		Rotation = go.transform.rotation.ToSiegeQuatenion();
		Scale = GetProperScale(go);
	}

	/// <summary>
	/// Multiplies localScale component-wise by each ancestor's localScale up to the root, e.g.
	/// local (2,1,1) under a parent of (3,3,3) gives (6,3,3); rotations along the chain are not
	/// taken into account.
	/// </summary>
	private SiegeVector3 GetProperScale(GameObject go)
	{
		Vector3 scale = go.transform.localScale;

		Transform parentTr = go.transform.parent;
		while (parentTr != null)
		{
			Vector3 parentScale = parentTr.localScale;
			scale = new Vector3(scale.x * parentScale.x, scale.y * parentScale.y, scale.z * parentScale.z);
			parentTr = parentTr.parent;
		}

		return scale.ToSiegeVector3();
	}
}
