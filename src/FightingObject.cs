/*
 * Runs one player character's fight against a single FightTarget from a load-balancer tick instead
 * of Unity's per-frame Update. StartMeleeAttack or SelectedEnemyToAttack sets the target and the
 * mode, then sends the character to a workpoint near the enemy. Each UpdateTick then draws the
 * weapon, steps the melee attack-and-block logic in AttackOpponent, or shoots through
 * ThrowProjectile. Every animation request is paired with Wait, which pauses the tick logic for a
 * fixed time so the animation can play. Melee damage comes from the equipped weapon or bare hands
 * times perk multipliers, and lands at most once per released attack.
 */
using System;
using System.Collections.Generic;
using PrineRel;
using UnityEngine;
using UnityEngine.AI;

public class FightingObject : InteractiveObjectBase, ILoadBalancerTick, ILoadBalancer
{
	public CharacterAction CharacterAction;
	public CharacterEquipmentOld CharacterEquipment;
	public NavMeshAgent NavMeshAgent;
	[HideInInspector]
	public FightTarget EnemyTarget;
	public bool Fighting;
	public bool Melee;
	/// <summary>
	/// AttackOpponent compares this with Time.frameCount; while it equals the current frame, the
	/// early return that keeps a block held is skipped.
	/// </summary>
	public float LastAttackClashFrame;
	private bool _weaponDrawn;
	private bool _attackAttempted;
	private bool _attackReleased;
	private bool _blockAttempted;
	/// <summary>
	/// Set by StartMeleeAttack and cleared by the first melee hit that lands; while true, damage
	/// uses the assassination values.
	/// </summary>
	private bool _nextAttackIsAssasinate;
	public bool Ranged;
	/// <summary>
	/// Grows by Time.deltaTime on each tick. It is compared with AttackCooldown, reset when a melee
	/// attack starts, and reset when a ranged attack cycle ends.
	/// </summary>
	public float _timeSinceLastAttack;
	private const float _maxAnglesDiff = 25f;
	private const float _maxDistanceDiff = 13f;
	/// <summary>
	/// Set by PickNewCombatMovementImeediately and read by the next UpdateTick, which ends any wait
	/// early and requests the Armed state.
	/// </summary>
	private bool ForceEndWaitingAndSwitchToArmed;
	public float TimeOfWaitingEnd;
	private int _loadBalancerId;
	private bool _addedToLoadBalancer;
	private Transform fakeWorkpoint_;
	/// <summary>
	/// Blocks a second damage application during one melee release; ReleaseAttack clears it.
	/// </summary>
	private bool _appliedDamageWithinThisAttack;
	/// <summary>
	/// StartBlocking sets this, and AttackOpponent requires more than 5 seconds since it before
	/// starting another block.
	/// </summary>
	private float _lastBlockingTime;

	/// <summary>
	/// Static, so all instances share it; it holds the assassination choice of the most recent
	/// StartMeleeAttack call.
	/// </summary>
	public static bool LastClickWereAssassination { get; set; }

	public bool NextAttackIsAssasinateValue => _nextAttackIsAssasinate;

	/// <summary>
	/// Set to Time.time when an assassination hit lands; IsStunFromAssassination measures its
	/// 3-second window from this value.
	/// </summary>
	public float LastAssasinatedAttackTimeInRealTime { get; private set; }

	public bool Waiting { get; private set; }

	/// <summary>
	/// Created once on first use as a child at the character's local origin, then reused.
	/// SendSelectedCharacterToWork moves it next to the enemy for each new order.
	/// </summary>
	private Transform FakeWorkpoint
	{
		get
		{
			if (this.fakeWorkpoint_ == null)
			{
				this.fakeWorkpoint_ = new GameObject("FakeWorkpoint").transform;
				this.fakeWorkpoint_.transform.SetParent(base.transform);
				this.fakeWorkpoint_.transform.localPosition = Vector3.zero;
			}
			return this.fakeWorkpoint_;
		}
	}

	public WorkType WorkType => WorkType.Fighting;

