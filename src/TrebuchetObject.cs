/*
 * Drives a trebuchet building part through loading, firing and unloading during bastion battles.
 * StartInteraction with attack mode 1–3 (short, medium, long) takes the required items from the
 * inventory and starts a character work whose progress bar feeds Progress. FinishWork leads to
 * OnTrebuchetLoaded, while a broken load or an unload plays the animation backwards and gives the
 * items back. Firing lowers enemy points by the value shuffled onto that range at battle start
 * and, every set number of shots, can cut the building's repair health. Battle, inventory, trigger
 * and scouting events keep the state flags and the front, attack and unload buttons in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

public class TrebuchetObject : InteractiveObjectBase
{
    public override BuildingComponentDataBase ComponentData
    {
        get
        {
            return _componentData;
        }
    }

    /// <summary>
    /// Built fresh on each read, in the order not effective, effective, very effective.
    /// RandomizeAttackValues shuffles a copy of it, and RefreshGreenButtons reads the last entry as
    /// the best value and the middle one as the second best.
    /// </summary>
    public List<int> AttackValuesToRandom
    {
        get
        {
            return new List<int>{ _componentData.NotEffectiveShotStrength, _componentData.EffectiveShotStrength, _componentData.VeryEffectiveShotStrength };
        }
        
    }
    /// <summary>
    /// Without a resource requirement this returns one shared empty list held in a field, so
    /// callers get no items to check, remove or give back instead of a null.
    /// </summary>
    public List<ItemInfo> ItemsNeededToFireTrebuchet
    {
        get 
        {
            if (_componentData.IsResourceRequired)
            {
                return _componentData.RequiredItems;
            }
            return emptyItemInfoList_;
        }
    }      
       
    /// <summary>
    /// Set by OnBattleStarted and cleared by OnBattleFinished; RefreshButton offers loading and
    /// firing only while it is true.
    /// </summary>
    public bool OngoingBattle { get; private set; }
    /// <summary>
    /// Mirrors whether the current inventory holds every required item; a null inventory leaves the
    /// previous value in place.
    /// </summary>
    public bool HaveItemsToAttack { get; private set; }
    /// <summary>
    /// Loaded, Loading, Firing and Unloading mark the phases of one shot cycle: Loading while the
    /// character works, Loaded once the work finishes, Firing for
    /// InteractiveConstants.TrebuchetFiringTime after a shot, and Unloading while the reverse
    /// animation runs before the items are returned.
    /// </summary>
    public bool TrebuchetLoaded { get; private set; }
    public bool TrebuchetLoading { get; private set; }
    
    public bool TrebuchetFiring { get; private set; }

    public bool TrebuchetUnloading { get; private set; }
    
    /// <summary>
    /// Counts shots since the building was last knocked down; reset to zero once it reaches
    /// AttacksToDestroyThisObject, and restored from a save by RestoreValues.
    /// </summary>
    public int AttacksCounter { get; set; }

    private TrebuchetComponentData _componentData;

    /// <summary>
    /// Read through the building's model on every use, so Building must be set by InitData before
    /// any animation call.
    /// </summary>
    private Animator _animator
    { get { return ((TrebuchetBuildingModel)Building.BuildingModel).Animator; } }   

    /// <summary>
    /// Animator parameter and state names. The integer state is 1 while loading and one of 3, 2 or
    /// 0 when firing; the float speed is 1 forward, -1 backward for unloading and 0 once loaded.
    /// </summary>
    [SerializeField]
    private string _stateTypeName = "StateType";
    [SerializeField]
    private string _animatingSpeed = "AnimatingSpeed";
    [SerializeField]
    private string _loadingAnimationName = "Loading";

    /// <summary>
    /// Per-range damage values, drawn by RandomizeAttackValues at each battle start and read by
    /// GetAttackValue and RefreshGreenButtons.
    /// </summary>
    private int _shortRangeAttackValue;
    private int _mediumRangeAttackValue;
    private int _longRangeAttackValue;
   
    /// <summary>
    /// Handed over through SetAttackButtonsRef; index 0 is short, 1 medium and 2 long range,
    /// matching the tooltip and icon lookups.
    /// </summary>
    private List<UiInteractionButton> _attackButtons;
    private UiInteractionButton _unloadingButton;

    /// <summary>
    /// Guards the subscription to Building.OnTriggerActivated, so InitData adds it once and
    /// OnDestroy removes it only if it was added.
    /// </summary>
    private bool _actionRegistered;
    /// <summary>
    /// 0 means no mode chosen; 1, 2 and 3 are short, medium and long range. Set when loading starts
    /// and reset to 0 after the shot ends or when the building is destroyed.
    /// </summary>
    private int _trebuchetAttackMode;
    /// <summary>
    /// Keeps SetProgress from being added to the progress bar event twice, or removed when it was
    /// never added.
    /// </summary>
    private bool _progressSubscribed;

    private AudioSource AudioSource;

    /// <summary>
    /// Last fraction reported by the loading work's progress bar. StartUnloadingTrebuchet scales
    /// its wait by it, and BreakWork treats a value below 1 as an unfinished load.
    /// </summary>
    private float _progress;

    public override float Progress
    {
        get { return _progress; }
        set
        {
            _progress = value;
        }
    }

    private List<ItemInfo> emptyItemInfoList_ = new List<ItemInfo>();


    private void Start()
    {
        _workType = WorkType.Loading;

        // Hooks up only when all three managers exist; OnDestroy checks the same condition before
        // unhooking.
        if (StaticTagFinder.InteractiveObjectManager != null && StaticTagFinder.BastionManager != null && StaticTagFinder.CommonInventory != null)
        {
            StaticTagFinder.BastionManager.BattleSimulator.OnBattleStarted += OnBattleStarted;
            StaticTagFinder.BastionManager.BattleSimulator.OnBattleFinished += OnBattleFinished;
            StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged += OnInventoryStateChanged;
            StaticTagFinder.BastionManager.OnScoutingLevelChanged += RefreshGreenButtons;
            // A loaded game fills the store before this start, so its change came unheard: read the store as it is now.
            OnInventoryStateChanged(StaticTagFinder.InventoryManager.GetProperInventoryForActualMode());
        }

        AudioSource = GetComponent<AudioSource>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unregisters the trebuchet that InitData registered and drops the handlers that Start
        // added.
        if (StaticTagFinder.InteractiveObjectManager != null && StaticTagFinder.BastionManager != null && StaticTagFinder.CommonInventory != null)
        {
            StaticTagFinder.InteractiveObjectManager.UnregisterTrebuchetObject(this);
            StaticTagFinder.BastionManager.BattleSimulator.OnBattleStarted -= OnBattleStarted;
            StaticTagFinder.BastionManager.BattleSimulator.OnBattleFinished -= OnBattleFinished;
            StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged -= OnInventoryStateChanged;
            StaticTagFinder.BastionManager.OnScoutingLevelChanged -= RefreshGreenButtons;
        }

        // Removes the trigger handler only if InitData added it.
        if (_actionRegistered)
        {
            Building.OnTriggerActivated -= OnTriggerActivated;
            _actionRegistered = false;
        }
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        // Ignored while a character is already loading this trebuchet, since StartLoadingTrebuchet
        // sets _interacting.
        if (!_interacting)
        {
            _characterAction = characterAction;

            // Here actionNumber is the attack mode: 1 short, 2 medium, 3 long. This is the only
            // path that returns true.
            if (!TrebuchetLoaded && !TrebuchetFiring && HaveItemsToAttack)
            {
                StartLoadingTrebuchet(actionNumber);
                _uiInteractionPanel.StopButtonGlow();
                return true;
            }
            else if (TrebuchetLoaded)
            {
                // Once loaded the numbers mean something else: action 1 is the unload button and
                // any other number fires. In both cases the character's target is cleared and
                // false is returned.
                if (actionNumber == 1)
                {
                    StartCoroutine(StartUnloadingTrebuchet());
                }
                else
                {
                    StartFiringTrebuchet(this);                 
                }
                
                _characterAction.TargetInteractive = null;
                return false;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    private IEnumerator StartUnloadingTrebuchet()
    {
        ((TrebuchetBuildingModel)Building.BuildingModel).DeactivateShootObjectOnModel();
        // Playing the animator backwards runs the loading motion in reverse.
        _animator.SetFloat(_animatingSpeed, -1f);

        TrebuchetUnloading = true;
        SetInteractionVisibilityState(false);

        TrebuchetLoaded = false;

        // The wait matches how far loading got: with a 10 second loading time and Progress 0.4 it
        // lasts 4 seconds.
        float unloadingTime = GetLoadingTimeForAttackMode(_trebuchetAttackMode);
        yield return new WaitForSeconds(Progress * unloadingTime);

        // OnBuildingDestroyed clears this flag and returns the items itself, so the coroutine
        // stops here instead of refunding a second time.
        if (!TrebuchetUnloading)
        {
            yield break;
        }

        GiveBackItemsOnTrebuchetUnloaded();
        TrebuchetUnloading = false;
        SetInteractionVisibilityState(true);

        RefreshButton();
        _uiInteractionPanel.InstantCollapseButtons();
    }

    private void StartLoadingTrebuchet(int attackMode)
    {
        // Mode 0 means no range was picked; the call is rejected before any item is taken.
        if (attackMode == 0)
        {
            Debug.LogError("Loading trebuchet attack mode = 0!");
            return;
        }

        float workTime = GetLoadingTimeForAttackMode(attackMode);
        switch (attackMode)
        {
            case 1:
                workTime = InteractiveConstants.TrebuchetLoadingTimeShort;
                break;
            case 2:
                workTime = InteractiveConstants.TrebuchetLoadingTimeMedium;
                break;
            case 3:
                workTime = InteractiveConstants.TrebuchetLoadingTimeLong;
                break;
        }
        
        // Acceleration follows InteractiveData when it exists and is off otherwise.
        Work work = new Work(WorkType, 0, workTime, 1, CharacterInterruptableActivityType.DefaultInteraction, false, true, false, false, true, false, CharacterEmotionActivityType.NONE, 1f, InteractiveData != null ? InteractiveData.EnableAcceleration : false);
        Inventory inv = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        // Rechecked because the inventory may have changed since StartInteraction; without items
        // or an inventory the work is broken off before anything is paid.
        if (!HaveItemsToAttack || inv == null)
        {
            BreakWork();
            return;
        }

        _trebuchetAttackMode = attackMode;
        _interacting = true;

        // Items are paid up front. They come back through unloading, a load broken before its end,
        // or the loaded cases in OnBattleFinished and OnBuildingDestroyed.
        inv.RemoveItems(ItemsNeededToFireTrebuchet);
        _characterAction.StartWork(work, CharacterStateType.Interruptable);

        TrebuchetLoading = true;
        SubscribeProgressBar();
            
        _animator.SetFloat(_animatingSpeed, 1f);
        _animator.SetInteger(_stateTypeName, 1);
        // Restarts the loading state from its first frame on layer 0, so a new load does not
        // continue from where an earlier one stopped.
        _animator.Play(_loadingAnimationName, 0, 0);

        // Firing swaps in a shooting clip, so the reload clip is put back before playing.
        if (AudioSource.clip != StaticTagFinder.GlobalSoundList.CatapultReload)
        {
            AudioSource.clip = StaticTagFinder.GlobalSoundList.CatapultReload;
        }

        AudioSource.Play();
    }
    
    private float GetLoadingTimeForAttackMode(int attackMode)
    {
        switch (attackMode)
        {
            case 1:
                return InteractiveConstants.TrebuchetLoadingTimeShort;
            case 2:
                return InteractiveConstants.TrebuchetLoadingTimeMedium;
            case 3:
                return InteractiveConstants.TrebuchetLoadingTimeLong;
        }
        // Any mode other than 1–3 logs an error and falls back to the long loading time.
        Debug.LogError("[Trebuchet object] Wrong attack mode for loading time!");
        return InteractiveConstants.TrebuchetLoadingTimeLong;
    }

    private void StopLoadingTrebuchet()
    {
        // Cleared first so the load no longer counts as running; the unload coroutine then
        // reverses the animation and refunds after Progress times the loading time.
        TrebuchetLoading = false;          
        StartCoroutine(StartUnloadingTrebuchet());
    }

    private void StartFiringTrebuchet(TrebuchetObject trebuchetObject)
    {
        // Loaded is cleared first, so RefreshButton and OnBattleFinished no longer treat the shot
        // as waiting.
        TrebuchetLoaded = false;
        TrebuchetFiring = true;

        SetFireAnimationBasedOnAttackMode();
        _animator.SetFloat(_animatingSpeed, 1f);

        // Damage is the value shuffled onto the chosen range at battle start; mode 0 would give 0.
        StaticTagFinder.BastionManager.ChangeEnemyPoints(-GetAttackValue());
        StartCoroutine(OnTrebuchetFiredCoroutine());

        StaticTagFinder.BastionManager.OnTrebuchetFiredCoroutine(trebuchetObject);

        SetInteractionVisibilityState(false);

        // Random.Range with integers excludes the upper bound, so any clip in the array can be
        // picked.
        AudioSource.clip = StaticTagFinder.GlobalSoundList.CatapultShooting[UnityEngine.Random.Range(0, StaticTagFinder.GlobalSoundList.CatapultShooting.Length)];
        AudioSource.Play();
    }

    private void SetFireAnimationBasedOnAttackMode()
    { 
        int animationValue = 0;
        // Maps modes 1, 2 and 3 to animator states 3, 2 and 0; any other mode also sends 0.
        switch (_trebuchetAttackMode)
        {
            case 1:
                animationValue = 3;
                break;
            case 2:
                animationValue = 2;
                break;
            case 3:
                animationValue = 0;
                break;
        }
        _animator.SetInteger(_stateTypeName, animationValue);
    }

    private void SubscribeProgressBar()
    {
        // Bound to the character action stored at that moment; with no action the progress stays
        // unsubscribed.
        if (!_progressSubscribed && _characterAction != null)
        {
            _characterAction.ProgressBar.OnProgressChanged += SetProgress;
            _progressSubscribed = true;
        }
    }

    private void UnsubscribeProgressBar()
    {
        if (_progressSubscribed && _characterAction != null)
        {
            _characterAction.ProgressBar.OnProgressChanged -= SetProgress;
            _progressSubscribed = false;
        }
    }

    private void SetProgress(float progress)
    {
        Progress = progress;
    }

    private IEnumerator OnTrebuchetFiredCoroutine()
    {
        // Interaction stays hidden for the whole firing time, because
        // SetInteractionVisibilityState refuses to show while TrebuchetFiring is set.
        yield return new WaitForSeconds(InteractiveConstants.TrebuchetFiringTime);

        TrebuchetFiring = false;
        // Clearing the mode means the next load has to pick a range again.
        _trebuchetAttackMode = 0;
        SetInteractionVisibilityState(true);
        RefreshButton();
        _uiInteractionPanel.InstantCollapseButtons();
        // With AttacksToDestroyThisObject at 3, the third shot resets the counter and may damage
        // the building.
        AttacksCounter = AttacksCounter + 1;
        if (AttacksCounter >= _componentData.AttacksToDestroyThisObject)
        {
            AttacksCounter = 0;
            InteractiveObjectBase repairObject = Building.InteractiveObjects.Find(x => x is RepairObject);
            if (repairObject != null)
            {
                RepairObject repair = repairObject as RepairObject;
                // Health is only ever lowered to the set value: a building already at or below it
                // is left alone and no notification is shown.
                if (repair.HealthPercent > _componentData.HealthOnDestroyAfterAttack)
                {
                    StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TrebuchetBroken,
                        SimpleTransform);
                    repair.UpdateHealthPercent(_componentData.HealthOnDestroyAfterAttack);
                }
            }
        }
    }

    private int GetAttackValue()
    {
        // An unknown or cleared mode yields 0 damage.
        switch (_trebuchetAttackMode)
        {
            case 1:
                return _shortRangeAttackValue;
            case 2:
                return _mediumRangeAttackValue;
            case 3:
                return _longRangeAttackValue;
        }
        return 0;
    }

    private void OnBattleFinished()
    {
        OngoingBattle = false;

        // A load still in progress is broken off.
        if (TrebuchetLoading)
        {
            BreakWork();
        }

        // A loaded but unfired shot is dropped: the animation runs backwards, the player is
        // notified and the items are returned at once, without an unload coroutine.
        if (TrebuchetLoaded && !TrebuchetFiring)
        {
            _animator.SetFloat(_animatingSpeed, -1f);
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TrebuchetUnloaded, SimpleTransform);

            GiveBackItemsOnTrebuchetUnloaded();
            TrebuchetLoaded = false;
        }
        RefreshButton();
    }

    public override bool SendSelectedCharacterToWork()
    {
        return StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);
    }

    private void GiveBackItemsOnTrebuchetUnloaded()
    {
        // Each required item is wrapped as a RandomValue for CommonInventory.AddItems.
        List<RandomValue> itemsToGive = new List<RandomValue>();
        for (int i = 0; i < ItemsNeededToFireTrebuchet.Count; i++)
        {
            itemsToGive.Add(new RandomValue(ItemsNeededToFireTrebuchet[i]));
        }

        StaticTagFinder.CommonInventory.AddItems(itemsToGive);
    }

    private void OnInventoryStateChanged(Inventory inv)
    {
        // A missing inventory refreshes the buttons but leaves HaveItemsToAttack as it was.
        if (inv == null)
        {
            RefreshButton();
            return;
        }
        if (inv.HaveEveryItemFromList(ItemsNeededToFireTrebuchet))
        {
            HaveItemsToAttack = true;
        }
        else
        {
            HaveItemsToAttack = false;
        }

        RefreshButton();
    }

    private void OnBattleStarted()
    {
        // The start event, InitData and trigger checks can all reach this; the guard keeps one
        // battle's shuffled attack values from being redrawn.
        if (!OngoingBattle)
        {
            // Attack values must be drawn before RefreshGreenButtons compares them.
            RandomizeAttackValues();
            OngoingBattle = true;
            RefreshButton();
            RefreshGreenButtons(StaticTagFinder.BastionManager.CurrentData.GetScoutingLevelIncludingNextAttackInfo());
        }       
    }

    private void RandomizeAttackValues()
    {
        // Draws without repeats from a copy, so the three ranges get a permutation of the three
        // strengths; with strengths 2, 5 and 9 one outcome is short 9, medium 2, long 5. Remove
        // drops only the first match, so equal strengths still give each range one entry.
        List<int> possibleValues = new List<int>(AttackValuesToRandom);

        int number = possibleValues.GetRandomObject();
        _shortRangeAttackValue = number;
        possibleValues.Remove(number);

        number = possibleValues.GetRandomObject();
        _mediumRangeAttackValue = number;
        possibleValues.Remove(number);

        number = possibleValues.GetRandomObject();
        _longRangeAttackValue = number;
        possibleValues.Remove(number);
    }

    private void RefreshButton()
    {
        // The panel arrives through SetInteractionPanelRefAndButtonVisibility and the buttons
        // through SetAttackButtonsRef; until both exist nothing is updated.
        if (_uiInteractionPanel == null)
        {
            Debug.Log("Interaction panel not initialized");
            return;
        }

        if (_attackButtons == null || _attackButtons.Count == 0)
        {
            return;
        }

        UiInteractionButton button = _uiInteractionPanel.GetFrontButton();
        // Three front button states. Loaded in battle: it fires, shown green with the loaded
        // range's tooltip and the unload button. Unloaded in battle with items: disabled red, with
        // the attack buttons shown to pick a range. Otherwise it is disabled and only the tooltip
        // tells why.
        if (OngoingBattle)
        {
            if (TrebuchetLoaded)
            {
                button.SetButtonInteractable(true);
                _uiInteractionPanel.SetGreenBackgroundFrontButton(ComponentData);
                switch (_trebuchetAttackMode)
                {
                    case 1:
                        button.InitTooltip("GuiTrebuchetFireRangeShort");
                        break;
                    case 2:
                        button.InitTooltip("GuiTrebuchetFireRangeMedium");
                        break;
                    case 3:
                        button.InitTooltip("GuiTrebuchetFireRangeLong");
                        break;
                }
                HideAllAttackButtons();
                ShowUnloadButton();
            }
            else
            {
                if (HaveItemsToAttack)
                {
                    button.SetButtonInteractable(false);
                    _uiInteractionPanel.SetRedBackgroundFrontButton(ComponentData);
                    button.InitTooltip("GuiTrebuchetFireRequiresLoading");
                    SetAllAttackButtonsActive();
                }
                else
                {
                    button.SetButtonInteractable(false, true);
                    button.InitTooltip("GuiTrebuchetFireInactiveWithoutTarPot");
                    HideAllAttackButtons();
                }
                HideUnloadButton();
            }
        }
        else
        {
            button.SetButtonInteractable(false, true);
            button.InitTooltip("GuiTrebuchetFireInactiveWithoutBattle");
            HideAllAttackButtons();
            HideUnloadButton();
        }
        
        _uiInteractionPanel.SetArrows();
    }

    /// <summary>
    /// Must run before the trebuchet is used: it sets _componentData, which
    /// ItemsNeededToFireTrebuchet reads, and Building, which the animator and the trigger
    /// subscription need.
    /// </summary>
    public void InitData(TrebuchetComponentData trebuchetComponentData, Building building)
    {
        StaticTagFinder.InteractiveObjectManager.RegisterTrebuchetObject(this);
        _buildingData = StaticTagFinder.IODatabase.GetBuildingData(building.BuildingId);
        _componentData = trebuchetComponentData;
        _transform = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;
        ButtonPlace = building.BuildingModel.ButtonPlace;

        Building = building;

        if (!_actionRegistered)
        {
            Building.OnTriggerActivated += OnTriggerActivated;
            _actionRegistered = true;
        }

        // The battle check comes first so attack values are drawn before RefreshGreenButtons
        // compares them.
        CheckForBattleAndTryToActivate();
        OnInventoryStateChanged(StaticTagFinder.InventoryManager.GetProperInventoryForActualMode());
        RefreshGreenButtons(StaticTagFinder.BastionManager.CurrentData.GetScoutingLevelIncludingNextAttackInfo());
    }

    public override void SetInteractionPanelRefAndButtonVisibility(UiInteractionPanel uiInteractionPanel)
    {
        // RefreshButton does nothing until _uiInteractionPanel is set, so it runs again once a
        // panel is handed over.
        base.SetInteractionPanelRefAndButtonVisibility(uiInteractionPanel);       
        RefreshButton();
    }

    private void CheckForBattleAndTryToActivate()
    {
        // Covers a trebuchet built or loaded while a battle is already running, after the start
        // event has already been raised.
        BattleState state = StaticTagFinder.BastionManager.UiBastionBattle.GetCurrentBattleState();
        if (state == BattleState.FirstBattleStarted || state == BattleState.OngoingBattle)
        {
            OnBattleStarted();
        }
    }

    /// <summary>
    /// The effect type is ignored; any trigger re-checks the battle state and the inventory.
    /// </summary>
    private void OnTriggerActivated(TriggerEffectType obj)
    {
        CheckForBattleAndTryToActivate();
        OnInventoryStateChanged(StaticTagFinder.InventoryManager.GetProperInventoryForActualMode());
    }

    public override void SetInteractionVisibilityState(bool state)
    {
        // A request to show is honoured only when no character is loading and no shot or unload is
        // under way; every other case hides. The change callback runs only when visibility
        // actually flips.
        if (!_interacting && state == true && !TrebuchetFiring && !TrebuchetUnloading)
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

    public override void BreakWork(CharacterAction characterAction)
    {
        // Only the character doing the loading can cancel it. A load broken before Progress
        // reaches 1 is reversed and refunded; at 1 the state is left for FinishWork.
        if (_characterAction == characterAction)
        {
            UnsubscribeProgressBar();
            if (TrebuchetLoading && Progress < 1f)
            {
                StopLoadingTrebuchet();
            }
        }
        
        base.BreakWork(characterAction);

        AudioSource.Stop();
    }

    public override void FinishWork(CharacterAction characterAction)
    {
        // Read before BreakWork, which may change the loading state, so a finished load still
        // reaches OnTrebuchetLoaded.
        bool trebuchetLoading = TrebuchetLoading;

        if (_characterAction == characterAction)
        {
            BreakWork();
        }
        if (trebuchetLoading)
        {
            OnTrebuchetLoaded();         
        }

        _uiInteractionPanel.InstantCollapseButtons();
    }

    private void OnTrebuchetLoaded()
    {
        // Speed 0 freezes the animator in the loaded pose until firing or unloading sets it again.
        _animator.SetFloat(_animatingSpeed, 0f);         
        TrebuchetLoading = false;
     
        UnsubscribeProgressBar();
        TrebuchetLoaded = true;

        ((TrebuchetBuildingModel)Building.BuildingModel).ActivateShootObjectOnModel();

        RefreshButton();

        AudioSource.Stop();
    }

    private void HideAllAttackButtons()
    {
        if (_attackButtons != null)
        {
            for (int i = 0; i < _attackButtons.Count; ++i)
            {
                _attackButtons[i].gameObject.SetActive(false);
                _attackButtons[i].IsHiddenForExpanding = true;
            }
        }
    }

    public override void OnBuildingDestroyed()
    {
        // Clears the shared button list, so later refreshes find no attack buttons and return
        // early. A building damaged at spawn gets here before its panel has handed the list over.
        _attackButtons?.Clear();
        _unloadingButton = null;

        // Clearing TrebuchetUnloading makes a pending StartUnloadingTrebuchet stop without its own
        // refund, so the items come back only once.
        if (TrebuchetLoaded || TrebuchetUnloading)
        {
            TrebuchetUnloading = false;

            TrebuchetLoaded = false;
            GiveBackItemsOnTrebuchetUnloaded();
        }

        // Any shot in flight is dropped and the mode cleared; visibility is then asked to show,
        // which still depends on _interacting.
        TrebuchetFiring = false;
        _trebuchetAttackMode = 0;
        SetInteractionVisibilityState(true);

        // The working character's action is broken off as well.
        if (_characterAction != null)
        {
            _characterAction.BreakWork();
        }
    }

    private void ShowUnloadButton()
    {
        if (_unloadingButton != null)
        {
            // The unload button shows the icon of the range currently loaded.
            _unloadingButton.SetButtonSprites(GetIconPathsForAttackMode(_trebuchetAttackMode));
            _unloadingButton.gameObject.SetActive(true);
            _unloadingButton.IsHiddenForExpanding = false;
        }
    }

    private InteractiveButtonIconPaths GetIconPathsForAttackMode(int mode)
    {
        IODatabase io = StaticTagFinder.IODatabase;
        switch (mode)
        {
            case 1:
                return io.TrebuchetShortAttackIcon;
            case 2:
                return io.TrebuchetMediumAttackIcon;
            case 3:
                return io.TrebuchetLongAttackIcon;
        }
        // Mode 0 or any other unknown mode gives no icon.
        return null;
    }

    private void HideUnloadButton()
    {
        if(_unloadingButton != null)
        {
            _unloadingButton.gameObject.SetActive(false);
            _unloadingButton.IsHiddenForExpanding = true;
        }
    }

    private void SetAllAttackButtonsActive()
    {
        if (_attackButtons != null)
        {
            for (int i = 0; i < _attackButtons.Count; ++i)
            {
                _attackButtons[i].gameObject.SetActive(true);
                _attackButtons[i].IsHiddenForExpanding = false;
            }
        }
    }

    private void RefreshGreenButtons(int scoutingLevels)
    {
        // Needs all three attack buttons, because indexes 0 to 2 are used directly.
        if (_attackButtons == null || _attackButtons.Count < 3)
        {
            Debug.Log("Can't highlight trebuchet attack buttons!");
            return;
        }

        List<UiInteractionButton> buttonsToHighlight = new List<UiInteractionButton>();
        int maxAttackValue = AttackValuesToRandom[AttackValuesToRandom.Count - 1];
        int secondAttackValue = AttackValuesToRandom[AttackValuesToRandom.Count - 2];
        // The higher hint level is checked first, and on equal values long wins over medium and
        // medium over short. With strengths 2, 5 and 9 shuffled to short 9, medium 2, long 5:
        // level two highlights only short, level one highlights long and short (both at least 5),
        // and below level one nothing is highlighted.
        if (scoutingLevels >= StaticTagFinder.BastionManager.InitData.LevelToSeeTrebuchetHints2)
        {
            //highlight only the button with the best value
            if (_longRangeAttackValue == maxAttackValue)
            {
                buttonsToHighlight.Add(_attackButtons[2]);
            }
            else if (_mediumRangeAttackValue == maxAttackValue)
            {
                buttonsToHighlight.Add(_attackButtons[1]);
            }
            else if (_shortRangeAttackValue == maxAttackValue)
            {
                buttonsToHighlight.Add(_attackButtons[0]);
            }
        }   
        else if (scoutingLevels >= StaticTagFinder.BastionManager.InitData.LevelToSeeTrebuchetHints1)
        {
            //highlight all buttons that have the 2nd of 3 values or higher
      
            if(_longRangeAttackValue >= secondAttackValue)
            {
                buttonsToHighlight.Add(_attackButtons[2]);
            }
            if (_mediumRangeAttackValue >= secondAttackValue)
            {
                buttonsToHighlight.Add(_attackButtons[1]);
            }
            if (_shortRangeAttackValue >= secondAttackValue)
            {
                buttonsToHighlight.Add(_attackButtons[0]);
            }
        }

        //set only button we want to highlight as green
        for (int i = 0; i < _attackButtons.Count; i++)
        {
            if (buttonsToHighlight.Contains(_attackButtons[i]))
            {
                SetGreenBackgroundWithScoutingTooltip(_attackButtons[i]);
            }
            else
            {
                SetDefaultScoutingBackground(_attackButtons[i]);
            }
        }      
    }

    public override void OnBuildingRepaired()
    {
        RefreshButton();
        RefreshGreenButtons(StaticTagFinder.BastionManager.CurrentData.GetScoutingLevelIncludingNextAttackInfo());

        StaticTagFinder.BastionManager.TrebuchetRepaired = true;
    }

    private void SetGreenBackgroundWithScoutingTooltip(UiInteractionButton uiButton)
    {
        uiButton.SetGreenBackground(ComponentData);
        string originalTooltip = uiButton.GetCurrentTooltipTag();
        // The tooltip joins the translated range label and the translated scouting bonus text with
        // a space; the button's index in _attackButtons picks the range.
        string newTooltip = string.Format("{0} {1}", LanguageManager.Translate(GetAttackButtonTooltipTag(_attackButtons.IndexOf(uiButton))), LanguageManager.Translate("GuiTrebuchetScoutingBonus"));
        uiButton.InitTooltip(newTooltip);
    }

    private string GetAttackButtonTooltipTag(int buttonIndex)
    {
        switch (buttonIndex)
        {
            case 0:
                return "GuiTrebuchetLoadRangeShort";
            case 1:
                return "GuiTrebuchetLoadRangeMedium";
            case 2:
                return "GuiTrebuchetLoadRangeLong";
        }

        // An index outside 0–2, such as -1 from IndexOf on a button not in the list, gives an
        // empty tag.
        return string.Empty;
    }

    private InteractiveButtonIconPaths GetButtonIconPaths(int buttonIndex)
    {
        switch (buttonIndex)
        {
            case 0:
                return StaticTagFinder.IODatabase.TrebuchetShortAttackIcon;              
            case 1:
                return StaticTagFinder.IODatabase.TrebuchetMediumAttackIcon;       
            case 2:
                return StaticTagFinder.IODatabase.TrebuchetLongAttackIcon;
        }
        return null;
    }

    private void SetDefaultScoutingBackground(UiInteractionButton uiButton)
    {
        // Puts back the plain range tooltip tag and the range icon for this button's index.
        uiButton.InitTooltip(GetAttackButtonTooltipTag(_attackButtons.IndexOf(uiButton)));
        uiButton.SetButtonSprites(GetButtonIconPaths(_attackButtons.IndexOf(uiButton)));
    }

    public void RestoreValues(TrebuchetObjectSaveGameRow row)
    {
        // Only the shot counter comes from the save row.
        AttacksCounter = row.AttacksCount;
    }

    public void SetAttackButtonsRef(List<UiInteractionButton> attackButtons, UiInteractionButton unloadingButton)
    {
        // The list is kept by reference, so OnBuildingDestroyed clearing it also empties the
        // caller's list.
        _attackButtons = attackButtons;
        _unloadingButton = unloadingButton;
        RefreshButton();
    }
}
