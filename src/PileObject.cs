/*
 * Defines a lootable pile of items in the world, plus two serializable item-range records used to
 * fill it. A pile is set up in one of three ways: by InitData from level data, by Start alone, or
 * by SeTextEventInventory, which calls Start directly. Start rolls the random items into the
 * Inventory unless the pile holds a dead character's inventory, then registers the pile with
 * Castle once characters exist; _initialized stops Start from running twice. StartInteraction
 * begins a timed gathering Work whose progress bar feeds Progress, and FinishWork then opens the
 * shared UiPile window on the Inventory. BreakWork ends the session: an emptied pile is destroyed,
 * left to its corpse, or handed back to its crafting, passive crafting or rat trap owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvivia.Windows;
using TMPro;
using UnityEngine;

public class PileObject : InteractiveObjectBase, IEditorPaletteObject
{
    /// <summary>
    /// Every pile returns the same pile component data from the shared IODatabase.
    /// </summary>
    public override BuildingComponentDataBase ComponentData
    {
        get { return StaticTagFinder.IODatabase.PileComponentDataBase; }
    }

    /// <summary>
    /// Carries Id, ModelId, the item ranges that Start rolls and the editor icon. An Id of 0 counts
    /// as unassigned, and Start then replaces it with Castle's first free pile id.
    /// </summary>
    public PileDataContainer Data;

    public PileType PileType;
    public Inventory Inventory;
    public RottingCorpse RottingCorpse;

    /// <summary>
    /// Both dead-inventory flags make an emptied pile keep its game object in DestroyPile(false).
    /// The object is then left to RottingCorpse or destroyed directly.
    /// TryDestroyPileOnFinishedEatingFromPile never destroys such piles.
    /// </summary>
    public bool DeadCharacterInventory;
    public bool DeadEnemyInventory;
    public bool DroppedItemInventory;
    public GameObject Model;
    public CharacterEquipmentOld CharacterEquipment;

    [HideInInspector]
    public bool FromDemolishObject;

    [HideInInspector]
    public int DemolishObjectId;

    /// <summary>
    /// OnDestroy checks this flag before unregistering from TrebuchetAttack, while InitData
    /// registers the pile by its pileType argument instead.
    /// </summary>
    [HideInInspector]
    public bool IsTrebuchetStone;

    /// <summary>
    /// DestroyPile raises this even when a forced flag stops it from destroying or unregistering
    /// anything.
    /// </summary>
    public event Action OnPileDestroy;

    public override float Progress { get { return _progress; } set { _progress = value; } }
    private float _progress;

    /// <summary>
    /// One window is shared by all piles, so OpenPile calls Init with this pile's Inventory every
    /// time before opening it.
    /// </summary>
    private Elvivia.Windows.UiInventoryWindow _uiWindow { get { return StaticTagFinder.WindowsManager.UiPile; } }

    /// <summary>
    /// Set by SeTextEventInventory; it makes GetWindowHeaderText return the event summary header
    /// ahead of every other case.
    /// </summary>
    private bool _textEventPile;
    /// <summary>
    /// Set by the SetAssociated methods. It keeps the button hidden in
    /// SetInteractionVisibilityState, and DestroyPile then only raises OnPileDestroy.
    /// </summary>
    private bool _forceNotShowButtonAndNotDestroyPile;
    private CraftingObject _craftingObject;
    private PassiveCraftingObject _passiveCraftingObject;
    private RatTrapObject _ratTrapObject;
    /// <summary>
    /// In SCAVENGE mode, BreakWork uses this once to stop the scavenger's scavenge, then clears it.
    /// </summary>
    private bool _skipTimeAfterClose;

    [HideInInspector]
    public bool GenerateItems = true;

    /// <summary>
    /// Start sets this at its end and returns early when it is already set. A call from
    /// SeTextEventInventory therefore makes the engine's own Start call do nothing.
    /// </summary>
    protected bool _initialized;
    protected bool _progressBarSubscribed;

    /// <summary>
    /// Set by OpenPile. A later search then takes 0.3 instead of 5 and can be neither accelerated
    /// nor broken.
    /// </summary>
    public bool AlreadyLooted { get; set; }
    public PileBaseData PileBaseData { get; private set; }

    /// <summary>
    /// Assigned by RestoreValues; OnDestroy marks it destroyed.
    /// </summary>
    public PileObjectSaveGameRow SaveGameRow;

    /// <summary>
    /// InitData fills this from the ModelId. Piles that skipped InitData get it lazily in
    /// StartInteraction or StartInstantInteraction, before any Reset call needs it.
    /// </summary>
    private IPlayableInteractionSound _playableInteractionSound;
    /// <summary>
    /// Guards against subscribing the TimeController handlers twice.
    /// </summary>
    private bool _isInteractionSoundSubbed = false;
    /// <summary>
    /// Stays empty until SetTagOwnerText gets a non-empty name. It is only read in the PlayerBody
    /// window header.
    /// </summary>
    private string _tagOwner = string.Empty;

    public string GetTagOwner
    {
        get { return _tagOwner; }
    }

    /// <summary>
    /// Does nothing in the editor or on a second call. The interaction panel is created before the
    /// demo check at the end, which deactivates that panel.
    /// </summary>
    protected virtual void Start()
    {
        if (_initialized || SiegeEditorMainController.IsEditor)
        {
            return;
        }

        _workType = WorkType.Gathering;

        // Logs the missing reference, then falls back to an Inventory component on the same
        // object.
        if (Inventory == null)
        {
            Debug.LogError(string.Concat("pile ", name, "nie ma wpiętego inventory"), this);
            Inventory = GetComponent<Inventory>();
        }

        TryInitInteractionPanel();

        if (!DeadCharacterInventory)
        {
            // Rolls Data.RandomizeBoundaries, which InitData copies from the level data's Items;
            // piles with a dead character's inventory skip the roll.
            GenerateRewards(Data.RandomizeBoundaries);
        }

        if (Data.Id == 0)
        {
            Data.Id = Castle.GetFirstFreePileId();
        }

        // Before CharactersManager is ready, registration is deferred to OnCharactersInitialized.
        // RegisterToCastle unsubscribes itself after it runs once.
        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            Castle.RegisterPileObject(this);
            RegisterToVisibilityManager();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToCastle;
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }

        // Passing true only shows the button if no interaction, node-hiding or forced flag
        // overrides it.
        SetInteractionVisibilityState(true);

        // Both the work point and the button place fall back to the pile's own transform.
        if (WorkPoint == null)
        {
            WorkPoint = transform;
        }

        if (ButtonPlace == null)
        {
            ButtonPlace = transform;
        }
        _initialized = true;

        // When PetsManager.IsPtaki is true and the level data is marked BlockInDemo, both the
        // object and its panel are deactivated. InitData and OnNodeActivated repeat the same
        // check.
        if (PetsManager.IsPtaki && PileBaseData != null && PileBaseData.BlockInDemo)
        {
            gameObject.SetActive(false);
            _uiInteractionPanel.gameObject.SetActive(false);
        }
    }

    public District GetDistrict()
    {
        return StaticTagFinder.SplatMapManager.GetDistrictForPosition(transform.position);
    }

    public string GetWindowHeaderText()
    {
        if (_textEventPile)
        {
            return LanguageManager.Translate("EventSummaryHeader");
        }
        if (Inventory.Owner != null)
        {
            return LanguageManager.Translate(Inventory.Owner.Character.NameTag);
        }

        if (_passiveCraftingObject != null
            || Inventory.ItemPlace == ItemContainer.AnimalRoom
            || _ratTrapObject != null)
        {
            return LanguageManager.Translate("GuiItemsToCollect");
        }
        if (PileType == PileType.PlayerBody)
        {
            return string.Format("{0} – {1}", LanguageManager.Translate(_tagOwner), LanguageManager.Translate("GuiBackpackHeaderText"));
        }
        return LanguageManager.Translate("GuiPile");
    }

    /// <summary>
    /// Copies level data into this pile; in the editor only the data and the map mark are set. A
    /// false needToRegister skips registration with InteractiveObjectManager. The item list becomes
    /// the ranges that Start rolls later.
    /// </summary>
    public void InitData(PileBaseData data, bool needToRegister = true, PileType pileType = PileType.Default)
    {
        AlreadyLooted = data.AlreadyLooted;
        PileBaseData = data;
        PileType = pileType;

        Data.Id = data.Id;
        Data.ModelId = data.ModelId;
        Data.RandomizeBoundaries = data.Items;

        // Set before RegisterMapMark, because GetMapMarkData and IsMapMarkActive read these
        // fields.
        _currentMapMarkIndex = data.MapMarkIndex;
        _isMapMarkActive = data.ShowMapMark;

        _playableInteractionSound = StaticTagFinder.IODatabase.GetInteractionSoundBasedOnPileModel(data.ModelId);

        RegisterMapMark();

        if (!SiegeEditorMainController.IsEditor)
        {
            if (needToRegister)
            {
                StaticTagFinder.InteractiveObjectManager.RegisterPile(this);
            }

            InteractiveData = new InteractiveBaseData
            {
                IsTriggered = PileBaseData.IsTriggered,
                ShowButtonAtStart = PileBaseData.ShowButtonAtStart,
                ShowModelAtStart = PileBaseData.ShowModelAtStart,
                FlashAtFirstApperance = PileBaseData.FlashAtFirstApperance,
                FlashUntilFirstInteraction = PileBaseData.FlashUntilFirstInteraction,
                EnableAcceleration = PileBaseData.EnableAcceleration,
                TriggerEffects = PileBaseData.TriggerEffects,
            };
            
            TryInitInteractionPanel();
            
            // A triggered pile registers at once. Otherwise the show-at-start flags decide whether
            // the button and the model begin hidden.
            if (PileBaseData.IsTriggered)
            {
                RegisterObject();
            }
            else
            {
                _isButtonHiddenByNode = !InteractiveData.ShowButtonAtStart;
                _isModelHiddenByNode = !InteractiveData.ShowModelAtStart;
            }

            if (InteractiveData.ShowButtonAtStart)
            {
                SetButtonFlash();
            }

            // Without a separate Model, the whole game object is hidden, the same rule that
            // ActivateOrDeactivateModel follows.
            var modelToSetActiveFlag = Model != null ? Model : gameObject;
            modelToSetActiveFlag.SetActive(InteractiveData.ShowModelAtStart);
            
            // Assigned directly and then announced unconditionally, so the panel matches even when
            // the value did not change; SetInteractionVisibilityState only announces changes.
            _isVisible = !_isButtonHiddenByNode;

            MadeOnInteractionVisibilityStateChange();

            if (pileType == PileType.TrebuchetStone)
            {
                StaticTagFinder.TrebuchetAttack.RegisterStonePile(this);
            }

            if (PetsManager.IsPtaki && PileBaseData != null && PileBaseData.BlockInDemo)
            {
                gameObject.SetActive(false);
                _uiInteractionPanel.gameObject.SetActive(false);
            }
        }
    }

    public void SetTagOwnerText(string ownersTag)
    {
        if (!string.IsNullOrEmpty(ownersTag))
        {
            _tagOwner = ownersTag;
        }
    }
    
    /// <summary>
    /// OpenPile subscribes this to inventory changes; taking the last item ends the character's
    /// current work.
    /// </summary>
    protected void CloseWhenEmpty(Inventory inventory)
    {
        if (inventory.Items.Count == 0 && _characterAction != null)
        {
            _characterAction.BreakWork();
        }
    }

    /// <summary>
    /// The sound handlers are removed with force even if the flag is false, since removing an
    /// unsubscribed handler has no effect. Each manager call is guarded by a null check, so
    /// teardown continues when a manager is gone.
    /// </summary>
    protected override void OnDestroy()
    {
        UnregisterMapMark();
        
        TryUnsubInteractionSoundHandlers(true);

        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }
        if (StaticTagFinder.InteractiveObjectManager != null)
        {
            StaticTagFinder.InteractiveObjectManager.UnregisterPile(this);
        }
        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
        {
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        }
        if (SaveGameRow != null)
        {
            SaveGameRow.IsDestroyed = true;
        }

        if (StaticTagFinder.InteractiveObjectManager != null)
        {
            UnregisterObject();
            if (IsTrebuchetStone)
            {
                StaticTagFinder.TrebuchetAttack.UnregisterStonePile(this);
            }
        }

    }

    private void RegisterToCastle()
    {
        Castle.RegisterPileObject(this);
        StaticTagFinder.CharactersManager.OnCharactersInitialized -= RegisterToCastle;
    }

    /// <summary>
    /// Shows the button only when true is requested and the pile is not being worked, not hidden by
    /// a node and not forced hidden. For example, passing true during an interaction yields false.
    /// The change handler runs only when _isVisible actually flips.
    /// </summary>
    public override void SetInteractionVisibilityState(bool state)
    {
        if (!_interacting && state && !_isButtonHiddenByNode && !_forceNotShowButtonAndNotDestroyPile)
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
    /// Both methods reach the progress bar through _characterAction, so unsubscribing must happen
    /// before BreakWork clears that field.
    /// </summary>
    protected void TrySubscribeProgressBar()
    {
        if (!_progressBarSubscribed)
        {
            _characterAction.ProgressBar.OnProgressChanged += UpdateProgress;
            _progressBarSubscribed = true;
        }
    }

    protected void TryUnsubscribeProgressBar()
    {
        if (_progressBarSubscribed)
        {
            _characterAction.ProgressBar.OnProgressChanged -= UpdateProgress;
            _progressBarSubscribed = false;
        }
    }

    /// <summary>
    /// The interaction sound follows game time: it stops when time slows or stops, and it resumes
    /// according to _interacting when time starts again.
    /// </summary>
    private void TrySubInteractionSoundHandlers()
    {
        if (!_isInteractionSoundSubbed)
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
        _playableInteractionSound.UpdatePlaying(_interacting);
    }

    /// <summary>
    /// The stored value lets StartInteraction resume an interrupted search from the same point.
    /// </summary>
    protected virtual void UpdateProgress(float value)
    {
        Progress = value;
    }

    /// <summary>
    /// Ignores calls from any action other than the current one. An empty pile returns control to
    /// its associated object, if it has one, and is then destroyed. The forced flag reduces that
    /// destruction to raising OnPileDestroy.
    /// </summary>
    public override void BreakWork(CharacterAction characterAction)
    {
        if (_characterAction == characterAction)
        {
            TryUnsubscribeProgressBar();
            TryUnsubInteractionSoundHandlers();
            Inventory.OnInventoryStateChanged -= CloseWhenEmpty;

            _interacting = false;
            SetInteractionVisibilityState(true);
            _playableInteractionSound.Reset(characterAction.InteractionAudioSource);

            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                // Gives back the item that StartInteraction unequipped at the start of a SCAVENGE
                // search.
                EquipItemUsedBeforeInteraction();
            }

            _characterAction = null;

            if (Inventory.Items.Count == 0)
            {
                if (_craftingObject != null)
                {
                    _craftingObject.BackToProperInteractionAfterGathering();
                }
                if (_passiveCraftingObject != null)
                {
                    _passiveCraftingObject.BackToProperInteractionAfterGathering();
                }
                else if (_ratTrapObject != null)
                {
                    _ratTrapObject.BackToProperInteractionAfterGathering();
                }

                // A dead pile is unregistered but keeps its object. With a RottingCorpse, the
                // corpse is allowed to be removed; without one, the object is destroyed here.
                if (DeadCharacterInventory || DeadEnemyInventory)
                {
                    DestroyPile(false);

                    if (RottingCorpse != null)
                    {
                        RottingCorpse.AllowToGetRidOfCorpse();
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
                else
                {
                    DestroyPile();
                }
            }

            // Closes the shared window only if it is open, since every pile uses the same window.
            if (IsWindowOpen())
            {
                StaticTagFinder.WindowsManager.UiPile.CloseWindow();
            }
            if (_skipTimeAfterClose && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                StaticTagFinder.ScavengeManager.StopScavenge(StaticTagFinder.ScavengeManager.ScavengerCharacter);
                _skipTimeAfterClose = false;
            }
        }
    }

    /// <summary>
    /// Only ordinary empty piles are destroyed here; dead-character and dead-enemy piles are left
    /// alone.
    /// </summary>
    public void TryDestroyPileOnFinishedEatingFromPile()
    {
        if (Inventory.Items.Count == 0)
        {
            if (!DeadCharacterInventory && !DeadEnemyInventory)
            {
                DestroyPile();
            }
        }
    }

    /// <summary>
    /// Forwards the call to the current action and does nothing when there is none.
    /// </summary>
    public override void BreakWork()
    {
        if (_characterAction != null)
        {
            _characterAction.BreakWork();
        }
    }

    /// <summary>
    /// Marks the level pile collected, removes it from the managers, the UI and Castle by Data.Id,
    /// and optionally destroys the object. The event is raised in every case.
    /// </summary>
    public void DestroyPile(bool destroyGameobject = true)
    {
        if (!_forceNotShowButtonAndNotDestroyPile)
        {
            if (PileBaseData != null)
            {
                StaticTagFinder.TodoManager.SetPileCollected(PileBaseData.Id);
            }

            StaticTagFinder.InteractiveObjectManager.UnregisterPile(this);

            if (_uiInteractionPanel != null)
            {
                Destroy(_uiInteractionPanel.gameObject);
            }

            UiManager.Instance.DestroyUiCollectibleButton(GetInstanceID());

            Castle.UnregisterPileObjectWithId(Data.Id);

            if (destroyGameobject)
            {
                Destroy(gameObject);
            }
        }

        if (OnPileDestroy != null)
        {
            OnPileDestroy();
        }
    }

    /// <summary>
    /// Each SetAssociated method hides the pile and sets the forced flag, so the pile neither shows
    /// a button nor destroys itself. BreakWork hands control back through
    /// BackToProperInteractionAfterGathering once the pile is empty.
    /// </summary>
    public void SetAssociatedCraftingObject(CraftingObject craftingObject)
    {
        _craftingObject = craftingObject;

        gameObject.SetActive(false);
        _forceNotShowButtonAndNotDestroyPile = true;
    }

    public void SetAssociatedPassiveCraftingObject(PassiveCraftingObject passiveCraftingObject)
    {
        _passiveCraftingObject = passiveCraftingObject;
        gameObject.SetActive(false);
        _forceNotShowButtonAndNotDestroyPile = true;
    }

    public void SetAssociatedRatTrapObject(RatTrapObject ratTrapObject)
    {
        _ratTrapObject = ratTrapObject;
        gameObject.SetActive(false);
        _forceNotShowButtonAndNotDestroyPile = true;
    }

    /// <summary>
    /// Skips the timed search and opens the window at once, without starting work or subscribing to
    /// the progress bar. A pile made from a prefab without InitData (the rubble a demolished obstacle
    /// leaves) takes its model's interaction sound here, as InitData gives it.
    /// </summary>
    public void StartInstantInteraction(CharacterAction charAction)
    {
        _characterAction = charAction;
        _characterAction.TargetInteractive = this;
        _interacting = true;
        if (_playableInteractionSound == null)
        {
            _playableInteractionSound = StaticTagFinder.IODatabase.GetInteractionSoundBasedOnPileModel(Data.ModelId);
        }
        FinishWork(charAction);
    }

    protected override void OnNodeActivated(TriggerEffectType effectType, int index)
    {
        base.OnNodeActivated(effectType, index);
        // Applies the demo block again after the base node handling has run.
        if (PetsManager.IsPtaki && PileBaseData != null && PileBaseData.BlockInDemo)
        {
            gameObject.SetActive(false);
            _uiInteractionPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns false while an interaction is already running. Otherwise it starts a Work from the
    /// saved progress: with Progress 0.4 on an unlooted pile, the work begins at 0.4 × 5 = 2 of 5.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (!_interacting)
        {
            TryStopButtonGlow();
            // The first interaction stops the flash for good, and the flag is stored on the level
            // data, which a pile made without InitData (the rubble a demolished obstacle leaves) lacks.
            if (PileBaseData != null)
            {
                PileBaseData.FlashUntilFirstInteraction = false;
            }
            _characterAction = characterAction;
            _interacting = true;
            // A pile made without InitData (a dead character's body) takes its model's sound here.
            if (_playableInteractionSound == null)
            {
                _playableInteractionSound = StaticTagFinder.IODatabase.GetInteractionSoundBasedOnPileModel(Data.ModelId);
            }

            _playableInteractionSound.Reset(characterAction.InteractionAudioSource);
            _playableInteractionSound.UpdatePlaying(_interacting);
            
            var interactionTime = GetInteractionTime();

            // An already looted pile allows neither acceleration nor breaking.
            var canAcceleratePredicate = AlreadyLooted ? false : true;
            var canBreakPredicate = AlreadyLooted ? false : true;
            var activityInteractionsMultiplier = _characterAction.Character.CharacterPerksModifier.InteractionsMultiplier;
            
            var work = new Work(
                WorkType, 
                Progress * interactionTime, 
                interactionTime, 
                1, 
                CharacterInterruptableActivityType.Gathering, 
                false, 
                canBreakPredicate, 
                false,
                canAcceleratePredicate, 
                true,
                false,
                CharacterEmotionActivityType.NONE,
                activityInteractionsMultiplier,
                InteractiveData != null ? InteractiveData.EnableAcceleration : false);
            
            _characterAction.StartWork(work, CharacterStateType.Interruptable);
            TrySubscribeProgressBar();
            TrySubInteractionSoundHandlers();

            // Unequips the character's item only while the search is unfinished, after saving it
            // so that OpenPile or BreakWork can restore it.
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) &&
                Progress < 1f)
            {
                SaveEquippedItemOnInteractionStart();
                _characterAction.Equipment.TryToEquipItem(null, false);
            }

            SetInteractionVisibilityState(false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only EditorPile piles that have level data are counted in the game summary; treasure piles
    /// are also counted separately.
    /// </summary>
    private void TryAddToSearchedPiles()
    {
        if (PileType == PileType.EditorPile && PileBaseData != null)
        {
            StaticTagFinder.GameSummaryManager.AddSearchedPile(PileBaseData.Id);
            StaticTagFinder.GameSummaryManager.AddToVisitedZones(GetDistrict());
            if (PileBaseData.IsTreasure)
            {
                StaticTagFinder.GameSummaryManager.AddSearchedTreasurePile(PileBaseData.Id);
            }
        }
    }

    /// <summary>
    /// Returns 0.3 for an already looted pile and 5 otherwise, in CASTLE_NO_PAUSE as in every other
    /// mode.
    /// </summary>
    private float GetInteractionTime()
    {
        if (AlreadyLooted)
        {
            return 0.3f;
        }

        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE_NO_PAUSE))
        {
            return 5f;
        }

        return 5f;
    }

    /// <summary>
    /// Clears _interacting but keeps _characterAction, so the later BreakWork call still matches
    /// this action. The header is written after OpenWindow.
    /// </summary>
    private void OpenPile()
    {
        EquipItemUsedBeforeInteraction();
        Inventory.OnInventoryStateChanged += CloseWhenEmpty;
        AlreadyLooted = true;
        _interacting = false;

        _uiWindow.Init(Inventory, this);
        _uiWindow.OpenWindow(_characterAction.Character);

        _uiWindow.Header.text = GetWindowHeaderText();

        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.NotificationClips[3]);
        TryAddToSearchedPiles();
    }

    private bool IsWindowOpen()
    {
        return StaticTagFinder.WindowsManager.UiPile.IsWindowOpen();
    }

    /// <summary>
    /// Adds nothing for an empty list or when GenerateItems is false.
    /// </summary>
    public void GenerateRewards(List<RandomValue> randomItems)
    {
        if (randomItems.Count > 0 && GenerateItems)
        {
            Inventory.AddRandomItems(randomItems);
        }
    }

    /// <summary>
    /// Runs when the work completes or straight from StartInstantInteraction. It records the
    /// action, opens the window, resets the sound and notifies listeners of the character's state
    /// change.
    /// </summary>
    public override void FinishWork(CharacterAction characterAction)
    {
        _characterAction = characterAction;
        OpenPile();

        _playableInteractionSound.Reset(characterAction.InteractionAudioSource);

        _characterAction.Character.CallOnCharacterStateChanged();
    }

    /// <summary>
    /// Calls Start directly, so the pile is set up at once, and _initialized then makes the
    /// engine's Start a no-op.
    /// </summary>
    public void SeTextEventInventory(bool skipTimeAfterClose = false)
    {
        _skipTimeAfterClose = skipTimeAfterClose;
        gameObject.name = "TextEventPile";
        _textEventPile = true;
        Start();
    }

    /// <summary>
    /// Creates the panel only once. The panel gets GetButtonPlaceAndSetIfNeeded as its position
    /// source.
    /// </summary>
    protected void TryInitInteractionPanel()
    {
        if (_uiInteractionPanel == null)
        {
            _uiInteractionPanel = UiManager.Instance.InstantiateInteractionPanel();
            _uiInteractionPanel.Init(this, GetButtonPlaceAndSetIfNeeded);
        }
    }

    protected override void ActivateOrDeactivateModel(bool state)
    {
        if (Model == null)
        {
            gameObject.SetActive(state);
        }
        else
        {
            Model.SetActive(state);
        }
    }

    /// <summary>
    /// Writes the flash flag back to the level data, where StartInteraction clears it on the first
    /// interaction.
    /// </summary>
    protected override void TryFlashButton()
    {
        base.TryFlashButton();
        if (PileBaseData != null)
        {
            PileBaseData.FlashUntilFirstInteraction = true;
        }
    }

    /// <summary>
    /// In the editor, the index is re-read from the level data. The method returns null when
    /// ShowMapMark is off, and it needs PileBaseData to be set.
    /// </summary>
    public override MapMarkData GetMapMarkData()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            _currentMapMarkIndex = PileBaseData.MapMarkIndex;
        }
        return PileBaseData.ShowMapMark ? PileBaseData.MapMarks[_currentMapMarkIndex] : null;
    }

    /// <summary>
    /// At runtime, a mark is registered only when the level data has marks; the layer index then
    /// comes from the data.
    /// </summary>
    public override UiMapMark RegisterMapMark()
    {
        UiMapMark uiMapMark = null;

        if (SiegeEditorMainController.IsEditor)
        {
            uiMapMark = EditorSTF.UiEditorManager.UiMap.RegisterMapMark(this);
        }
        else
        {
            if (PileBaseData != null && PileBaseData.MapMarks.Count > 0)
            {
                mapMarkLayer_ = PileBaseData.MapMarkLayer;
                uiMapMark = UiManager.Instance.UiMap.RegisterMapMark(this);
            }
        }

        if (uiMapMark != null)
        {
            uiMapMark.SetLayerIndex(_mapMarkLayer);
        }

        return uiMapMark;
    }

    public override void UnregisterMapMark()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            EditorSTF.UiEditorManager.UiMap.UnregisterMapMark(this);
        }
        else if (UiManager.Instance != null)
        {
            UiManager.Instance.UiMap.UnregisterMapMark(this);
        }
    }

    /// <summary>
    /// In the editor, the answer comes from the level data and is logged; at runtime it is the flag
    /// that InitData cached.
    /// </summary>
    public override bool IsMapMarkActive()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            Debug.LogFormat("Pile {0} is active: {1}", PileBaseData.Id, PileBaseData.ShowMapMark);
            return PileBaseData.ShowMapMark;
        }
        return _isMapMarkActive;
    }

    /// <summary>
    /// Raises the saved slot count to at least the prefab's count, so for example a saved 4 with a
    /// prefab 6 becomes 6. GenerateItems is cleared so that saved contents are not rolled again.
    /// </summary>
    public void RestoreValues(PileObjectSaveGameRow row)
    {
        AlreadyLooted = row.AlreadyLooted;
        Progress = row.Progress;
        GenerateItems = false;

        row.Inventory.SlotsCount = Math.Max(row.Inventory.SlotsCount, this.Inventory.Slots);
        this.Inventory.SetInventory(row.Inventory);
        this.SaveGameRow = row;

        if (row.Type == PileType.PlayerBody && row.CharacterOwnerName != string.Empty)
        {
            SetTagOwnerText(row.CharacterOwnerName);
        }
    }

    /// <summary>
    /// The row reads whatever it stores from this pile.
    /// </summary>
    public void SaveRequested(ISaveGameRow saveGameRow)
    {
        saveGameRow.SetData(this);
    }

    /// <summary>
    /// These members describe the pile in the editor palette; IconPaths is a new empty set on each
    /// call.
    /// </summary>
    public SmallInteractivePaletteType Category { get { return SmallInteractivePaletteType.Piles; } }
    public int ModelId { get { return Data.ModelId; } }
    public InteractiveObjectBase InteractiveObjectPrefab { get { return this; } }
    public string IconPath { get { return Data.EditorIcon.name; } }
    public string LabelName { get { return gameObject.name; } }
    public InteractiveButtonIconPaths IconPaths { get { return new InteractiveButtonIconPaths(); } }
}

[Serializable]
public class RandomValue
{
    public int Id;

    public int Min = 1;
    public int Max = 5;
    public int LootpackId = -1;

    public RandomValue()
    {
    }

    public RandomValue(RandomValue modelData)
    {
        Min = modelData.Min;
        Max = modelData.Max;
        Id = modelData.Id;
        LootpackId = modelData.LootpackId;
    }
    
    /// <summary>
    /// Fixes both bounds to the item's amount; LootpackId keeps its default of -1.
    /// </summary>
    public RandomValue(ItemInfo itemInfo)
    {
        Min = itemInfo.Amount;
        Max = itemInfo.Amount;
        Id = itemInfo.Id;
    }

    public RandomValue(RandomValueSaveGameRow row)
    {
        Min = row.Min;
        Max = row.Max;
        Id = row.Id;
        LootpackId = row.LootpackId;
    }

    /// <summary>
    /// Returns "2-4" for Min 2 and Max 4, and just "3" when both bounds are 3.
    /// </summary>
    public string GetAmount()
    {
        if (Min != Max)
        {
            return string.Format("{0}-{1}", Min, Max);
        }
        return Min.ToString();
    }
}

[Serializable]
public class RandomValueChance : RandomValue
{
    public float Chance = 100f;

    public RandomValueChance()
    {
    }

    /// <summary>
    /// This overload is chosen whenever the argument's static type is RandomValue, and then Chance
    /// keeps its default of 100.
    /// </summary>
    public RandomValueChance(RandomValue randomValue) : base(randomValue)
    {
    }

    public RandomValueChance(RandomValueChance randomValue) : base(randomValue)
    {
        Chance = randomValue.Chance;
    }
}
