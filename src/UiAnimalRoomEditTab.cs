/*
 * Edits a building's animal room component. The component's fields get generated editors, created
 * on the first Init and only updated with new data on later ones. Animal names appear as one
 * comma-separated text field, which is split back into the list on every edit.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiAnimalRoomEditTab : UiEditTab
{
    private AnimalBuildingData _animalBuildingData;
    private UiValueEditorEdit[] _uiTogglesInfo;

    public UiAddAnimalInAnimalRoom UiAddAnimalPrefab;
    public Transform FieldsHolder;
    public TMP_InputField InputField;

    public override void Init(BuildingBaseData buildingBaseData)
    {
        base.Init(buildingBaseData);

        // Cleared first so that a building without an animal room component keeps no data from the
        // previous building.
        _animalBuildingData = null;

        BuildingComponentDataBase animalBuildingBase;
        if (BuildingType == global::BuildingType.AnimalRoom &&
            buildingBaseData.HasComponent(global::BuildingType.AnimalRoom, out animalBuildingBase))
        {
            _animalBuildingData = (AnimalBuildingData)animalBuildingBase;
            _animalBuildingData.Init();

            if (_uiTogglesInfo == null)
            {
                _uiTogglesInfo = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(
                   _animalBuildingData,
                    FieldsHolder,
                    null,
                    null,
                    ValueEditorEditType.Default,
                    "AnimnalData");
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(
                    _animalBuildingData,
                    _uiTogglesInfo,
                    "AnimnalData");
            }

            // Listeners are removed before the text is rebuilt, because each assignment to text
            // fires onValueChanged and would rewrite AnimalNames from a half-built string.
            InputField.onValueChanged.RemoveAllListeners();
            InputField.text = string.Empty;

            // Joins the names with commas and no spaces, so ["Cow", "Goat"] becomes "Cow,Goat".
            for (var i = 0; i < _animalBuildingData.AnimalNames.Count; i++)
            {
                InputField.text += _animalBuildingData.AnimalNames[i];

                if (i < _animalBuildingData.AnimalNames.Count - 1)
                {
                    InputField.text += ",";
                }

            }

            InputField.onValueChanged.AddListener(OnNameChanged);
        }
    }

    private void OnNameChanged(string n)
    {
        // Spaces are kept, so "Cow, Goat" yields "Cow" and " Goat". An empty field yields a list
        // holding one empty name.
        string[] values = n.Split(',');

        _animalBuildingData.AnimalNames = new List<string>();

        for (var i = 0; i < values.Length; i++)
        {
            _animalBuildingData.AnimalNames.Add(values[i]);
        }

    }
}
