/*
 * Drives one player character's moment-to-moment behaviour: walking and running, reaching and
 * starting interactions with objects, breaking and finishing work, consuming items, hiding the
 * character while away, and choosing speech lines. The WorkType property is the hub of this
 * behaviour: each assignment goes through OnWorkTypeChanged, which sets animator movement or
 * activity states, raises the static moving-state event and adjusts stopping distance. A typical
 * flow is GoToWork setting TargetInteractive and moving the agent, then TryInteractWithObject
 * (called directly or from the polling coroutine) calling StartInteractionWithObject once in
 * range. BreakWork or FinishWork ends the interaction. A static flag shared by all characters
 * spaces out interaction starts across the whole party.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Per-frame work runs through UpdateTick, which the load balancer calls after Awake registers this
/// component, instead of through a Unity Update method.
/// </summary>
public class CharacterAction : MonoBehaviour, ILoadBalancerTick, ILoadBalancer
{
	public GameObject SelectionIndicator;
	public AudioSource InteractionAudioSource;
	public NavMeshAgent NavMeshAgent;
	public Character Character;
	public CharacterEquipmentOld Equipment;
	public CapsuleCollider CapsuleCollider;
	public MecanimController MecanimController;
	public CharacterProgressBar ProgressBar;
	public SleepingObject SleepOnGround;
	public FightingObject FightingObject;
	public EatingObject EatingObject;
	/// <summary>
	/// Object the character is heading to or working on; null means no current job. BreakWork,
	/// Follow and the interaction coroutine all read it, so clearing it ends following and
	/// interaction attempts.
	/// </summary>
	public IInteractiveObject TargetInteractive;
	public object CustomActionValue;
	/// <summary>
	/// True only while the target's StartInteraction has accepted this character; it stops
	/// TryInteractWithObject from starting the same interaction twice.
	/// </summary>
	public bool IsInteractingWithObject;
	/// <summary>
	/// Action index passed to StartInteraction; BreakWork resets it to 0.
	/// </summary>
	public int ActionNumberChoosen;
	public CharacterStateType TargetMovementSpeed;
	public event System.Action<IInteractiveObject> OnWorkBreak;
	public float MinutesSleeptToday;
	public int HoursSleptToday;
	public bool CanRunAtScavenge;
	public Inventory TakenItemFromInventory
	{
		get;
		set;
	}
	public Item TakenItemForEatingPlace
	{
		get;
		set;
	}
	public Item ItemUsingForDemolish
	{
		get;
		set;
	}
	public WorkType WorkType
	{
		get
		{
			return this._workType;
		}
		// OnWorkTypeChanged runs before the backing field changes, so inside that handler WorkType
		// still returns the previous value. The state-changed notification fires last, after the
		// new value is stored.
		set
		{
			this.OnWorkTypeChanged(value);
			this._workType = value;
			this.Character.CallOnCharacterStateChanged();
		}
	}
	public bool IsSleeping
	{
		// During night choices the answer comes from the night-job picked in the UI (bed or ground
		// both count), because WorkType is not used for that decision then; in other modes only
		// WorkType.Sleeping counts.
		get
		{
			bool result;
			if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.NightChoices))
			{
				NightJob selectedNightJobForCharacter = StaticTagFinder.WindowsManager.UiWindowNightChoices.GetSelectedNightJobForCharacter(this.Character);
				result = (selectedNightJobForCharacter == NightJob.SleepInBed || selectedNightJobForCharacter == NightJob.SleepOnGround);
			}
			else
			{
				result = (this.WorkType == WorkType.Sleeping);
			}
			return result;
		}
	}
	/// <summary>
	/// Raised from OnWorkTypeChanged whenever WorkType becomes None, Walking or Running, with the
	/// matching animator movement state.
	/// </summary>
	public static event CharacterAction.CharacterMovingEventHandler OnCharacterChangeMovingStateType;
	private void Awake()
	{
		this.AddLoadBalancerTick();
	}
	/// <summary>
	/// Registration is skipped in the editor. The new-day hook runs at very low priority and clears
	/// daily sickness and arrow flags. The night hook runs at very high priority and stops the
	/// agent by pointing its destination at the current position.
	/// </summary>
	private void Start()
	{
		if (SiegeEditorMainController.IsEditor)
		{
			return;
		}
		CoreLoop.Instance.RegisterNewDayAction(SafeActionPiorities.VeryLow, new Action(this.OnDayStart));
		CoreLoop.Instance.RegisterNightAction(SafeActionPiorities.VeryHigh, new Action(this.ResetNavmeshDestination));
	}
	/// <summary>
	/// The shared interaction flag is cleared first, even in the editor, so a character destroyed
	/// mid-start cannot leave every other character waiting. Unregistering is skipped when the core
	/// loop is already gone.
	/// </summary>
	private void OnDestroy()
	{
		CharacterAction._anyInteractionStarting = false;
		if (SiegeEditorMainController.IsEditor)
		{
			return;
		}
		if (CoreLoop.Instance == null)
		{
			return;
		}
		this.RemoveLoadBalancerTick();
		CoreLoop.Instance.UnregisterNewDayAction(new Action(this.OnDayStart));
		CoreLoop.Instance.UnregisterNightAction(new Action(this.ResetNavmeshDestination));
	}
	/// <summary>
	/// Cancel only applies to the currently selected character and not while the system has stopped
	/// time; the destination is then set to the current position so the agent halts. Next, idle and
	/// walking or running states follow the agent. A remaining path beyond stopping distance turns
	/// None into Walking, and arrival turns Walking or Running back into None. pathPending is
	/// checked so a path still being computed does not count as arrival.
	/// </summary>
	public void UpdateTick()
	{
		if (SiegeInput.GetKeyUp(SiegeKeyCode.CancelAction) && !TimeController.IsTimeStoppedBySystem() && StaticTagFinder.UnitsManager.SelectedCharacterAction == this)
		{
			this.BreakWork();
			NavmeshController.SetDestinationIfDifferent(base.transform.position, this.NavMeshAgent);
		}
		if (this.WorkType == WorkType.None)
		{
			if (this.NavMeshAgent.hasPath && this.NavMeshAgent.remainingDistance > this.NavMeshAgent.stoppingDistance)
			{
				this.WorkType = WorkType.Walking;
			}
		}
		else if (this.WorkType == WorkType.Walking || this.WorkType == WorkType.Running)
		{
			if (!this.NavMeshAgent.pathPending && this.NavMeshAgent.remainingDistance <= this.NavMeshAgent.stoppingDistance)
			{
				this.WorkType = WorkType.None;
			}
		}
		// Speed is recomputed every tick from the animator's speed times the perk multiplier, so
		// the agent keeps pace with the animation; for example 3.0 times 1.2 gives 3.6.
		this.NavMeshAgent.speed = this.MecanimController.SpeedFromAnimator * this.Character.CharacterPerksModifier.MovementSpeedMultiplier;
	}
	/// <summary>
	/// Uses the first item of id 505 in the equipment with a positive amount and hands it to the
	/// eating object; returns false if none has any amount.
	/// </summary>
	private bool TryDrinkWater()
	{
		List<Item> allItemOfId = this.Character.Equipment.GetAllItemOfId(505);
		for (int i = 0; i < allItemOfId.Count; i++)
		{
			if (allItemOfId[i].Amount > 0)
			{
				this.EatingObject.StartEatItem(this, allItemOfId[i], null);
				return true;
			}
		}
		return false;
	}
	private void OnDayStart()
	{
		this.Character.NewDisease = false;
		this.Character.HittedByArrowToday = false;
	}
	public void ForceSprint()
	{
		this.CheckMovementSpeed(true);
	}
	/// <summary>
	/// Does nothing when the destination is already within stopping distance. Holding Left Shift or
	/// being unable to run always means walking. During scavenging with aggro on, sprinting is
	/// forced. Otherwise running needs a forced sprint or a movement double-click.
	/// </summary>
	public void CheckMovementSpeed(bool forceSprint = false)
	{
		if (Vector3.Distance(base.transform.position, this.NavMeshAgent.destination) > this.NavMeshAgent.stoppingDistance)
		{
			bool canRun = this.CanRun();
			if (!canRun || Input.GetKey(KeyCode.LeftShift))
			{
				this.WorkType = WorkType.Walking;
			}
			else
			{
				if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) && StaticTagFinder.ScavengeAggroController.IsAggroOn)
				{
					forceSprint = true;
				}
				if (forceSprint && canRun)
				{
					this.WorkType = WorkType.Running;
				}
				else if (StaticTagFinder.MouseController.IsMovementDoubleClick && canRun)
				{
					this.WorkType = WorkType.Running;
				}
				else
				{
					this.WorkType = WorkType.Walking;
				}
			}
		}
	}
	/// <summary>
	/// With no statistic at a critical level the character can always run. With a critical
	/// statistic, scavenging defers to CanRunAtScavenge, and every other mode returns false.
	/// </summary>
	public bool CanRun()
	{
		bool isScavenge = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE);
		bool hasCriticalStatistic = this.Character.Statistics.IsAnyStatisticOnCriticalLevel(true);
		bool result;
		if (!hasCriticalStatistic)
		{
			result = true;
		}
		else if (isScavenge)
		{
			result = this.CanRunAtScavenge;
		}
		else
		{
			result = !hasCriticalStatistic;
		}
		return result;
	}
	public void Select()
	{
		StaticTagFinder.UnitsManager.TryToSelectUnit(this.Character, true);
	}
	/// <summary>
	/// Rebuilds the shared list on each call with hunger, fatigue, hit points, health and morale
	/// statistics in that order.
	/// </summary>
	public List<Statistics> GetPersonalSituations()
	{
		this._situationsWithMetConditions = new List<Statistics>
		{
			this.Character.Statistics.GetHungerStatistics(),
			this.Character.Statistics.GetFatigueStatistics(),
			this.Character.Statistics.GetHitPointsStatistics(),
			this.Character.Statistics.GetHealthStatistics(),
			this.Character.Statistics.GetMoraleStatistics()
		};
		if (this._situationsWithMetConditions.Count == 0)
		{
			this._situationsWithMetConditions.Add(Statistics.None);
		}
		return this._situationsWithMetConditions;
	}
	/// <summary>
	/// Order matters. Speech is silenced and the fog-of-war target, collider and model are
	/// disabled. Work is broken while the agent can still reset its path, and only then is the
	/// agent warped to the fixed expedition position. offset is subtracted from x and z, so offset
	/// 2 places the character at (x-2, y, z-2). The destination is reset to the new spot so the
	/// agent does not walk back.
	/// </summary>
	public void SetCharacterInvisible(float offset = 0f)
	{
		StaticTagFinder.UiSpeechBubbleManager.CharacterCanNoLongerSpeak(this.Character.Speech);
		this.Character.FowTarget.enabled = false;
		this.CapsuleCollider.enabled = false;
		this.MecanimController.gameObject.SetActive(false);
		this.BreakWork();
		Vector3 expeditionPosition = new Vector3(this._onExpeditionPosition.x - offset, this._onExpeditionPosition.y, this._onExpeditionPosition.z - offset);
		this.NavMeshAgent.Warp(expeditionPosition);
		NavmeshController.SetDestinationIfDifferent(base.transform.position, this.NavMeshAgent);
		StaticTagFinder.CastleCollider.AssignToCastle(this.Character);
		this.Character.CallOnCharacterStateChanged();
	}
	/// <summary>
	/// Reverses SetCharacterInvisible and also moves everything in the backpack into the common
	/// inventory. If the character was selected while hidden, selection is restored.
	/// </summary>
	public void SetCharacterVisible()
	{
		this.Character.FowTarget.enabled = true;
		this.CapsuleCollider.enabled = true;
		this.MecanimController.gameObject.SetActive(true);
		this.Character.CallOnCharacterStateChanged();
		StaticTagFinder.CommonInventory.TakeAllItemsFromBackpack(this.Equipment);
		if (this.Character.WasSelectedInactive)
		{
			this.Character.WasSelectedInactive = false;
			StaticTagFinder.UnitsManager.TryToSelectUnit(this.Character, true);
		}
	}
	/// <summary>
	/// When removal is requested, the item must still exist in its inventory, otherwise nothing
	/// happens and false is returned. Hunger is raised by the feed value times the perk multiplier,
	/// and one comment line is chosen with the sickness warning taking priority. Sickness then
	/// rolls Random.Range(0, 100), which gives 0 to 99. A SickChance of 30 therefore succeeds on 30
	/// of 100 rolls, and never if the character already caught a new disease today. The item is not
	/// removed here; ConsumeItem does that.
	/// </summary>
	private bool EatItem(Item whatToEat, bool removeItemAfterUse = true)
	{
		Inventory inInventory = whatToEat.InInventory;
		bool result;
		if (removeItemAfterUse && !inInventory.HaveAnyItemOfId(whatToEat.Id, new int[0]))
		{
			Debug.LogWarning("You don't have this item in your backpack");
			result = false;
		}
		else
		{
			ItemComponentBase item;
			if (whatToEat.HasComponent(ItemComponentType.Food, out item))
			{
				ItemComponentFood itemComponentFood = (ItemComponentFood)item;
				float hungerFulfillMultiplier = this.Character.CharacterPerksModifier.HungerFulfillMultiplier;
				this.Character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Hunger, itemComponentFood.FeedValue * hungerFulfillMultiplier), false, 1f, false);
				if (whatToEat.HasComponent(ItemComponentType.AddSicnkess, out item))
				{
					ItemComponentAddSickness itemComponentAddSickness = (ItemComponentAddSickness)item;
					if (itemComponentAddSickness.SickChance > 0f)
					{
						StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.NotEdible, SpeechType.Information), this.Character, null);
					}
				}
				else if (this.Character.Statistics.Hunger >= 100)
				{
					StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.FullHunger, SpeechType.Information), this.Character, null);
				}
				else if (itemComponentFood.FeedValue <= 10f)
				{
					StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.WontFillHunger, SpeechType.Information), this.Character, null);
				}
				else if (this.Character.Statistics.Hunger < 100)
				{
					StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.NotFullHunger, SpeechType.Information), this.Character, null);
				}
				if (whatToEat.HasComponent(ItemComponentType.AddSicnkess, out item))
				{
					ItemComponentAddSickness itemComponentAddSickness = (ItemComponentAddSickness)item;
					if (itemComponentAddSickness.SickChance > UnityEngine.Random.Range(0, 100) && !this.Character.NewDisease)
					{
						this.Character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Health, EventConstants.NewDisease), false, 1f, false);
						this.Character.NewDisease = true;
						StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.SickDefault, null, this.Character, null, 0f);
					}
				}
				result = true;
			}
			else
			{
				Debug.LogError("podałeś zły item do zjedzenia!");
				result = false;
			}
		}
		return result;
	}
	/// <summary>
	/// Thirst is raised by the drink's regen value. Drinks with a sickness component always trigger
	/// the unhealthy-drink line and roll for disease the same way EatItem does, through
	/// MakeCharacterSick.
	/// </summary>
	private bool DrinkItem(Item whatToDrink, bool removeItemAfterUse = true)
	{
		ItemComponentBase item;
		bool result;
		if (whatToDrink.HasComponent(ItemComponentType.Drink, out item))
		{
			ItemComponentDrink itemComponentDrink = (ItemComponentDrink)item;
			this.Character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Thirst, itemComponentDrink.ThirstRegen), false, 1f, false);
			if (whatToDrink.HasComponent(ItemComponentType.AddSicnkess, out item))
			{
				ItemComponentAddSickness itemComponentAddSickness = (ItemComponentAddSickness)item;
				StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.NotHealthyDrink, SpeechType.Information), this.Character, null);
				if (itemComponentAddSickness.SickChance > UnityEngine.Random.Range(0, 100) && !this.Character.NewDisease)
				{
					this.MakeCharacterSick(whatToDrink);
				}
			}
			else
			{
				StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.HealthyDrink, SpeechType.Information), this.Character, null);
			}
			result = true;
		}
		else
		{
			Debug.LogError("podałeś zły item do wypicia!");
			result = false;
		}
		return result;
	}
	/// <summary>
	/// Lowers health by the new-disease amount and marks today's disease so later rolls are
	/// skipped. The notification is only raised when a source item is given.
	/// </summary>
	private void MakeCharacterSick(Item whatToDrink = null)
	{
		this.Character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Health, EventConstants.NewDisease), false, 1f, false);
		this.Character.NewDisease = true;
		if (whatToDrink != null)
		{
			StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.SickDefault, this.Character.transform, this.Character, null, 0f);
		}
	}
	/// <summary>
	/// Heal items do not change statistics here; they record the item id in HealItemsApplied once,
	/// and duplicates are ignored. GenerateSpeechOnTryToUseItem later checks that list to explain
	/// why an item cannot be reused.
	/// </summary>
	private bool ApplyHealItem(Item item, bool removeItemAfterUse = true)
	{
		Inventory inInventory = item.InInventory;
		bool result;
		if (removeItemAfterUse && !inInventory.HaveAnyItemOfId(item.Id, new int[0]))
		{
			result = false;
		}
		else
		{
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.HopeInMedicines, SpeechType.Information), this.Character, null);
			if (!this.Character.HealItemsApplied.Contains(item.Id))
			{
				this.Character.HealItemsApplied.Add(item.Id);
			}
			result = true;
		}
		return result;
	}
	/// <summary>
	/// The agent is re-enabled first because StartInteractionWithObject disables it briefly. The
	/// remaining steps only run when there is a target. The end-work check reads TargetInteractive,
	/// so it must run before the target is cleared; with a fireplace crafting target the current
	/// WorkType is kept.
	/// </summary>
	public void BreakWork()
	{
		this.NavMeshAgent.enabled = true;
		if (this.TargetInteractive != null)
		{
			this.ProgressBar.BreakWork();
			this.IsInteractingWithObject = false;
			this.NavMeshAgent.ResetPath();
			this.TargetInteractive.BreakWork(this);
			if (this.OnWorkBreak != null)
			{
				this.OnWorkBreak(this.TargetInteractive);
			}
			bool shouldEndWorkType = this.CheckIfCharacterShouldEndCurrentWorkType();
			this.TargetInteractive = null;
			if (shouldEndWorkType)
			{
				this.WorkType = WorkType.None;
			}
			this.ActionNumberChoosen = 0;
		}
	}
	/// <summary>
	/// Only crafting at a fireplace building keeps the work type; any other target, or none,
	/// returns true.
	/// </summary>
	public bool CheckIfCharacterShouldEndCurrentWorkType()
	{
		CraftingObject craftingObject = this.TargetInteractive as CraftingObject;
		bool result;
		if (craftingObject != null && craftingObject.Building != null && craftingObject.Building.SpecialBuilding == SpecialBuilding.Fireplace)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}
	/// <summary>
	/// Unlike BreakWork, this leaves TargetInteractive set and lets the target's FinishWork decide
	/// what happens next.
	/// </summary>
	public void FinishWork()
	{
		if (this.TargetInteractive != null)
		{
			if (this.CheckIfCharacterShouldEndCurrentWorkType())
			{
				this.WorkType = WorkType.None;
			}
			this.TargetInteractive.FinishWork(this);
		}
	}
	public void FinishOneTickOfWork()
	{
		if (this.TargetInteractive != null)
		{
			this.TargetInteractive.FinishOneTick(this);
		}
	}
	/// <summary>
	/// An exception from the target's StartInteraction is logged and treated as a refusal, and the
	/// target is cleared. Success copies the target's work type and hides its interaction marker;
	/// refusal sets WorkType to None. The agent's path is cleared and it is disabled while the
	/// character turns toward the target. The look point uses the character's own height, so the
	/// turn is only around the vertical axis. The method returns whether the interaction started.
	/// </summary>
	public bool StartInteractionWithObject(int actionNumber = 0)
	{
		IInteractiveObject targetInteractive = this.TargetInteractive;
		if (targetInteractive != null)
		{
			Debug.Log(string.Format("{0} started interaction with {1} action: {2}", this.Character.NameTag, ((MonoBehaviour)targetInteractive).name, actionNumber));
			try
			{
				this.IsInteractingWithObject = targetInteractive.StartInteraction(this, actionNumber);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex, this);
				this.IsInteractingWithObject = false;
				this.TargetInteractive = null;
			}
			if (this.IsInteractingWithObject)
			{
				this.SetStartInteractionParameters();
			}
			else
			{
				this.StopCharacterBeforeInteracting();
			}
			this.NavMeshAgent.ResetPath();
			this.NavMeshAgent.enabled = false;
			this.MecanimController.RequestMovementState(CharacterStateType.Idle);
			this.Character.CallOnCharacterStateChanged();
			if (this.TargetInteractive != null)
			{
				Vector3 position = new Vector3(this.TargetInteractive.SimpleTransform.position.x, base.transform.position.y, this.TargetInteractive.SimpleTransform.position.z);
				base.transform.LookAt(position);
				Debug.Log(position);
			}
			this.NavMeshAgent.enabled = true;
		}
		else
		{
			Debug.LogWarning(string.Format("{0} tried to interact with object but object is null!", this.Character.NameTag));
		}
		return this.IsInteractingWithObject;
	}
	/// <summary>
	/// Refuses, with a sound, when the character is dead, or when the progress bar blocks movement
	/// for unfinished work unless the character is scavenging. A move is only issued when the
	/// target changes or the character is out of range. An unreachable target still gets a move
	/// order but is not stored as TargetInteractive. Switching targets breaks the old work first.
	/// The method returns true in every case that gets past the first check, even when the target
	/// was unreachable.
	/// </summary>
	public bool GoToWork(Transform workPoint, IInteractiveObject interactiveObj)
	{
		if (!this.Character.IsAlive || (this.ProgressBar.IsBlockingMoving && !this.ProgressBar.HasWorkEnded && !this.Character.IsScavenging))
		{
			StaticTagFinder.AudioController.PlayCantWorkSound();
			return false;
		}
		if (this.TargetInteractive != interactiveObj || !interactiveObj.IsInDistanceToInteractive(base.transform.position, workPoint.position))
		{
			NavMeshPath path;
			Vector3 targetDestination;
			if (StaticTagFinder.UnitsManager.CanTargetBeReached(workPoint.position, base.transform.position, out path, out targetDestination, true, !interactiveObj.HasWorkpoints, 5))
			{
				if (this.TargetInteractive != interactiveObj)
				{
					this.BreakWork();
				}
				StaticTagFinder.UnitsManager.MoveCharacter(workPoint.position, true, this, false, path);
				this.TargetInteractive = interactiveObj;
				if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE_NO_PAUSE))
				{
					this.ForceSprint();
				}
			}
			else
			{
				StaticTagFinder.UnitsManager.MoveCharacter(workPoint.position, false, this, false, path);
			}
		}
		// Lets an already in-range character start at once instead of waiting for the next
		// coroutine scan.
		this.TryInteractWithObject();
		return true;
	}
	/// <summary>
	/// Keeps a single polling coroutine per character; the stored handle is what
	/// TryStopInteractionCoroutine stops.
	/// </summary>
	public void TryStartInteractionCoroutine()
	{
		if (this._interactionCoroutine == null)
		{
			this._interactionCoroutine = base.StartCoroutine(this.LookForInteractionWithObject());
		}
	}
	public void TryStopInteractionCoroutine()
	{
		if (this._interactionCoroutine != null)
		{
			base.StopCoroutine(this._interactionCoroutine);
			this._interactionCoroutine = null;
		}
	}
	/// <summary>
	/// Assumes TargetInteractive is set, since its work type chooses the opening speech. An
	/// activity type of NONE leaves the animator state unchanged.
	/// </summary>
	public void StartWork(Work work, CharacterStateType newStateType = CharacterStateType.Interruptable)
	{
		this.ProgressBar.StartWork(work);
		if (work.ActivityType != CharacterInterruptableActivityType.NONE)
		{
			this.MecanimController.SetActivityStateWithActionType(work.ActivityType, newStateType);
		}
		this.MakeStartWorkSpeech(this.TargetInteractive.WorkType);
	}
	/// <summary>
	/// Polls for the rest of the character's life. After any character has begun an interaction,
	/// this loop waits the longer interaction delay and then clears the shared flag. That spacing
	/// means characters across the party start interactions one delay apart rather than on the same
	/// frame.
	/// </summary>
	private IEnumerator LookForInteractionWithObject()
	{
		while (this.Character.IsAlive)
		{
			if (CharacterAction._anyInteractionStarting)
			{
				yield return WaitConstants.InteractionDelayTime;
				CharacterAction._anyInteractionStarting = false;
			}
			else
			{
				yield return WaitConstants.InteractiveObjectScanTime;
			}
			this.TryInteractWithObject();
		}
		yield break;
	}
	/// <summary>
	/// Starts only for a playable character with a live target object, no interaction already
	/// running, no UI window open and no other start pending. Range is measured from the character
	/// to the agent's destination. The shared flag is set before starting so other characters'
	/// coroutines back off.
	/// </summary>
	private void TryInteractWithObject()
	{
		if (!this.Character.IsPlayable)
		{
			return;
		}
		if (this.TargetInteractive == null)
		{
			return;
		}
		if (this.IsInteractingWithObject)
		{
			return;
		}
		bool isAnyWindowOpen = StaticTagFinder.WindowsManager.IsAnyWindowOpen();
		if (this.InteractiveObjectExists() && !isAnyWindowOpen && !CharacterAction._anyInteractionStarting && this.TargetInteractive.IsInDistanceToInteractive(base.transform.position, this.NavMeshAgent.destination))
		{
			this.NavMeshAgent.ResetPath();
			CharacterAction._anyInteractionStarting = true;
			this.StartInteractionWithObject(this.ActionNumberChoosen);
		}
	}
	private void SetStartInteractionParameters()
	{
		this.WorkType = this.TargetInteractive.WorkType;
		this.TargetInteractive.SetInteractionVisibilityState(false);
	}
	/// <summary>
	/// Critical statistics give a 75 chance and interrupting ones 25; Random.Range(0, 101) yields 0
	/// to 100 inclusive, so 75 succeeds on 76 of 101 rolls and -1 can never succeed. Returning true
	/// tells MakeStartWorkSpeech to skip its normal line.
	/// </summary>
	private bool TryMakeStartWorkBadConditionSpeech()
	{
		List<BaseStats> criticalStates = this.Character.Statistics.GetCriticalStates(false);
		List<BaseStats> interruptingStates;
		this.Character.Statistics.IsAnyStatisticOnInterruptingState(out interruptingStates);
		int badConditionSpeechChance;
		if (criticalStates.Count > 0)
		{
			badConditionSpeechChance = 75;
		}
		else if (interruptingStates.Count > 0)
		{
			badConditionSpeechChance = 25;
		}
		else
		{
			badConditionSpeechChance = -1;
		}
		bool result;
		if (UnityEngine.Random.Range(0, 101) <= badConditionSpeechChance)
		{
			if (criticalStates.Count > 0)
			{
				this.MakeSpeechBasedOnStats(criticalStates.GetRandomObject<BaseStats>());
			}
			else if (interruptingStates.Count > 0)
			{
				this.MakeSpeechBasedOnStats(interruptingStates.GetRandomObject<BaseStats>());
			}
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
	private void StopCharacterBeforeInteracting()
	{
		this.WorkType = WorkType.None;
	}
	/// <summary>
	/// Casting to MonoBehaviour uses Unity's overloaded null check, so a target whose object has
	/// been destroyed counts as missing even though the reference is not null.
	/// </summary>
	private bool InteractiveObjectExists()
	{
		return (this.TargetInteractive as MonoBehaviour) != null;
	}
	/// <summary>
	/// The coroutine handle is not kept, so TryStopInteractionCoroutine cannot stop it; it ends
	/// when the target is cleared or an interaction starts.
	/// </summary>
	public void FollowObject(GameObject followedObject)
	{
		base.StartCoroutine(this.Follow(followedObject));
	}
	/// <summary>
	/// True when the character's position lies inside the hit-collider bounds of any dormitory
	/// building model.
	/// </summary>
	public bool IsInKeep()
	{
		List<DormitoryObject> dormitoryObjects = StaticTagFinder.InteractiveObjectManager.GetDormitoryObjects();
		int i = 0;
		while (i < dormitoryObjects.Count)
		{
			DormitoryBuildingModel dormitoryBuildingModel = dormitoryObjects[i].Building.BuildingModel as DormitoryBuildingModel;
			if (dormitoryBuildingModel.HitCollider.bounds.Contains(base.transform.position))
			{
				return true;
			}
			i++;
		}
		return false;
	}
	/// <summary>
	/// Food, drink and heal effects are checked separately, so an item with several components
	/// applies each of them. At most one unit is removed, and only when at least one effect
	/// succeeded. The inventory is captured before the effects run and refreshed afterwards when
	/// the item has one.
	/// </summary>
	public void ConsumeItem(Item item, bool removeAfterUse = true)
	{
		Inventory itemInventory = item.InInventory;
		bool anyEffectApplied = false;
		if (item.HasComponent(ItemComponentType.Food))
		{
			if (this.EatItem(item, removeAfterUse))
			{
				anyEffectApplied = true;
			}
		}
		if (item.HasComponent(ItemComponentType.Drink))
		{
			if (this.DrinkItem(item, removeAfterUse))
			{
				anyEffectApplied = true;
			}
		}
		if (item.HasComponent(ItemComponentType.HealWounds) || item.HasComponent(ItemComponentType.HealSickness))
		{
			if (this.ApplyHealItem(item, removeAfterUse))
			{
				anyEffectApplied = true;
			}
		}
		if (anyEffectApplied && removeAfterUse)
		{
			itemInventory.RemoveOneItem(item);
		}
		if (itemInventory != null)
		{
			itemInventory.Refresh();
		}
	}
	private IEnumerator Follow(GameObject followedObject)
	{
		while (this.TargetInteractive != null && !this.IsInteractingWithObject)
		{
			NavmeshController.SetDestinationIfDifferent(followedObject.transform.position, this.NavMeshAgent);
			yield return WaitConstants.FollowDelay;
		}
		yield break;
	}
	/// <summary>
	/// A null item returns false without speech; otherwise the item's own CanBeUsed rule decides
	/// and speech optionally explains the result.
	/// </summary>
	public bool CanUseItem(Item item, bool generateSpeech = true)
	{
		bool result;
		if (item == null)
		{
			result = false;
		}
		else
		{
			bool canBeUsed = item.CanBeUsed(this.Character);
			if (generateSpeech)
			{
				this.GenerateSpeechOnTryToUseItem(item, canBeUsed);
			}
			result = canBeUsed;
		}
		return result;
	}
	/// <summary>
	/// The line depends on the item's main component only. For heal items that cannot be used, an
	/// id already in HealItemsApplied gives the already-taken error; otherwise the character is
	/// reported as not needing it. Any other main component produces no speech.
	/// </summary>
	private void GenerateSpeechOnTryToUseItem(Item item, bool itemCanBeUsed)
	{
		Situation situation = Situation.None;
		SpeechType speechType = (!itemCanBeUsed) ? SpeechType.Error : SpeechType.Information;
		if (item.MainComponent != ItemComponentType.Food)
		{
			if (item.MainComponent != ItemComponentType.Drink)
			{
				if (item.MainComponent != ItemComponentType.HealWounds)
				{
					if (item.MainComponent == ItemComponentType.HealSickness)
					{
						if (itemCanBeUsed)
						{
							situation = Situation.StartTakeMedicine;
						}
						else if (this.Character.HealItemsApplied.Contains(item.Id))
						{
							situation = Situation.MedicineAlreadyTakenError;
						}
						else
						{
							situation = Situation.FullHealthError;
						}
					}
				}
				else if (itemCanBeUsed)
				{
					situation = Situation.StartTakeBandage;
				}
				else if (this.Character.HealItemsApplied.Contains(item.Id))
				{
					situation = Situation.BandageAlreadyTakenError;
				}
				else
				{
					situation = Situation.FullDamageError;
				}
			}
			else if (itemCanBeUsed)
			{
				situation = Situation.StartDrink;
			}
			else
			{
				situation = Situation.FullThirstError;
			}
		}
		else
		{
			situation = ((!itemCanBeUsed) ? Situation.FullHungerError : Situation.StartEat);
		}
		if (situation != Situation.None)
		{
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(situation, speechType), this.Character, null);
		}
	}
	/// <summary>
	/// Work types not listed in the switch say nothing, and a bad-condition line replaces the
	/// normal start line when one was spoken.
	/// </summary>
	private void MakeStartWorkSpeech(WorkType workType)
	{
		if (!this.TryMakeStartWorkBadConditionSpeech())
		{
			Situation situation = Situation.None;
			switch (workType)
			{
			case WorkType.Building:
				situation = Situation.StartBuilding;
				break;
			case WorkType.Gathering:
			case WorkType.PickingVegetables:
				situation = Situation.StartCollectPile;
				break;
			case WorkType.Crafting:
			case WorkType.Loading:
			case WorkType.Cooking:
				situation = Situation.StartCrafting;
				break;
			case WorkType.Demolishing:
				situation = Situation.StartDemolish;
				break;
			case WorkType.Fighting:
				situation = Situation.StartFighting;
				break;
			case WorkType.Guarding:
				situation = Situation.StartGuarding;
				break;
			case WorkType.Repairing:
				situation = Situation.StartRepair;
				break;
			case WorkType.Sheltering:
				situation = Situation.StartShelter;
				break;
			case WorkType.Sleeping:
				situation = Situation.StartSleep;
				break;
			case WorkType.Feeding:
				situation = Situation.GoingToFeedAnimal;
				break;
			case WorkType.Killing:
				situation = Situation.GoingToKillAnimal;
				break;
			case WorkType.Unlocking:
				situation = Situation.GateBlocked;
				break;
			case WorkType.Rummaging:
				situation = Situation.StartCollectPile;
				break;
			}
			if (situation != Situation.None)
			{
				StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(situation, SpeechType.Information), this.Character, null);
			}
		}
	}
	/// <summary>
	/// Differs from TryChangeActivityType only in the disarm case: here the character is disarmed
	/// only when the previous game mode was scavenging, so a scene change does not disarm
	/// otherwise.
	/// </summary>
	public void ChangeActivityTypeOnSceneChange()
	{
		if (this.Equipment.IsUsingCastleWeapon || (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) && !this.Character.IsActor && StaticTagFinder.ScavengeManager.ScavengerCharacter == this.Character))
		{
			if ((this.MecanimController.CurrentActivityStateType & CharacterStateType.COMBAT_STATE) == 0)
			{
				this.MecanimController.RequestActivityState(CharacterStateType.Armed);
			}
		}
		else if (StaticTagFinder.GameModeManager.CheckIfGameModeWas(GameMode.SCAVENGE))
		{
			this.MecanimController.RequestActivityState(CharacterStateType.Disarmed);
		}
	}
	public void TryChangeActivityType()
	{
		// The character is armed when using a castle weapon or when it is the non-actor scavenger
		// during scavenging. Armed is requested only when no combat-state bit is already set in
		// the current activity state, which keeps an existing combat state from being replaced.
		if (this.Equipment.IsUsingCastleWeapon || (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) && !this.Character.IsActor && StaticTagFinder.ScavengeManager.ScavengerCharacter == this.Character))
		{
			if ((this.MecanimController.CurrentActivityStateType & CharacterStateType.COMBAT_STATE) == 0)
			{
				this.MecanimController.RequestActivityState(CharacterStateType.Armed);
			}
		}
		else
		{
			this.MecanimController.RequestActivityState(CharacterStateType.Disarmed);
		}
	}
	/// <summary>
	/// None, Walking and Running set the animator movement state and raise the static event, and
	/// None makes a dejected character sit. Every other work type only manages stopping distance.
	/// Fighting sets the fighting distance, and the flag lets the next non-movement, non-fighting
	/// type restore the normal distance once.
	/// </summary>
	private void OnWorkTypeChanged(WorkType workType)
	{
		switch (workType)
		{
		case WorkType.None:
			this.TryChangeActivityType();
			this.TargetMovementSpeed = CharacterStateType.Idle;
			this.MecanimController.RequestMovementState(this.TargetMovementSpeed);
			if (this.Character.Statistics.MoraleBelowDejectedLevel)
			{
				this.MecanimController.SetActivityStateWithActionType(CharacterInterruptableActivityType.Sitting, CharacterStateType.Interruptable);
			}
			// The static event is invoked directly, so it needs at least one subscriber before any
			// WorkType change to None, Walking or Running.
			CharacterAction.OnCharacterChangeMovingStateType(this, CharacterStateType.Idle);
			break;
		case WorkType.Walking:
			this.TryChangeActivityType();
			this.TargetMovementSpeed = CharacterStateType.Walking;
			this.MecanimController.RequestMovementState(this.TargetMovementSpeed);
			CharacterAction.OnCharacterChangeMovingStateType(this, CharacterStateType.Walking);
			break;
		case WorkType.Running:
			this.TryChangeActivityType();
			this.TargetMovementSpeed = CharacterStateType.Running;
			this.MecanimController.RequestMovementState(this.TargetMovementSpeed);
			CharacterAction.OnCharacterChangeMovingStateType(this, CharacterStateType.Running);
			break;
		default:
			if (workType == WorkType.Fighting)
			{
				this._wasLastWorkTypeFighting = true;
				this.MecanimController.SetStoppingDistance(StoppingDistanceType.Fighting, 1f);
			}
			else if (this._wasLastWorkTypeFighting)
			{
				this._wasLastWorkTypeFighting = false;
				this.MecanimController.SetStoppingDistance(StoppingDistanceType.NotFighting, 1f);
			}
			break;
		}
	}
	/// <summary>
	/// Both morale kinds share one line, and statistics not listed say nothing.
	/// </summary>
	private void MakeSpeechBasedOnStats(BaseStats statsType)
	{
		switch (statsType)
		{
		case BaseStats.Hunger:
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.HungerInterruption, SpeechType.Error), this.Character, null);
			break;
		case BaseStats.Thirst:
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.ThirstInterruption, SpeechType.Error), this.Character, null);
			break;
		case BaseStats.Fatigue:
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.FatigueInterruption, SpeechType.Error), this.Character, null);
			break;
		case BaseStats.HitPoints:
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.WoundInterruption, SpeechType.Error), this.Character, null);
			break;
		case BaseStats.Morale:
		case BaseStats.LongTermMorale:
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.SadnessInterruption, SpeechType.Error), this.Character, null);
			break;
		case BaseStats.Health:
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.SickInterruption, SpeechType.Error), this.Character, null);
			break;
		}
	}
	/// <summary>
	/// Starts a melee attack on the given enemy through the fighting object.
	/// </summary>
	private void AggroOnEnemy(EnemyDie enemy)
	{
		this.FightingObject.StartMeleeAttack(enemy, false);
	}
	private void ResetNavmeshDestination()
	{
		NavmeshController.SetDestinationIfDifferent(base.transform.position, this.NavMeshAgent);
	}
	/// <summary>
	/// SafeUnregister takes the id by reference.
	/// </summary>
	public void RemoveLoadBalancerTick()
	{
		LoadBalancer.SafeUnregister(ref this._loadBalancerId, LoadBalancerTickType.UpdateTick, this);
	}
	/// <summary>
	/// In the editor nothing is registered, and UpdateTick never runs there.
	/// </summary>
	public void AddLoadBalancerTick()
	{
		if (!SiegeEditorMainController.IsEditor)
		{
			this._loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
		}
	}
	/// <summary>
	/// Reused by GetPersonalSituations, which replaces its contents on every call.
	/// </summary>
	private List<Statistics> _situationsWithMetConditions = new List<Statistics>();
	private int _loadBalancerId;
	private float _sprintingCheckTime = 0.5f;
	/// <summary>
	/// Fixed off-map position used by SetCharacterInvisible; individual characters are spread by
	/// subtracting an offset from its x and z.
	/// </summary>
	private readonly Vector3 _onExpeditionPosition = new Vector3(2617f, 500.5f, 2130f);
	private WorkType _workType;
	private bool _wasLastWorkTypeFighting;
	private Coroutine _interactionCoroutine;
	/// <summary>
	/// Shared by every character: true from the moment one starts an interaction until a polling
	/// coroutine has waited the interaction delay and cleared it.
	/// </summary>
	private static bool _anyInteractionStarting;
	public delegate void CharacterMovingEventHandler(CharacterAction characterAction, CharacterStateType characterStateType);
}
