/*
 * Runs a rat trap attached to a building. A character opens the bait window, and a timed
 * bait-setting job then marks the trap baited and working. Later the reward step rolls the given
 * item chances into ProductInventory and flags the items ready to collect. Collecting moves the
 * products into a lazily created pile that the character opens at once. Two Inventory components
 * added at runtime hold the bait (one slot, one piece per item) and the products (200 slots).
 * InitData must run before use, and saved state is applied through RestoreValues.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RatTrapObject : InteractiveObjectBase, IReadyToCollect
{
    [HideInInspector]
    public Inventory BaitInventory;
    [HideInInspector]
    public Inventory ProductInventory;

    public bool SettingBait;
    public bool IsBaited;
    public bool ItemsReadyToCollect { get; private set; } = false;

    bool _isWorking = false;
    int _slotsInBaitInventory = 1;
    int _slotsInProductInventory = 200;

    RatTrapComponentData _ratTrapComponentData;
    public override BuildingComponentDataBase ComponentData { get { return _ratTrapComponentData; } }

    public PileObject Pile { get; set; }
    public int ElapsedDaysWithBaitedStatus { get; set; }
    UiWindowRatTrap _uiWindow { get { return StaticTagFinder.WindowsManager.UiWindowRatTrap; } }

    public WorkType WorkType
    {
        get
        {
            return WorkType.Crafting;
        }
    }

    public bool IsWorking
    {
        get
        {
            return _isWorking;
        }

        // Assigning the property, unlike writing _isWorking, starts or stops the panel's progress
        // animation when a panel exists.
        private set
        {
            _isWorking = value;

            if (value == true)
            {
                if (_uiInteractionPanel != null)
                {
                    _uiInteractionPanel.StartProgressAnimation();
                }
            }
            else
            {
                if (_uiInteractionPanel != null)
                {
                    _uiInteractionPanel.StopProgressAnimation();
                }
            }

        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
        {
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        }

        if (StaticTagFinder.RatTrapsManager != null)
        {
            StaticTagFinder.RatTrapsManager.UnregisterRatTrap(this);
        }
    }

    /// <summary>
    /// Answers from the first RepairObject among the building's interactive objects; with none, the
    /// trap counts as intact.
    /// </summary>
    public bool IsDestroyed()
    {
        for (int i = 0; i < Building.InteractiveObjects.Count; i++)
        {
            RepairObject _repairObject = Building.InteractiveObjects[i] as RepairObject;
            if (_repairObject != null)
            {
                return _repairObject.IsDestroyed;
            }
        }
        return false;
    }

    public void RestoreValues(RatTrapComponentDataSaveGameRow row)
    {
        if (row.BaitInventory != null)
        {
            BaitInventory.SetInventory(row.BaitInventory, false);
        }
        IsBaited = (row.State == RatTrapStates.Baited);

        ElapsedDaysWithBaitedStatus = row.ElapsedDaysWithBaitedStatus;

        // On a destroyed building only the field is set, so no progress animation starts.
        if (IsDestroyed())
        {
            _isWorking = row.IsWorking;
        }
        else
        {
            IsWorking = row.IsWorking;
        }

        ItemsReadyToCollect = row.ItemsReadyToCollect;

        if (row.Pile != null)
        {
            TryInitPile(row.Pile);
        }

        // Any restored product switches the trap to collect mode, which also clears the bait state
        // restored above.
        if (row.ProductInventory != null)
        {
            ProductInventory.SetInventory(row.ProductInventory, false);
            if (ProductInventory.HasAnyItem())
            {
                SetRewardReadyToCollect();
            }
        }
    }
    
    /// <summary>
    /// Moves from working to collect mode and resets bait and its day counter; _uiInteractionPanel
    /// must be set here.
    /// </summary>
    public void SetRewardReadyToCollect()
    {
        IsWorking = false;
        ItemsReadyToCollect = true;
        _uiInteractionPanel.SetCollectInteraction(false);
        IsBaited = false;
        ElapsedDaysWithBaitedStatus = 0;
    }

    /// <summary>
    /// Repeats whole rolling passes until at least one entry wins. It then clears old products,
    /// adds one winner picked at random from the pool and empties the bait.
    /// </summary>
    public void GenerateRewardAndManageInventories(List<RandomValueChance> randomItems)
    {
        List<RandomValueChance> itemPool;
        do
        {
            itemPool = new List<RandomValueChance>();
            for (int i = 0; i < randomItems.Count; i++)
            {
                // The roll runs from 0 to 100 inclusive, and an entry wins when the roll is below
                // its Chance; a Chance of 30 wins on rolls 0 to 29.
                int random = UnityEngine.Random.Range(0, 100 + 1);

                if (random < randomItems[i].Chance)
                {
                    // An entry with a loot pack id stands for one random item drawn from that pack
                    // and goes into the pool with Chance 100; entries with id -1 go in unchanged.
                    if (randomItems[i].LootpackId != -1)
                    {
                        List<RandomValue> items = StaticTagFinder.ItemDatabase.GetRandomListFromLootPack(randomItems[i].LootpackId);
                        RandomValue randomItem = items.GetRandomObject();
                        RandomValueChance itemFromDatabase = new RandomValueChance(randomItem)
                        {
                            Chance = 100
                        };
                        itemPool.Add(itemFromDatabase);
                    }
                    else
                    {
                        itemPool.Add(randomItems[i]);
                    }
                }
            }
        } while (itemPool.Count == 0);

        ProductInventory.Items.Clear();

        RandomValueChance itemToProduct = itemPool.GetRandomObject();

        ProductInventory.AddRandomItem(itemToProduct);

        // A notification is raised only when an item actually landed in the product inventory.
        if (ProductInventory.Items.Count > 0)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.RatTrap, SimpleTransform);
        }
        BaitInventory.Items.Clear();

        Debug.LogFormat("[RatTrap] Items pool {0}; Randomed: {1}x {2}.",
            PrintPoolDebug(itemPool),
            itemToProduct.GetAmount(),
            LanguageManager.Translate(StaticTagFinder.ItemDatabase.GetItemRefByItemID(itemToProduct.Id).Name)
            );
    }

    /// <summary>
    /// After a repair, a trap holding items shows the collect interaction again. A baited trap
    /// becomes visible and resumes working. Otherwise nothing changes.
    /// </summary>
    public override void OnBuildingRepaired()
    {
        if(ItemsReadyToCollect == true)
        {
            _uiInteractionPanel.SetCollectInteraction(false);
        }

        else if(IsBaited == true)
        {
            if (_uiInteractionPanel != null)
            {
                _uiInteractionPanel.gameObject.SetActive(true);
            }
            SetInteractionVisibilityState(true);
            IsWorking = true;
        }
    }

    #region Private methods
    /// <summary>
    /// Builds the debug text as amount, x, translated name and a comma for each pool entry.
    /// </summary>
    private string PrintPoolDebug(List<RandomValueChance> items)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < items.Count; i++)
        {
            stringBuilder.AppendFormat("{0}x {1}, ",
                items[i].GetAmount(),
                LanguageManager.Translate(StaticTagFinder.ItemDatabase.GetItemRefByItemID(items[i].Id).Name)
                );
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Adds each inventory component only if it is missing, so repeated calls keep existing
    /// inventories and their items.
    /// </summary>
    private void SetInventories()
    {
        if (BaitInventory == null)
        {
            BaitInventory = gameObject.AddComponent<Inventory>();
            BaitInventory.Slots = _slotsInBaitInventory;
            BaitInventory.ItemPlace = ItemContainer.MaxOnePieceOfItem;
        }
        if (ProductInventory == null)
        {
            ProductInventory = gameObject.AddComponent<Inventory>();
            ProductInventory.Slots = _slotsInProductInventory;
        }
    }

    private void InitStartValuesAndUI()
    {
        IsWorking = false;
        SetInventories();

        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            RegisterToVisibilityManager();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }
    }
    #endregion

    /// <summary>
    /// InitStartValuesAndUI runs first so the inventories exist before the manager knows about the
    /// trap. The transform and the work point both use the building model's simple work point.
    /// </summary>
    public void InitData(RatTrapComponentData ratTrapComponentData, Building building)
    {
        InitStartValuesAndUI();

        _ratTrapComponentData = ratTrapComponentData;
        _transform = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;
        Building = building;

        StaticTagFinder.RatTrapsManager.RegisterRatTrap(this);
    }

    /// <summary>
    /// Forces the state to false while a character interacts or bait is being set, whatever was
    /// requested. The change callback fires only when visibility actually flips.
    /// </summary>
    public override void SetInteractionVisibilityState(bool state)
    {
        if (!_interacting && state == true && !SettingBait)
        {
            state = true;
        }
        else
        {
            state = false;
        }

        if (state != _isVisible)
        {
            _isVisible = state;
            MadeOnInteractionVisibilityStateChange();
        }
    }

    /// <summary>
    /// Only the owning character can break. If the break interrupts bait setting, the bait goes
    /// back to the inventory for the current mode and the bait state is reset.
    /// </summary>
    public override void BreakWork(CharacterAction characterAction)
    {
        if (_characterAction == characterAction)
        {
            _interacting = false;
            SetInteractionVisibilityState(true);
            _characterAction = null;

            if (SettingBait == true)
            {
                SendBaitItemsFromTrapToSourceInventory();
            }
        }
    }

    /// <summary>
    /// Returns all bait to the inventory chosen for the current mode and clears the bait flags and
    /// day counter.
    /// </summary>
    public void SendBaitItemsFromTrapToSourceInventory()
    {
        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(BaitInventory, StaticTagFinder.InventoryManager.GetProperInventoryForActualMode());
        SettingBait = false;
        IsBaited = false;
        ElapsedDaysWithBaitedStatus = 0;
    }

    public void CancelPassiveCrafting()
    {
        IsWorking = false;
        IsBaited = false;
        ElapsedDaysWithBaitedStatus = 0;
    }

    /// <summary>
    /// Only tells the owning character to break; the trap's own fields are reset in
    /// BreakWork(CharacterAction).
    /// </summary>
    public override void BreakWork()
    {
        if (_characterAction != null)
        {
            _characterAction.BreakWork();
        }
    }

    public override bool SendSelectedCharacterToWork()
    {
        return StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);
    }

    /// <summary>
    /// Creates the collect pile only when none exists. A restored row supplies the looted flag and
    /// the inventory, while a fresh pile starts as already looted. The pile is linked back to this
    /// trap.
    /// </summary>
    void TryInitPile(PileObjectSaveGameRow row = null)
    {
        if (Pile == null)
        {
            var _pileBaseData = new PileBaseData()
            {
                ShowModelAtStart = false,
                ModelId = 9,
                Position = SimpleTransform.position.ToSiegeVector3(),
                AlreadyLooted = row != null && row.PileBaseData != null ? row.PileBaseData.AlreadyLooted : true,
                ShowButtonAtStart = false,
                EnableAcceleration = false,
                LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
            };

            Pile = StaticTagFinder.IODatabase.InstantiatePile(_pileBaseData, null);
            if (row != null && row.Inventory != null)
            {
                Pile.Inventory.SetInventory(row.Inventory, true);
            }
            Pile.SetAssociatedRatTrapObject(this);
        }
    }

    /// <summary>
    /// Moves every product into the pile and lets the character open it immediately.
    /// </summary>
    void MoveItemsToPileAndOpen(CharacterAction charAction)
    {
        TryInitPile();
        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(ProductInventory, Pile.Inventory);
        Pile.StartInstantInteraction(charAction);
    }

    /// <summary>
    /// With items ready, the call hands off to the pile and returns false without setting
    /// _interacting. Otherwise it hides the interaction and opens the bait window.
    /// OpenTrapInventory clears _interacting again, so the trap is not left locked while the window
    /// is open.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (!_interacting)
        {
            _characterAction = characterAction;

            if (ItemsReadyToCollect)
            {
                MoveItemsToPileAndOpen(_characterAction);
                return false;
            }

            TryStopButtonGlow();
            _uiInteractionPanel.TryCollapseButtons();
            SetInteractionVisibilityState(false);
            _interacting = true;
            SettingBait = false;
            OpenTrapInventory();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs after the products are gathered: the trap is idle again, no longer ready to collect,
    /// and the collect interaction stops.
    /// </summary>
    public void BackToProperInteractionAfterGathering()
    {
        IsWorking = false;
        ItemsReadyToCollect = false;
        ElapsedDaysWithBaitedStatus = 0;
        _uiInteractionPanel.StopCollectInteraction();
    }

    /// <summary>
    /// Starts the timed bait job directly for the given character and marks both the trap and the
    /// character as interacting; FinishWork completes it.
    /// </summary>
    public void StartSetBait(Character character)
    {
        _characterAction = character.Action;
        SettingBait = true;
        _characterAction.TargetInteractive = this;
        _characterAction.StartWork(new Work(WorkType, Progress, InteractiveConstants.SettingBaitTime, 1, CharacterInterruptableActivityType.Gathering,
            infinityWork: false, showBar: true, showCounter: false, interruptable: true, showProgress: true,
            false, CharacterEmotionActivityType.NONE, 1f, InteractiveData != null && InteractiveData.EnableAcceleration), CharacterStateType.Interruptable);
        SetInteractionVisibilityState(false);
        _interacting = true;
        _characterAction.IsInteractingWithObject = true;
    }

    /// <summary>
    /// The window receives the bait inventory and the bait item ids allowed by the component data.
    /// </summary>
    void OpenTrapInventory()
    {
        _interacting = false;

        _uiWindow.Init(BaitInventory, this, _ratTrapComponentData.RatBaitIds);
        _uiWindow.OpenWindow(_characterAction.Character);
        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.NotificationClips[3]);
    }

    /// <summary>
    /// Only a finished bait job has an effect: the trap becomes baited and working, with its day
    /// counter reset to zero.
    /// </summary>
    public override void FinishWork(CharacterAction characterAction)
    {
        if (SettingBait == true)
        {
            SettingBait = false;
            BreakWork();
            IsBaited = true;
            SetInteractionVisibilityState(true);
            IsWorking = true;
            ElapsedDaysWithBaitedStatus = 0;
        }
    }
}
