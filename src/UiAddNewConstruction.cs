/*
 * Fills a dropdown with the buildings that are not already in the given workshop data.
 * _buildingIds is kept parallel to the options, so a chosen index maps to a building id that is
 * passed to the controller.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;


public class UiAddNewConstruction : MonoBehaviour
{
    public TMP_Dropdown AvailableBuildingsDropdown;
    private UiWorkshopEditTab _controller;
    private List<int> _buildingIds;

    public void Init(UiWorkshopEditTab uiWorkshopEditTab, WorkshopComponentData workshopComponentData)
    {
        _controller = uiWorkshopEditTab;

        AvailableBuildingsDropdown.options.Clear();

        List<TMP_Dropdown.OptionData> newOptions = new List<TMP_Dropdown.OptionData> { new TMP_Dropdown.OptionData("Click to expand") }; 
        // The -1 pairs with the placeholder option, so option i matches _buildingIds[i].
        _buildingIds = new List<int>() { -1 };
        TMP_Dropdown.OptionData option;
        
        foreach (BuildingBaseData item in EditorSTF.ModData.BuildingsData)
        {
            // Skips any building whose Id already appears in the workshop's Buildings list.
            if (workshopComponentData.Buildings.Find(x => x.Id == item.Id) == null)
            {
                option = new TMP_Dropdown.OptionData(string.Format("[{0}] {1}", item.Id, item.GetTranslatedNameWithTier()));
                _buildingIds.Add(item.Id);
                newOptions.Add(option);
            }
        }

        AvailableBuildingsDropdown.AddOptions(newOptions);
    }

    public void DropdownValueChanged(int index)
    {
        _controller.AddBuilding(_buildingIds[index]);
    }

    public void DeleteButtonClick()
    {
        _controller.RemoveAddNewConstructionComponent();
    }
}
