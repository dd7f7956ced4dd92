/*
 * Keeps a dormitory's sleeping spots split between a bed manager and a ground manager, and lets a
 * character build beds that turn ground spots into beds. Building reserves the recipe items by
 * moving them from the mode's common inventory into a hidden inventory on this object. Finishing
 * removes them and upgrades the first ground spot, while breaking the work moves everything back.
 * InitData sets the Building that InitBeds reads, so it has to run first. RestoreValues replays
 * saved upgrades in the same first-ground-spot order.
 */
using System.Collections.Generic;
using UnityEngine;

public class DormitoryObject : InteractiveObjectBase, IInteractiveObject
{
    public List<SleepingObject> AllSleepingObjects = new List<SleepingObject>();
    public SleepingManager BedSleepingManager;
    public SleepingManager GroundSleepingManager;

    /// <summary>
    /// Created on first use as a component with 1000 slots. It holds the reserved bed ingredients
    /// while the work runs.
    /// </summary>
    private Inventory _hiddenInventory;
    /// <summary>
    /// The ingredient list checked in FinishWork, set by both HaveEnoughItemsToBuildBed and
    /// StartBuildingBed.
    /// </summary>
    private List<ItemInfo> _itemsToBuild;

    public override BuildingComponentDataBase ComponentData => DormitoryComponentData;

    public DormitoryComponentData DormitoryComponentData {
        get;
        private set;
    }

    protected void Start() => _workType = WorkType.Crafting;

    protected override void OnDestroy() {
        base.OnDestroy();
        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        if (StaticTagFinder.InteractiveObjectManager != null)
            StaticTagFinder.InteractiveObjectManager.UnregisterDormitoryObject(this);
    }
#region Interface

    public UiInteractionPanel GetUiInteractionPanel() => _uiInteractionPanel;

    /// <summary>
    /// Sorts every SleepingObject among the building's interactive objects into the bed or ground
    /// manager by IsItBed, and names it after its sibling index. For example, a ground spot at
    /// index 3 becomes "Ground 3". Other interactive objects are skipped.
    /// </summary>
    public void InitBeds()
    {
        for (var i = 0; i < Building.InteractiveObjects.Count; i++) {
            var sleepingObject = Building.InteractiveObjects[i] as SleepingObject;

            if (sleepingObject != null) {
                sleepingObject.SetDormitoryRef(this);
                AllSleepingObjects.Add(sleepingObject);

                if (sleepingObject.IsItBed) {
                    BedSleepingManager.SleepingSpots.Add(sleepingObject);
                    sleepingObject.gameObject.name = string.Format("Bed {0}",
                        sleepingObject.transform.GetSiblingIndex());
                }
                else {
                    GroundSleepingManager.SleepingSpots.Add(sleepingObject);
                    sleepingObject.gameObject.name = string.Format("Ground {0}",
                        sleepingObject.transform.GetSiblingIndex());
                }
            }
        }
    }

    /// <summary>
    /// The inventory checked depends on the mode: the common inventory in castle mode, and the
    /// scavenger's backpack in scavenge mode. Any other mode uses the hidden inventory, which is
    /// created here if missing so the fallback is never null.
    /// </summary>
    public bool HaveEnoughItemsToBuildBed()
    {
        _itemsToBuild = DormitoryComponentData.BedRecipe.SelectedSingleIngredients;
        if (_hiddenInventory == null) {
            _hiddenInventory = gameObject.AddComponent<Inventory>();
            _hiddenInventory.Slots = 1000;
        }

        var inventory = _hiddenInventory;

        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
            inventory = StaticTagFinder.CommonInventory.Inventory;

        else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            inventory = StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.Backpack;

        return inventory.HaveEveryItemFromList(_itemsToBuild);
    }

    /// <summary>
    /// Counts beds targeted by at least one playable character. A bed with two characters heading
    /// to it still counts once.
    /// </summary>
    public int GetCharactersCountInteractingWithBedsOrSentToBed()
    {
        var characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        var count = 0;

        for (var i = 0; i < BedSleepingManager.SleepingSpots.Count; i++) {
            var bed = BedSleepingManager.SleepingSpots[i];

            if (characters.Exists(x => x.Action.TargetInteractive == bed))
                count++;
        }

        return count;
    }

    public int GetTotalBedCount() => BedSleepingManager.SleepingSpots.Count;

    /// <summary>
    /// The saved Progress is passed as the work's starting amount. Items leave the shared inventory
    /// only after the work starts.
    /// </summary>
    public void StartBuildingBed(List<ItemInfo> itemsToBuild)
    {
        _itemsToBuild = itemsToBuild;

        var pseudoGameMinutes = DormitoryComponentData.BedRecipe.ProductionTime;
        var realTimeMinutes =
            Castle.GameMinutesToRealTime(pseudoGameMinutes);
        var custromTime = realTimeMinutes;

        _characterAction
            .StartWork(new Work(_workType, Progress, custromTime, 1,
                CharacterInterruptableActivityType.Gathering, false, true, false, false, true, false,
                CharacterEmotionActivityType.NONE, 1f, InteractiveData != null && InteractiveData.EnableAcceleration));

        MoveItemsHiddenInventory(itemsToBuild);
    }

    /// <summary>
    /// A bed is built only if the hidden inventory still holds the whole recipe and at least one
    /// ground spot exists. Otherwise nothing is removed here.
    /// </summary>
    public override void FinishWork(CharacterAction characterAction)
    {
        var inventoryOne = StaticTagFinder.CommonInventory.Inventory;

        if (_hiddenInventory.HaveEveryItemFromList(_itemsToBuild)) {
            var sleepingObjectsToUpgrade = GroundSleepingManager.SleepingSpots;
            if (sleepingObjectsToUpgrade.Count > 0) {
                _hiddenInventory.RemoveItems(_itemsToBuild);

                UpgradeBed(0);
            }
        }

        _characterAction.BreakWork();
        _uiInteractionPanel.RefreshDormitoryButtons(this, true);
    }

