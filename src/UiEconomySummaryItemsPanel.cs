/*
 * Builds the items tab from the manager's item-to-recipe map, creating one category block for each
 * category that holds at least one item.
 */
using UnityEngine;

public class UiEconomySummaryItemsPanel : MonoBehaviour
{
    public UiEconomySummarySingleItemsCategory UiEconomySummarySingleItemsCategoryRef;
    public Transform SingleItemsCategoryHolder;

    private EconomySummaryManager _manager;

    public void Init(EconomySummaryManager manager)
    {
        _manager = manager;
        foreach (var category in manager.ItemsToRecipes)
        {
            if (category.Value.Items.Count > 0)
            {
                Instantiate(UiEconomySummarySingleItemsCategoryRef, SingleItemsCategoryHolder).Init(category.Key, category.Value);
            }
        }
    }
}
