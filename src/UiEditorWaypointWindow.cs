/*
 * The property window for one waypoint speaker: OpenWindow stores the speaker, shows the window
 * and builds its labels. It keeps on/off states for five label kinds. MoveFrom, MoveTo and
 * AssignedNPC exclude each other, and switching one also sets the matching mode flag on the
 * waypoints editor controller. Refresh destroys and re-creates the labels after each change while
 * the window is active. The window subscribes in Start and unsubscribes in OnDestroy, closing
 * itself when add mode turns on for Characters.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiEditorWaypointWindow : UiEditorBaseEditWindow
{
    public UiWaypointLabel UiLabelPrefab;
    public Transform LabelsHolder;

    private List<UiWaypointLabel> _uiLabels;
    private Dictionary<PropertyLabelType, bool> _labelActiveState;

    public UiEditorWaypointWindow()
    {
        _uiLabels = new List<UiWaypointLabel>();
        // All five kinds start off; Refresh reads each of these keys, so they must stay in the
        // dictionary.
        _labelActiveState = new Dictionary<PropertyLabelType, bool>
        {
            { PropertyLabelType.AssignedNPC, false },
            { PropertyLabelType.MoveFrom, false },
            { PropertyLabelType.MoveTo, false },
            { PropertyLabelType.NPCSPeech, false },
            { PropertyLabelType.Stand, false },
        };
    }

    private void Start()
    {
        EditorSTF.WaypointsEditorController.OnWaypointsAddModeChangedState += TryToCloseWindow;
    }

    private void OnDestroy()
    {
        EditorSTF.WaypointsEditorController.OnWaypointsAddModeChangedState -= TryToCloseWindow;
    }

    /// <summary>
    /// Turning any of the three mode labels on or off first clears the other two, then sets this
    /// label's controller flag. For example, enabling MoveTo while MoveFrom is on turns MoveFrom
    /// and its flag off. Other kinds update only the dictionary.
    /// </summary>
    public void LabelSetActive(PropertyLabelType labelType, bool state)
    {
        switch (labelType)
        {
            case PropertyLabelType.MoveFrom:
                SetLabelsNotActive(PropertyLabelType.MoveTo, PropertyLabelType.AssignedNPC);
                EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn = state;
                break;
            case PropertyLabelType.MoveTo:
                SetLabelsNotActive(PropertyLabelType.AssignedNPC, PropertyLabelType.MoveFrom);
                EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn = state;
                break;
            case PropertyLabelType.AssignedNPC:
                SetLabelsNotActive(PropertyLabelType.MoveTo, PropertyLabelType.MoveFrom);
                EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn = state;
                break;
        }

        _labelActiveState[labelType] = state;
        Refresh();
    }

    /// <summary>
    /// Clears only labels that are currently on, also switching off their controller flag; kinds
    /// other than the three modes are ignored.
    /// </summary>
    private void SetLabelsNotActive(params PropertyLabelType[] labels)
    {
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i] == PropertyLabelType.MoveTo && _labelActiveState[PropertyLabelType.MoveTo])
            {
                _labelActiveState[PropertyLabelType.MoveTo] = false;
                EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn = false;
            }

            if (labels[i] == PropertyLabelType.MoveFrom && _labelActiveState[PropertyLabelType.MoveFrom])
            {
                _labelActiveState[PropertyLabelType.MoveFrom] = false;
                EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn = false;
            }

            if (labels[i] == PropertyLabelType.AssignedNPC && _labelActiveState[PropertyLabelType.AssignedNPC])
            {
                _labelActiveState[PropertyLabelType.AssignedNPC] = false;
                EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn = false;
            }
        }
    }

    /// <summary>
    /// Handler for the controller's add-mode event; only the Characters palette is acted on.
    /// </summary>
    private void TryToCloseWindow(bool state, PaletteObjectType paletteObjectType)
    {
        if (paletteObjectType == PaletteObjectType.Characters)
        {
            TryToCloseWindow(state);
        }
    }

    private void TryToCloseWindow(bool state)
    {
        // Closes only when add mode turns on and this window itself is active.
        if (state && gameObject.activeSelf)
        {
            CloseWindow();
        }
    }

    public void OpenWindow(WaypointSpeaker speaker)
    {
        _speaker = speaker;

        gameObject.SetActive(true);
        Debug.Log("Open waypoint: " + _speaker.WaypointBaseData.Id);
        Refresh();
    }

    private void DestroyLabels()
    {
        for (int i = 0; i < _uiLabels.Count; i++)
        {
            Destroy(_uiLabels[i].gameObject);
        }

        _uiLabels.Clear();
    }

    /// <summary>
    /// The first call also clears AssignedNPC through SetLabelsNotActive, so all three mode flags
    /// are off before the window hides.
    /// </summary>
    public void CloseWindow()
    {
        if (IsOpen)
        {
            LabelSetActive(PropertyLabelType.MoveFrom, false);
            LabelSetActive(PropertyLabelType.MoveTo, false);
            gameObject.SetActive(false);
        }
    }

    public void Refresh()
    {
        // Does nothing while inactive; otherwise it rebuilds four labels in the order AssignedNPC,
        // Stand, MoveTo, MoveFrom.
        if (gameObject.activeSelf)
        {
            DestroyLabels();
            InitAssignedNPCs(_labelActiveState[PropertyLabelType.AssignedNPC]);
            InitWaypointOptions(_labelActiveState[PropertyLabelType.Stand]);
            InitMoveToLabel(_labelActiveState[PropertyLabelType.MoveTo]);
            InitMoveFromLabel(_labelActiveState[PropertyLabelType.MoveFrom ]);
        }
    }

    private void InitAssignedNPCs(bool isActive)
    {
        // Each Init method adds one prefab instance to the holder and to _uiLabels, so the next
        // Refresh can destroy it.
        UiWaypointLabel instance = Instantiate(UiLabelPrefab, LabelsHolder);
        _uiLabels.Add(instance);
    }

    private void InitWaypointOptions(bool isActive)
    {
        UiWaypointLabel instance = Instantiate(UiLabelPrefab, LabelsHolder);
        _uiLabels.Add(instance);
    }

    private void InitMoveFromLabel(bool isActive)
    {
        UiWaypointLabel instance = Instantiate(UiLabelPrefab, LabelsHolder);
        _uiLabels.Add(instance);
    }

    private void InitMoveToLabel(bool isActive)
    {
        UiWaypointLabel instance = Instantiate(UiLabelPrefab, LabelsHolder);
        _uiLabels.Add(instance);
    }
}
