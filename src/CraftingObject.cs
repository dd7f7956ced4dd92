/*
 * Runs a crafting or cooking building. StartCrafting moves the chosen ingredients into a private
 * inventory and starts a timed Work on the character, and each finished tick takes one set of
 * ingredients and adds the recipe output to the shared inventory. Breaking work mid-run keeps the
 * ingredients, ticks and Progress, shows a paused bar and a resume interaction, and ResumeCrafting
 * continues from the saved fraction. When stored food rots, the contents go to a pile and the next
 * interaction gathers them instead. Flags guard each event subscription, and RestoreValues
 * rebuilds paused or gathering state from a save row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CraftingObject : InteractiveObjectBase
{
    #region VARIABLES

    /// <summary>
    /// Data needed to set up a recipe
    /// </summary>
    private RecipeData _itemRecipe;

    /// <summary>
    /// A list of available recipes to Instantiate
    /// </summary>
    private List<RecipeData> _recipes = new List<RecipeData>();

    /// <summary>
    /// A reference to the scriptable object data
    /// </summary>
    private CraftingComponentData _craftingComponentData;

    /// <summary>
    /// A reference to the cooking bar
    /// </summary>
    private UiBuildingProgressBar _uiProgressBar;

    /// <summary>
    /// The buildings internal inventory
    /// </summary>
    private Inventory _inventory;

    /// <summary>
    /// The resources pile
    /// </summary>
    private PileObject _pile;

    /// <summary>
    /// Determine that the item is currently crafting
    /// </summary>
    private bool _isCrafting;

    /// <summary>
    /// Variable which determine that we have to gather items from the 'stock'
    /// </summary>
    private bool _gatherItems;

    /// <summary>
    /// Represents how many cooking task will be performed
    /// </summary>
    private int _ticks;

    /// <summary>
    /// Variable that tells if the work was interupted in the middle
    /// </summary>
    private bool _workPaused;

    /// <summary>
    /// StartCrafting multiplies this by the craft time to get the Work's starting value. For
    /// example, Progress 0.5 and a craft time of 60 start the Work at 30.
    /// </summary>
    private float progress_ = 0f;

    /// <summary>
    /// Prevents SetCraftingProgress from being added to the character's progress bar twice, or
    /// removed when it was never added.
    /// </summary>
    private bool _progressBarSubscribed = false;

    /// <summary>
    /// Same guard for the two TimeController handlers.
    /// </summary>
    private bool _isInteractionSoundSubbed = false;
    /// <summary>
    /// A do-nothing sound object, so calls need no null checks. TryInitSpecialInteractionSound
    /// replaces it for fireplaces and stumps.
    /// </summary>
    private IPlayableInteractionSound _playableInteractionSound = new NullInteractionSound();
    
    #endregion

    #region UNITY EVENTS

    /// <summary>
    /// Initialize needed data
    /// </summary>
    private void Start()
    {
        // SetInventory does nothing if the inventory already exists, so RestoreValues can also
        // call it without adding a second component.
        SetInventory();
        TryInitSpecialInteractionSound();

        // Registers now if characters are ready, otherwise waits for the characters-initialized
        // event.
        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            RegisterToVisibilityManager();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }
    }

    /// <summary>
    /// Remove button from UiManager if crafting is destroyed
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // Forcing removes the time handlers whatever the flag says. Removing a C# delegate that
        // was never added has no effect.
        TryUnsubInteractionSoundHandlers(true);

        if (UiManager.Instance != null)
            UiManager.Instance.DestroyUiCraftingButton(GetInstanceID());

        // The bar was instantiated under a shared UI holder, not under this object, so it has to
        // be destroyed explicitly.
        if (_uiProgressBar != null)
        {
            Destroy(_uiProgressBar.gameObject);
            _uiProgressBar = null;
        }

        // Detaches the rot handler so the inventory stops calling back into this destroyed object.
        if (_inventory != null)
            _inventory.OnItemRotted -= SetGatheringInteractionAndMoveItemToPileOnItemsRotted;

        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
        {
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        }
    }
    
    private void TryInitSpecialInteractionSound()
    {
        // Only these two special types change the sound. Every other building keeps the do-nothing
        // sound.
        if (Building.SpecialBuilding == SpecialBuilding.Fireplace)
        {
            _playableInteractionSound = new CookInteractionSound();
        }

        if (Building.SpecialBuilding == SpecialBuilding.Stump)
        {
            _playableInteractionSound = new StumpInteractionSound();
        }
    }

    private void TrySubInteractionSoundHandlers()
    {
        if (_isInteractionSoundSubbed == false)
        {
            _isInteractionSoundSubbed = true;
            TimeController.OnTimeSlowedDownOrStopped += UpdateInteractionSoundPlayerOnTimeStopped;
            TimeController.OnTimeStarted += UpdateInteractionSoundPlayerOnTimeStarted;
        }
    }
    
    private void TryUnsubInteractionSoundHandlers(bool forceUnsub = false)
    {
        if (_isInteractionSoundSubbed || forceUnsub)
        {
            TimeController.OnTimeSlowedDownOrStopped -= UpdateInteractionSoundPlayerOnTimeStopped;
            TimeController.OnTimeStarted -= UpdateInteractionSoundPlayerOnTimeStarted;
            _isInteractionSoundSubbed = false;
        }
    }

    private void UpdateInteractionSoundPlayerOnTimeStopped()
    {
        _playableInteractionSound.UpdatePlaying(false);
    }

    private void UpdateInteractionSoundPlayerOnTimeStarted()
    {
        // Time restarting resumes the sound only while a craft is still running. Stopping time
        // always silences it.
        _playableInteractionSound.UpdatePlaying(_isCrafting);
    }

    #endregion

    #region SETTERS

    /// <summary>
    /// Called from active interaction panels most then from character action
    /// This is called on character when he is about to break work
    /// </summary>
    /// <param name="characterAction"></param>
    public override void BreakWork(CharacterAction characterAction)
    {
        // Calls from any character action other than the one working here are ignored.
        if (_characterAction == characterAction)
        {
            // Unsubscribes before _characterAction is cleared below, because removing the handler
            // goes through that same action's progress bar.
            TryUnsubscribeProgressBar();
            TryUnsubInteractionSoundHandlers();
            
            // A running craft is paused, not cancelled, so its ingredients, ticks and Progress
            // stay for ResumeCrafting.
            if (_isCrafting)
            {
                if (!_workPaused)
                    SetWorkPaused(true);
                
                _isCrafting = false;
            }

            _playableInteractionSound.Reset(characterAction.InteractionAudioSource);
            
            SetInteractionVisibilityState(true);
            // Clearing _interacting lets StartInteraction accept the next character.
            _interacting = false;
            _characterAction.TargetInteractive = null;
            _characterAction = null;
        }
    }

    /// <summary>
    /// Initialize building to start work
    /// </summary>
    /// <param name="craftingComponentData"></param>
    public void InitData(CraftingComponentData craftingComponentData, Building building)
    {
        // Fireplaces do Cooking work. Every other building does Crafting.
        _workType = WorkType.Cooking;

        if (building.BuildingBaseData.SpecialBuildingType != SpecialBuilding.Fireplace)
        {
            _workType = WorkType.Crafting;
        }

        _buildingData = StaticTagFinder.IODatabase.GetBuildingData(building.BuildingId);
        _craftingComponentData = craftingComponentData;
        _recipes = craftingComponentData.Recipes;
        _transform = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;
        Building = building;

        // The bar is created only once. Its button calls BreakPausedCrafting, so pressing it
        // cancels a paused job.
        if (_uiProgressBar == null)
        {
            _uiProgressBar = Instantiate(UiManager.Instance.UiBuildingProgressBar, UiManager.Instance.PileObjectsUIHolder);

            _uiProgressBar.AttachToInteractiveObject(GetButtonPlaceAndSetIfNeeded);
            _uiProgressBar.SetButtonAction(BreakPausedCrafting);
            _uiProgressBar.SetProgressBarActive(false);
            _uiProgressBar.SetCounterActive(false);
            _uiProgressBar.SetProgressBarText("GuiInterruptedWork");
        }
    }

    /// <summary>
    /// Handle button Click
    /// </summary>
    public void BreakPausedCrafting()
    {
        Debug.Log("BreakPausedCrafting");

        // Ends any active work first, then returns every item in the internal inventory to the
        // shared inventory for the current mode, and clears the paused state.
        if (_characterAction != null)
            _characterAction.BreakWork();

        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(_inventory, StaticTagFinder.InventoryManager.GetProperInventoryForActualMode());

        SetWorkPaused(false);
    }

    /// <summary>
    /// Turn on ui cooking after work is paused
    /// </summary>
    /// <param name="state"></param>
    private void SetWorkPaused(bool state)
    {
        Debug.LogFormat("Set work paused {0} on {1}", state, gameObject.name);

        // Needs InitData to have created _uiProgressBar. Pausing shows the saved Progress and the
        // remaining ticks, and the bar is visible only while paused.
        _workPaused = state;

        if (_workPaused)
        {
            _uiInteractionPanel.SetResumeWorkInteraction();
            _uiProgressBar.SetProgress(Progress);
            _uiProgressBar.SetCounterActiveAndSetAmount(_ticks);
        }
        else
        {
            _uiInteractionPanel.StopResumeWorkInteraction();
            _uiProgressBar.SetCounterActive(false);
        }

        _uiProgressBar.SetProgressBarActive(state);
    }

    #endregion

    #region INTERACTIONS
        
    /// <summary>
    /// Open cooking window
    /// </summary>
    /// <returns></returns>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        // Only one character can interact at a time. A second call returns false and changes
        // nothing.
        if (_interacting == false)
        {
            TryStopButtonGlow();
            _uiInteractionPanel.TryCollapseButtons();
            SetInteractionVisibilityState(false);
            _characterAction = characterAction;

            _interacting = true;

            // Check if needed to gather items from pile
            if (_gatherItems)
            {
                OnGatheringItems();
            }
            else
            {
                // Check if work needs to be resumed
                if (_workPaused)
                {
                    ResumeCrafting();
                }
                else
                {
                    // Start a new crafting work
                    StaticTagFinder.WindowsManager.UiWindowCraftingObject.Init(_characterAction.Character, _recipes, this, _buildingData, false);
                    StaticTagFinder.WindowsManager.UiWindowCraftingObject.OpenWindow(_characterAction.Character);
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Call on character start interaction (close pause menu)
    /// </summary>
    public void ResumeCrafting()
    {
        // Replays the stored recipe and remaining ticks with resumedWork true, so ingredients are
        // neither checked nor moved again.
        SetWorkPaused(false);

        // Start crafting
        StartCrafting(_itemRecipe, _ticks, true);
    }

    /// <summary>
    /// What amount of items designated crafted and set mods
    /// </summary>
    /// <param name="recipe"></param>
    public void StartCrafting(RecipeData itemRecipe, int ticks, bool resumedWork = false)
    {
        Inventory inv;
        // Check if work is being resumed
        if (resumedWork)
        {
            inv = _inventory;
        }
        else
        {
            inv = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        }

        // Get items selected to start crafting
        List<ItemInfo> ingredients = itemRecipe.GetSelectedIngredients(ticks);

        // Check if run crafting second time or resumed
        if (resumedWork || inv != null && inv.HaveEveryItemFromList(ingredients))
        {
            _ticks = ticks;

            // Set status crafting
            _isCrafting = true;
            
            // Uses _characterAction, so StartInteraction must already have set it.
            _playableInteractionSound.Reset(_characterAction.InteractionAudioSource);
            _playableInteractionSound.UpdatePlaying(_isCrafting);

            // Check if work is being resumed
            if (resumedWork == false)
            {
                StaticTagFinder.InventoryManager.GetProperInventoryForActualMode().MoveItemsToAnotherInventory(ingredients, _inventory);
                StaticTagFinder.WindowsManager.UiWindowCraftingObject.CloseWindow();

                _itemRecipe = itemRecipe;
                // Set progress on 0%
                this.Progress = 0;
            }

            float characterActionSpeed = _characterAction.Character.CharacterPerksModifier.CraftingSpeedMultiplier;

            var craftTimeInGameMinutes = Castle.GameMinutesToRealTime(itemRecipe.ProductionTime);

            TrySubscribeProgressBar();
            TrySubInteractionSoundHandlers();

            // The two Work calls differ only in the interruptible activity type and the emotion.
            // Fireplaces use the fire-starting emotion.
            if (Building.SpecialBuilding == SpecialBuilding.Fireplace)
            {
                _characterAction.StartWork(
                    new Work(_workType, Progress * craftTimeInGameMinutes, craftTimeInGameMinutes, ticks, CharacterInterruptableActivityType.NONE, false, true, true, true, true, false, CharacterEmotionActivityType.StartingFire, characterActionSpeed,
                    InteractiveData != null && InteractiveData.EnableAcceleration), CharacterStateType.Interruptable
                );
            }
            else
            {
                _characterAction.StartWork(
                    new Work(_workType, Progress * craftTimeInGameMinutes, craftTimeInGameMinutes, ticks, CharacterInterruptableActivityType.DefaultInteraction, false, true, true, true, true, false, CharacterEmotionActivityType.NONE, characterActionSpeed,
                    InteractiveData != null && InteractiveData.EnableAcceleration), CharacterStateType.Interruptable
                );
            }

            if (Building.SpecialBuilding == SpecialBuilding.Fireplace)
            {
                _characterAction.MecanimController.SetEmoticonWithEmoctionActivityType(CharacterEmotionActivityType.StartingFire, CharacterStateType.Emotion);
            }
        }

        // Runs on every call that is not a resume, whether or not the ingredient check passed.
        if(resumedWork == false)
            StaticTagFinder.BuildingController.AddToLogOnCraftingStarted(Building.BuildingId);
    }

    /// <summary>
    /// When building destroyed - check if work was interupted, if yes then pause work (break work), else set interaction panel active
    /// </summary>
    public override void OnBuildingDestroyed()
    {
        // A running job is first marked paused so that BreakPausedCrafting ends it and returns its
        // ingredients. Only the non-paused branch re-shows the interaction panel.
        if (_workPaused)
        {
            BreakPausedCrafting();
        }
        else
        {
            if (_isCrafting)
            {
                SetWorkPaused(true);
                BreakPausedCrafting();
            }

            // Turn on ui interaction
            if (_uiInteractionPanel != null)
                _uiInteractionPanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reattach ui progress bar button
    /// If there is something to gather leave this interaction
    /// If not back to work if needed
    /// </summary>
    public override void OnBuildingRepaired()
    {
        // Re-attaches the bar's placement callback. A pending gather brings back the collect
        // interaction.
        _uiProgressBar.AttachToInteractiveObject(GetButtonPlaceAndSetIfNeeded);

        if (_gatherItems)
        {
            SetCorrectGatherRottenItemsInteraction();
        }
    }
    /// <summary>
    ///  Back to proper interraction after gathering items if work is not paused - otherwise break it
    /// </summary>
    public void BackToProperInteractionAfterGathering()
    {
        _gatherItems = false;

        // With no ticks left, BreakPausedCrafting ends any work and clears the paused state.
        if (_ticks >= 1)
        {
        }
        else
        {
            BreakPausedCrafting();
        }
    }

    /// <summary>
    /// Set current progress
    /// </summary>
    /// <param name="progress"></param>
    private void SetCraftingProgress(float progress)
    {
        // Handler for the character's progress bar. It keeps Progress current so a pause can
        // resume from it.
        this.Progress = progress;
    }

    /// <summary>
    /// Set crafting object internal inventory
    /// </summary>
    private void SetInventory()
    {
        // Adds the inventory component only once. Rotting is turned on so that OnItemRotted can
        // fire.
        if (_inventory == null)
        {
            _inventory = gameObject.AddComponent<Inventory>();
            _inventory.Slots = 1000;
            _inventory.DisableFoodRotting = false;
            _inventory.OnItemRotted += SetGatheringInteractionAndMoveItemToPileOnItemsRotted;
        }
    }

    private void SetGatheringInteractionAndMoveItemToPileOnItemsRotted(Inventory inventory, List<int> inputIds, List<int> outputIds)
    {
        // Marks the building for gathering and makes sure a pile exists to receive the items.
        StaticTagFinder.UiNotificationsManager.TryAddNotificationOnStartNewDay(NotificationType.ItemsRottedInCrafting, transform);

        _gatherItems = true;
        InitializePile();

        RecipeData rotErasedItemRecipe = new RecipeData(_itemRecipe);

        for (int i = 0; i < inputIds.Count; i++)
        {
            rotErasedItemRecipe.ChangeIngredientsIds(inputIds[i], outputIds[i]);
        }

        // If a job had ticks left, every internal item moves to the pile and ticks drop to 0. The
        // job then cannot continue, and the call below clears its paused state.
        if (_ticks >= 1)
        {
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(_inventory, _pile.Inventory, null, true);
            _ticks = 0;
        }

        SetCorrectGatherRottenItemsInteraction();
    }

    private void InitializePile()
    {
        // The pile is created once and linked back to this object.
        if (_pile == null)
        {
            _pile = StaticTagFinder.IODatabase.InstantiatePile(GetPileBaseData());
            _pile.SetAssociatedCraftingObject(this);
        }
    }

    private PileBaseData GetPileBaseData()
    {
        // The pile sits at this object's position, starts with no model and no button, and is
        // marked already looted.
        return new PileBaseData()
        {
            EnableAcceleration = false,
            ShowModelAtStart = false,
            ModelId = 9,
            Position = gameObject.transform.position.ToSiegeVector3(),
            AlreadyLooted = true,
            ShowButtonAtStart = false,
            LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
        };
    }

    private void SetCorrectGatherRottenItemsInteraction()
    {
        // The paused state is cleared only when no ticks remain. Progress is reset and the collect
        // interaction shown in every case.
        if (_ticks == 0)
        {
            SetWorkPaused(false);
        }

        Progress = 0;
        _uiInteractionPanel.SetCollectInteraction(true);
    }

    private void OnGatheringItems()
    {
        // The action is saved first so the pile still gets it after the work is broken.
        CharacterAction localCharacterAction = _characterAction;

        _characterAction.BreakWork();

        _pile.StartInstantInteraction(localCharacterAction);
    }

    public override void FinishOneTick(CharacterAction characterAction)
    {
        // Each tick takes one set of SelectedSingleIngredients from the internal inventory and
        // adds one Output to the shared inventory. For example, with 3 ticks the counter shows 2
        // after this call, and when ticks reach 0 the bar hides and the work ends.
        _ticks--;

        Inventory commonInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();

        _inventory.RemoveItems(_itemRecipe.SelectedSingleIngredients);
        commonInventory.AddItems(_itemRecipe.Output);

        if (_ticks != 0)
        {
            _uiProgressBar.SetCounterAmount(_ticks);
        }
        else
        {
            _uiProgressBar.SetCounterActive(false);
            _uiProgressBar.SetProgressBarActive(false);
            _isCrafting = false;
            _ticks = 0;
            _characterAction.BreakWork();
        }

        StaticTagFinder.BuildingController.AddToLogOnCraftingFinished(Building.BuildingId, _itemRecipe.Output);

        // Only the common inventory is re-sorted and has its event raised.
        if (commonInventory == StaticTagFinder.CommonInventory.Inventory)
        {
            StaticTagFinder.CommonInventory.SortStackItemsAndCallEvent(true);
        }

        // It's very sketchy way of checking if a forge is the object
        if (Building.BuildingId == AchievmentConstants.BuildingArmoury2Id)
        {
            // i holds the output count. Each output id is checked against the two achievement item
            // ids.
            for (int i = _itemRecipe.Output.Count, j = 0; j < i; j++)
            {
                int itemId = _itemRecipe.Output[j].Id;

                if (itemId == AchievmentConstants.CraftingSwordItemId)
                {
                    StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CRAFT_SWORD);
                }
                else if (itemId == AchievmentConstants.CraftingHeavyArmorItemId)
                {
                    StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CRAFT_HEAVY_ARMOUR);
                }
            }
        }
    }

    public override void FinishWork(CharacterAction characterAction)
    {
        // Unsubscribes before BreakWork, while _characterAction still points at the action whose
        // bar was subscribed.
        TryUnsubscribeProgressBar();
        TryUnsubInteractionSoundHandlers();
        
        SetWorkPaused(false);
        _isCrafting = false;
        _playableInteractionSound.Reset(characterAction.InteractionAudioSource);
        _characterAction.BreakWork();
    }

    private void TrySubscribeProgressBar()
    {
        if (_progressBarSubscribed == false)
        {
            // Requires a current character action. The matching unsubscribe must use that same
            // action.
            _characterAction.ProgressBar.OnProgressChanged += SetCraftingProgress;
            _progressBarSubscribed = true;
        }
    }

    private void TryUnsubscribeProgressBar()
    {
        if (_progressBarSubscribed)
        {
            _characterAction.ProgressBar.OnProgressChanged -= SetCraftingProgress;
            _progressBarSubscribed = false;
        }
    }

    #endregion

    #region GETTERS

    public override BuildingComponentDataBase ComponentData
    {
        get
        {
            // Set by InitData, and null before it.
            return _craftingComponentData;
        }
    }

    public bool IsCrafting
    {
        get
        {
            return _isCrafting;
        }
    }

    public bool GatherItems
    {
        get
        {
            return _gatherItems;
        }
    }

    public int Ticks
    {
        get
        {
            return _ticks;
        }
    }

    public bool WorkPaused
    {
        get
        {
            return _workPaused;
        }
    }

    public Inventory Inventory
    {
        get
        {
            return _inventory;
        }
    }

    public PileObject PileObject
    {
        get
        {
            return _pile;
        }
    }

    public RecipeData ItemRecipe
    {
        get
        {
            return _itemRecipe;
        }
    }

    public override float Progress
    {
        get
        {
            return progress_;
        }
        set
        {
            progress_ = value;
        }
    }

    #endregion

    public void RestoreValues(CraftingObjectSaveGameRow row)
    {
        // The flags are restored first. Ticks, Progress, recipe and internal inventory come back
        // only for a paused job, followed by the paused UI, which needs InitData to have run.
        _workPaused = row.WorkPaused;
        _gatherItems = row.GatherItems;

        if (_workPaused)
        {
            _ticks = row.Ticks;
            Progress = row.Progress;
            _itemRecipe = new RecipeData(row.ItemRecipe);

            SetInventory();
            _inventory.SetInventory(row.Inventory, false);
            SetWorkPaused(true);
        }

        // A pending gather recreates the pile with its saved items and brings back the collect
        // interaction.
        if (_gatherItems)
        {
            InitializePile();
            _pile.Inventory.SetInventory(row.PileInventory, false);
            SetCorrectGatherRottenItemsInteraction();
        }
    }
}
