/*
 * One category block in the crafting tab. It shows the category name, translated from the
 * category's tooltip tag, and creates a recipe row for each recipe in the category, in list order.
 */
using TMPro;
using UnityEngine;

public class UiEconomySummarySingleCraftingCategory : MonoBehaviour
{
    public TextMeshProUGUI CategoryName;
    public Transform RecipesHolder;
    public UiEconomySummaryCraftingSingleRecipe UiEconomySummaryCraftingSingleRecipeRef;

    public void Init(ItemCategory category, ItemToRecipesCategory items)
    {
        gameObject.SetActive(true);
        CategoryName.text = LanguageManager.Translate(MapDistrictsController.GetTooltipTagForCategory(category));
        for (int i = 0; i < items.Recipes.Count; i++)
        {
            Instantiate(UiEconomySummaryCraftingSingleRecipeRef, RecipesHolder).Init(items.Recipes[i]);
        }
    }
}
