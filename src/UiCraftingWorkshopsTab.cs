using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Economy tab listing the mod's buildings. Selecting one opens it in the component edit window;
/// the list is rebuilt from the mod data whenever the tab opens or a building's model changes.
/// </summary>
public class UiCraftingWorkshopsTab : UiEconomyEditorTab
{
    public Transform BuildingsHolder;
    public UiBuildingSelectItem UiBuildingSelectItemPrefab;
    public UiBuildingComponentEditWindow UiBuildingComponentEditWindow;

    private readonly List<UiBuildingSelectItem> _uiBuildings = new List<UiBuildingSelectItem>();
    private BuildingBaseData _selectedBuilding;

    /// <summary>
    /// Before a mod is being edited there is nothing to list.
    /// </summary>
    private void OnEnable()
    {
        if (EditorSTF.MainController != null && EditorSTF.MainController.EditedData != null)
        {
            LoadWorkshops(true);
        }
    }

    /// <summary>
    /// Rebuilds the list from the mod data. With keepSelection the building selected before stays
    /// selected and is opened again, so its edit tabs show the new data; otherwise, or when it is
    /// gone, the first building is selected.
    /// </summary>
    public void LoadWorkshops(bool keepSelection)
    {
        ClearList();

        List<BuildingBaseData> buildings = EditorSTF.ModData.BuildingsData;
        for (int i = 0; i < buildings.Count; i++)
        {
            UiBuildingSelectItem uiBuilding = Instantiate(UiBuildingSelectItemPrefab, BuildingsHolder);
            uiBuilding.Init(buildings[i], this);
            _uiBuildings.Add(uiBuilding);
        }

        BuildingBaseData toSelect = keepSelection && _selectedBuilding != null && buildings.Contains(_selectedBuilding) ? _selectedBuilding : null;
        if (toSelect == null && buildings.Count > 0)
        {
            toSelect = buildings[0];
        }

        if (toSelect != null)
        {
            SelectBuilding(toSelect);
        }
    }

    public void SelectBuilding(BuildingBaseData buildingData)
    {
        _selectedBuilding = buildingData;

        for (int i = 0; i < _uiBuildings.Count; i++)
        {
            _uiBuildings[i].IsSelected = _uiBuildings[i].BuildingData == buildingData;
        }

        UiBuildingComponentEditWindow.Init(buildingData);
    }

    /// <summary>
    /// Deletes a building chosen in the list: it is selected and its main tab opened, and the main
    /// tab then removes it, clears every reference to it and finally calls DeleteUiBuilding.
    /// </summary>
    public void DeleteBuilding(BuildingBaseData buildingData)
    {
        SelectBuilding(buildingData);
        UiBuildingComponentEditWindow.SelectComponent(BuildingType.None);

        UiEditTab[] tabs = UiBuildingComponentEditWindow.ComponentTabs;
        for (int i = 0; i < tabs.Length; i++)
        {
            UiMainEditTab mainTab = tabs[i] as UiMainEditTab;
            if (mainTab != null)
            {
                mainTab.DeleteBuildingClick();
                return;
            }
        }
    }

    /// <summary>
    /// Removes the list entry of a building already removed from the data. If it was selected,
    /// the first remaining building is selected instead.
    /// </summary>
    public void DeleteUiBuilding(BuildingBaseData buildingData)
    {
        UiBuildingSelectItem uiBuilding = _uiBuildings.Find(x => x.BuildingData == buildingData);
        if (uiBuilding != null)
        {
            _uiBuildings.Remove(uiBuilding);
            Destroy(uiBuilding.gameObject);
        }

        if (_selectedBuilding == buildingData)
        {
            _selectedBuilding = null;
            if (_uiBuildings.Count > 0)
            {
                SelectBuilding(_uiBuildings[0].BuildingData);
            }
        }
    }

    public void UpdateNameOfBuildingWithId(int id)
    {
        for (int i = 0; i < _uiBuildings.Count; i++)
        {
            if (_uiBuildings[i].BuildingData.Id == id)
            {
                _uiBuildings[i].UpdateName();
            }
        }
    }

    private void ClearList()
    {
        for (int i = 0; i < _uiBuildings.Count; i++)
        {
            Destroy(_uiBuildings[i].gameObject);
        }

        _uiBuildings.Clear();
    }
}
