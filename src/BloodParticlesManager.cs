using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the blood particles that BloodSystem takes from the AdditionalObjectsPool and hands each
/// back to the pool once its lifetime is over. StaticTagFinder creates one when the scene has
/// none.
/// </summary>
public class BloodParticlesManager : MonoBehaviour
{
    /// <summary>
    /// Seconds a blood particle stays out before it returns to the pool.
    /// </summary>
    public float ParticleLifetime = 3f;

    /// <summary>
    /// Each particle with the time at which it goes back.
    /// </summary>
    private List<Pair<GameObject, float>> _activeParticles;

    /// <summary>
    /// Public because StaticTagFinder calls it right after AddComponent; a second call keeps the
    /// particles already tracked.
    /// </summary>
    public void Awake()
    {
        if (_activeParticles == null)
        {
            _activeParticles = new List<Pair<GameObject, float>>();
        }
    }

    public void AddParticle(GameObject particle)
    {
        Awake();
        _activeParticles.Add(new Pair<GameObject, float>(particle, Time.time + ParticleLifetime));
    }

    private void Update()
    {
        if (_activeParticles == null)
        {
            return;
        }

        for (int i = _activeParticles.Count - 1; i >= 0; i--)
        {
            Pair<GameObject, float> particle = _activeParticles[i];
            if (particle.First == null)
            {
                // Destroyed elsewhere, e.g. with its scene.
                _activeParticles.RemoveAt(i);
            }
            else if (Time.time >= particle.Second)
            {
                _activeParticles.RemoveAt(i);
                ReturnParticle(particle.First);
            }
        }
    }

    private static void ReturnParticle(GameObject particle)
    {
        AdditionalObjectsPool pool = StaticTagFinder.AdditionalObjectsPool;
        if (pool != null)
        {
            pool.ReturnParticle(particle);
        }
        else
        {
            Destroy(particle);
        }
    }
}
