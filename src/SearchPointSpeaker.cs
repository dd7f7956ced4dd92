/*
 * Editor speaker for a search point, a position-only marker. It has no rotation: the rotate axis
 * is None, rotation updates are ignored and GetRotation returns identity. Selection and
 * deselection are forwarded to the waypoints editor. Copying spawns a template at the current
 * position and starts moving it right away. The layer mask follows the same rule as for piles: at
 * least one layer must stay set.
 */
using UnityEngine;

public class SearchPointSpeaker : ObjectSpeaker
{
    public SearchPointData SearchPointData;

    public SearchPointSpeaker()
    { 
    }

    public override Axis AvailableRotateAxis
    {
        get { return Axis.None; }
    }

    protected override void UpdateData(Quaternion quaternion)
    {
    }

    protected override void UpdateData(Vector3 position)
    {
        if (SearchPointData != null)
            SearchPointData.Position = position.ToSiegeVector3();
    }

    /// <summary>
    /// The copy is placed at the scene transform's position, marked as a template object and
    /// attached to the move controller, so it follows the user until placed.
    /// </summary>
    public override void CopyAndSpawnObject()
    {
        SearchPointData newTemplate = new SearchPointData(SearchPointData);

        newTemplate.Position = transform.position.ToSiegeVector3();

        var speaker = EditorSTF.MainController.ObjectsEditorController.AddNewSearchPoint(newTemplate);

        speaker.IsTemplateObject = true;

        EditorSTF.MoveBuildingController.StartMovingObject(speaker);
    }

    public void Init(SearchPointData searchPointData)
    {
        SearchPointData = searchPointData;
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

        // The highlight is reset before the waypoints editor is told about the deselection.
        SetDefaultHighlight();

        EditorSTF.WaypointsEditorController.UnselectSpeaker(this);
    }

    public override SiegeVector3 GetPosition()
    {
        return SearchPointData.Position;
    }

    public override SiegeQuaternion GetRotation()
    {
        return Quaternion.identity.ToSiegeQuatenion();
    }

    public override void Delete()
    {
        base.Delete();

        EditorSTF.MainController.ObjectsEditorController.RemoveSearchPoint(this);
    }

    public override string GetNameToDisplay()
    {
        return "search point";
    }

    public override int SetLayer(int layerIndex, bool state)
    {
        int cachedLayerMask = SearchPointData.LayerMask;

        if (state)
            SearchPointData.LayerMask |= (1 << layerIndex);
        else
            SearchPointData.LayerMask &= ~(1 << layerIndex);

        // Emptying the mask is rejected with an error sound and the previous mask is restored,
        // e.g. 0b010 with layer 1 cleared stays 0b010.
        if (SearchPointData.LayerMask == 0)
        {
            StaticTagFinder.AudioController.PlayErrorSound();
            SearchPointData.LayerMask = cachedLayerMask;
        }

        RefreshDisabledByLayerMaskState();

        if (SearchPointData != null)
            return SearchPointData.LayerMask;

        return (int)Mathf.Pow(2, 5) - 1;
    }

    public override bool IsOnLayer(int layerIndex)
    {
        return (SearchPointData.LayerMask & (1 << layerIndex)) != 0;
    }
}
