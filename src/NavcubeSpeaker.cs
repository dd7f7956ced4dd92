/*
 * Editor speaker for a single navcube inside an environment object. It writes gizmo transform
 * changes into its NavCubeData and, on delete, removes that data from the parent EnviBaseData.
 * Selecting it in the navcube window registers it with the transform gizmo and moves it to the
 * visible navcube layer. Copying does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class NavcubeSpeaker : ObjectSpeaker
{
    private bool _isSelectedInWindow;
    public GameObject SceneObject;
    public NavCubeData Data;
    public EnviBaseData EnviParentData;

    /// <summary>
    /// The setter always runs OnSelectedInWindow, even when the value is unchanged.
    /// </summary>
    public bool IsSelectedInWindow
    {
        get
        {
            return _isSelectedInWindow;
        }
        set
        {
            _isSelectedInWindow = value;
            OnSelectedInWindow(value);
        }
    }

    public void Init(NavCubeData baseData, GameObject sceneObject, EnviBaseData enviData)
    {
        // Type is set to NavCube here.
        Type = SpeakerType.NavCube;
        EnviParentData = enviData;
        Data = baseData;
        SceneObject = sceneObject;
        ObjectBaseData = null;
        SetChildrenNonStatic();
    }

    protected override void UpdateData(Quaternion quaternion)
    {
        Data.Rotation = quaternion.ToSiegeQuatenion();
    }

    protected override void UpdateData(Vector3 position)
    {
        Data.Position = position.ToSiegeVector3();
    }

    protected override void UpdateScale(Vector3 scale)
    {
        Data.Scale = scale.ToSiegeVector3();
    }

    public override void CopyAndSpawnObject()
    {
    }

    public override SiegeVector3 GetPosition()
    {
        return Data.Position;
    }

    public override SiegeQuaternion GetRotation()
    {
        return Data.Rotation;
    }

    public override SiegeVector3 GetScale()
    {
        return Data.Scale;
    }

    public override void Delete()
    {
        base.Delete();
        EnviParentData.NavCubes.Remove(Data);
    }

    private void OnSelectedInWindow(bool value)
    {
        if (value)
        {
            // On selection, gizmo targets that are not navcubes are cleared before this speaker is
            // added; unselection only removes it.
            EditorSTF.TransformGizmo.ClearNonNavCubesTargets();
            EditorSTF.TransformGizmo.AddNotShownSpeaker(this);
        }
        else
        {
            EditorSTF.TransformGizmo.RemoveNotShownSpeaker(this);
        }

        // Switches between NavcubeVisibleLayer and NavcubeLayer to follow the selection state.
        gameObject.layer = value ? OtherConstants.NavcubeVisibleLayer : OtherConstants.NavcubeLayer;
    }
}
