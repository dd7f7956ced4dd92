using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
///     Base class for UiWaypointEnemyLabel, UiMoveFromWaypoint, UiMoveToWaypoint - label items with NPC assigned names or waypoint IDs
/// </summary>
public class UiWaypointLabelItem : UiLabelItem
{
    /// <summary>
    /// The waypoint whose property panel contains this item.
    /// </summary>
    protected WaypointSpeaker _selectedSpeaker;

    /// <summary>
    /// No-op here; subclasses remove their own link.
    /// </summary>
    public virtual void DeleteClick() { }
}
