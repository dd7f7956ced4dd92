using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System;

public class UiSpecialCharacter : MonoBehaviour
{
    public Button AddButton;
    public Button RemoveButton;
    public TMP_Dropdown UiCharactersDropdown;
    private NodeRequirement _nodeRequirement;
    private TodoRequirement _todoRequirement;
    private NodeConsequence _nodeConsequence;
    /// <summary>
    /// The character id shown when the row is built. Later dropdown changes go straight into the
    /// data list, not into this field.
    /// </summary>
    private uint _characterId;
    private UiRequirementEditWindow _controller;
    private UiTodoRequirementEditWindow _todoController;
    private UiConsequenceEditWindow _consequenceController;
    private List<CharacterBaseData> _characters;
    /// <summary>
    /// The position in the owning id list that this row edits. For example, with index 2 the row
    /// writes SpecialCharacters[2].
    /// </summary>
    private int _listIndex;

    public void Init(UiRequirementEditWindow uiRequirementEditWindow, NodeRequirement nodeRequirement, uint charId, int index)
    {
        _controller = uiRequirementEditWindow;
        _characterId = charId;
        _nodeRequirement = nodeRequirement;
        _listIndex = index;
        SetUI();
    }

    public void Init(UiTodoRequirementEditWindow uiTaskController, TodoRequirement todoRequirement, uint charId, int index)
    {
        _todoController = uiTaskController;
        _characterId = charId;
        _todoRequirement = todoRequirement;
        _listIndex = index;
        SetUI();
    }

    public void Init(UiConsequenceEditWindow controller, NodeConsequence consequence, uint charId, int index)
    {
        _consequenceController = controller;
        _characterId = charId;
        _nodeConsequence = consequence;
        _listIndex = index;
        SetUI();
    }

    private void SetUI()
    {
        var options = new List<TMP_Dropdown.OptionData>();
        // Option i is built from CharactersData[i], and SetCharacter relies on that same order.
        _characters = EditorSTF.ModData.CharactersData;
        for (int i = 0; i < _characters.Count; i++)
        {
            var optionData = new TMP_Dropdown.OptionData
            {
                text = _characters[i].Name
            };
            options.Add(optionData);
        }
        UiCharactersDropdown.ClearOptions();
        UiCharactersDropdown.AddOptions(options);
        // Selects the list position of the first character whose Id matches _characterId.
        UiCharactersDropdown.value = _characters.IndexOf(_characters.Find(x => x.Id == _characterId));
        UiCharactersDropdown.onValueChanged.RemoveAllListeners();
        // The listener is attached after the value is set, so the initial selection doesn't write
        // into the data.
        UiCharactersDropdown.onValueChanged.AddListener(new UnityAction<int>((int x) => SetCharacter(x)));
    }

    private void SetCharacter(int index)
    {
        // The first non-null data object decides which list is written. Only the object set by the
        // Init overload that was used is non-null.
        if (_nodeRequirement != null)
        {
            _nodeRequirement.SpecialCharacters[_listIndex] = _characters[index].Id;
        }
        else if (_todoRequirement != null)
        {
            _todoRequirement.CharacterIds[_listIndex] = _characters[index].Id;
        }
        else if (_nodeConsequence != null)
        {
            _nodeConsequence.RewardCharacters[_listIndex] = _characters[index].Id;
        }
    }

    public void AddClick()
    {
        // The checks follow the same order as in SetCharacter. The controller that was set decides
        // how a character is added.
        if (_controller != null)
        {
            _controller.AddSpecialCharacter();
        }
        else if (_todoController != null)
        {
            _todoController.AddSpecialCharacter();
        }
        else if (_consequenceController != null)
        {
            _consequenceController.AddSpecialCharacter();
        }
    }

    public void RemoveClick()
    {
        if (_controller != null)
        {
            // Passes this row's own index so the controller removes the matching entry.
            _controller.RemoveSpecialCharacter(_listIndex);
        }
        else if (_todoController != null)
        {
            _todoController.RemoveSpecialCharacter(_listIndex);
        }
        else if (_consequenceController != null)
        {
            _consequenceController.RemoveSpecialCharacter(_listIndex);
        }
    }
}
