/*
 * Fills one property label of the waypoint panel for the first selected waypoint, building its
 * inputs by label type: enemies that start at it, stand options, waypoints it leads to, or
 * waypoints that lead to it. Each list type destroys its previous button and item labels and
 * rebuilds them from current editor data on every Init, while the stand options input is created
 * once and re-initialized. The three select buttons share one pattern: a click toggles the button
 * when it belongs to this label's type and reports the new state to the owning window.
 * PerformClickButton lets outside code trigger the handler for the current type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
///     Waypoint labels. UiWaypointUi contains labels for each property: MoveFrom, MoveTo, AssignedNPC, Stand.
///     This class handles generation and initialization of the inputs for each label.
/// </summary>
public class UiWaypointLabel : UiPropertyLabel
{
    public UiMoveFromWaypoint UiMoveFromPrefab;
    public UiMoveToWaypoint UiMoveToPrefab;
    public UiStandOptionsInput UiStandOptionsPrefab;
    public UiWaypointEnemyLabel UiAssignedNPCPrefab;
    public UiEditorPropertiesButton UiEditorPropertiesButtonPrefab;

    /// <summary>
    /// Only element 0 is read by the Init paths, so the list must hold at least one waypoint.
    /// </summary>
    List<WaypointSpeaker> _selectedSpeakers;

    List<UiWaypointEnemyLabel> _uiEnemies = new List<UiWaypointEnemyLabel>();

    List<UiMoveToWaypoint> _uiMoveToWaypoints = new List<UiMoveToWaypoint>();

    List<UiMoveFromWaypoint> _uiMoveFromWaypoints = new List<UiMoveFromWaypoint>();

    /// <summary>
    /// Set once the stand input exists; unlike the list types it is never destroyed and rebuilt.
    /// </summary>
    bool _standOptionsInitialized;

    UiStandOptionsInput _uiStandOptionsInput;

    UiEditorPropertiesButton _assignNPCButton;
    UiEditorPropertiesButton _moveToWaypointButton;
    UiEditorPropertiesButton _moveFromWaypointButton;

    UiTextTooltip _uiTextTooltip;

    public void Init(List<ObjectSpeaker> speakers, PropertyLabelType labelType)
    {
        LabelType = labelType;
        // Cast throws if any selected speaker is not a WaypointSpeaker.
        _selectedSpeakers = speakers.Cast<WaypointSpeaker>().ToList();
        SetGridLayoutX();

        switch (labelType)
        {
            case PropertyLabelType.AssignedNPC:
                InitNPC();
                break;
            case PropertyLabelType.Stand:
                InitStand();
                break;
            case PropertyLabelType.MoveTo:
                InitMoveToWaypoints();
                break;
            case PropertyLabelType.MoveFrom:
                InitMoveFromWaypoints();
                break;
        }

        InitHeaderTooltip();
    }

    void InitHeaderTooltip()
    {
        // The tooltip is added only on the first call, so its text follows the label type of that
        // call; a later Init with another type keeps the old text.
        if (_uiTextTooltip == null)
        {
            _uiTextTooltip = LabelText.gameObject.AddComponent<UiTextTooltip>();
            // The flag is cleared before the plain English sentence is stored in the
            // TooltipTranslationTag field.
            _uiTextTooltip.IsTooltipTranslationTag = false;
            string tooltip = string.Empty;

            switch (LabelType)
            {
                case PropertyLabelType.AssignedNPC:
                    tooltip = "Press button below and choose character which should come to this waypoint after spawning";
                    break;
                case PropertyLabelType.Stand:
                    tooltip = "Random time how long enemy should stand in this waypoint before moving to the next one";
                    break;
                case PropertyLabelType.MoveTo:
                    tooltip = "Press button and set next waypoint";
                    break;
                case PropertyLabelType.MoveFrom:
                    tooltip = "Press button and set waypoint which enemy can come from to this waypoint";
                    break;
            }

            _uiTextTooltip.TooltipTranslationTag = tooltip;
        }
    }

    /// <summary>
    /// Turns each move-to chance into a percentage of the sum: chances 1 and 3 give 25% and 75%. An
    /// item whose chance is not above zero shows 0, which also avoids dividing by a zero sum when
    /// every chance is 0.
    /// </summary>
    public void SetMoveToChancePercents()
    {
        float summaryChance = 0;

        for (int i = 0; i < _uiMoveToWaypoints.Count; i++)
        {
            summaryChance += _uiMoveToWaypoints[i].GetSpeakerChance();
        }

        for (int i = 0; i < _uiMoveToWaypoints.Count; i++)
        {
            var itemChance = _uiMoveToWaypoints[i].GetSpeakerChance();
            _uiMoveToWaypoints[i].SetUiChancePercent(itemChance > 0 ? 100f * itemChance / summaryChance : 0);
        }
    }

    public void UpdateAllUiWaypoints()
    {
        for (int i = 0; i < _uiMoveToWaypoints.Count; i++)
        {
            _uiMoveToWaypoints[i].UpdateValues();
        }

        for (int i = 0; i < _uiMoveFromWaypoints.Count; i++)
        {
            _uiMoveFromWaypoints[i].UpdateValues();
        }
    }

    void InitMoveToWaypoints()
    {
        LabelText.text = "Move to waypoint";

        // The old button and labels are destroyed first so a repeated Init does not stack
        // duplicates under InputsHolder.
        if (_moveToWaypointButton != null)
        {
            Destroy(_moveToWaypointButton.gameObject);
        }

        for (int i = 0; i < _uiMoveToWaypoints.Count; i++)
        {
            Destroy(_uiMoveToWaypoints[i].gameObject);
        }

        _uiMoveToWaypoints.Clear();

        _moveToWaypointButton = Instantiate(UiEditorPropertiesButtonPrefab, InputsHolder);
        _moveToWaypointButton.Init("Select waypoint", EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn, MoveToButtonClickHandler);

        // One label per entry in the waypoint's NextWaypoints, each entry's Id resolved to its
        // scene speaker.
        for (int i = 0; i < _selectedSpeakers[0].WaypointBaseData.NextWaypoints.Count; i++)
        {
            int waypointId = _selectedSpeakers[0].WaypointBaseData.NextWaypoints[i].Id;
            WaypointSpeaker secondWaypoint = EditorSTF.MainController.ObjectsEditorController.GetWaypointObjectSpeaker(waypointId);
            var uiMoveToLabel = Instantiate(UiMoveToPrefab, InputsHolder);
            _uiMoveToWaypoints.Add(uiMoveToLabel);

            uiMoveToLabel.SetUiLabelController(this);
            uiMoveToLabel.Init(_selectedSpeakers[0], secondWaypoint, _selectedSpeakers[0].WaypointBaseData.NextWaypoints[i]);
        }

        // Values are refreshed only after every label has been created and added to the list.
        for (int i = 0; i < _uiMoveToWaypoints.Count; i++)
        {
            _uiMoveToWaypoints[i].UpdateValues();
        }
    }

    void InitMoveFromWaypoints()
    {
        LabelText.text = "Move from waypoint";

        if (_moveFromWaypointButton != null)
        {
            Destroy(_moveFromWaypointButton.gameObject);
        }

        for (int i = 0; i < _uiMoveFromWaypoints.Count; i++)
        {
            Destroy(_uiMoveFromWaypoints[i].gameObject);
        }

        _uiMoveFromWaypoints.Clear();

        _moveFromWaypointButton = Instantiate(UiEditorPropertiesButtonPrefab, InputsHolder);
        _moveFromWaypointButton.Init("Select waypoint", EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn, MoveFromButtonClickHandler);

        // Incoming links are found by scanning every waypoint and keeping those whose next
        // waypoints contain the selected waypoint's Id.
        List<WaypointSpeaker> allSpeakers = EditorSTF.MainController.ObjectsEditorController.GetWaypointSpeakers();

        for (int i = 0; i < allSpeakers.Count; i++)
        {
            if (allSpeakers[i].ContainsNextWaypoint(_selectedSpeakers[0].WaypointBaseData.Id))
            {
                var secondWaypoint = allSpeakers[i];
                var uiMoveToLabel = Instantiate(UiMoveFromPrefab, InputsHolder);
                uiMoveToLabel.Init(secondWaypoint, _selectedSpeakers[0]);
                _uiMoveFromWaypoints.Add(uiMoveToLabel);
            }
        }
    }

    void InitStand()
    {
        LabelText.text = "Stand options";

        // The stand input is created once; each Init only rebinds it to the current first selected
        // waypoint.
        if (!_standOptionsInitialized)
        {
            _uiStandOptionsInput = Instantiate(UiStandOptionsPrefab, InputsHolder);
            _standOptionsInitialized = true;
        }

        _uiStandOptionsInput.Init(_selectedSpeakers[0]);
    }

    void InitNPC()
    {
        List<EnemyObjectSpeaker> allSpeakers = EditorSTF.MainController.ObjectsEditorController.GetEnemySpeakers();

        LabelText.text = "Assigned NPC";

        if (_assignNPCButton != null)
        {
            Destroy(_assignNPCButton.gameObject);
        }

        for (int i = 0; i < _uiEnemies.Count; i++)
        {
            Destroy(_uiEnemies[i].gameObject);
        }

        _uiEnemies.Clear();

        _assignNPCButton = Instantiate(UiEditorPropertiesButtonPrefab, InputsHolder);
        _assignNPCButton.Init("Assign NPC", EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn, AssignNPCButtonClickHandler);

        // Assigned enemies are found by scanning all enemy speakers for those whose first waypoint
        // is the selected one.
        for (int i = 0; i < allSpeakers.Count; i++)
        {
            if (allSpeakers[i].ContainsFirstWaypoint(_selectedSpeakers[0].WaypointBaseData.Id))
            {
                var uiLabel = Instantiate(UiAssignedNPCPrefab, InputsHolder);
                uiLabel.Init(_selectedSpeakers[0], allSpeakers[i]);
                _uiEnemies.Add(uiLabel);
            }
        }
    }

    /// <summary>
    /// Toggles the button only when this is the assigned-NPC label; otherwise the button is forced
    /// off. Either way the window is told the button's resulting state for this label type.
    /// </summary>
    void AssignNPCButtonClickHandler()
    {
        if (LabelType == PropertyLabelType.AssignedNPC)
        {
            _assignNPCButton.ChangeCurrentActiveState();
        }
        else
        {
            _assignNPCButton.DeactivateButton();
        }
        _uiWindow.LabelSetActive(LabelType, _assignNPCButton.IsActive, true);
    }

    /// <summary>
    /// Same pattern as the NPC handler, for the move-to button.
    /// </summary>
    void MoveToButtonClickHandler()
    {
        if (LabelType == PropertyLabelType.MoveTo)
        {
            _moveToWaypointButton.ChangeCurrentActiveState();
        }
        else
        {
            _moveToWaypointButton.DeactivateButton();
        }

        _uiWindow.LabelSetActive(LabelType, _moveToWaypointButton.IsActive, true);
    }

    /// <summary>
    /// Same pattern again, for the move-from button.
    /// </summary>
    void MoveFromButtonClickHandler()
    {
        if (LabelType == PropertyLabelType.MoveFrom)
        {
            _moveFromWaypointButton.ChangeCurrentActiveState();
        }
        else
        {
            _moveFromWaypointButton.DeactivateButton();
        }

        _uiWindow.LabelSetActive(LabelType, _moveFromWaypointButton.IsActive, true);
    }

    /// <summary>
    /// Stand has no button, so calling this on a stand label does nothing.
    /// </summary>
    public void PerformClickButton()
    {
        if (LabelType == PropertyLabelType.AssignedNPC)
        {
            AssignNPCButtonClickHandler();
        }
        else if (LabelType == PropertyLabelType.MoveTo)
        {
            MoveToButtonClickHandler();
        }
        else if (LabelType == PropertyLabelType.MoveFrom)
        {
            MoveFromButtonClickHandler();
        }
    }

    /// <summary>
    /// All four waypoint types share one cell size; any other type leaves the grid unchanged.
    /// </summary>
    private void SetGridLayoutX()
    {
        switch (LabelType)
        {
            case PropertyLabelType.AssignedNPC:
            case PropertyLabelType.Stand:
            case PropertyLabelType.MoveTo:
            case PropertyLabelType.MoveFrom:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(302, 64);
                break;
        }
    }
}
