/*
 * Edits one Statistic row of a character-status requirement. A dropdown picks the BaseStats value,
 * an input field sets the quantity clamped to 1..100, and toggles pick the RelationshipOfOrder.
 * Either Init overload binds the row to its parent UiCharacterStatusSelect and to one of two
 * owning windows. Changes are written straight into the Statistic object. Add and remove clicks go
 * to the parent, and removal then asks whichever window was given to refresh.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterStatusItemSelect : MonoBehaviour
{
    const float _MIN_CHARACTER_STATUS = 1;
    const float _MAX_CHARACTER_STATUS = 100;

    public TMP_Dropdown UiStatisticDropDown;
    public InputField UiInputFieldValue;
    public Button AddButton;
    public Button RemoveButton;
    public Toggle[] RelationshipOfOrderToggles;
    private UiTodoRequirementEditWindow _controller;
    private UiRequirementEditWindow _nodeController;
    private UiCharacterStatusSelect _uiCharacterStatusSelect;
    private Statistic _statistic;

    public void Init(UiCharacterStatusSelect uiCharacterStatusSelect, UiTodoRequirementEditWindow controller, Statistic statistic)
    {
        _controller = controller;
        BaseInit(uiCharacterStatusSelect, statistic);
    }

    public void Init(UiCharacterStatusSelect uiCharacterStatusSelect, UiRequirementEditWindow nodeController, Statistic statistic)
    {
        _nodeController = nodeController;
        BaseInit(uiCharacterStatusSelect, statistic);
    }

    private void BaseInit(UiCharacterStatusSelect uiCharacterStatusSelect, Statistic statistic)
    {
        _uiCharacterStatusSelect = uiCharacterStatusSelect;
        _statistic = statistic;

        UiInputFieldValue.text = statistic.Quantity.ToString();

        BaseStats[] availableBaseStats = (BaseStats[])System.Enum.GetValues(typeof(BaseStats));
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        // Starts at 1, so the first value returned by Enum.GetValues is never offered. Dropdown
        // index i stands for the enum value cast from i + 1; for example, a Statistic whose Name
        // casts to 3 shows at option 2.
        for (int i = 1; i < availableBaseStats.Length; i++)
        {
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData();
            option.text = availableBaseStats[i].ToString();
            options.Add(option);
        }

        UiStatisticDropDown.ClearOptions();
        UiStatisticDropDown.AddOptions(options);
        UiStatisticDropDown.value = (int)statistic.Name - 1;
        // The value is set before the listener is attached, so the initial selection is not
        // written back. Old listeners are removed first, so a repeated BaseInit does not stack
        // handlers.
        UiStatisticDropDown.onValueChanged.RemoveAllListeners();
        UiStatisticDropDown.onValueChanged.AddListener(delegate (int x) { SetStatisticType(x); });

        SetInitialStateOfToggles();
    }

    void SetInitialStateOfToggles()
    {
        foreach (Toggle toggle in RelationshipOfOrderToggles)
        {
            toggle.isOn = false;
        }

        // Each toggle's array index equals the integer value of a RelationshipOfOrder, so the
        // array needs a toggle for every value in use.
        RelationshipOfOrderToggles[(int)_statistic.RelationshipOfOrder].isOn = true;
    }

    public void RelationshipToggleClick(int value)
    {
        Toggle toggle = RelationshipOfOrderToggles[value];
        // Only the toggle that turned on records its value; turning a toggle off changes nothing.
        if(toggle.isOn)
        {
            _statistic.RelationshipOfOrder = (RelationshipOfOrder)value;
        }
    }

    void SetStatisticType(int index)
    {
        _statistic.Name = (BaseStats)(index + 1);
    }

    public void UpdateValue(string input)
    {
        float value;

        // For example, "150" stores 100, "0" stores 1, and unparsable text such as "abc" keeps the
        // previous quantity. In every case the field is rewritten with the stored quantity.
        if(float.TryParse(input, out value))
        {
            if(value < _MIN_CHARACTER_STATUS)
                value = _MIN_CHARACTER_STATUS;
            if(value > _MAX_CHARACTER_STATUS)
                value = _MAX_CHARACTER_STATUS;

            _statistic.Quantity = value;
        }

        UiInputFieldValue.text = _statistic.Quantity.ToString();
    }

    public void AddNewStatisticClick()
    {
        _uiCharacterStatusSelect.AddNewStatistic();
    }

    public void RemoveStatistic()
    {
        _uiCharacterStatusSelect.RemoveStatistic(_statistic);

        if(_controller != null)
        {
            _controller.RefreshCharacterStatuses();
            _controller.TryToRestoreCharacterStatusesScrollBar();
        }
        else if(_nodeController != null)
        {
            _nodeController.RefreshAll();
        }
    }
}
