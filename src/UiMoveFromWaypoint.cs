/*
 * Row for a waypoint linked to the selected one. Deleting it resets the row waypoint's highlight
 * and removes the selected waypoint's id from that waypoint through RemoveNextWaypoint.
 */
using TMPro;
using UnityEngine;

public class UiMoveFromWaypoint : UiMoveWaypoint
{
	public virtual void Init(WaypointSpeaker speaker, WaypointSpeaker selectedSpeaker)
	{
		_selectedSpeaker = selectedSpeaker;
		_labelSpeaker = speaker;
		UpdateValues();
	}

	public override void UpdateValues() {
		Name.text = string.Format("Wp [{0}]", _labelWaypointSpeaker.WaypointBaseData.Id);
	}

	public override void DeleteClick()
	{
		base.DeleteClick();
		_labelSpeaker.SetDefaultHighlight();
		EditorSTF.WaypointsEditorController.RemoveNextWaypoint(_labelWaypointSpeaker, _selectedSpeaker.WaypointBaseData.Id);
	}
}
