/*
 * A serializable record pairing a required sleep type and level with a value and a chance.
 */
using System;
using UnityEngine;

[Serializable]
public class StatisticLevelValue
{  
    public SleepType RequiredSleepType;
    public StatisticLevels Level;
    public float Value;
    public float Chance;
}
