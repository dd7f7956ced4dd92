/*
 * A thrown trebuchet projectile. Load-balancer ticks move it in a straight line from its enable
 * position to WhereWeFly over FlyingDuration seconds, shrink and move an optional ground light
 * marker, and start a flying sound when the camera is near. Any collision destroys the object, and
 * OnDestroy then runs the impact chosen by ProjectileType. Stones damage everything in a radius
 * and scatter fragments and particles. Corpse types hand their spawning to TrebuchetAttack. An
 * unseen shot also triggers alarm speech.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class TrebuchetProjectile : MonoBehaviour, ILoadBalancerTick
{
	#region Variables
	/// <summary>
	/// Applied as a negative hit-point change to each enemy found in the impact radius.
	/// </summary>
	private const float _hpDamage = 500f;
	public float FlyingDuration = 10f;
	/// <summary>
	/// The light marker finishes its change halfway through the flight. With FlyingDuration 10 it
	/// reaches its end size and position after 5 seconds and stays there, because the lerp factor
	/// clamps at 1.
	/// </summary>
	public float LightDuration => FlyingDuration / 2f;
	public TrebuchetAttack TrebuchetAttack;
	public ProjectileType ProjectileType;
	public ProjectileMovement ProjectileMovement;
	public GameObject Light;
	public float StartingLightWidth;
	private Vector3 _startingLightPosition;
	public UiNotificationButton UiNotification;
	public Rigidbody Rigidbody;
	public Vector3 WhereWeFly;
	public ParticleSystem RockFragmentsParticleSystem;
	public ParticleSystem DustCloudParticleSystem;
	public ParticleSystem DustTrailParticleSystem;
	public Renderer RockFragmentsRendererEmiter;
	public bool ShootWasSeen;
	public AudioSource SoundObject;
	public GameObject RockFragmentsParent;
	public IDeadCharacter DeadCharacter;
	public AudioSource FlyingSoundAudioSource;
	public int StoryIdOfImportantProjectile;

	/// <summary>
	/// This is the ground point the light marker slides toward. It must be set before the first
	/// tick.
	/// </summary>
	[HideInInspector]
	public Vector3 VerticalRaycastHitPosition;
	/// <summary>
	/// A fake projectile still plays stone visuals but skips DestroySurroundings.
	/// </summary>
	public bool IsFakeProjectile;
	public bool DontSpawnPile;
	public bool IgnoreBuildings;
	public Rigidbody[] FragmentRigidbodies;

	private const float _explosionForce = 10f;
	private const float _explosionRadius = 50f;
	private const float _upwardsExplorionModitifier = -3f;
	private const float _raycastDistance = 3f;

	private const float _dustLifeSpan = 2f;

	private float _flyingTime;
	private Vector3 _startingPosition;

	#endregion

	/// <summary>
	/// This runs on every enable. It registers for ticks and takes the current position as the lerp
	/// origin.
	/// </summary>
	private void OnEnable()
	{
		AddLoadBalancerTick();
		Rigidbody.isKinematic = false;
		_startingPosition = transform.position;
	}

	/// <summary>
	/// The light's world position is captured once, as the start of its lerp toward
	/// VerticalRaycastHitPosition.
	/// </summary>
	private void Start()
	{
		if (Light != null)
		{
			_startingLightPosition = Light.transform.position;
		}
	}
	private void OnDisable()
	{
		RemoveLoadBalancerTick();
	}

	/// <summary>
	/// All impact work happens here, so destroying the object by any means, not only by collision,
	/// triggers the hit effects, speech, light removal and impact sound.
	/// </summary>
	private void OnDestroy()
	{
		if (UiNotification != null)
		{
			StaticTagFinder.UiNotificationsManager.DeleteUiNotificationButton(UiNotification);
		}
		// An exception from an effect is logged instead of thrown, so the speech, light removal
		// and sound below still run.
		try
		{
			switch (ProjectileType)
			{
				case ProjectileType.Stone:
					StoneHitEffect();
					break;
				case ProjectileType.Corpse:
					CorpseHitEffect();
					break;
				case ProjectileType.ImportantCorpse:
					ImportantCorpseHitEffect();
					break;
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}

		// A hit the player did not see raises an alarm from someone inside and records it as a
		// last event.
		if (!ShootWasSeen)
		{
			StaticTagFinder.SpeechManager.SpeechBySomeoneInside(new SpeechInfo(Situation.UnsightTrebuchetHit, SpeechType.Alarm));
			StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.DidntSeeTrebuchet, SpeechType.LastEvent), false);
		}

		SwitchOffLight();
		// The sound object is spawned without a parent so it survives the projectile's
		// destruction.
		Instantiate(SoundObject, transform.position, transform.rotation, null);
		Destroy(gameObject);
	}

	public void UpdateTick()
	{
		// The position is computed before delta time is added, so each tick uses the previous
		// elapsed time. Vector3.Lerp clamps at 1, so after FlyingDuration the projectile holds at
		// WhereWeFly. For example, at 5 of 10 seconds it is halfway.
		Vector3 wantedPosition = Vector3.Lerp(_startingPosition, WhereWeFly, _flyingTime / FlyingDuration);
		_flyingTime += Time.deltaTime;
		transform.position = wantedPosition;
		if (Light != null)
		{
			// The width shrinks from StartingLightWidth to a quarter of it. For example, 8 becomes
			// 2 by LightDuration. Only x and z change, so the marker's height is kept.
			float wantedSize = Mathf.Lerp(StartingLightWidth, StartingLightWidth * 0.25f, _flyingTime / LightDuration);
			Vector3 tmpScale = Light.transform.localScale;
			tmpScale.x = wantedSize;
			tmpScale.z = wantedSize;
			Light.transform.localScale = tmpScale;
			Light.transform.position = Vector3.Lerp(_startingLightPosition, VerticalRaycastHitPosition, _flyingTime / LightDuration);
		}

		// The flying sound starts only when the camera is within half the source's max distance
		// and nothing is playing yet. The clip is drawn at random from the global list.
		if (Vector3.Distance(StaticTagFinder.CameraSystem.gameObject.transform.position, transform.position) <= FlyingSoundAudioSource.maxDistance * 0.5f &&
			!FlyingSoundAudioSource.isPlaying && FlyingSoundAudioSource.isActiveAndEnabled)
		{
			FlyingSoundAudioSource.PlayOneShot(StaticTagFinder.GlobalSoundList.FlyingStoneProjectileSounds[UnityEngine.Random.Range(0, StaticTagFinder.GlobalSoundList.FlyingStoneProjectileSounds.Length)]);
			// The pitch is randomized between 0.85 and 1.15 after PlayOneShot starts the clip.
			FlyingSoundAudioSource.pitch = UnityEngine.Random.Range(0.85f, 1.15f);
		}
	}
	/// <summary>
	/// Any collision at all ends the flight, which routes into OnDestroy for the impact.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
	{
		Debug.Log("collided on enter " + collision.gameObject.name + " transform closest point  " + collision.collider.ClosestPoint(collision.transform.position) + " WhereToFly " + WhereWeFly + " transform position " + transform.position);
		Destroy(gameObject);
	}

	private void SwitchOffLight()
	{
		if (Light != null)
		{
			Destroy(Light.gameObject);
		}
	}

	/// <summary>
	/// Finds every collider within EventConstants.StoneRadiusOfHit of the impact point and applies
	/// an effect chosen by its tag.
	/// </summary>
	private void DestroySurroundings()
	{
		// A building can own several colliders, so this list makes sure each RepairObject is hit
		// only once per impact.
		List<RepairObject> repairObjects = new List<RepairObject>();
		Collider[] collidersInTrebuchetRange = Physics.OverlapSphere(transform.position, EventConstants.StoneRadiusOfHit);
		for (int i = 0; i < collidersInTrebuchetRange.Length; i++)
		{
			switch (collidersInTrebuchetRange[i].tag)
			{
				case TagNames.Character:
					Character character;
					if (collidersInTrebuchetRange[i].TryGetComponent(out character))
					{
						// Characters lose 100 hit points through a base-stat change. Only
						// survivors speak afterwards.
						Statistic changeHp = new Statistic(BaseStats.HitPoints, -100);
						character.Statistics.ChangeCharacterBaseStat(changeHp);
						if (character.IsAlive)
						{
							StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.BattleQuestProjectiles, SpeechType.Information), character);
						}
						Debug.Log("Character hit by trebuchet stone");
					}
					break;
				case TagNames.Enemy:
					EnemyDie enemyDie;
					if (collidersInTrebuchetRange[i].TryGetComponent(out enemyDie))
					{
						enemyDie.ChangeHitPoints(null, -_hpDamage, false, true);
						Debug.Log("Enemy hit by trebuchet stone");
					}
					break;
				case TagNames.Building:
					if (!IgnoreBuildings)
					{
						RepairObject repairObject;
						// The search also looks in parent objects, with 2 passed as its depth.
						if (collidersInTrebuchetRange[i].TryGetComponentInObjectAndParentRecursive(out repairObject, 2) && !repairObjects.Contains(repairObject))
						{
							repairObject.OnTrebuchetStoneHit();
							repairObjects.Add(repairObject);
						}
					}
					break;
				case TagNames.MainTerrain:
					// One rock pile is spawned for each MainTerrain-tagged collider in range. It
					// sits at the impact's x and z with y fixed at 500, not at the impact height.
					if (!DontSpawnPile)
					{
						PileBaseData pileBaseData = new PileBaseData
						{
							ShowModelAtStart = true,
							ModelId = 2,
							Position = new SiegeVector3(transform.position.x, 500f, transform.position.z),
							Scale = Vector3.one.ToSiegeVector3(),
							EnableAcceleration = false,
							AlreadyLooted = false,
							ShowButtonAtStart = true,
							Items = new List<RandomValue>(),
							LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
						};
						// The pile's content is a single rock item.
						pileBaseData.Items.Add(new RandomValue(new ItemInfo(SpecialItemsIds.Rock, 1)));
						PileObject pileObject = StaticTagFinder.IODatabase.InstantiatePile(pileBaseData, null, true, PileType.TrebuchetStone);
						// The pile is flagged, activated and then registered, so the save system
						// records it as a trebuchet-stone pile.
						pileObject.IsTrebuchetStone = true;
						pileObject.gameObject.SetActive(true);
						StaticTagFinder.IODatabase.RegisterPileToSaveSystem(pileObject);
					}
					Debug.Log("Ground has been hitted by stone.");
					break;
				case TagNames.Animal:
					AiAgentManager aiAgentManager;
					if (collidersInTrebuchetRange[i].TryGetComponent(out aiAgentManager))
					{
						// Animals are killed outright instead of taking a fixed amount of damage.
						aiAgentManager.AiHealthSystem.Kill();
						Debug.Log("Animal must die.");
					}
					break;
			}
		}
	}

	private void StoneHitEffect()
	{
		if (!IsFakeProjectile)
		{
			DestroySurroundings();
		}

		// Fragments are unparented before the force is applied so they stay in the scene after the
		// projectile is destroyed. VelocityChange ignores their mass.
		for (int i = 0; i < FragmentRigidbodies.Length; i++)
		{
			FragmentRigidbodies[i].transform.SetParent(null);
			FragmentRigidbodies[i].AddExplosionForce(_explosionForce, transform.position, _explosionRadius, _upwardsExplorionModitifier, ForceMode.VelocityChange);
		}

		// The particle systems are detached for the same reason. The rock renderer is hidden so
		// only the burst of fragments shows.
		RockFragmentsParticleSystem.transform.SetParent(null);
		RockFragmentsRendererEmiter.enabled = false;
		RockFragmentsParticleSystem.Play();

		DustCloudParticleSystem.transform.SetParent(null);
		DustCloudParticleSystem.Play();

		DustTrailParticleSystem.transform.SetParent(null);
		// The dust trail is detached so it is not destroyed with the projectile, and it is removed
		// after 2 seconds.
		Destroy(DustTrailParticleSystem.gameObject, _dustLifeSpan);
	}

	private void CorpseHitEffect()
	{
		// Motion is stopped before the corpse is handed over to be spawned.
		Rigidbody.velocity = Vector3.zero;
		Rigidbody.angularVelocity = Vector3.zero;

		// The spawned corpse gets a random rotation around the vertical axis only.
		Quaternion rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0);

		TrebuchetAttack.SpawnCorpseObject(transform.position, rotation, this);
	}

	private void ImportantCorpseHitEffect()
	{
		Rigidbody.velocity = Vector3.zero;
		Rigidbody.angularVelocity = Vector3.zero;

		// Unlike a plain corpse, this passes the transform, the dead character and the story id,
		// then adds a hint that the corpse needs burying.
		TrebuchetAttack.SpawnImportantCorpseObject(transform, DeadCharacter, StoryIdOfImportantProjectile);
		StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.NeedToBuryCorpse, SpeechType.WhatToDo), false);
	}

	#region Load Balancer

	private int _loadBalancerId;

	public void RemoveLoadBalancerTick()
	{
		LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
	}

	public void AddLoadBalancerTick()
	{
		// The returned id is kept so that OnDisable can unregister this instance.
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
	}
	#endregion
}
