/*
 * A row editor for one statistic change in a consequence: it shows the statistic type in a
 * dropdown and the amount in an input field, and writes edits straight into the shared Statistic
 * object. Init must run before any handler. Adding and removing rows is passed to the owning
 * UiRewardStatisticCharacter, which owns the list of statistics.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRewardStatistic : MonoBehaviour
{
    public TMP_Dropdown UiStatisticDropDown;
    public TMP_InputField UiInputFieldValue;
    public Button AddButton;
    public Button RemoveButton;

    /// <summary>
    /// UpdateValue clamps parsed amounts into this range.
    /// </summary>
    private const float _MIN_STATISTIC_VALUE = -100f;
    private const float _MAX_STATISTIC_VALUE = 100f;

    private UiConsequenceEditWindow _window;
    private UiRewardStatisticCharacter _uiRewardStatisticCharacter;
    private Statistic _statistic;

    public void Init(UiRewardStatisticCharacter uiRewardStatisticCharacter, UiConsequenceEditWindow controller, Statistic statistic)
    {
        _window = controller;
        _uiRewardStatisticCharacter = uiRewardStatisticCharacter;
        _statistic = statistic;
        UiInputFieldValue.text = statistic.Quantity.ToString();

        // Enum.GetValues returns the values sorted by value, and the loop starts at 1, so the
        // first enum value is never offered. Dropdown option i therefore stands for enum value i +
        // 1, provided the values run 0, 1, 2… without gaps.
        BaseStats[] stats = (BaseStats[])System.Enum.GetValues(typeof(BaseStats));
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        for (int i = 1; i < stats.Length; i++)
        {
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData() { text = stats[i].ToString() };
            options.Add(option);
        }
        UiStatisticDropDown.ClearOptions();
        UiStatisticDropDown.AddOptions(options);
        // This is the inverse of the offset in SetStatisticType. For example, a statistic stored
        // as value 3 selects option 2.
        UiStatisticDropDown.value = ((int)statistic.Name) - 1;

        // Listeners are cleared before one is added, so a reused row never writes to an earlier
        // Statistic.
        UiStatisticDropDown.onValueChanged.RemoveAllListeners();
        UiStatisticDropDown.onValueChanged.AddListener((x) => SetStatisticType(x));
    }

    private void SetStatisticType(int index)
    {
        _statistic.Name = (BaseStats)(index + 1);
    }

    public void UpdateValue(string input)
    {
        // Input is clamped rather than rejected. For example, "250" stores 100 and "-300" stores
        // -100. Text that does not parse leaves Quantity unchanged, and the field is then reset to
        // the stored value.
        if (float.TryParse(input, out var value))
        {
            if (value < _MIN_STATISTIC_VALUE)
            {
                value = _MIN_STATISTIC_VALUE;
            }

            if (value > _MAX_STATISTIC_VALUE)
            {
                value = _MAX_STATISTIC_VALUE;
            }

            _statistic.Quantity = value;
        }

        UiInputFieldValue.text = _statistic.Quantity.ToString();
    }

    public void AddNewStatisticClick()
    {
        _uiRewardStatisticCharacter.AddNewStatistic();
    }
    
    public void RemoveStatisticClick()
    {
        // The owner only removes the data, so the window refresh here is what rebuilds the rows.
        _uiRewardStatisticCharacter.RemoveStatistic(_statistic);
        _window.RefreshAll();
    }
}
