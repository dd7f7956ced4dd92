/*
 * Drives one patrolling guard during scavenging through a behaviour state machine, which a load
 * balancer ticks. Each tick, ProceedFrame may skip or power down the guard when the player is far.
 * Otherwise it reads whether the player can be seen or heard and builds an alert level from that.
 * It then runs BehavioralStateMachine.Invoke, which calls back into the BSM_* switches. Each
 * switch sends a state to its own Init/OnEnter/OnUpdate/OnExit methods. After that the frame
 * updates the view cone, look-at target, hearing-range marker and UI. Guards share state through
 * the AiManager registry: chase, search and help calls are pushed to nearby agents by Id, and
 * search timing is kept in scavenge minutes.
 */
using UnityEngine;
using System.Collections.Generic;
using PrineRel;
using Assets.Scripts;
using GV.Utils.LoadBalance;
using RootMotion.FinalIK;
using System.Collections;
using UnityEngine.AI;

using LP = GV.Utils.LoadBalance.LoadBalancerPriority;
using Status = UnityEngine.AI.NavMeshPathStatus;

public class EnemyPatrolFight : EnemyAi, ILoadBalancerTick, IBSMAgent, ISpawnable
{
	// CONSTATNS
	private const int DefaultSearchValue = 1073741823;
	private const float SeeAfterHideTime = 1f;
	private const float HearAfterHideTime = 1f;
	private const float TimeInChaseToStartShooting = 5f;
	private const int SqueredTresholdOne = 10000; // 0 - 100
	private const int SqueredTresholdTwo = 40000; // 100 - 200
	private const int SqueredTresholdThree = 90000; // 200 - 300
	/// <summary>
	/// Maximum scatter radius for an arrow at 80 units, scaled linearly by distance in
	/// ReleaseArrow.
	/// </summary>
	private const int RandomShoot = 17; // world position offset for arrow

	#region FIELDS
	public Gender Gender = Gender.Male;
	public CapsuleCollider CapsuleClickCollider;
	public SphereCollider SphereClickCollider;
	public HighlightingSystem.Highlighter Highlighter;
	public AiDie ThisEnemyHitPoints;
	/// <summary>
	/// Set by SetPatrolData; Start reads its PossibleWaypoints, so it must be assigned before Start
	/// runs.
	/// </summary>
	public EnemyBaseData EnemyData { get; private set; }
	public AiStateMachine AiStates { get { return AiStateMachine; } }
	public BSMAgentType AgentType { get { return BSMAgentType.CityEnemy; } }
	public CharacterEquipment Equipment;
	public PlayerProjectile Arrow;
	public PartCircleRotate PointToLookAtHolder;
	public LookAtIK LookAtIK;
	public EnemyFOV FoV;
	public List<MonoBehaviour> DisableWhenFarFromPlayer;

	public EnemyWaypoint CurrentWaypoint { get; set; }
	public EnemySearchpoint CurrentSearchpoint { get; set; }
	public float AlertLevel { get; set; }
	public FightTarget Opponent { get; set; }
	public int Id { get; set; }
	public Transform MyTransform { get; private set; }
	/// <summary>
	/// True whenever the current game mode has the CASTLE flag set.
	/// </summary>
	public bool ShouldBeDespawned
	{
		get
		{
			return (StaticTagFinder.GameModeManager.ActualMode & GameMode.CASTLE) != 0;
		}
	}

	/// <summary>
	/// World position where the player was last seen or heard. Vector3.zero is used as "no known
	/// position": it is cleared on arrival, and the move-to-last-location and search inits test for
	/// it.
	/// </summary>
	public Vector3 _lastOpponentPosition;
	private bool IsWounded { get { return ThisEnemyHitPoints.HitPoints <= 0f; } }
	private bool IsDead { get { return ThisEnemyHitPoints.HitPoints <= 0f; } }
	/// <summary>
	/// Static difficulty scalars shared by every guard, set once by the first instance that wakes
	/// up.
	/// </summary>
	public static float HearingAndSeeingMod { get; private set; }
	public static float DamageMod { get; private set; }
	protected bool _weaponDrawed;
	private bool _shownTutorial;

	private float _timeInSearchpoint;
	private float _timeInWaypoint;
	private float _timeInChase;

	/// <summary>
	/// Routine run while in the Idle state: Patrol when a waypoint chain exists, otherwise Idle,
	/// which returns to the spawn point.
	/// </summary>
	private System.Action _passiveOnUpdate;
	private NavMeshPath _path;
	private List<EnemySearchpoint> _closeSearchpoints = new List<EnemySearchpoint>();
	private Character _playerCharacter;
	private bool _recentlySeenPlayer;
	private bool _receivedHit;
	public bool _seePlayer;
	private bool _everSeenPlayer;
	private bool _everInFullAggro;
	private bool _seenOrHeardPlayer;
	private bool _seeingOrHearingPlayer;
	private bool _hearPlayer;
	private bool _recentlyHearPlayer;
	private bool _loggedNavmeshError;

	private bool _isAlerted;

	private int _searchStarted = DefaultSearchValue;
	private float _currentWaypointStaytime;

	/// <summary>
	/// Squared distance to the player, taken from AiManager each processed frame and compared
	/// against the squared thresholds.
	/// </summary>
	public int _squeredDistanceToPlayer;
	private float _lastTimeSeenInRealTime;
	private float _lastTimeInIdle;
	private float _lastTimeHeardInRealTime;
	private float _lastTimeChaseInRealTime;
	private float _lastTimeSetDestinationInRealTime;
	private float _nextNavmeshCalculation;
	public float _distanceToLastOpponentLocation;
	private float _lastFrameTime;
	private float _timeSinceLastFrame;
	private int _timesInSearch;
	private bool _wasCalledToPatrol;
	private bool _attackInProgress;

	private float _callTime;
	private bool _callFriendsAvaliable;
	private int _callerId;
	private int _searchMaxTime;
	private int _callersOnRoute;
	/// <summary>
	/// Spawn position (First) and Euler rotation (Second) snapped onto the navmesh; Idle walks back
	/// here and restores the facing.
	/// </summary>
	private Pair<Vector3, Vector3> _spawnInfo;
	private Quaternion _bendRotation;
	/// <summary>
	/// Per-frame cache flag (First) and value (Second) for GetOpponentDistance; ProceedFrame clears
	/// the flag each frame.
	/// </summary>
	private Pair<bool, float> _getOpponentDistance = new Pair<bool, float>();
	/// <summary>
	/// Shared buffer that AiManager range queries fill with agent Ids; counter reports how many are
	/// valid.
	/// </summary>
	private int[] _foundGuards = new int[16];
	/// <summary>
	/// Ids of the guards this agent summoned in CallForHelpOnEnter; they are told to search when
	/// the call ends.
	/// </summary>
	private List<int> _calledAllies = new List<int>();

	public event System.Action OnSpawnableDestroyed;
	#endregion

	/// <summary>
	/// Lazily computes the real distance to the selected character once per frame, so several
	/// checks in one frame share a single calculation.
	/// </summary>
	private float GetOpponentDistance
	{
		get
		{
			if (!_getOpponentDistance.First)
			{
				_getOpponentDistance.First = true;
				_getOpponentDistance.Second = Tools.CalculateDistance(transform.position, StaticTagFinder.UnitsManager.SelectedCharacter.transform.position);
			}
			return _getOpponentDistance.Second;
		}
	}

