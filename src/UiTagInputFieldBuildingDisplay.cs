/*
 * Shows the building's translated name with its tier on every edit, ignoring the input;
 * SetBuildingBaseData must be called before OnEdit.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class UiTagInputFieldBuildingDisplay : UiTagInputFieldDisplay
{
    private BuildingBaseData _buildingData;

    public void SetBuildingBaseData(BuildingBaseData data)
    {
        _buildingData = data;
    }

    public override void OnEdit(string input)
    {
        DisplayedText.text = _buildingData.GetTranslatedNameWithTier();
    }
}
