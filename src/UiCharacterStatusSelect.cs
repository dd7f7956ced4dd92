using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterStatusSelect : MonoBehaviour
{
    public UiCharacterStatusItemSelect UiCharacterStatusItemSelectPrefab;
    public TMP_Dropdown UiCharacterDropdown;
    public Button AddNewCharacterButton;
    public Button RemoveCharacterButton;
    private UiTodoRequirementEditWindow _controller;
    private TodoRequirement _todoRequirement;
    private UiRequirementEditWindow _nodeController;
    private NodeRequirement _nodeRequirement;
    private CharacterStatusData _characterStatusData;
    /// <summary>
    /// Rows created by the last InitUi, kept so DestroyUi can remove them before a rebuild.
    /// </summary>
    private List<UiCharacterStatusItemSelect> _uiStatistics = new List<UiCharacterStatusItemSelect>();
    private List<CharacterBaseData> _characters;

    public void Init(UiTodoRequirementEditWindow controller, TodoRequirement todoRequirement, CharacterStatusData characterStatusData)
    {
        _controller = controller;
        _todoRequirement = todoRequirement;
        _characterStatusData = characterStatusData;
        InitUi();
    }

    public void Init(UiRequirementEditWindow controller, NodeRequirement nodeRequirement, CharacterStatusData characterStatusData)
    {
        _nodeController = controller;
        _nodeRequirement = nodeRequirement;
        _characterStatusData = characterStatusData;
        InitUi();
    }

    void InitUi()
    {
        DestroyUi();

        for (int i = 0; i < _characterStatusData.Statistics.Count; i++)
        {
            // Rows are instantiated under this object's parent, so they sit beside this component
            // in the layout rather than inside it.
            UiCharacterStatusItemSelect newStatistic = Instantiate(UiCharacterStatusItemSelectPrefab, this.transform.parent);

            if (_nodeController != null)
            {
                newStatistic.Init(this, _nodeController, _characterStatusData.Statistics[i]);
            }
            else if (_controller)
            {
                newStatistic.Init(this, _controller, _characterStatusData.Statistics[i]);
            }
            
            // Only the last row shows Add, and the first row never shows Remove. With three
            // statistics, row 0 shows no buttons, row 1 only Remove, and row 2 both. A single
            // statistic shows Add alone.
            newStatistic.AddButton.gameObject.SetActive(i == _characterStatusData.Statistics.Count - 1);
            newStatistic.RemoveButton.gameObject.SetActive(i > 0);
            _uiStatistics.Add(newStatistic);
        }

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        string defaultText = string.Empty;

        if(_nodeController != null)
        {
            defaultText = "Active character";
        }
        else if(_controller)
        {
            defaultText = "Any character";
        }

        TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData() { text = defaultText };
        options.Add(option);

        // Option k (k ≥ 1) stands for _characters[k - 1]; SetCharacter relies on the same offset.
        _characters = EditorSTF.ModData.CharactersData;

        for (int i = 0; i < _characters.Count; i++)
        {
            option = new TMP_Dropdown.OptionData() { text = _characters[i].Name };
            options.Add(option);
        }

        UiCharacterDropdown.ClearOptions();
        UiCharacterDropdown.AddOptions(options);

        if(_nodeController != null)
        {
            // Option 0 is chosen when the mode's flag is set. Otherwise the stored CharacterId is
            // looked up and shifted by one past the default option.
            UiCharacterDropdown.value = _characterStatusData.ActiveCharacter ? 0 : _characters.IndexOf(_characters.Find(x => x.Id == _characterStatusData.CharacterId)) + 1;
        }
        else if(_controller)
        {
            UiCharacterDropdown.value = _characterStatusData.AnyCharacter ? 0 : _characters.IndexOf(_characters.Find(x => x.Id == _characterStatusData.CharacterId)) + 1;
        }

        // The listener is attached after the value is set, so the initial selection is not written
        // back. Old listeners are removed so rebuilds do not stack them.
        UiCharacterDropdown.onValueChanged.RemoveAllListeners();
        UiCharacterDropdown.onValueChanged.AddListener(delegate (int x) { SetCharacter(x); });
    }

    public void DestroyUi()
    {
        for (int i = 0; i < _uiStatistics.Count; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so old rows can exist briefly.
            // The list is cleared at once so they are not handed to Destroy again.
            Destroy(_uiStatistics[i].gameObject);
        }

        _uiStatistics.Clear();
    }

    void SetCharacter(int index)
    {
        // For example, index 0 sets the mode's flag and leaves CharacterId unchanged, while index
        // 3 clears the flag and stores _characters[2].Id.
        if(index == 0)
        {
            if(_nodeController != null)
            {
                _characterStatusData.ActiveCharacter = true;
            }
            else if(_controller)
            {
                _characterStatusData.AnyCharacter = true;
            }
        }
        else
        {
            if(_nodeController != null)
            {
                _characterStatusData.ActiveCharacter = false;
            }
            else if(_controller)
            {
                _characterStatusData.AnyCharacter = false;
            }
            
            _characterStatusData.CharacterId = _characters[index - 1].Id;
        }
    }

    public void RemoveCharacter()
    {
        if(_nodeController != null)
        {
            _nodeRequirement.CharacterStatuses.Remove(_characterStatusData);
            _nodeController.RefreshAll();
        }
        else if(_controller != null)
        {
            _todoRequirement.CharacterStatuses.Remove(_characterStatusData);
            _controller.RefreshCharacterStatuses();
        }
    }

    public void RemoveStatistic(Statistic statistic)
    {
        _characterStatusData.Statistics.Remove(statistic);
    }

    public void AddCharacterClick()
    {
        if(_nodeController != null)
        {
            _nodeController.AddNewCharacter();
            _nodeController.RefreshAll();
        }
        else if(_controller)
        {
            _controller.AddNewCharacter();
            _controller.RefreshCharacterStatuses();
            _controller.TryToScrollCharacterStatusesScrollBar();
        }
    }
    public void AddNewStatistic()
    {
        _characterStatusData.Statistics.Add(new Statistic());

        if(_nodeController != null)
        {
            _nodeController.RefreshAll();
        }
        else if(_controller)
        {
            _controller.RefreshCharacterStatuses();
            _controller.TryToRestoreCharacterStatusesScrollBar();
        }
    }
}
