/*
 * Lets a character burn a corpse pile using any item with a Light component, treated here as the
 * torch. RefreshButton works out whether burning is possible. It reruns when the common inventory
 * changes, when the scavenger's backpack changes, and on each new day; InitPanel subscribes to
 * these events once and TryUnregisterActions removes them once. In castle mode
 * SendSelectedCharacterToWork takes one torch out of the common inventory into _torch; in scavenge
 * mode HaveTorchInProperInventory picks the first light item in the backpack. FinishWork uses up
 * the torch and calls StartRealFire, which spreads to nearby corpses and removes this one after
 * five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BurnCorpseObject : InteractiveObjectBase
{
    /// <summary>
    /// Destroyed in Start whenever the game is not running in the editor, so outside the editor it
    /// is always null after Start.
    /// </summary>
    public Collider EditorClickCollider;
    public RottingCorpse RottingCorpse;
    public GameObject Fire;
    public GameObject InteractionFire;
    public AudioClip FireSound;
    public AudioSource AudioSource;

    /// <summary>
    /// Set by StartRealFire and never cleared; it keeps the button hidden and stops StartFireNearby
    /// from igniting this corpse a second time.
    /// </summary>
    private bool _burning = false;
    /// <summary>
    /// In castle mode this is a copy of the torch taken from the common inventory, held until the
    /// work finishes or breaks. In scavenge mode every HaveTorchInProperInventory call reassigns
    /// it. An Id of int.MaxValue counts as no torch everywhere it is checked.
    /// </summary>
    private Item _torch = null;

    /// <summary>
    /// Neither flag is ever reset, so InitPanel subscribes at most once and TryUnregisterActions
    /// unsubscribes at most once, even though both DestroyInteractionPanel and OnDestroy call it.
    /// </summary>
    private bool _actionsInitialized;
    private bool _actionsUnregistered;
    /// <summary>
    /// Scavenger whose backpack events this object listens to; FinishWork takes the used torch out
    /// of this backpack.
    /// </summary>
    private Character _registeredCharacter;


    protected override float _interactiveDistance
    {
        get
        {
            return 10;
        }
    }

    /// <summary>
    /// StartInteraction and SetInteractionVisibilityState both refuse while this is true, so a
    /// burning corpse never offers its button again.
    /// </summary>
    public bool IsInteractingOrBurning
    {
        get
        {
            return _interacting || _burning;
        }
    }

    /// <summary>
    /// Declared with new, so StartInteraction reads Burning here, but code that reads WorkType
    /// through a base-class reference gets the base member instead.
    /// </summary>
    public new WorkType WorkType
    {
        get
        {
            return WorkType.Burning;
        }
    }

    // Use this for initialization
    void Start()
    {
        // In the editor the click collider is kept and no work point is set.
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }

        if (EditorClickCollider != null)
        {
            Destroy(EditorClickCollider.gameObject);
            EditorClickCollider = null;
        }

        if (WorkPoint == null)
        {
            WorkPoint = transform;
        }
    }

    private void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }

        // Runs before the save-table update so that no event handler stays subscribed to a
        // destroyed object.
        TryUnregisterActions();

        if (InteractiveData != null && InteractiveData.ObjectID != -1)
        {
            if (InteractiveBaseDataSaveGameRow.MarkSmallInteractiveWithIdAsDestroyed(InteractiveData.ObjectID))
            {
                Debug.LogFormat("[BurnCorpseObject] Corpse with id='{0}' has been successfully marked as IsDestroyed in SaveGameTable", InteractiveData.ObjectID);
            }
        }
    }

    public void InitData(CorpsePileData corpsePileData)
    {
        if (corpsePileData.EnableCrows)
        {
            RottingCorpse.TryInstantiateCrowSpawner();
        }
    }

    /// <summary>
    /// Continues when a torch is available or when the selected action already targets this corpse.
    /// In castle mode it returns false only if no light item can be found in the common inventory.
    /// </summary>
    public override bool SendSelectedCharacterToWork()
    {
        CharacterAction selectedAction = StaticTagFinder.UnitsManager.SelectedCharacterAction;
        if (HaveTorchInProperInventory() || selectedAction.TargetInteractive == this)
        {
            base.SendSelectedCharacterToWork();

            if (RottingCorpse != null)
            {
                // The corpse stops infecting the character while it works here; BreakWork and
                // OnBackpackStateChanged turn infecting back on.
                RottingCorpse.SetInfectingStateOnCharacterActions(false);
                RottingCorpse.UnregisterFromCharactersInside(selectedAction.Character);
            }

            // Try to find torch and remove it from inventory.
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
            {
                // A valid torch held from an earlier send means one was already taken, so a
                // repeated send does not remove a second item.
                if (_torch != null && _torch.Id != int.MaxValue)
                {
                    return true;
                }

                Item torch = StaticTagFinder.CommonInventory.Inventory.Items.Find(x => x.HasComponent(ItemComponentType.Light));
                if (torch != null)
                {
                    // The copy is made before RemoveOneItem, so _torch stays usable after the
                    // stack shrinks. InInventory is then cleared so the copy does not point at the
                    // common inventory.
                    _torch = new Item(torch);
                    StaticTagFinder.CommonInventory.Inventory.RemoveOneItem(torch);
                    selectedAction.Equipment.SetWeaponPrefabInCastleMode(_torch);                    
                    _torch.InInventory = null;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        // Only one character can work at a time, never after burning has started, and only while a
        // torch is available.
        if (!IsInteractingOrBurning && HaveTorchInProperInventory())
        {
            InteractionFire.SetActive(true);
            TryStopButtonGlow();

            _characterAction = characterAction;

            _interacting = true;

            RottingCorpse.UpdateSoundSourceState();

            float workingSpeed = _characterAction.Character.CharacterPerksModifier.InteractionsMultiplier;
            // The work speed is the character's InteractionsMultiplier, and acceleration is
            // enabled only when InteractiveData allows it.
            _characterAction.StartWork(new Work(WorkType, Progress, TickTime, 1, CharacterInterruptableActivityType.Gathering, false, true, false, true, true, false, CharacterEmotionActivityType.NONE, workingSpeed, InteractiveData != null ? InteractiveData.EnableAcceleration : false), CharacterStateType.Interruptable);

            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                // The current equipped item is saved before the torch is equipped; BreakWork and
                // FinishWork equip it again through EquipItemUsedBeforeInteraction.
                SaveEquippedItemOnInteractionStart();
                _characterAction.Equipment.TryToEquipItem(_torch);
            }

            SetInteractionVisibilityState(false);

            return true;
        }

        return false;
    }

    private bool HaveTorchInProperInventory()
    {
        // With no character for the current mode the answer is false, whatever any inventory
        // holds.
        Character selectedCharacter = GetCharacterForCurrentGameMode();
        if (selectedCharacter == null)
        {
            return false;
        }

        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
        {
            // Without a valid held torch, any light item in the common inventory is enough; once a
            // torch is held, only that torch is checked.
            if (_torch == null || _torch.Id == int.MaxValue)
            {
                return StaticTagFinder.CommonInventory.Inventory.HaveAnyItemWithComponent(ItemComponentType.Light);
            }

            return _torch.HasComponent(ItemComponentType.Light);
        }
        else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            // This has a side effect: every call, including each RefreshButton, resets _torch and
            // points it at the first light item in the backpack, or leaves it null.
            _torch = null;

            List<Item> possibleTarchItems = selectedCharacter.Equipment.Backpack.GetAllItemsWithComponent(ItemComponentType.Light);
            if (possibleTarchItems.Count > 0)
            {
                _torch = possibleTarchItems[0];
            }

            return _torch != null;
        }

        return false;
    }

    private void TryUnregisterActions()
    {
        // Does nothing before InitPanel has subscribed, or on any call after the first successful
        // one.
        if (_actionsInitialized && !_actionsUnregistered)
        {
            if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
            {
                StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
            }

            if (StaticTagFinder.CommonInventory != null)
            {
                StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged -= OnCommonInventoryStateChanged;
            }

            StaticTagFinder.ScavengeManager.OnScavengeStartedOrEndedWithCharacter -= RegisterBackpackStateChangedOnScavengeStartedOrEnded;
            if (_registeredCharacter != null)
            {
                _registeredCharacter.Equipment.Backpack.OnInventoryStateChanged -= OnBackpackStateChanged;
                _registeredCharacter = null;
            }

            StaticTagFinder.CoreLoop.UnregisterNewDayAction(OnNewDayStarted);

            _actionsUnregistered = true;
        }
    }

    public void DestroyInteractionPanel()
    {
        // Handlers are removed before the panel is destroyed because RefreshButton, which they
        // call, reads the panel's front button.
        TryUnregisterActions();

        if (_uiInteractionPanel != null)
        {
            Destroy(_uiInteractionPanel.gameObject);
        }
    }

    public void InitPanel()
    {
        // The panel must exist before RefreshButton, which reads its front button.
        _uiInteractionPanel = UiManager.Instance.InstantiateInteractionPanel();
        _uiInteractionPanel.Init(this, GetButtonPlaceAndSetIfNeeded);

        RefreshButton();

        if (!_actionsInitialized)
        {
            StaticTagFinder.ScavengeManager.OnScavengeStartedOrEndedWithCharacter += RegisterBackpackStateChangedOnScavengeStartedOrEnded;
            StaticTagFinder.InteractiveObjectsVisibilityManager.RegisterInteractiveObject(this);
            StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged += OnCommonInventoryStateChanged;

            StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.VeryLow, OnNewDayStarted);

            _actionsInitialized = true;
        }

        MadeOnInteractionVisibilityStateChange();
    }

    private void OnNewDayStarted()
    {
        RefreshButton();
    }

    private void RefreshButton()
    {
        // Tooltip key, interactable state and requested visibility all follow the same torch
        // check.
        UiInteractionButton button = _uiInteractionPanel.GetFrontButton();
        bool haveTorchInProperInventory = HaveTorchInProperInventory();
        button.InitTooltip(haveTorchInProperInventory ? "TooltipBurnCorpse" : "TooltipNeedTorchToBurnCorpses");
        button.SetButtonSprites(StaticTagFinder.IODatabase.BurnIcon, null, null);
        button.SetButtonInteractable(haveTorchInProperInventory);
        SetInteractionVisibilityState(haveTorchInProperInventory);
    }

    private Character GetCharacterForCurrentGameMode()
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            return StaticTagFinder.ScavengeManager.ScavengerCharacter;
        }
        else
        {
            return StaticTagFinder.UnitsManager.SelectedCharacter;
        }
    }    

    public override void SetInteractionVisibilityState(bool state)
    {
        // A requested true is kept only when no node hides the button and nobody is working or
        // burning; for example, a refresh asking for true during a burn stores false.
        if (state && !_isButtonHiddenByNode && !IsInteractingOrBurning)
        {
            state = true;
        }
        else
        {
            state = false;
        }

        // Change handlers and the particle update run only when the stored visibility actually
        // changes.
        if (state != _isVisible)
        {
            _isVisible = state;
            MadeOnInteractionVisibilityStateChange();
            this.RottingCorpse.UpdateParticlesState();
        }
    }

    public override void BreakWork(CharacterAction characterAction)
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            EquipItemUsedBeforeInteraction();
        }

        base.BreakWork(characterAction);
        InteractionFire.SetActive(false);
        RottingCorpse.UpdateSoundSourceState();

        // In castle mode a torch still held when the work breaks goes back into the unlimited
        // inventory and the weapon prefab is cleared. In any mode _torch is cleared.
        if (_torch != null && _torch.Id != int.MaxValue)
        {
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
            {
                characterAction.Equipment.SetWeaponPrefabInCastleMode(null);
                StaticTagFinder.CommonInventory.MoveItemToUnlimitedInventory(_torch);
            }
            _torch = null;
        }

        if (this.RottingCorpse != null)
        {
            this.RottingCorpse.SetInfectingStateOnCharacterActions(true);
        }
    }

    public override void FinishWork(CharacterAction characterAction)
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
        {
            // The held torch must still be valid, have a positive amount and carry a Light
            // component; otherwise the work breaks and nothing burns.
            if (_torch != null && _torch.Id != int.MaxValue && _torch.Amount > 0 && _torch.HasComponent(ItemComponentType.Light))
            {
                characterAction.Equipment.SetWeaponPrefabInCastleMode(null);
                StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.ItemBroken, null, null, _torch);
            }
            else
            {
                Debug.LogError("Torch was destroyed or went missing before end of burn action");
                BreakWork();
                return;
            }
            // Clearing _torch here matters: BreakWork below would otherwise return the used torch
            // to the unlimited inventory.
            _torch = null;
        }
        else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            EquipItemUsedBeforeInteraction();

            // Removes one light item from the scavenger's backpack, which is how the torch is used
            // up in scavenge mode.
            Item useItem = _registeredCharacter.Equipment.Backpack.Items.Find(x => x.GetComponentOfType(ItemComponentType.Light) != null);
            if (useItem != null)
            {
                _registeredCharacter.Equipment.Backpack.RemoveOneItem(useItem);
            }
            else
            {
                Debug.LogError("Torch was destroyed or went missing before end of burn action");
                BreakWork();
                return;
            }
        }

        if (InteractiveData != null)
        {
            StaticTagFinder.GameSummaryManager.AddToBurnBodies(InteractiveData.ObjectID);

            CorpsePileData corpse = InteractiveData as CorpsePileData;
            if (corpse != null)
            {
                StaticTagFinder.GameSummaryManager.AddToVisitedZones(corpse.District);
            }
        }

        // The character is released first; the fire, the spread coroutine and the unregistering
        // follow.
        characterAction.BreakWork();
        characterAction.Character.CallOnCharacterStateChanged();

        StartRealFire();
        StartCoroutine(StartFireNearby());

        UiManager.Instance.DestroyUiCollectibleButton(GetInstanceID());
        StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        BreakWork();
    }

    private void StartRealFire()
    {
        // Burning permanently ends the sickness areas and the buttons; after five seconds
        // DestroyGameobject removes the corpse.
        RottingCorpse.PermanenentlyDisableSicknessAreasOnStartedBurning();
        RottingCorpse.DestroyButtons();
        SetInteractionVisibilityState(false);
        Fire.SetActive(true);
        _burning = true;
        AudioSource.clip = FireSound;
        AudioSource.Play();

        StartCoroutine(DestroyGameobject());
        BreakWork();
    }

    private void OnCommonInventoryStateChanged(Inventory inventory)
    {
        RefreshButton();
    }

    private void OnBackpackStateChanged(Inventory inv)
    {
        RefreshButton();
        // If the torch leaves the backpack mid-work, the work breaks and the corpse starts
        // infecting again.
        if (_interacting && !HaveTorchInProperInventory())
        {
            BreakWork();

            if (this.RottingCorpse != null)
            {
                this.RottingCorpse.SetInfectingStateOnCharacterActions(true);
            }
        }
    }

    private void RegisterBackpackStateChangedOnScavengeStartedOrEnded(Character character, bool started)
    {
        // When a scavenge starts the object listens to that character's backpack; when it ends,
        // the stored character's backpack is detached.
        if (started)
        {
            character.Equipment.Backpack.OnInventoryStateChanged += OnBackpackStateChanged;
            _registeredCharacter = character;
        }
        else if (_registeredCharacter != null)
        {
            _registeredCharacter.Equipment.Backpack.OnInventoryStateChanged -= OnBackpackStateChanged;
            _registeredCharacter = null;
        }
    }

    private IEnumerator StartFireNearby()
    {
        yield return new WaitForSeconds(1f);

        // After one second every corpse within 10 units that is not yet burning ignites and
        // spreads in turn. For example, A burns at t=0, B (near A) at about t=1, and C (near only
        // B) at about t=2. The _burning check stops the chain from looping.
        Collider[] colliders = Physics.OverlapSphere(this.SimpleTransform.position, 10f);
        for (int i = 0; i < colliders.Length; i++)
        {            
            BurnCorpseObject burnCorpseObject;
            if (colliders[i].TryGetComponent(out burnCorpseObject) && !burnCorpseObject._burning)
            {
                burnCorpseObject.StartRealFire();
                // The next spread coroutine runs on this object, not on the corpse it ignites.
                StartCoroutine(burnCorpseObject.StartFireNearby());
            }
        }
    }

    private IEnumerator DestroyGameobject()
    {
        yield return new WaitForSeconds(5f);
        RottingCorpse.DestroyCorpse();
    }

    protected override void OnNodeActivated(TriggerEffectType effectType, int index)
    {
        // Node activation can change whether the corpse shows particles and plays sound, so both
        // are refreshed.
        base.OnNodeActivated(effectType, index);

        this.RottingCorpse.UpdateParticlesState();
        this.RottingCorpse.UpdateSoundSourceState();
    }
}
