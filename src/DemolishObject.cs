/*
 * Turns an obstacle into timed clearing work, which can require a tool with the demolish component
 * taken from the castle common inventory or the scavenge backpack. SetDemolishData or InitData
 * sets up the component data and the interaction panel. StartInteraction picks a tool and a
 * duration and starts a Work. FinishWork then calls Demolish, which uses up the tool, destroys the
 * object and can spawn a loot pile that opens at once. Scavenge start and end events, backpack
 * changes and unit selection keep the button's enabled state in step with the relevant inventory,
 * and time stop and start events drive the sound while work runs.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(BoxCollider))]
public class DemolishObject : InteractiveObjectBase
{	
	/// <summary>
	/// Copied to the spawned pile as DemolishObjectId when Demolish creates one.
	/// </summary>
	public int Id;

	/// <summary>
	/// Returns the data stored by InitData, so it is null until InitData has run.
	/// </summary>
	public override BuildingComponentDataBase ComponentData
	{
		get
		{
			return BuildingDemolishComponent;
		}
	}

	private float _progress;
	/// <summary>
	/// Read as a fraction of the job: StartInteraction passes Progress * demolishTime next to
	/// demolishTime, so 0.5 of a 30-unit job gives 15, and at 1 or more the scavenge tool swap is
	/// skipped.
	/// </summary>
	public override float Progress
	{
		get { return _progress; }
		set { _progress = value; }
	}

	/// <summary>
	/// Holds the scavenging character whose backpack this object listens to.
	/// RefreshButtonInteractableState reads its backpack in scavenge mode, and null there means the
	/// button stays enabled.
	/// </summary>
	private Character _registeredCharacter;

	private bool _disabledButton;

	public DemolishComponentData BuildingDemolishComponent { get; private set; } 

	/// <summary>
	/// When false, no tool is looked up, the time is the multiplier alone and the previously
	/// equipped item is not restored. InitData sets it, with true as the default.
	/// </summary>
	private bool _considerDemolishComponentOnItem;
	/// <summary>
	/// Guards the ScavengeManager subscription so it is added once and removed only if it was
	/// added.
	/// </summary>
	private bool _inventoryActionsRegistered;

	private DemolishBaseData _demolishData;

	private IPlayableInteractionSound _playableInteractionSound;
	/// <summary>
	/// Makes sure the TimeController handlers are attached at most once per piece of work.
	/// </summary>
	private bool _isInteractionSoundSubbed;

	private void Awake()
	{
		// Created in Awake so the sound exists before Start or any interaction uses it.
		_playableInteractionSound = new StonePileInteractionSound();
	}

	private void Start()
	{
		// The editor skips all registration, and OnDestroy skips the matching teardown.
		if (SiegeEditorMainController.IsEditor)
		{
			return;
		}
		
		// Registers right away if characters are ready, otherwise waits for the initialization
		// event.
		if (StaticTagFinder.CharactersManager.IsInitialized)
		{
			RegisterToVisibilityManager();	
		}
		else
		{
			StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
		}
		TryRegisterInventoryActions();
	}

	protected override void OnDestroy()
	{
		if (SiegeEditorMainController.IsEditor)
		{
			return;
		}
		
		base.OnDestroy();
		// Forced so the time handlers come off even if the flag was cleared; removing a delegate
		// that is not subscribed does nothing in C#.
		TryUnsubInteractionSoundHandlers(true);

		if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
		{
			StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
		}
		if (StaticTagFinder.UnitsManager != null)
		{
			UnitsManager.OnUnitSelected -= TrySetObjectInteractibilityOnCharacterSelected;
		}
		if (_uiInteractionPanel != null)
		{
			Destroy(_uiInteractionPanel.gameObject);
		}
		// An ObjectID of -1 is skipped; any other ID is marked destroyed in the save table, with a
		// log line when marking succeeds.
		if (InteractiveData != null && InteractiveData.ObjectID != -1)
		{
			if (InteractiveBaseDataSaveGameRow.MarkSmallInteractiveWithIdAsDestroyed(InteractiveData.ObjectID))
				Debug.LogFormat("Demolish with id='{0}' has been successfully marked as IsDestroyed in SaveGameTable", InteractiveData.ObjectID);
		}

		UnregisterObject();
		TryUnregisterInventoryActions();
	}


	private void TryRegisterInventoryActions()
	{
		if (!_inventoryActionsRegistered)
		{
			StaticTagFinder.ScavengeManager.OnScavengeStartedOrEndedWithCharacter += RegisterBackpackStateChangedOnScavengeStartedOrEnded;
			_inventoryActionsRegistered = true;
		}
	}

	protected override void EquipItemUsedBeforeInteraction()
	{
		if (_considerDemolishComponentOnItem)
			base.EquipItemUsedBeforeInteraction();
	}

	private void TryUnregisterInventoryActions()
	{
		if (_inventoryActionsRegistered)
		{
			StaticTagFinder.ScavengeManager.OnScavengeStartedOrEndedWithCharacter -= RegisterBackpackStateChangedOnScavengeStartedOrEnded;
			_inventoryActionsRegistered = false;
			if (_registeredCharacter != null)
			{
				_registeredCharacter.Equipment.Backpack.OnInventoryStateChanged -= OnBackpackStateChanged;
				_registeredCharacter = null;	
			}
		}
	}
	/// <summary>
	/// On scavenge start this subscribes to the character's backpack and remembers the character;
	/// on end it unsubscribes the remembered one, so the button follows only the current
	/// scavenger's inventory.
	/// </summary>
	private void RegisterBackpackStateChangedOnScavengeStartedOrEnded(Character character, bool started)
	{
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

	private void OnBackpackStateChanged(Inventory inv)
	{
		// Refreshes the button before any break, so it shows the new contents whether or not work
		// continues.
		RefreshButtonInteractableState();
		// Work that needs a tool stops as soon as the backpack no longer holds any demolish tool.
		if (_interacting && inv != null && BuildingDemolishComponent.IsItemToDemolishNeeded && !inv.HaveAnyItemWithComponent(ItemComponentType.Demolish))
		{
			BreakWork();
		}
	}

	/// <summary>
	/// Acts only for the action currently working here. It restores the previous item in scavenge
	/// mode, shows the button again, stops the interaction sound and its time handlers, and forgets
	/// the action.
	/// </summary>
	public override void BreakWork(CharacterAction characterAction)
	{
		if (_characterAction == characterAction)
		{
			if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
			{
				EquipItemUsedBeforeInteraction();
			}
			_characterAction = characterAction;
			SetInteractionVisibilityState(true);
			_interacting = false;

			TryUnsubInteractionSoundHandlers();
			_playableInteractionSound.Reset(characterAction.InteractionAudioSource);
			
			_characterAction = null;
		}		
	}

	/// <summary>
	/// Sends the selected character toward this object's Transform and returns GoToWork's answer.
	/// </summary>
	public override bool SendSelectedCharacterToWork()
	{
		return StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);
	}

	/// <summary>
	/// Returns false if work is already running here or no usable tool exists. Otherwise it binds
	/// the action, starts the sound, starts an interruptable Work scaled by the character's perk
	/// multiplier, and hides the button.
	/// </summary>
	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		if (!_interacting)
		{
			Item itemToUseForDemolish;
			bool canWork;
			if (_considerDemolishComponentOnItem)
			{
				itemToUseForDemolish = GetItemToUseForDemolish(characterAction.Equipment, out canWork);
			}
			else
			{
				canWork = true;
				itemToUseForDemolish = null;
			}
			if (canWork)
			{
				TryStopButtonGlow();
				// Example: multiplier 2 and a tool with DemolishTime 15 give 30; without the item
				// check the time is just 2.
				float demolishTime = _considerDemolishComponentOnItem ? GetDemolishTime(itemToUseForDemolish) : BuildingDemolishComponent.InteractionTimeMultiplier;
				// Stored on the action so Demolish later knows which tool to consume.
				characterAction.ItemUsingForDemolish = itemToUseForDemolish;
				
				_characterAction = characterAction;
				_interacting = true;
				
				_playableInteractionSound.Reset(characterAction.InteractionAudioSource);
				_playableInteractionSound.UpdatePlaying(_interacting);

				TrySubInteractionSoundHandlers();

				float charactersSpeedMultiplierModifier = _characterAction.Character.CharacterPerksModifier.InteractionsMultiplier;
				_characterAction.StartWork(
					new Work(
						WorkType, 
						Progress * demolishTime, 
						demolishTime, 
						1, 
						CharacterInterruptableActivityType.AfkShoveling, 
						infinityWork: false, 
						showBar: true, 
						showCounter: false,
						interruptable: true,
						showProgress: true, 
						forceBlockMovement: false, 
						characterEmotionActivityType: CharacterEmotionActivityType.NONE, 
						speedMultiplier: charactersSpeedMultiplierModifier, 
						enableSpeedUp: InteractiveData != null ? InteractiveData.EnableAcceleration : false
					), CharacterStateType.Interruptable);
				
				// In scavenge mode the current item is saved before the tool is equipped, so
				// EquipItemUsedBeforeInteraction can put it back on break or finish.
				if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) && Progress < 1f)
				{
					SaveEquippedItemOnInteractionStart();
					_characterAction.Equipment.TryToEquipItem(itemToUseForDemolish, false);
				}

				SetInteractionVisibilityState(false);
			}
			return canWork;
		}
		return false;
	}
	/// <summary>
	/// When a tool is required, the first demolish item in the common inventory (in the castle, as
	/// the button's state is checked) or in the backpack is used; with none, the character cannot work.
	/// </summary>
	private Item GetItemToUseForDemolish(CharacterEquipmentOld eq, out bool canWork)
	{
		if (BuildingDemolishComponent.IsItemToDemolishNeeded)
		{
			List<Item> items = (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE) ? StaticTagFinder.CommonInventory.Inventory : eq.Backpack).GetAllItemsWithComponent(ItemComponentType.Demolish, true, false);
			if (items.Count > 0)
			{
				canWork = true;
				// List order decides which tool is used, and Demolish later consumes it.
				return items[0];		
			}
			canWork = false;
			return null;
		}
		canWork = true;
		return null;
	}
	/// <summary>
	/// A null item gives the multiplier alone as time; an item without the demolish component falls
	/// back to 40 times the multiplier.
	/// </summary>
	private float GetDemolishTime(Item item)
	{
		if (item != null)
		{
			ItemComponentBase itemComponent;
			if (item.HasComponent(ItemComponentType.Demolish, out itemComponent))
			{
				ItemComponentDemolish demolish = (ItemComponentDemolish)itemComponent;
				return BuildingDemolishComponent.InteractionTimeMultiplier * demolish.DemolishTime;
			}
		}
		else
		{
			return BuildingDemolishComponent.InteractionTimeMultiplier;
		}
		return BuildingDemolishComponent.InteractionTimeMultiplier * InteractiveConstants.DefaultDemolishTime;
	}

	/// <summary>
	/// Restores gear, resets the sound and reports the state change before Demolish. Demolish needs
	/// _characterAction to still be set.
	/// </summary>
	public override void FinishWork(CharacterAction characterAction)
	{
		if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
		{
			EquipItemUsedBeforeInteraction();
		}
		_playableInteractionSound.Reset(characterAction.InteractionAudioSource);
		_characterAction.Character.CallOnCharacterStateChanged();
		Demolish();
		// Checked again because Demolish, when it spawns a pile, already ends the work itself.
		if (_characterAction != null)
		{
			_characterAction.BreakWork();
		}
	}
	/// <summary>
	/// Requires _characterAction to be set, because the tool to consume comes from it.
	/// </summary>
	public void Demolish()
	{
		Item itemToUse = _characterAction.ItemUsingForDemolish;
		ItemComponentBase itemComponent;
		// Only a tool that has the demolish component is used up: the game shows an ItemBroken
		// notification and removes one of it from its inventory.
		if (itemToUse != null && itemToUse.HasComponent(ItemComponentType.Demolish, out itemComponent))
		{
			StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.ItemBroken, item: itemToUse);
			itemToUse.InInventory.RemoveOneItem(itemToUse);
		}
	
		if (_uiInteractionPanel != null)
		{
			Destroy(_uiInteractionPanel.gameObject);
		}

		if(_demolishData != null)
		{
			AnalyticsManager.AddDemolishObjectAnalytics(_demolishData.ObjectID);
		}
		StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.ScavengeGuards, false);
		// Unity's Destroy takes effect at the end of the frame, so transform.position is still
		// readable below.
		Destroy(gameObject);

		PileObject pile = null;
		// A pile spawns only when PileItems has entries; otherwise clearing yields nothing.
		if(BuildingDemolishComponent.PileItems.Count>0)
		{
			pile = Instantiate(StaticTagFinder.InteractiveObjectManager.PileFromDemolishPrefab, UiManager.Instance.InteractiveObjectHolder.transform);

			pile.Data.RandomizeBoundaries = BuildingDemolishComponent.PileItems;
			pile.transform.position = transform.position;
			pile.FromDemolishObject = true;
			pile.DemolishObjectId = Id;

			// Rewards are generated only from the demolish pile items, after the prefab's
			// inventory is cleared, and once: the pile's Start does not roll them again.
			pile.Inventory.Items.Clear();
			pile.GenerateRewards(pile.Data.RandomizeBoundaries);
			pile.GenerateItems = false;
			// The clearing work ends before the pile opens, as for every pile opened at once, so the
			// break in FinishWork does not close the pile again.
			CharacterAction characterAction = _characterAction;
			_characterAction.BreakWork();
			pile.StartInstantInteraction(characterAction);
		}

	}

	/// <summary>
	/// A tool counts as needed only if NeededItemToDemolish matches an item ID in the database, so
	/// an ID missing from the database means no tool. After InitData, ShowButtonAtStart decides the
	/// final visibility, which can override what InitData set.
	/// </summary>
	public void SetDemolishData(DemolishBaseData demolishData)
	{
		_demolishData = demolishData;

		DemolishComponentData data = new DemolishComponentData
		{
			NeededItemToDemolish = demolishData.NeededItemToDemolish,
			IsItemToDemolishNeeded = StaticTagFinder.ItemDatabase.Items.Exists(x => x.Id == demolishData.NeededItemToDemolish),
			InteractionTimeMultiplier = demolishData.InteractionTimeMultiplier
		};
		InitData(data, Building);

		RefreshButtonInteractableState();
		SetInteractionVisibilityState(demolishData.ShowButtonAtStart);
		MadeOnInteractionVisibilityStateChange();
	}
	/// <summary>
	/// Creates the interaction panel only once. If characters are ready and a tool is needed, it
	/// evaluates the button now and on every unit selection; with no tool needed it shows the
	/// button. If characters are not ready, InitOnCharacterInitialized does this later.
	/// </summary>
	public void InitData(DemolishComponentData data, Building building, bool considerDemolishComponentOnItem = true)
	{
		_workType = WorkType.Demolishing;
		Building = building;
		BuildingDemolishComponent = data;
		_considerDemolishComponentOnItem = considerDemolishComponentOnItem;

		if (_uiInteractionPanel == null)
		{
			_uiInteractionPanel = UiManager.Instance.InstantiateInteractionPanel();
			_uiInteractionPanel.Init(this, GetButtonPlaceAndSetIfNeeded);
			_uiInteractionPanel.GetFrontButton().SetButtonSprites(StaticTagFinder.IODatabase.DemolishButtonIcon);
		}
	
		if (StaticTagFinder.CharactersManager.IsInitialized)
		{
			if (BuildingDemolishComponent.IsItemToDemolishNeeded)
			{
				TrySetObjectInteractibilityOnCharacterSelected(StaticTagFinder.UnitsManager.SelectedCharacter);
				UnitsManager.OnUnitSelected += TrySetObjectInteractibilityOnCharacterSelected;
			}
			else
			{
				SetInteractionVisibilityState(true);
			}
		}
		else
		{
			StaticTagFinder.CharactersManager.OnCharactersInitialized += InitOnCharacterInitialized;
		}
	}
	private void InitOnCharacterInitialized()
	{
		if (BuildingDemolishComponent.IsItemToDemolishNeeded)
		{
			TrySetObjectInteractibilityOnCharacterSelected(StaticTagFinder.UnitsManager.SelectedCharacter);
			UnitsManager.OnUnitSelected += TrySetObjectInteractibilityOnCharacterSelected;
		}
		else
		{
			// Unlike InitData's ready branch, the deferred path also explicitly enables the
			// button.
			SetButtonDisabled(false);
			SetInteractionVisibilityState(true);
		}
		// Unsubscribes itself so the deferred setup runs once.
		StaticTagFinder.CharactersManager.OnCharactersInitialized -= InitOnCharacterInitialized;
	}
	/// <summary>
	/// The character is only checked for null; the refresh depends on the game mode's inventory,
	/// not on this character.
	/// </summary>
	private void TrySetObjectInteractibilityOnCharacterSelected(Character character)
	{
		if (character != null)
		{
			RefreshButtonInteractableState();
		}
	}

	/// <summary>
	/// Scavenge mode uses the registered backpack and castle mode the common inventory; other modes
	/// always enable the button. The button is enabled when that inventory holds any demolish item
	/// or no tool is needed.
	/// </summary>
	private void RefreshButtonInteractableState()
	{
		Inventory inv = null;
		if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
		{
			if (_registeredCharacter == null)
			{//GameMode is scavenge but no character is on scavenge
				SetButtonDisabled(false);
				return;
			}
			inv = _registeredCharacter.Equipment.Backpack;
		}
		else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
		{
			inv = StaticTagFinder.CommonInventory.Inventory;
		}
		else
		{//allways allow button press in other game modes
			SetButtonDisabled(false);
			return;
		}

		List<Item> items = inv.GetAllItemsWithComponent(ItemComponentType.Demolish, true, false);
		// With no component data and no tools, the button is disabled.
		if (items.Count > 0 || (BuildingDemolishComponent != null && !BuildingDemolishComponent.IsItemToDemolishNeeded))
		{
			SetButtonDisabled(false);
		}
		else
		{
			SetButtonDisabled(true);	
		}
	}

	/// <summary>
	/// Stores the flag, toggles interactability and picks the matching localized tooltip key.
	/// </summary>
	private void SetButtonDisabled(bool state)
	{
		_disabledButton = state;
		var button = _uiInteractionPanel.GetFrontButton();
		if (button != null)
		{
			button.SetButtonInteractable(!state, false);
			button.InitTooltip(state ? "TooltipNeedCrowbarToRemoveObstacle" : "TooltipRemoveObstacle");
		}
	}

	/// <summary>
	/// Stores the new panel before refreshing, so the refresh touches this panel's button.
	/// </summary>
	public override void SetInteractionPanelRefAndButtonVisibility(UiInteractionPanel uiInteractionPanel)
	{
		_uiInteractionPanel = uiInteractionPanel;
		Character character = StaticTagFinder.UnitsManager.SelectedCharacter;

		if (character != null)
		{
			TrySetObjectInteractibilityOnCharacterSelected(character);
		}

		base.SetInteractionPanelRefAndButtonVisibility(uiInteractionPanel);
	}
	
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
	
	/// <summary>
	/// Slowing or stopping time silences the sound; when time resumes it plays only while work is
	/// still under way.
	/// </summary>
	private void UpdateInteractionSoundPlayerOnTimeStopped() => 
		_playableInteractionSound.UpdatePlaying(false);

	private void UpdateInteractionSoundPlayerOnTimeStarted() => 
		_playableInteractionSound.UpdatePlaying(_interacting);
}
