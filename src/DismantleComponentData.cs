/*
 * Data for a dismantle component: how long dismantling takes and which items the player gets back.
 * Both constructors set BuildingType to Dismantle.
 */
using System.Collections.Generic;

public class DismantleComponentData : BuildingComponentDataBase
{
    #region VARIABLES

    /// <summary>
    /// How long it takes to finish this interaction
    /// </summary>
    [SiegeEditorRange(1, 9999)]
    public int DismantleTime;

    /// <summary>
    /// How much items player get back
    /// </summary>
    public List<ItemInfo> ItemsToReturn = new List<ItemInfo>();

    #endregion

    public DismantleComponentData()
    {
        BuildingType = BuildingType.Dismantle;
    }

    /// <summary>
    /// Ignores the passed type and fills defaults: a time of 10 and the red dismantle icon and
    /// background paths. The parameterless constructor leaves the base defaults.
    /// </summary>
    public DismantleComponentData(BuildingType type) : base(type)
    {
        BuildingType = BuildingType.Dismantle;
        DismantleTime = 10;
        IconDefaultPath = "GUI_Icon_Dismantle";
        IconHighlightedPath = "GUI_Icon_Dismantle_Highlighted";
        IconPressedPath = "GUI_Icon_Dismantle_Highlighted";
        BackgroundDefaultPath = "GUI_IconButton_Red";
        BackgroundHighlightedPath = "GUI_IconButton_Red_Highlighted";
        BackgroundPressedPath = "GUI_IconButton_Red_Pressed";
    }
}
