/*
 * Data for a demolish component: whether an item is needed and which one, an interaction time
 * multiplier, and the items for the pile. Both constructors set BuildingType to Demolish.
 */
using System.Collections.Generic;

public class DemolishComponentData : BuildingComponentDataBase
{
    #region VARIABLES

    public bool IsItemToDemolishNeeded;

    public int NeededItemToDemolish;

    public float InteractionTimeMultiplier = 15;

    public List<RandomValue> PileItems = new List<RandomValue>();

    #endregion

    public DemolishComponentData()
    {
        BuildingType = BuildingType.Demolish;
    }

    public DemolishComponentData(BuildingType type) : base(type)
    {
        BuildingType = BuildingType.Demolish;
    }    
}
