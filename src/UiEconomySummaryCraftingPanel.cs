/*
 * Fills a panel with one crafting category view for each recipe category of an
 * EconomySummaryManager, skipping categories that have no recipes.
 */
using UnityEngine;

public class UiEconomySummaryCraftingPanel : MonoBehaviour
{
    public UiEconomySummarySingleCraftingCategory UiEconomySummarySingleCraftingCategoryRef;
    public Transform SingleCraftingCategoryHolder;

    private EconomySummaryManager _manager;

    public void Init(EconomySummaryManager manager)
    {
        _manager = manager;
        foreach (var cat in manager.RecipesToItems)
        {
            if (cat.Value.Recipes.Count > 0)
            {
                // Each view is created under SingleCraftingCategoryHolder and given its category
                // key and recipe list.
                var holder = Instantiate(UiEconomySummarySingleCraftingCategoryRef, SingleCraftingCategoryHolder);
                holder.Init(cat.Key, cat.Value);
            }
        }
    }
}
