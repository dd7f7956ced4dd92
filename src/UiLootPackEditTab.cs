/*
 * Drives the lootpack part of the economy editor. It shows a row of tabs, one per LootpackData,
 * and beneath it one list widget per LootpackList of the selected lootpack. Init matches the tab
 * row to the lootpack list by Id. Each edit (add, delete, reorder, add list) changes the data
 * first and then calls Refresh, which reruns Init and reselects the current tab. SelectLootpackTab
 * rebuilds the list widgets and rebinds the shared name and toggle editors to the selected
 * lootpack. After an edit, a coroutine puts both scroll positions back at end of frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UiLootPackEditTab : UiEconomyEditorTab
{
    #region PrefabsAndHolders
    [Header("Holders")]
    public Transform TabsHolder;
    public Transform ListsHolder;
    public Transform ButtonAddNewLootpackHolder;
    public Transform ButtonAddNewLootpackListItemHolder;
    public Transform TagNameInputFieldHolder;
    public Transform ShowNonOptimalMessageToggleHolder;
    
    public UiLootpackTab UiTabPrefab;
    public UiEditorAddButton UiAddNewButtonPrefab;
    public UiLootpackList UiLootpackListPrefab;

    public ScrollRect LootpackTabScrollRect;
    public ScrollRect LootpackListItemsScrollRect;
    #endregion
    /// <summary>
    /// Tab widgets in display order. Init appends new ones, and the move methods keep this order in
    /// step with _lootpacks, because sibling index and move-button state come from it.
    /// </summary>
    private List<UiLootpackTab> _uiTabs = new List<UiLootpackTab>();
    private List<UiLootpackList> _uiLists = new List<UiLootpackList>();
    
    private UiValueEditorEdit _uiLootpackName; //We will just reinit whole name, because this is a special UI
    private UiValueEditorEdit _uiShowNonOptimalMessageToggle;          //We will just reinit whole Toggle, because this is a special UI

    #region Bin

    [Header("Bin")]
    public UiBinItems UiBinPrefab;
    public Transform BinHolder;
    private UiBinItems _uiBin;

    #endregion
    private UiEditorAddButton _addLootpackBtn;
    private UiEditorAddButton _addListBtn;
    private List<LootpackData> _lootpacks;
    private LootpackData _selectedLootpack;
    /// <summary>
    /// Position of the highlighted list within _uiLists, with -1 meaning none. It survives rebuilds
    /// and lootpack switches; TrySelectLootpackListItemAndActivateInventory turns -1 or an
    /// out-of-range value into 0.
    /// </summary>
    private int _selectedLootpackListItemIndex = -1;
    /// <summary>
    /// Handle of the pending scroll-restore coroutine; while it is non-null no second one starts.
    /// </summary>
    private Coroutine _scrollerCoroutine;
    /// <summary>
    /// False until the first Init, which selects the first tab; later Inits reselect the current
    /// lootpack instead.
    /// </summary>
    private bool _initialized;

    private void OnEnable()
    {
        // Runs on every enable, so reopening the tab picks up the current ModData lootpacks.
        Init(EditorSTF.ModData.Lootpacks);
    }

    public void Init(List<LootpackData> lootPacks)
    {
        if (_uiBin == null)
        {
            _uiBin = Instantiate(UiBinPrefab, BinHolder);
        }

        _lootpacks = lootPacks;

        if (_addLootpackBtn == null)
        {
            _addLootpackBtn = Instantiate(UiAddNewButtonPrefab, ButtonAddNewLootpackHolder);
            _addLootpackBtn.Init("Add lootpack");
            // Clearing listeners first leaves this lambda as the button's only click handler.
            _addLootpackBtn.Button.onClick.RemoveAllListeners();
            _addLootpackBtn.Button.onClick.AddListener(() => { AddLootpack(); });
        }

        // Tabs are matched to lootpacks by Id, and a tab whose Id has vanished is destroyed.
        // Removals are collected first so _uiTabs is not changed while it is being indexed.
        List<UiLootpackTab> toDelete = new List<UiLootpackTab>();
        for (int i = 0; i < _uiTabs.Count; i++)
        {
            if (!_lootpacks.Exists(x => x.Id == _uiTabs[i].LootpackData.Id))
            {
                toDelete.Add(_uiTabs[i]);
            }
        }

        for (int i = 0; i < toDelete.Count; i++)
        {
            Destroy(toDelete[i].gameObject);
            _uiTabs.Remove(toDelete[i]);
        }
        
        for (int i = 0; i < lootPacks.Count; i++)
        {
            // An existing tab is reused and re-inited with its current index, so its label and
            // move buttons follow renames and reordering. An unmatched lootpack gets a new tab
            // appended at the end.
            var uiTab = _uiTabs.Find(x => x.LootpackData.Id == lootPacks[i].Id);
            if (uiTab == null)
            {
                uiTab = Instantiate(UiTabPrefab, TabsHolder);
                uiTab.Init(lootPacks[i], this, i);
                _uiTabs.Add(uiTab);
            }
            else
            {
                uiTab.Init(lootPacks[i], this, i);
            }
        }

        // On the first run the first tab is selected, if there is one. After that the selection is
        // found again by reference. If the selected lootpack was deleted, GetSelectedUiLootpackTab
        // returns null and SelectLootpackTab falls back to the first tab.
        if (!_initialized)
        {
            if (_uiTabs.Count > 0)
            {
                SelectLootpackTab(_uiTabs[0]);
            }
            
            _initialized = true;
        }
        else if (_selectedLootpack != null)
        {
            SelectLootpackTab(GetSelectedUiLootpackTab());
        }
        
        // Keeps the add-lootpack button after any tabs instantiated above.
        _addLootpackBtn.transform.parent.SetAsLastSibling();
    }
    
    public void DeleteLootpackTab(UiLootpackTab uiLootpackTab)
    {
        _lootpacks.Remove(uiLootpackTab.LootpackData);
        // Also strips this Id from the ModData piles so nothing still points at the deleted
        // lootpack.
        EditorSTF.ModData.RemoveAllLootpacksWithIdFromPiles(uiLootpackTab.LootpackData.Id);
        Refresh();
        TryToRestoreLootpackScrollBarsPositions();
    }

    public void SelectLootpackTab(UiLootpackTab uiTab)
    {
        // With no tab given, the first tab is used. With no tabs at all, the selection and lists
        // are cleared and Init is rerun. Because _initialized is already true and
        // _selectedLootpack is null, that Init selects nothing, so the recursion stops.
        if (uiTab == null)
        {
            if (_uiTabs.Count > 0)
            {
                uiTab = _uiTabs[0];
            }
            else
            {
                _selectedLootpack = null;
                ClearUiLists();
                TrySelectLootpackListItemAndActivateInventory();
                Init(_lootpacks);
                return;
            }
        }

        _selectedLootpack = uiTab.LootpackData;
        for (int i = 0; i < _uiTabs.Count; i++)
        {
            _uiTabs[i].IsSelected = _uiTabs[i] == uiTab;
        }

        // List widgets are rebuilt in LootpackLists order, so a widget's position in _uiLists
        // equals its list's index.
        ClearUiLists();
        
        for (int i = 0; i < _selectedLootpack.LootpackLists.Count; i++)
        {
            var uiList = Instantiate(UiLootpackListPrefab, ListsHolder);
            uiList.Init(_selectedLootpack, _selectedLootpack.LootpackLists[i], this);
            uiList.OnSingleLeftClick += LootpackListItemSingleClickHandler;
            _uiLists.Add(uiList);
        }
        
        // The index carries over from the previous lootpack. For example, index 2 becomes 0 when
        // the newly selected lootpack has only one list.
        TrySelectLootpackListItemAndActivateInventory();

        if (_addListBtn == null)
        {
            _addListBtn = Instantiate(UiAddNewButtonPrefab, ButtonAddNewLootpackListItemHolder);
            _addListBtn.Init("Add new");
            _addListBtn.Button.onClick.RemoveAllListeners();
            _addListBtn.Button.onClick.AddListener(() => { AddList(); });
        }
        
        _addListBtn.transform.parent.SetAsLastSibling();

        if (_selectedLootpack != null)
        {
            // The name and toggle editors are created once and later only rebound to the new
            // lootpack, so their callbacks always act on _selectedLootpack.
            if (_uiLootpackName == null)
            {
                _uiLootpackName = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_selectedLootpack, nameof(LootpackData.Name), TagNameInputFieldHolder, OnEndEditInputField, CanCurrentNameBeChanged);
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_selectedLootpack, nameof(LootpackData.Name), _uiLootpackName);
            }

            if (_uiShowNonOptimalMessageToggle == null)
            {
                _uiShowNonOptimalMessageToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_selectedLootpack,
                    nameof(LootpackData.ShowMessageIsNotOptimal), ShowNonOptimalMessageToggleHolder,null,null);
                SetSizesForCustomToggle();
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_selectedLootpack, nameof(LootpackData.ShowMessageIsNotOptimal), _uiShowNonOptimalMessageToggle);
            }
        }
        

        var selectedUiLootpackTab = _uiTabs.Find(x => x.LootpackData.Id == _selectedLootpack.Id);
        RefreshTabButtons(selectedUiLootpackTab);
    }

    private void SetSizesForCustomToggle()
    {
        // The cast expects the generator to have built a UiCheckboxEditorEdit for this bool field;
        // any other type throws InvalidCastException.
        var uiCheckbox = (UiCheckboxEditorEdit) _uiShowNonOptimalMessageToggle;
        uiCheckbox.TextHolder.SetWidth(550);
        
        (uiCheckbox.CheckboxOffButton.transform as RectTransform).SetWidth(600);
        (uiCheckbox.CheckboxOnButton.transform as RectTransform).SetWidth(600);
    }

    private void LootpackListItemSingleClickHandler(UiLootpackList uiLootpackListItem)
    {
        // The index in _uiLists matches the list's index in LootpackLists, because both are built
        // in the same order.
        _selectedLootpackListItemIndex = _uiLists.IndexOf(uiLootpackListItem);
        TrySelectLootpackListItemAndActivateInventory();
    }

    private void ClearUiLists()
    {
        for (int i = 0; i < _uiLists.Count; i++)
        {
            Destroy(_uiLists[i].gameObject);
        }

        _uiLists.Clear();
    }

    private void TrySelectLootpackListItemAndActivateInventory()
    {
        if (_uiLists.Count > 0)
        {
            foreach (var uiList in _uiLists)
            {
                uiList.SetBackgroundImageAsSelected(false);
            }

            if (_selectedLootpackListItemIndex == -1 || _selectedLootpackListItemIndex >= _uiLists.Count)
            {
                _selectedLootpackListItemIndex = 0;
            }
            
            var uiLootpackList = _uiLists[_selectedLootpackListItemIndex];
            uiLootpackList.SetBackgroundImageAsSelected(true);
            // The highlighted list's inventory becomes the active one; with no lists, the active
            // inventory is reset instead.
            uiLootpackList.UiInventory.SetThisInventoryAsActive();
        }
        else
        {
            EditorInventory.ResetActiveInventory();
        }
    }

    /// <summary>
    /// Called after a list has been removed from the selected lootpack. With three lists and index
    /// 2 selected, a delete leaves two lists and the index becomes 1. Deleting the only list gives
    /// -1, which leads to the empty case on the next selection.
    /// </summary>
    public void SetSelectedLootpackListItemIndexAfterRemovingAndRefresh()
    {
        int itemsCount = _selectedLootpack.LootpackLists.Count;

        if (_selectedLootpackListItemIndex >= itemsCount)
        {
            _selectedLootpackListItemIndex = itemsCount - 1;
        }

        Refresh();
        TryToRestoreLootpackScrollBarsPositions();
    }

    /// <summary>
    /// Waits until end of frame, then forces a canvas update before and after setting the position,
    /// so it is applied against the current content size.
    /// </summary>
    private IEnumerator ForceScrollToPos(Vector2 pos, ScrollRect scrollRectToSet)
    {
        yield return new WaitForEndOfFrame();

        Canvas.ForceUpdateCanvases();
        scrollRectToSet.normalizedPosition = pos;
        Canvas.ForceUpdateCanvases();
    }

    public void MoveUpElement(LootpackData lootPackDataElement)
    {
        // The tab's move-up button is disabled at index 0, which keeps indexOfUiElement - 1 in
        // range for UI clicks.
        var uiTabItem = _uiTabs.Find(x => x.LootpackData == lootPackDataElement);
        if (uiTabItem != null)
        {
            int indexOfUiElement = _uiTabs.IndexOf(uiTabItem);
            _uiTabs.Move(indexOfUiElement, indexOfUiElement - 1);

            int myNewIndex = _uiTabs.IndexOf(uiTabItem);
            uiTabItem.transform.SetSiblingIndex(myNewIndex);
        }

        int indexOfLootpackDataElement = _lootpacks.IndexOf(lootPackDataElement);
        // The data list is reordered as well, so the saved lootpack order matches the tab row.
        _lootpacks.Move(indexOfLootpackDataElement, indexOfLootpackDataElement - 1);


        RefreshTabButtons(uiTabItem);
        TryToRestoreLootpackScrollBarsPositions();
    }

    public void MoveDownElement(LootpackData lootPackDataElement)
    {
        // Mirror of MoveUpElement; the down button is disabled on the last tab, which keeps index
        // + 1 in range.
        var uiTabItem = _uiTabs.Find(x => x.LootpackData == lootPackDataElement);
        if (uiTabItem != null)
        {
            int indexOfUiElement = _uiTabs.IndexOf(uiTabItem);
            _uiTabs.Move(indexOfUiElement, indexOfUiElement + 1);

            int myNewIndex = _uiTabs.IndexOf(uiTabItem);
            uiTabItem.transform.SetSiblingIndex(myNewIndex);
        }

        int indexOfLootpackDataElement = _lootpacks.IndexOf(lootPackDataElement);
        _lootpacks.Move(indexOfLootpackDataElement, indexOfLootpackDataElement + 1);

        RefreshTabButtons(uiTabItem);
        TryToRestoreLootpackScrollBarsPositions();
        
    }
    
    private void RefreshTabButtons(UiLootpackTab tab)
    {
        if (tab != null)
        {
            // Example with four tabs: index 0 gets only down enabled, index 3 only up, and indexes
            // 1 and 2 get both.
            int indexOf = _uiTabs.IndexOf(tab);
            tab.MoveUpButton.interactable = (indexOf > 0);
            tab.MoveDownButton.interactable = (indexOf < _uiTabs.Count - 1);
        }
    }

    private bool CanCurrentNameBeChanged(string input)
    {
        // The input is not inspected; an edit is allowed as long as the selected lootpack still
        // has a tab.
        return _uiTabs.Exists(x => x.LootpackData.Id == _selectedLootpack.Id);
    }

    private void OnEndEditInputField()
    {
        var uiTab = _uiTabs.Find(x => x.LootpackData.Id == _selectedLootpack.Id);
        if (uiTab != null)
        {
            uiTab.ChangeName(_selectedLootpack.Name);
        }
    }
    
    private void AddList()
    {
        if (_selectedLootpack != null)
        {
            _selectedLootpack.LootpackLists.Add(new LootpackList());
            // The new empty list becomes the selected one, and Refresh rebuilds the widgets and
            // highlights it.
            _selectedLootpackListItemIndex = _selectedLootpack.LootpackLists.Count - 1;
            Refresh();
            TryToRestoreLootpackScrollBarsPositions();
        }
    }

    private UiLootpackTab GetSelectedUiLootpackTab()
    {
        for (int i = 0; i < _uiTabs.Count; i++)
        {
            if (_uiTabs[i].LootpackData == _selectedLootpack)
            {
                return _uiTabs[i];
            }
        }

        return null;
    }

    private void AddLootpack()
    {
        _lootpacks.Add(new LootpackData(EditorSTF.ModData.GetNextIdForLootpack()));
        Refresh();
        TryToRestoreLootpackScrollBarsPositions();
    }
    
    public void Refresh()
    {
        Init(_lootpacks);
    }
    
    public void TryToRestoreLootpackScrollBarsPositions()
    {
        TryToRestoreScrollBarPositions(LootpackTabScrollRect,LootpackListItemsScrollRect);
    }
    
    public void TryToRestoreScrollBarPositions(ScrollRect scrollRect1, ScrollRect scrollRect2)
    {
        // Calls made while a restore is pending are ignored, so the positions captured by the
        // first call win.
        if (_scrollerCoroutine == null)
        {
            _scrollerCoroutine = StartCoroutine(RestoreScrollBarPositions(scrollRect1, scrollRect2));
        }
    }

    private IEnumerator RestoreScrollBarPositions(ScrollRect scrollRect1, ScrollRect scrollRect2)
    {
        // Positions are read at once, before destroyed and new widgets change the layout, and
        // written back after end of frame. Inactive scroll rects are skipped.
        var pos1 = scrollRect1.normalizedPosition;
        var pos2 = scrollRect2.normalizedPosition;
        yield return new WaitForEndOfFrame();

        if (scrollRect1.gameObject.activeInHierarchy) scrollRect1.normalizedPosition = pos1;
        if (scrollRect2.gameObject.activeInHierarchy) scrollRect2.normalizedPosition = pos2;
        
        _scrollerCoroutine = null;
    }
}
