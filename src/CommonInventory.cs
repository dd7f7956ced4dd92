/*
 * Wraps an unlimited inventory and shows it in the common inventory window. Start binds the window
 * to this inventory and sets the container to 9999 slots. It also hooks rot, achievement and
 * scavenge events, which OnDestroy unhooks, and registers a daily check for items about to rot.
 * Opening and closing go through the window. Opening replays scale animations for items added or
 * changed since the last init and then clears that cache, so each animation plays once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Elvivia.Windows;

//wrapper na Inventory wyświetlany w oknie, wspólnym dla wszystkich postaci znajdujących się na scavenge
public class CommonInventory : UnlimitedInventory
{
    public UiInteractionButton UiCommonInventoryButtonPrefab;

    /// <summary>
    /// Follows whether the window is open rather than the inventory's own flag, so
    /// CommonInventoryButtonClick toggles on what the player sees.
    /// </summary>
    public override bool IsActive
    {
        get { return StaticTagFinder.WindowsManager.UiWindowCommonInventory.IsWindowOpen(); }
    }

    public UiInteractionButton UiButton;
    private bool _achievmentAdded;

    private void Start()
    {
        // The scavenge manager can be null, so the subscription is guarded, and OnDestroy repeats
        // the same guard.
        if (StaticTagFinder.ScavengeManager != null)
            StaticTagFinder.ScavengeManager.OnScavengeStartedOrEnded += SetUiButton;

        StaticTagFinder.WindowsManager.UiWindowCommonInventory.InitWindowStartValues();
        UiButton.SetButtonSprites(StaticTagFinder.IODatabase.CommonInventoryButtonIcon, null, null);
        UiButton.InitTooltip("GuiCommonInventoryHeaderText");
        UiButton.Button.onClick.AddListener(CommonInventoryButtonClick);

        Inventory.OnItemRotted += AddNotificationOnItemRotted;
        // Intro items are removed before the window is bound below, so the window never shows
        // them.
        if (StaticTagFinder.IntroController != null)
            Inventory.RemoveItems(StaticTagFinder.IntroController.ItemsToRemoveOnStart);

        StaticTagFinder.WindowsManager.UiWindowCommonInventory.Init(Inventory);
        Inventory.ItemPlace = ItemContainer.CommonInventory;
        // A slot count this large means the shared store has no practical slot limit.
        Inventory.Slots = 9999;
        Inventory.OnInventoryStateChanged += TryAddValuablesAchievment;

        // Runs CheckForRottingItems once each new day, at low priority among the day actions.
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Low, CheckForRottingItems);
    }

    /// <summary>
    /// Stops at the first changeable item whose RotTime is 960 or less, so at most one notification
    /// is raised per call. An item at 900 triggers it, and one at 1000 is skipped.
    /// </summary>
    public void CheckForRottingItems()
    {
        for (var index = 0; index < Inventory.Items.Count; index++)
        {
            var item = Inventory.Items[index];
            var normalRottingTime = 960;
            if (!item.IsChangeable || !(item.RotTime <= normalRottingTime)) continue;
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.ItemsAlmostRottenInCommonInventory);
            return;
        }
    }
    
    /// <summary>
    /// The event's arguments are ignored; the rotted notice is queued for the start of the next day
    /// rather than shown now.
    /// </summary>
    private void AddNotificationOnItemRotted(Inventory inventory, List<int> inputIds, List<int> outputIds)
    {
        StaticTagFinder.UiNotificationsManager.
            TryAddNotificationOnStartNewDay(NotificationType.ItemsRottedInCommonInventory);
    }

    /// <summary>
    /// Runs on every inventory change. It unlocks the achievement once five or more items with id
    /// 510 are held, and the flag then stops repeat calls for the life of this component.
    /// </summary>
    private void TryAddValuablesAchievment(Inventory inv)
    {
        if (inv.GetAmountOfItemsWithId(510) >= 5 && !_achievmentAdded)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_ITEMS_OWNED_VALUABLES);
            _achievmentAdded = true;
        }
    }

    private void OnDestroy()
    {
        if (StaticTagFinder.ScavengeManager != null)
            StaticTagFinder.ScavengeManager.OnScavengeStartedOrEnded -= SetUiButton;
        Inventory.OnItemRotted -= AddNotificationOnItemRotted;
        Inventory.OnInventoryStateChanged -= TryAddValuablesAchievment;
    }

    /// <summary>
    /// The button is hidden while state is true and shown again when it is false.
    /// </summary>
    private void SetUiButton(bool state)
    {
        UiButton.gameObject.SetActive(!state);
    }

    /// <summary>
    /// Sorts and stacks the window tabs first, then raises the state-changed event so listeners see
    /// the sorted result.
    /// </summary>
    public void SortStackItemsAndCallEvent(bool sortItems = true)
    {
        StaticTagFinder.WindowsManager.UiWindowCommonInventory.SortStackAndSetItemsInTabs(sortItems);
        Inventory.CallOnInventoryStateChanged();
    }

    /// <summary>
    /// A button click opens the inventory without breaking the selected character's work, and
    /// closes it with the added-items cache cleared.
    /// </summary>
    public void CommonInventoryButtonClick()
    {
        if (IsActive)
            CloseCommonInventory(false, true);
        else
            OpenCommonInventory(false);
    }

    /// <summary>
    /// True only outside a text event, and only when either the game is in castle mode with the
    /// window's main button interactable, or it is in scavenge mode. The backpack window or the
    /// common window must also be open.
    /// </summary>
    public bool CanBeClosed()
    {
        return !StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.TEXT_EVENT)
            && ((StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE)
                 && StaticTagFinder.WindowsManager.UiWindowCommonInventory.MainButton.Button.interactable)
                || StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            && (StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.IsOpen
                || StaticTagFinder.WindowsManager.UiWindowCommonInventory.IsWindowOpen());
    }

    /// <summary>
    /// Uses the same mode gate as CanBeClosed, negated. In the castle it toggles the common
    /// inventory. Otherwise it closes the selected character's backpack if open, or opens it if
    /// time is running.
    /// </summary>
    public void ChangePanelState()
    {
        if ((StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.TEXT_EVENT)) ||
            ((!StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE) ||
              !StaticTagFinder.WindowsManager.UiWindowCommonInventory.MainButton.Button.interactable) &&
             !StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE)))
            return;
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
            CommonInventoryButtonClick();
        else if (StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.IsOpen)
            StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.CloseWindowFromCode();
        else if (!TimeController.IsTimeStopped())
            StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.Init(StaticTagFinder.UnitsManager.SelectedCharacter,
                false);
    }

    /// <summary>
    /// With breakWork, the selected character is passed to OpenWindow; otherwise null is passed.
    /// Hiding the close button also disables the main button, which makes CanBeClosed false in the
    /// castle.
    /// </summary>
    public void OpenCommonInventory(bool breakWork = true, bool hideCloseButton = false)
    {
        var selectedChar = StaticTagFinder.UnitsManager.SelectedCharacter;

        var window = StaticTagFinder.WindowsManager.UiWindowCommonInventory;
        window.Init(Inventory);
        window.ClearAnimationCoroutinesForAllSlots();
        window.OpenWindow(breakWork ? selectedChar : null);
        Inventory.ActiveInventory = true;

        if (hideCloseButton)
        {
            window.HideCloseButton();
            window.MainButton.SetButtonInteractable(false, false);
        }

        window.PlayScaleImageAnimationForNewItems(_itemsAddedSinceLastInit);
        window.PlayScaleAmountAnimationForItemsWithAmountChanged(_itemWithAmountChangedSinceLastInit);
        
        ClearAddedItemsCache();
    }

    /// <summary>
    /// The added-items cache is only cleared on request; if it is kept, those animations play again
    /// on the next open.
    /// </summary>
    public void CloseCommonInventory(bool closeSelectedCharInventory = false, bool clearAddedItemsCache = false, bool selectPreviousCharacter = true)
    {
        var character = closeSelectedCharInventory ? StaticTagFinder.UnitsManager.SelectedCharacter : null;
        StaticTagFinder.WindowsManager.UiWindowCommonInventory.CloseWindow(character, selectPreviousCharacter);
        if (clearAddedItemsCache)
            ClearAddedItemsCache();
    }

    /// <summary>
    /// The base animation also runs on the window's matching slot, if it shows one.
    /// </summary>
    protected override void PlayScaleImageAnimationForItem(Item item)
    {
        base.PlayScaleImageAnimationForItem(item);
        StaticTagFinder.WindowsManager.UiWindowCommonInventory.TryPlayScaleImageAnimationForItem(item);
    }

    /// <summary>
    /// The item is ignored and both the base view and the window refresh as a whole.
    /// </summary>
    protected override void RefreshWindow(Item item)
    {
        base.RefreshWindow(null);
        StaticTagFinder.WindowsManager.UiWindowCommonInventory.RefreshWindow(null);
    }

    public void TakeAllItemsFromBackpack(CharacterEquipmentOld equipment)
    {
        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(equipment.Backpack, Inventory, null, false);
    }
    
    /// <summary>
    /// Only backpacks of playable characters inside the castle are emptied; all others are left as
    /// they are.
    /// </summary>
    public void TakeItemsFromAllBackpacksInCastle()
    {
        var list = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (var i = 0; i < list.Count; i++)
        {
            if (!list[i].IsInsideCastle)
                continue;
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(list[i].Equipment.Backpack, Inventory, null, false);
        }
    }

    /// <summary>
    /// Ammo counts as a weapon here. Items keep their inventory order in the result.
    /// </summary>
    public List<Item> GetWeapons()
    {
        var weapons = new List<Item>();
        for (var i = 0; i < Inventory.Items.Count; i++)
        {
            var item = Inventory.Items[i];
            if(item.HasComponent(ItemComponentType.MeleeWeapon) || item.HasComponent(ItemComponentType.RangedWeapon) || item.HasComponent(ItemComponentType.Ammo))
                weapons.Add(item);
        }
        return weapons;
    }

    public void SetButtonTooltipActiveInActiveWindow(bool state)
    {
        StaticTagFinder.WindowsManager.UiWindowCommonInventory.MainButton.SetTooltipActive(state);
    }
}
