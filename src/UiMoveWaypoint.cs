/*
 * A row for one waypoint link. Init stores the selected speaker, the target waypoint and the end
 * speaker, which becomes the row's label speaker. A click clears every selection, selects only
 * that end speaker and refreshes the properties panel.
 */
using static EditorSTF;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class UiMoveWaypoint : UiWaypointLabelItem
{
    protected ChanceWaypoint _waypoint;

    protected WaypointSpeaker _labelWaypointSpeaker => (WaypointSpeaker)_labelSpeaker;

    public virtual void Init(WaypointSpeaker selectedSpeaker, WaypointSpeaker endSpeaker, ChanceWaypoint waypoint)
    {
        _selectedSpeaker = selectedSpeaker;
        _waypoint = waypoint;
        _labelSpeaker = endSpeaker;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();
        _labelSpeaker.IsSelected = true;

        EditorSTF.UiEditorManager.UiPropertiesPanel.Refresh(true);
    }

}
