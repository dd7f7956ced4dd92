using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiAnimalStatusSelectItem : MonoBehaviour
{
    public Button AddButton;
    public Button RemoveButton;

    public TMP_Dropdown UiDropdown;
    public TMP_InputField UiInputField;
    public Toggle[] RelationshipOfOrderToggles;


    private TodoRequirement _todoRequirement;
    private AnimalStatusData _animalStatusData;
    private UiTodoRequirementEditWindow _controller;

    public void Init(
        UiTodoRequirementEditWindow controller,
        TodoRequirement todoRequirement,
        AnimalStatusData animalStatusData,
        int index
        )
    {
        _controller = controller;
        _todoRequirement = todoRequirement;
        _animalStatusData = animalStatusData;

        // Only the last row shows Add, and the first row never shows Remove, so these rows cannot
        // empty the list. With three rows, Add appears on row 2 and Remove on rows 1 and 2.
        AddButton.gameObject.SetActive(index == _todoRequirement.AnimalStatuses.Count - 1);
        RemoveButton.gameObject.SetActive(index != 0);

        SetInitialStateRelationshipOfOrderToggles();
        InitDropdown();
    }

    private void InitDropdown()
    {
        UiInputField.text = _animalStatusData.Value.ToString();
        // The options are animal ids shown as text, but the stored AnimalStatusType is the
        // option's position: with ids 5 and 8, picking "8" stores 1.
        var arrayOfStatusId = EditorSTF.ModData.AnimalBaseData.Select(a => a.Id).ToArray();

        var choices = new List<TMP_Dropdown.OptionData>();

        for (var i = 0; i < arrayOfStatusId.Length; i++)
        {

            var newOption = new TMP_Dropdown.OptionData()
            {
                text = arrayOfStatusId[i].ToString(),
            };
            choices.Add(newOption);
        }

        UiDropdown.ClearOptions();
        UiDropdown.AddOptions(choices);
        UiDropdown.value = _animalStatusData.AnimalStatusType;

        UiDropdown.onValueChanged.RemoveAllListeners();
        UiDropdown.onValueChanged.AddListener(x => SetAnimalStatusType(x));
    }

    private void SetInitialStateRelationshipOfOrderToggles()
    {
        foreach (var t in RelationshipOfOrderToggles)
        {
            t.isOn = false;
        }

        // The enum value indexes the toggle array, so the toggles must be in the same order as
        // RelationshipOfOrder.
        RelationshipOfOrderToggles[(int)_animalStatusData.RelationshipOfOrder].isOn = true;
    }

    public void RelationshipToggleChanged(int value)
    {
        var t = RelationshipOfOrderToggles[value];

        // Only a toggle being switched on writes a value; a toggle switched off changes nothing.
        if (t.isOn)
        {
            _animalStatusData.RelationshipOfOrder = (RelationshipOfOrder)value;
        }
    }

    public void UpdateValue(string input)
    {
        var inInt = 0.0f;

        // Input that fails to parse or exceeds 100 is dropped, and the field is rewritten with the
        // stored value either way, so typing 150 brings the old value back.
        if (input.TryPositiveFloatParse(out inInt) && inInt <= 100.0f)
        {
            _animalStatusData.Value = inInt;
        }

        UiInputField.text = _animalStatusData.Value.ToString();
    }

    public void RemoveClick()
    {
        _todoRequirement.AnimalStatuses.Remove(_animalStatusData);
        _controller.RefreshAnimalStatuses();
    }

    public void AddClick()
    {
        var animalStatus = new AnimalStatusData();
        _todoRequirement.AnimalStatuses.Add(animalStatus);
        _controller.RefreshAnimalStatuses();
    }

    private void SetAnimalStatusType(int option)
    {
        _animalStatusData.AnimalStatusType = option;
    }
}
