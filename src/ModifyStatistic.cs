/*
 * Serializable record of statistic changes for a character, with a time delay, reward character
 * ids, and node ids to disable or enable.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ModifyStatistic
{
    public uint CharacterId;
    public bool ActiveCharacter;
    public int TimeDelay;
    public List<Statistic> Statistics = new List<Statistic>();
    public List<uint> RewardCharacters = new List<uint>();
    public List<int> NodesToDisable = new List<int>();
    public List<int> NodesToEnable = new List<int>();
}
