using System.Collections;
using UnityEngine;

/// <summary>
/// Fragment lifetime: physics for 10 s, frozen for a random 8 to 20 s, then falls for 6 s and is
/// destroyed.
/// </summary>
public class RockFragment : MonoBehaviour
{
    public Rigidbody RigidBody;
    public ParticleSystem RockFragmentDustParticles;
    public Collider Collider;
    ParticleSystem.EmitParams _emitParams = new ParticleSystem.EmitParams();
    Coroutine _lifetimeCoroutine;

    // Cached variables.
    // Calculated randomly when fragment spawns.
    WaitForSeconds _despawnTime;
    readonly WaitForSeconds _despawnFallTime = new WaitForSeconds(6.0f);
    readonly WaitForSeconds _stopPhysicsTime = new WaitForSeconds(10.0f);

    void Reset()
    {
        RigidBody = GetComponent<Rigidbody>();
        Collider = GetComponent<Collider>();
    }

    void OnEnable()
    {
        // Spawn.
        RockFragmentDustParticles.Play();
        RigidBody.isKinematic = false;
        Collider.enabled = true;
        // Rolled again on each enable, so fragments spawned together sink at different times.
        _despawnTime = new WaitForSeconds(Random.Range(8.0f, 20.0f));

        // If coroutine is set, then destroy it and create a new execution.
        // This allows us to despawn fragment when frequent spawns happen.
        if (_lifetimeCoroutine != null)
        {
            StopCoroutine(_lifetimeCoroutine);
            _lifetimeCoroutine = null;
        }
        // Any earlier run is stopped first so a re-enabled fragment never has two lifetimes
        // destroying it.
        _lifetimeCoroutine = StartCoroutine(FragmentLifetime());
    }

    IEnumerator FragmentLifetime()
    {
        yield return _stopPhysicsTime;
        RigidBody.isKinematic = true;
        Collider.enabled = false;

        // Effect will last main duration for a random amount of seconds.
        // After chosen duration reaches 0 then there is a little fall.
        yield return _despawnTime;
        // Removes only the dust component; it is never replayed, so this object can't be reused
        // after this point.
        Destroy(RockFragmentDustParticles);
        // With the collider already off, turning physics back on lets the fragment drop through
        // the ground.
        RigidBody.isKinematic = false;

        // At fall time world will be despawned.
        yield return _despawnFallTime;
        Destroy(gameObject);
    }
}
