/*
 * One category block in the items tab: shows the translated category name and creates an entry for
 * each item in the category.
 */
using TMPro;
using UnityEngine;

public class UiEconomySummarySingleItemsCategory : MonoBehaviour
{
    public TextMeshProUGUI CategoryName;
    public Transform ItemHolder;
    public UiEconomySummaryItemsSingleItem UiEconomySummaryItemsSingleItemRef;

    public void Init(ItemCategory category, ItemsWithRecipesInCategory items)
    {
        gameObject.SetActive(true);
        CategoryName.text = LanguageManager.Translate(MapDistrictsController.GetTooltipTagForCategory(category));
        for (int i = 0; i < items.Items.Count; i++)
        {
			// Items used by no recipe are skipped, so a category may show its name with no entries
			// below it.
			if (items.Items[i].RecipesContainingThisItem.Count > 0)
			{
				Instantiate(UiEconomySummaryItemsSingleItemRef, ItemHolder).Init(items.Items[i]);
			}
        }
    }
}
