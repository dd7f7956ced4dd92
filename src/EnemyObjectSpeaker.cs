/*
 * Binds an editor-scene enemy object to its EnemyBaseData record. Gizmo moves and rotations are
 * written back into that record, and position, rotation, display name, layer membership and the
 * enemy's first waypoints are read from or edited in it. Init must run before most other members,
 * because they dereference EnemyBaseData without a null check. Selection, unselection and deletion
 * run the base class first and then pass the speaker on to the enemy, waypoint and object editor
 * controllers.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

public class EnemyObjectSpeaker : ObjectSpeaker
{
    public EnemyAi Enemy;
    public EnemyBaseData EnemyBaseData;
    /// <summary>
    /// Restricts rotation of enemies to the Y axis.
    /// </summary>
    public override Axis AvailableRotateAxis => Axis.Y;

    protected override void UpdateData(Quaternion quaternion)
    {
        if (EnemyBaseData != null)
            EnemyBaseData.Rotation = quaternion.eulerAngles.ToSiegeVector3();
    }

    protected override void UpdateData(Vector3 position)
    {
        if (EnemyBaseData != null)
            EnemyBaseData.Position = position.ToSiegeVector3();
    }

    public override string GetNameToDisplay()
    {
        StringBuilder builder = new StringBuilder();
        // Builds one column per alert level: the level's index if it is set, otherwise a blank,
        // each followed by two spaces. Example: levels {true, false, true} give "0", then five
        // spaces, then "2" and two trailing spaces.
        for (int i = 0; i < EnemyBaseData.AlertLevels.Length; i++)
        {
            builder.Append(EnemyBaseData.AlertLevels[i] ? i.ToString() : " ");
            builder.Append(' ', 2);
        }

        string alertLevelsString = builder.ToString();

        return $"[{EnemyBaseData.Id}] {EnemyBaseData.EnemyType}    {alertLevelsString}";
    }

    public override void CopyAndSpawnObject()
    {
        // Passes the enemy's own data object to the palette, whereas EnviSpeaker builds a new copy
        // first.
        EditorSTF.UiEditorManager.UiEditorObjectsPalette.TryToAddEnemy(EnemyBaseData);
    }

    public override List<District> GetAvailableDistricts()
    {
        // Enemies may not be placed in the None or Castle districts, so both are removed from the
        // base list.
        List<District> districts = base.GetAvailableDistricts();
        districts.Remove(District.None);
        districts.Remove(District.Castle);
        return districts;
    }

    public void Init(EnemyBaseData enemyBaseData, EnemyAi enemyObj)
    {
        Enemy = enemyObj;
        EnemyBaseData = enemyBaseData;
        // The base data field is cleared because this speaker keeps its data in EnemyBaseData.
        ObjectBaseData = null;
        SetChildrenNonStatic();
    }

    public override SiegeVector3 GetPosition()
    {
        return EnemyBaseData.Position;
    }

    public override SiegeQuaternion GetRotation()
    {
        // Rebuilds a quaternion from the stored Euler angles.
        return Quaternion.Euler(EnemyBaseData.Rotation.ToVector3()).ToSiegeQuatenion();
    }

    public override void Delete()
    {
        base.Delete();
        EditorSTF.MainController.ObjectsEditorController.RemoveEnemy(this);
    }

    public bool ContainsFirstWaypoint(int id)
    {
        // Linear search by Id over the enemy's possible first waypoints.
        for (int i = 0; i < EnemyBaseData.PossibleWaypoints.Count; i++)
        {
            if (EnemyBaseData.PossibleWaypoints[i].Id == id)
                return true;
        }

        return false;
    }

    public void RemoveFirstWaypoint(int id)
    {
        for (int i = 0; i < EnemyBaseData.PossibleWaypoints.Count; i++)
        {
            if (EnemyBaseData.PossibleWaypoints[i].Id == id)
            {
                // Removes only the first entry with this Id and then stops.
                EnemyBaseData.PossibleWaypoints.RemoveAt(i);
                return;
            }
        }
    }
    public void AddFirstWaypoint(int id)
    {
        // Ids that are already present are skipped, so each waypoint appears at most once. New
        // entries get the fixed value 10f as their second argument.
        if(!ContainsFirstWaypoint(id))
        {
            EnemyBaseData.PossibleWaypoints.Add(new ChanceWaypoint(id, 10f));
        }
    }

    public override void OnObjectSelected()
    {
        base.OnObjectSelected();
        EditorSTF.EnemyEditorController.SelectEnemy(this);
        EditorSTF.WaypointsEditorController.SelectEnemySpeaker(this);
    }

    public override void OnObjectUnselected()
    {
        base.OnObjectUnselected();
        // Restores the default highlight. The two controllers are then told in the reverse of the
        // order used in OnObjectSelected.
        SetDefaultHighlight();
        EditorSTF.WaypointsEditorController.UnselectEnemy(this);
        EditorSTF.EnemyEditorController.UnselectEnemy(this);
    }

    public override int SetLayer(int layerIndex, bool state)
    {
        // The layer mask has one bit per layer, and an enemy must stay on at least one layer. A
        // change that would clear every bit is undone and an error sound plays. Example: with mask
        // 0b0100, clearing layer 2 gives 0, so the mask reverts to 0b0100.
        int lastLayerMask = EnemyBaseData.LayerMask;
        if(state)
        {
            EnemyBaseData.LayerMask |= 1 << layerIndex;
        }
        else
        {
            EnemyBaseData.LayerMask &= ~(1 << layerIndex);
        }

        if(EnemyBaseData.LayerMask == 0)
        {
            StaticTagFinder.AudioController.PlayErrorSound();
            EnemyBaseData.LayerMask = lastLayerMask;
        }

        // Lets the base class update the object's disabled state for the new mask.
        RefreshDisabledByLayerMaskState();

        return EnemyBaseData != null ? EnemyBaseData.LayerMask : 31;
    }

    public override bool IsOnLayer(int layerIndex)
    {
        // Shift binds tighter than &, so this tests bit layerIndex.
        return (EnemyBaseData.LayerMask & 1 << layerIndex) != 0;
    }
}
