using System.Collections.Generic;

public class EatingComponentData : BuildingComponentDataBase
{
    /// <summary>
    /// Determine that button will be visible but with defined items
    /// </summary>
    public bool ShowButtons;

    /// <summary>
    /// This tells what kind of items can be ate
    /// GetLists gets it from enum, but you can insert it manually: AvailableItems.Add((int)Item.MEAT);
    /// </summary>
    public List<int> AvailableItems = new List<int>();

    public EatingComponentData() { }

    /// <summary>
    /// The type is forced to EatingPlace, whatever is passed.
    /// </summary>
    public EatingComponentData(BuildingType type) : base(type)
    {
        BuildingType = BuildingType.EatingPlace;
    }
}
