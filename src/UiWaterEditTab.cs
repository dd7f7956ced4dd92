/*
 * Builds the water-production editor rows for a building that has a water component: one
 * multi-field row per weather key for morning production and one per key for daytime rain and
 * storm production. Each dictionary maps a row caption to the names of the component fields that
 * row edits. Rows are generated on the first Init and only rebound to the new component on later
 * calls, and every row checks input through IsInProperRange.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Specific edit tab for Watercollector buildings
/// </summary>
public class UiWaterEditTab : UiEditTab
{
    Dictionary<string, string[]> _morningDataDict = new Dictionary<string, string[]>
    {
        {"Dry", new string[] {"MorningHighDryProduction", "MorningLowDryProduction"}},
        {"Sunny", new string[] {"MorningHighSunnyProduction", "MorningLowSunnyProduction"}},
        {"Cloudy", new string[] {"MorningHighCloudyProduction", "MorningLowCloudyProduction"}},
        {"Rain", new string[] {"MorningHighRainProduction", "MorningLowRainProduction"}},
        {"Storm", new string[] {"MorningHighStormProduction", "MorningLowStormProduction"}}
    };


    Dictionary<string, string[]> _dayDataDict = new Dictionary<string, string[]>
    {
        {"Rain", new string[] {"RainProductionMin", "RainProductionMax"}},
        {"Storm", new string[] {"StormProductionMin", "StormProductionMax"}}
    };

    public Transform ProductionLabelsHolder;
    public Transform DayRainfallProductionLabelsHolder;

    WaterComponentData _waterComponent;

    List<UiMultipleInputFieldEditorEdit> _uiValuesList;

    public override void Init(BuildingBaseData buildingBaseData)
    {
        base.Init(buildingBaseData);
        BuildingComponentDataBase component;
        // A building without a water component returns here, leaving the rows and _waterComponent
        // as they were.
        if (!buildingBaseData.HasComponent(BuildingType.Water, out component))
        {
            return;
        }

        _waterComponent = (WaterComponentData) component;

        if (_uiValuesList == null)
        {
            _uiValuesList = new List<UiMultipleInputFieldEditorEdit>();
            UiMultipleInputFieldEditorEdit uiMultipleInputFieldEditorEdit;
            foreach (var pair in _morningDataDict)
            {
                uiMultipleInputFieldEditorEdit = EditorSTF.UiValueEditorGenerator.GenerateMultipleUiField(_waterComponent, pair.Value, pair.Key, ProductionLabelsHolder, condition: IsInProperRange);
                _uiValuesList.Add(uiMultipleInputFieldEditorEdit);
            }

            foreach (var pair in _dayDataDict)
            {
                uiMultipleInputFieldEditorEdit = EditorSTF.UiValueEditorGenerator.GenerateMultipleUiField(_waterComponent, pair.Value, pair.Key, DayRainfallProductionLabelsHolder, condition: IsInProperRange);
                _uiValuesList.Add(uiMultipleInputFieldEditorEdit);
            }
        }
        else
        {
            // Later calls point the existing rows at the new component instead of generating a
            // second set.
            foreach (var uiValue in _uiValuesList)
            {
                uiValue.UpdateFields(_waterComponent);
            }
        }
    }

    bool IsInProperRange(string input)
    {
        int value;
        // Accepts whole numbers from 0 to 100 inclusive: "100" passes, while "101", "-1" or any
        // text TryIntParse rejects fails.
        return input.TryIntParse(out value) && value >= 0 && value <= 100;
    }
}