	/// <summary>
	/// Skips setup in the siege editor. The difficulty scalars stay at 1 on Medium, and Easy or
	/// Hard swap in their constants. The HearingAndSeeingMod == 0 check makes only the first guard
	/// do this.
	/// </summary>
	void Awake()
	{
		if (SiegeEditorMainController.IsEditor)
		{
			return;
		}

		if (HearingAndSeeingMod == 0)
		{
			HearingAndSeeingMod = 1f;
			DamageMod = 1f;
			if (StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.ScavangeDifficulty) != StartingGameSettingsScale.Medium)
			{
				HearingAndSeeingMod = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.ScavangeDifficulty) == StartingGameSettingsScale.Easy ? EnemyConstants.EasyModSightAndHear : EnemyConstants.HardModSightAndHear;
				DamageMod = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.ScavangeDifficulty) == StartingGameSettingsScale.Easy ? EnemyConstants.EasyModDamage : EnemyConstants.HardModDamage;
			}
		}
		RegisterActions();

		_path = new NavMeshPath();
		if (Equipment != null)
		{
			Equipment.Initialize(Gender);
		}

		_bowHitsArray = new RaycastHit[32];
		_searchStarted = DefaultSearchValue;
		MyTransform = transform;
	}

	/// <summary>
	/// Picks a random waypoint from EnemyData and chooses the passive routine from it. A null
	/// waypoint means the guard stands at its spawn instead of patrolling.
	/// </summary>
	protected override void Start()
	{
		if (SiegeEditorMainController.IsEditor)
		{
			return;
		}

		base.Start();
		CurrentWaypoint = StaticTagFinder.EnemyController.GetEnemyRandomWaypoint(EnemyData.PossibleWaypoints);
		if (CurrentWaypoint == null)
		{
			_passiveOnUpdate = Idle;
		}
		else
		{
			_passiveOnUpdate = Patrol;
		}
		Opponent = StaticTagFinder.ScavengeManager.ScavengerCharacter.CharacterDie;
		_playerCharacter = StaticTagFinder.ScavengeManager.ScavengerCharacter;
		MecanimController.ChangeWeapon(Equipment.WeaponType, Equipment.WeaponSpecyficType);
	}

	/// <summary>
	/// Registers the guard with the load balancer at most once, with the new-day callback and with
	/// AiManager, and starts with far-away components turned off. An _atAttackRange of 225 is
	/// squared, so it means 15 units.
	/// </summary>
	public void Init(int id)
	{
		Id = id;
		if (Highlighter != null)
		{
			Highlighter.UpdateRenderers();
			Highlighter.RefreshMaterials();
			Highlighter.enabled = true;
			ChangeBackHighlighColor(ThisEnemyHitPoints.IsVisible);
		}

		if (!SiegeEditorMainController.IsEditor)
		{
			if (!AddedToLoadBalancer)
			{
				AddedToLoadBalancer = true;
				AddLoadBalancerTick();
			}

			CoreLoop.Instance.RegisterNewDayAction(SafeActionPiorities.Normal, ChangeDespawnState);
		}

		AlertLevel = 0f;
		MecanimController.FightTarget = GetComponent<FightTarget>();
		MecanimController.FightTarget.NavMeshAgent = NavMeshAgent;
		MecanimController.SetStoppingDistance(StoppingDistanceType.NotFighting, 2f);
		_searchMaxTime = EnemyConstants.MaxSearchingTime;
		// Big help calls are only allowed from the configured day onward; CallForHelpInit checks
		// this flag.
		_callFriendsAvaliable = Castle.Day >= EnemyConstants.MinDayToMakeBigCall;
		_atAttackRange = 225;

		StaticTagFinder.AiManager.RegisterAgent(this);
		SetComponentsState(false);
	}

	/// <summary>
	/// Removes this guard's hearing-range marker from the player and unregisters it from AiManager,
	/// so range queries stop returning it.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (SiegeEditorMainController.IsEditor)
		{
			return;
		}

		Opponent.PlayerInHearingRangeManager.HideHearingRangeForEnemy(gameObject);

		StaticTagFinder.AiManager.UnregisterAgent(this);
	}

	#region UPDATES

	/// <summary>
	/// Load balancer entry point; all per-frame AI work runs in ProceedFrame.
	/// </summary>
	public override void UpdateTick()
	{
		base.UpdateTick();
		ProceedFrame();
	}

	private bool _onNavmesh;
	private float _deltaTime;
	private float _lastSearchFriendsTimeout;

	/// <summary>
	/// Snaps onto the navmesh before doing anything else, then gates work by distance, senses the
	/// player, updates alert, runs the state machine and refreshes visuals. _receivedHit lasts for
	/// exactly one processed frame.
	/// </summary>
	private void ProceedFrame()
	{
		if (!_onNavmesh)
		{
			// Ticks return here until a valid navmesh point is found, so no AI runs for a guard
			// spawned off the mesh.
			_onNavmesh = CheckIfIsOnNavmesh();
			return;
		}
		_squeredDistanceToPlayer = StaticTagFinder.AiManager.GetDistanceToPlayer(Id);
		_deltaTime = Time.time - _lastFrameTime;

		// Since && binds tighter than ||, the frame is skipped in three cases: an unhit guard, not
		// in a quick-calculation state, past the third threshold with no waypoint; past the second
		// threshold with less than 1 s since the last full frame; or a dead player. _lastFrameTime
		// only advances past this gate, so far guards run about once a second.
		if (!_receivedHit &&
			(AiStateMachine.Action & AiState.STATE_NEED_QUICK_CALCULATION) == 0 &&
			_squeredDistanceToPlayer > SqueredTresholdThree && CurrentWaypoint == null ||
			((_squeredDistanceToPlayer > SqueredTresholdTwo && _deltaTime < 1) || _playerCharacter.Statistics.HitPoints <= 0))
		{
			SetComponentsState(false);
			return;
		}

		FoV.enabled = _squeredDistanceToPlayer < SqueredTresholdTwo;
		SetComponentsState(_squeredDistanceToPlayer < SqueredTresholdTwo);

		PointToLookAtHolder.UpdateMe();

		// Measured after the gate, so it covers all the time since the last full frame, including
		// skipped ticks.
		_timeSinceLastFrame = Time.time - _lastFrameTime;
		_lastFrameTime = Time.time;
		var prevAlert = _isAlerted;
		_getOpponentDistance.First = false;
		// Uses 999999 as a far sentinel when there is no opponent, which keeps every distance
		// threshold test failing.
		_squeredDistanceToPlayer = Opponent != null ? _squeredDistanceToPlayer : 999999;
		GetPlayerVisibility(out _seePlayer, out _hearPlayer);

		// Sight and hearing stay true for one second after contact is lost, as set by
		// SeeAfterHideTime and HearAfterHideTime.
		_recentlySeenPlayer = _seePlayer || WasOpponentSeenRecently();
		_recentlyHearPlayer = _hearPlayer || WasOpponentHeardRecently();
		_seenOrHeardPlayer = _recentlySeenPlayer || _recentlyHearPlayer;
		_seeingOrHearingPlayer = _seePlayer || _hearPlayer;

		// The last known position is frozen during BowFight, so the archer does not chase the
		// updated spot while shooting.
		if (_seeingOrHearingPlayer && AiStateMachine.Action != AiState.BowFight)
		{
			_lastOpponentPosition = Opponent.transform.position;
			if (_seePlayer)
			{
				_lastTimeSeenInRealTime = Time.time;
				_everSeenPlayer = true;
			}
			if (_hearPlayer)
			{
				_lastTimeHeardInRealTime = Time.time;
			}
		}

		_distanceToLastOpponentLocation = (_lastOpponentPosition - transform.position).magnitude;

		TimeSinceLastAttackStart += _deltaTime;

		//ALERT
		var mod = 1f;

		var step = 0f;
		// Alert rises by elapsed/5, so about 5 seconds of steady contact takes it from 0 to 1. It
		// decays at the same rate only when there is no recent contact and it is still below
		// HighEnoughtAlert. Above that it does not fall.
		var deltaAlert = _timeSinceLastFrame / 5f * mod;
		if (_seePlayer || _recentlyHearPlayer)
		{
			step = deltaAlert;
		}
		if (!_seenOrHeardPlayer && AlertLevel < EnemyConstants.HighEnoughtAlert) // IDLE
		{
			step = -deltaAlert;
		}
		AlertLevel += step;
		AlertLevel = Mathf.Clamp01(AlertLevel);
		// Example: the player is 40 units away, a squared distance of 1600, giving 1600 / 6400 =
		// 0.25. If AlertLevel is above 0.25, or the guard was just hit, seeing the player jumps
		// alert to full.
		if (_squeredDistanceToPlayer / 6400f < AlertLevel || _receivedHit) // BECOME AWARE IF CLOSE
		{
			if (_seePlayer)
			{
				AlertLevel = 1;
			}
		}
		if (AiStateMachine.Action == AiState.HearedSomething)
		{
			// While investigating a sound, alert goes to full once the player is inside the
			// coloured part of the cone. The distance is normalised by half the cone scale.
			if (GetOpponentDistance / (FoV.transform.localScale.x / 2f) <= FoV.CurrentSecondColorDistance)
			{
				AlertLevel = 1;
			}
		}
		if (!_isAlerted)
		{
			// Latches: once alerted, it stays true until ResetAlert, even if AlertLevel drops.
			_isAlerted = AlertLevel >= 1;
		}
		// Reaching the last known spot clears it, which lets SearchInit start a search.
		if (_distanceToLastOpponentLocation <= NavMeshAgent.stoppingDistance)
		{
			_lastOpponentPosition = Vector3.zero;
		}

		// Calls back into the BSM_* methods below to pick and run the current state, using the
		// sensing values computed above.
		BehavioralStateMachine.Invoke(this);

		//ALERT
		if (FoV.enabled)
		{
			// The cone colour shows stun, detected or a filling alert. For the alert case,
			// AlertLevel sets how far the second colour spreads.
			if ((AiStateMachine.Action & AiState.SHOW_QUESTIONMARK) != 0)
			{
				if (AiStateMachine.Action == AiState.AssassinationStun)
				{
					FoV.SetFirstColor(EnemyFOV.FovStunColor);
					FoV.SetSecondColorDistance(0);
					FoV.ChangeConeScale(0.3f);
				}
				else if ((AiStateMachine.Action & AiState.SHOW_AGGRO) != 0)
				{
					FoV.SetFirstColor(EnemyFOV.FovDetectedColor);
					FoV.SetSecondColorDistance(0);
					FoV.ChangeConeScale(HearingAndSeeingMod);
				}
				else
				{
					FoV.SetFirstColor(EnemyFOV.FovNormalColor);
					FoV.SetSecondColor(EnemyFOV.FovAlertedColor);
					FoV.SetSecondColorDistance(AlertLevel);
					FoV.ChangeConeScale(HearingAndSeeingMod);
				}
			}
			else
			{
				FoV.SetSecondColorDistance(0f);
				FoV.ViewAngle = EnemyConstants.AngleOfFrontSight;
				FoV.ChangeConeScale(HearingAndSeeingMod);
			}
		}

		// LOOKAT
		if ((AiStateMachine.Action & AiState.STATE_WITH_SIGHT_LOCKED_ON_PLAYER) != 0)
		{
			// Locks the head IK on the player and stops the idle look-around point. Non-aggro
			// states turn the body smoothly; aggro states snap to face the player.
			LookAtIK.solver.target = Opponent.transform;
			PointToLookAtHolder.enabled = false;

			PointToLookAtHolder.transform.localEulerAngles = Vector3.zero;
			FoV.ViewAngle = EnemyConstants.AngleOfFrontSightNarrowed;
			if ((AiStateMachine.Action & AiState.SHOW_AGGRO) == 0)
			{
				RotateTowardsPlayer();
			}
			else
			{
				transform.LookAt(Opponent.transform);
			}
		}
		else
		{
			LookAtIK.solver.target = PointToLookAtHolder.RotatingPoint.transform;
			PointToLookAtHolder.enabled = true;
			FoV.SetFirstColor(EnemyFOV.FovNormalColor);
		}

		//TUTORIALS
		if (!_shownTutorial && (AiStateMachine.Action & AiState.SHOW_TUTORIAL) != 0)
		{
			// Shown once per guard, the first time a state flagged SHOW_TUTORIAL runs.
			_shownTutorial = true;
			StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.ScavengeOnSeen);
		}

		// SEEING RANGE
		if (GetOpponentDistance <= EnemyConstants.NormalHearDistance * HearingAndSeeingMod &&
			!FoV.PlayerIsVisible &&
			AiStateMachine.Action != AiState.Attacking)
		{
			// The marker is white in Idle, yellow in non-idle states without aggro, and red with
			// aggro. It only shows when the player is within scaled hearing distance and outside
			// the view cone.
			Color color = Color.white;
			if (AiStateMachine.Action != AiState.Idle && (AiStateMachine.Action & AiState.SHOW_AGGRO) == 0)
			{
				color = Color.yellow;
			}
			else if ((AiStateMachine.Action & AiState.SHOW_AGGRO) != 0)
			{
				color = Color.red;
			}

			Opponent.PlayerInHearingRangeManager.ShowHearingRangeForEnemy(gameObject, color);
		}
		else
		{
			Opponent.PlayerInHearingRangeManager.HideHearingRangeForEnemy(gameObject);
		}

		//UI
		ThisEnemyHitPoints.UiEnemy.UpdateAlertFillAmmount(1, (AiStateMachine.Action & AiState.SHOW_AGGRO) != 0,
			(AiStateMachine.Action & AiState.SHOW_QUESTIONMARK) != 0,
			AiStateMachine.Action == AiState.AssassinationStun);
		// The navmesh agent's speed follows the animation controller's speed.
		NavMeshAgent.speed = MecanimController.SpeedFromAnimator;

		_receivedHit = false;
	}

	/// <summary>
	/// Turns to face the last known player position, keeping only yaw. The slerp factor is
	/// deltaTime * angularSpeed / 360 * 5; for example, an angular speed of 120 and a delta of 0.1
	/// s give about 0.17 per tick.
	/// </summary>
	private void RotateTowardsPlayer()
	{
		// Determine which direction to rotate towards
		var targetRotation = Quaternion.LookRotation(_lastOpponentPosition - MyTransform.position);
		targetRotation.x = 0;
		targetRotation.z = 0;
		// Calculate a rotation a step closer to the target and applies rotation to this object
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, _deltaTime * (NavMeshAgent.angularSpeed / 360f) * 5);
	}

	/// <summary>
	/// The first list entry's enabled flag stands for the whole group, so all toggles (and the FoV)
	/// happen only when that entry differs from the request. An empty list does nothing.
	/// </summary>
	private void SetComponentsState(bool state)
	{
		if (DisableWhenFarFromPlayer.Count > 0 && DisableWhenFarFromPlayer[0].enabled != state)
		{
			for (int i = 0; i < DisableWhenFarFromPlayer.Count; i++)
			{
				DisableWhenFarFromPlayer[i].enabled = state;
			}
			FoV.enabled = state;
		}
	}

	/// <summary>
	/// Adds this guard as a follower of the player when a transition enters the aggro state group,
	/// and removes it when a transition leaves. Moves within the same group change nothing.
	/// </summary>
	public void GlobalStateChange(AiState previous, AiState next)
	{
		// Only group boundary crossings count; the previous and next states are compared against
		// the same STATE_WITH_AGGRO mask.
		if ((previous & AiState.STATE_WITH_AGGRO) == 0 && (next & AiState.STATE_WITH_AGGRO) != 0)
		{
			((CharacterDie)Opponent).AddFollower(this);
		}
		else if ((previous & AiState.STATE_WITH_AGGRO) != 0 && (next & AiState.STATE_WITH_AGGRO) == 0)
		{
			((CharacterDie)Opponent).RemoveFollower(this);
		}
	}

	#endregion

	#region BSM

	/// <summary>
	/// Reports whether the given state's entry condition holds right now. Idle is always allowed,
	/// and states not listed always refuse.
	/// </summary>
	public bool BSM_Init(AiState state, AiState currentState)
	{
		switch (state)
		{
			case AiState.AssassinationStun: return AssassinationStunInit();
			case AiState.Attacking: return AttackInit();
			case AiState.NightFollow: return NightFollowInit();
			case AiState.BowFight: return BowFightInit();
			case AiState.Chasing: return ChaseInit();
			case AiState.PatrollingSearchpoints: return SearchInit();
			case AiState.HearedSomething: return HeardSomethingInit();
			case AiState.WaitingBeforeNoAggroMove: return WaitingBeforeNoAggroMoveInit();
			case AiState.MovingToLastOpponentLocation_NO_Aggro: return MoveToLastLocationWithoutAggroInit();
			case AiState.MovingToLastOpponentLocation_WITH_Aggro: return MoveToLastLocationWithAggroInit();
			case AiState.CallingHelp: return CallForHelpInit();
			case AiState.GoingToCaller: return GoToCallerInit();
			case AiState.Idle: return true;
			default: return false;
		}
	}

	/// <summary>
	/// Per-state entry setup. Both move-to-last-location variants share one entry routine.
	/// </summary>
	public void BSM_OnEnter(AiState state, AiState previousState)
	{
		switch (state)
		{
			case AiState.AssassinationStun: AssassinationStunOnEnter(); break;
			case AiState.Attacking: AttackOnEnter(); break;
			case AiState.BowFight: BowFightOnEnter(); break;
			case AiState.NightFollow: NightFollowOnEnter(); break;
			case AiState.Chasing: ChaseOnEnter(); break;
			case AiState.PatrollingSearchpoints: SearchOnEnter(); break;
			case AiState.WaitingBeforeNoAggroMove: WaitingBeforeNoAggroMoveOnEnter(); break;
			case AiState.HearedSomething: HeardSomethingOnEnter(); break;
			case AiState.MovingToLastOpponentLocation_NO_Aggro:
			case AiState.MovingToLastOpponentLocation_WITH_Aggro: MoveToLastLocationOnEnter(); break;
			case AiState.CallingHelp: CallForHelpOnEnter(); break;
			case AiState.GoingToCaller: GoToCallerOnEnter(); break;
			case AiState.Idle: PassiveOnEnter(); break;
		}
	}

	/// <summary>
	/// Idle runs the passive routine and records the time, which WaitingBeforeNoAggroMoveInit uses
	/// to allow a short pause right after idling.
	/// </summary>
	public void BSM_OnUpdate(AiState state)
	{
		switch (state)
		{
			case AiState.AssassinationStun: AssassinationStunOnUpdate(); break;
			case AiState.Attacking: AttackOnUpdate(); break;
			case AiState.BowFight: BowFightOnUpdate(); break;
			case AiState.NightFollow: NightFollowOnUpdate(); break;
			case AiState.Chasing: ChaseOnUpdate(); break;
			case AiState.PatrollingSearchpoints: SearchOnUpdate(); break;
			case AiState.HearedSomething: HeardSomethingOnUpdate(); break;
			case AiState.MovingToLastOpponentLocation_NO_Aggro: MoveToLastLocationOnUpdate(); break;
			case AiState.MovingToLastOpponentLocation_WITH_Aggro: MoveToLastLocationOnUpdate(); break;
			case AiState.CallingHelp: CallForHelpOnUpdate(); break;
			case AiState.GoingToCaller: GoToCallerOnUpdate(); break;
			case AiState.Idle:
				_passiveOnUpdate(); _lastTimeInIdle = Time.time; break;
		}
	}

	/// <summary>
	/// Chasing reuses AttackOnExit, so leaving it also restores the non-fighting stopping distance.
	/// </summary>
	public void BSM_OnExit(AiState state, AiState nextState)
	{
		switch (state)
		{
			case AiState.AssassinationStun: AssassinationStunOnExit(); break;
			case AiState.Attacking: AttackOnExit(); break;
			case AiState.BowFight: BowFightOnExit(); break;
			case AiState.NightFollow: break;
			case AiState.Chasing: AttackOnExit(); break;
			case AiState.PatrollingSearchpoints: SearchOnExit(); break;
			case AiState.HearedSomething: HeardSomethingOnExit(); break;
			case AiState.MovingToLastOpponentLocation_NO_Aggro:
			case AiState.MovingToLastOpponentLocation_WITH_Aggro: break;
			case AiState.CallingHelp: CallForHelpOnExit(); break;
			case AiState.GoingToCaller: GoToCallerOnExit(); break;
			case AiState.Idle: PassiveOnExit(); break;
		}
	}

	#endregion

	/// <summary>
	/// Snaps the guard to the nearest navmesh point within 10 units. A result within 1 unit of the
	/// world origin counts as not found. The spawn info is recorded only on success, and the error
	/// is logged only once.
	/// </summary>
	private bool CheckIfIsOnNavmesh()
	{ 
		NavmeshController.GetClosestPoint(MyTransform.position, Vector3.zero, out var newPosition, 10, true);
		MyTransform.position = newPosition;
		if (Vector3.Distance(Vector3.zero, MyTransform.position) > 1)
		{
			_spawnInfo = new Pair<Vector3, Vector3>(MyTransform.position, MyTransform.eulerAngles);
			return true;
		}
		else if (!_loggedNavmeshError)
		{
			Debug.LogError(string.Format("mob is spawned outside navmesh: {0}", name), gameObject);
			_loggedNavmeshError = true;
		}
		return false;
	}

	/// <summary>
	/// Throttles path requests: each call recalculates when forced, when within the first
	/// threshold, or once the random delay has passed. Beyond 100 units the delay is a whole number
	/// of seconds, 2–9 up to 200 units and 8–19 beyond. Only complete, non-empty paths are applied.
	/// Unscaled time is used, so pausing does not stall the timer.
	/// </summary>
	private void SetDestination(Vector3 position, bool force = false, bool alreadyCalculatedPath = false)
	{
		if (force || _squeredDistanceToPlayer < SqueredTresholdOne ||
			_lastTimeSetDestinationInRealTime + _nextNavmeshCalculation < Time.unscaledTime)
		{
			if (!alreadyCalculatedPath)
			{
				// alreadyCalculatedPath lets a caller reuse a path already in _path.
				NavMesh.CalculatePath(transform.position, position, NavMesh.AllAreas, _path);
			}
			if (_path.corners.Length > 0 && _path.status == Status.PathComplete)
			{
				NavMeshAgent.SetPath(_path);
			}

			if (_squeredDistanceToPlayer > SqueredTresholdOne)
			{
				if (_squeredDistanceToPlayer < SqueredTresholdTwo)
				{
					_nextNavmeshCalculation = Random.Range(2, 10);
				}
				else
				{
					_nextNavmeshCalculation = Random.Range(8, 20);
				}
			}

			_lastTimeSetDestinationInRealTime = Time.unscaledTime;
		}
	}

	private bool WasOpponentSeenRecently()
	{
		return Time.time - _lastTimeSeenInRealTime < SeeAfterHideTime;
	}

	private bool WasOpponentHeardRecently()
	{
		return Time.time - _lastTimeHeardInRealTime < HearAfterHideTime;
	}

	#region Patrol

	float _timeInPathPendingDebug = 0;
	float _timeInOutOfWaypointRange = 0;

	/// <summary>
	/// Waits at a waypoint for its stay time, then moves to the next one. An agent that is idle yet
	/// still far from its target also moves on. When the chain ends, it switches to the
	/// spawn-return Idle routine. Both debug timers log after 10 seconds and then reset.
	/// </summary>
	void Patrol()
	{
		if (!NavMeshAgent.pathPending)
		{
			_timeInPathPendingDebug = 0;
			if (NavMeshAgent.remainingDistance <= NavMeshAgent.stoppingDistance && _timeInWaypoint <= _currentWaypointStaytime)
			{
				SetMovementActivityAndActionType(CharacterStateType.Idle, CharacterStateType.Disarmed, CharacterInterruptableActivityType.NONE);
				_timeInWaypoint += _deltaTime;
			}

			// The second clause handles an agent standing still short of its waypoint, so patrol
			// does not hang there.
			if (_timeInWaypoint > _currentWaypointStaytime || (MecanimController.CurrentMovementStateType == CharacterStateType.Idle && NavMeshAgent.remainingDistance > NavMeshAgent.stoppingDistance))
			{
				CurrentWaypoint = CurrentWaypoint.GetNextWaypoint();
				if (CurrentWaypoint == null)
				{
					_passiveOnUpdate = Idle;
					_timeInOutOfWaypointRange = 0;
					return;
				}
				else
				{
					_currentWaypointStaytime = CurrentWaypoint.GetStayTime();
					_timeInWaypoint = 0f;
					SetWaypoint();
				}
			}
			if (_timeInWaypoint > 0.1f && NavMeshAgent.remainingDistance > NavMeshAgent.stoppingDistance)
			{
				_timeInOutOfWaypointRange += _deltaTime;
				if (_timeInOutOfWaypointRange > 10)
				{
					_timeInOutOfWaypointRange = 0;
					Debug.LogErrorFormat("NPC {0} on position {1} is too far from target {2}", name, transform.position, NavMeshAgent.destination);
				}
			}
			else
			{
				_timeInOutOfWaypointRange = 0;
			}
		}
		else
		{
			_timeInPathPendingDebug += _deltaTime;
			if (_timeInPathPendingDebug > 10)
			{
				_timeInPathPendingDebug = 0;
				Debug.LogErrorFormat("Pathpending takes too long for npc {0} on position {1}", name, transform.position);
			}
		}
	}

	/// <summary>
	/// Delays the activity change by the given time so the arm or disarm animation can play first.
	/// NONE means only wait.
	/// </summary>
	protected IEnumerator WaitForAnimationEnd(float time = 0.2f, CharacterStateType ActivityStateType = CharacterStateType.NONE)
	{
		yield return new WaitForSeconds(time);
		if (ActivityStateType != CharacterStateType.NONE)
		{
			SetActivityState(ActivityStateType);
		}
	}
	#endregion

	#region BowFight

	private int _chaseingTimer;

	/// <summary>
	/// Bow fight starts only after more than 5 seconds of chasing, and only while the chase
	/// conditions still hold.
	/// </summary>
	public bool BowFightInit()
	{
		return _timeInChase > TimeInChaseToStartShooting && ChaseInit();
	}

	public void BowFightOnEnter()
	{
		SetMovementActivityAndActionType(CharacterStateType.Walking, CharacterStateType.Arming, CharacterInterruptableActivityType.NONE);
		// false selects the bow; BowFightOnExit switches back to the axe.
		RequestWeaponChange(false);
	}

	public void BowFightOnUpdate()
	{
		ForceNerbyFriendsToChase();
		transform.LookAt(Opponent.transform);

		const float clipLength = 4f;
		// Fires at most once every 4 seconds, only when no attack coroutine is running and the
		// weapon is armed.
		if (TimeSinceLastAttackStart > clipLength && !_attackInProgress && MecanimController.CurrentActivityStateType == CharacterStateType.Armed)
		{
			StartCoroutine(DistanceAttack());
		}
		SetDestination(Opponent.transform.position);
	}

	public void BowFightOnExit()
	{
		_timeInChase = 0f;
		SetMovementActivityAndActionType(CharacterStateType.Walking, CharacterStateType.Arming, CharacterInterruptableActivityType.NONE);
		RequestWeaponChange(true);
	}

	#endregion

	/// <summary>
	/// Called by nearby guards; it maxes alert and aggro and takes the player's current position as
	/// the last known one.
	/// </summary>
	public void ForceChase()
	{
		AlertLevel = 1;
		Aggro = true;
		
		_lastOpponentPosition = Opponent.transform.position;
	}

	#region AssassinationStun

	/// <summary>
	/// Enters stun only when the player's fighting object reports an assassination stun on this
	/// guard.
	/// </summary>
	public bool AssassinationStunInit()
	{
		return _playerCharacter.Action.FightingObject.IsStunFromAssassination(this.gameObject);
	}

	public void AssassinationStunOnEnter()
	{
		NavmeshController.SetDestinationIfDifferent(transform.position, NavMeshAgent);
		MecanimController.ActivityStateMachine.TargetTimer = 3.0f;
		SetMovementActivityAndActionType(CharacterStateType.Idle, CharacterStateType.Staggered, CharacterInterruptableActivityType.NONE);
		// The agent is disabled for the stun and re-enabled in AssassinationStunOnExit, after its
		// destination was pinned to its own position.
		NavMeshAgent.enabled = false;
	}

	public void AssassinationStunOnUpdate()
	{
	}

	public void AssassinationStunOnExit()
	{
		NavMeshAgent.enabled = true;
		SetMovementActivityAndActionType(CharacterStateType.Idle, CharacterStateType.Armed, CharacterInterruptableActivityType.NONE);
	}

	#endregion

	#region Chase

	private float _playerOutOfRangeInRealTime;

	/// <summary>
	/// True while alerted with recent sight, or within 2 seconds of entering the chase. Failing
	/// frames add up, and chase holds until more than 2 seconds have gathered; any success resets
	/// the total.
	/// </summary>
	public bool ChaseInit()
	{
		var res = _isAlerted && _recentlySeenPlayer ||
			Time.time - _lastTimeChaseInRealTime < 2f;

		if (!res)
		{
			_playerOutOfRangeInRealTime += _timeSinceLastFrame;
		}
		else
		{
			_playerOutOfRangeInRealTime = 0f;
		}

		return res || _playerOutOfRangeInRealTime <= 2;
	}

	/// <summary>
	/// Resets chase time for BowFightInit and marks full aggro, which later lets
	/// MoveToLastLocationWithAggroInit and SearchInit pass.
	/// </summary>
	public void ChaseOnEnter()
	{
		_timeInChase = 0f;
		_everInFullAggro = true;
		_lastTimeChaseInRealTime = Time.time;

		SetMovementActivityAndActionType(CharacterStateType.Running, CharacterStateType.Arming, CharacterInterruptableActivityType.NONE);

		AiSpeech.GenerateSpeechBubble(Situation.NewAggro, SpeechType.Enemy, transform);
	}

	public void ChaseOnUpdate()
	{
		_timeInChase += _timeSinceLastFrame;
		ForceNerbyFriendsToChase();

		SetDestination(Opponent.transform.position);
	}

	/// <summary>
	/// At most once every 2 seconds, pushes ForceChase to every registered guard within 100 units.
	/// Skipped while the player is set to assassinate or has stunned this guard. The timer is
	/// shared with the search broadcast in SearchOnUpdate.
	/// </summary>
	private void ForceNerbyFriendsToChase()
	{
		if (Time.time - _lastSearchFriendsTimeout > 2f && _seenOrHeardPlayer && !_playerCharacter.Action.FightingObject.NextAttackIsAssasinate(gameObject) && !_playerCharacter.Action.FightingObject.IsStunFromAssassination(this.gameObject))
		{
			_lastSearchFriendsTimeout = Time.time;
			StaticTagFinder.AiManager.GetAgentsInRangeFlat(MyTransform.position, 100, _foundGuards, out int counter);
			for (int i = 0; i <= counter; i++)
			{
				EnemyPatrolFight enemy = StaticTagFinder.AiManager.GetAgent(_foundGuards[i]);
				if (enemy.Id != Id)
				{
					enemy.ForceChase();
				}
			}
		}
	}

	#endregion

	#region Attack

	private float _atAttackRange;
	private bool _prevAttackDistance;

	/// <summary>
	/// Compares squared distance against _atAttackRange, which is 225 (15 units) normally and 16 (4
	/// units) when the player is hidden. The sphere click collider is toggled only on in/out
	/// transitions. A player whose work type is not Walking makes this guard request Idle movement.
	/// </summary>
	public bool AtAttackDistance()
	{
		if (_squeredDistanceToPlayer < _atAttackRange)
		{
			var characterDie = Opponent as CharacterDie;
			if (characterDie != null && (characterDie.Character.Action.WorkType != WorkType.Walking))
			{
				MecanimController.RequestMovementState(CharacterStateType.Idle);
			}
			if (!_prevAttackDistance)
			{
				SphereClickCollider.enabled = true;
			}
			_prevAttackDistance = true;
			return true;
		}

		if (_prevAttackDistance)
		{
			SphereClickCollider.enabled = false;
		}
		_prevAttackDistance = false;
		return false;
	}

	public bool AttackInit()
	{
		return AtAttackDistance() && _isAlerted;
	}

	/// <summary>
	/// Keeps the current movement state and only arms. Fighting stopping distance stays until
	/// AttackOnExit.
	/// </summary>
	public void AttackOnEnter()
	{
		MecanimController.SetStoppingDistance(StoppingDistanceType.Fighting, 2f);
		SetMovementActivityAndActionType(MecanimController.CurrentMovementStateType, CharacterStateType.Arming, CharacterInterruptableActivityType.NONE);
		_everInFullAggro = true;
	}

	public void AttackOnExit()
	{
		MecanimController.SetStoppingDistance(StoppingDistanceType.NotFighting, 2f);
	}

	public void AttackOnUpdate()
	{
		ForceNerbyFriendsToChase();

		var dir = Opponent.transform.position - transform.position;
		// Snaps to face the player only when they are more than 60 degrees off the forward axis.
		if (Vector3.Angle(dir, transform.forward) > 60)
		{
			transform.LookAt(Opponent.transform);
		}

		const float clipLength = 1.5f;
		// A new swing can start once 1.5 seconds have passed since the last swing began. The
		// coroutine itself takes 1 second.
		if (TimeSinceLastAttackStart > clipLength && !_attackInProgress && MecanimController.CurrentActivityStateType == CharacterStateType.Armed)
		{
			StartCoroutine(MeleAttack());
		}
	}

	#endregion

	#region NightFollow

	/// <summary>
	/// Night follow is allowed once the scavenge hour has passed; it runs straight at the player.
	/// </summary>
	public bool NightFollowInit()
	{
		return StaticTagFinder.ScavengeManager.ScavengeHourPassed;
	}

	public void NightFollowOnEnter()
	{
		SetMovementActivityAndActionType(CharacterStateType.Running, CharacterStateType.Arming, CharacterInterruptableActivityType.NONE);
	}

	public void NightFollowOnUpdate()
	{
		SetDestination(_playerCharacter.transform.position);
	}

	#endregion

	#region Attack

	/// <summary>
	/// Wind-up, then release after 0.5 s, then 0.5 s of recovery. Damage is applied elsewhere
	/// through TryApplyingMeleeDamage.
	/// </summary>
	private IEnumerator MeleAttack()
	{
		_attackInProgress = true;
		MecanimController.RequestActivityState(CharacterStateType.AttackAttempt);
		TimeSinceLastAttackStart = 0f;

		yield return new WaitForSeconds(0.5f);

		MecanimController.RequestActivityState(CharacterStateType.AttackRelease);

		yield return new WaitForSeconds(0.5f);

		_attackInProgress = false;
	}

	/// <summary>
	/// Raycasts from 8 units above the guard. With a clear line it draws, releases after 0.6 s, and
	/// falls back to Armed if the arrow could not leave. A blocked line still holds the attack lock
	/// for 1.6 s, so a retry waits the same total time.
	/// </summary>
	private IEnumerator DistanceAttack()
	{
		TimeSinceLastAttackStart = 0f;
		if (InitializeHit(transform.position + Vector3.up * 8f))
		{
			_attackInProgress = true;
			SetActivityState(CharacterStateType.AttackAttempt);
			TimeSinceLastAttackStart = 0f;

			yield return new WaitForSeconds(0.6f);

			SetActivityState(CharacterStateType.AttackRelease);
			if (MecanimController.VisibleEquipment.Weapon != null &&
				MecanimController.VisibleEquipment.Weapon.EquipmentSpecyficType == GV.EquipmentSpecyficType.Bow &&
				!ReleaseArrow(MecanimController.VisibleEquipment.ArrowReleased()))
			{
				SetActivityState(CharacterStateType.Armed);
			}

			yield return new WaitForSeconds(1f);

			_attackInProgress = false;
		}
		else
		{
			_attackInProgress = true;
			yield return new WaitForSeconds(1.6f);
			_attackInProgress = false;
		}
	}

	/// <summary>
	/// Adds random spread only when the player moves faster than 0.1 units per second. The radius
	/// is 17 * distance / 80, so a player 160 units away gets up to 34 units. The spread stays flat
	/// because y is zeroed.
	/// </summary>
	private bool ReleaseArrow(Vector3 startPos)
	{
		if (InitializeHit(startPos))
		{
			var playerCurrentVelocity = _playerCharacter.Action.NavMeshAgent.velocity;
			Vector3 randomOffset = Vector3.zero;
			if (playerCurrentVelocity.magnitude > 0.1f)
			{
				float distance = Mathf.Sqrt(_squeredDistanceToPlayer);
				Vector2 r = Random.insideUnitCircle * RandomShoot * (distance / 80f);
				randomOffset = new Vector3(r.x, _playerCharacter.transform.position.y, r.y);
			}
			randomOffset.y = 0f;
			var sample = randomOffset;
			var arrow = Instantiate(Arrow, startPos, Quaternion.identity);
			var offset = 8f * Vector3.up;
			var playerPos = _playerCharacter.transform.position + offset;
			
			arrow.StartProjectile(arrow.transform.position, playerPos, transform, sample);
			
			return true;
		}
		return false;
	}

	private RaycastHit[] _bowHitsArray;
	/// <summary>
	/// Among all hits, excluding this guard's own object and hierarchy, takes the collider whose
	/// transform is nearest this guard. The shot is clear when nothing is hit or that collider is
	/// tagged "Character". The ray reaches 10 units past the player.
	/// </summary>
	private bool InitializeHit(Vector3 startPos)
	{
		var playerPos = _playerCharacter.transform.position;
		var offset = 8f * Vector3.up;
		var targetPos = playerPos + offset;
		Debug.DrawRay(startPos, (targetPos - startPos).normalized, Color.blue, 5f);

		int res = Physics.RaycastNonAlloc(new Ray(startPos, (targetPos - startPos).normalized), _bowHitsArray, Mathf.Sqrt(_squeredDistanceToPlayer) + 10, LayerMasks.ProjectileCollisions);

		GameObject closest = null;
		float closestDist = float.MaxValue;

		for (int i = 0; i < res; i++)
		{
			var raycastHit = _bowHitsArray[i];
			if (raycastHit.collider.gameObject != gameObject)
			{
				if (raycastHit.collider.gameObject.transform.root == null || raycastHit.collider.gameObject.transform.root != transform)
				{
					var dist = (raycastHit.collider.transform.position - transform.position).sqrMagnitude;
					if (dist < closestDist)
					{
						closestDist = dist;
						closest = raycastHit.collider.gameObject;
					}
				}
			}
		}

		if (closest == null || closest.tag == "Character")
		{
			return true;
		}

		return false;
	}

	#endregion

	/// <summary>
	/// true equips the axe prefab and false the bow, both by prefab name.
	/// </summary>
	private void RequestWeaponChange(bool mele)
	{
		if (mele)
		{
			Equipment.Equip("prefab_BeardedAxe", Assets.Scripts.RaceEnum.Race.None, false);
		}
		else
		{
			Equipment.Equip("prefab_reflective_bow", Assets.Scripts.RaceEnum.Race.None, false);
		}
	}

	/// <summary>
	/// _weaponDrawed keeps hide and draw from re-triggering. The final activity is set 0.5 s later,
	/// after the animation.
	/// </summary>
	public void HideWeapon()
	{
		if (_weaponDrawed)
		{
			SetMovementActivityAndActionType(MecanimController.CurrentMovementStateType, CharacterStateType.Disarming,
				CharacterInterruptableActivityType.NONE);
			StartCoroutine(WaitForAnimationEnd(0.5f, CharacterStateType.Disarmed));
			_weaponDrawed = false;
		}
	}

	protected void DrawWeapon()
	{
		if (!_weaponDrawed)
		{
			SetMovementActivityAndActionType(MecanimController.CurrentMovementStateType, CharacterStateType.Arming,
				CharacterInterruptableActivityType.NONE);
			StartCoroutine(WaitForAnimationEnd(0.5f, CharacterStateType.Arming));
			_weaponDrawed = true;
		}
	}

	/// <summary>
	/// Runs only when in reach. If the player is holding a block, this guard is staggered for 1
	/// second instead. Otherwise it deals AttackPower scaled by DamageMod and plays the hit
	/// reaction. Any non-fighting interaction the player is doing is broken off.
	/// </summary>
	public override void TryApplyingMeleeDamage()
	{
		if (AtAttackDistance())
		{
			if (Opponent.MecanimControllerOfFightTarget.CurrentActivityStateType == CharacterStateType.BlockHold)
			{
				MecanimController.ActivityStateMachine.TargetTimer = 1.0f;
				MecanimController.RequestActivityState(CharacterStateType.Staggered);
			}
			else
			{
				ApplyMeleeDamage(Opponent, EnemyConstants.AttackPower * DamageMod, false, ThisEnemyHitPoints);
				Opponent.MecanimControllerOfFightTarget.ReceiveHitAnimation();
			}

			if (_playerCharacter != null)
			{
				if (_playerCharacter.Action.IsInteractingWithObject && _playerCharacter.Action.WorkType != WorkType.Fighting &&
					_playerCharacter.Action.WorkType != WorkType.None)
				{
					_playerCharacter.Action.BreakWork();
				}
			}
		}
	}

	#region Heard

	/// <summary>
	/// Only for a guard not yet alerted whose alert lies strictly between 0.05 and 0.95, with no
	/// recent sight.
	/// </summary>
	public bool HeardSomethingInit()
	{
		return !_isAlerted && AlertLevel < 0.95f && AlertLevel > 0.05f && !_recentlySeenPlayer;
	}

	public void HeardSomethingOnEnter()
	{
		// Forcing a path to its own position stops the guard at once, past the throttling.
		SetDestination(transform.position, true);
		MecanimController.RequestMovementState(CharacterStateType.Idle);
		// Random.Range with ints excludes the top value, so this is a 50% chance of a speech
		// bubble.
		if (Random.Range(0, 2) == 0)
		{
			AiSpeech.GenerateSpeechBubble(Situation.HearedSomething, SpeechType.Enemy, transform);
		}
	}

	private void HeardSomethingOnExit()
	{
	}

	public void HeardSomethingOnUpdate()
	{
	}

	#endregion

	#region PlayerVisibility
	/// <summary>
	/// Resets attack range to 15 units each frame. Within 4 units the player is both seen and
	/// heard, unless standing behind the guard or lining up an assassination.
	/// </summary>
	private void GetPlayerVisibility(out bool seeEnemy, out bool heardEnemy)
	{
		_atAttackRange = 225;
		var isPlayerBehindGuard = AiCharacterSearchHelper.IsPlayerBehindGuard(transform,
			Opponent.transform, _squeredDistanceToPlayer);
		if (GetOpponentDistance < 4f && !isPlayerBehindGuard && 
			!_playerCharacter.Action.FightingObject.NextAttackIsAssasinate(gameObject))
		{
			seeEnemy = true;
			heardEnemy = true;
		}
		else
		{
			// A hidden player before the scavenge hour ends can be neither seen nor heard, and the
			// guard's reach shrinks to 4 units.
			if (_playerCharacter.IsHidden && !StaticTagFinder.ScavengeManager.ScavengeHourPassed)
			{
				heardEnemy = false;
				seeEnemy = false;
				_atAttackRange = 16f;
			}
			else
			{
				heardEnemy = AiCharacterSearchHelper.CheckIfCanHearCharacter(_playerCharacter, HearingAndSeeingMod) &&
				              !_playerCharacter.Action.FightingObject.NextAttackIsAssasinate(gameObject);
				// Being hit counts as seeing, but never while the player is hidden or about to
				// assassinate.
				seeEnemy = (FoV.PlayerIsVisible || _receivedHit) && !_playerCharacter.IsHidden &&
				           !_playerCharacter.Action.FightingObject.NextAttackIsAssasinate(gameObject);
			}
		}
	}

	#endregion

	#region Call

	private bool CallForHelpInit()
	{
		// A help call needs calls unlocked and the search conditions met. The guard must have
		// finished at least one search before and must not be answering another call itself.
		return _callFriendsAvaliable && SearchInit() && _timesInSearch > 0 && _callerId == 0;
	}

	private void CallForHelpOnEnter()
	{
		_callTime = Time.time;

		// Every other guard within 200 units gets this guard's Id as caller and is recorded. Each
		// recruit also lengthens this guard's search limit.
		StaticTagFinder.AiManager.GetAgentsInRangeFlat(MyTransform.position, 200, _foundGuards, out int counter);
		for (int i = 0; i <= counter; i++)
		{
			EnemyPatrolFight enemy = StaticTagFinder.AiManager.GetAgent(_foundGuards[i]);
			if (enemy.Id != Id)
			{
				enemy.ForceGoToCaller(this);
				_calledAllies.Add(enemy.Id);
				_searchMaxTime = EnemyConstants.MaxSearchingTimeFromBigCall;
			}
		}
		_callersOnRoute = counter;

		SetMovementActivityAndActionType(CharacterStateType.Idle, CharacterStateType.Armed, CharacterInterruptableActivityType.NONE);
	}

	/// <summary>
	/// With no recruits, searching restarts after 5 seconds. With recruits, it waits for all to
	/// arrive or 15 seconds, then restarts the search and hands its start time to every recruit.
	/// </summary>
	private void CallForHelpOnUpdate()
	{
		if (_calledAllies.Count == 0 && Time.time - _callTime > 5f)
		{
			_timesInSearch = 0;
			SearchStart();
		}
		else if (_calledAllies.Count > 0)
		{
			if (_callersOnRoute == 0 || (Time.time - _callTime > 15f))
			{
				SearchStart();
				_timesInSearch = 0;
				for (int i = 0; i < _calledAllies.Count; i++)
				{
					EnemyPatrolFight enemy = StaticTagFinder.AiManager.GetAgent(_calledAllies[i]);
					enemy.ForceSearchFromCall(_searchStarted);
				}
			}
		}
	}

	private void CallForHelpOnExit()
	{
		_callersOnRoute = 0;
	}


	/// <summary>
	/// Only guards still bound to a caller react. Clearing _callerId ends GoToCallerInit, and the
	/// longer big-call search limit applies.
	/// </summary>
	public void ForceSearchFromCall(int searchStarted)
	{
		if (_callerId != 0)
		{
			_callerId = 0;
			_timesInSearch = 0;
			_searchMaxTime = EnemyConstants.MaxSearchingTimeFromBigCall;
			ForceSearch(searchStarted);
		}
	}

	/// <summary>
	/// Called once by each recruit on arrival. CallForHelpOnUpdate waits for this count to reach
	/// zero.
	/// </summary>
	public void CalledFinishedWalk()
	{
		_callersOnRoute--;
	}

	#endregion

	#region GoToCaller

	private void ForceGoToCaller(EnemyPatrolFight caller)
	{
		_callerId = caller.Id;
	}

	/// <summary>
	/// Any non-zero caller Id keeps this state valid until GoToCallerOnExit clears it.
	/// </summary>
	private bool GoToCallerInit()
	{
		return _callerId != 0;
	}

	private bool _reachedCaller;

	private void GoToCallerOnEnter()
	{
		var caller = StaticTagFinder.AiManager.GetAgent(_callerId);

		// A 10-unit stopping distance makes recruits stop around the caller instead of on it.
		MecanimController.SetStoppingDistance(StoppingDistanceType.NotFighting, 10f);
		SetDestination(caller.MyTransform.position, true);
		SetMovementActivityAndActionType(CharacterStateType.Running, CharacterStateType.Disarmed, CharacterInterruptableActivityType.NONE);
	}


	private void GoToCallerOnUpdate()
	{
		// _reachedCaller keeps the arrival report to one per trip.
		if (!NavMeshAgent.pathPending && !_reachedCaller && NavMeshAgent.remainingDistance <= NavMeshAgent.stoppingDistance)
		{
			var caller = StaticTagFinder.AiManager.GetAgent(_callerId);
			caller.CalledFinishedWalk();
			_reachedCaller = true;
		}
	}

	private void GoToCallerOnExit()
	{
		MecanimController.SetStoppingDistance(StoppingDistanceType.NotFighting, 2f);
		_callerId = 0;
		_reachedCaller = false;
	}

	#endregion

	#region MoveToLastLocation
	/// <summary>
	/// A brief armed pause, allowed only within 2 seconds of the last Idle update and only when a
	/// no-aggro move would be valid.
	/// </summary>
	private bool WaitingBeforeNoAggroMoveInit()
	{
		return Time.time - _lastTimeInIdle < 2 && MoveToLastLocationWithoutAggroInit();
	}

	private void WaitingBeforeNoAggroMoveOnEnter()
	{
		SetMovementActivityAndActionType(CharacterStateType.Idle, CharacterStateType.Arming, CharacterInterruptableActivityType.NONE);
	}

	/// <summary>
	/// For guards that have been in full aggro. It needs a stored last position farther than the
	/// stopping distance.
	/// </summary>
	public bool MoveToLastLocationWithAggroInit()
	{
		return _everInFullAggro && _lastOpponentPosition != Vector3.zero && _distanceToLastOpponentLocation > NavMeshAgent.stoppingDistance;
	}

	public bool MoveToLastLocationWithoutAggroInit()
	{
		// For guards never in full aggro that either saw the player or reached 0.95 alert. It
		// needs the same stored position check.
		return !_everInFullAggro && (_everSeenPlayer || AlertLevel >= 0.95f) && _lastOpponentPosition != Vector3.zero && _distanceToLastOpponentLocation > NavMeshAgent.stoppingDistance;
	}

	public void MoveToLastLocationOnUpdate()
	{
		SetDestination(_lastOpponentPosition);
	}

	public void MoveToLastLocationOnEnter()
	{
		DrawWeapon();
		// Runs if the player was seen, walks if only heard.
		MecanimController.RequestMovementState(_everSeenPlayer ? CharacterStateType.Running : CharacterStateType.Walking);
	}
	#endregion

	/// <summary>
	/// Makes a player who is neither fighting nor running start a melee attack on this guard,
	/// breaking any interaction first.
	/// </summary>
	protected void TryAggroOpponent(FightTarget fightTarget)
	{
		var characterDie = fightTarget as CharacterDie;
		if (characterDie != null && (!characterDie.Character.Action.FightingObject.Fighting && (characterDie.Character.Action.MecanimController.CurrentMovementStateType != CharacterStateType.Running)))
		{
			if (characterDie.Character.Action.TargetInteractive != null)
			{
				characterDie.Character.Action.BreakWork();
			}

			characterDie.Character.Action.FightingObject.StartMeleeAttack(ThisEnemyHitPoints);
		}
	}

	/// <summary>
	/// Walks back to the spawn point. Once within stopping distance it stands idle and restores the
	/// spawn facing.
	/// </summary>
	private void Idle()
	{
		if(NavMeshAgent.remainingDistance > NavMeshAgent.stoppingDistance)
		{
			SetMovementActivityAndActionType(CharacterStateType.Walking, CharacterStateType.Disarmed, CharacterInterruptableActivityType.NONE);
		}
		else
		{
			SetMovementActivityAndActionType(CharacterStateType.Idle, CharacterStateType.Disarmed, CharacterInterruptableActivityType.NONE);
			transform.eulerAngles = _spawnInfo.Second;
		}

		SetDestination(_spawnInfo.First);
	}

	private void SetWaypoint()
	{
		SetMovementActivityAndActionType(CharacterStateType.Walking, CharacterStateType.Disarmed, CharacterInterruptableActivityType.NONE);

		// ForcePath builds the route into _path, which is applied directly and so skips
		// SetDestination's throttle.
		NavmeshController.ForcePath(CurrentWaypoint.GetWaypointPosition(), NavMeshAgent, _path);
		NavMeshAgent.SetPath(_path);
	}

	public void SetMovementActivityAndActionType(CharacterStateType movement, CharacterStateType activity, CharacterInterruptableActivityType interaptuble)
	{
		MecanimController.RequestMovementState(movement);
		SetActivityState(activity);
		MecanimController.ActionType = interaptuble;
	}

	/// <summary>
	/// Asking to arm while already armed keeps Armed, so the draw animation does not replay.
	/// </summary>
	public void SetActivityState(CharacterStateType activity)
	{
		if (MecanimController.CurrentActivityStateType == CharacterStateType.Armed && activity == CharacterStateType.Arming)
		{
			activity = CharacterStateType.Armed;
		}
		MecanimController.RequestActivityState(activity);
	}

	#region Search
	/// <summary>
	/// Takes the free searchpoint nearest the player among those within 200 units of them. If none
	/// is free, the previous CurrentSearchpoint, if any, is kept. The chosen point is marked taken
	/// and the guard walks there.
	/// </summary>
	public void StartSearchForEnemy()
	{
		FindSeachingPoints();
		float minDist = int.MaxValue;
		for (int i = 0; i < _closeSearchpoints.Count; i++)
		{
			var distance = (Opponent.transform.position - _closeSearchpoints[i].transform.position).sqrMagnitude;
			if (distance < minDist && !_closeSearchpoints[i].IsTaken)
			{
				minDist = distance;
				CurrentSearchpoint = _closeSearchpoints[i];
			}
		}
		if (CurrentSearchpoint != null)
		{
			CurrentSearchpoint.IsTaken = true;
			SetDestination(CurrentSearchpoint.transform.position, true);
		}
	}

	public bool SearchInit()
	{
		// Needs full aggro or a call, a cleared last position and alert. The search must be
		// unstarted or younger than _searchMaxTime scavenge minutes; for example, a start at
		// minute 100 with a limit of 60 passes through minute 159.
		return (_everInFullAggro || _wasCalledToPatrol) && _lastOpponentPosition == Vector3.zero &&
			(Castle.AbsoluteMinutesSinceScavange - _searchStarted < _searchMaxTime || _searchStarted == DefaultSearchValue) && _isAlerted;
	}

	public void SearchOnEnter()
	{
		SearchStart();
		AiSpeech.GenerateSpeechBubble(Situation.WhereYouHide, SpeechType.Enemy, transform);
	}

	/// <summary>
	/// Stamps the start in scavenge minutes; SearchInit and ForceSearch measure the window from it.
	/// </summary>
	private void SearchStart()
	{
		StartSearchForEnemy();
		_searchStarted = Castle.AbsoluteMinutesSinceScavange;
		SetMovementActivityAndActionType(CharacterStateType.Walking, CharacterStateType.Arming, CharacterInterruptableActivityType.NONE);
	}

	public void SearchOnUpdate()
	{
		// With no waypoint and no searchpoints there is nowhere to search, so the guard only
		// voices a line.
		if (CurrentWaypoint == null && _closeSearchpoints.Count == 0)
		{
			AiSpeech.GenerateSpeechBubble(Situation.IHopeHesDead, SpeechType.Enemy, transform);
		}
		else
		{
			// A guard that started its own search, not one called in, pushes its start time every
			// 2 seconds to each guard it can see within 200 units.
			if (!_wasCalledToPatrol && Time.time - _lastSearchFriendsTimeout > 2f)
			{
				_lastSearchFriendsTimeout = Time.time;
				StaticTagFinder.AiManager.GetAgentsThatCanBeSeenInRangeFlat(MyTransform.position, 200, _foundGuards, out int counter);
				for (int i = 0; i <= counter; i++)
				{
					EnemyPatrolFight enemy = StaticTagFinder.AiManager.GetAgent(_foundGuards[i]);
					if (enemy.Id != Id)
					{
						enemy.ForceSearch(_searchStarted);
					}
				}
			}

			if (!NavMeshAgent.pathPending)
			{
				if (NavMeshAgent.remainingDistance <= NavMeshAgent.stoppingDistance)
				{
					// Treated as arrived when there is no path or it is nearly stopped. After
					// waiting the minimum time it picks another point.
					if (!NavMeshAgent.hasPath || NavMeshAgent.velocity.sqrMagnitude <= 0.5f)
					{
						MecanimController.RequestMovementState(CharacterStateType.Idle);
						_timeInSearchpoint += _deltaTime;
						if (_timeInSearchpoint >= EnemyConstants.MinTimeToWaitOnSearchpoint)
						{
							GetNextSearchWaypoint();
						}
					}
				}
				else
				{
					MecanimController.RequestMovementState(CharacterStateType.Walking);
				}
			}
		}
	}

	/// <summary>
	/// Restores the marker, counts finished searches (CallForHelpInit requires at least one),
	/// resets the limit and frees the searchpoint.
	/// </summary>
	public void SearchOnExit()
	{
		_searchStarted = DefaultSearchValue;
		_wasCalledToPatrol = false;
		_timesInSearch++;
		_searchMaxTime = EnemyConstants.MaxSearchingTime;

		if (CurrentSearchpoint != null)
		{
			CurrentSearchpoint.IsTaken = false;
		}
	}
	#endregion

	#region Passive

	/// <summary>
	/// Returning to Idle wipes alert and the aggro memory flags, so later reactions start fresh.
	/// </summary>
	public void PassiveOnEnter()
	{
		ResetAlert();
	}

	private void PassiveOnExit()
	{
	}

	#endregion

	/// <summary>
	/// Rebuilds the candidate list from searchpoint colliders within 200 units of the player.
	/// </summary>
	private void FindSeachingPoints()
	{
		_closeSearchpoints.Clear();
		Collider[] hitColliders = null;
		float searchRange = 200;
		hitColliders = Physics.OverlapSphere(Opponent.Transform.position, searchRange, MaskConstans.EnemySearchpoints);

		for (var i = 0; i < hitColliders.Length; i++)
		{
			EnemySearchpoint searchpoint;
			if (hitColliders[i].TryGetComponent(out searchpoint))
			{
				_closeSearchpoints.Add(searchpoint);
			}
		}
	}

	/// <summary>
	/// Ensures at least 60 minutes of search remain. Example: limit 120, own start 0, now 100
	/// leaves 20, so the start becomes 100 - 120 + 60 = 40, giving 60 left. With the marker start,
	/// the remaining time is huge, so the given start is kept.
	/// </summary>
	public void ForceSearch(int searchStarted)
	{
		if (_searchMaxTime - (Castle.AbsoluteMinutesSinceScavange - _searchStarted) < 60)
		{
			searchStarted = Castle.AbsoluteMinutesSinceScavange - _searchMaxTime + 60;
		}
		AiSpeech.GenerateSpeechBubble(Situation.SeeingSomeoneSearching, SpeechType.Enemy, transform);
		_searchStarted = searchStarted;
		_wasCalledToPatrol = true;
		AlertLevel = 1;
		Aggro = true;
	}

	/// <summary>
	/// Frees the current point, then draws random candidate indices without replacement until a
	/// free point turns up. If none is free, the current point stays and is marked taken again.
	/// </summary>
	private void GetNextSearchWaypoint()
	{
		_timeInSearchpoint = 0f;
		if (CurrentSearchpoint != null)
		{
			CurrentSearchpoint.IsTaken = false;
		}
		EnemySearchpoint waypoint = null;
		List<int> indexes = new List<int>();
		for (int i = 0; i < _closeSearchpoints.Count; i++)
		{
			indexes.Add(i);
		}
		while (waypoint == null && indexes.Count > 0)
		{
			var rand = Random.Range(0, indexes.Count);
			if (!_closeSearchpoints[indexes[rand]].IsTaken)
			{
				waypoint = _closeSearchpoints[indexes[rand]];
			}
			indexes.RemoveAt(rand);
		}
		if (waypoint != null)
		{
			CurrentSearchpoint = waypoint;
			SetMovementActivityAndActionType(CharacterStateType.Walking, CharacterStateType.Arming, CharacterInterruptableActivityType.NONE);
			SetDestination(CurrentSearchpoint.transform.position, true);
		}
		if (CurrentSearchpoint != null)
		{
			CurrentSearchpoint.IsTaken = true;
		}
	}

	/// <summary>
	/// Called before Start, which reads EnemyData. Equipment is initialised on a child component.
	/// </summary>
	public void SetPatrolData(EnemyBaseData enemyData)
	{
		EnemyData = enemyData;
		CurrentWaypoint = StaticTagFinder.EnemyController.GetEnemyRandomWaypoint(enemyData.PossibleWaypoints);
		GetComponentInChildren<CharacterEquipment>().Initialize(Gender.Male);

	}

	/// <summary>
	/// Hides the cone and hearing marker, stops ticking by disabling the component, and notifies
	/// spawn listeners.
	/// </summary>
	public void GetKilled()
	{
		FoV.gameObject.SetActive(false);

		Opponent.PlayerInHearingRangeManager.HideHearingRangeForEnemy(gameObject);
		enabled = false;
		OnSpawnableDestroyed?.Invoke();
	}

	public void Disable()
	{
		enabled = false;
	}

	/// <summary>
	/// Picked up on the next processed frame: it bypasses the far-distance gate, counts as sight
	/// and can force full alert.
	/// </summary>
	public void GetHit()
	{
		_receivedHit = true;
	}

	public void ResetAlert()
	{
		AlertLevel = 0f;
		_isAlerted = false;
		_everSeenPlayer = false;
		_everInFullAggro = false;
	}

	/// <summary>
	/// Chooses the back highlight colour by visibility and re-applies the materials.
	/// </summary>
	public void ChangeBackHighlighColor(bool isVisible)
	{
		Highlighter.BackColor = isVisible ? EnemyConstants.BackHighlightColor : EnemyConstants.BackHighlightColorUnvisible;
		Highlighter.RefreshMaterials();
	}

	/// <summary>
	/// A one-shot new-day callback: it only unregisters itself.
	/// </summary>
	private void ChangeDespawnState()
	{
		CoreLoop.Instance.UnregisterNewDayAction(ChangeDespawnState);
	}

	/// <summary>
	/// Drops this guard's hearing-range entry from the player, if there is an opponent.
	/// </summary>
	public void Died()
	{
		if (Opponent != null)
		{
			Opponent.PlayerInHearingRangeManager.RemoveHeadingRangeForEnemy(gameObject);
		}
	}
}
