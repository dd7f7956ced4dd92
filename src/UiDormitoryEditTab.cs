/*
 * Edits a building's dormitory settings: the bed recipe, whether the dormitory can be expanded,
 * the sleep limit and the beds present at start. Init takes the Dormitory component, hands its
 * BedRecipe to the recipe view and binds a generated toggle to CanBeExpanded, whose callback shows
 * or hides the expansion panel and updates the recipe's inventory. The two input handlers check
 * typed text against the component and always write the stored value back to their fields, keeping
 * BedsOnStart no larger than SleepLimit.
 */
using static EditorSTF;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiDormitoryEditTab : UiEditTab
{
	/// <summary>
	/// Bounds for typed input: beds at start may be zero, while the sleep limit is kept between 1
	/// and 4.
	/// </summary>
	private const int _MIN_BEDS_ON_START = 0;
	private const int _MIN_BED_SPACE_LIMIT = 1;

	private const int _MAX_BED_SPACE_LIMIT = 4;

	public UiDormitoryRecipe UiDormitoryRecipe;

	public GameObject ExpandedPanel;
	public Transform ExpandedToggleHolder;
	public TMP_InputField UiSleepLimitInputField;
	public TMP_InputField UiStartBedsInputField;

	private DormitoryComponentData _dormitoryComponent;

	private UiValueEditorEdit _uiExpandedToggle;

	public override void Init(BuildingBaseData buildingBaseData)
	{
		base.Init(buildingBaseData);

		BuildingComponentDataBase componentDataBase = null;
		if (buildingBaseData.HasComponent(BuildingType.Dormitory,  out componentDataBase))
		{
			_dormitoryComponent = (DormitoryComponentData)componentDataBase;
		}
		else
		{
			return;
		}

		UiDormitoryRecipe.Init(_dormitoryComponent.BedRecipe, this);

		if (_uiExpandedToggle == null)
		{
			// OnExpandedToggleStateChanged is handed to the generator as the toggle's callback, so
			// the panel and the recipe inventory follow CanBeExpanded.
			_uiExpandedToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_dormitoryComponent,
				nameof(DormitoryComponentData.CanBeExpanded), ExpandedToggleHolder, OnExpandedToggleStateChanged);
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_dormitoryComponent,
				nameof(DormitoryComponentData.CanBeExpanded), _uiExpandedToggle);
		}

		// Shows or hides the expansion panel to match the stored flag on every Init.
		UpdateDormitoryExpandedFlag(_dormitoryComponent.CanBeExpanded);

		UiSleepLimitInputField.text = _dormitoryComponent.SleepLimit.ToString();
		UiStartBedsInputField.text = _dormitoryComponent.BedsOnStart.ToString();
	}

	void OnExpandedToggleStateChanged()
	{
		ExpandedPanel.SetActive(_dormitoryComponent.CanBeExpanded);
		UiDormitoryRecipe.HandleInventoryState(_dormitoryComponent.CanBeExpanded);
	}

	/// <summary>
	/// Negative counts are raised to 0, but a count above SleepLimit is dropped and the old value
	/// kept: with SleepLimit 3, typing 5 leaves BedsOnStart unchanged. Text that does not parse is
	/// dropped too, and the field is always rewritten from the component.
	/// </summary>
	public void UpdateStartBedsCount(string input)
	{
		if (input.TryIntParse(out var value))
		{
			if (value < _MIN_BEDS_ON_START)
			{
				value = _MIN_BEDS_ON_START;
			}

			if (value <= _dormitoryComponent.SleepLimit)
			{
				_dormitoryComponent.BedsOnStart = value;
			}
		}

		UiStartBedsInputField.text = _dormitoryComponent.BedsOnStart.ToString();
	}

	/// <summary>
	/// Values are clamped to 1–4, so typing 9 stores 4. If BedsOnStart then exceeds the new limit
	/// it is lowered to match: with 4 beds, typing 2 sets both to 2.
	/// </summary>
	public void UpdateSleepLimit(string input)
	{
		if (input.TryIntParse(out var value))
		{
			if (value < _MIN_BED_SPACE_LIMIT)
			{
				value = _MIN_BED_SPACE_LIMIT;
			}

			if (value > _MAX_BED_SPACE_LIMIT)
			{
				value = _MAX_BED_SPACE_LIMIT;
			}

			_dormitoryComponent.SleepLimit = value;

			if (_dormitoryComponent.BedsOnStart > _dormitoryComponent.SleepLimit)
			{
				_dormitoryComponent.BedsOnStart = _dormitoryComponent.SleepLimit;
				UiStartBedsInputField.text = _dormitoryComponent.BedsOnStart.ToString();
			}
		}

		UiSleepLimitInputField.text = _dormitoryComponent.SleepLimit.ToString();
	}

	/// <summary>
	/// Sets the panel's visibility and the component flag together.
	/// </summary>
	private void UpdateDormitoryExpandedFlag(bool state)
	{
		ExpandedPanel.SetActive(state);
		_dormitoryComponent.CanBeExpanded = state;
	}
}
