/*
 * Editor component attached to each placed object. It keeps the object's ObjectBaseData in step
 * with its transform and holds selection and preselection flags whose setters choose a
 * SelectionState by the active editor mode. It paints an outline through a Highlighter using
 * colours read from ObjectSelector. Its IsSelected setter and ObjectSelector's add and remove
 * methods call each other, and the selector's Contains checks end the loop. Transform edits made
 * through the ByTransformEdit methods raise OnTransformChanged, and a five-bit layer mask decides
 * whether the object stays active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;
using HighlightingSystem;

public class ObjectSpeaker : MonoBehaviour, IBoxSelectable
{
    public SpeakerType Type;
    /// <summary>
    /// When false the speaker cannot be selected or returned to the default state, and
    /// SetAllSpeakersDefaultHighlight turns its outline off.
    /// </summary>
    public bool ShowSpeaker = true;
    /// <summary>
    /// Set only by Init.
    /// </summary>
    public ObjectsSceneData SceneData { get; private set; }
    public ObjectBaseData ObjectBaseData;
    public UiObjectEditorButton Button;
    /// <summary>
    /// Last state painted by SetSelectionState; assigning it directly skips the repaint and makes a
    /// later SetSelectionState with the same value do nothing.
    /// </summary>
    public SelectionState SelectionState;
    public LeanTweenType ScalingLeanTweenType = LeanTweenType.easeOutExpo;
    /// <summary>
    /// Distance in front of the camera at which CenterCamera leaves this object.
    /// </summary>
    public float CentreDistance = 150;

    /// <summary>
    /// Last outline flag and colour, kept even while outlines are globally off so RefreshHighlight
    /// can reapply them.
    /// </summary>
    private bool _highlighterState;
    private Color _highlightedColor;
    private bool _isSelected;
    private bool _isPreSelected;
    protected bool _isTemplate;
    protected bool _moved;
    /// <summary>
    /// Found or added on first use in SetHighlight.
    /// </summary>
    protected Highlighter _highLighter;

    public virtual Axis AvailableRotateAxis
    {
        get
        {
            return Axis.Any;
        }
    }

    public event Action<ObjectSpeaker> OnTransformChanged;
    /// <summary>
    /// Written only by RefreshDisabledByLayerMaskState.
    /// </summary>
    public bool IsDisabledByLayerMask { get; private set; }

    /// <summary>
    /// Three cases. In the current palette and shown, while special selecting mode is on, a true
    /// assignment runs the mode's action and false is ignored without changing the flag. Otherwise
    /// the flag, the state and the selector list follow the value. Out of palette or hidden, any
    /// assignment, true included, clears the selection.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            if (IsMatchingCurrentPalette() && ShowSpeaker)
            {
                if (SiegeEditorMainController.IsSpecialSelectingModeOn())
                {
                    if (value)
                    {
                        TriggerSpecialSelections();
                    }
                }
                else
                {
                    _isSelected = value;
                    if (_isSelected)
                    {
                        SetSelectionState(global::SelectionState.Selected);
                        // AddToSelectedSpeakers calls OnObjectSelected, which sets IsSelected back
                        // to true. The nested call is stopped because AddToSelectedSpeakers
                        // returns early when nothing changes.
                        EditorSTF.ObjectSelector.AddToSelectedSpeakers(this);
                    }
                    else
                    {
                        // Every deselection closes the node trigger editor window, whatever it was
                        // showing.
                        EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.CloseWindow();
                        SetSelectionState(global::SelectionState.Default);
                        EditorSTF.ObjectSelector.RemoveFromSelectedSpeakers(this);
                    }
                }
            }
            else
            {
                // RemoveFromSelectedSpeakers calls OnObjectUnselected, which sets IsSelected false
                // and re-enters this branch; the repeated calls find nothing to change.
                SetSelectionState(global::SelectionState.None);
                EditorSTF.ObjectSelector.RemoveFromSelectedSpeakers(this);
                _isSelected = false;
            }
        }
    }

    /// <summary>
    /// Ignored entirely outside the current palette. A true value picks the state by priority:
    /// delete mode gives Predeleted, special selecting mode gives Preremoved or Preadded, and
    /// otherwise Preselected.
    /// </summary>
    public bool preSelected
    {
        get
        {
            return _isPreSelected;
        }
        set
        {
            if (IsMatchingCurrentPalette())
            {
                if (value)
                {
                    if(EditorSTF.DeleteObjectsController.IsDeleteModeActive)
                    {
                        SetSelectionState(global::SelectionState.Predeleted);
                    }
                    else if(SiegeEditorMainController.IsSpecialSelectingModeOn())
                    {
                        if(EditorSTF.MainController.IsRemovingModeOn)
                        {
                            SetSelectionState(global::SelectionState.Preremoved);
                        }
                        else
                        {
                            SetSelectionState(global::SelectionState.Preadded);
                        }
                    }
                    else
                    {
                        SetSelectionState(global::SelectionState.Preselected);
                    }
                    _isPreSelected = value;
                }
                else if (!_isSelected && IsMatchingCurrentPalette() && ShowSpeaker)
                {
                    SetSelectionState(global::SelectionState.Default);
                    _isPreSelected = value;
                }
                else
                {
                    // A selected or hidden speaker keeps its current state; only the flag is
                    // cleared.
                    _isPreSelected = false;
                }
            }
        }
    }

    /// <summary>
    /// Every assignment, even of the same value, toggles the button and calls
    /// OnTemplateStateChanged; ObjectSelector keeps template objects off the transform gizmo.
    /// </summary>
    public bool IsTemplateObject
    {
        get
        {
            return _isTemplate;
        }
        set
        {
            _isTemplate = value;
            if (_isTemplate)
            {
                HideButton();
            }
            else
            {
                ShowButton();
            }

            OnTemplateStateChanged();
        }
    }

    void Start()
    {
        // Unsubscribed in OnDestroy. Workpoint layers are set once here, so workpoints that appear
        // later are not covered by this call.
        EditorSTF.SiegeEditorOptions.OnObjectsOutlineStateChanged += RefreshHighlight;
        SetNavmeshVisualisationLayers();
    }

    void OnDestroy()
    {
        EditorSTF.SiegeEditorOptions.OnObjectsOutlineStateChanged -= RefreshHighlight;
    }

    /// <summary>
    /// Until this runs ObjectBaseData may be null, which the UpdateData, UpdateScale and layer
    /// methods tolerate.
    /// </summary>
    public virtual void Init(ObjectsSceneData sceneData, ObjectBaseData baseData)
    {
        SceneData = sceneData;
        this.ObjectBaseData = baseData;

        SetChildrenNonStatic();
    }

    /// <summary>
    /// Repaints only on change, so setting Selected while already Selected paints nothing.
    /// </summary>
    private void SetSelectionState(SelectionState state)
    {
        if (this.SelectionState != state)
        {
            this.SelectionState = state;
            SetHighlight(state);
        }
    }

    /// <summary>
    /// The first active mode wins. The order differs from ObjectSelector.CancelActualSpecialMode,
    /// which checks delete mode last; here delete mode passes this speaker alone to DeleteSpeakers.
    /// </summary>
    private void TriggerSpecialSelections()
    {
        if (EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn)
        {
            EditorSTF.WaypointsEditorController.TryConnectFromSelectedSpeaker(this);
        }
        else if (EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn)
        {
            EditorSTF.WaypointsEditorController.TryConnectToSelectedSpeaker(this);
        }
        else if (EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn)
        {
            EditorSTF.WaypointsEditorController.AddOrRemoveWaypointToEnemy(this);
        }
        else if(EditorSTF.DeleteObjectsController.IsDeleteModeActive)
        {
            EditorSTF.DeleteObjectsController.DeleteSpeakers(new List<ObjectSpeaker>() { this });
        }
        else if(EditorSTF.WaypointsEditorController.IsAssignedWaypointToNPCModeOn) 
        {
            EditorSTF.WaypointsEditorController.AddWaypointToEnemy(this);
        }
    }


    /// <summary>
    /// Maps each state to an outline on or off and a colour; None turns the outline off, and a
    /// value not listed leaves it as it is.
    /// </summary>
    private void SetHighlight(SelectionState state)
    {
        switch (state)
        {
            case global::SelectionState.None:
                SetHighlight(false, EditorSTF.ObjectSelector.DefaultHighlightColor);
                break;
            case global::SelectionState.Default:
                SetDefaultHighlight();
                break;
            case global::SelectionState.Preselected:
                SetPreSelectedHighlight();
                break;
            case global::SelectionState.Selected:
                SetSelectedHighlight();
                break;
            case global::SelectionState.Connected:
                SetConnectedHighlight();
                break;
            case global::SelectionState.Blocked:
                SetBlockedHighlight();
                break;
            case global::SelectionState.Preadded:
                SetHighlight(true, EditorSTF.ObjectSelector.PreAddedHighlightColor);
                break;
            case global::SelectionState.Preremoved:
                SetHighlight(true, EditorSTF.ObjectSelector.PreRemovedHighlightColor);
                break;
            case global::SelectionState.Predeleted:
                SetHighlight(true, EditorSTF.ObjectSelector.PreDeletedHighlightColor);
                break;
        }
    }

    protected void SetChildrenNonStatic()
    {
    }

    /// <summary>
    /// Scale, Rotate and Move update the transform and ObjectBaseData but, unlike the
    /// ByTransformEdit methods, raise no OnTransformChanged.
    /// </summary>
    public void Scale(Vector3 scale)
    {
        transform.localScale = scale;

        UpdateScale(scale);
    }

    public void Rotate(Vector3 axis, float angle)
    {
        // Transform.Rotate with an axis and an angle turns in local space; the resulting world
        // rotation is what gets stored.
        transform.Rotate(axis, angle);

        UpdateData(transform.rotation);
    }

    public void Move(Vector3 position)
    {
        transform.position = new Vector3(position.x, position.y, position.z);

        UpdateData(transform.position);
    }

    /// <summary>
    /// Reads stored data rather than the transform and, unlike GetRotation, has no fallback when
    /// ObjectBaseData is null.
    /// </summary>
    public virtual SiegeVector3 GetPosition()
    {
        return ObjectBaseData.Position;
    }

    public virtual SiegeQuaternion GetRotation()
    {
        if(ObjectBaseData == null)
        {
            return transform.rotation.ToSiegeQuatenion();
        }
        return ObjectBaseData.Rotation;
    }

    /// <summary>
    /// Reads the transform, not ObjectBaseData.Scale.
    /// </summary>
    public virtual SiegeVector3 GetScale()
    {
        return transform.localScale.ToSiegeVector3();
    }

    /// <summary>
    /// SmallInteractive objects use the editor label found by Id in the database, and interactive
    /// buildings use the GameObject name. Every other type, or a failed lookup, gives an empty
    /// string.
    /// </summary>
    public virtual string GetNameToDisplay()
    {
        if (Type == SpeakerType.SmallInteractive)
        {
            SmallInteractiveEditorObject data = StaticTagFinder.IODatabase.SmallInteractives.Find(x => x.Id == ObjectBaseData.Id);
            if(data != null)
            {
                return data.EditorLabelName;
            }
        }
        else if (Type == SpeakerType.InteractiveBuilding)
        {
            return gameObject.name;
        }

        return string.Empty;
    }

    public virtual void CopyAndSpawnObject()
    {

    }

    public virtual NodeObjectTriggerData GetStartValueData()
    {
        return null;
    }

    public void UpdatePostionByTransformEdit(Vector3 position)
    {
        transform.position = position;
        UpdateData(position);

        CallOnTransformChanged();
    }

    public void UpdateRotationByTransformEdit(Quaternion quaternion)
    {
        transform.rotation = quaternion;
        UpdateData(quaternion);

        CallOnTransformChanged();
    }

    /// <summary>
    /// Same as UpdateRotationByTransformEdit without notifying; the caller can raise the event
    /// later through CallOnTransformChangedEvent.
    /// </summary>
    public void UpdateRotationByTransformEditWithoutEvent(Quaternion quaternion)
    {
        transform.rotation = quaternion;
        UpdateData(quaternion);
    }

    public void CallOnTransformChangedEvent()
    {
        CallOnTransformChanged();
    }

    public void UpdateScaleByTransformEdit(Vector3 scale)
    {
        transform.localScale = scale;
        UpdateScale(scale);

        CallOnTransformChanged();
    }

    /// <summary>
    /// Copies the given transform's values into ObjectBaseData without moving this object's own
    /// transform, then notifies once.
    /// </summary>
    public void UpdateDataOnUndoRedo(Transform t)
    {
        UpdateData(t.position);
        UpdateData(t.rotation);
        UpdateScale(t.localScale);

        CallOnTransformChanged();
    }

    /// <summary>
    /// With no ObjectBaseData only the transform changes.
    /// </summary>
    protected virtual void UpdateData(Quaternion quaternion)
    {
        if (ObjectBaseData != null)
        {
            ObjectBaseData.Rotation = quaternion.ToSiegeQuatenion();
        }
    }

    protected virtual void UpdateScale(Vector3 scale)
    {
        if (ObjectBaseData != null)
        {
            ObjectBaseData.Scale = scale.ToSiegeVector3();
        }
    }

    /// <summary>
    /// Leaving the selection goes through RemoveFromSelectedSpeakers, which also unselects the
    /// object and drops it from the gizmo.
    /// </summary>
    public virtual void Delete()
    {
        EditorSTF.ObjectSelector.RemoveFromSelectedSpeakers(this);
        EditorSTF.PropertiesPanelController.OnSpeakerRemoved(this);
    }

    protected virtual void UpdateData(Vector3 position)
    {
        if (ObjectBaseData != null)
        {
            ObjectBaseData.Position = position.ToSiegeVector3();
        }
    }

    public void ShowButton()
    {
        if (Button != null)
        {
            Button.SetActive(true);
        }
    }

    public void HideButton()
    {
        if (Button != null)
        {
            Button.SetActive(false);
        }
    }

    /// <summary>
    /// The button is parented under GameViewButtonsHolder and kept in Button, which ShowButton and
    /// HideButton check for null.
    /// </summary>
    public virtual UiObjectEditorButton InitButton(UiObjectEditorButton uiButtonPrefab)
    {
        Button = Instantiate(uiButtonPrefab, EditorSTF.UiEditorManager.GameViewButtonsHolder);
        Button.Init(this);

        return Button;
    }

    /// <summary>
    /// Resetting to None first forces SetSelectionState to repaint when the IsSelected setter asks
    /// for Selected, even if the state already was Selected. In special selecting mode the setter
    /// runs the mode's action instead, so the outline stays off.
    /// </summary>
    public virtual void OnObjectSelected()
    {
        if (!IsMatchingCurrentPalette())
        {
            return;
        }

        SetSelectionState(global::SelectionState.None);
        IsSelected = true;
    }

    protected void TryUnselectObject(ObjectSpeaker speaker)
    {
    }

    public virtual void OnObjectUnselected()
    {
        // Sets the flag first, then overrides the outline the setter chose: off outside the
        // palette, default colour inside it.
        IsSelected = false;
        if (!IsMatchingCurrentPalette())
        {
            SetHighlight(false, EditorSTF.ObjectSelector.DefaultHighlightColor);
        }
        else
        {
            SetHighlight(true, EditorSTF.ObjectSelector.DefaultHighlightColor);
        }
    }

    public virtual void OnDataChangedForButtonStartActiveState()
    {
    }

    /// <summary>
    /// These helpers read their colour from ObjectSelector at each call.
    /// </summary>
    public void SetDefaultHighlight()
    {
        SetHighlight(true, EditorSTF.ObjectSelector.DefaultHighlightColor);
    }

    public void SetConnectedHighlight()
    {
        SetHighlight(true, EditorSTF.ObjectSelector.ConnectedHighlightColor);
    }

    public void SetBlockedHighlight()
    {
        SetHighlight(true, EditorSTF.ObjectSelector.BlockedHighlightColor);
    }

    public void SetPreSelectedHighlight()
    {
        SetHighlight(true, EditorSTF.ObjectSelector.PreSelectedHighlightColor);
    }

    public void SetSelectedHighlight()
    {
        SetHighlight(true, EditorSTF.ObjectSelector.SelectedHighlightColor);
    }

    public void HideHighlight()
    {
        SetHighlight(false, EditorSTF.ObjectSelector.DefaultHighlightColor);
    }

    /// <summary>
    /// Reapplies the remembered flag and colour; SetHighlight rereads the global outline option
    /// itself.
    /// </summary>
    private void RefreshHighlight(bool editorOutlineState)
    {
        SetHighlight(_highlighterState, _highlightedColor);
    }

    /// <summary>
    /// Looks for a Highlighter on this object or its children and, if none is found, adds one to
    /// this object and refreshes its renderer list. The requested flag and colour are stored even
    /// when outlines are globally off. Example: SetHighlight(true, c) with outlines off leaves the
    /// component disabled, and when the option turns on, RefreshHighlight enables it with c.
    /// </summary>
    public void SetHighlight(bool state, Color color)
    {
        if(_highLighter == null)
        {
            _highLighter = gameObject.GetComponentInChildren<Highlighter>();
            if(_highLighter == null)
            {
                _highLighter = gameObject.AddComponent<Highlighter>();
                _highLighter.UpdateObjectRenderers();
            }
        }

        _highlighterState = state;
        _highlightedColor = color;

        _highLighter.FrontColor = color;
        _highLighter.BackColor = color;
        _highLighter.enabled = state && EditorSTF.SiegeEditorOptions.IsObjectsOutlineOn;
        _highLighter.UpdateColors();
    }

    public virtual void AddMapMark(MapMarkData mapMarkData)
    {
    }

    public virtual void RemoveMapMarkData(MapMarkData mapMarkData)
    {
    }

    /// <summary>
    /// A nonzero bitwise AND means the speaker's palette type is among those in CurrentPalette, so
    /// a palette value with several bits matches several speaker types.
    /// </summary>
    public virtual bool IsMatchingCurrentPalette()
    {
        return (EditorSTF.ObjectSelector.GetPaletteType(Type) & EditorSTF.UiEditorManager.UiEditorObjectsPalette.CurrentPalette) != 0;
    }

    /// <summary>
    /// Returns every District value.
    /// </summary>
    public virtual List<District> GetAvailableDistricts()
    {
        List<District> availableDistricts = new List<District>();
        District[] districts = (District[])Enum.GetValues(typeof(District));
        return districts.ToList<District>();
    }

    public void CenterCamera()
    {
        Transform fcCamera = EditorSTF.Camera.transform;
        Vector3 targetCameraPosition = fcCamera.position;
        Vector3 p1 = fcCamera.position;
        // TransformDirection ignores scale, so p2 lies exactly CentreDistance ahead along the
        // view. The target keeps that gap in front of the object: with forward (0,0,1) and the
        // object at (10,0,200), the camera moves to (10,0,50) without turning.
        Vector3 p2 = p1 + fcCamera.TransformDirection(Vector3.forward * CentreDistance);
        Vector3 resultVector3D = p1 - p2;
        Vector3 finalCameraPosition = transform.position + resultVector3D; 

        // Tweens over 0.5 seconds ignoring time scale, so it also runs while time scale is zero.
        LeanTween.value(gameObject, targetCameraPosition, finalCameraPosition, 0.5f).setOnUpdate(delegate(Vector3 interpolatedVector)
        {
            EditorSTF.Camera.transform.position = interpolatedVector;
        }).setEase(ScalingLeanTweenType).setIgnoreTimeScale(true);
    }

    /// <summary>
    /// Runs in a fixed order: the open properties options refresh first, then event subscribers,
    /// then the workpoints of an InteractiveObjectBase on this GameObject itself, not on its
    /// children.
    /// </summary>
    protected void CallOnTransformChanged()
    {
        if(EditorSTF.UiEditorManager.UiPropertiesPanel.UiBaseOptions != null)
        {
            EditorSTF.UiEditorManager.UiPropertiesPanel.UiBaseOptions.TryUpdateOnTransformChanged(this);
        }
        if(OnTransformChanged != null)
        {
            OnTransformChanged(this);
        }
        
        InteractiveObjectBase interactiveBuilding = gameObject.GetComponent<InteractiveObjectBase>();
        if(interactiveBuilding != null)
        {
            interactiveBuilding.UpdateWorkpointPositions();
        }
    }

    /// <summary>
    /// GetComponentsInChildren and GetComponentInChildren skip inactive objects by default, so
    /// workpoints under inactive children are not changed. Only the first BuildingModel found is
    /// handled.
    /// </summary>
    private void SetNavmeshVisualisationLayers()
    {
        // Set navmesh validation layer for buildings
        InteractiveObjectBase[] worldObjects = GetComponentsInChildren<InteractiveObjectBase>();
        if (worldObjects != null)
        {
            for (int i = 0; i < worldObjects.Length; i++)
            {
                for (int j = 0; j < worldObjects[i].WorkPoints.Count; j++)
                {
                    worldObjects[i].WorkPoints[j].gameObject.layer = Layers.NavmeshValidationEditor;
                }
            }
        }

        // Set navmesh validation layer for structures
        BuildingModel buildingModel = GetComponentInChildren<BuildingModel>();
        if(buildingModel != null)
        {
            for(int j=0; j<buildingModel.WorkPoints.Count; j++)
            {
                buildingModel.WorkPoints[j].gameObject.layer = Layers.NavmeshValidationEditor;
            }
        }
    }

    /// <summary>
    /// Null by default, so callers get null rather than an empty list.
    /// </summary>
    public virtual List<MapMarkData> GetMapMarks()
    {
        return null;
    }

    /// <summary>
    /// An object on no active layer is deactivated, which also stops its Update callbacks.
    /// </summary>
    public void RefreshDisabledByLayerMaskState()
    {
        IsDisabledByLayerMask = !IsOnAnySelectedLayer();
        gameObject.SetActive(!IsDisabledByLayerMask);
    }

    protected virtual void OnTemplateStateChanged()
    {
    }

    /// <summary>
    /// Checks layers 0 to 4 without stopping early. Example: mask 0b00110 with layer 2 active gives
    /// true; with only layers 0 and 3 active it gives false.
    /// </summary>
    public virtual bool IsOnAnySelectedLayer()
    {
        bool result = false;
        for(int i=0; i<5; i++)
        {
            if (EditorSTF.LayerEditorController.IsLayerActive(i) && IsOnLayer(i))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// A mask must keep at least one bit. Clearing the last one plays the error sound and restores
    /// the old mask, so 0b00100 with layer 2 cleared stays 0b00100. Without ObjectBaseData nothing
    /// is stored and 31, all five layer bits, is returned, matching IsOnLayer's true.
    /// </summary>
    public virtual int SetLayer(int layerIndex, bool state)
    {
        if(ObjectBaseData != null)
        {
            int lastLayerMask = ObjectBaseData.LayerMask;

            if (state)
            {
                ObjectBaseData.LayerMask |= (1 << layerIndex);
            }
            else
            {
                ObjectBaseData.LayerMask &= ~(1 << layerIndex);
            }

            if (ObjectBaseData.LayerMask == 0)
            {
                StaticTagFinder.AudioController.PlayErrorSound();
                ObjectBaseData.LayerMask = lastLayerMask;
            }
        }

        RefreshDisabledByLayerMaskState();

        return ObjectBaseData != null ? ObjectBaseData.LayerMask : 31;
    }

    /// <summary>
    /// Flips one layer bit through SetLayer, so the last remaining layer still cannot be switched
    /// off.
    /// </summary>
    public virtual int SwitchOnLayer(int layerIndex)
    {
        return SetLayer(layerIndex, !IsOnLayer(layerIndex));
    }

    public virtual bool IsOnLayer(int layerIndex)
    {
        // Objects without data count as being on every layer.
        return ObjectBaseData != null ? (ObjectBaseData.LayerMask & (1 << layerIndex)) != 0 : true;
    }

    /// <summary>
    /// Explicit IBoxSelectable member that exposes the Component transform.
    /// </summary>
    Transform IBoxSelectable.transform
    {
        get 
        {
            return transform;
        }
    }
}
