/*
 * Holds an object's id, position, rotation, scale and layer mask (default 31); RestoreValues
 * overwrites all five from a save row, converting its stored transform values back to Siege types.
 */
using UnityEngine;

[System.Serializable]
public class ObjectBaseData
{
	public int Id;
	public SiegeVector3 Position;
	public SiegeQuaternion Rotation;
	public SiegeVector3 Scale;
	public int LayerMask = 31;

	public ObjectBaseData()
	{

	}

	public void RestoreValues(ObjectBaseDataSaveGameRow row)
	{
		this.Id = row.Id;
		this.LayerMask = row.LayerMask;
		this.Position = row.Position.ToSiegeVector3();
		this.Rotation = row.Rotation.ToSiegeQuaternion();
		this.Scale = row.Scale.ToSiegeVector3();
	}
}
