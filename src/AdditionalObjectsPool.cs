/*
 * Pools GameObjects loaded from Resources, keyed by their resource path. GetParticleFromPool takes
 * an instance from the idle list for a name, or instantiates a new one when that list is missing
 * or empty. It then records the instance in the used list and activates it. ReturnParticle moves
 * an object back to the idle list, deactivates it and parents it under ParticlesList. Both lists
 * are serialized dictionaries from name to a list of objects, and the object's name is the key
 * that links the two calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdditionalObjectsPool : MonoBehaviour {
    public Transform ParticlesList;
    [SerializeField]
    public AdditionalObjectsList BloodParticlesAttacherPool;
    [SerializeField]
    public AdditionalObjectsList BloodParticlesAttacherUsed;

    public GameObject GetParticleFromPool(string particleName)
    {
        if (!BloodParticlesAttacherPool.ContainsKey(particleName) || BloodParticlesAttacherPool[particleName].BloodParticles.Count == 0)
        {
            var o = Instantiate(Resources.Load<GameObject>(particleName));
            // The instance name is set to the key so ReturnParticle can find its lists through
            // particle.name; renaming a pooled object sends it to a different list.
            o.name = particleName;
            if (!BloodParticlesAttacherPool.ContainsKey(particleName))
                BloodParticlesAttacherPool.Add(particleName, new AdditionalParticlesList(o));
            else
                BloodParticlesAttacherPool[particleName].BloodParticles.Add(o);
        }
        // Index 0 is always filled here, because either the list was non-empty or the new instance
        // was just added to it.
        var particle = BloodParticlesAttacherPool[particleName].BloodParticles[0];


        BloodParticlesAttacherPool[particleName].BloodParticles.RemoveAt(0);
        if (!BloodParticlesAttacherUsed.ContainsKey(particleName))
            BloodParticlesAttacherUsed.Add(particleName, new AdditionalParticlesList(particle));
        else
            BloodParticlesAttacherUsed[particleName].BloodParticles.Add(particle);

        // An exception from activation is logged with the name and stack trace, and the particle
        // is still returned to the caller.
        try
        {
            particle.SetActive(true);
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format("{0}\n{1}{2}{3}", particleName, ex.Message, System.Environment.NewLine, ex.StackTrace));
        }
        return particle;
    }

    public void ReturnParticle(GameObject particle)
    {
        if (BloodParticlesAttacherUsed.ContainsKey(particle.name) && BloodParticlesAttacherUsed[particle.name].BloodParticles.Contains(particle))
            BloodParticlesAttacherUsed[particle.name].BloodParticles.Remove(particle);
        particle.SetActive(false);
        if (!BloodParticlesAttacherPool.ContainsKey(particle.name))
            BloodParticlesAttacherPool.Add(particle.name, new AdditionalParticlesList(particle));
        else
            BloodParticlesAttacherPool[particle.name].BloodParticles.Add(particle);
        // Passing false keeps the object's local transform values rather than its world pose when
        // it moves under ParticlesList.
        particle.transform.SetParent(ParticlesList, false);
    }
}
[System.Serializable]
public class AdditionalParticlesList
{
    [SerializeField]
    public List<GameObject> BloodParticles;

    public AdditionalParticlesList(GameObject particles)
    {
        BloodParticles = new List<GameObject> { particles };
    }
}

[System.Serializable]
public class AdditionalObjectsList : SerializableDictionaryGv<string, AdditionalParticlesList>
{
}
