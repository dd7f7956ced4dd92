/*
 * Shows and edits the chance of moving from the selected speaker to one target waypoint, as a row
 * in the waypoint label. Init runs the base setup, then adds a tooltip. Ending an edit of the
 * percent field stores the number as the waypoint's Chance and has the label controller refresh
 * all rows. UpdateValues puts the raw Chance in the field, has the controller recompute the
 * move-to percents, then shows the stored percent in the name. SetUiLabelController must run
 * before any edit ends or UpdateValues is called, because _labelController is used without a null
 * check.
 */
using static EditorSTF;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiMoveToWaypoint : UiMoveWaypoint
{
    public TMP_InputField PercentInput;

    /// <summary>
    /// Percent shown in the row name, set from outside through SetUiChancePercent; the cast
    /// truncates, so 33.9 becomes 33.
    /// </summary>
    private int _chancePercent;

    private UiWaypointLabel _labelController;
    private UiTextTooltip _uiTextTooltip;

    public override void Init(WaypointSpeaker selectedSpeaker, WaypointSpeaker endSpeaker, ChanceWaypoint waypoint)
    {
        base.Init(selectedSpeaker, endSpeaker, waypoint);

        InitTooltip();
    }

    private void InitTooltip()
    {
        // The guard keeps a second Init on the same row from adding another tooltip component.
        if (_uiTextTooltip == null)
        {
            _uiTextTooltip = gameObject.AddComponent<UiTextTooltip>();
            _uiTextTooltip.IsTooltipTranslationTag = false;
            _uiTextTooltip.TooltipTranslationTag = "Set proper number to change chances to move to exact waypoint";
        }
    }

    public void SetUiLabelController(UiWaypointLabel label)
    {
        _labelController = label;
    }

    public float GetSpeakerChance()
    {
        return _waypoint.Chance;
    }

    public void SetUiChancePercent(float percent)
    {
        _chancePercent = (int)percent;
    }

    public void OnPercentInputFieldEndEdit(string input)
    {
        // If parsing fails, Chance keeps its old value, but the rows are still refreshed below.
        if (input.TryPositiveIntParse(out int chance))
            _waypoint.Chance = chance;

        _labelController.UpdateAllUiWaypoints();
    }

    public override void DeleteClick()
    {
        base.DeleteClick();

        _labelSpeaker.SetDefaultHighlight();
        // Removes the link from the selected speaker to this waypoint's Id, after the base delete
        // has run.
        EditorSTF.WaypointsEditorController.RemoveNextWaypoint(_selectedSpeaker, _waypoint.Id);
    }

    public override void UpdateValues()
    {
        PercentInput.text = _waypoint.Chance.ToString();

        // The name below uses _chancePercent as it stands after this call.
        _labelController.SetMoveToChancePercents();
        Name.text = string.Format("Wp [{0}] {1}%", _waypoint.Id, _chancePercent);
    }

    public void SelectInputField()
    {
        // Tells the hotkey controller that an input field has focus; DeselectInputField clears the
        // flag.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

}
