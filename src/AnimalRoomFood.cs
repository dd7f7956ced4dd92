/*
 * Maps an animal feed level to the item an animal room yields and to how many days that takes.
 * Each lookup scans the serializable entries in order, so the first entry with a matching level
 * wins. A level with no entry gives null or -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimalRoomGains
{
    public List<AnimalRoomSingleGain> Gains = new List<AnimalRoomSingleGain>();

    public ItemInfo GetItemInfoByFeedLevel(AnimalFeedLevel feedLevel)
    {
        for (int i = 0; i < Gains.Count; i++)
        {
            if (Gains[i].FeedLevel == feedLevel)
                return Gains[i].GainItem;
        }
        return null;
    }

    public float GetDaysToProduce(AnimalFeedLevel feedLevel)
    {
        for (int i = 0; i < Gains.Count; i++)
        {
            if (Gains[i].FeedLevel == feedLevel)
                return Gains[i].DaysToProduce;
        }

        return -1;
    }
}

[Serializable]
public class AnimalRoomSingleGain
{
    public AnimalFeedLevel FeedLevel;
    public ItemInfo GainItem;
    public float DaysToProduce;
}
