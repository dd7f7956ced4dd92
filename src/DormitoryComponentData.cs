using System.Collections.Generic;

public class DormitoryComponentData : BuildingComponentDataBase
{
    #region VARIABLES

    /// <summary>
    /// The beds we initialize with
    /// </summary>
    public int BedsOnStart;

    /// <summary>
    /// The sleep limit of the dormitory
    /// </summary>
    public int SleepLimit = 1;

    /// <summary>
    /// Is expandable for more beds
    /// </summary>
    public bool CanBeExpanded = true;

    /// <summary>
    /// The cost to construct a new bed
    /// </summary>
    public RecipeData BedRecipe = new RecipeData();

    #endregion
    public DormitoryComponentData() { }

    public DormitoryComponentData(BuildingType type) : base(type) { }

    /// <summary>
    /// Only the type is set from this overload; every other field keeps its default.
    /// </summary>
    public DormitoryComponentData(DormitoryObject dormitoryObject)
    {
        this.BuildingType = BuildingType.Dormitory;
    }

    /// <summary>
    /// Only bed recipe ingredients are collected, with duplicates kept.
    /// </summary>
    public override List<int> GetUsedLootpacksInRecipes()
    {
        List<int> lootpackIndexes = new List<int>();

        for (int k = 0; k < BedRecipe.Ingredients.Count; k++)
        {
            if (BedRecipe.Ingredients[k].IsLootPack)
            {
                lootpackIndexes.Add(BedRecipe.Ingredients[k].LootpackIndex);
            }
        }

        return lootpackIndexes;
    }
}