    /// <summary>
    /// The chosen action number is reset for any non-null caller. Only the active character's break
    /// returns the hidden items, frees the dormitory and refreshes its buttons.
    /// </summary>
    public override void BreakWork(CharacterAction charAction)
    {
        if (charAction != null) charAction.ActionNumberChoosen = 0;

        if (_characterAction == charAction) {
            ReturnItems();

            SetInteractionVisibilityState(true);
            _interacting = false;
            _characterAction = null;

            _uiInteractionPanel.RefreshDormitoryButtons(this, true);
        }
    }

    /// <summary>
    /// Only bed spots are cleared; ground spots keep their flag.
    /// </summary>
    public void ClearTakenInNightFlags()
    {
        for (var i = 0; i < BedSleepingManager.SleepingSpots.Count; i++)
            BedSleepingManager.SleepingSpots[i].TakenInNightAction = false;
    }

    /// <summary>
    /// Action 1 builds a bed and is refused if the recipe items are missing; any other number opens
    /// the dormitory window. The item check runs before any state changes, so a refusal leaves the
    /// object as it was.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (!_interacting) {
            if (actionNumber == 1 && !HaveEnoughItemsToBuildBed()) return false;

            TryStopButtonGlow();
            _uiInteractionPanel.TryCollapseButtons();
            SetInteractionVisibilityState(false);
            _characterAction = characterAction;

            _interacting = true;

            if (actionNumber == 1)
                StartBuildingBed(DormitoryComponentData.BedRecipe.SelectedSingleIngredients);
            else {
                _characterAction.MecanimController.SetActivityStateWithActionType(
                    CharacterInterruptableActivityType.DefaultInteraction);
                StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.Dormitory);

                StaticTagFinder.WindowsManager.UiWindowDormitory.Init(this);
                StaticTagFinder.WindowsManager.UiWindowDormitory.OpenWindow(_characterAction.Character);
            }

            return true;
        }

        return false;
    }
#endregion


#region Initialization

    public void InitData(DormitoryComponentData dormitoryComponentData, Building building)
    {
        DormitoryComponentData = dormitoryComponentData;
        Building = building;
        _transform = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;

        // Registers with both managers; OnDestroy undoes both registrations.
        StaticTagFinder.InteractiveObjectManager.RegisterDormitoryObject(this);
        StaticTagFinder.InteractiveObjectsVisibilityManager.RegisterInteractiveObject(this);
        BedSleepingManager.SetDormitoryRef(this);
        GroundSleepingManager.SetDormitoryRef(this);
    }

    /// <summary>
    /// Adds the ground spot to the bed manager through AddBed, then renames it and removes it from
    /// the ground list by index. It also reports the new bed to the achievement client.
    /// </summary>
    private void UpgradeBed(int groundSleepingObjectsIndex)
    {
        var targetSleepingObject = GroundSleepingManager.SleepingSpots[groundSleepingObjectsIndex];
        BedSleepingManager.AddBed(targetSleepingObject);
        targetSleepingObject.OnUpgradedToBed();
        targetSleepingObject.gameObject.name = string.Format("Bed {0}",
            targetSleepingObject.transform.GetSiblingIndex());

        GroundSleepingManager.SleepingSpots.RemoveAt(groundSleepingObjectsIndex);
        StaticTagFinder.SteamAchievmentsClient.TryAddBedsAchievement();
    }

    /// <summary>
    /// Creates the hidden inventory if no earlier check has made it yet.
    /// </summary>
    private void MoveItemsHiddenInventory(List<ItemInfo> itemsToBuild)
    {
        if (_hiddenInventory == null) {
            _hiddenInventory = gameObject.AddComponent<Inventory>();
            _hiddenInventory.Slots = 1000;
        }

        var commonInventory = Inventory.GetCommonInventoryMatchingGameMode;
        commonInventory.MoveItemsToAnotherInventory(itemsToBuild, _hiddenInventory, false);
    }

    /// <summary>
    /// Moves everything in the hidden inventory back, not only the current recipe. Nothing happens
    /// if the hidden inventory was never created.
    /// </summary>
    private void ReturnItems()
    {
        var commonInventory = Inventory.GetCommonInventoryMatchingGameMode;

        if (_hiddenInventory != null)
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(_hiddenInventory, commonInventory,
                null, false);
    }
#endregion
#region Save_Load

    /// <summary>
    /// Repeats BedCount times, upgrading the first ground spot each time. For example, BedCount 2
    /// with ground spots A, B, C turns A and then B into beds. It adds to SleepingSpots directly
    /// rather than through AddBed, reports no achievement, and needs at least BedCount ground
    /// spots.
    /// </summary>
    public void RestoreValues(DormitoryObjectSaveGameRow row)
    {
        for (var i = 0; i < row.BedCount; i++) {
            var targetSleepingObject = GroundSleepingManager.SleepingSpots[0];
            BedSleepingManager.SleepingSpots.Add(targetSleepingObject);
            targetSleepingObject.OnUpgradedToBed();
            targetSleepingObject.gameObject.name = string.Format("Loaded Bed {0}",
                targetSleepingObject.transform.GetSiblingIndex());

            GroundSleepingManager.SleepingSpots.RemoveAt(0);
        }
    }

#endregion
}
