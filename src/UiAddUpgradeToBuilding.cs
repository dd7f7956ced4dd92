/*
 * Lets the user pick the building that the selected building upgrades into. Every other building
 * is listed in a dropdown, and the chosen id is written to the upgrade component's NextBuildingId.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UiAddUpgradeToBuilding : MonoBehaviour
{
    public TMP_Dropdown AvailableBuildingsDropdown;
    private UiUpgradeEditTab _upgradeController;
    private BuildingBaseData _selectedBuilding;
    private List<int> _buildingIds;

    public void Init(BuildingBaseData selectedBuilding, UiUpgradeEditTab controller)
    {
        _selectedBuilding = selectedBuilding;
        _upgradeController = controller;
        AvailableBuildingsDropdown.options.Clear();
        var choices = new List<TMP_Dropdown.OptionData>
        {
            new TMP_Dropdown.OptionData("Select building")
        };

        // Index 0 holds -1 for the "Select building" placeholder, which keeps this list aligned
        // with the dropdown options: option 3 maps to _buildingIds[3].
        _buildingIds = new List<int> { -1 };

        TMP_Dropdown.OptionData newOption;
        foreach (var x in EditorSTF.ModData.BuildingsData)
        {
            // The selected building is left out, so it cannot be picked as its own upgrade target
            // here.
            if (x != _selectedBuilding)
            {
                newOption = new TMP_Dropdown.OptionData($"[{x.Id}] {x.GetTranslatedNameWithTier()}");
                _buildingIds.Add(x.Id);
                choices.Add(newOption);
            }
        }

        AvailableBuildingsDropdown.AddOptions(choices);

        AvailableBuildingsDropdown.onValueChanged.RemoveAllListeners();
        AvailableBuildingsDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
    }

    private void OnDropdownValueChanged(int index)
    {
        var buildingData = EditorSTF.ModData.GetBuildingBaseData(_buildingIds[index]);
        BuildingComponentDataBase upgradeComponent = null;
        if (_selectedBuilding.HasComponent(BuildingType.Upgrade, out upgradeComponent))
        {
            // Nothing is written when no building data comes back for the chosen id or when the
            // building has no upgrade component.
            if (buildingData != null)
            {
                var upgrade = (UpgradeComponentData)upgradeComponent;

                upgrade.NextBuildingId = buildingData.Id;
                // Re-runs the tab's Init with the changed building data so it shows the new
                // target.
                _upgradeController.Init(_selectedBuilding);
            }
        }
    }
}
