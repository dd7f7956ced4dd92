/*
 * Builds lookup tables for an economy summary, all at once in the constructor, from the static
 * building and item databases. A first pass over every interactive object does two things. It
 * gathers each crafting recipe with the building that produces it. It also registers one workshop
 * entry per building tier, plus a map from each upgrade id to its workshop building data. Later
 * passes group items by category with the recipes that consume them, and group producing recipes
 * by the category of their output item. For each workshop tier, they collect upgrade chains of
 * workshop buildings with the lowest tier at which each recipe appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class EconomySummaryManager
{
    /// <summary>
    /// Keyed by the category of each recipe's output item. After construction every category has an
    /// entry, and each list holds recipes with one producing building each, deduplicated and
    /// limited to buildings that belong to a workshop chain.
    /// </summary>
    public Dictionary<ItemCategory, ItemToRecipesCategory> RecipesToItems = new Dictionary<ItemCategory, ItemToRecipesCategory>();
    /// <summary>
    /// Keyed by item category. Each entry lists that category's items, ordered by OrderPriority,
    /// together with the recipes that take the item as a lootpack ingredient.
    /// </summary>
    public Dictionary<ItemCategory, ItemsWithRecipesInCategory> ItemsToRecipes = new Dictionary<ItemCategory, ItemsWithRecipesInCategory>();
    /// <summary>
    /// One entry per building tier that has a workshop component, taken from the first such
    /// building met at that tier, and rebuilt in tier order later in the constructor.
    /// </summary>
    public Dictionary<BuildingTier, WarehouseWithBuildings> WarehousesWithWorkstationAndRecipes = new Dictionary<BuildingTier, WarehouseWithBuildings>();
    /// <summary>
    /// Scratch fields for the constructor's chain grouping pass; afterwards they hold the upgrade
    /// ids and data of the last workshop building processed.
    /// </summary>
    private List<int> _upgrades;
    private BuildingBaseData _building;

    /// <summary>
    /// Reads the IO and item databases through StaticTagFinder, so both must be loaded before
    /// construction, and each construction repeats the full scan.
    /// </summary>
    public EconomySummaryManager()
    {
        // Maps an output item id to the (recipe, producing building) pairs that yield it. An equal
        // recipe met again on a building with the same name is stored once, with the lower-tier
        // building.
        var itemToRecipeList = new Dictionary<int, List<Pair<RecipeData, BuildingBaseData>>>();
        // Collects every recipe from every crafting component; a recipe shared by several
        // buildings appears once per building.
        var allRecipes = new List<RecipeData>();
        // Maps every upgrade id of a workshop building to that building's workshop data; when two
        // buildings share an upgrade id, the first one found keeps it.
        var allWorkshops = new Dictionary<int, WorkshopBuildingData>();
        foreach (var ioData in StaticTagFinder.IODatabase.AllInteractiveObjectsBaseData)
        {
            var building = ioData.Value;
            for (int i = 0; i < building.Components.Count; i++)
            {
                var componentBT = building.Components[i].BuildingType;
                List<RecipeData> currentRecipes = null;
                switch (componentBT)
                {
                    case BuildingType.ActiveCrafting:
                        // Each cast follows the BuildingType value, so a component's BuildingType
                        // must match its concrete data class or the cast throws
                        // InvalidCastException.
                        var activeCraftingComponent = (CraftingComponentData)building.Components[i];
                        currentRecipes = activeCraftingComponent.Recipes;
                        break;
                    case BuildingType.PassiveCrafting:
                        var passiveCraftingComponent = (PassiveCraftingComponentData)building.Components[i];
                        currentRecipes = passiveCraftingComponent.Recipes;
                        break;
                    case BuildingType.Workshop:
                        // Only the first building with a workshop component at each tier becomes
                        // that tier's warehouse. Later ones at the same tier are ignored entirely,
                        // including their building lists.
                        if (!WarehousesWithWorkstationAndRecipes.ContainsKey(building.Tier))
                        {
                            var workstation = (WorkshopComponentData)building.Components[i];
                            var newWarehouse = new WarehouseWithBuildings();
                            newWarehouse.WorkstationData = workstation;
                            newWarehouse.WorkstationBuilding = building;
                            WarehousesWithWorkstationAndRecipes.Add(building.Tier, newWarehouse);
                            // Each listed workshop building lends its workshop data to every id in
                            // its upgrade chain, so a producing building can later be traced back
                            // to its workshop by id.
                            foreach (var w in workstation.Buildings)
                            {
                                var upgrades = StaticTagFinder.IODatabase.GetBuldingUpgradesIds(w.Id, true);
                                foreach(int u in upgrades)
                                {
                                    if (!allWorkshops.ContainsKey(u))
                                    {
                                        allWorkshops.Add(u, w);
                                    }
                                }
                            }
                        }
                        break;
                }

                if (currentRecipes != null)
                {
                    foreach (var r in currentRecipes)
                    {
                        allRecipes.Add(r);
                        foreach (var ingredient in r.Output)
                        {
                            if (!itemToRecipeList.ContainsKey(ingredient.Id))
                            {
                                itemToRecipeList.Add(ingredient.Id, new List<Pair<RecipeData, BuildingBaseData>>());
                            }
                            // Matches an earlier pair for this item by building name. For example,
                            // a recipe stored with a tier 2 building and met again, as an equal
                            // recipe, on a same-named tier 1 building leaves one pair whose
                            // building becomes the tier 1 one.
                            int index = itemToRecipeList[ingredient.Id].FindIndex(a => a.Second.Name == building.Name);
                            if (index >= 0 && itemToRecipeList[ingredient.Id][index].First.CompareTo(r))
                            {
                                if (building.Tier < itemToRecipeList[ingredient.Id][index].Second.Tier)
                                {
                                    itemToRecipeList[ingredient.Id][index].Second = building;
                                }
                                continue;
                            }
                            itemToRecipeList[ingredient.Id].Add(new Pair<RecipeData, BuildingBaseData>(r, building));
                        }
                    }
                }
            }
        }

        // Seeding an empty container for every category lets the passes below index by category
        // without checking for missing keys.
        foreach (var itemCat in ((ItemCategory[])Enum.GetValues(typeof(ItemCategory))))
        {
            ItemsToRecipes.Add(itemCat, new ItemsWithRecipesInCategory());
            RecipesToItems.Add(itemCat, new ItemToRecipesCategory());
        }

        foreach (var item in StaticTagFinder.ItemDatabase.Items)
        {
            // Every item gets an entry even when no recipe consumes it; the ItemsWithRecipes
            // constructor scans allRecipes to fill its list.
            ItemsToRecipes[item.ItemCategory].Items.Add(new ItemsWithRecipes(item, allRecipes));
        }

        foreach (var ItemWithRecipe in ItemsToRecipes)
        {
            // OrderBy is stable, so items with equal OrderPriority keep their item database order.
            ItemWithRecipe.Value.Items = ItemWithRecipe.Value.Items.OrderBy(a => a.Item.OrderPriority).ToList();
        }

        // Files every producing pair under the category of its output item. The pairs for an item
        // are added again each time that item appears as an output in allRecipes, so repeats are
        // expected here and are folded by the pass below.
        foreach (var r in allRecipes)
        {
            for (int i = 0; i < r.Output.Count; i++)
            {
                var item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(r.Output[i].Id);
                if (itemToRecipeList.ContainsKey(item.Id))
                {
                    foreach (var recWithBuilding in itemToRecipeList[item.Id])
                    {
                        RecipesToItems[item.ItemCategory].Recipes.Add(new RecipeWithMatchingBuilding(recWithBuilding.First, recWithBuilding.Second));
                    }
                }
            }
        }

        // Holds building ids, not recipe ids, that are already placed in a chain. It is shared
        // across all tiers, so a building grouped under one warehouse is skipped by later ones.
        var allRecipeIds = new HashSet<int>();

        // Rebuilt from the entries sorted by tier, so the loop below meets lower tiers first, and
        // the first tier to reach a building claims it through allRecipeIds.
        WarehousesWithWorkstationAndRecipes = WarehousesWithWorkstationAndRecipes.OrderBy(obj => obj.Key).ToDictionary(obj => obj.Key, obj => obj.Value);

        foreach (var warehouse in WarehousesWithWorkstationAndRecipes)
        {
            // Each SortedList is one upgrade chain keyed by tier, so a chain holds at most one
            // building per tier and enumerates from the lowest tier up.
            var warehouses = new List<SortedList<BuildingTier, BuildingBaseData>>();
            for (int i = 0; i < warehouse.Value.WorkstationData.Buildings.Count; i++)
            {
                var b = warehouse.Value.WorkstationData.Buildings[i];
                _building = StaticTagFinder.IODatabase.GetBuildingData(b.Id);
                // A building already placed in any chain, under this tier or an earlier one, is
                // not grouped again.
                if (allRecipeIds.Contains(b.Id))
                {
                    continue;
                }
                allRecipeIds.Add(b.Id);
                var warehouseId = -1;
                _upgrades = StaticTagFinder.IODatabase.GetBuldingUpgradesIds(_building.Id, true);
                // Finds the first existing chain that already holds any id from this building's
                // upgrade list; the building joins that chain, and otherwise starts a new one.
                // Example: if a chain holds building B and this building's upgrades include B,
                // warehouseId becomes that chain's index.
                for (int a = 0; a < _upgrades.Count; a++)
                {
                    warehouseId = -1;
                    //search for elements in all existing ware
                    foreach (var wa in warehouses)
                    {
                        foreach (var s in wa)
                        {
                            if (s.Value.Id == _upgrades[a])
                            {
                                warehouseId = warehouses.IndexOf(wa);
                                break;
                            }
                        }

                        if (warehouseId != -1)
                        {
                            break;
                        }
                    }
                    if (warehouseId >= 0)
                    {
                        break;
                    }
                }

                SortedList<BuildingTier, BuildingBaseData> currWarehouse = new SortedList<BuildingTier, BuildingBaseData>();
                if (warehouseId < 0)
                {
                    currWarehouse = new SortedList<BuildingTier, BuildingBaseData>();
                    warehouses.Add(currWarehouse);
                }
                else
                {
                    currWarehouse = warehouses[warehouseId];
                }

                // Snapshot of the chain before this building's upgrades are added. Ids already
                // present are skipped, and among the new ones the tier check keeps only the first
                // building per tier.
                var currWarehouseList = currWarehouse.Values.ToList();

                for (int a = 0; a < _upgrades.Count; a++)
                {
                    int existingIndex = currWarehouseList.FindIndex(existing => existing.Id == _upgrades[a]);
                    if (existingIndex >= 0)
                    {
                        continue;
                    }
                    var upgradeBuilding = StaticTagFinder.IODatabase.GetBuildingData(_upgrades[a]);
                    // A tier slot already taken keeps its building. The newcomer is neither added
                    // nor marked in allRecipeIds, so it can still be grouped later when it comes
                    // up as a workstation building itself.
                    if (!currWarehouse.ContainsKey(upgradeBuilding.Tier))
                    {
                        allRecipeIds.Add(upgradeBuilding.Id);
                        currWarehouse.Add(upgradeBuilding.Tier, upgradeBuilding);
                    }
                }
            }
            // Deduplicates each category's recipe list in place and attaches workshop data. This
            // runs once per warehouse tier over the same shared lists, so later runs only see
            // entries that earlier runs kept.
            foreach (var c in RecipesToItems)
            {
                var recipes = new List<RecipeWithMatchingBuilding>();

                for (int i = 0; i < c.Value.Recipes.Count; i++)
                {
                    var recipe = c.Value.Recipes[i];

                    // CompareTo acts as a boolean equality test. Example: recipe R is kept with a
                    // tier 2 building, then met with a tier 1 building whose upgrade chain
                    // contains that tier 2 building; the kept entry switches to the tier 1
                    // building and the new entry is removed.
                    var found = recipes.Find(a => a.Recipe.CompareTo(recipe.Recipe));
                    if (found != null)
                    {
                        if (found.Building.Tier > recipe.Building.Tier && StaticTagFinder.IODatabase.GetBuldingUpgradesIds(recipe.Building.Id, true).Contains(found.Building.Id))
                        {
                            found.Building = recipe.Building;
                        }
                        // RemoveAt(i--) steps the index back so the element shifted into slot i is
                        // still visited.
                        c.Value.Recipes.RemoveAt(i--);
                        continue;
                    }
                    if (allWorkshops.ContainsKey(recipe.Building.Id))
                    {
                        recipe.Workshop = allWorkshops[recipe.Building.Id];
                    }
                    else 
                    {
                        // Recipes whose building isn't part of any workshop chain are dropped from
                        // the overview before they are counted, so a later entry of the same recipe
                        // from a workshop building is kept.
                        c.Value.Recipes.RemoveAt(i--);
                        continue;
                    }
                    // Only kept entries enter recipes, which is the list that later duplicates are
                    // matched against.
                    recipes.Add(recipe);
                }
            }
            // Turns each non-empty chain into one summary entry named after its lowest-tier
            // building, with that building's workshop data taken from allWorkshops.
            foreach (var s in warehouses)
            {
                if (s.Values.Count > 0)
                {
                    // SortedList enumerates by ascending key, so the first pair is the lowest-tier
                    // building of the chain.
                    var b = s.FirstOrDefault().Value;
                    var newBuilding = new WarehouseWorkshopWithRecipes { Building = b, Workshop = allWorkshops[b.Id] };
                    warehouse.Value.Buildings.Add(newBuilding);
                    foreach (var building in s)
                    {
                        var r = building.Value.GetRecipes();
                        foreach (var recipe in r)
                        {
                            // Merges recipes from every tier of the chain by output, ignoring
                            // amounts, so each output appears once with the lowest tier that
                            // offers it.
                            var index = newBuilding.Recipes.FindIndex(a => a.Recipe.HasTheSameOutputAsIgnoringAmount(recipe));
                            if (index < 0)
                            {
                                newBuilding.Recipes.Add(new RecipeWithBuildingTier { Recipe = recipe, Tier = building.Key });
                                continue;
                            }
                            if (newBuilding.Recipes[index].Tier > building.Key)
                            {
                                newBuilding.Recipes[index].Tier = building.Key;
                            }
                        }
                    }
                }
            }
        }
    }
}

/// <summary>
/// One workshop tier: the building carrying the workshop component, that component, and one entry
/// per upgrade chain grouped under this tier.
/// </summary>
public class WarehouseWithBuildings
{
    public BuildingBaseData WorkstationBuilding;
    public WorkshopComponentData WorkstationData;
    public List<WarehouseWorkshopWithRecipes> Buildings = new List<WarehouseWorkshopWithRecipes>();
}

/// <summary>
/// An upgrade chain summarized by its lowest-tier building, with the chain's recipes merged by
/// output.
/// </summary>
public class WarehouseWorkshopWithRecipes
{
    public BuildingBaseData Building;
    public WorkshopBuildingData Workshop;
    public List<RecipeWithBuildingTier> Recipes = new List<RecipeWithBuildingTier>();
}

/// <summary>
/// A recipe paired with the lowest tier in its chain that offers it.
/// </summary>
public class RecipeWithBuildingTier
{
    public RecipeData Recipe;
    public BuildingTier Tier;
}

public class ItemsWithRecipesInCategory
{
    public List<ItemsWithRecipes> Items = new List<ItemsWithRecipes>();
}

/// <summary>
/// An item paired with the recipes that list it among their lootpack ingredients.
/// </summary>
public class ItemsWithRecipes
{
    public Item Item;
    public List<RecipeData> RecipesContainingThisItem = new List<RecipeData>();

    public ItemsWithRecipes(Item item, List<RecipeData> allRecipes)
    {
        Item = item;
        foreach (var recipe in allRecipes)
        {
            // Skips a recipe when it has no lootpack ingredients, when no lootpack group contains
            // this item's id, or when its output matches an already collected recipe ignoring
            // amounts. Each output is therefore listed once, with the first matching recipe in
            // allRecipes order.
            if (recipe.LootpackIngredients == null || recipe.LootpackIngredients.Count == 0 || recipe.LootpackIngredients.Find(a => a.Ingredients.Find(b => b.Id == Item.Id) != null) == null || RecipesContainingThisItem.Find(c => c.HasTheSameOutputAsIgnoringAmount(recipe)) != null)
            {
                continue;
            }
            RecipesContainingThisItem.Add(recipe);
        }
    }
}

public class ItemToRecipesCategory
{
    public List<RecipeWithMatchingBuilding> Recipes = new List<RecipeWithMatchingBuilding>();
}

/// <summary>
/// A recipe with the building that produces it. Workshop stays null until the manager's dedup pass
/// fills it in by building id.
/// </summary>
public class RecipeWithMatchingBuilding
{
    public RecipeWithMatchingBuilding(RecipeData recipe, BuildingBaseData building)
    {
        Recipe = recipe;
        Building = building;
    }

    public RecipeData Recipe;
    public BuildingBaseData Building;
    public WorkshopBuildingData Workshop;
}
