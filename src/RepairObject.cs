/*
 * Drives the damage, repair and fire cycle of a building: it tracks health, swaps or hides the
 * model when the building is damaged, and lets a character repair it or put out a fire. A
 * character is sent through SendCharacterToWork, the work starts in StartInteraction, and the
 * character's progress bar feeds Progress until FinishOneTick or FinishWork applies the result
 * through UpdateHealthPercent. Resources are moved into this object's own Inventory when work
 * starts, and are cleared once a repair completes or returned when work is cancelled. Fire is
 * driven by per-minute and new-day actions on CoreLoop, which either burn health down or replace
 * the building with a loot pile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RepairObject : DestroyableBuilding
{
	/// <summary>
	/// Set once registration has run or been deferred, so later InitData or Start calls do not
	/// register twice.
	/// </summary>
	private bool _buildingRegistered;

	/// <summary>
	/// True when a repair was interrupted with progress kept; UpdateBreakActionButtonActiveState
	/// shows the cancel button while it holds.
	/// </summary>
	private bool _workPaused;

	/// <summary>
	/// True when every interactive object on the building is a RepairObject; such a building hides
	/// its interaction once fully healed.
	/// </summary>
	private bool _haveOnlyRepairComponent;

	private GameObject _buildingOnFire;

	/// <summary>
	/// Guards RegisterFire and UnregisterFire so the CoreLoop and TrebuchetAttack callbacks are
	/// added and removed in pairs only once.
	/// </summary>
	private bool _registeredFireAction;

	/// <summary>
	/// Tracks the subscription to the character's ProgressBar so BreakWork removes it exactly once.
	/// </summary>
	private bool _progressSubscribed;

	private RepairObjectState _repairObjectState;

	private float _progress;

	/// <summary>
	/// Minutes spent at 1% health while burning; UpdateFire burns the building down when this
	/// reaches 120.
	/// </summary>
	private int _minutesWithAfterFire;

	/// <summary>
	/// Set while a character is putting out the fire, so tick and finish handlers skip repair
	/// logic.
	/// </summary>
	private bool _extinguishingFire;

	public bool DamageBuilding;

	public GameObject RepairableBuilding;

	public AudioSource AudioSource;

	public override BuildingComponentDataBase ComponentData => RepairComponent;

	public Inventory Inventory
	{
		get;
		private set;
	}

	public bool IsOnFire
	{
		get;
		private set;
	}

	public Transform SpawnPlace;

	public int RepairedBuildingId;

	public RepairComponentData RepairComponent
	{
		get;
		private set;
	}

	protected UiRepair _uiRepair;

	private UiInteractionItemTooltipButton _uiRepairButton;

	private bool _pileInited;

	public bool ResetNewBuildingQuaternion = true;

	public bool WorkPaused => _workPaused;

	public override float Progress
	{
		// Fraction of the current work in 0..1, as reported by the character's progress bar.
		get
		{
			return _progress;
		}
		set
		{
			_progress = value;
			if (_uiRepair != null)
			{
				// Position of the bar cutter: for partial repair it marks where this stage ends,
				// e.g. health 60% with MinimumRepairSize 20 gives 0.8; a full repair always ends
				// at 1.
				float cutterPosPercent = (RepairComponent.PartialRepair ? ((HealthPercent + RepairComponent.MinimumRepairSize) / 100f) : 1f);
				_uiRepair.SetProgressBar(HealthPercent, value, cutterPosPercent);
			}
			if (RepairComponent != null && _uiRepair != null)
			{
				_uiRepair.SetBarCutter(value);
			}
		}
	}

	private List<RepairStage> _repairStages => RepairComponent.RepairStages;

	private void Start()
	{
		_workType = WorkType.Repairing;
		if (!SiegeEditorMainController.IsEditor)
		{
			// Not done in the editor, where no inventory, registration or sound is wanted.
			TryInitInventory();
			TryRegisterBuilding();
			if (AudioSource == null)
			{
				AudioSource = base.gameObject.AddComponent<AudioSource>();
				AudioSource.clip = StaticTagFinder.GlobalSoundList.BuildingIdleSound;
			}
			AudioSource.maxDistance = 300f;
		}
	}

	/// <summary>
	/// Reapplies the stored state so a newly assigned repair button gets the matching icon and
	/// tooltip.
	/// </summary>
	public void RefreshRepairObjectState()
	{
		SetRepairObjectState(_repairObjectState);
	}

	public void TryInitInventory()
	{
		if (Inventory == null)
		{
			Inventory = base.gameObject.AddComponent<Inventory>();
			// The object inventory only holds resources reserved for the current repair, so it is
			// given a large slot count.
			Inventory.Slots = 1000;
		}
	}

	protected void SetRepairObjectState(RepairObjectState state)
	{
		_repairObjectState = state;
		IsOnFire = state == RepairObjectState.OnFire;
		// A burning building needs an extinguish button even if none was built yet, so the panel
		// is rebuilt to create one.
		if (_uiRepairButton == null && _uiInteractionPanel != null && state == RepairObjectState.OnFire)
		{
			_uiInteractionPanel.RebuildRepairButtons(Building, this);
		}
		if (_uiRepairButton != null)
		{
			switch (state)
			{
			case RepairObjectState.None:
				break;
			case RepairObjectState.Repair:
				_uiRepairButton.SetButtonSprites(StaticTagFinder.IODatabase.RepairButtonIcon);
				_uiRepairButton.InitTooltip("GuiRepair");
				break;
			case RepairObjectState.OnFire:
				_uiRepairButton.SetButtonSprites(StaticTagFinder.IODatabase.StopFireButtonIcon);
				_uiRepairButton.InitTooltip("GuiFire");
				break;
			}
		}
		// Also refreshes the tooltip cost, which is empty while on fire.
		UpdateRepairButton();
	}

	private void TryRegisterBuilding()
	{
		if (!_buildingRegistered)
		{
			// When characters are not ready yet, registration waits for OnCharactersInitialized;
			// RegisterToVisibilityManager then unsubscribes itself.
			if (StaticTagFinder.CharactersManager.IsInitialized)
			{
				StaticTagFinder.InteractiveObjectsVisibilityManager.RegisterInteractiveObject(this);
				RegisterToVisibilityManager();
				if (Building != null)
				{
					StaticTagFinder.InteractiveObjectManager.RegisterBuilding(Building);
				}
			}
			else
			{
				StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
			}
			_buildingRegistered = true;
		}
	}

	public void TryStartFire()
	{
		// Fireplaces and buildings that carry a trebuchet never catch fire.
		bool isFireplace = Building != null && Building.BuildingBaseData != null && Building.BuildingBaseData != null && Building.BuildingBaseData.SpecialBuildingType == SpecialBuilding.Fireplace;
		bool carriesTrebuchet = Building != null && Building.InteractiveObjects.Exists((InteractiveObjectBase x) => x is TrebuchetObject);
		if (!IsOnFire && !isFireplace && !carriesTrebuchet)
		{
			// Read before RegisterFire adds this building, so the alarm speech plays only for the
			// first fire in the castle.
			bool anyBuildingAlreadyOnFire = StaticTagFinder.TrebuchetAttack.IsAnyBuildingOnFire();
			_minutesWithAfterFire = 0;
			if (_buildingOnFire == null)
			{
				// The particle object is created once and then only toggled by StopFire and later
				// fires.
				_buildingOnFire = Object.Instantiate(StaticTagFinder.InteractiveObjectManager.BuildingOnFireParticlesPrefab, base.transform);
			}
			else
			{
				_buildingOnFire.SetActive(value: true);
			}
			StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BuildingOnFire, Building.transform);
			// Any repair in progress is interrupted and its progress dropped, since the work now
			// needed is extinguishing.
			BreakWork();
			Progress = 0f;
			SetRepairObjectState(RepairObjectState.OnFire);
			RegisterFire();
			if (!anyBuildingAlreadyOnFire)
			{
				StaticTagFinder.SpeechManager.SpeechBySomeoneInside(new SpeechInfo(Situation.BattleQuestFireInCastle, SpeechType.Alarm));
			}
		}
	}

	public void OnTrebuchetStoneHit()
	{
		if (Building != null && Building.InteractiveObjects.Exists((InteractiveObjectBase x) => x is TrebuchetObject))
		{
			return;
		}
		BreakWork();
		LowerHealth(InteractiveConstants.TrebuchetStoneDamageOnBuilding);
		Progress = 0f;
		// A stone that brings health to zero removes the building and leaves its materials as a
		// pile, as in SetBuildingBurned.
		if (Health <= 0f)
		{
			UnregisterFire();
			InitPile();
			Object.Destroy(base.gameObject);
		}
	}

	private void RegisterFire()
	{
		if (!_registeredFireAction)
		{
			// UpdateFire burns health minute by minute; if the fire is still lit at the next new
			// day the building burns down regardless of health.
			StaticTagFinder.CoreLoop.RegisterMinuteAction(UpdateFire);
			StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.High, BurnDownBuildingIfIsOnFire);
			StaticTagFinder.TrebuchetAttack.RegisterBuildingOnFire(this);
			_registeredFireAction = true;
		}
	}

	private void UnregisterFire()
	{
		if (_registeredFireAction)
		{
			StaticTagFinder.CoreLoop.UnregisterMinuteAction(UpdateFire);
			StaticTagFinder.CoreLoop.UnregisterNewDayAction(BurnDownBuildingIfIsOnFire);
			StaticTagFinder.TrebuchetAttack.UnregisterBuildingOnFire(this);
			_registeredFireAction = false;
		}
	}

	public void StopFire()
	{
		if (IsOnFire)
		{
			// The burn-down counter restarts so a later fire gets the full 120 minutes again.
			_minutesWithAfterFire = 0;
			_buildingOnFire.SetActive(value: false);
			UnregisterFire();
			// Returns the button to its repair icon; the health lost to the fire stays and must be
			// repaired.
			SetRepairObjectState(RepairObjectState.Repair);
		}
	}

	private void BurnDownBuildingIfIsOnFire()
	{
		if (IsOnFire)
		{
			SetBuildingBurned();
		}
	}

	private void OnDestroy()
	{
		// The editor never registered anything in Start, so there is nothing to undo there.
		if (!SiegeEditorMainController.IsEditor)
		{
			if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
			{
				StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
			}
			if (StaticTagFinder.InteractiveObjectManager != null)
			{
				StaticTagFinder.InteractiveObjectManager.UnregisterBuilding(Building);
			}
			if (_uiRepair != null)
			{
				Object.Destroy(_uiRepair.gameObject);
			}
			if (_uiInteractionPanel != null)
			{
				Object.Destroy(_uiInteractionPanel.gameObject);
			}
			UnregisterFire();
		}
	}

	protected override void RegisterToVisibilityManager()
	{
		StaticTagFinder.InteractiveObjectsVisibilityManager.RegisterInteractiveObject(this);
		// Also covers the deferred path from TryRegisterBuilding, where this ran as an event
		// handler.
		StaticTagFinder.CharactersManager.OnCharactersInitialized -= RegisterToVisibilityManager;
	}

	/// <summary>
	/// Cancels the repair: BreakWork would mark the work as paused, so SetWorkPaused(false) follows
	/// it to drop the paused state, and reserved resources go back to the common inventory.
	/// </summary>
	public void OnBreakActionClick()
	{
		Progress = 0f;
		BreakWork();
		SetWorkPaused(state: false);
		GetBackObjectItems();
		UpdateBreakActionButtonActiveState();
		if (_uiInteractionPanel != null)
		{
			_uiInteractionPanel.RebuildRepairButtons(Building, this);
		}
	}

	/// <summary>
	/// Only the action that is currently working here is handled. A running repair stopped from
	/// outside is marked paused so Progress can be resumed; stopping while already paused clears
	/// the pause. Stopping an extinguish clears its flag without pausing.
	/// </summary>
	public override void BreakWork(CharacterAction characterAction)
	{
		Debug.Log("break work");
		if (!(_characterAction != characterAction))
		{
			if (_interacting)
			{
				if (_extinguishingFire)
				{
					_extinguishingFire = false;
				}
				else if (!_workPaused)
				{
					SetWorkPaused(state: true);
				}
				else
				{
					SetWorkPaused(state: false);
				}
				_interacting = false;
			}
			// Restores the interaction button, stops the work sound and detaches from the progress
			// bar unless a fire extinguish is still marked as running.
			if (!_extinguishingFire)
			{
				UpdateBreakActionButtonActiveState();
				SetInteractionVisibilityState(state: true);
				AudioSource.Stop();
				if (_progressSubscribed)
				{
					_characterAction.ProgressBar.OnProgressChanged -= UpdateProgress;
					_progressSubscribed = false;
				}
			}
			_characterAction = null;
		}
	}

	private void SetWorkPaused(bool state)
	{
		Debug.LogFormat("Set work paused {0} on {1}", state, base.gameObject.name);
		_workPaused = state;
	}

	/// <summary>
	/// Asks the working character to stop, which comes back through BreakWork(CharacterAction).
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
		return SendCharacterToWork(StaticTagFinder.UnitsManager.SelectedCharacterAction);
	}

	private bool SendCharacterToWork(CharacterAction charAction)
	{
		Inventory inventory = StaticTagFinder.CommonInventory.Inventory;
		bool canStartWork = false;
		// A busy object or a busy character refuses new work without any speech.
		if (_interacting || charAction.IsInteractingWithObject)
		{
			return false;
		}
		// Extinguishing needs no resources; repairs need the remaining cost in the common
		// inventory.
		if (IsOnFire)
		{
			canStartWork = true;
		}
		else if (inventory.HaveEveryItemFromList(GetCostForRepair(), 1))
		{
			canStartWork = true;
		}
		if (canStartWork)
		{
			return charAction.GoToWork(Transform, this);
		}
		StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.RepairNoResources, SpeechType.Error), charAction.Character);
		return canStartWork;
	}

	/// <summary>
	/// Returns what is still missing for the next repair step: one stage for partial repair,
	/// otherwise the whole repair, minus what this object's Inventory already holds.
	/// </summary>
	private List<ItemInfo> GetCostForRepair()
	{
		List<ItemInfo> cost = new List<ItemInfo>();
		if (RepairComponent.PartialRepair)
		{
			List<ItemInfo> costForRepairOneStage = RepairComponent.GetCostForRepairOneStage(HealthPercent);
			for (int i = 0; i < costForRepairOneStage.Count; i++)
			{
				// Amounts are reduced on the new ItemInfo entries built here rather than on the
				// lists returned by RepairComponent.
				cost.Add(new ItemInfo(costForRepairOneStage[i]));
			}
		}
		else
		{
			List<ItemInfo> costForRepair = RepairComponent.GetCostForRepair(HealthPercent);
			for (int j = 0; j < costForRepair.Count; j++)
			{
				cost.Add(new ItemInfo(costForRepair[j]));
			}
		}
		// Walks backwards so RemoveAt does not skip entries. E.g. needing 10 wood while holding 4
		// leaves 6; holding 12 clamps to 0 and the entry is dropped.
		int index = cost.Count;
		while (index-- > 0)
		{
			int amountHeld = ((Inventory != null) ? Inventory.GetAmountOfItemsWithId(cost[index].Id) : 0);
			cost[index].Amount = Mathf.Clamp(cost[index].Amount - amountHeld, 0, int.MaxValue);
			if (cost[index].Amount == 0)
			{
				cost.RemoveAt(index);
			}
		}
		return cost;
	}

	public void InitData(RepairComponentData repairComponentData, Building building)
	{
		Building = building;
		RepairComponent = repairComponentData;
		_workType = WorkType.Repairing;
		// Starts true and turns false at the first interactive object that is not a RepairObject;
		// an empty list keeps it true.
		_haveOnlyRepairComponent = true;
		for (int i = 0; i < Building.InteractiveObjects.Count; i++)
		{
			if (!(Building.InteractiveObjects[i] is RepairObject))
			{
				_haveOnlyRepairComponent = false;
				break;
			}
		}
		// Work is done at the model's simple workpoint when it has one, else at the model's own
		// transform.
		if (Building.BuildingModel.GetSimpleWorkpoint != null)
		{
			_transform = Building.BuildingModel.GetSimpleWorkpoint;
			WorkPoint = Building.BuildingModel.GetSimpleWorkpoint;
		}
		else
		{
			_transform = Building.BuildingModel.transform;
			WorkPoint = Building.BuildingModel.transform;
		}
		WorkPoints = Building.BuildingModel.WorkPoints;
		if (RepairableBuilding == null)
		{
			ResetNewBuildingQuaternion = true;
		}
		if (AudioSource == null)
		{
			AudioSource = base.gameObject.AddComponent<AudioSource>();
			AudioSource.clip = StaticTagFinder.GlobalSoundList.BuildingIdleSound;
		}
		CanBeAttackedByEnemy = RepairComponent.CanBeAttacked;
		// Example: DamageAtStart with StartHealthPercent 40 and MaxHealth 500 gives Health 200.
		Health = (RepairComponent.DamageAtStart ? (RepairComponent.StartHealthPercent / 100f * MaxHealth) : MaxHealth);
		Progress = 0f;
		// Passing the current percentage puts the building in its damaged or healthy state and
		// creates the repair UI when needed.
		UpdateHealthPercent(HealthPercent);
		TryRegisterBuilding();
	}

	public override void SetBuildingRepaired()
	{
		Health = MaxHealth;
		IsDestroyed = false;
		if (RepairComponent.ChangeModel)
		{
			// Swaps back to the building's normal model, undoing the repair model set in
			// SetBuildingDestroyed.
			Building.ChangeModel(Building.ModelPath, Building.transform, this);
		}
		else
		{
			// Without a damaged model the building was hidden; repaired, it shows again.
			base.gameObject.SetActive(value: true);
		}
		_uiInteractionPanel.RebuildRepairButtons(Building, this);
		_uiInteractionPanel.InstantCollapseButtons();
		// Every interactive object on the building, this one included, is told so it can return to
		// work.
		for (int i = 0; i < Building.InteractiveObjects.Count; i++)
		{
			Building.InteractiveObjects[i].OnBuildingRepaired();
		}
	}

	public override void UpdateHealthPercent(float value)
	{
		// Any health below 100% counts as destroyed for repair purposes; HealthPercent is read
		// after Health is set here.
		Health = value / 100f * MaxHealth;
		if (Health <= 0f)
		{
			// At zero health the building is destroyed and any running work is stopped.
			SetBuildingDestroyed();
			BreakWork();
		}
		else if (RepairComponent != null && HealthPercent < 100f)
		{
			if (!IsDestroyed)
			{
				SetBuildingDestroyed();
			}
		}
		else if (IsDestroyed && HealthPercent >= 100f)
		{
			// Leaving the damaged state happens only once health reaches 100%, e.g. after
			// FinishRepairing.
			SetBuildingRepaired();
		}
		if (_uiRepair != null)
		{
			_uiRepair.RefreshHealthBar();
			UpdateRepairButton();
		}
		if (Building != null)
		{
			// Keeps the to-do list in step with each health change.
			StaticTagFinder.TodoManager.OnBuildingHealthChanged(Building.BuildingId);
		}
		UpdateBreakActionButtonActiveState();
	}

	public override void SetBuildingDestroyed()
	{
		Debug.Log("SetBuildingDestroyed " + GetInstanceID());
		IsDestroyed = true;
		if (RepairComponent != null && RepairComponent.ChangeModel)
		{
			Building.ChangeModel(RepairComponent.RepairModelPath, Building.transform, this);
		}
		else
		{
			// Without a repair model the building object is hidden while damaged.
			base.gameObject.SetActive(value: false);
		}
		if (Building != null)
		{
			for (int i = 0; i < Building.InteractiveObjects.Count; i++)
			{
				InteractiveObjectBase interactiveObjectBase = Building.InteractiveObjects[i];
				// The other interactive objects are hidden so only the repair action remains
				// available.
				if (interactiveObjectBase != this)
				{
					interactiveObjectBase.IsHidden = true;
					interactiveObjectBase.OnBuildingDestroyed();
				}
			}
			// The model may have just changed, so the workpoint is picked again from the current
			// model.
			if (Building.BuildingModel.GetSimpleWorkpoint != null)
			{
				_transform = Building.BuildingModel.GetSimpleWorkpoint;
				WorkPoint = Building.BuildingModel.GetSimpleWorkpoint;
			}
			else
			{
				_transform = Building.BuildingModel.transform;
				WorkPoint = Building.BuildingModel.transform;
			}
			WorkPoints = Building.BuildingModel.WorkPoints;
		}
		if (_uiInteractionPanel != null)
		{
			_uiInteractionPanel.RebuildRepairButtons(Building, this);
		}
		// The repair UI is created on first damage only and reused afterwards.
		if (_uiRepair == null)
		{
			_uiRepair = UiManager.Instance.CreateUiRepair(GetInstanceID(), this);
			Progress = 0f;
		}
		SetRepairObjectState(RepairObjectState.Repair);
	}

	private void StartFireExtinguishing()
	{
		float charactersGivenBonus = _characterAction.Character.CharacterPerksModifier.BulidingRepairingSpeedMultiplier;
		// Extinguishing takes a fixed time and does not depend on how damaged the building is.
		float time = 5f;
		_characterAction.StartWork(new Work(WorkType.Repairing, 0f, time, 1, CharacterInterruptableActivityType.Gathering, infinityWork: false, showBar: true, showCounter: false, interruptable: false, showProgress: true, forceBlockMovement: true, CharacterEmotionActivityType.NONE, charactersGivenBonus));
		_extinguishingFire = true;
		_uiRepair.RefreshHealthBar();
	}

	private void StartDefaultRepairing()
	{
		float charactersGivenBonus = _characterAction.Character.CharacterPerksModifier.BulidingRepairingSpeedMultiplier;
		SetWorkPaused(state: false);
		float repairTime = Castle.GameMinutesToRealTime(RepairComponent.RepairTime);
		// Starting at Progress * repairTime lets a paused repair continue where it stopped, e.g.
		// Progress 0.25 of 60 s resumes at 15 s.
		_characterAction.StartWork(new Work(WorkType.Repairing, Progress * repairTime, repairTime, 1, CharacterInterruptableActivityType.Gathering, infinityWork: false, showBar: false, showCounter: false, interruptable: false, showProgress: true, forceBlockMovement: true, CharacterEmotionActivityType.NONE, charactersGivenBonus, InteractiveData != null ? InteractiveData.EnableAcceleration : false));
		if (!AudioSource.isPlaying)
		{
			if (AudioSource.clip != StaticTagFinder.GlobalSoundList.BuildingIdleSound)
			{
				AudioSource.clip = StaticTagFinder.GlobalSoundList.BuildingIdleSound;
			}
			AudioSource.Play();
		}
		// Since GetCostForRepair subtracts what this object already holds, a resumed repair only
		// moves the shortfall.
		MoveItemsToObjectInventory(GetCostForRepair());
	}

	private void StartPartialRepairing()
	{
		// A stage adds MinimumRepairSize percent of health, cut to what is left: at 90% with size
		// 20 the stage is 10%, so it takes a tenth of the full repair time.
		float stageSize = RepairComponent.MinimumRepairSize;
		if (HealthPercent + RepairComponent.MinimumRepairSize > 100f)
		{
			stageSize = 100f - HealthPercent;
		}
		float stageTime = stageSize / 100f * Castle.GameMinutesToRealTime(RepairComponent.RepairTime);
		_characterAction.StartWork(new Work(WorkType.Repairing, Progress * stageTime, stageTime, 1000, CharacterInterruptableActivityType.Gathering, infinityWork: false, showBar: false, showCounter: false, interruptable: false, showProgress: true, forceBlockMovement: true, CharacterEmotionActivityType.NONE, 1f, InteractiveData != null ? InteractiveData.EnableAcceleration : false));
		if (!AudioSource.isPlaying)
		{
			if (AudioSource.clip != StaticTagFinder.GlobalSoundList.BuildingIdleSound)
			{
				AudioSource.clip = StaticTagFinder.GlobalSoundList.BuildingIdleSound;
			}
			AudioSource.Play();
		}
		MoveItemsToObjectInventory(GetCostForRepair());
	}

	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		if (!_interacting)
		{
			_characterAction = characterAction;
			// Extinguishing uses its own bar, so only repairs feed Progress.
			if (!IsOnFire && !_progressSubscribed)
			{
				_characterAction.ProgressBar.OnProgressChanged += UpdateProgress;
				_progressSubscribed = true;
			}
			_interacting = true;
			if (IsOnFire)
			{
				StartFireExtinguishing();
			}
			else if (RepairComponent.PartialRepair)
			{
				StartPartialRepairing();
			}
			else
			{
				StartDefaultRepairing();
			}
			UpdateRepairButton();
			_uiRepairButton.HideTooltip();
			UpdateBreakActionButtonActiveState();
			_uiRepair.SetBarCutterActive(state: true);
			return true;
		}
		return false;
	}

	public void HideRepairUiInDemo()
	{
		if (_uiRepair != null)
		{
			_uiRepair.transform.GetChild(0).gameObject.SetActive(value: false);
		}
	}

	private void UpdateProgress(float value)
	{
		Progress = value;
	}

	/// <summary>
	/// Counts the stages needed to heal the missing health, rounding up: 40% missing with size 20
	/// gives 2, 30% missing gives (30 + 20) / 20 = 2.5, truncated to 2.
	/// </summary>
	private int GetTicks()
	{
		if (MissingHealthInPercent % RepairComponent.MinimumRepairSize == 0f)
		{
			return (int)MissingHealthInPercent / RepairComponent.MinimumRepairSize;
		}
		return (int)((MissingHealthInPercent + RepairComponent.MinimumRepairSize) / RepairComponent.MinimumRepairSize);
	}

	/// <summary>
	/// Moves the reserved resources out of the inventory used in the current mode into this
	/// object's Inventory.
	/// </summary>
	private void MoveItemsToObjectInventory(List<ItemInfo> items)
	{
		StaticTagFinder.InventoryManager.GetProperInventoryForActualMode().MoveItemsToAnotherInventory(items, Inventory);
	}

	private void GetBackObjectItems()
	{
		if (Inventory != null && Inventory.Items.Count > 0)
		{
			StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(Inventory, StaticTagFinder.CommonInventory.Inventory);
		}
	}

	public override void FinishOneTick(CharacterAction characterAction)
	{
		// An extinguish tick is ignored here; it ends in FinishWork instead.
		if (!_extinguishingFire)
		{
			if (RepairComponent.PartialRepair)
			{
				RepairOneStageOfBuilding();
			}
			else
			{
				FinishRepairing();
			}
		}
	}

	private void FinishRepairing()
	{
		// The reserved resources are consumed by the repair.
		Inventory.Items.Clear();
		UpdateHealthPercent(100f);
	}

	public void SetRepairButton(UiInteractionItemTooltipButton button)
	{
		_uiRepairButton = button;
		RefreshRepairObjectState();
	}

	/// <summary>
	/// The first call only looks up the button from the panel; the cost tooltip is filled on the
	/// next call.
	/// </summary>
	public void UpdateRepairButton()
	{
		if (_uiRepairButton == null && _uiInteractionPanel != null)
		{
			_uiRepairButton = (UiInteractionItemTooltipButton)_uiInteractionPanel.GetObjectButton(this);
		}
		else if (_uiRepairButton != null)
		{
			_uiRepairButton.SetTooltipData(IsOnFire ? new List<ItemInfo>() : GetCostForRepair());
			if (_uiInteractionPanel != null)
			{
				_uiInteractionPanel.transform.SetAsLastSibling();
			}
		}
		if (_uiRepair != null)
		{
			// Keeps the repair UI following the button position.
			_uiRepair.StickToObject.ObjectToFollow = base.GetButtonPlaceAndSetIfNeeded;
		}
	}

	private void RepairOneStageOfBuilding()
	{
		Progress = 0f;
		// Consumes this stage's resources before raising health by one stage.
		Inventory.Items.Clear();
		UpdateHealthPercent(HealthPercent + RepairComponent.MinimumRepairSize);
		// Continues straight into the next stage while the building is still damaged and the
		// common inventory covers it.
		if (HealthPercent < 100f && StaticTagFinder.CommonInventory.Inventory.HaveEveryItemFromList(GetCostForRepair(), 1))
		{
			StartPartialRepairing();
			return;
		}
		if (HealthPercent < 100f)
		{
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.PartialRepairFinished, SpeechType.Information), _characterAction.Character);
		}
		// Ends the work once health is full or resources ran out.
		_characterAction.BreakWork();
	}

	public override void FinishWork(CharacterAction characterAction)
	{
		// Read before BreakWork, which clears the flag.
		bool extinguishingFire = _extinguishingFire;
		characterAction.BreakWork();
		Progress = 0f;
		if (extinguishingFire)
		{
			StopFire();
		}
		else
		{
			AudioSource.PlayOneShot(StaticTagFinder.GlobalSoundList.TemporaryObjectsBuildingSound);
		}
	}

	public override void SetInteractionVisibilityState(bool state)
	{
		// Conditions below force the interaction hidden; a change is only pushed to the panel when
		// the result differs from _isVisible.
		if (_haveOnlyRepairComponent && HealthPercent >= 100f)
		{
			state = false;
		}
		if (_uiInteractionPanel != null && _uiInteractionPanel.IsHiddenByNode)
		{
			state = false;
		}
		if (_interacting)
		{
			state = false;
		}
		if (state != _isVisible)
		{
			_isVisible = state;
			MadeOnInteractionVisibilityStateChange();
			if (_uiInteractionPanel != null)
			{
				_uiInteractionPanel.OnActivityStateChange(_isVisible);
				if (_uiRepair != null)
				{
					_uiRepair.RefreshHealthBar();
				}
			}
		}
	}

	protected override void OnNodeActivated(TriggerEffectType effectType, int index)
	{
		// When PetsManager.IsPtaki holds and the building's interactive data id equals
		// PetsManager.WoodpeckerId, node activation is ignored.
		if (PetsManager.IsPtaki && Building != null && Building.InteractiveData != null && Building.InteractiveData.Id == PetsManager.WoodpeckerId)
		{
			return;
		}
		base.OnNodeActivated(effectType, index);
	}

	public override void SetInteractionPanelRefAndButtonVisibility(UiInteractionPanel uiInteractionPanel)
	{
		_uiInteractionPanel = uiInteractionPanel;
		if (_uiRepair != null)
		{
			_uiRepair.RefreshHealthBar();
			UpdateRepairButton();
		}
		MadeOnInteractionVisibilityStateChange();
	}

	/// <summary>
	/// The health bar shows only while the building is damaged, the panel is not hidden by a node
	/// and no fire is being put out.
	/// </summary>
	public bool CanHealthBarBeVisible()
	{
		if (_extinguishingFire)
		{
			return false;
		}
		if (_uiInteractionPanel != null && _uiInteractionPanel.IsHiddenByNode)
		{
			return false;
		}
		if (IsDestroyed)
		{
			return true;
		}
		return false;
	}

	private void UpdateFire()
	{
		if (IsOnFire && !(HealthPercent <= 0f) && !_extinguishingFire)
		{
			// Health is clamped at 1% below, so a fire then burns for 120 more minutes before the
			// building is lost.
			if (HealthPercent <= 1f)
			{
				_minutesWithAfterFire++;
				if (_minutesWithAfterFire >= 120)
				{
					SetBuildingBurned();
				}
			}
			else
			{
				int burnMinutes = 240;
				// 99% spread over 240 minutes is 0.4125% per minute, so a fire at 100% reaches 1%
				// after 240 minutes.
				float newHealthPercent = HealthPercent - 99f / burnMinutes;
				newHealthPercent = Mathf.Clamp(newHealthPercent, 1f, 100f);
				UpdateHealthPercent(newHealthPercent);
			}
		}
	}

	private void SetBuildingBurned()
	{
		UnregisterFire();
		InitPile();
		Object.Destroy(base.gameObject);
	}

	private void InitPile()
	{
		// Guards against leaving two piles when the building is removed from more than one path.
		if (_pileInited)
		{
			return;
		}
		List<RandomValue> lootItems = new List<RandomValue>();
		// The pile holds the building's total repair cost as loot.
		List<ItemInfo> totalCost = RepairComponent.GetTotalCost();
		for (int i = 0; i < totalCost.Count; i++)
		{
			lootItems.Add(new RandomValue(totalCost[i]));
		}
		PileBaseData data = new PileBaseData
		{
			ShowModelAtStart = true,
			ModelId = 7,
			Position = base.transform.position.ToSiegeVector3(),
			Scale = new SiegeVector3(0.2f, 0.2f, 0.2f),
			EnableAcceleration = false,
			AlreadyLooted = false,
			ShowButtonAtStart = true,
			Items = lootItems,
			LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
		};
		PileObject pileObject = StaticTagFinder.IODatabase.InstantiatePile(data, null, true, PileType.DestroyedBuilding);
		StaticTagFinder.IODatabase.RegisterPileToSaveSystem(pileObject);
		_pileInited = true;
	}

	public void RestoreValues(RepairComponentDataSaveGameRow row)
	{
		UpdateHealthPercent(row.StartHealthPercent);
		if (_uiRepair == null)
		{
			_uiRepair = UiManager.Instance.CreateUiRepair(GetInstanceID(), this);
		}
		Progress = row.Progress;
		// Saved progress is restored as a paused repair so it can be resumed or cancelled.
		if (Progress > 0f)
		{
			SetWorkPaused(state: true);
		}
		UpdateBreakActionButtonActiveState();
		if (row.Inventory != null)
		{
			TryInitInventory();
			Inventory.SetInventory(row.Inventory);
		}
		_repairObjectState = (row.DamageAtStart ? RepairObjectState.Repair : RepairObjectState.None);
		if (_repairObjectState == RepairObjectState.Repair)
		{
			// The panel is not ready during load, so the repair buttons are rebuilt once the
			// building runs its post-load actions.
			Building.PostLoadAction += RebuildButtonsAfterBuldingInitialized;
		}
	}

	private void RebuildButtonsAfterBuldingInitialized()
	{
		_uiInteractionPanel.RebuildRepairButtons(Building, this);
		UpdateRepairButton();
		RefreshRepairObjectState();
		// Unsubscribes itself so the rebuild runs only once.
		Building.PostLoadAction -= RebuildButtonsAfterBuldingInitialized;
	}

	private void UpdateBreakActionButtonActiveState()
	{
		if (_uiRepair != null)
		{
			// The cancel button is shown while work runs or a paused repair holds progress.
			if (_interacting || WorkPaused)
			{
				_uiRepair.BreakActionButtonSetActive(state: true);
			}
			else
			{
				_uiRepair.BreakActionButtonSetActive(state: false);
			}
		}
	}
}
