/*
 * Keeps particle objects active before a configured day and inactive from that day onward. Each
 * instance applies the rule in Awake and registers in a static list, and OnDestroy removes it.
 * RefreshDayDisableStatus reapplies the rule to every registered instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParticleTimeController : MonoBehaviour
{
    public int DisableOnDay = 5;

    public bool IsActive { get; protected set; }

    public virtual void SetActive(bool active)
    {
        // The early return skips redundant SetActive calls on the GameObject.
        if (active == IsActive)
        {
            return;
        }

        IsActive = active;
        gameObject.SetActive(active);
    }

    public static List<ParticleTimeController> GlobalParticlesToDisable = new List<ParticleTimeController>();

    public static void RefreshDayDisableStatus()
    {
        for (int i = 0; i < GlobalParticlesToDisable.Count; i++)
        {
            // With the default DisableOnDay of 5, day 4 activates the object and day 5 or later
            // deactivates it.
            if (Castle.Day >= GlobalParticlesToDisable[i].DisableOnDay)
            {
                GlobalParticlesToDisable[i].SetActive(false);
            }
            else
            {
                GlobalParticlesToDisable[i].SetActive(true);
            }
        }
    }

    public void Awake()
    {
        // IsActive is seeded from the real state, so the early return in SetActive compares
        // against the true activity.
        IsActive = gameObject.activeSelf;

        if (Castle.Day >= DisableOnDay)
        {
            SetActive(false);
        }
        else
        {
            SetActive(true);
        }
        GlobalParticlesToDisable.Add(this);
    }

    public void OnDestroy()
    {
        GlobalParticlesToDisable.Remove(this);
    }
}
