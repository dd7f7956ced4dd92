/*
 * List entry naming an enemy that starts at a waypoint; it shows the enemy type and id, can unlink
 * the enemy from the waypoint, and centres the view on the enemy when clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
///     Label with name of NPC assigned to some waypoint
/// </summary>
public class UiWaypointEnemyLabel : UiWaypointLabelItem
{
    /// <summary>
    /// The cast fails if Init was given a speaker that is not an EnemyObjectSpeaker.
    /// </summary>
    EnemyObjectSpeaker _enemySpeaker { get { return (EnemyObjectSpeaker) _labelSpeaker; } }

    public void Init(WaypointSpeaker selectedSpeaker, ObjectSpeaker labelSpeaker)
    {
        _selectedSpeaker = selectedSpeaker;
        _labelSpeaker = labelSpeaker;
        UpdateValues();
    }

    public override void UpdateValues()
    {
        Name.text = string.Format("{0} [{1}]", _enemySpeaker.Enemy.EnemyType, _enemySpeaker.EnemyBaseData.Id);
    }

    public override void DeleteClick()
    {
        base.DeleteClick();
        EditorSTF.WaypointsEditorController.RemoveWaypointToEnemy(_enemySpeaker);

        _enemySpeaker.SetDefaultHighlight();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        CenterOnLabelSpeaker();
    }
}
