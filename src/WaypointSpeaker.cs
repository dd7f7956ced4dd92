/*
 * Editor object for one enemy waypoint. It copies moves and rotations into its WaypointBaseData
 * and keeps a layer bitmask for each waypoint. It notifies the waypoints editor controller on
 * selection, deletion and copying. Init attaches the data and the EnemyWaypoint, which the
 * position, name and layer methods read directly. Start adds a NavMeshAgent and leaves it
 * disabled.
 */
using System.Collections.Generic;
using static EditorSTF;
using UnityEngine;
using UnityEngine.AI;

public class WaypointSpeaker : ObjectSpeaker
{
	public WaypointBaseData WaypointBaseData;
	public EnemyWaypoint EnemyWaypoint;
	public Material DefaultMaterial;
	public Material SelectedMaterial;

	[HideInInspector]
	public NavMeshAgent Agent;

    public override Axis AvailableRotateAxis
    {
        get
        {
            return Axis.Y;
        }
    }

    void Start ()
	{
		DefaultMaterial = EditorSTF.WaypointsEditorController.DefaultWaypointMaterial;
		SelectedMaterial = EditorSTF.WaypointsEditorController.SelectedWaypointMaterial;

		Agent = gameObject.AddComponent<NavMeshAgent>();
		Agent.enabled = false;
	}

	protected override void UpdateData(Quaternion quaternion)
	{
		if (WaypointBaseData != null)
		{
			// Only the Euler angles are stored, and GetRotation rebuilds the quaternion from them.
			WaypointBaseData.Rotation = quaternion.eulerAngles.ToSiegeVector3();
		}
	}

	public override string GetNameToDisplay()
	{
		return string.Format("Waypoint - {0}",WaypointBaseData.Id);
	}

	protected override void UpdateData(Vector3 position)
	{
		if (WaypointBaseData != null)
		{
			WaypointBaseData.Position = position.ToSiegeVector3();
		}
	}

	public override void CopyAndSpawnObject()
	{
		WaypointBaseData newWaypointBaseData = new WaypointBaseData(WaypointBaseData);
		WaypointSpeaker newWaypoint = MainController.ObjectsEditorController.AddNewWaypoint(newWaypointBaseData);
		newWaypoint.IsTemplateObject = true;

		// Every waypoint that leads to this one also gets the copy as a next waypoint, so paths
		// through the original also branch to the copy.
		List<WaypointSpeaker> connectedWaypointSpeakers = EditorSTF.WaypointsEditorController.GetSpeakersConnectedTo(this);

		for (int i = 0; i < connectedWaypointSpeakers.Count; i++)
		{
			connectedWaypointSpeakers[i].WaypointBaseData.AddNextWaypoint(newWaypoint.WaypointBaseData.Id);
		}

		MoveBuildingController.StartMovingObject(newWaypoint);
	}

	public void Init(WaypointBaseData waypointBaseData, EnemyWaypoint enemyWaypoint)
	{
		EnemyWaypoint = enemyWaypoint;
		WaypointBaseData = waypointBaseData;
		EnemyWaypoint.Id = waypointBaseData.Id;
		ObjectBaseData = null;
		SetChildrenNonStatic();
	}

	public override void OnObjectSelected()
	{
		base.OnObjectSelected();
		EditorSTF.WaypointsEditorController.SelectSpeaker(this);
	}

	public override void OnObjectUnselected()
	{
		base.OnObjectUnselected();
		SetDefaultHighlight();
		EditorSTF.WaypointsEditorController.UnselectSpeaker(this);
	}

	public override SiegeVector3 GetPosition()
	{
		return WaypointBaseData.Position;
	}

	public override SiegeQuaternion GetRotation()
	{
		return Quaternion.Euler(WaypointBaseData.Rotation.ToVector3()).ToSiegeQuatenion();
	}

	public override void Delete ()
	{
		base.Delete();
		MainController.ObjectsEditorController.RemoveWaypoint(this);
		EditorSTF.WaypointsEditorController.RefreshConnectionLines();
	}

	public bool ContainsNextWaypoint(int id)
	{
		for (int i = 0; i < WaypointBaseData.NextWaypoints.Count; i++)
		{
			if (WaypointBaseData.NextWaypoints[i].Id == id)
			{
				return true;
			}
		}
		return false;
	}

	public override int SetLayer(int layerIndex, bool state)
	{
		int backupLayerMask = WaypointBaseData.LayerMask;

		if (state == true)
		{
			// Sets or clears bit layerIndex; for example, mask 0b0101 with layer 1 set becomes
			// 0b0111.
			WaypointBaseData.LayerMask |= 1 << layerIndex;
		}
		else
		{
			WaypointBaseData.LayerMask &= ~(1 << layerIndex);
		}

		// A waypoint must stay on at least one layer: clearing the last bit plays the error sound
		// and restores the old mask.
		if (WaypointBaseData.LayerMask == 0)
		{
			StaticTagFinder.AudioController.PlayErrorSound();
			WaypointBaseData.LayerMask = backupLayerMask;
		}

		RefreshDisabledByLayerMaskState();

		return WaypointBaseData != null ? WaypointBaseData.LayerMask : 0b00011111;
	}

	public override bool IsOnLayer (int layerIndex)
	{
		// True when bit layerIndex is set; for example, mask 0b0110 gives true for layers 1 and 2.
		return (WaypointBaseData.LayerMask & (1 << layerIndex)) != 0;
	}
}
