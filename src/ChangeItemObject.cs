/*
 * Turns one item of StartItemID into one item of EndItemID through timed work. StartInteraction
 * moves the input from the mode's inventory into the object's own inventory and then starts the
 * work. FinishWork adds the output to the mode's inventory, or drops it when no slot is free,
 * while BreakWork returns any input still held. The button's interactable state follows
 * HaveEnoughItems. It is refreshed on changes to the common inventory, on changes to the
 * scavenger's backpack and on each new day; InitData subscribes to these events and OnDestroy
 * removes them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeItemObject : InteractiveObjectBase
{
    private ChangeItemObjectData _changeItemObjectData;
    /// <summary>
    /// Holds the input item while the work runs; InitData creates it once with 100 slots.
    /// </summary>
    private Inventory _inventory; 

    private Character _registeredCharacter;
    private bool _inventoryActionsRegistered;
    private bool _disabledButton;
    /// <summary>
    /// True only inside FinishWork, so inventory events raised while adding the output do not break
    /// the work.
    /// </summary>
    private bool _finishingAction;

    protected override float _interactiveDistance
    {
        get
        {
            return InteractiveConstants.InteractiveDistanceToChangeItemObject;
        }
    }

    protected override void OnDestroy()
    {
        // Outside the editor, and only when CoreLoop exists, subscriptions are removed and the
        // base cleanup runs.
        if (!SiegeEditorMainController.IsEditor && StaticTagFinder.CoreLoop != null)
        {
            TryUnregisterInventoryActions();
            base.OnDestroy();
        }
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (!_interacting && HaveEnoughItems())
        {
            _characterAction = characterAction;
            _uiInteractionPanel.StopButtonGlow();

            // Moved before StartWork, so a later inventory check sees the input as gone;
            // _finishingAction and the check of the kiln inventory stop this from breaking the work
            // wrongly.
            MoveItemsToObjectInventory();

            float workingSpeed = _characterAction.Character.CharacterPerksModifier.InteractionsMultiplier;

            _characterAction.StartWork(new Work(WorkType, Progress, _changeItemObjectData.InteractionTime, 1, CharacterInterruptableActivityType.DefaultInteraction, false, true, false, true, true, false, CharacterEmotionActivityType.NONE, workingSpeed, InteractiveData != null ? InteractiveData.EnableAcceleration : false), CharacterStateType.Interruptable);
            _interacting = true;

            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                SaveEquippedItemOnInteractionStart();
                _characterAction.Equipment.TryToEquipItem(null, false);
            }

            SetInteractionVisibilityState(false);

            return true;
        }

        return false;
    }

    public override void BreakWork(CharacterAction characterAction)
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            EquipItemUsedBeforeInteraction();
        }

        base.BreakWork(characterAction);

        // Input still held here goes back to the mode's inventory; after a completed FinishWork
        // the held inventory has already been cleared.
        if (_inventory.Items.Count > 0)
        {
            Inventory properInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(_inventory, properInventory);
        }
    }

    private void MoveItemsToObjectInventory()
    {        
        Inventory properInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        // Uses the same fallback as HaveEnoughItems, so the item moved is the one that was
        // checked.
        if (properInventory == null)
        {
            properInventory = StaticTagFinder.CommonInventory.Inventory;
        }
        List<ItemInfo> items = new List<ItemInfo>()
        {
            new ItemInfo()
            {
                Id = _changeItemObjectData.StartItemID,
                Amount = 1
            }
        };

        properInventory.MoveItemsToAnotherInventory(items, _inventory);
    }

    public override void FinishWork(CharacterAction characterAction)
    {
        // Calls for any other character action are ignored.
        if (_characterAction == characterAction)
        {
            _finishingAction = true;

            Inventory properInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
            Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(_changeItemObjectData.EndItemID);
            if (item != null)
            {
                ItemInfo endItem = new ItemInfo()
                {
                    Id = _changeItemObjectData.EndItemID,
                    Amount = 1,
                };

                // The output keeps the database item's RotTime when it fits; without a free slot
                // it is spawned and force-dropped instead.
                if (properInventory.HaveSlotForItemOfId(endItem.Id))
                {
                    properInventory.AddItemToInventory(endItem.Id, endItem.Amount, item.RotTime);
                }
                else
                {
                    Item spawnedItem = StaticTagFinder.ItemDatabase.SpawnItemOfID(endItem.Id, endItem.Amount, -1);
                    StaticTagFinder.InventoryManager.ForceDropItem(spawnedItem, spawnedItem.Amount);
                }

                StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TarCollected, null, null, null);
                // Cleared only when the end item exists in the database.
                _inventory.Items.Clear();
            }

            SetInteractionVisibilityState(true);

            _finishingAction = false;
            _characterAction.BreakWork();
        }
    }

    public void InitData(ChangeItemObjectData changeItemObjData)
    {
        _changeItemObjectData = changeItemObjData;
        _workType = WorkType.Collecting;

        // Both the inventory and the panel are created only once, so InitData can be called again
        // without duplicating them.
        if (_inventory == null)
        {
            _inventory = base.gameObject.AddComponent<Inventory>();
            _inventory.Slots = 100;
        }

        if (_uiInteractionPanel == null)
        {
            _uiInteractionPanel = UiManager.Instance.InstantiateInteractionPanel();
            _uiInteractionPanel.Init(this, GetButtonPlaceAndSetIfNeeded);

            _uiInteractionPanel.GetFrontButton().SetButtonSprites(StaticTagFinder.IODatabase.TarKilnButtonIcon, null, null);
        }

        // Registration with the visibility manager waits until characters are initialized if they
        // are not yet ready.
        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            RegisterToVisibilityManager();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }

        TryRegisterInventoryActions();

        MadeOnInteractionVisibilityStateChange();
        SetButtonFlash();
        RefreshButtonInteractableState();
    }


    private void TryRegisterInventoryActions()
    {
        if (!_inventoryActionsRegistered)
        {
            StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged += OnInventoryStateChanged;
            StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Low, OnNewDayStarted);
            StaticTagFinder.ScavengeManager.OnScavengeStartedOrEndedWithCharacter += RegisterBackpackStateChangedOnScavengeStartedOrEnded;

            _inventoryActionsRegistered = true;
        }
    }

    private void TryUnregisterInventoryActions()
    {
        // Also detaches the scavenger's backpack if a scavenge left one attached.
        if (_inventoryActionsRegistered)
        {
            StaticTagFinder.CoreLoop.UnregisterNewDayAction(OnNewDayStarted);
            StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged -= OnInventoryStateChanged;
            StaticTagFinder.ScavengeManager.OnScavengeStartedOrEndedWithCharacter -= RegisterBackpackStateChangedOnScavengeStartedOrEnded;

            _inventoryActionsRegistered = false;

            if (_registeredCharacter != null)
            {
                _registeredCharacter.Equipment.Backpack.OnInventoryStateChanged -= OnInventoryStateChanged;
                _registeredCharacter = null;
            }
        }
    }

    private void RegisterBackpackStateChangedOnScavengeStartedOrEnded(Character character, bool started)
    {
        if (started)
        {
            character.Equipment.Backpack.OnInventoryStateChanged += OnInventoryStateChanged;
            _registeredCharacter = character;
        }
        else if (_registeredCharacter != null)
        {
            _registeredCharacter.Equipment.Backpack.OnInventoryStateChanged -= OnInventoryStateChanged;
            _registeredCharacter = null;
        }
    }

    private void OnNewDayStarted()
    {
        // The inventory argument is unused, so null is passed just to refresh the button and
        // recheck the running work.
        OnInventoryStateChanged(null);
    }

    private void OnInventoryStateChanged(Inventory inv)
    {
        RefreshButtonInteractableState();
        // Work breaks when the input has left the object's inventory during the work, except while
        // FinishWork is running.
        if (_interacting && !_inventory.HaveAnyItemOfId(_changeItemObjectData.StartItemID) && !_finishingAction)
        {
            BreakWork();
        }
    }

    private void RefreshButtonInteractableState()
    {
        SetButtonDisabled(!HaveEnoughItems());
    }

    private void SetButtonDisabled(bool state)
    {
        // Stored but not read anywhere else in this class.
        _disabledButton = state;
        UiInteractionButton button = _uiInteractionPanel.GetFrontButton();
        if (button != null)
        {
            button.SetButtonInteractable(!state);
            // The tooltip switches between the blocked and extract keys in step with the
            // interactable state.
            button.InitTooltip(state ? "GuiTarKilnBlocked" : "GuiTarKilnExtract");
        }
    }

    private bool HaveEnoughItems()
    {
        Inventory properInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        if (properInventory == null)
        {
            properInventory = StaticTagFinder.CommonInventory.Inventory;
        }
        return properInventory.HaveAnyItemOfId(_changeItemObjectData.StartItemID);
    }
}
