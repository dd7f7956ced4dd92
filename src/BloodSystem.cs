using UnityEngine;

/// <summary>
/// Blood effects of one character or enemy. The three effects are names of particle prefabs in
/// Resources; the particles come from the AdditionalObjectsPool and go back to it through the
/// BloodParticlesManager.
/// </summary>
public class BloodSystem : MonoBehaviour
{
    /// <summary>
    /// Bone the blood is shot from; without one the caller uses a point above the root.
    /// </summary>
    public Transform BleedBone;

    /// <summary>
    /// Blood of a hit taken while standing.
    /// </summary>
    public string BloodSwipe;

    /// <summary>
    /// Blood shot out of a hit taken while attacking.
    /// </summary>
    public string BloodSwipeShoot;

    /// <summary>
    /// Blood of a hit on a dead body.
    /// </summary>
    public string BloodSwipeDeath;

    /// <summary>
    /// One particle at the given point, turned the way this object faces.
    /// </summary>
    public void ShootBloodParticles(Vector3 position, string particleName)
    {
        SpawnParticle(particleName, position, transform.rotation);
    }

    /// <summary>
    /// number particles at height above this object's root, each turned to a random side.
    /// </summary>
    public void SpawnBloodParticles(string particleName, int number, float height)
    {
        Vector3 position = transform.position + transform.up * height;
        for (int i = 0; i < number; i++)
        {
            SpawnParticle(particleName, position, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));
        }
    }

    private void SpawnParticle(string particleName, Vector3 position, Quaternion rotation)
    {
        AdditionalObjectsPool pool = StaticTagFinder.AdditionalObjectsPool;
        if (string.IsNullOrEmpty(particleName) || pool == null)
        {
            return;
        }

        GameObject particle = pool.GetParticleFromPool(particleName);
        particle.transform.position = position;
        particle.transform.rotation = rotation;
        StaticTagFinder.BloodParticlesManager.AddParticle(particle);
    }
}
