using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings for a trap that uses bait items to draw random daily drops, capped at MaxDayDrop.
/// </summary>
public class RatTrapComponentData : BuildingComponentDataBase
{
    /// <summary>
    /// Chance for rat catched when rat bait is set, but it's not used in distance calculations
    /// </summary>
    public float TriggerChance = 100;
    /// <summary>
    /// Maximum possible drop per day from one rat trap object
    /// </summary>
    public int MaxDayDrop = 5;
    /// <summary>
    /// Items used as bait
    /// </summary>
    public List<int> RatBaitIds = new List<int>();
    /// <summary>
    /// Drop rates of items, pretty straight forward
    /// </summary>
    public List<RandomValueChance> ItemsToDraw = new List<RandomValueChance>();

    public RatTrapComponentData() { }

    public RatTrapComponentData(BuildingType type) : base(type) { }
}
