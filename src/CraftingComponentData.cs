/*
 * Serializable building component data: a base class holds a building type, a hide/show flag and
 * six UI icon and background paths, and a crafting subclass adds a recipe list.
 * GetUsedLootpacksInRecipes gathers the loot-pack indexes that a component's recipes refer to. The
 * base version returns an empty list, so components without recipes add nothing, while the
 * crafting override walks each recipe's ingredients and outputs.
 */
using System.Collections.Generic;

[System.Serializable]
public class BuildingComponentDataBase
{
    /// <summary>
    /// To show or hide buidling
    /// </summary>
    public bool IsDisabled;

    /// <summary>
    /// The building type you're refering to
    /// </summary>
    public BuildingType BuildingType;

    /// <summary>
    /// Paths to icons for ui
    /// </summary>
    public string IconDefaultPath = string.Empty;
    public string IconHighlightedPath = string.Empty;
    public string IconPressedPath = string.Empty;
    public string BackgroundDefaultPath = string.Empty;
    public string BackgroundHighlightedPath = string.Empty;
    public string BackgroundPressedPath = string.Empty;

    public BuildingComponentDataBase() { }

    /// <summary>
    /// Copies the six icon and background paths and IsDisabled from modelData, which must be
    /// non-null or the first read throws.
    /// </summary>
    public BuildingComponentDataBase(BuildingComponentDataBase modelData)
    {        
        IconDefaultPath = modelData.IconDefaultPath;
        IconHighlightedPath = modelData.IconHighlightedPath;
        IconPressedPath = modelData.IconPressedPath;
        BackgroundDefaultPath = modelData.BackgroundDefaultPath;
        BackgroundHighlightedPath = modelData.BackgroundHighlightedPath;
        BackgroundPressedPath = modelData.BackgroundPressedPath;
        IsDisabled = modelData.IsDisabled;
    }

    public BuildingComponentDataBase(BuildingType type)
    {
        this.BuildingType = type;
    }

    /// <summary>
    /// Each call returns a new empty list, so a caller can add to the result without changing this
    /// object.
    /// </summary>
    public virtual List<int> GetUsedLootpacksInRecipes()
    {
        return new List<int>();
    }
}

public class CraftingComponentData : BuildingComponentDataBase
{
    /// <summary>
    /// Should Crafting recipes be included in building description.
    /// </summary>
    public bool IncludeSchemesInBuildingDescription = true;

    public List<RecipeData> Recipes = new List<RecipeData>();

    public CraftingComponentData() { }

    public CraftingComponentData(BuildingType type) : base(type) { }

    /// <summary>
    /// Indexes are added in recipe order, ingredients before outputs, and are never merged. A pack
    /// used by two recipes appears twice, and an empty Recipes list gives an empty result.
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