	/// <summary>
	/// Seconds that must pass between attacks: 1.5 for melee and 2 for ranged.
	/// </summary>
	private float AttackCooldown
	{
		get
		{
			float result = 1.5f;
			if (Ranged)
				result = 2f;
			return result;
		}
	}

	private void Start()
	{
		if (SiegeEditorMainController.IsEditor)
			return;
		AddLoadBalancerTick();
	}

	/// <summary>
	/// Unregisters only when GameModeManager still exists.
	/// </summary>
	private void OnDestroy()
	{
		if (!SiegeEditorMainController.IsEditor && StaticTagFinder.GameModeManager != null)
			RemoveLoadBalancerTick();
	}

	public void UpdateTick()
	{
		_timeSinceLastAttack += Time.deltaTime;
		// The wait ends once TimeOfWaitingEnd is reached. The forced flag ends it at once, even
		// earlier, and also puts the character back to Armed.
		if (Waiting && Time.time >= TimeOfWaitingEnd || ForceEndWaitingAndSwitchToArmed)
		{
			Waiting = false;
			if (ForceEndWaitingAndSwitchToArmed)
			{
				ForceEndWaitingAndSwitchToArmed = false;
				CharacterAction.MecanimController.RequestActivityState(CharacterStateType.Armed);
			}
		}
		if (!Fighting || Waiting)
			return;
		// The checks run in order: a missing or dead target ends the fight, the first active tick
		// only draws the weapon, and Melee is tested before Ranged.
		if (EnemyTarget == null || !EnemyTarget.IsAlive)
			BreakWork();
		else if (!_weaponDrawn)
			DrawWeapon();
		else if (Melee)
			AttackOpponent(true);
		else if (Ranged && this.CharacterEquipment.HasEquippedRangedWeaponAndAmmo())
		{
			// Squared distances avoid a square root: 22500 is 150 squared and 11250 is about 106
			// squared. Under 106 the agent stops by targeting its own position, from 106 to 150 it
			// shoots while still moving, and beyond 150 it chases.
			float sqrMagnitude = (base.transform.position - EnemyTarget.transform.position).sqrMagnitude;
			if (sqrMagnitude < 22500.0)
			{
				if (sqrMagnitude < 11250.0)
					NavmeshController.SetDestinationIfDifferent(base.transform.position, NavMeshAgent);
				ThrowProjectile(true, true);
			}
			else
			{
				NavmeshController.SetDestinationIfDifferent(EnemyTarget.Transform.position, NavMeshAgent);
				CharacterAction.CheckMovementSpeed(false);
			}
		}
		else
			BreakWork();
	}

	private void OnDrawGizmos()
	{
		string enemyState = EnemyTarget != null ? EnemyTarget.MecanimControllerOfFightTarget.CurrentActivityStateType.ToString() : "null";
		string playerState = CharacterAction.MecanimController.CurrentActivityStateType.ToString();
		string statesText = "PlayerState: " + playerState + " EnemyState: " + enemyState;
		FightingObject.drawString(statesText, this.CharacterAction.MecanimController.transform.position, Color.green);
	}

	private static void drawString(string text, Vector3 worldPos, Color? colour = null)
	{
	}

	/// <summary>
	/// Turns this object toward the enemy, then stores the assassination choice both on this
	/// instance and in the shared static.
	/// </summary>
	public void StartMeleeAttack(FightTarget enemy, bool assasinate = false)
	{
		base.transform.LookAt(enemy.transform);
		_nextAttackIsAssasinate = assasinate;
		FightingObject.LastClickWereAssassination = assasinate;
		EnemyTarget = enemy;
		Fighting = true;
		Melee = true;
		SendSelectedCharacterToWork();
	}

	/// <summary>
	/// True for 3 seconds after an assassination hit, and only for the current target. Example: a
	/// hit at 10.0 gives true at 12.5 and false at 13.0.
	/// </summary>
	public bool IsStunFromAssassination(GameObject enemy)
	{
		return Time.time - LastAssasinatedAttackTimeInRealTime < 3.0 && EnemyTarget != null && EnemyTarget.gameObject == enemy.gameObject;
	}

