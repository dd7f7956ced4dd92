/*
 * Stands in for a building while it is under construction, until a character finishes the work.
 * Spawn registers it, builds the template UI and can move the building cost into the template's
 * own inventory. StartInteraction and StartBuilding hand a timed Work to the character and mirror
 * its progress bar into Progress. FinishWork replaces the template with the real building.
 * CancelBuilding returns the materials and, for an upgrade, respawns the old building. The
 * load-balancer tick keeps the construction sound in step with stopped game time. InitData
 * supplies Building and the build data, and InitUI must run before anything touches _templateUI.
 */
using System.Collections.Generic;
using UnityEngine;
using HighlightingSystem;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class TemplateObject : InteractiveObjectBase, ILoadBalancerTick, ILoadBalancer
{
    /// <summary>
    /// Spawn removes this collider's load-balancer tick once construction is registered.
    /// </summary>
    public BuildingCollider BuildingCollider;
    public BuildUp BuildUp;

    /// <summary>
    /// Created in InitUI; SetWorkPaused and RestoreValues dereference it, so InitUI, usually
    /// through Spawn, has to run before either.
    /// </summary>
    private TemplateBuildingUI _templateUI;

    [FormerlySerializedAs("soundDelay")]
    public AudioSource AudioSource;
    /// <summary>
    /// SpawnBuiltObject compares the finished building's id with these ids to choose the trigger
    /// setup it gets; the task ids become TasksActive requirements.
    /// </summary>
    private int _fireplaceId = 1;
    private int _fireplaceUpgradeId = 2;

    private int _stumpId = 15;
    private int _stumpUpgradeId = InteractiveConstants.StumpLevelTwoId;

    private int _loadBalancerId = 0;

    private int _stumpTaskId = 46;
    private int _fireplaceTaskId = 4;

    /// <summary>
    /// Together these form the ItemOwned requirement on fireplace builds: at least _itemMinCount of
    /// item _itemId in the current inventory.
    /// </summary>
    private int _itemId = 101;
    private int _itemMinCount = 1;

    /// <summary>
    /// When set, only its Amount reaches the finished building, as the water amount of a
    /// WaterObject; saves rewrite it only when the row flags it.
    /// </summary>
    private Item _itemInDestroyedBuilding;

    public Inventory Inventory;

    private WorkshopBuildingData _buildData;

    /// <summary>
    /// -1 means the template is not an upgrade; any other value is the building id that
    /// CancelBuilding respawns in its place.
    /// </summary>
    public int UpgradedFromBuildingWithId = -1;

    public Item ItemInDestroyedBuilding => _itemInDestroyedBuilding;
    public bool WorkPaused { get; private set; } = false;

    public WorkshopBuildingData WorkshopBuildingData => _buildData;

    private NavMeshObstacle obstacle_;
    /// <summary>
    /// Looked up among the children on first use and cached in obstacle_.
    /// </summary>
    private NavMeshObstacle Obstacle => obstacle_ ?? (obstacle_ = gameObject.GetComponentInChildren<NavMeshObstacle>());

    public Highlighter Highlighter;

    /// <summary>
    /// Makes AddLoadBalancerTick and RemoveLoadBalancerTick each take effect once until the other
    /// one runs.
    /// </summary>
    private bool _addedToLoadBalancer;
    private float progress_ = 0;
    /// <summary>
    /// Set from the character's progress bar while building and from saves; StartBuilding
    /// multiplies it by the real build time to resume the work.
    /// </summary>
    public override float Progress { get => progress_; set => progress_ = value; }
    private void Awake()
    {
        // Moves the object onto the template layer before Start or Spawn runs.
        ChangeLayerToTemplate();
    }

    private void Start()
    {
        // Spawn runs from here only when the building already holds a WorkShopObject; that call
        // passes no cost, so no items are moved.
        _workType = WorkType.Building;
        if (Building.InteractiveObjects.Exists(x => x is WorkShopObject))
        {
            Spawn();
        }

        // Lets the obstacle carve the navmesh even while moving; OnDestroy sets it back to
        // stationary-only.
        if (Obstacle != null)
        {
            Obstacle.carveOnlyStationary = false;
        }
    }

    private void OnDestroy()
    {
        // In the siege editor none of the runtime registrations are undone; outside it, each
        // manager is null-checked before unregistering.
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }
        RemoveLoadBalancerTick();

        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
        {
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        }

        if (BuildingController.Instance != null)
        {
            BuildingController.Instance.UnregisterBuildingUnderConstruction(this);
        }

        if (StaticTagFinder.InteractiveObjectManager != null)
        {
            StaticTagFinder.InteractiveObjectManager.UnregisterBuilding(Building);
        }

        if (Obstacle != null)
        {
            Obstacle.carveOnlyStationary = true;
        }
    }

    /// <summary>
    /// Runs from the load balancer. While a character builds, the sound pauses with its time saved
    /// when game time stops and resumes when time runs again; with no one building it is stopped.
    /// </summary>
    public void UpdateTick()
    {
        if (_interacting)
        {
            if (TimeController.IsTimeStopped())
            {
                if (AudioSource.isPlaying && _audioPaused == false)
                {
                    AudioSource.Pause();
                    _audioPaused = true;
                    // The cast truncates the playback time to whole units, so 2.7 is stored as 2.
                    _audioSourceTime = (ulong)AudioSource.time;
                }
            }
            else if (!AudioSource.isPlaying)
            {
                if (_audioPaused)
                {
                    _audioPaused = false;
                    AudioSource.Play(_audioSourceTime);
                }
                else
                {
                    AudioSource.Play();
                }
            }
        }
        else
        {
            AudioSource.Stop();
        }
    }

    /// <summary>
    /// Shared between ticks; _audioPaused marks a pause caused by stopped time, so resuming passes
    /// the saved value to Play instead of restarting.
    /// </summary>
    ulong _audioSourceTime;
    bool _audioPaused;

    public override void BreakWork(CharacterAction characterAction)
    {
        // Only the character currently assigned can break the work; calls from any other
        // CharacterAction are ignored.
        if (_characterAction == characterAction)
        {
            // Unsubscribing happens first, while _characterAction is still set, because the
            // handler is removed from its progress bar.
            TryUnsubscribeProgressBar();

            if (_interacting)
            {
                if (!WorkPaused)
                {
                    // Pausing shows the template UI again with the current progress.
                    SetWorkPaused(true);
                }

                _interacting = false;
            }

            // _interacting is already false here, so the requested visible state is not forced.
            SetInteractionVisibilityState(true);
            _interacting = false;
            _characterAction.TargetInteractive = null;
            _characterAction = null;
        }
    }

    public void CancelBuilding()
    {
        if (Inventory != null)
        {
            // Collected building materials go back to the common inventory before the template is
            // destroyed.
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(Inventory, StaticTagFinder.CommonInventory.Inventory);
        }

        // The pose is captured before teardown so a respawned old building takes exactly the
        // template's place.
        Vector3 position = transform.position;
        Quaternion rotation = transform.rotation;
        BreakWork();
        RemoveLoadBalancerTick();
        StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        Destroy(_templateUI.gameObject);
        Destroy(gameObject);

        if (UpgradedFromBuildingWithId != -1)
        {
            Building oldBuilding = StaticTagFinder.IODatabase.SpawnBuildingWithId(UpgradedFromBuildingWithId, addComponents: true, initInteractionPanel: true, addToBuildingsBuilt: true, shouldBeSavedInGameTable: true);
            oldBuilding.transform.position = position;
            oldBuilding.transform.rotation = rotation;
        }
    }

    /// <summary>
    /// InitUI has to precede SetWorkPaused, which uses _templateUI. Visibility registration waits
    /// for the characters manager if it is not yet initialized.
    /// </summary>
    public void Spawn(List<ItemInfo> buildingCost = null)
    {
        BuildingController.Instance.RegisterBuildingUnderConstruction(this);
        BuildingCollider.RemoveLoadBalancerTick();
        Building.TryCutGrass();
        gameObject.transform.SetParent(UiManager.Instance.InteractiveObjectHolder.transform);
        InitUI();
        SetWorkPaused(true);

        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            RegisterToVisibilityManager();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }

        if (buildingCost != null)
        {
            // With a cost, those items move from the inventory chosen for the current mode into
            // this template's inventory, where CancelBuilding can return them.
            TryInitInventory();
            Inventory selectedInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
            selectedInventory.MoveItemsToAnotherInventory(buildingCost, Inventory, false);
        }
    }

    public void InitUI()
    {
        _templateUI = Instantiate(StaticTagFinder.IODatabase.UiTemplateBuildingPrefab, UiManager.Instance.ObjectButtonsHolder.transform);
        // The UI gets the translated build label, a callback to position its button, and
        // SendCharacterAndPlaySound as the press action.
        _templateUI.Initialize(LanguageManager.Translate("GuiBuild"), GetButtonPlaceAndSetIfNeeded,
            this, SendCharacterAndPlaySound);
    }

    private void SendCharacterAndPlaySound()
    {
        // A confirm sound plays when the selected character was sent; otherwise the can't-work
        // sound plays.
        if (SendSelectedCharacterToWork())
        {
            StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList
                .AdditionalSounds[2]);
        }
        else
        {
            StaticTagFinder.AudioController.PlayCantWorkSound();
        }
    }

    public void InitData(WorkshopBuildingData buildData, Building building)
    {
        // Provides Building, which Start and Spawn read, and the build data StartBuilding uses; it
        // also starts the load-balancer tick, so UpdateTick runs from here on.
        _transform = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;
        Building = building;
        _workType = WorkType.Building;
        this._buildData = buildData;
        TryInitInventory();
        AddLoadBalancerTick();
    }

    public void RestoreValues(TemplateObjectSaveGameRow row)
    {
        // Restores a saved template; it calls into _templateUI, so InitUI must already have run.
        transform.SetPositionAndRotation(row.Position.ToVector3(), row.Rotation.ToQuaternion());
        Progress = row.Progress;
        _templateUI.UpdateProgressBar(Progress);
        if (row.IsItemNeedToReadWrite)
        {
            _itemInDestroyedBuilding = StaticTagFinder.ItemDatabase
                .SpawnItemOfID(row.ItemInDestroyedBuilding.Id, row.ItemInDestroyedBuilding.Amount);
        }

        // The inventory is created if needed before the saved contents are loaded into it.
        TryInitInventory();
        Inventory.SetInventory(row.InventorySaveGameRow, false);


        UpgradedFromBuildingWithId = row.UpgradedFromBuildingWithId;
    }

    public void TryInitInventory()
    {
        // Adds a 100-slot pile inventory only when none exists, so Spawn, InitData and
        // RestoreValues can each call it without duplicating it.
        if (Inventory == null)
        {
            Inventory = gameObject.AddComponent<Inventory>();
            Inventory.ItemPlace = ItemContainer.Pile;
            Inventory.Slots = 100;
        }
    }

    public void SetItemFromWaterObject(Item item)
    {
        _itemInDestroyedBuilding = item;
    }

    public void StartBuilding()
    {
        _interacting = true;
        TryStopButtonGlow();

        // Progress scales the real build time to resume where work stopped: with Progress 0.25 and
        // a 40-second build, the work starts 10 seconds in. Speed comes from the character's perk
        // multiplier, and acceleration needs InteractiveData to exist and enable it.
        float timeToBuild = Castle.GameMinutesToRealTime(_buildData.BuildTime);
        float buildingSpeedMultiplier = _characterAction.Character.CharacterPerksModifier.BulidingRepairingSpeedMultiplier;
        _characterAction.StartWork(new Work(_workType,
            progressTime: Progress * timeToBuild,
            workTime: timeToBuild,
            ticks: 1,
            activityType: CharacterInterruptableActivityType.DefaultInteraction,
            infinityWork: false,
            showBar: true,
            showCounter: false,
            interruptable: true,
            forceBlockMovement: false,
            characterEmotionActivityType: CharacterEmotionActivityType.NONE,
            speedMultiplier: buildingSpeedMultiplier,
            enableSpeedUp: (this.InteractiveData != null ? this.InteractiveData.EnableAcceleration : false)));

        _characterAction.WorkType = _workType;

        SetInteractionVisibilityState(false);

        // From here the progress bar feeds SetBuildingProgress until BreakWork or FinishWork
        // unsubscribes.
        TrySubscribeProgressBar();
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        // A second character is refused while one is building; otherwise the character is
        // attached, work is unpaused, which hides the template UI, and building starts.
        if (!_interacting)
        {
            _characterAction = characterAction;
            _characterAction.TargetInteractive = this;
            _characterAction.IsInteractingWithObject = true;

            if (WorkPaused)
            {
                SetWorkPaused(false);
            }
            StartBuilding();
            return true;
        }

        return false;
    }

    private void SetWorkPaused(bool state)
    {
        WorkPaused = state;
        // The UI is shown exactly while work is paused, and pausing refreshes its bar with
        // Progress.
        _templateUI.SetActive(state);

        if (WorkPaused)
        {
            _templateUI.UpdateProgressBar(Progress);
        }
    }
    /// <summary>
    /// Prevents subscribing twice and unsubscribing a handler that was never added.
    /// </summary>
    bool _progressBarSubscribed = false;

    private void TrySubscribeProgressBar()
    {
        if (!_progressBarSubscribed)
        {
            _characterAction.ProgressBar.OnProgressChanged += SetBuildingProgress;
            _progressBarSubscribed = true;
        }
    }

    private void TryUnsubscribeProgressBar()
    {
        if (_progressBarSubscribed)
        {
            _characterAction.ProgressBar.OnProgressChanged -= SetBuildingProgress;
            _progressBarSubscribed = false;
        }
    }

    private void SetBuildingProgress(float progress)
    {
        Progress = progress;
    }

    public override void FinishWork(CharacterAction characterAction)
    {
        // The progress-bar handler is removed first, while _characterAction is still set. Then the
        // tick and visibility registration are dropped, and the finished building is spawned from
        // this template's transform before the template object is destroyed.
        TryUnsubscribeProgressBar();
        RemoveLoadBalancerTick();
        _interacting = false;
        StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        SetInteractionVisibilityState(false);
        if (_templateUI != null)
        {
            Destroy(_templateUI.gameObject);
        }

        SpawnBuiltObject();

        BreakWork();
        // Fireplaces play the fire loop sound; every other building plays the temporary-objects
        // building sound.
        if (Building.SpecialBuilding == SpecialBuilding.Fireplace)
        {
            StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.FireLoopSound);
        }
        else
        {
            StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList
                .TemporaryObjectsBuildingSound);
        }

        Destroy(gameObject);
    }

    public void AddLoadBalancerTick()
    {
        if (_addedToLoadBalancer == false)
        {
            // The returned id is kept for GetId and for unregistering.
            _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
            _addedToLoadBalancer = true;
        }
    }

    public int GetId()
    {
        return _loadBalancerId;
    }

    public void RemoveLoadBalancerTick()
    {
        if (_addedToLoadBalancer)
        {
            // Clearing the flag lets a later AddLoadBalancerTick register again.
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
            _addedToLoadBalancer = false;
        }
    }

    private void SpawnBuiltObject()
    {
        Building.AttachedTemplateObject = null;
        // The new building uses the same id. Its base data copies the template's position,
        // rotation and scale. Outside New Game Plus and mods, stump and fireplace ids get a
        // triggered FlashButton effect gated on task requirements; all other cases pass the data
        // without trigger setup.
        Building newBuilding = StaticTagFinder.IODatabase.SpawnBuildingWithId(Building.BuildingId);
        newBuilding.transform.position = transform.position;
        newBuilding.transform.rotation = transform.rotation;

        InteractiveBaseData addData = new InteractiveBaseData
        {
            Id = newBuilding.BuildingId,
            Position = transform.position.ToSiegeVector3(),
            Rotation = transform.rotation.ToSiegeQuatenion(),
            Scale = transform.localScale.ToSiegeVector3()
        };

        StaticTagFinder.TodoManager.TryAddBuildingBuilt(Building.BuildingId);
        if (StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.IsItNewGamePlus == false && !LoadingManager.IsMod)
        {
            if (newBuilding.BuildingId == _stumpId || newBuilding.BuildingId == _stumpUpgradeId)
            {
                addData.TryInitTriggerEffects();

                addData.IsTriggered = true;
                TriggerElement trigger = addData.TriggerEffects.Find(x => x.TriggerEfectType == TriggerEffectType.FlashButton);
                trigger.SpecialExpression = "0";
                TodoRequirement requirement = new TodoRequirement
                {
                    TodoRequirementType = TodoRequirementType.TasksActive,
                };
                requirement.OtherTasks.Add(_stumpTaskId);
                addData.TriggerEffects[0].ActivationRequirements.Add(requirement);

                newBuilding.SetBaseInteractiveData(addData, true);
            }
            else if (newBuilding.BuildingId == _fireplaceId || newBuilding.BuildingId == _fireplaceUpgradeId)
            {
                addData.TryInitTriggerEffects();

                addData.IsTriggered = true;
                TriggerElement trigger = addData.TriggerEffects.Find(x => x.TriggerEfectType == TriggerEffectType.FlashButton);
                // Fireplace triggers also need the item-owned requirement, and item-owned tasks
                // are re-evaluated against the common inventory right after the data is set.
                trigger.SpecialExpression = "0&1";

                TodoRequirement requirement = new TodoRequirement
                {
                    TodoRequirementType = TodoRequirementType.TasksActive,
                    RemoveAfterActivation = true
                };

                requirement.OtherTasks.Add(_fireplaceTaskId);
                addData.TriggerEffects[0].ActivationRequirements.Add(requirement);

                TodoRequirement requirement2 = new TodoRequirement
                {
                    TodoRequirementType = TodoRequirementType.ItemOwned,
                    RequirementInventoryType = RequirementInventoryType.CurrentInventory,
                    RelationshipOfOrder = RelationshipOfOrder.HigherThanOrExactly,
                    RemoveAfterActivation = true
                };

                requirement2.Resources.Add(new ItemInfo { Amount = _itemMinCount, Id = _itemId });
                addData.TriggerEffects[0].ActivationRequirements.Add(requirement2);

                newBuilding.SetBaseInteractiveData(addData, true);
                StaticTagFinder.TodoManager.TryActivateOrDeactivateTaskContainingItemOwned(StaticTagFinder.CommonInventory.Inventory);
            }
            else
            {
                newBuilding.SetBaseInteractiveData(addData, false);
            }
        }
        else
        {
            newBuilding.SetBaseInteractiveData(addData, false);
        }

        // Only the first WaterObject on the new building receives the carried amount; without one
        // the item is not used.
        if (_itemInDestroyedBuilding != null)
        {
            InteractiveObjectBase waterObject = newBuilding.InteractiveObjects.Find(x => x is WaterObject);
            if (waterObject != null)
            {
                WaterObject castedObject = waterObject as WaterObject;
                castedObject.SetWaterAmount(_itemInDestroyedBuilding.Amount);
            }
        }

        StaticTagFinder.BuildingController.TryAddAchievmentOnBuildingBuilt();
    }

    private void UpdateProgressBar()
    {
        // Divides Progress by the real-time build duration before passing it to the UI.
        _templateUI.UpdateProgressBar(Progress / Castle.GameMinutesToRealTime(_buildData.BuildTime));
    }

    //change object to template layer avoiding navcube collider
    private void ChangeLayerToTemplate()
    {
        // The root always moves to TemplateBuilding; children on the Navcube, IgnoreRaycast or
        // EditorObject layers keep their layer, and every other child is moved.
        List<Transform> children = new List<Transform>();
        transform.GetAllChilds(ref children);
        gameObject.layer = Layers.TemplateBuilding;
        for (int i = 0; i < children.Count; i++)
        {
            GameObject childGameObject = children[i].gameObject;
            if (childGameObject.layer != Layers.Navcube &&
                childGameObject.layer != Layers.IgnoreRaycast &&
                childGameObject.layer != Layers.EditorObject)
            {
                children[i].gameObject.layer = Layers.TemplateBuilding;
            }
        }
    }
    public override void SetInteractionVisibilityState(bool state)
    {
        // While a character is interacting the object is forced visible, and the change handler
        // fires only when the state actually changes.
        if (_interacting)
        {
            state = true;
        }
        if (state != _isVisible)
        {
            _isVisible = state;
            MadeOnInteractionVisibilityStateChange();
        }
    }

    public void SetAudioSource(AudioSource audioSourcePrefab)
    {
        // A source is created only when none is assigned; it is parented here and routed to the
        // first mixer group matching the effects mixer name.
        if(AudioSource == null)
        {
            AudioSource = Instantiate(audioSourcePrefab, transform);
            AudioSource.outputAudioMixerGroup = StaticTagFinder.IODatabase.MainAudioMixer.FindMatchingGroups(AudioController.EffectsMixerName)[0];
        }
    }
}
