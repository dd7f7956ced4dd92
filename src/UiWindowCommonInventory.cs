/*
 * Common inventory window. The first Init builds one tab for every ItemCategory except the first
 * enum value, plus an item list for every category, and subscribes to inventory changes. A refresh
 * may sort the items, force-stacks them, sorts them into the category lists, and hands each tab
 * its list. The main toggle button is created once and disabled while the NightChoices mode is
 * active. The animation methods pass each changed or new item on to the tabs.
 */
using Siege;
using Elvivia.Utilities;
using Elvivia.Windows;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiWindowCommonInventory : UiBaseWindow
{
    public Transform Window;
    public TextMeshProUGUI HeaderText;
    public Button CloseButton;
    public UiCommonInventoryTab UiTabPrefab;
    public Transform TabsHolder;
    public Image FrameImage;

    private bool _initialized;
    private Inventory _inventory;

    public UiInteractionButton MainButton { get; private set; }
    private BooleanAction _onStartExplorationAction;
    private BooleanAction _onEndExplorationAction;
    public Transform UiButtonHolder;
    private bool _initializedOnStart = false;
    private List<UiCommonInventoryTab> _inventoryTabs = new List<UiCommonInventoryTab>();
    public Dictionary<ItemCategory, List<Item>> _sortedItems = new Dictionary<ItemCategory, List<Item>>();

    /// <summary>
    /// Inventories pause in between in every game mode except Scavenge.
    /// </summary>
    public override bool ShouldPauseBetweenInventories => !StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge);

    private void Awake()
    {
        // The window starts hidden and only opens through OpenThisWindow.
        Type = UiSelectableType;
        WantToBeActive = false;

        SubscribeToDisabler();
    }

    public void InitWindowStartValues()
    {
        // This guard means the main button and both game-mode actions are created only once.
        if (!_initializedOnStart)
        {
            HeaderText.text = LanguageManager.Translate("GuiCommonInventoryHeaderText");

            MainButton = Instantiate(StaticTagFinder.CommonInventory.UiCommonInventoryButtonPrefab, UiButtonHolder);
            MainButton.SetButtonSprites(StaticTagFinder.IODatabase.CommonInventoryButtonIcon);
            MainButton.Button.onClick.AddListener(StaticTagFinder.CommonInventory.CommonInventoryButtonClick);
            MainButton.InitTooltip("GuiPressAgainToClose");

            // The returned action handles are stored so OnDestroy can unregister exactly these
            // actions.
            _onStartExplorationAction = StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.NightChoices, true, () =>
            {
                SetButtonInteractable(false);
            });
            _onEndExplorationAction = StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.NightChoices, false, () =>
            {
                SetButtonInteractable(true);
            });

            _initializedOnStart = true;
        }
    }

    public void SetButtonInteractable(bool state)
    {
        MainButton.SetButtonInteractable(state);
    }

    private void OnDestroy()
    {
        // Reads _inventory, so Init must have run before this object is destroyed.
        _inventory.OnInventoryStateChanged -= RefreshTabs;
        UnubsribeFromDisabler();
        StaticTagFinder.GameModeManager.UnRegisterGameModeChangedAction(GameMode.NightChoices, _onStartExplorationAction);
        StaticTagFinder.GameModeManager.UnRegisterGameModeChangedAction(GameMode.NightChoices, _onEndExplorationAction);
    }

    public void CloseButtonClick()
    {
        // The window is marked as closed by the button before CloseWindow runs, and the cache of
        // added items is cleared afterwards.
        SetAsWasClosedByButtonClick(true);
        CloseWindow(null, true);
        StaticTagFinder.CommonInventory.ClearAddedItemsCache();
    }

    public void RefreshWindow(Item itemToRefresh = null)
    {
        // With no item, this is a full refresh, which RefreshThisWindow runs only while this
        // object is active. With an item, it re-sorts only when the item came from another
        // inventory place; an item from this inventory keeps the current order but is still
        // stacked.
        if (itemToRefresh == null)
        {
            RefreshThisWindow();
        }
        else if (gameObject.activeSelf)
        {
            SortStackAndSetItemsInTabs(itemToRefresh.InInventory.ItemPlace != _inventory.ItemPlace);
        }

        // The amount animation runs for the item even when the window is inactive.
        if (itemToRefresh != null)
        {
            for (int i = 0; i < _inventoryTabs.Count; i++)
            {
                _inventoryTabs[i].TryToPlayChangeAmountAnimationForItem(itemToRefresh);
            }
        }
    }

    public void ClearAnimationCoroutinesForAllSlots()
    {
        for (int i = 0; i < _inventoryTabs.Count; i++)
        {
            _inventoryTabs[i].ClearAnimationCoroutinesForAllSlots();
        }
    }

    public void PlayScaleAmountAnimationForItemsWithAmountChanged(List<Item> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            Item itemToRefresh = items[i];

            if (itemToRefresh != null)
            {
                for (int j = 0; j < _inventoryTabs.Count; j++)
                {
                    _inventoryTabs[j].TryToPlayChangeAmountAnimationForItem(itemToRefresh);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while the window is closed. Unlike TryPlayScaleImageAnimationForItem, every tab
    /// is tried for each item rather than stopping at the first match.
    /// </summary>
    public void PlayScaleImageAnimationForNewItems(List<Item> items)
    {
        if (!IsWindowOpen())
            return;

        for (int i = 0; i < items.Count; i++)
        {
            Item itemToRefresh = items[i];

            if (itemToRefresh != null)
            {
                for (int j = 0; j < _inventoryTabs.Count; j++)
                {
                    _inventoryTabs[j].TryToPlayImageScaleAnimationForItem(itemToRefresh);
                }
            }
        }
    }

    public void TryPlayScaleImageAnimationForItem(Item item)
    {        
        if (item != null && IsWindowOpen())
        {
            for (int j = 0; j < _inventoryTabs.Count; j++)
            {
               CommonInventorySlot slot = _inventoryTabs[j].TryToPlayImageScaleAnimationForItem(item);

                // Stops at the first tab that has a matching slot, so at most one slot animates.
                if (slot != null)
                    break;
            }
        }
    }

    public void Init(Inventory inventory)
    {
        // Only the first call stores the inventory and builds the tabs; later calls ignore the
        // argument and only re-sort.
        if (!_initialized)
        {
            _inventory = inventory;

            _closeButton = CloseButton;

            InitTabs();

            _initialized = true;
        }

        SortStackAndSetItemsInTabs();        
    }

    public Item GetItemInSlot()
    {
        return null;
    }

    /// <summary>
    /// Each tab gets the dictionary's own list object, so clearing the lists at the start of the
    /// next call also empties the list the tab holds.
    /// </summary>
    public void SetItemsInTabs()
    {
        foreach (var list in _sortedItems)
        {
            list.Value.Clear();
        }

        for (int i = 0; i < _inventory.Items.Count; i++)
        {
            Item item = _inventory.Items[i];
            // Every category has a key because InitTabs fills the dictionary for all enum values.
            _sortedItems[item.ItemCategory].Add(item);
        }

        for (int i = 0; i < _inventoryTabs.Count; i++)
        {
            _inventoryTabs[i].SetTab(_sortedItems[_inventoryTabs[i].ItemCategory]);
        }
    }

    public void SortStackAndSetItemsInTabs(bool sortItems = true)
    {
        if (sortItems)
        {
            _inventory.Items.Sort(ItemComparer.CompareBySortingOrderAndIdAndAmountAndRottingState);
        }

        // ForceStackItems returns the list that replaces the inventory's items, so stacking runs
        // after sorting.
        _inventory.Items = StaticTagFinder.InventoryManager.ForceStackItems(_inventory.Items); 

        SetItemsInTabs();
    }

    /// <summary>
    /// Adds up the rows of active tabs, counting each tab's pooled rows even when some are hidden.
    /// </summary>
    public int GetRowsCount()
    {
        int amount = 0;

        for (int i = 0; i < _inventoryTabs.Count; i++)
        {
            if (_inventoryTabs[i].gameObject.activeSelf)
            {
                amount += _inventoryTabs[i].GetTabRowsCount();
            }
        }

        return amount;
    }

    private void InitTabs()
    {
        _inventory.OnInventoryStateChanged += RefreshTabs;

        ItemCategory[] enumValues = (ItemCategory[])Enum.GetValues(typeof(ItemCategory));

        // Tabs start at index 1 and lists at index 0, so an enum with N values gives N-1 tabs and
        // N lists. Items of the first value get a list but no tab.
        for (int i = 1; i < enumValues.Length; i++)
        {
            UiCommonInventoryTab tab = Instantiate(UiTabPrefab, TabsHolder);
            tab.Init(enumValues[i]);
            _inventoryTabs.Add(tab);
        }

        for (int i = 0; i < enumValues.Length; i++)
        {
            _sortedItems.Add(enumValues[i], new List<Item>());
        }
    }

    /// <summary>
    /// Called on inventory state changes; it only redistributes items, without sorting or stacking.
    /// </summary>
    private void RefreshTabs(Inventory inv)
    {
        SetItemsInTabs();
    }

    public void SetCloseButtonActiveState(bool state)
    {
        if (_closeButton != null)
        {
            _closeButton.gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// The inventory is marked inactive and the main button is re-enabled before an open Bastion
    /// window is closed along with this one.
    /// </summary>
    protected override void CloseThisWindow(Character character)
    {
        _inventory.ActiveInventory = false;
        UiManager.Instance.UiItemToolTip.HideItemTooltip();

        WantToBeActive = false;
        ChangeActivity();

        MainButton.SetButtonInteractable(true);

        if (StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen())
        {
            StaticTagFinder.WindowsManager.UiWindowBastion.CloseWindow();
        }
    }

    /// <summary>
    /// Toggles the Window child instead of this object, so this object stays active and
    /// RefreshThisWindow can still refresh.
    /// </summary>
    protected override void ChangeActivity()
    {
        Window.gameObject.SetActive(WantToBeActive);
    }

    protected override void OpenThisWindow(Character Character)
    {
        _inventory.ActiveInventory = true;

        WantToBeActive = true;
        ChangeActivity();
    }

    protected override void RefreshThisWindow()
    {
        if (gameObject.activeSelf)
            SortStackAndSetItemsInTabs();
    }

    protected override void PlaySoundOnOpening()
    {
        // The open sound plays only when the common inventory is the only window open.
        if (StaticTagFinder.WindowsManager.IsOnlyCommonInventoryOpened())
            StaticTagFinder.AudioController.PlayOpenInventorySoundEffect();
    }

    protected override void PlaySoundOnClose()
    {
        // The close sound is skipped while the Bastion or NightChoices window is still open.
        if (!StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen() &&
            !StaticTagFinder.WindowsManager.UiWindowNightChoices.IsWindowOpen())
        {
            StaticTagFinder.AudioController.PlayCloseInventorySoundEffect();
        }
    }
}
