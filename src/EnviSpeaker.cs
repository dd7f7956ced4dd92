/*
 * Editor speaker for a placed environment object. It writes gizmo position, rotation and scale
 * straight into its EnviBaseData and reads them back from it. Copying sends a new EnviBaseData,
 * built from the current one, to the objects palette, and deletion also removes the speaker from
 * the object editor controller. Unselecting this object deselects its NavcubeSpeakers in the
 * navcube window.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnviSpeaker : ObjectSpeaker
{
    public GameObject SceneObject;
    public List<NavcubeSpeaker> NavCubeSpeakers = new List<NavcubeSpeaker>();
    public EnviBaseData Data;
    private string _name;
    /// <summary>
    /// The display name is computed from Data once, on first request, and then reused.
    /// </summary>
    private bool _nameCached;

    public void Init(EnviBaseData baseData, GameObject sceneObject)
    {
        Data = baseData;
        SceneObject = sceneObject;
        ObjectBaseData = null;
        SetChildrenNonStatic();
    }

    public override string GetNameToDisplay()
    {
        if(!_nameCached)
        {
            _name = Data.GetNameToDisplay();
            _nameCached = true;
        }
        return _name;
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
        EnviBaseData copiedData = new EnviBaseData(Data);

        EditorSTF.UiEditorManager.UiEditorObjectsPalette.TryToAddEnviObject(copiedData);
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
        EditorSTF.MainController.ObjectsEditorController.RemoveEnvi(this);
    }

    public override void OnObjectUnselected()
    {
        base.OnObjectUnselected();

        for(int i = 0; i < NavCubeSpeakers.Count; i++)
        {
            // Setting IsSelectedInWindow to false also removes each navcube from the gizmo's
            // not-shown speakers and puts it back on the navcube layer.
            NavCubeSpeakers[i].IsSelectedInWindow = false;
        }
    }
}
