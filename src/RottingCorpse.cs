/*
 * A corpse with a sickness area that can make playable characters ill. The area is the trigger
 * SphereCollider plus particles and blood projectors. It is active while BurnCorpseObject is
 * visible and burning has not disabled it. Entering the area gives a 10% roll. Each minute tick
 * from CoreLoop gives a 5-in-101 roll to every tracked character within 12 units, and NewDisease
 * stops repeats. Burning turns the area off for good. DestroyCorpse can leave a pile and burning
 * fire behind, unregisters from the other systems, then destroys this object or its parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RottingCorpse : MonoBehaviour
{
  /// <summary>
  /// On a minute tick, characters further than this from the corpse are dropped from the tracked
  /// list even if no exit event came.
  /// </summary>
  private const float _maxDistanceToMakeSick = 12;

  [HideInInspector]
  public bool IsImportant;
  public CrowSpawner CrowSpawnerPrefab;
  private CrowSpawner _crowSpawner;

  public BurnCorpseObject BurnCorpseObject;
  public SphereCollider SphereCollider;

  private bool _burningCorpse;
  public AudioClip PlagueSound;
  public AudioSource AudioSource;
  public ParticleSystem SphereParticle;
  public ParticleSystem CorpseParticle;
  public ParticleSystem SplashParticle;
  public bool DestroyParentAfterFinish;
  public GameObject DefaultPileModelPrefab;
  public GameObject ActualPileObject;
  public GameObject Model;

  private bool _allowedToGetRidOfCorpse;
  private const float _burningTime = 8;
  public bool InitUiAtStart;
  private bool _audioSet;
  private Projector[] _bloodProjectors;

  private bool _blockInfectingOnCharacterActions;
  private bool _permamentlyDisabledSicknessArea;
  private List<Character> _charactersInside = new List<Character>();

  private float _invisibleTime = 0.2f;

  private void Start()
  {
    // In the editor nothing is set up: no projectors are cached, no minute actions are registered
    // and particles keep their prefab state.
    if (SiegeEditorMainController.IsEditor)
      return;
    // Inactive projectors are included, so ones already switched off can be switched back on.
    _bloodProjectors = GetComponentsInChildren<Projector>(true);
    UpdateParticlesState();
    Register();

    ParticleSystem.ShapeModule shapeModule = SphereParticle.shape;
    // The particle shape radius is 30% of the collider radius, capped at 17. Example: collider 40
    // gives 12, collider 80 gives 24, capped to 17.
    shapeModule.radius = Mathf.Min(SphereCollider.radius*0.3f, 17);

    if (InitUiAtStart)
      AllowToGetRidOfCorpse();
  }

  private void OnDestroy()
  {
    if (_crowSpawner != null)
    {
      _crowSpawner.PrepareAndDestroy();
    }
  }

  public void TryInstantiateCrowSpawner()
  {
    if (_crowSpawner == null)
    {
      _crowSpawner = Instantiate(CrowSpawnerPrefab, transform.position, Quaternion.identity);
    }
  }

  public void SetInfectingStateOnCharacterActions(bool shouldInfect)
  {
    // The stored flag is the inverse of the argument.
    _blockInfectingOnCharacterActions = !shouldInfect;
  }

  public void UnregisterFromCharactersInside(Character character)
  {
    _charactersInside.Remove(character);
  }
  
  private void OnTriggerEnter(Collider other)
  {
    if (SiegeEditorMainController.IsEditor)
      return;
    Character character;
    if (other.TryGetComponent(out character))
    {
      if(ShouldPoisionCharacters() &&  character.IsPlayable)
      {
        // A repeated enter without an exit is ignored, so each stay gets one entry roll.
        if (_charactersInside.Contains(character))
          return;
        _charactersInside.Add(character);
        // The integer Random.Range excludes its max, giving 0..99, so this is a 10% chance.
        bool shouldBeSick = Random.Range(0, 100) < 10;
        if (shouldBeSick && !character.NewDisease)
        {
          Debug.LogErrorFormat("[Sick corpse] (OnTriggerEnter) Character {0} got sick from corpse at position: {1} from object {2} {3}", character.NameTag, transform.position, gameObject.name, transform.parent != null ? transform.parent.gameObject.name : string.Empty);
          character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Health, EventConstants.NewDisease), false, 1);
          // poison character because it is sick, call just once
          character.NewDisease = true;
          StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.SickCorpse, null, character);
        }
      }
    }
  }

  private void OnTriggerExit(Collider other)
  {
    Character character;
    if (other.TryGetComponent(out character))
    {
      // Any character is removed on exit, playable or not.
      _charactersInside.Remove(character);
    }
  }

  private void Register()
  {
    // NextMinute is registered with both minute events and runs on each of them.
    StaticTagFinder.CoreLoop.RegisterScavengeMinuteAction(NextMinute);
    StaticTagFinder.CoreLoop.RegisterMinuteAction(NextMinute);
  }

  private void Unregister()
  {
    StaticTagFinder.CoreLoop.UnregisterScavengeMinuteAction(NextMinute);
    StaticTagFinder.CoreLoop.UnregisterMinuteAction(NextMinute);
  }

	public void DestroyCorpse()
	{
    StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(BurnCorpseObject);
		// A pile is only left when the corpse was never opened for disposal. The pile object is
		// reparented out from under this object so it survives the destroy, and the default pile
		// model is spawned inside it.
		if (!_allowedToGetRidOfCorpse && ActualPileObject != null)
		{
      if (DestroyParentAfterFinish)
        ActualPileObject.transform.SetParent(transform.parent.parent);
      else
        ActualPileObject.transform.SetParent(transform.parent);
      GameObject actualPileObject = Instantiate(DefaultPileModelPrefab, ActualPileObject.transform);
    }
    // When not burning, the panel and minute actions are removed here. When burning, the minute
    // actions were already removed as burning started, and the fire is detached and destroyed
    // after the burning time.
    if (!_burningCorpse)
		{
			DestroyButtons();
			Unregister();
		}
		else
    {
      if (DestroyParentAfterFinish)
        BurnCorpseObject.Fire.transform.SetParent(transform.parent.parent);
      else
        BurnCorpseObject.Fire.transform.SetParent(transform.parent);
      Destroy(BurnCorpseObject.Fire, _burningTime);
    }
    StaticTagFinder.TrebuchetAttack.UnregisterCorpse(this);
    // Destroy takes effect at the end of the frame, so transform.parent can still be read right
    // after it.
    if (DestroyParentAfterFinish)
    {
      Destroy(transform.parent.gameObject);
      Character character;
      if (transform.parent.TryGetComponent(out character))
      {
        StaticTagFinder.CharactersRefManager.ForceUnregisterCharacter(character);
      }
    }
    else
      Destroy(gameObject);
  }

  public void DestroyButtons()
	{
    BurnCorpseObject.DestroyInteractionPanel();
  }

	public void PermanenentlyDisableSicknessAreasOnStartedBurning()
  {
    // The flags are set before the update calls so those calls switch the area and sound off.
    _permamentlyDisabledSicknessArea = true;
    Unregister();
    _burningCorpse = true;
    UpdateParticlesState();
    UpdateSoundSourceState();
  }

  public void AllowToGetRidOfCorpse()
  {
    BurnCorpseObject.InitPanel();
    // Once set, DestroyCorpse no longer leaves a pile behind.
    _allowedToGetRidOfCorpse = true;
  }

  public void InitSplashParticle()
  {
    StartCoroutine(SplashParticleCoroutine());
  }

  IEnumerator SplashParticleCoroutine()
  {
    // The model is hidden for 0.2 s while the splash shows. The splash object is not switched off
    // again here.
    Model.SetActive(false);
    SplashParticle.gameObject.SetActive(true);
    yield return new WaitForSeconds(_invisibleTime);
    Model.SetActive(true);
    yield break;
  }

  public void UpdateParticlesState()
  {
    // Disabling the collider too stops new enter and exit events while the area is off.
    bool hasParticleActive = BurnCorpseObject != null && BurnCorpseObject.IsVisible && !_permamentlyDisabledSicknessArea;
    SphereParticle.gameObject.SetActive(hasParticleActive);
    CorpseParticle.gameObject.SetActive(hasParticleActive);
    if (_bloodProjectors != null)
    {
      for (int i = 0; i < _bloodProjectors.Length; ++i)
      {
        _bloodProjectors[i].gameObject.SetActive(hasParticleActive);
      }
    }
    SphereCollider.enabled = hasParticleActive;
  }

  public void UpdateSoundSourceState()
  {
    bool shouldPlaySound = BurnCorpseObject != null && !BurnCorpseObject.IsButtonHiddenByNode && !_burningCorpse && !BurnCorpseObject.IsInteractingOrBurning;
    // The clip is assigned once, the first time sound should play.
    if(!_audioSet && shouldPlaySound)
    {
      AudioSource.clip = PlagueSound;
      _audioSet = true;
    }
    AudioSource.enabled = shouldPlaySound;
    if (!AudioSource.isPlaying && shouldPlaySound)
      AudioSource.Play();
  }

  #region Member_functions

  private bool ShouldPoisionCharacters()
  {
    // Infection needs actions not blocking it and a visible BurnCorpseObject. The
    // permanent-disable flag is not checked here, but it turns the collider off and removes the
    // minute actions.
    return !_blockInfectingOnCharacterActions && BurnCorpseObject != null && BurnCorpseObject.IsVisible;
  }

  private void NextMinute()
  {
    if (ShouldPoisionCharacters() && _charactersInside.Count > 0)
    {
      bool shouldBeSick;
      Character character;
      float distance;
      for (int i = 0; i < _charactersInside.Count; ++i)
      {
        character = _charactersInside[i];
        // Random.Range(0, 101) gives 0..100, so below 5 is 5 of 101 outcomes, about 4.95%.
        shouldBeSick = Random.Range(0, 101) < 5;
        distance = Vector3.Distance(character.transform.position, transform.position);
        if (distance > _maxDistanceToMakeSick)
        {
          // RemoveAt plus --i keeps the index on the element that slid into this slot.
          _charactersInside.RemoveAt(i);
          --i;
          continue;
        }
        if (shouldBeSick && !character.NewDisease)
        {
          Debug.LogErrorFormat("[Sick corpse] (NextMinute) Character {0} got sick from corpse at position: {1} from object {2} {3}", character.NameTag, transform.position, gameObject.name, transform.parent != null ? transform.parent.gameObject.name : string.Empty);
          character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Health, EventConstants.NewDisease), false, 1);
          // poison character because it is sick, call just once
          character.NewDisease = true;
          StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.SickCorpse, null, character);
        }
      }
    }
  }

  #endregion
}
