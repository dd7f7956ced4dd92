/*
 * Edits one entry of a NodeRequirement's CharacterTypes list, picked by its position, through a
 * dropdown of the allowed CharacterBehaviourType values. The selection is written back into that
 * list slot. Add and remove clicks go to the owning UiRequirementEditWindow together with the slot
 * index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterType : MonoBehaviour
{
    public Button AddButton;
    public Button RemoveButton;
    public TMP_Dropdown UiCharactersDropdown;
    private NodeRequirement _nodeRequirement;
    private CharacterBehaviourType _characterType;
    private UiRequirementEditWindow _controller;
    private List<CharacterBehaviourType> _availableTypes = new List<CharacterBehaviourType>();
    private List<CharacterBaseData> _characters;
    /// <summary>
    /// Position in _nodeRequirement.CharacterTypes that this row edits. It must match the list,
    /// since SetCharacter writes to that index directly.
    /// </summary>
    private int _listIndex;

    public void Init(UiRequirementEditWindow uiRequirementEditWindow, NodeRequirement nodeRequirement, CharacterBehaviourType charType,
        int index, List<CharacterBehaviourType> availableTypes)
    {
        _availableTypes = availableTypes;
        _controller = uiRequirementEditWindow;
        _characterType = charType;
        _nodeRequirement = nodeRequirement;
        _listIndex = index;

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        _characters = EditorSTF.ModData.CharactersData;

        for (int i = 0; i < availableTypes.Count; i++)
        {
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData() { text = availableTypes[i].ToString() };
            options.Add(option);
        }

        UiCharactersDropdown.ClearOptions();
        UiCharactersDropdown.AddOptions(options);
        UiCharactersDropdown.value = _availableTypes.IndexOf(charType);
        UiCharactersDropdown.onValueChanged.RemoveAllListeners();
        UiCharactersDropdown.onValueChanged.AddListener(delegate (int x) { SetCharacter(x); });
    }

    void SetCharacter(int index)
    {
        // Dropdown option i is _availableTypes[i], because the options were built in that order.
        _nodeRequirement.CharacterTypes[_listIndex] = _availableTypes[index];
    }

    public void AddClick()
    {
        _controller.AddCharacterType();
    }

    public void RemoveClick()
    {
        _controller.RemoveCharacterType(_listIndex);
    }
}
