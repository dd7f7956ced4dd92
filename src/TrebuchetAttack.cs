/*
 * Schedules and fires siege bombardments (stones, corpses or arrows) at the castle on battle days,
 * then tracks what they leave behind: stone piles, rotting corpses, burning buildings and spent
 * arrows. TryInitTrebuchetAttackOnBastionBattle picks the bombardment, draws shot minutes into the
 * real and fake attack lists, fills a shuffled building/ground target pool and registers
 * TryToShoot as a per-minute action. TryToShoot fires each shot whose hour and minute match the
 * clock. Stone and corpse shots go through GetPlaceOfHit and InitStoneOrCorpseProjectile, and
 * arrows go through SpawnArrows. The per-day flags are reset at init and shared by the
 * notification, task and speech paths, and the same component also sends characters to castle
 * hideouts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineRel;
using UnityEngine;
using UnityEngine.UI;

public class TrebuchetAttack : MonoBehaviour, ILoadBalancerTick, ILoadBalancer
{
	/// <summary>
	/// Dead characters handed in through AddKilledCharacter, in arrival order; Character instances
	/// also have their Id stored in _deadCharactersIds.
	/// </summary>
	public List<IDeadCharacter> _lastKiledCharacters = new List<IDeadCharacter>();
	/// <summary>
	/// The three spawn offsets are added to the impact point to place a projectile's launch
	/// position, so every stone and corpse arrives from the same direction.
	/// </summary>
	public float _stoneSpawnXoffset = 400f;
	public float _stoneSpawnYoffset = 650f;
	public float _stoneSpawnZoffset = 1100f;
	private readonly Vector3 ProjectileStartOffset = new Vector3(0f, 10f, 0f);
	/// <summary>
	/// Arrows are spawned at target + ArrowStartOffset and aimed at spawn - ArrowStartOffset, so
	/// each one travels along -ArrowStartOffset toward its target.
	/// </summary>
	private readonly Vector3 ArrowStartOffset = new Vector3(-150f, 200f, 400f);
	public TrebuchetProjectile CorpsePrefab;
	public TrebuchetProjectile ImportantCorpsePrefab;
	public TrebuchetProjectile StonePrefab;
	public BastionArrowProjectile ArrowProjectilePrefab;
	public GameObject LightPrefab;
	public RottingCorpse CorpseObjectPrefab;
	public RottingCorpse ImportantCorpseObjectPrefab;
	public Button UiHideCharactersButton;
	public List<FakeTrebuchetTarget> FakeTrebuchetTargets;
	/// <summary>
	/// Minimum gap in game minutes between two generated shot times, used for both real and fake
	/// schedules.
	/// </summary>
	private int _minDelayBetweenAttacks = 60;
	private int _queuedCharactersToThrow;
	private List<TimeToAttack> _realTrebuchetAttacks = new List<TimeToAttack>();
	/// <summary>
	/// One entry per planned stone shot: true for each BuildingTargets slot, false for each
	/// GroundTargets slot, shuffled at init and consumed from index 0, one entry per shot.
	/// </summary>
	private List<bool> _targetsPool = new List<bool>();
	/// <summary>
	/// Buildings already picked this battle are filtered out of later building choices, so a
	/// building is hit at most once until the list is cleared.
	/// </summary>
	private List<Building> _buildingsTargetedThisBattle = new List<Building>();
	private List<PileObject> _trebuchetPiles = new List<PileObject>();
	public List<RottingCorpse> RegistredCorpses = new List<RottingCorpse>();
	private List<uint> _deadCharactersIds = new List<uint>();
	/// <summary>
	/// Subtracted from the end of each shot window, so no shot is scheduled inside the last 20
	/// minutes of that window.
	/// </summary>
	private const int _projectileFlyingMinutesTime = 20;
	private const float _lightStartingRange = 180f;
	public bool HideTrebuchetLight;
	private int _minDefaultStoneAttacks
	{
		get
		{
			return StaticTagFinder.BastionManager.InitData.AmbientStonesBombardmentMin;
		}
	}

	private int _maxDefaultStoneAttacks
	{
		get
		{
			return StaticTagFinder.BastionManager.InitData.AmbientStonesBombardmentMax;
		}
	}

	public bool DebugAttack;
	public bool DebugFakeStoneAttack;
	public bool DebugArrows;
	public Vector3 DebugAttackPosition;
	public ProjectileType DebugProjectileType;
	public float ArrowSpeedMultiplier;
	private const float _maxDistanceToGround = 2500f;
	private const float _lightYPos = 550f;
	private BastionAttack _bastionAttack;
	private BastionBombardmentAttackData _bombardmentData;
	private const float _gravity = 10f;
	private const float _basicProjectileRotationSpeed = 450f;
	private int _loadBalancerId;
	private BastionBombardmentType _bombardmentType;
	private List<TimeToAttack> _fakeTrebuchetAttacks = new List<TimeToAttack>();
	private List<BastionArrowProjectile> _bastionArrows = new List<BastionArrowProjectile>();
	private List<RepairObject> _buildingsOnFire = new List<RepairObject>();
	private bool _todayAttackTaskAdded;
	private bool _spokenAboutCorpseToday;
	private bool _notificationAddedToday;
	private Vector3 _corpseOffset = new Vector3(0f, 3f, 0f);
	private bool _isEnemyBetterAtStartOfDay;
	public List<CastleHideObject> CastleHideObjects = new List<CastleHideObject>();

	/// <summary>
	/// Ticking is suspended while scavenging runs and resumed afterwards, through the two event
	/// handlers.
	/// </summary>
	private void Start()
	{
		AddLoadBalancerTick();
		StaticTagFinder.ScavengeManager.OnScavengeStarted += RemoveLoadBalancerTick;
		StaticTagFinder.ScavengeManager.OnScavengeEnded += AddLoadBalancerTick;
	}

	private void OnDestroy()
	{
		RemoveLoadBalancerTick();
		StaticTagFinder.ScavengeManager.OnScavengeStarted -= RemoveLoadBalancerTick;
		StaticTagFinder.ScavengeManager.OnScavengeEnded -= AddLoadBalancerTick;
	}

	/// <summary>
	/// Resets the per-day flags first, so a new battle day can raise its speech, notification and
	/// tasks again even when it returns early with no bombardment.
	/// </summary>
	public void TryInitTrebuchetAttackOnBastionBattle(BastionAttack bastionAttack)
	{
		_todayAttackTaskAdded = false;
		_notificationAddedToday = false;
		_spokenAboutCorpseToday = false;
		_bastionAttack = bastionAttack;
		StaticTagFinder.BastionManager.InitData.GetAttackWithId(StaticTagFinder.BastionManager.CurrentData.LastAttackId);
		_buildingsTargetedThisBattle.Clear();
		if (_bastionAttack == null || !StaticTagFinder.BastionManager.IsBattleDay())
		{
			return;
		}
		// GetBombardmentData can return null for an unknown id, and that case is treated the same
		// as a None bombardment.
		BastionBombardmentAttackData bombardmentData = GetBombardmentData(_bastionAttack.Bombardment.BombardmentId);
		if (bombardmentData == null || bombardmentData.BombardmentType == BastionBombardmentType.None)
		{
			_bombardmentType = BastionBombardmentType.None;
			StaticTagFinder.BastionManager.LastBombardmentType = BastionBombardmentType.None;
			return;
		}
		_bombardmentData = bombardmentData;
		_bombardmentType = bombardmentData.BombardmentType;
		StaticTagFinder.BastionManager.LastBombardmentType = _bombardmentType;
		Debug.LogFormat("[TrebuchetAttack] Bombardment type: {0} ID: {1}", _bombardmentType, _bombardmentData.Id);
		// Real shots fall between MinBombardmentHour*MinutesInHour and
		// MaxBombardmentHour*MinutesInHour-20; for hours 10 and 14 that is 10*MinutesInHour up to
		// 14*MinutesInHour-20.
		int firstShotMinute = _bastionAttack.Bombardment.MinBombardmentHour * Castle.MinutesInHour;
		int lastShotMinute = _bastionAttack.Bombardment.MaxBombardmentHour * Castle.MinutesInHour - _projectileFlyingMinutesTime;
		BattleTick firstBattleTick = _bastionAttack.BattleTicks[0];
		BattleTick lastBattleTick = _bastionAttack.BattleTicks[_bastionAttack.BattleTicks.Count - 1];
		// The fake window spans from TimeBeforeFirstTick minutes before the first battle tick to
		// TimeAfterLastTick minutes after the last, minus the 20 flight minutes.
		int fakeWindowStart = firstBattleTick.Hour * Castle.MinutesInHour + firstBattleTick.Minute - _bastionAttack.TimeBeforeFirstTick;
		int fakeWindowEnd = lastBattleTick.Hour * Castle.MinutesInHour + lastBattleTick.Minute + _bastionAttack.TimeAfterLastTick - _projectileFlyingMinutesTime;
		_realTrebuchetAttacks.Clear();
		_fakeTrebuchetAttacks.Clear();
		List<int> realShotMinutes = new List<int>();
		// Arrow and corpse bombardments use NumberOfShots, while stone bombardments fire one shot
		// per target slot, so the shot count matches the size of _targetsPool.
		if (_bombardmentType == BastionBombardmentType.Arrows || _bombardmentType == BastionBombardmentType.Corpses)
		{
			realShotMinutes = Tools.GetRandomNumbersInRangeWithMinimumSpace(bombardmentData.NumberOfShots, firstShotMinute, lastShotMinute, _minDelayBetweenAttacks);
		}
		else
		{
			realShotMinutes = Tools.GetRandomNumbersInRangeWithMinimumSpace(bombardmentData.BuildingTargets + bombardmentData.GroundTargets, firstShotMinute, lastShotMinute, _minDelayBetweenAttacks);
		}
		List<int> fakeShotMinutes = new List<int>();
		if (_bombardmentType == BastionBombardmentType.Stones)
		{
			// Only stone bombardments get ambient fake shots; Unity's integer Random.Range
			// excludes its upper bound, so the count runs from min to max-1.
			fakeShotMinutes = Tools.GetRandomNumbersInRangeWithMinimumSpace(UnityEngine.Random.Range(_minDefaultStoneAttacks, _maxDefaultStoneAttacks), fakeWindowStart, fakeWindowEnd, _minDelayBetweenAttacks);
		}
		for (int i = 0; i < realShotMinutes.Count; i++)
		{
			TimeToAttack timeToAttack = new TimeToAttack(realShotMinutes[i]);
			Debug.LogFormat("[TrebuchetAttack] Real trebuchet attack will be at {0}:{1}.", timeToAttack.Hour, timeToAttack.Minute);
			_realTrebuchetAttacks.Add(timeToAttack);
		}
		_targetsPool.Clear();
		for (int j = 0; j < bombardmentData.BuildingTargets; j++)
		{
			_targetsPool.Add(true);
		}
		for (int k = 0; k < bombardmentData.GroundTargets; k++)
		{
			_targetsPool.Add(false);
		}
		_targetsPool.Shuffle();
		for (int l = 0; l < fakeShotMinutes.Count; l++)
		{
			TimeToAttack fakeTimeToAttack = new TimeToAttack(fakeShotMinutes[l]);
			Debug.LogFormat("[TrebuchetAttack] Fake trebuchet attack will be at {0}:{1}.", fakeTimeToAttack.Hour, fakeTimeToAttack.Minute);
			_fakeTrebuchetAttacks.Add(fakeTimeToAttack);
		}
		// The minute action is registered only when there is something to fire, and TryToShoot
		// removes itself once both lists are empty.
		if (_realTrebuchetAttacks.Count > 0 || _fakeTrebuchetAttacks.Count > 0)
		{
			StaticTagFinder.CoreLoop.RegisterMinuteAction(TryToShoot);
		}
	}

	/// <summary>
	/// Called once per game minute. It compares each scheduled time with Castle.Hour and
	/// Castle.Minute exactly, so a shot whose minute is skipped stays in its list and never fires.
	/// </summary>
	private void TryToShoot()
	{
		if (_realTrebuchetAttacks.Count == 0 && _fakeTrebuchetAttacks.Count == 0)
		{
			StaticTagFinder.CoreLoop.UnregisterMinuteAction(TryToShoot);
			return;
		}
		List<TimeToAttack> list = _realTrebuchetAttacks.FindAll((TimeToAttack x) => x.Hour == Castle.Hour && x.Minute == Castle.Minute);
		if (list != null && list.Count > 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				// Each matched entry is removed before it fires, so it cannot fire a second time
				// on a later call in the same minute.
				_realTrebuchetAttacks.Remove(list[i]);
				switch (_bombardmentType)
				{
				case BastionBombardmentType.Stones:
					InitStoneAttackProjectile();
					break;
				case BastionBombardmentType.Corpses:
					InitCorpseProjectileAttack();
					break;
				case BastionBombardmentType.Arrows:
					InitArrows(_bombardmentData.ArrowsPerShot);
					break;
				}
			}
		}
		list = _fakeTrebuchetAttacks.FindAll((TimeToAttack x) => x.Hour == Castle.Hour && x.Minute == Castle.Minute);
		if (list == null || list.Count <= 0)
		{
			return;
		}
		for (int j = 0; j < list.Count; j++)
		{
			// Fake shots aim at a random point inside a FakeTrebuchetTarget mesh, accept only
			// non-terrain hits and are flagged as fake, which also stops them from leaving a pile.
			InitStoneOrCorpseProjectile(new BombardmentTimeAndPlace(GetPlaceOfHit(MaskConstans.TrebuchetTargets, false, true, false, true), ProjectileType.Stone), true, true);
			_fakeTrebuchetAttacks.Remove(list[j]);
		}
	}

	public void InitCorpseProjectileAttack()
	{
		InitStoneOrCorpseProjectile(new BombardmentTimeAndPlace(GetPlaceOfHit(MaskConstans.TrebuchetTargets), ProjectileType.Corpse));
	}

	public void DebugShootTrebuchet()
	{
		Vector3 placeOfHit = Vector3.zero;
		bool buildingTargeted = false;
		// Uses no forced building, so the target is a random castle point whose sphere cast lands
		// on terrain.
		placeOfHit = GetPlaceOfHit(MaskConstans.TrebuchetTargets, out buildingTargeted);
		InitStoneOrCorpseProjectile(new BombardmentTimeAndPlace(placeOfHit, ProjectileType.Stone));
	}

	public void InitStoneAttackProjectile()
	{
		bool buildingTargeted;
		// Reads the next pool entry. A false entry forces a building target, and a pile is spawned
		// only if no building was available and a random point was used instead. A true entry
		// picks a random terrain point and the projectile ignores buildings.
		bool targetBuildings = !_targetsPool[0];
		Vector3 placeOfHit = Vector3.zero;
		if (targetBuildings)
		{
			placeOfHit = GetPlaceOfHit(MaskConstans.TrebuchetTargets, out buildingTargeted);
			InitStoneOrCorpseProjectile(new BombardmentTimeAndPlace(placeOfHit, ProjectileType.Stone), false, true, true);
		}
		else
		{
			placeOfHit = GetPlaceOfHit(MaskConstans.TrebuchetTargets, out buildingTargeted, false, false, true);
			InitStoneOrCorpseProjectile(new BombardmentTimeAndPlace(placeOfHit, ProjectileType.Stone), false, !buildingTargeted);
		}
		// Consumes the pool entry used by this shot, keeping the pool aligned with the remaining
		// scheduled shots.
		_targetsPool.RemoveAt(0);
	}

	public void DebugSpawnStones(int count, float delay, bool isTargettingBuildings)
	{
		base.StartCoroutine(DebugSpawnStonesCoroutine(count, delay, isTargettingBuildings));
	}

	/// <summary>
	/// Fires count stones spaced by delay seconds, then clears the per-battle building list so the
	/// debug run does not restrict later building choices.
	/// </summary>
	private IEnumerator DebugSpawnStonesCoroutine(int count, float delay, bool isTargettingBuildings)
	{
		for (int i = 0; i < count; i++)
		{
			Vector3 placeOfHit = GetPlaceOfHit(MaskConstans.TrebuchetTargets, false, false, isTargettingBuildings);
			InitStoneOrCorpseProjectile(new BombardmentTimeAndPlace(placeOfHit, ProjectileType.Stone));
			yield return new WaitForSeconds(delay);
		}
		_buildingsTargetedThisBattle.Clear();
	}

	public void SetEnemyPowerStateAtDayStart()
	{
		// Stores whether the enemy power exceeded the castle's defense value when the day started.
		_isEnemyBetterAtStartOfDay = StaticTagFinder.BastionManager.CurrentData.CurrentEnemyPower > StaticTagFinder.BastionManager.CurrentData.GetDefenseValue();
	}

	/// <summary>
	/// Resolves a bombardment id: -2 asks the auto-balancer, passing the previous day's type; -1
	/// picks a random configured bombardment; 0 or more looks the id up; any other negative id
	/// gives null. A null result means no bombardment today.
	/// </summary>
	private BastionBombardmentAttackData GetBombardmentData(int bombardmentId)
	{
		if (bombardmentId == -2)
		{
			float autoBalancerValue = BastionBombardmentAutoBalancer.GetAutoBalancerValue();
			Debug.LogFormat("[TrebuchetAttack] Autobalancer value: {0}", autoBalancerValue);
			BastionBombardmentAttackData attackData = BastionBombardmentAutoBalancer.GetAttackData((int)autoBalancerValue, StaticTagFinder.BastionManager.LastBombardmentType);
			if (attackData != null)
			{
				return attackData;
			}
			Debug.LogFormat("[TrebuchetAttack] Can't find bombardment with id {0}. Setting no bombardment", bombardmentId);
			return null;
		}
		if (bombardmentId == -1)
		{
			return StaticTagFinder.BastionManager.InitData.Bombardments.GetRandomObject();
		}
		if (bombardmentId >= 0)
		{
			BastionBombardmentAttackData bastionBombardmentAttackData = StaticTagFinder.BastionManager.InitData.Bombardments.Find((BastionBombardmentAttackData x) => x.Id == bombardmentId);
			if (bastionBombardmentAttackData != null)
			{
				return bastionBombardmentAttackData;
			}
			Debug.LogFormat("[TrebuchetAttack] Can't find bombardment with id {0}. Setting no bombardment", bombardmentId);
			return null;
		}
		return null;
	}

	public void UpdateTick()
	{
	}

	/// <summary>
	/// Picks a random fake target and a uniform random point inside its mesh's axis-aligned bounds,
	/// which can lie outside the mesh itself.
	/// </summary>
	private Vector3 GetRandomPositionForFakeProjectile()
	{
		FakeTrebuchetTarget fakeTarget = FakeTrebuchetTargets.GetRandomObject();
		Debug.LogFormat("[TrebuchetAttack] Choosen fake target to hit by stone: {0}", fakeTarget.gameObject.name);
		Vector3 min = fakeTarget.Mesh.bounds.min;
		Vector3 max = fakeTarget.Mesh.bounds.max;
		return new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z));
	}

	private Vector3 GetPlaceOfHit(int layerMask, bool stopAtChoosenLayers = false, bool shootNotOnTerrain = false, bool forceTargetBuildings = false, bool fakeAttack = false)
	{
		bool buildingTargeted;
		return GetPlaceOfHit(layerMask, out buildingTargeted, stopAtChoosenLayers, shootNotOnTerrain, forceTargetBuildings, fakeAttack);
	}

	/// <summary>
	/// With forceTargetBuildings it first tries an unhit building that has a RepairObject and lies
	/// inside the danger zone, returning that building's position. Otherwise, or if none qualifies,
	/// it samples random points and sphere-casts down from 60 units above each, radius 15 and reach
	/// 150, until a hit matches the rule.
	/// </summary>
	private Vector3 GetPlaceOfHit(int layerMask, out bool buildingTargeted, bool stopAtChoosenLayers = false, bool shootNotOnTerrain = false, bool forceTargetBuildings = false, bool fakeAttack = false)
	{
		buildingTargeted = false;
		if (forceTargetBuildings)
		{
			List<Building> candidateBuildings = new List<Building>(StaticTagFinder.InteractiveObjectManager.GetAllRegisteredBuildingsRef());
			candidateBuildings.RemoveAll((Building x) => _buildingsTargetedThisBattle.Contains(x));
			candidateBuildings.RemoveAll((Building x) => !x.InteractiveObjects.Exists((InteractiveObjectBase y) => y is RepairObject));
			candidateBuildings.RemoveAll((Building x) => !Tools.IsPositionInsideDangerZone(x.transform.position));
			if (candidateBuildings.Count > 0)
			{
				Building building = candidateBuildings.GetRandomObject();
				Debug.LogFormat("[TrebuchetAttack] Choosen building to hit by stone: {0}", building.gameObject.name);
				_buildingsTargetedThisBattle.Add(building);
				buildingTargeted = true;
				return building.transform.position;
			}
			Debug.Log("[TrebuchetAttack] Can't choose building to hit by stone. Choosing random location.");
		}
		int attempts = 0;
		bool foundPlace = false;
		Vector3 point = Vector3.zero;
		do
		{
			// Fake attacks sample inside the fake target meshes, and all other calls sample inside
			// the castle collider.
			point = (fakeAttack ? GetRandomPositionForFakeProjectile() : StaticTagFinder.CastleCollider.GetRandomPointInsideCollider());
			Vector3 origin = new Vector3(point.x, point.y + 60f, point.z);
			RaycastHit hitInfo;
			if (Physics.SphereCast(origin, 15f, Vector3.down, out hitInfo, 150f, layerMask))
			{
				if (stopAtChoosenLayers)
				{
					Debug.LogFormat("Vector to choosen layers ({0};{1};{2}) generated in {3} attempt(s).", point.x, point.y, point.z, attempts);
					// With stopAtChoosenLayers any hit on the mask is accepted, and the hit point
					// is returned rather than the sampled point.
					return hitInfo.point;
				}
				// shootNotOnTerrain accepts only hits on objects not tagged MainTerrain, while the
				// default accepts only MainTerrain hits.
				if (shootNotOnTerrain)
				{
					if (!hitInfo.transform.CompareTag("MainTerrain"))
					{
						foundPlace = true;
					}
				}
				else if (hitInfo.transform.CompareTag("MainTerrain"))
				{
					foundPlace = true;
				}
			}
			attempts++;
		}
		while (!foundPlace && attempts < 10000);
		Debug.LogFormat("Vector to terrain ({0};{1};{2}) generated in {3} attempt(s).", point.x, point.y, point.z, attempts);
		// The sampled point is returned, not the cast hit point, so its height comes from the
		// collider sample.
		return point;
	}

	public void AddKilledCharacter(IDeadCharacter character)
	{
		if (character.IsCharacter)
		{
			Character deadCharacter = (Character)character;
			_deadCharactersIds.Add(deadCharacter.Id);
		}
		_lastKiledCharacters.Add(character);
	}

	private IEnumerator AddSpeechAboutCorpseWithDelay()
	{
		yield return new WaitForSeconds(5f);
		StaticTagFinder.SpeechManager.SpeechBySomeoneInside(new SpeechInfo(Situation.NeedToBuryCorpse, SpeechType.Alarm));
	}

	/// <summary>
	/// Raises the bury-corpse speech at most once per day, five seconds after the first corpse of
	/// the day lands.
	/// </summary>
	public RottingCorpse SpawnCorpseObject(Vector3 whereSpawnCorpse, Quaternion rotation, TrebuchetProjectile trebuchetProjectile)
	{
		if (!_spokenAboutCorpseToday)
		{
			base.StartCoroutine(AddSpeechAboutCorpseWithDelay());
			_spokenAboutCorpseToday = true;
		}
		Vector3 position;
		// Spawn heights are handled in three cases: below 500 the height is raised to 500;
		// otherwise a 70-unit downward ray onto terrain or models lowers it by the hit distance;
		// if the ray misses, the position is kept.
		if (whereSpawnCorpse.y < 500f)
		{
			position = new Vector3(whereSpawnCorpse.x, 500f, whereSpawnCorpse.z);
		}
		else if (Physics.Raycast(whereSpawnCorpse, -base.transform.up, out var hitInfo, 70f, MaskConstans.TerrainAndModels))
		{
			position = new Vector3(whereSpawnCorpse.x, whereSpawnCorpse.y - hitInfo.distance, whereSpawnCorpse.z);
		}
		else
		{
			position = whereSpawnCorpse;
		}
		BurnCorpseObject burnCorpseObject = StaticTagFinder.IODatabase.InstantiateBurnCorpseObject(position, rotation, null, CorpseType.AurochsProjectile, true);
		RottingCorpse rottingCorpse = burnCorpseObject.RottingCorpse;
		rottingCorpse.InitSplashParticle();
		// Registering the corpse can activate the daily pile task, through the same flag used for
		// stone piles.
		RegisterCorpse(rottingCorpse);
		rottingCorpse.IsImportant = false;
		Debug.LogFormat("[TrebuchetAttack] Aurochs rotting corpse has been spawned at {0}.", rottingCorpse.transform.position.ToString());
		return rottingCorpse;
	}

	/// <summary>
	/// Clamps the spawn height to at least 500 and moves the dead character's animated model under
	/// the new corpse, so the model follows the corpse object. This path does not register the
	/// corpse.
	/// </summary>
	public RottingCorpse SpawnImportantCorpseObject(Transform whereSpawnCorpse, IDeadCharacter projectile, int storyID)
	{
		Quaternion rotation = new Quaternion(0f, UnityEngine.Random.Range(0f, 360f), 0f, 0f);
		RottingCorpse rottingCorpse;
		if (whereSpawnCorpse.position.y < 500f)
		{
			Vector3 position = new Vector3(whereSpawnCorpse.position.x, 500f, whereSpawnCorpse.position.z);
			rottingCorpse = UnityEngine.Object.Instantiate(ImportantCorpseObjectPrefab, position, rotation);
		}
		else
		{
			rottingCorpse = UnityEngine.Object.Instantiate(ImportantCorpseObjectPrefab, whereSpawnCorpse.position, rotation);
		}
		projectile.MecanimController.transform.SetParent(rottingCorpse.transform);
		rottingCorpse.IsImportant = true;
		return rottingCorpse;
	}

	public void RegisterStonePile(PileObject pile)
	{
		if (!_trebuchetPiles.Contains(pile))
		{
			_trebuchetPiles.Add(pile);
			if (!_todayAttackTaskAdded)
			{
				if (StaticTagFinder.TodoManager.IsInitialized)
				{
					StaticTagFinder.BastionManager.UnlockFortifications();
					StaticTagFinder.TodoManager.TryActivateTrebuchetPileCreatedTasks(false);
				}
				_todayAttackTaskAdded = true;
			}
		}
	}

	/// <summary>
	/// _notificationAddedToday is shared with MakeTrebuchetEventInfo, so only one trebuchet
	/// notification is shown per day, whatever the projectile kind.
	/// </summary>
	private void InitArrows(int arrowsShootingTerrainAndObjects = 20)
	{
		if (!_notificationAddedToday)
		{
			StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TrebuchetArrows);
			_notificationAddedToday = true;
		}
		base.StartCoroutine(SpawnArrows(arrowsShootingTerrainAndObjects));
	}

	private IEnumerator SpawnArrows(int arrowsShootingTerrainAndObjects)
	{
		// Takes the next pool entry and falls back to targeting a building when the pool is empty.
		bool targetBuilding = (_targetsPool.Count > 0) ? _targetsPool[0] : true;
		if (_targetsPool.Count > 0)
		{
			_targetsPool.RemoveAt(0);
		}
		Building buildingTargeted = null;
		List<Vector3> arrowsSpawnPos = GetPositionsForArrowsSpawn(StaticTagFinder.BastionManager.InitData.AmbientArrowShots, arrowsShootingTerrainAndObjects, targetBuilding, out buildingTargeted);
		// When a building was chosen, its spawn position is first in the list, and its index is
		// found again after the shuffle so that exactly that arrow gets the building target.
		Vector3 buildingArrowSpawnPos = arrowsSpawnPos[0];
		arrowsSpawnPos.Shuffle();
		int buildingArrowIndex = arrowsSpawnPos.IndexOf(buildingArrowSpawnPos);
		// Arrows are released in series of a quarter of the total, with a random 0.2-0.6 s pause
		// before each series; for 20 positions that is 5 arrows per series and four pauses.
		int arrowsInOneSeries = Mathf.Max(1, arrowsSpawnPos.Count / 4);
		for (int i = 0; i < arrowsSpawnPos.Count; i++)
		{
			if (i % arrowsInOneSeries == 0)
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.6f));
			}
			Vector3 spawnPos = arrowsSpawnPos[i];
			Vector3 placeTohit = spawnPos - ArrowStartOffset;
			BastionArrowProjectile projectile = UnityEngine.Object.Instantiate(ArrowProjectilePrefab, spawnPos, Quaternion.identity);
			if (buildingTargeted != null && i == buildingArrowIndex)
			{
				projectile.SetToTargetBuilding(buildingTargeted);
			}
			_bastionArrows.Add(projectile);
			// The impulse points along -ArrowStartOffset, normalized and scaled by
			// ArrowSpeedMultiplier, so every arrow has the same speed.
			Vector3 force = (placeTohit - spawnPos).normalized * ArrowSpeedMultiplier;
			projectile.transform.LookAt(placeTohit);
			projectile.Rigidbody.AddForce(force, ForceMode.Impulse);
		}
		yield return null;
	}

	public void UnregisterBastionArrow(BastionArrowProjectile arrow)
	{
		if (_bastionArrows.Contains(arrow))
		{
			_bastionArrows.Remove(arrow);
		}
	}

	/// <summary>
	/// Destroys any arrows still alive and clears the list; entries already destroyed are skipped
	/// through Unity's null check.
	/// </summary>
	public void DestroyAllArrowsOnBattleEnded()
	{
		for (int i = 0; i < _bastionArrows.Count; i++)
		{
			BastionArrowProjectile bastionArrowProjectile = _bastionArrows[i];
			if (bastionArrowProjectile != null)
			{
				UnityEngine.Object.Destroy(bastionArrowProjectile.gameObject);
			}
		}
		_bastionArrows.Clear();
	}

	/// <summary>
	/// Returns one spawn position per arrow. When targetBuilding is set and a building qualifies,
	/// it adds one position for that building; fireplaces are also excluded here. It then adds
	/// toShootAtEnviro positions whose ray hits an environment layer, then
	/// toShootAtTerrainAndObjects positions whose ray hits a bastion arrow layer.
	/// </summary>
	private List<Vector3> GetPositionsForArrowsSpawn(int toShootAtEnviro, int toShootAtTerrainAndObjects, bool targetBuilding, out Building buildingTargeted)
	{
		List<Vector3> spawnPositions = new List<Vector3>();
		buildingTargeted = null;
		RaycastHit hitInfo;
		if (targetBuilding)
		{
			List<Building> candidateBuildings = new List<Building>(StaticTagFinder.InteractiveObjectManager.GetAllRegisteredBuildingsRef());
			candidateBuildings.RemoveAll((Building x) => _buildingsTargetedThisBattle.Contains(x));
			candidateBuildings.RemoveAll((Building x) => !x.InteractiveObjects.Exists((InteractiveObjectBase y) => y is RepairObject));
			candidateBuildings.RemoveAll((Building x) => !Tools.IsPositionInsideDangerZone(x.transform.position));
			candidateBuildings.RemoveAll((Building x) => x.BuildingBaseData != null && x.BuildingBaseData.SpecialBuildingType == SpecialBuilding.Fireplace);
			if (candidateBuildings.Count > 0)
			{
				buildingTargeted = candidateBuildings.GetRandomObject();
				Debug.LogFormat("[TrebuchetAttack] Choosen building to hit by arrow: {0}", buildingTargeted.gameObject.name);
				_buildingsTargetedThisBattle.Add(buildingTargeted);
				Vector3 buildingPosition = buildingTargeted.transform.position;
				Vector3 spawnPos = buildingPosition + ArrowStartOffset;
				Debug.DrawRay(spawnPos, buildingPosition - spawnPos, Color.red, 10f);
				spawnPositions.Add(spawnPos);
			}
		}
		Vector3 randomPointInsideCollider = StaticTagFinder.CastleCollider.GetRandomPointInsideCollider();
		int attempts = 0;
		// The environment quota is filled before any terrain or object position is tried, and the
		// 10000-attempt limit can end the loop only after that quota is met.
		while (toShootAtEnviro > 0 || (toShootAtTerrainAndObjects > 0 && attempts < 10000))
		{
			randomPointInsideCollider = StaticTagFinder.CastleCollider.GetRandomPointInsideCollider();
			Vector3 spawnPos = randomPointInsideCollider + ArrowStartOffset;
			// The ray runs from the spawn point back toward the sampled point, the same path the
			// arrow will later fly, so the first collider on that line decides whether the
			// position is kept.
			Ray ray = new Ray
			{
				direction = randomPointInsideCollider - spawnPos,
				origin = spawnPos
			};
			if (toShootAtEnviro > 0)
			{
				if (Physics.Raycast(ray, out hitInfo, 2500f, MaskConstans.ArrowsAllTargets) && MaskConstans.EnviroArrowsTargets.Contains(hitInfo.transform.gameObject.layer))
				{
					Debug.DrawRay(spawnPos, randomPointInsideCollider - spawnPos, Color.blue, 10f);
					spawnPositions.Add(spawnPos);
					toShootAtEnviro--;
				}
			}
			else if (toShootAtTerrainAndObjects > 0 && Physics.Raycast(ray, out hitInfo, 2500f, MaskConstans.ArrowsAllTargets) && MaskConstans.BastionArrowsTargets.Contains(hitInfo.transform.gameObject.layer))
			{
				Debug.DrawRay(spawnPos, randomPointInsideCollider - spawnPos, Color.green, 10f);
				spawnPositions.Add(spawnPos);
				toShootAtTerrainAndObjects--;
			}
			attempts++;
		}
		return spawnPositions;
	}

	/// <summary>
	/// Places the projectile at the offset from the unsnapped WhereToHit;
	/// InitStoneOrCorpseProjectile then initializes movement from a spawn position recomputed with
	/// the snapped height. Unknown types log an error and return null.
	/// </summary>
	private TrebuchetProjectile SpawnProjectile(BombardmentTimeAndPlace trebuchetTimeAndPlace)
	{
		switch (trebuchetTimeAndPlace.ProjectileType)
		{
		case ProjectileType.Corpse:
		case ProjectileType.ImportantCorpse:
		{
			Vector3 spawnPosition = new Vector3(trebuchetTimeAndPlace.WhereToHit.x + _stoneSpawnXoffset, trebuchetTimeAndPlace.WhereToHit.y + _stoneSpawnYoffset, trebuchetTimeAndPlace.WhereToHit.z + _stoneSpawnZoffset);
			return UnityEngine.Object.Instantiate(CorpsePrefab, spawnPosition, Quaternion.identity);
		}
		case ProjectileType.Stone:
		{
			Vector3 spawnPosition = new Vector3(trebuchetTimeAndPlace.WhereToHit.x + _stoneSpawnXoffset, trebuchetTimeAndPlace.WhereToHit.y + _stoneSpawnYoffset, trebuchetTimeAndPlace.WhereToHit.z + _stoneSpawnZoffset);
			return UnityEngine.Object.Instantiate(StonePrefab, spawnPosition, Quaternion.identity);
		}
		default:
			Debug.LogError("Unknown or empty ProjectileType");
			return null;
		}
	}

	/// <summary>
	/// The collected-piles task is triggered whenever the pile list is empty after the call, even
	/// when the given pile was not registered.
	/// </summary>
	public void UnregisterStonePile(PileObject pile)
	{
		if (_trebuchetPiles.Contains(pile))
		{
			_trebuchetPiles.Remove(pile);
		}
		if (_trebuchetPiles.Count == 0)
		{
			StaticTagFinder.TodoManager.TryActivateDeactivateTrebuchetPilesCollectedTasks(false);
		}
	}

	public bool AreAllPilesCollected()
	{
		return _trebuchetPiles.Count == 0;
	}

	/// <summary>
	/// Snaps the impact height to terrain with a ray cast down from 1000 units above, reaching 2500
	/// units, then spawns and configures the projectile. A miss keeps the original height.
	/// </summary>
	private void InitStoneOrCorpseProjectile(BombardmentTimeAndPlace trebuchetTimeAndPlace, bool setFakeAttack = false, bool spawnPile = true, bool ignoreBuildings = false)
	{
		Vector3 whereToHit = trebuchetTimeAndPlace.WhereToHit;
		RaycastHit hitInfo;
		if (Physics.Raycast(whereToHit + base.transform.up * 1000f, -base.transform.up, out hitInfo, _maxDistanceToGround, MaskConstans.Terrain))
		{
			whereToHit.y = hitInfo.point.y;
		}
		TrebuchetProjectile trebuchetProjectile = SpawnProjectile(trebuchetTimeAndPlace);
		Vector3 spawnPosition = new Vector3(whereToHit.x + _stoneSpawnXoffset, whereToHit.y + _stoneSpawnYoffset, whereToHit.z + _stoneSpawnZoffset);
		trebuchetProjectile.ProjectileMovement.Initialize(spawnPosition, _gravity, trebuchetTimeAndPlace.ProjectileType, _basicProjectileRotationSpeed);
		trebuchetProjectile.TrebuchetAttack = this;
		// The flight target is the impact point mirrored through the spawn point's line, twice as
		// far: a spawn at (400,650,1100) and impact at (0,0,0) give WhereWeFly =
		// (-400,-650,-1100), so the projectile keeps going past the impact point.
		trebuchetProjectile.WhereWeFly = (whereToHit - spawnPosition) * 2f + spawnPosition;
		trebuchetProjectile.VerticalRaycastHitPosition = whereToHit;
		if (!HideTrebuchetLight)
		{
			// The light marks the impact point and is scaled to 180 on x and z; its starting width
			// is also stored on the projectile.
			GameObject lightObject = UnityEngine.Object.Instantiate(LightPrefab, new Vector3(whereToHit.x, whereToHit.y, whereToHit.z), Quaternion.identity);
			trebuchetProjectile.Light = lightObject;
			trebuchetProjectile.StartingLightWidth = _lightStartingRange;
			Vector3 localScale = lightObject.transform.localScale;
			localScale.x = _lightStartingRange;
			localScale.z = _lightStartingRange;
			lightObject.transform.localScale = localScale;
		}
		// Only the first shot of the day gets a notification button, and later shots store null.
		trebuchetProjectile.UiNotification = MakeTrebuchetEventInfo(trebuchetTimeAndPlace.ProjectileType);
		trebuchetProjectile.ShootWasSeen = true;
		trebuchetProjectile.IsFakeProjectile = setFakeAttack;
		// Fake shots never leave a pile, whatever spawnPile says.
		trebuchetProjectile.DontSpawnPile = (!spawnPile || setFakeAttack);
		trebuchetProjectile.IgnoreBuildings = ignoreBuildings;
	}

	public bool IsAnyBuildingOnFire()
	{
		return _buildingsOnFire.Count > 0;
	}

	/// <summary>
	/// Duplicates are ignored, and the fire tasks are toggled with false whenever at least one
	/// building is burning.
	/// </summary>
	public void RegisterBuildingOnFire(RepairObject repairObject)
	{
		if (!_buildingsOnFire.Contains(repairObject))
		{
			_buildingsOnFire.Add(repairObject);
		}
		if (_buildingsOnFire.Count > 0)
		{
			StaticTagFinder.TodoManager.TryActivateDeactivateFireTasks(false);
		}
	}

	/// <summary>
	/// When the last burning building is removed, the fire tasks are toggled with true.
	/// </summary>
	public void UnregisterBuildingOnFire(RepairObject repairObject)
	{
		if (_buildingsOnFire.Contains(repairObject))
		{
			_buildingsOnFire.Remove(repairObject);
		}
		if (_buildingsOnFire.Count == 0)
		{
			StaticTagFinder.TodoManager.TryActivateDeactivateFireTasks(true);
		}
	}

	/// <summary>
	/// Returns a notification only for the first call of the day and sets the shared daily flag
	/// even for a projectile type with no case; corpse types share one notification type.
	/// </summary>
	private UiNotificationButton MakeTrebuchetEventInfo(ProjectileType projectileType)
	{
		if (!_notificationAddedToday)
		{
			_notificationAddedToday = true;
			switch (projectileType)
			{
			case ProjectileType.ImportantCorpse:
				return StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TrebuchetCorpse);
			case ProjectileType.Corpse:
				return StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TrebuchetCorpse);
			case ProjectileType.Stone:
				return StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TrebuchetStone);
			}
		}
		return null;
	}

	/// <summary>
	/// Shares _todayAttackTaskAdded with RegisterStonePile, so only the first pile or corpse of the
	/// day activates the pile-created tasks, here with true.
	/// </summary>
	public void RegisterCorpse(RottingCorpse corpse)
	{
		if (!RegistredCorpses.Contains(corpse))
		{
			RegistredCorpses.Add(corpse);
			if (!_todayAttackTaskAdded)
			{
				StaticTagFinder.TodoManager.TryActivateTrebuchetPileCreatedTasks(true);
				_todayAttackTaskAdded = true;
			}
		}
	}

	/// <summary>
	/// Like UnregisterStonePile, this triggers the collected task whenever no corpses remain after
	/// the call, passing true instead of false.
	/// </summary>
	public void UnregisterCorpse(RottingCorpse corpse)
	{
		if (RegistredCorpses.Contains(corpse))
		{
			RegistredCorpses.Remove(corpse);
		}
		if (RegistredCorpses.Count == 0)
		{
			StaticTagFinder.TodoManager.TryActivateDeactivateTrebuchetPilesCollectedTasks(true);
		}
	}

	public void RegisterCastleHideObject(CastleHideObject castleHideObject)
	{
		if (!CastleHideObjects.Contains(castleHideObject))
		{
			CastleHideObjects.Add(castleHideObject);
		}
	}

	public void UnregisterCastleHideObject(CastleHideObject castleHideObject)
	{
		if (CastleHideObjects.Contains(castleHideObject))
		{
			CastleHideObjects.Remove(castleHideObject);
		}
	}

	public void SetHideButtonState(bool state)
	{
		UiHideCharactersButton.gameObject.SetActive(state);
	}

	/// <summary>
	/// Only playable characters outside the keep and not already hiding are sent, each to the
	/// nearest free hideout by navmesh distance. A hideout taken by one character is removed from
	/// the free list, so extra characters get no hideout and stay where they are.
	/// </summary>
	public void OrderAllCharactersToHide()
	{
		List<DormitoryObject> dormitoryObjects = StaticTagFinder.InteractiveObjectManager.GetDormitoryObjects();
		List<CharacterAction> charactersToHide = new List<CharacterAction>();
		List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
		foreach (Character characterRef in playableCharacters)
		{
			if (!characterRef.Action.IsInKeep() && characterRef.Action.WorkType != WorkType.Hiding)
			{
				charactersToHide.Add(characterRef.Action);
			}
		}
		List<CastleHideObject> freeHideouts = new List<CastleHideObject>(CastleHideObjects);
		for (int i = 0; i < charactersToHide.Count; i++)
		{
			CharacterAction characterAction = charactersToHide[i];
			CastleHideObject closestCastleHideout = GetClosestCastleHideout(characterAction.transform.position, freeHideouts);
			if (!(closestCastleHideout != null))
			{
				continue;
			}
			closestCastleHideout.SendCharacter(characterAction);
			freeHideouts.Remove(closestCastleHideout);
		}
	}

	/// <summary>
	/// Breaks only the hiding work aimed at a castle hideout, so hiding of other kinds is left
	/// running.
	/// </summary>
	public void BreakCastleHidingOnBattleFinished()
	{
		List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
		for (int i = 0; i < playableCharacters.Count; i++)
		{
			Character character = playableCharacters[i];
			if (character.Action.WorkType == WorkType.Hiding && character.Action.TargetInteractive is CastleHideObject)
			{
				character.Action.BreakWork();
			}
		}
	}

	/// <summary>
	/// Returns null and logs an error for an empty list, and returns the only entry without a
	/// navmesh query when there is one. Otherwise it keeps the hideout with the smallest navmesh
	/// distance, and on a tie the earlier entry wins.
	/// </summary>
	private CastleHideObject GetClosestCastleHideout(Vector3 pos, List<CastleHideObject> hideouts)
	{
		if (hideouts.Count == 0)
		{
			Debug.LogError("Can't find any hideout");
			return null;
		}
		CastleHideObject result = hideouts[0];
		if (hideouts.Count == 1)
		{
			return result;
		}
		float shortestDistance = float.MaxValue;
		for (int i = 0; i < hideouts.Count; i++)
		{
			CastleHideObject castleHideObject = hideouts[i];
			float distanceOnNavmesh = NavmeshController.GetDistanceOnNavmesh(pos, castleHideObject.Transform.position);
			if (distanceOnNavmesh < shortestDistance)
			{
				result = castleHideObject;
				shortestDistance = distanceOnNavmesh;
			}
		}
		return result;
	}

	public void RemoveLoadBalancerTick()
	{
		// Passes the id by reference so that SafeUnregister can update the stored id.
		LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
	}

	public void AddLoadBalancerTick()
	{
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
	}

	public int GetId()
	{
		return _loadBalancerId;
	}
}
