/*
 * Spawns a random number of crow landing spots around this object when it starts and sizes the
 * flock to match. Outside the editor it follows scavenge start and end events to show or hide
 * itself. While it is enabled, a coroutine keeps asking the crows to land. A character or enemy
 * entering the trigger scares the crows, and leaving the trigger restarts the landing loop.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class CrowSpawner : InteractiveObjectBase
{
    public GameObject EditorCube;
    public LandingSpotController LandingSpotController;
    public Transform LandingSpotHolder;
    public LandingSpot LandingSpotPrefab;

    private bool _triggeredBySomething;
    private int _crowsCount;
    private Coroutine _coroutine;
    
    public int MinCrowCount = 3;
    public int MaxCrowCount = 6;
    
    public float Xoffset = 10;
    public float Zoffset = 10;

    private void Start()
    {
        // Random.Range with ints excludes the upper bound, so the +1 makes MaxCrowCount reachable;
        // with 3 and 6 the result is 3, 4, 5 or 6.
        _crowsCount = Random.Range(MinCrowCount , MaxCrowCount + 1);
        // The flock size is set to the same count as the landing spots created below, so every
        // crow can have a spot.
        LandingSpotController._flock._childAmount = _crowsCount;
        
        for (int i = 0; i < _crowsCount; i++)
        {
            var landingSpot = Instantiate(LandingSpotPrefab, GetRandomSpawnPointWithOffset(), Quaternion.identity);
            landingSpot.transform.parent = LandingSpotHolder;
        }
        
        if (SiegeEditorMainController.IsEditor == false)
        {
            if (EditorCube != null)
            {
                Destroy(EditorCube);
            }
            
            StaticTagFinder.ScavengeManager.OnScavengeStarted += TryActivateCrowsVisibility;
            StaticTagFinder.ScavengeManager.OnScavengeEnded += DisableCrows;

            // The object stays active only in Scavenge mode with a scavenger present. Deactivating
            // it here fires OnDisable, which stops the landing coroutine started in OnEnable.
            gameObject.SetActive(StaticTagFinder.GameModeManager.ActualMode == GameMode.Scavenge &&
                                 StaticTagFinder.ScavengeManager.ScavengerCharacter != null);            
        }
    }

    private void OnEnable()
    {
        TryToStopAndNullCoroutine();
        // OnEnable runs before Start, so the landing loop is already running when Start decides
        // visibility.
        _coroutine = StartCoroutine(TryToLandWithChecking());
    }

    private void OnDisable()
    {
        TryToStopAndNullCoroutine();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if (SiegeEditorMainController.IsEditor == false)
        {
            if (StaticTagFinder.ScavengeManager != null)
            { 
                StaticTagFinder.ScavengeManager.OnScavengeStarted -= TryActivateCrowsVisibility;
                StaticTagFinder.ScavengeManager.OnScavengeEnded -= DisableCrows;
            }
        }
    }

    public void PrepareAndDestroy()
    {
        TryToStopAndNullCoroutine();
        
        // Both flock sphere values grow by 500 before the object is destroyed 15 seconds later.
        LandingSpotController._flock._positionSphere += 500;
        LandingSpotController._flock._positionSphereDepth += 500;
        Destroy(gameObject, 15);
    }

    /// <summary>
    /// The null check covers the case where no loop has started yet, and the field is cleared so a
    /// later stop never targets a finished coroutine.
    /// </summary>
    private void TryToStopAndNullCoroutine()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }

        _coroutine = null;
    }

    private void TryActivateCrowsVisibility() =>
        gameObject.SetActive(StaticTagFinder.ScavengeManager.ScavengerCharacter != null);

    private void DisableCrows() => gameObject.SetActive(false);

    private IEnumerator TryToLandWithChecking(float waitBetweenLanding = 5, float waitBetweenChecking = 15)
    {
        // This retries LandAll every 5 seconds until the active spots equal the crow count or
        // something stands in the trigger.
        while (LandingSpotController._activeLandingSpots != _crowsCount && _triggeredBySomething == false)
        {
            yield return new WaitForSeconds(waitBetweenLanding);
            LandingSpotController.LandAll();
        }
        
        yield return new WaitForSeconds(waitBetweenChecking);
        // The coroutine restarts itself after the 15-second pause, so checking repeats for as long
        // as the object stays enabled.
        _coroutine = StartCoroutine(TryToLandWithChecking());
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Character" || other.tag == "Enemy")
        {
            _triggeredBySomething = true;
            TryToStopAndNullCoroutine();
            LandingSpotController.ScareAll();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Character" || other.tag == "Enemy")
        {
            _triggeredBySomething = false;
            TryToStopAndNullCoroutine();
            _coroutine = StartCoroutine(TryToLandWithChecking());
        }
    }

    private Vector3 GetRandomSpawnPointWithOffset()
    {
        var position = transform.position;
        // Each spot is 1.35 units above the spawner, with x and z spread uniformly within ±Xoffset
        // and ±Zoffset.
        return new Vector3(position.x + GetRandomOffset(Xoffset), position.y + 1.35f, position.z + GetRandomOffset(Zoffset));
    }

    private float GetRandomOffset(float offset) => Random.Range(-offset, offset);

    /// <summary>
    /// This object never starts an interaction.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0) => false;
}
