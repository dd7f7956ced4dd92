/*
 * One item in the items tab: shows its icon and tooltip and creates a recipe entry for each recipe
 * that contains it. The item is kept so the ShowTooltip and HideTooltip handlers can drive the
 * shared item tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEconomySummaryItemsSingleItem : MonoBehaviour
{
    public Image ItemIcon;
    public Transform RecipesHolder;
    public UiEconomySummaryItemSingleRecipe UiEconomySummaryItemSingleRecipeRef;
    public UiItemTooltipForwarder ItemTooltiop;
    private Item _myItem;

    public void Init(ItemsWithRecipes item)
    {
        gameObject.SetActive(true);
        _myItem = item.Item;
        ItemIcon.sprite = item.Item.Icon;
        ItemTooltiop.Setup(item.Item);
        for (int i = 0; i < item.RecipesContainingThisItem.Count; i++)
        {
            Instantiate(UiEconomySummaryItemSingleRecipeRef, RecipesHolder).Init(item.RecipesContainingThisItem[i]);
        }
    }

    public void ShowTooltip()
    {
        UiManager.Instance.UiItemToolTip.ShowItemTooltip(_myItem, false, false, false, false);
    }

    public void HideTooltip()
    {
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
    }
}
