/*
 * Row for one possible first waypoint of an enemy, showing its raw chance value in the input and a
 * percent passed in through SetUiChancePercent. Editing the input stores a new chance and asks the
 * owning label to update every row. Deleting removes the waypoint from the enemy, redraws the
 * connection lines and refreshes the label.
 */
using UnityEngine;
using TMPro;

public class UiMoveToEnemy : UiLabelItem
{
	public TMP_InputField PercentInput;

	private ChanceWaypoint _chanceWaypoint;
	private UiEnemyLabel _labelController;
	private EnemyObjectSpeaker _enemyObjectSpeaker;
	private WaypointSpeaker _endSpeaker;

	private UiTextTooltip _uiTextTooltip;
	
	private int _chancePercent;
	
	public void Init(EnemyObjectSpeaker selectedSpeaker, WaypointSpeaker endSpeaker, ChanceWaypoint waypoint, UiEnemyLabel controller)
	{
		_chanceWaypoint = waypoint;
		_labelController = controller;
		_enemyObjectSpeaker = selectedSpeaker;
		_labelSpeaker = endSpeaker;
		_endSpeaker = endSpeaker;

		// The tooltip component is added once and reused by later Init calls. Its text is used as
		// written, not as a translation tag.
		if (_uiTextTooltip == null)
		{
			_uiTextTooltip = gameObject.AddComponent<UiTextTooltip>();
			_uiTextTooltip.IsTooltipTranslationTag = false;
			_uiTextTooltip.TooltipTranslationTag = "Set proper number to change chances to move to exact waypoint";
		}
	}

	public float GetSpeakerChance()
	{
		return _chanceWaypoint.Chance;
	}

	public void SetUiChancePercent(float percent)
	{
		// The fraction is truncated, so 33.9 shows as 33.
		_chancePercent = (int)percent;
	}

	public void OnPercentInputFieldEndEdit(string input)
	{
		int value;
		// Input that fails the positive-int parse leaves the chance unchanged, but all rows are
		// still updated.
		if (input.TryPositiveIntParse(out value))
		{
			_chanceWaypoint.Chance = value;
		}
		
		_labelController.UpdateAllUiMoveToEnemyValues();
	}

	public void DeleteClick()
	{
		_labelSpeaker.SetDefaultHighlight();
		_enemyObjectSpeaker.RemoveFirstWaypoint(_chanceWaypoint.Id);
		EditorSTF.EnemyEditorController.RefreshConnectionLines();
		_labelController.Refresh();
	}

	public override void UpdateValues()
	{
		PercentInput.text = _chanceWaypoint.Chance.ToString();
		// The label's percent update runs before _chancePercent is read to build the name.
		_labelController.SetMoveToChancePercents();
		Name.text = string.Format("Wp [{0}] {1}%", _chanceWaypoint.Id, _chancePercent);
	}

	public void SelectInputField()
	{
		EditorHotkeysController.IsInputFieldActive = true;
	}

	public void DeselectInputField()
	{
		EditorHotkeysController.IsInputFieldActive = false;
	}
}
