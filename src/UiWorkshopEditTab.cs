/*
 * Editor tab that lists a building's workshop entries as UiWorkshopBuild rows and lets the user
 * add, remove, reorder and import them. Each change mutates _workshopComponent.Buildings and then
 * rebuilds every row through Init. The rebuild destroys and re-instantiates the rows, reselects
 * one by _selectedWorkshopIndex and makes that row's inventory active. Because rebuilding and
 * panel changes shift the layout, they also queue a coroutine that puts the scroll position back
 * at the end of the frame. Init must run first, since it sets the data the other methods read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UiWorkshopEditTab : UiEditTab
{
    public Transform ContentHolder;
    public UiWorkshopBuild UiWorkshopBuildPrefab;
    public Button AddNewBuildingButton;
    public UiAddNewConstruction UiAddNewConstructionPrefab;
    public ScrollRect WorkshopItemsScrollRect;

    /// <summary>
    /// The workshop list being edited; _uiWorkshopBuildings holds one row per entry in the same
    /// order.
    /// </summary>
    private WorkshopComponentData _workshopComponent;
    private List<UiWorkshopBuild> _uiWorkshopBuildings = new List<UiWorkshopBuild>();
    private UiAddNewConstruction _uiAddNewConstruction;
    /// <summary>
    /// -1 means nothing is selected yet. Out-of-range values are reset to 0 when the rows are
    /// rebuilt.
    /// </summary>
    private int _selectedWorkshopIndex = -1;
    /// <summary>
    /// Non-null while a scroll restore is pending, which stops a second one from starting.
    /// </summary>
    private Coroutine _scrollerCoroutine;

    public override void Init(BuildingBaseData buildingBaseData)
    {
        base.Init(buildingBaseData);

        if (_buildingBaseData.HasComponent(BuildingType.Workshop, out BuildingComponentDataBase baseData))
        {
            _workshopComponent = (WorkshopComponentData)baseData;
        }

        InitBuildings();
    }

    public void Refresh()
    {
        // Rebuilds all rows from the current data without changing which building is edited.
        Init(_buildingBaseData);
    }

    private void InitBuildings()
    {
        for (int i = 0; i < _uiWorkshopBuildings.Count; i++)
        {
            Destroy(_uiWorkshopBuildings[i].gameObject);
        }

        _uiWorkshopBuildings.Clear();

        for (int i = 0; i < _workshopComponent.Buildings.Count; i++)
        {
            var uiWorkshopBuild = Instantiate(UiWorkshopBuildPrefab, ContentHolder);
            uiWorkshopBuild.Init(_workshopComponent.Buildings[i], this);
            // The first row cannot move up and the last cannot move down, so a single row has both
            // buttons disabled.
            uiWorkshopBuild.MoveUpButton.interactable = (i > 0);
            uiWorkshopBuild.MoveDownButton.interactable = (i < _workshopComponent.Buildings.Count - 1);
            uiWorkshopBuild.OnSingleLeftClick += WorkshopBuildSingleClickHandler;
            _uiWorkshopBuildings.Add(uiWorkshopBuild);
        }
        
        TrySelectWorkshopBuildItemAndActivateInventory();

        AddNewBuildingButton.gameObject.SetActive(true);
        // New rows are appended as the last children, so the add button's container is moved back
        // to the end to stay below them.
        AddNewBuildingButton.gameObject.transform.parent.SetAsLastSibling();
        if (_uiAddNewConstruction != null)
        {
            _uiAddNewConstruction.gameObject.transform.SetAsLastSibling();
            // Any open add-new panel is hidden on every rebuild.
            _uiAddNewConstruction.gameObject.SetActive(false);    
        }
        TryToRestoreWorkshopScrollBarPositions();
    }

    private void WorkshopBuildSingleClickHandler(UiWorkshopBuild uiWorkshopBuild)
    {
        // IndexOf returns -1 for a row not in the list, and the next step treats that as no
        // selection and picks the first row.
        _selectedWorkshopIndex = _uiWorkshopBuildings.IndexOf(uiWorkshopBuild);
        TrySelectWorkshopBuildItemAndActivateInventory();
        TryToRestoreWorkshopScrollBarPositions();
    }

    private void TrySelectWorkshopBuildItemAndActivateInventory()
    {
        if (_uiWorkshopBuildings.Count > 0)
        {
            foreach (var uiBuildingAdded in _uiWorkshopBuildings)
            {
                uiBuildingAdded.SetBackgroundImageAsSelected(false);
            }

            // For example, a stored index of 3 with only 2 rows falls back to row 0.
            if (_selectedWorkshopIndex == -1 || _selectedWorkshopIndex >= _uiWorkshopBuildings.Count)
            {
                _selectedWorkshopIndex = 0;
            }

            var currentBuildingAdded = _uiWorkshopBuildings[_selectedWorkshopIndex];
            currentBuildingAdded.SetBackgroundImageAsSelected(true);
            currentBuildingAdded.SetThisInventoryAsActive();
        }
        else
        {
            // With no rows, no workshop inventory stays active.
            EditorInventory.ResetActiveInventory();
        }
    }

    public void MoveUpItem(WorkshopBuildingData workshopData)
    {
        var wsTab = _uiWorkshopBuildings.Find(x => x.WorkshopBuildingData == workshopData);
        if (wsTab != null)
        {
            int currentIndex = _uiWorkshopBuildings.IndexOf(wsTab);
            // The row order is updated first. Refresh then rebuilds from the data list, so the
            // data order is what ends up on screen.
            _uiWorkshopBuildings.Move(currentIndex, currentIndex - 1);
            wsTab.transform.SetSiblingIndex(_uiWorkshopBuildings.IndexOf(wsTab));
        }

        int index = _workshopComponent.Buildings.IndexOf(workshopData);
        _workshopComponent.Buildings.Move(index, index - 1);
        Refresh();
    }
    
    public void MoveDownItem(WorkshopBuildingData workshopData)
    {
        var wsTab = _uiWorkshopBuildings.Find(x => x.WorkshopBuildingData == workshopData);
        if (wsTab != null)
        {
            int currentIndex = _uiWorkshopBuildings.IndexOf(wsTab);
            _uiWorkshopBuildings.Move(currentIndex, currentIndex + 1);
            wsTab.transform.SetSiblingIndex(_uiWorkshopBuildings.IndexOf(wsTab));
        }

        int index = _workshopComponent.Buildings.IndexOf(workshopData);
        _workshopComponent.Buildings.Move(index, index + 1);
        Refresh();
    }

    private void RefreshTabButtons(UiWorkshopBuild tab)
    {
        if (tab != null)
        {
            var currentIndex = _uiWorkshopBuildings.IndexOf(tab);
            tab.MoveUpButton.interactable = currentIndex > 0;
            tab.MoveDownButton.interactable = currentIndex < _uiWorkshopBuildings.Count - 1;
        }
    }

    public void SetSelectedWorkshopBuildingAfterDeleting()
    {
        if (_workshopComponent != null)
        {
            var wsBuildingsCount = _workshopComponent.Buildings.Count;
            // This clamps to the last entry. For example, with index 2 and a list that drops to 2
            // entries, the index becomes 1. An empty list gives -1, which leads to the no-rows
            // branch.
            if (_selectedWorkshopIndex >= wsBuildingsCount)
            {
                _selectedWorkshopIndex = wsBuildingsCount - 1;
            }
        }
    }

    #region Add New Building To Workshop

    public void AddNewConstructionBuildingButtonClick()
    {
        // A fresh panel is created on each click. It is placed last, then the add button's
        // container is moved after it and hidden.
        _uiAddNewConstruction = Instantiate(UiAddNewConstructionPrefab, ContentHolder);
        _uiAddNewConstruction.Init(this, _workshopComponent);
        _uiAddNewConstruction.gameObject.SetActive(true);
        _uiAddNewConstruction.gameObject.transform.SetAsLastSibling();
        AddNewBuildingButton.gameObject.transform.parent.SetAsLastSibling();
        AddNewBuildingButton.gameObject.SetActive(false);
        TryToRestoreWorkshopScrollBarPositions();
    }

    public void RemoveAddNewConstructionComponent()
    {
        _uiAddNewConstruction.gameObject.SetActive(false);
        AddNewBuildingButton.gameObject.SetActive(true);
        AddNewBuildingButton.gameObject.transform.parent.SetAsLastSibling();
        TryToRestoreWorkshopScrollBarPositions();
    }

    public void AddBuilding(int id)
    {
        // Ids are kept unique, so an id already in the list only triggers a rebuild, with no add
        // and no change of selection.
        var buildingInList = _workshopComponent.Buildings.Find(x => x.Id == id);
        if (buildingInList == null)
        {
            //add
            var newBuildingToAdd = new WorkshopBuildingData();
            newBuildingToAdd.Id = id;
            _workshopComponent.Buildings.Add(newBuildingToAdd);
            // Selects the newly appended entry, which is last.
            _selectedWorkshopIndex = _workshopComponent.Buildings.Count - 1;
        }

        Init(_buildingBaseData);
    }

    public void RemoveBuilding(WorkshopBuildingData buildingData)
    {
        _workshopComponent.Buildings.Remove(buildingData);
        SetSelectedWorkshopBuildingAfterDeleting();
        Init(_buildingBaseData);
    }

    public void ImportBuildingsFromPreviousTiers()
    {
        // Looks up the previous tier by this building's Id. Without one, nothing changes and no
        // rebuild happens.
        var previousTierBuildingData = EditorSTF.ModData.GetBuildingDataUpgradableTo(_buildingBaseData.Id);

        if (previousTierBuildingData == null)
        {
            Debug.LogWarning("No previous building found.");
            return;
        }

        if(previousTierBuildingData.HasComponent(BuildingType.Workshop, out var baseData))
        {
            var oldWorkshopComp = (WorkshopComponentData)baseData;

            for (var i = 0; i < oldWorkshopComp.Buildings.Count; i++)
            {
                // Entries whose id already exists here are skipped, so current settings are kept
                // and repeated imports add nothing twice.
                var targetBuilding = _workshopComponent.Buildings.Find(x => x.Id == oldWorkshopComp.Buildings[i].Id);
                if (targetBuilding == null)
                {
                    // A new object is built from the old entry, so the previous tier's instance is
                    // not added to this list.
                    var newWorkshopBuildingData = new WorkshopBuildingData(oldWorkshopComp.Buildings[i]);
                    _workshopComponent.Buildings.Add(newWorkshopBuildingData);
                }
            }
        }

        Init(_buildingBaseData);
    }

    #endregion

    public void TryToRestoreWorkshopScrollBarPositions()
    {
        if (_scrollerCoroutine == null)
        {
            _scrollerCoroutine = StartCoroutine(RestoreScrollBarPosition(WorkshopItemsScrollRect));
        }
    }

    /// <summary>
    /// Captures the position now and waits for the end of the frame so the rebuilt layout is in
    /// place before writing it back. It skips the write if the scroll view is inactive. Clearing
    /// the field lets the next call start a new restore.
    /// </summary>
    private IEnumerator RestoreScrollBarPosition(ScrollRect scrollRect1)
    {
        var pos1 = scrollRect1.normalizedPosition;

        yield return new WaitForEndOfFrame();

        if (scrollRect1.gameObject.activeInHierarchy)
        {
            scrollRect1.normalizedPosition = pos1;
        }
        _scrollerCoroutine = null;
    }
}