	public bool NextAttackIsAssasinate(GameObject enemy)
	{
		return _nextAttackIsAssasinate && EnemyTarget != null && EnemyTarget.gameObject == enemy.gameObject;
	}

	/// <summary>
	/// MoveTowards moves from the enemy toward this character by at most 3 units. With the enemy at
	/// x=0 and the character at x=10, the workpoint lands at x=3. EnemyTarget must already be set.
	/// </summary>
	public override bool SendSelectedCharacterToWork()
	{
		Vector3 workpointPosition = Vector3.MoveTowards(EnemyTarget.transform.position, base.transform.position, 3f);
		this.FakeWorkpoint.position = workpointPosition;
		bool isGoingToWork = CharacterAction.GoToWork(FakeWorkpoint, this);
		if (isGoingToWork)
		{
			StaticTagFinder.AudioController.PlaySendToAttackSoundEffect();
			UpdateWorktype();
		}
		else
			StaticTagFinder.AudioController.PlayErrorSound();
		return isGoingToWork;
	}

	/// <summary>
	/// Accepts any living character; no range or state check happens here.
	/// </summary>
	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		return characterAction.Character.IsAlive;
	}

	/// <summary>
	/// Sets the pause that makes UpdateTick skip its fight logic until Time.time reaches
	/// TimeOfWaitingEnd.
	/// </summary>
	private void Wait(float time = 0.2f)
	{
		Waiting = true;
		TimeOfWaitingEnd = Time.time + time;
	}

	private void RotateCharacter(Transform enemyTransform)
	{
		this.CharacterAction.transform.LookAt(enemyTransform);
	}

	/// <summary>
	/// Always true; the range to the enemy is handled by IsDistanceOk in AttackOpponent and by the
	/// distance bands in UpdateTick.
	/// </summary>
	public override bool IsInDistanceToInteractive(Vector3 characterPosition, Vector3 desiredPosition)
	{
		return true;
	}

	private bool IsDistanceOk()
	{
		return Tools.CalculateDistance(this.CharacterAction.transform.position, EnemyTarget.Transform.position) < 13.0;
	}

	/// <summary>
	/// Requests Idle movement and the Arming animation, then pauses 0.5 seconds. Runs once per
	/// fight, because _weaponDrawn stays true afterward.
	/// </summary>
	private void DrawWeapon()
	{
		if (_weaponDrawn)
			return;
		CharacterAction.MecanimController.RequestMovementState(CharacterStateType.Idle);
		CharacterAction.MecanimController.RequestActivityState(CharacterStateType.Arming);
		Wait(0.5f);
		_weaponDrawn = true;
	}

	private void UpdateWorktype()
	{
		Debug.LogWarning(("changing worktype to fighting"));
		this.CharacterAction.WorkType = WorkType.Fighting;
		this.CharacterAction.Character.CallOnCharacterStateChanged();
	}

	/// <summary>
	/// Checks colliders from CollectEnemies for any living EnemyDie. If none is alive, the fight
	/// ends through BreakWork; otherwise the current target is kept.
	/// </summary>
	private void FindClosestEnemy()
	{
		List<FightTarget> fightTargetList = CollectEnemies();
		int closestIndex = 0;
		float closestDistance = float.MaxValue;
		float distance = float.MaxValue;
		bool anyEnemyAlive = false;
		for (int targetIndex = 0; targetIndex < fightTargetList.Count; ++targetIndex)
		{
			FightTarget fightTarget = fightTargetList[targetIndex];
			if (fightTarget is EnemyDie enemyDie && enemyDie.IsAlive)
			{
				anyEnemyAlive = true;
				distance = Tools.CalculateDistance(this.transform.position, enemyDie.transform.position);
				if (closestDistance > distance)
				{
					closestDistance = distance;
					closestIndex = targetIndex;
				}
			}
		}
		if (anyEnemyAlive)
			return;
		BreakWork();
	}

	/// <summary>
	/// Searches a 25-unit sphere on the enemy layer mask. In melee the sphere is centred on this
	/// character, otherwise on the current target, so that path needs EnemyTarget to be non-null.
	/// </summary>
	private List<FightTarget> CollectEnemies()
	{
		List<FightTarget> fightTargetList = new List<FightTarget>();
		Collider[] colliderArray;
		if (Melee)
			colliderArray = Physics.OverlapSphere(base.transform.position, 25f, MaskConstans.OnlyEnemies);
		else
			colliderArray = Physics.OverlapSphere(EnemyTarget.Transform.position, 25f, MaskConstans.OnlyEnemies);
		foreach (Collider collider in colliderArray)
		{
			FightTarget component;
			if (ExtensionMethods.TryGetComponent(collider, out component))
				fightTargetList.Add(component);
		}
		return fightTargetList;
	}

	public override void ApplyMeleeDamage(
		FightTarget target,
		float damage,
		bool wasThisAssasination,
		FightTarget attacker)
	{
		// Only the first call after ReleaseAttack applies damage; later calls in the same release
		// return at once.
		if (_appliedDamageWithinThisAttack)
			return;
		_appliedDamageWithinThisAttack = true;
		// Records when the assassination landed, then clears the flag so only this one hit uses
		// assassination damage.
		if (_nextAttackIsAssasinate)
			LastAssasinatedAttackTimeInRealTime = Time.time;
		_nextAttackIsAssasinate = false;
		// The target also switches its active opponent to the attacker and plays its hit reaction.
		if (target != null)
		{
			base.ApplyMeleeDamage(target, damage, wasThisAssasination, attacker);
			Debug.Log(("Applying damage from Player to NPC " + damage));
			target.TryChangeActiveOpponent(attacker);
			target.MecanimControllerOfFightTarget.ReceiveHitAnimation();
		}
		else
			Debug.LogError(("Target is null in FightingObject!"));
		// Being hidden while attacking only logs an error; the damage has already been applied.
		if (!this.CharacterAction.Character.IsHidden)
			return;
		Debug.LogError(("character was hidden when attacking!"));
	}

	/// <summary>
	/// Uses the melee weapon's values. Example: Damage 10 with MeleeAttackMultiplier 1.2 gives 12;
	/// an assassination uses AssasinateHealthTake times AssasinationMultiplier instead.
	/// </summary>
	private void WeaponAttackPower(
	  ItemComponentBase compBase,
	  ref Item item,
	  out bool wasThisAssasinateAttack,
	  out float attackPower)
	{
		ItemComponentMeleeWeapon meleeWeapon = (ItemComponentMeleeWeapon)compBase;
		if (_nextAttackIsAssasinate)
		{
			wasThisAssasinateAttack = true;
			attackPower = meleeWeapon.AssasinateHealthTake * this.CharacterAction.Character.CharacterPerksModifier.AssasinationMultiplier;
		}
		else
		{
			wasThisAssasinateAttack = false;
			attackPower = meleeWeapon.Damage * this.CharacterAction.Character.CharacterPerksModifier.MeleeAttackMultiplier;
		}
	}

	/// <summary>
	/// Same split as WeaponAttackPower, but uses the bare-hand constants from InteractiveConstants.
	/// </summary>
	private void HandAttackPower(out bool wasThisAssasinateAttack, out float attackPower)
	{
		if (_nextAttackIsAssasinate)
		{
			wasThisAssasinateAttack = true;
			attackPower = InteractiveConstants.BaseAssasinateHealthTake * this.CharacterAction.Character.CharacterPerksModifier.AssasinationMultiplier;
		}
		else
		{
			wasThisAssasinateAttack = false;
			attackPower = InteractiveConstants.HandAttackDamage * this.CharacterAction.Character.CharacterPerksModifier.MeleeAttackMultiplier;
		}
	}

	/// <summary>
	/// Starts the wind-up and pauses 0.5 seconds. It clears _attackReleased so the ranged path in
	/// ThrowProjectile knows a release is still due.
	/// </summary>
	private void AttackAttempt()
	{
		CharacterAction.MecanimController.RequestActivityState(CharacterStateType.AttackAttempt);
		Wait(0.5f);
		_attackAttempted = true;
		_attackReleased = false;
	}

	/// <summary>
	/// Clears the damage guard first so this release can land a hit. If the target is gone, no
	/// animation plays, and a nearby search happens only when requested.
	/// </summary>
	private void ReleaseAttack(bool searchCharactersNearby)
	{
		_appliedDamageWithinThisAttack = false;
		if (EnemyTarget != null && EnemyTarget.IsAlive)
		{
			CharacterAction.MecanimController.RequestActivityState(CharacterStateType.AttackRelease);
			Wait(0.6f);
			_attackReleased = true;
		}
		else
		{
			if (!searchCharactersNearby)
				return;
			FindClosestEnemy();
		}
	}

	/// <summary>
	/// C# evaluates GetDamage before ApplyMeleeDamage's body runs, so the assassination flag is
	/// read before ApplyMeleeDamage clears it.
	/// </summary>
	public override void TryApplyingMeleeDamage()
	{
		ApplyMeleeDamage(EnemyTarget, GetDamage(false, out bool wasThisAssasination), wasThisAssasination, CharacterAction.Character.CharacterDie);
	}

	public void PickNewCombatMovementImeediately()
	{
		ForceEndWaitingAndSwitchToArmed = true;
	}

	/// <summary>
	/// Maps the attack direction to the block direction: 2 gives 3, 3 gives 2, and any other value
	/// gives 1.
	/// </summary>
	private int ReturnGoodBlockDirection(int attackDirection)
	{
		if (attackDirection == 2)
			return 3;
		return attackDirection == 3 ? 2 : 1;
	}

	/// <summary>
	/// Outside 13 units the character runs to the target. Within range it faces the target and
	/// picks one step per tick: hold a block, start a block, wind up, release, or return to Armed.
	/// </summary>
	public void AttackOpponent(bool searchCharactersNearby)
	{
		if (IsDistanceOk())
		{
			RotateCharacter(EnemyTarget.transform);
			if (EnemyTarget.IsAlive)
			{
				// While the enemy is in any state with the ATTACK flag and our block has been held
				// under 1.5 seconds, the block is kept, unless a clash was recorded this frame.
				if (EnemyTarget.MecanimControllerOfFightTarget != null && (EnemyTarget.MecanimControllerOfFightTarget.CurrentActivityStateType & CharacterStateType.ATTACK) != CharacterStateType.NONE && (CharacterAction.MecanimController.CurrentActivityStateType == CharacterStateType.BlockHold && CharacterAction.MecanimController.ActivityStateMachine.InternalTimer < 1.5 && LastAttackClashFrame != Time.frameCount))
					return;
				// A block starts only against an enemy release under 0.3 seconds old, while we are
				// Armed, more than 5 seconds after the last block, and not in assassination or
				// stun. Random.Range(0, 100) > 20 passes for 79 of its 100 values.
				if (!NextAttackIsAssasinateValue && !IsStunFromAssassination(EnemyTarget.gameObject) && (EnemyTarget.MecanimControllerOfFightTarget != null && CharacterAction.MecanimController.CurrentActivityStateType == CharacterStateType.Armed && EnemyTarget.MecanimControllerOfFightTarget.CurrentActivityStateType == CharacterStateType.AttackRelease && UnityEngine.Random.Range(0, 100) > 20.0) && (Time.time - _lastBlockingTime > 5.0 && EnemyTarget.MecanimControllerOfFightTarget.ActivityStateMachine.InternalTimer < 0.3f))
					StartBlocking();
				else if (CharacterAction.MecanimController.CurrentActivityStateType != CharacterStateType.AttackAttempt && _timeSinceLastAttack > AttackCooldown)
				{
					_timeSinceLastAttack = 0.0f;
					AttackAttempt();
				}
				else if (CharacterAction.MecanimController.CurrentActivityStateType != CharacterStateType.BlockHold && CharacterAction.MecanimController.CurrentActivityStateType == CharacterStateType.AttackAttempt && (CharacterAction.MecanimController.ActivityStateMachine.InternalTimer >= 0.5 && CharacterAction.MecanimController.CurrentActivityStateType != CharacterStateType.AttackRelease))
					ReleaseAttack(searchCharactersNearby);
				else if ((CharacterAction.MecanimController.CurrentActivityStateType != CharacterStateType.AttackRelease && CharacterAction.MecanimController.CurrentActivityStateType != CharacterStateType.AttackAttempt || (CharacterAction.MecanimController.CurrentActivityStateType != CharacterStateType.AttackRelease && CharacterAction.MecanimController.ActivityStateMachine.InternalTimer >= 1.0)))
					CharacterAction.MecanimController.RequestActivityState(CharacterStateType.Armed);
			}
			else
			{
				// The target is dead in this branch, so it looks for other enemies only when
				// searchCharactersNearby is set.
				if (EnemyTarget.IsAlive || !searchCharactersNearby)
					return;
				FindClosestEnemy();
			}
		}
		else
		{
			NavmeshController.SetDestinationIfDifferent(EnemyTarget.Transform.position, NavMeshAgent);
			CharacterAction.CheckMovementSpeed(false);
			Debug.LogFormat("force sprint");
		}
	}

	/// <summary>
	/// The block direction mirrors the enemy's attack direction through ReturnGoodBlockDirection.
	/// Holds the block for 2 seconds and resets the attack flags so the next attack begins with a
	/// fresh wind-up.
	/// </summary>
	private void StartBlocking()
	{
		this.CharacterAction.MecanimController.Animator.SetInteger(782427880, this.ReturnGoodBlockDirection(EnemyTarget.MecanimControllerOfFightTarget.ActivityStateMachine.AttackDirection));
		CharacterAction.MecanimController.RequestActivityState(CharacterStateType.BlockHold);
		Wait(2f);
		_blockAttempted = true;
		_attackAttempted = false;
		_attackReleased = false;
		_lastBlockingTime = Time.time;
	}

	/// <summary>
	/// Returns false when the target is dead or no ranged weapon with ammo is equipped, which lets
	/// ThrowProjectile search for another enemy. Arrow damage comes from GetDamage(true).
	/// </summary>
	public bool ReleaseArrow()
	{
		if (!this.EnemyTarget.IsAlive || !this.CharacterEquipment.HasEquippedRangedWeaponAndAmmo())
			return false;
		this.CharacterAction.MecanimController.RequestActivityState(CharacterStateType.ReleasingProjectile);
		bool wasThisAssasination;
		ShotController.Instance.FireArrow(CharacterAction.transform, EnemyTarget.Transform, EnemyTarget.NavMeshAgent, GetDamage(true, out wasThisAssasination), this.CharacterAction.Character, false, 10f);
		if (this.CharacterEquipment.Backpack.HaveAnyItemWithComponent(ItemComponentType.RangedWeapon, out Item rangedWeaponItem) && rangedWeaponItem != null && rangedWeaponItem.HasComponent(ItemComponentType.RangedWeapon, out ItemComponentBase component))
		{
			ItemComponentRangedWeapon componentRangedWeapon = (ItemComponentRangedWeapon)component;
		}
		Wait(0.6f);
		_attackReleased = true;
		return true;
	}

	/// <summary>
	/// Checks only that the target is alive; there is no equipment or ammo check.
	/// </summary>
	public bool ReleaseStone()
	{
		if (!EnemyTarget.IsAlive)
			return false;
		this.CharacterAction.MecanimController.RequestActivityState(CharacterStateType.ReleasingProjectile);
		ShotController.Instance.ThrowStone(this.CharacterAction.Character, EnemyTarget.Transform, EnemyTarget.NavMeshAgent);
		Wait(0.6f);
		_attackReleased = true;
		return true;
	}

	/// <summary>
	/// Each call runs one phase once the cooldown has passed: wind up, then release arrow or stone,
	/// then reset to Armed and restart the cooldown. Waits set in each phase space the phases out
	/// across ticks.
	/// </summary>
	public void ThrowProjectile(bool searchCharactersNearby, bool throwArrow)
	{
		this.CharacterEquipment.RevertToInventoryConsistantEquipmentPart(Slot.Weapon);
		RotateCharacter(EnemyTarget.transform);
		if (_timeSinceLastAttack <= AttackCooldown)
			return;
		CharacterAction.MecanimController.RequestMovementState(CharacterStateType.Idle);
		if (!_attackAttempted)
			AttackAttempt();
		else if (!_attackReleased)
		{
			if ((throwArrow && ReleaseArrow()) || !throwArrow && ReleaseStone())
				return;
			if (!searchCharactersNearby)
				return;
			FindClosestEnemy();
		}
		else
		{
			_attackAttempted = false;
			_timeSinceLastAttack = 0.0f;
			CharacterAction.MecanimController.RequestActivityState(CharacterStateType.Armed);
		}
	}

	/// <summary>
	/// Ranged is chosen from the current equipment, but Melee is left unchanged; because UpdateTick
	/// tests Melee first, an earlier melee order wins.
	/// </summary>
	public void SelectedEnemyToAttack(FightTarget target)
	{
		Debug.LogError(("Trying to set fight to true"));
		EnemyTarget = target;
		Fighting = true;
		Ranged = this.CharacterAction.Equipment.HasEquippedRangedWeaponAndAmmo();
		SendSelectedCharacterToWork();
	}

	/// <summary>
	/// Clears the mode flags and _attackAttempted. It leaves _weaponDrawn set, so a later fight
	/// skips DrawWeapon.
	/// </summary>
	public void StopFighting()
	{
		_attackAttempted = false;
		Debug.LogError(("SETTING FIGHT TO FALSE"));
		Fighting = false;
		Melee = false;
		Ranged = false;
		this.CharacterAction.MecanimController.RequestActivityState(CharacterStateType.Armed);
	}

	public override void BreakWork(CharacterAction characterAction)
	{
		BreakWork();
	}

	/// <summary>
	/// Clears the character's work type and raises its state-changed event before resetting the
	/// fight state.
	/// </summary>
	public override void BreakWork()
	{
		this.CharacterAction.WorkType = WorkType.None;
		this.CharacterAction.Character.CallOnCharacterStateChanged();
		StopFighting();
	}

	/// <summary>
	/// Ranged damage is the weapon plus ammo value and never counts as an assassination.
	/// </summary>
	public float GetDamage(bool ranged, out bool wasThisAssasinateAttack)
	{
		wasThisAssasinateAttack = false;
		float damage;
		if (ranged)
		{
			damage = this.CharacterEquipment.GetRangedWeaponPlusAmmoDamage();
		}
		else
		{
			damage = GetMeleeDamage(out wasThisAssasinateAttack);
		}
		return damage;
	}

	/// <summary>
	/// Uses the equipped item when it has a melee-weapon component, otherwise falls back to
	/// bare-hand values.
	/// </summary>
	private float GetMeleeDamage(out bool wasThisAssasinateAttack)
	{
		float attackPower = 0.0f;
		Item currentEquippedItem = this.CharacterEquipment.CurrentEquippedItem;
		if (currentEquippedItem != null && currentEquippedItem.HasComponent(ItemComponentType.MeleeWeapon, out ItemComponentBase component))
			WeaponAttackPower(component, ref currentEquippedItem, out wasThisAssasinateAttack, out attackPower);
		else
			HandAttackPower(out wasThisAssasinateAttack, out attackPower);
		return attackPower;
	}

	/// <summary>
	/// The _addedToLoadBalancer flag makes repeated add or remove calls do nothing.
	/// </summary>
	public void RemoveLoadBalancerTick()
	{
		if (!_addedToLoadBalancer)
			return;
		LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
		_addedToLoadBalancer = false;
	}

	public void AddLoadBalancerTick()
	{
		if (_addedToLoadBalancer)
			return;
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
		_addedToLoadBalancer = true;
	}

	public int GetId()
	{
		return _loadBalancerId;
	}
}
