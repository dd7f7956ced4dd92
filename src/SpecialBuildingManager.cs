/*
 * Counts built special buildings per type and keeps a list of water objects without duplicates. A
 * type's entry exists only while its count is above zero, and GetBuildingCount reads absent types
 * as 0. Adding a fireplace or water source removes the matching need speech; removing the last one
 * adds that speech back if it is not already present.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialBuildingManager : MonoBehaviour
{
    public bool WasStorehouseUpgraded { get; set; }
    private Dictionary<SpecialBuilding, int> _specialBuildings = new Dictionary<SpecialBuilding, int>();
    private List<WaterObject> _waterObjects = new List<WaterObject>();
    public bool MadeWellPoisonCommunique = false;

    public int GetBuildingCount(SpecialBuilding specialBuilding)
    {
        if (_specialBuildings.ContainsKey(specialBuilding))
        {
            return _specialBuildings[specialBuilding];
        }
        return 0;
    }

    public void AddBuilding(SpecialBuilding specialBuilding)
    {
        // The zero value of SpecialBuilding is never counted and changes no speech.
        if (specialBuilding == 0) return;
        if (!_specialBuildings.ContainsKey(specialBuilding))
        {
            _specialBuildings.Add(specialBuilding, 1);
        }
        else
        {
            _specialBuildings[specialBuilding]++;
        }

        // Runs on every add, so the need speech is removed even when a building of that type
        // already existed.
        OnBuildingAdded(specialBuilding);
    }

    public void RemoveBuilding(SpecialBuilding specialBuilding)
    {
        // The zero value or an uncounted type only logs a warning, so counts never go below zero.
        if (_specialBuildings.ContainsKey(specialBuilding) && specialBuilding != 0)
        {
            _specialBuildings[specialBuilding]--;
            if (_specialBuildings[specialBuilding] == 0)
            {
                // Dropping the key at zero keeps the map limited to types actually present.
                _specialBuildings.Remove(specialBuilding);
            }
            // Called after the decrement so the handler sees the new count. With two fireplaces,
            // the first removal leaves 1 and adds no speech; the second leaves 0 and adds
            // NeedCookingSpot unless it already exists.
            OnBuildingRemoved(specialBuilding);
        }
        else
        {
            Debug.LogWarning(string.Format("Can't remove {0}. No such building in dictionary.", specialBuilding));
        }
    }

    public List<WaterObject> GetWaterObjects()
    {
        // Returns the list field itself, so callers see later adds and removes.
        return _waterObjects;
    }

    public void AddWaterObject(WaterObject waterObject)
    {
        // The Contains check keeps each water object in the list at most once.
        if (!_waterObjects.Contains(waterObject))
        {
            _waterObjects.Add(waterObject);
        }
    }

    public void RemoveWaterObject(WaterObject waterObject)
    {
        if (_waterObjects.Contains(waterObject))
        {
            _waterObjects.Remove(waterObject);
        }
    }

    private void OnBuildingAdded(SpecialBuilding specialBuilding)
    {
        switch (specialBuilding)
        {
            case SpecialBuilding.Fireplace:
                StaticTagFinder.SpeechManager.RemoveSpeech(Situation.NeedCookingSpot);
                break;
            case SpecialBuilding.WaterSource:
                StaticTagFinder.SpeechManager.RemoveSpeech(Situation.NeedWaterSource);
                break;
        }
    }

    private void OnBuildingRemoved(SpecialBuilding specialBuilding)
    {
        switch (specialBuilding)
        {
            case SpecialBuilding.Fireplace:
                // The SpeechExist check stops a second identical speech from being added.
                if (GetBuildingCount(specialBuilding) == 0 && !StaticTagFinder.SpeechManager.SpeechExist(Situation.NeedCookingSpot))
                {
                    StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.NeedCookingSpot, SpeechType.WhatToDo), false);
                }
                break;
            case SpecialBuilding.WaterSource:
                if (GetBuildingCount(specialBuilding) == 0 && !StaticTagFinder.SpeechManager.SpeechExist(Situation.NeedWaterSource))
                {
                    StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.NeedWaterSource, SpeechType.WhatToDo), false);
                }
                break;
        }
    }
}
