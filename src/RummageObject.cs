/*
 * Runs a timed dig at a building spot that fills a small inventory with random loot and then opens
 * the pile window on it. InitData must run first: it sets the work points, creates the inventory
 * and stores the component data that OnDestroy, SetRandomItems and RestoreValues read.
 * StartInteraction starts a shovel Work whose progress bar writes into Progress through
 * UpdateProgress, and BreakWork undoes that. FinishWork fills the inventory if it is empty and
 * opens the window. The first loot of each day is one guaranteed entry, and later loot rolls each
 * entry's chance; a new-day action clears the flag between them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

#region Elvivia.Windows

using Elvivia.Windows;

#endregion

public class RummageObject : InteractiveObjectBase
{
    /// <summary>
    /// Fraction of the dig already done: UpdateProgress writes it from the progress bar, a new Work
    /// starts from it, and RestoreValues loads it.
    /// </summary>
    public float _progress;
    private RummageComponentData _rummageComponentData;
    private Inventory _inventory;
    private Item _selectedCharacterItem;
    private bool _hiddenForCharacters;
    /// <summary>
    /// Character inventories with SetHiddenState attached; OnDestroy detaches each non-null one and
    /// clears the list.
    /// </summary>
    private List<Inventory> _registredCharInventories = new List<Inventory>();
    private Character _selectedCharacter;

    /// <summary>
    /// Set once the day's guaranteed item is drawn and cleared by ResetGuaranteedItemChance on each
    /// new day; NonSerialized keeps it out of serialization.
    /// </summary>
    [NonSerialized]
    private bool _usedThisDay;

    public override float Progress
    {
        get { return _progress; }
        set { _progress = value; }
    }

    public override BuildingComponentDataBase ComponentData
    {
        get { return _rummageComponentData; }
    }

    public Inventory GetInventory
    {
        get { return _inventory; }
    }

    private UiInventoryWindow _uiWindow
    {
        get { return StaticTagFinder.WindowsManager.UiPile; }
    }

    /// <summary>
    /// Does nothing in the editor. Visibility registration waits for OnCharactersInitialized if
    /// characters are not ready, and the new-day action registered here is removed in OnDestroy.
    /// </summary>
    private void Start()
    {
        if (SiegeEditorMainController.IsEditor) return;

        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            RegisterToVisibilityManager();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, ResetGuaranteedItemChance);
    }

    private void ResetGuaranteedItemChance()
    {
        _usedThisDay = false;
    }

    /// <summary>
    /// Reads _rummageComponentData, so InitData must have run; the unit-selected handler is removed
    /// only under the same ShowIfCharacterHasItem condition that added it.
    /// </summary>
    private void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor) return;

        StaticTagFinder.CoreLoop.UnregisterNewDayAction(ResetGuaranteedItemChance);
		
        if (_rummageComponentData.ShowIfCharacterHasItem)
        {
            UnitsManager.OnUnitSelected -= TrySetObjectVisiblityOnCharacterSelected;
        }

        for (int i = 0; i < _registredCharInventories.Count; i++)
        {
            if (_registredCharInventories[i] != null)
            {
                _registredCharInventories[i].OnInventoryStateChanged -= SetHiddenState;
            }
        }
        _registredCharInventories.Clear();
    }

    #region IWork implementation

    /// <summary>
    /// One character at a time: while _interacting is set it returns false and changes nothing.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (!_interacting)
        {
            TryStopButtonGlow();
            _characterAction = characterAction;
            _interacting = true;
            var realTimeInteractTimeInMinutes = Castle.GameMinutesToRealTime(_rummageComponentData.InteractionTime);

            if (_characterAction != null)
            {
                // Shows a shovel prefab in the weapon slot without touching the inventory;
                // BreakWork restores the slot from the inventory.
                _characterAction.MecanimController.Equipment.OverrideCurrentEquipmentPartWithoutChangingInventory("prefab_shovel", Slot.Weapon);
            }

            var timeReductionByCastlesPerks = _characterAction.Character.CharacterPerksModifier.InteractionsMultiplier;

            // The starting amount is Progress scaled by the duration, so Progress 0.5 with 4 real
            // minutes gives 2; the perk multiplier sets the speed, and speed-up is off when
            // InteractiveData is null.
            var rummageWork = new Work(WorkType, Progress * realTimeInteractTimeInMinutes, realTimeInteractTimeInMinutes, 1, CharacterInterruptableActivityType.AfkShoveling,
                infinityWork: false,
                showBar: true,
                showCounter: false,
                interruptable: false,
                showProgress: true,
                forceBlockMovement: true,
                characterEmotionActivityType: CharacterEmotionActivityType.NONE,
                speedMultiplier: timeReductionByCastlesPerks,
                enableSpeedUp: InteractiveData != null ? InteractiveData.EnableAcceleration : false
            );

            // BreakWork detaches this handler so a released character's bar stops writing into
            // Progress.
            _characterAction.ProgressBar.OnProgressChanged += UpdateProgress;
            _characterAction.StartWork(rummageWork, CharacterStateType.Interruptable);

            SetInteractionVisibilityState(false);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Ignored unless the caller is the current digger; Progress is kept, so the next
    /// StartInteraction resumes from it.
    /// </summary>
    public override void BreakWork(CharacterAction characterAction)
    {
        if (_characterAction == characterAction)
        {
            if (_characterAction != null)
            {
                _characterAction.MecanimController.Equipment.RevertToInventoryConsistantEquipmentPart(Slot.Weapon);
            }

            _characterAction.ProgressBar.OnProgressChanged -= UpdateProgress;

            _interacting = false;
            SetInteractionVisibilityState(true);
            _characterAction = null;
        }
    }

    private void UpdateProgress(float value)
    {
        Progress = value;
    }

    #endregion

    public bool HaveEmptyInventory()
    {
        if (_inventory == null || _inventory.Items.Count == 0) return true;
        return false;
    }

    /// <summary>
    /// Safe to repeat: the inventory component is added only the first time, with
    /// RummageObjectSlots slots, and later calls keep its contents.
    /// </summary>
    public void InitData(RummageComponentData data, Building building)
    {
        _workType = WorkType.Rummaging;
        Building = building;
        _transform = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;
        if (_inventory == null)
        {
            _inventory = gameObject.AddComponent<Inventory>();
            _inventory.Slots = InteractiveConstants.RummageObjectSlots;
        }
        _rummageComponentData = data;

        // Depends on the data just stored, so _rummageComponentData must be assigned first.
        if (_rummageComponentData.ShowIfCharacterHasItem)
        {
            RegisterHandSlotItemChangedActionForStartingCharacters();
            UnitsManager.OnUnitSelected += TrySetObjectVisiblityOnCharacterSelected;
        }
    }

    private void RegisterHandSlotItemChangedActionForStartingCharacters()
    {
        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();

        for (int i = 0; i < playableCharacters.Count; i++)
        {
        }
    }

    private void TrySetObjectVisiblityOnCharacterSelected(Character character)
    {
        _selectedCharacter = character;
        Item charItem = character.Equipment.CurrentEquippedItem;
        _selectedCharacterItem = charItem;
    }
    
    private void SetHiddenState(Inventory inventory)
    {
        SetInteractionVisibilityState(!_hiddenForCharacters);
    }

    /// <summary>
    /// Loot is drawn only into an empty inventory and only when ItemsToDraw has entries; leftover
    /// items block a new draw.
    /// </summary>
    private void SetRandomItems()
    {
        if (_inventory.Items.Count == 0 && _rummageComponentData.ItemsToDraw.Count > 0)
        {
            if (_usedThisDay)
            {
                GenerateRewards(_rummageComponentData.ItemsToDraw, _rummageComponentData.ResourcesToDraw);
            }
            else
            {
                // The guaranteed draw ignores Chance: GetRandomObject picks one entry, and an
                // entry with a lootpack (LootpackId not -1) is replaced by a random item from that
                // lootpack.
                var guaranteeedRandomValue = _rummageComponentData.ItemsToDraw.GetRandomObject();
                if (guaranteeedRandomValue.LootpackId != -1)
                {
                    guaranteeedRandomValue = new RandomValueChance(StaticTagFinder.ItemDatabase.GetRandomListFromLootPack(guaranteeedRandomValue.LootpackId).GetRandomObject());
                }
                Debug.Log("[Rummage first guaranteed item] " + LanguageManager.Translate(StaticTagFinder.ItemDatabase.GetItemRefByItemID(guaranteeedRandomValue.Id).Name));

                AddRandomItem(guaranteeedRandomValue);
                _usedThisDay = true;
            }
        }
    }
    
    public void GenerateRewards(List<RandomValueChance> randomItems, int resourcesToDraw)
    {
        List<RandomValueChance> itemsToAdd = new List<RandomValueChance>();

        for (int i = 0; i < randomItems.Count; i++)
        {
            // Int Random.Range excludes the upper bound, so dice is 0 to 100; an entry with Chance
            // 30 passes on 0 to 29.
            int dice = UnityEngine.Random.Range(0, 101);
            if (dice < randomItems[i].Chance)
            {
                if (randomItems[i].LootpackId != -1)
                {
                    List<RandomValue> randomItemsList = StaticTagFinder.ItemDatabase.GetRandomListFromLootPack(randomItems[i].LootpackId);

                    var item = randomItemsList.GetRandomObject();
                    RandomValueChance randomValueChance = new RandomValueChance(item)
                    {
                        Chance = 100 //Important - since it has been chanced once already
                    };
                    itemsToAdd.Add(randomValueChance);
                }
                else
                {
                    itemsToAdd.Add(randomItems[i]);
                }
            }
        }
        
        Debug.Log("[Rummage items pool] " + DebugPool(itemsToAdd));

        // Trimmed only when over the cap: with 5 passing entries and resourcesToDraw 3, the list
        // is shuffled and the first 3 kept; resourcesToDraw 0 leaves nothing.
        if (itemsToAdd.Count > resourcesToDraw)
        {
            itemsToAdd.Shuffle();
            itemsToAdd = itemsToAdd.GetRange(0, resourcesToDraw);
        }

        Debug.Log("[Rummage items to add] " + DebugPool(itemsToAdd));

        for (int i = 0; i < itemsToAdd.Count; ++i)
        {
            AddRandomItem(itemsToAdd[i]);
        }
    }

    string DebugPool(List<RandomValueChance> items)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < items.Count; i++)
        {
            sb.AppendFormat("{0}x {1}, ", items[i].GetAmount(), LanguageManager.Translate(StaticTagFinder.ItemDatabase.GetItemRefByItemID(items[i].Id).Name));
        }
        return sb.ToString();
    }

    private void AddRandomItem(RandomValue randomItem)
    {
        _inventory.AddRandomItem(randomItem);
    }

    /// <summary>
    /// Clears _interacting without BreakWork, fills the inventory if it is empty, then opens the
    /// window for the character stored by StartInteraction.
    /// </summary>
    public override void FinishWork(CharacterAction characterAction)
    {
        _interacting = false;
        SetRandomItems();
        _uiWindow.Init(_inventory, this);

        _uiWindow.OpenWindow(_characterAction.Character);
        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.NotificationClips[3]);
    }

    /// <summary>
    /// The requested state stands only when not interacting and not hidden; anything else becomes
    /// false. The change callback fires only when the result differs from _isVisible.
    /// </summary>
    public override void SetInteractionVisibilityState(bool state)
    {
        if (!_interacting && state && !_hiddenForCharacters)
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

    public override void SetInteractionPanelRefAndButtonVisibility(UiInteractionPanel uiInteractionPanel)
    {
        _uiInteractionPanel = uiInteractionPanel;

        Character character = StaticTagFinder.UnitsManager.SelectedCharacter;
        if (character != null)
        {
            TrySetObjectVisiblityOnCharacterSelected(character);
        }

        base.SetInteractionPanelRefAndButtonVisibility(uiInteractionPanel);
    }

    /// <summary>
    /// Writes into the inventory InitData created, so InitData must run first.
    /// </summary>
    public void RestoreValues(RummageObjectSaveGameRow row)
    {
        Progress = row.Progress;
        _inventory.SetInventory(row.Inventory);
    }
}
