/*
 * Edits the enemy side of the property window: one label class serves three label kinds
 * (properties, spawn condition and waypoint choice), and Init picks which content to build from
 * the label type. Content rows are spawned under InputsHolder and tracked in fields, so each
 * rebuild first destroys the rows of the previous build; Refresh replays Init with the stored
 * speaker list. In the waypoint variant a toggle button tells the window to enter or leave
 * waypoint-picking mode, and each row holds one possible waypoint of the first selected enemy. The
 * rows call back into this label to have their chance shares recomputed as percentages.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UiEnemyLabel : UiPropertyLabel
{
    /// <summary>
    /// Typed copy of the selection used by the builders, while _selectedSpeakersBase keeps the
    /// original list so Refresh can call Init again with it.
    /// </summary>
    private List<EnemyObjectSpeaker> _selectedSpeakers;
    
    private List<ObjectSpeaker> _selectedSpeakersBase;
    
    public UiEnemyAlertLevel UiEnemyAlertLevelPrefab;
    public UiEditorPropertiesButton UiEditorPropertiesButtonPrefab;
    public UiMoveToEnemy UiMoveToEnemyPrefab;
    
    private UiTextTooltip _uiTextTooltip;
    
    private UiEnemyAlertLevel _uiEnemyAlertLevel;
    private UiEditorPropertiesButton _selectWaypointButton;
    private readonly List<UiMoveToEnemy> _uiMoveToEnemy = new List<UiMoveToEnemy>();

    /// <summary>
    /// Every speaker must be an EnemyObjectSpeaker, because Cast throws InvalidCastException on the
    /// first one that is not. Label types outside the three cases keep the base label untouched
    /// apart from the stored type.
    /// </summary>
    public void Init(List<ObjectSpeaker> speakers, PropertyLabelType labelType)
    {
        LabelType = labelType;
        _selectedSpeakers = speakers.Cast<EnemyObjectSpeaker>().ToList();
        _selectedSpeakersBase = speakers;

        // Only the waypoint and spawn-condition types change the cell size; other types keep
        // whatever the grid already had.
        SetGridLayoutX();
        
        switch (labelType)
        {
            case PropertyLabelType.EnemyProperties:
                InitPropertiesContent();
                break;
            
            case PropertyLabelType.EnemySpawnIf:
                InitSpawnIfContent();
                break;
            
            case PropertyLabelType.EnemyMoveTo:
                InitMoveToContent();
                break;
        }
    }

    /// <summary>
    /// Properties labels have no header, so the text object is removed instead of filled.
    /// </summary>
    private void InitPropertiesContent()
    {
        if (LabelText != null)
            Destroy(LabelText.gameObject);
    }

    private void InitSpawnIfContent()
    {
        LabelText.text = "Spawn if";
        
        // The old alert-level widget is destroyed before a new one is spawned, so a Refresh does
        // not leave a duplicate behind.
        if (_uiEnemyAlertLevel != null)
            Destroy(_uiEnemyAlertLevel.gameObject);
        _uiEnemyAlertLevel = Instantiate(UiEnemyAlertLevelPrefab, InputsHolder);
        _uiEnemyAlertLevel.Init(_selectedSpeakers);
    }

    /// <summary>
    /// The tooltip component is added only once; later rebuilds reuse it rather than stacking
    /// another component on the header text.
    /// </summary>
    private void InitHeaderTooltip()
    {
        if (_uiTextTooltip == null)
        {
            _uiTextTooltip = LabelText.gameObject.AddComponent<UiTextTooltip>();
            _uiTextTooltip.IsTooltipTranslationTag = false;
            _uiTextTooltip.TooltipTranslationTag =
                "Press button below and choose waypoints where this enemy should go after spawning";
        }
    }

    /// <summary>
    /// Rebuilds the waypoint section from scratch: old button and rows are destroyed, then one row
    /// is made per possible waypoint of the first selected enemy, so the selection must not be
    /// empty.
    /// </summary>
    private void InitMoveToContent()
    {
        LabelText.text = "Move to waypoint";
        InitHeaderTooltip();
        
        if (_selectWaypointButton != null)
            Destroy(_selectWaypointButton.gameObject);

        for (int i = 0; i < _uiMoveToEnemy.Count; i++)
            Destroy(_uiMoveToEnemy[i].gameObject);
        _uiMoveToEnemy.Clear();
        
        _selectWaypointButton = Instantiate(UiEditorPropertiesButtonPrefab, InputsHolder);
        // The button starts in the state given by the waypoint editor's assign-to-NPC mode, so
        // reopening the label shows whether picking is already on.
        _selectWaypointButton.Init("Select waypoint", EditorSTF.WaypointsEditorController.IsAssignedWaypointToNPCModeOn, ButtonClickHandler);

        EnemyObjectSpeaker enemy = _selectedSpeakers[0];
        for (int i = 0; i < enemy.EnemyBaseData.PossibleWaypoints.Count; i++)
        {
            ChanceWaypoint cw = enemy.EnemyBaseData.PossibleWaypoints[i];
            // Each stored chance entry is matched to its scene waypoint by id through the objects
            // editor.
            WaypointSpeaker waypointSpeaker = EditorSTF.MainController.ObjectsEditorController.GetWaypointObjectSpeaker(cw.Id);
            UiMoveToEnemy ui = Instantiate(UiMoveToEnemyPrefab, InputsHolder);
            ui.Init(enemy, waypointSpeaker, cw, this);
            _uiMoveToEnemy.Add(ui);
        }
        
        UpdateAllUiMoveToEnemyValues();
    }

    /// <summary>
    /// For a waypoint label the button flips between active and inactive; any other label type
    /// forces it off. Either way the window is then told the resulting state for this label type.
    /// </summary>
    private void ButtonClickHandler()
    {
        if (LabelType == PropertyLabelType.EnemyMoveTo)
            _selectWaypointButton.ChangeCurrentActiveState();
        else
            _selectWaypointButton.DeactivateButton();
        
        _uiWindow.LabelSetActive(LabelType, _selectWaypointButton.IsActive, true);
    }

    public void PerformClickButton()
    {
        ButtonClickHandler();
    }

    /// <summary>
    /// Turns raw chances into shares of their sum. Example: rows with chances 1 and 3 give a total
    /// of 4, so they show 25 and 75 percent. A row at zero shows 0 and skips the division, which
    /// also avoids 0/0 when all rows are zero.
    /// </summary>
    public void SetMoveToChancePercents()
    {
        float allChance = 0;

        for (int i = 0; i < _uiMoveToEnemy.Count; i++)
            allChance += _uiMoveToEnemy[i].GetSpeakerChance();

        for (int i = 0; i < _uiMoveToEnemy.Count; i++)
        {
            float s = _uiMoveToEnemy[i].GetSpeakerChance();
            _uiMoveToEnemy[i].SetUiChancePercent(s > 0 ? 100 * s / allChance : 0);
        }
    }

    public void UpdateAllUiMoveToEnemyValues()
    {
        for (int i = 0; i < _uiMoveToEnemy.Count; i++)
            _uiMoveToEnemy[i].UpdateValues();
    }

    public void Refresh()
    {
        Init(_selectedSpeakersBase, LabelType);
    }

    private void SetGridLayoutX()
    {
        switch (LabelType)
        {
            case PropertyLabelType.EnemyMoveTo:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(302, 64);
                break;
            
            case PropertyLabelType.EnemySpawnIf:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(310, 112);
                break;
        }
    }
}
