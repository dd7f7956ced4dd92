/*
 * An editor block for one character's statistic changes inside a NodeConsequence. It picks the
 * target character, which is either the active character or a specific one from the mod data. It
 * also spawns one UiRewardStatistic row for each entry in the CharacterStatisticChange. The rows
 * call back into this object to add or remove entries, and this object asks the
 * UiConsequenceEditWindow to refresh. The mod's character list is cached at Init so that dropdown
 * indexes can be mapped back to Ids.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRewardStatisticCharacter : MonoBehaviour
{
    public UiRewardStatistic UiRewardStatisticPrefab;
    public TMP_Dropdown UiCharacterDropdown;
    public Button AddNewCharacterButton;
    public Button RemoveCharacterButton;

    /// <summary>
    /// These are the rows spawned by the last Init, which DestroyUi uses to remove them.
    /// </summary>
    private List<UiRewardStatistic> _uiStatistics = new List<UiRewardStatistic>();
    private UiConsequenceEditWindow _controller;
    private NodeConsequence _nodeConsequence;
    private CharacterStatisticChange _charStatisticChange;

    private List<CharacterBaseData> _characters;

    public void Init(UiConsequenceEditWindow controller, NodeConsequence nodeConsequence, CharacterStatisticChange characterStatisticChange)
    {
        _controller = controller;
        _nodeConsequence = nodeConsequence;
        _charStatisticChange = characterStatisticChange;

        // The rows from a previous Init are removed first so that a repeated Init does not leave
        // duplicate rows behind.
        DestroyUi();
        

        for (int i = 0; i < _charStatisticChange.StatisticsToChange.Count; i++)
        {
            // Rows are created under this object's parent, so they sit beside this block rather
            // than inside it.
            UiRewardStatistic spawnedUiStat = Instantiate(UiRewardStatisticPrefab, transform.parent);
            spawnedUiStat.Init(this, _controller, _charStatisticChange.StatisticsToChange[i]);
            // Only the last row shows the add button. The remove button is hidden on the first
            // row, so the first statistic cannot be removed from the UI.
            spawnedUiStat.AddButton.gameObject.SetActive(i == _charStatisticChange.StatisticsToChange.Count - 1);
            spawnedUiStat.RemoveButton.gameObject.SetActive(i > 0);
            _uiStatistics.Add(spawnedUiStat);
        }

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        // Option 0 always means "active character", and character k in the list appears at option
        // k + 1.
        TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData { text = "Active character" };
        options.Add(option);
        _characters = EditorSTF.ModData.CharactersData;
        for (int i = 0; i < _characters.Count; i++)
        {
            option = new TMP_Dropdown.OptionData { text = _characters[i].Name };
            TMP_Dropdown.OptionData charOption = option;
            options.Add(charOption);

        }
        UiCharacterDropdown.ClearOptions();
        UiCharacterDropdown.AddOptions(options);
        // An Id that is not in the list makes Find return null, and IndexOf(null) is then -1. That
        // gives option 0, so the dropdown shows "Active character".
        UiCharacterDropdown.value = _charStatisticChange.ActiveCharacter ? 0 : _characters.IndexOf(_characters.Find(x => x.Id == _charStatisticChange.CharacterId)) + 1;
        UiCharacterDropdown.onValueChanged.RemoveAllListeners();
        UiCharacterDropdown.onValueChanged.AddListener((x) => SetCharacter(x));
    }

    public void DestroyUi()
    {
        for (int i = 0; i < _uiStatistics.Count; i++)
        {
            // Destroy defers the actual removal until the end of the frame. The list is cleared at
            // once so the next Init starts empty.
            Destroy(_uiStatistics[i].gameObject);
        }
    
        _uiStatistics.Clear();
    }

    private void SetCharacter(int index)
    {
        if (index == 0)
        {
            _charStatisticChange.ActiveCharacter = true;
        }
        else
        {
            _charStatisticChange.ActiveCharacter = false;
            // This undoes the +1 offset of the "Active character" option. For example, option 3
            // picks _characters[2].
            _charStatisticChange.CharacterId = _characters[index - 1].Id;
        }
    }

    public void AddNewStatistic()
    {
        // A default Statistic is added to the data, and the window refresh is relied on to show a
        // row for it.
        _charStatisticChange.StatisticsToChange.Add(new Statistic());
        _controller.RefreshAll();
    }

    public void RemoveStatistic(Statistic statistic)
    {
        _charStatisticChange.StatisticsToChange.Remove(statistic);
    }

    public void AddCharacterClick()
    {
        _controller.AddNewCharacter();
        _controller.RefreshAll();
    }

    public void RemoveCharacterClick()
    {
        _nodeConsequence.StatisticsChange.Remove(_charStatisticChange);
        _controller.RefreshAll();
    }
}
