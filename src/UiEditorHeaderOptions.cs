/*
 * Connects the editor header toolbar to the transform gizmo, the navmesh display and the editor
 * option flags. Start records the camera's culling mask as a baseline, so navmesh validation can
 * add its layer to that mask and later restore it. RefreshButtonsAndGroups copies the current
 * state into the UI, using each enum value cast to int as a button index, so button order in each
 * group must match enum order. The click handlers only flip flags or write gizmo settings; none of
 * them calls RefreshButtonsAndGroups.
 */
using UnityEngine;

public class UiEditorHeaderOptions : MonoBehaviour
{
    public UiEditorInteractionButtonGroup TransformTypeGroup;
    public UiEditorInteractionButtonGroup TransformSpaceGroup;
    public UiEditorInteractionButtonGroup TransformPivotGroup;

    public UiEditorInteractionButton ObjectsOutlineButton;
    public UiEditorInteractionButton ValidateNavmeshButton;
    public UiEditorInteractionButton NavmeshButton;
    public UiEditorInteractionButton ObjectButtonsVisibilityButton;

    /// <summary>
    /// Baseline culling mask read once in Start; ValidateNavmeshClick always builds from this
    /// value, not from the camera's current mask.
    /// </summary>
    private int _initCameraMask;

    /// <summary>
    /// Read-through properties, so SetPivot and the refresh always see the gizmo's live values
    /// rather than a cached copy.
    /// </summary>
    private TransformType _transformType { get { return EditorSTF.TransformGizmo.transformType; } }
    private TransformSpace _transformSpace { get { return EditorSTF.TransformGizmo.space; } }
    private TransformPivot _transformPivot { get { return EditorSTF.TransformGizmo.pivot; } }

    void Start()
    {
        _initCameraMask = EditorSTF.Camera.cullingMask;
        RefreshButtonsAndGroups();
    }

    public void RefreshButtonsAndGroups()
    {
        // The enum's ordinal selects the button, e.g. the enum's third value activates the button
        // at index 2.
        TransformTypeGroup.SetActiveButtonWithIndex((int)_transformType);
        TransformSpaceGroup.SetActiveButtonWithIndex((int)_transformSpace);
        TransformPivotGroup.SetActiveButtonWithIndex((int)_transformPivot);

        ObjectsOutlineButton.SetButtonPressedState(EditorSTF.SiegeEditorOptions.IsObjectsOutlineOn);
        NavmeshButton.SetButtonPressedState(EditorSTF.NavmeshVisualisation.IsOn);
        ValidateNavmeshButton.SetButtonPressedState(EditorSTF.SiegeEditorOptions.IsNavmeshValidationOn);
        ObjectButtonsVisibilityButton.SetButtonPressedState(EditorSTF.SiegeEditorOptions.IsObjectsButtonVisibilityOn);
    }

    public void ObjectsOutlineButtonClick()
    {
        EditorSTF.SiegeEditorOptions.IsObjectsOutlineOn = !EditorSTF.SiegeEditorOptions.IsObjectsOutlineOn;
    }

    public void NavmeshButtonClick()
    {
        EditorSTF.NavmeshVisualisation.ChangeState();
    }

    public void ValidateNavmeshClick()
    {
        EditorSTF.SiegeEditorOptions.IsNavmeshValidationOn = !EditorSTF.SiegeEditorOptions.IsNavmeshValidationOn;

        if (EditorSTF.SiegeEditorOptions.IsNavmeshValidationOn)
        {
            // Validation runs only when switching on; switching off just restores the mask.
            new NavMeshValidator().Validate(true);
            // A layer index n sets bit 1 << n (n = 3 gives 8), ORed onto the baseline so every
            // layer visible at Start stays visible; any mask change made elsewhere after Start is
            // replaced here.
            EditorSTF.Camera.cullingMask = (1 << Layers.NavmeshValidationEditor) | _initCameraMask;
        }
        else
        {
            EditorSTF.Camera.cullingMask = _initCameraMask;
        }

        // The palette navigation receives the new state on both branches.
        EditorSTF.UiEditorManager.UiObjectsPaletteNavigation.NavmeshValidationSetState(EditorSTF.SiegeEditorOptions.IsNavmeshValidationOn);
    }

    public void ObjectsButtonVisibilityClick()
    {
        EditorSTF.SiegeEditorOptions.IsObjectsButtonVisibilityOn = !EditorSTF.SiegeEditorOptions.IsObjectsButtonVisibilityOn;
    }

    public void SetTransformMoveTypeClick(int type)
    {
        TransformType transformType = (TransformType)type;
        EditorSTF.TransformGizmo.transformType = transformType;
        // Called after each type, space or pivot change because the type and pivot pair decides
        // the scale mode.
        SetPivot();
    }

    public void SetSpaceOptionClick(int spaceType)
    {
        TransformSpace transformSpace = (TransformSpace)spaceType;
        EditorSTF.TransformGizmo.space = transformSpace;
        SetPivot();
    }

    public void SetPivotOptionClick(int pivotType)
    {
        TransformPivot transformPivot = (TransformPivot)pivotType;
        EditorSTF.TransformGizmo.pivot = transformPivot;
        // The new pivot is assigned before SetPivotPoint is called, so the recomputation uses it.
        EditorSTF.TransformGizmo.SetPivotPoint();
        SetPivot();
    }

    private void SetPivot()
    {
        // Only Scale combined with Pivot writes scaleType; every other pair leaves whatever
        // scaleType was last set.
        if (_transformType == TransformType.Scale && _transformPivot == TransformPivot.Pivot)
        {
            EditorSTF.TransformGizmo.scaleType = ScaleType.FromPoint;
        }
    }
}
