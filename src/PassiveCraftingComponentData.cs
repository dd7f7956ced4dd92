using System.Collections.Generic;

public class PassiveCraftingComponentData : BuildingComponentDataBase
{
    #region VARIABLES

    /// <summary>
    /// Number of Inventory Slots (NOT TESTED FOR >500)
    /// </summary>
    public int Slots;
    
    /// <summary>
    /// The machine will stop when it has this amount of produced resources inside the inventory (Means how many resources the script will create before stopping)
    /// </summary>
    public int MaxRecipesAtOnce = 5;

    /// <summary>
    /// Should Passive Crafting recipes be included in building description.
    /// </summary>
    public bool IncludeSchemesInBuildingDescription = true;

    public List<RecipeData> Recipes = new List<RecipeData>();
    
    #endregion

    public PassiveCraftingComponentData() { }

    public PassiveCraftingComponentData(BuildingType type) : base(type) { }

    /// <summary>
    /// Takes the type and slot count from the object.
    /// </summary>
    public PassiveCraftingComponentData(PassiveCraftingObject passiveCrafting)
    {
        BuildingType = BuildingType.PassiveCrafting;
        Slots = passiveCrafting.SlotsInInventory;

        for (int i = 0; i < passiveCrafting.Recipes.Count; i++)
        {
        }
    }

    /// <summary>
    /// Collects from both ingredients and outputs, in recipe order, with duplicates kept.
    /// </summary>
    public override List<int> GetUsedLootpacksInRecipes()
    {
        List<int> lootpackIndexes = new List<int>();

        for (int j = 0; j < Recipes.Count; j++)
        {
            for (int k = 0; k < Recipes[j].Ingredients.Count; k++)
            {
                if (Recipes[j].Ingredients[k].IsLootPack)
                {
                    lootpackIndexes.Add(Recipes[j].Ingredients[k].LootpackIndex);
                }
            }

            for (int k = 0; k < Recipes[j].Output.Count; k++)
            {
                if (Recipes[j].Output[k].IsLootPack)
                {
                    lootpackIndexes.Add(Recipes[j].Output[k].LootpackIndex);
                }
            }
        }

        return lootpackIndexes;
    }
}
