/*
 * Shows a banner while the editor is in a delete or waypoint-adding mode, and ends that mode
 * again. It listens to the mode events of the delete and waypoint controllers, records the active
 * mode in _editState and sets the texts. Escape, a right click, or releasing the left button over
 * UI closes the banner through FinishEdit, which switches the recorded mode off on its controller
 * and hides the mask.
 */
using static EditorSTF;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiEditModeMask : MonoBehaviour
{
	public Text EditText;
	public Text InstructionsText;
	public Button FinishEditButton;

	private EditState _editState;

	enum EditState
	{
		None,
		RemoveEnemy,
		RemovePile,
		RemoveBuildings,
		AddWaypoints
	}

	private void Awake()
	{
		EditorSTF.DeleteObjectsController.OnDeleteModeChangedState += OnDeleteModeChangedState;
		EditorSTF.WaypointsEditorController.OnWaypointsAddModeChangedState += OnWaypointsAddModeChanged;

		// With no mode recorded yet this only hides the mask, so the mask starts hidden.
		FinishEdit();
	}

	private void OnDestroy()
	{
		EditorSTF.DeleteObjectsController.OnDeleteModeChangedState -= OnDeleteModeChangedState;
		EditorSTF.WaypointsEditorController.OnWaypointsAddModeChangedState -= OnWaypointsAddModeChanged;
	}

	private void OnDeleteModeChangedState(bool state, PaletteObjectType objectType)
	{
		if (state)
		{
			// Only Characters sets a state and title; other object types show the mask with the
			// texts and state left from before.
			switch (objectType)
			{
				case PaletteObjectType.Characters:
					_editState = EditState.RemoveEnemy;
					EditText.text = "Remove enemies & waypoints mode";
					break;
			}

			InstructionsText.text = string.Empty;
			gameObject.SetActive(true);
		}
		else
		{
			FinishEdit();
		}
	}

	private void Update()
	{
		// These inputs end editing only when a mode is recorded; OnStoryModeChanged sets no state,
		// so a mask it shows is skipped here.
		if (_editState != EditState.None)
		{
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1) ||
			    (Input.GetMouseButtonUp(0) && EventSystem.current.IsPointerOverGameObject()))
			{
				FinishEdit();
			}
		}
	}

	private void OnStoryModeChanged(bool state)
	{
		if (state)
		{
			EditText.text = $"Story edit mode";
			InstructionsText.text = string.Empty;
			gameObject.SetActive(true);
		}
		else
		{
			FinishEdit();
		}
	}

	private void OnWaypointsAddModeChanged(bool state)
	{
		if (state)
		{
			_editState = EditState.AddWaypoints;
			EditText.text = $"Waypoint add mode ON";
			InstructionsText.text = "left click to place new waypoint, right click to edit waypoint";
			gameObject.SetActive(true);
		}
		else
		{
			FinishEdit();
		}
	}

	public void FinishEdit()
	{
		// The state is cleared before the controllers are switched off. If switching off raises a
		// mode-changed event that calls FinishEdit again, that call finds None and only hides the
		// mask.
		EditState state = _editState;
		_editState = EditState.None;

		switch (state)
		{
			case EditState.AddWaypoints:
				EditorSTF.WaypointsEditorController.IsAddWaypointsModeOn = false;
				EditorSTF.WaypointsEditorController.IsAddSearchPointsModeOn = false;
				break;
			case EditState.RemoveBuildings:
				EditorSTF.DeleteObjectsController.SetDeleteModeOff();
				break;
			case EditState.RemoveEnemy:
				EditorSTF.DeleteObjectsController.SetDeleteModeOff();
				break;
			case EditState.RemovePile:
				EditorSTF.DeleteObjectsController.SetDeleteModeOff();
				break;
		}

		gameObject.SetActive(false);
	}
}
