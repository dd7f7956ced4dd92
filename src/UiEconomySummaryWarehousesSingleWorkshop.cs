/*
 * One workshop entry inside a warehouse block: sets the building-name tooltip and the workshop
 * icon, then creates a recipe entry for each of the workshop's recipes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEconomySummaryWarehousesSingleWorkshop : MonoBehaviour
{
    public Image WorkshopIcon;
    public Transform RecipesHolder;
    public UiEconomySummaryWarehousesSingleRecipe UiEconomySummaryWarehousesSingleRecipeRef;
    public UiTextTooltip Tooltip;

    public void Init(WarehouseWorkshopWithRecipes workshop)
    {
        gameObject.SetActive(true);
        Tooltip.TooltipTranslationTag = workshop.Building.Name;
        // The icon comes from the workshop's default icon path, not from the building.
        WorkshopIcon.sprite = StaticTagFinder.IODatabase.GetIconForPath(workshop.Workshop.IconDefaultPath, false);
        for (int i = 0; i < workshop.Recipes.Count; i++)
        {
            Instantiate(UiEconomySummaryWarehousesSingleRecipeRef, RecipesHolder).Init(workshop.Recipes[i]);
        }
    }
}
