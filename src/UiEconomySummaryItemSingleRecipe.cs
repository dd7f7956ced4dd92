/*
 * Shows the outputs of one recipe that uses an item. It sets the first output's icon and tooltip,
 * shows a second icon only when a second output exists, and turns on the passive crafting marker
 * when the recipe has a preparation time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEconomySummaryItemSingleRecipe : MonoBehaviour
{
    public Image ProductIcon;
    public Image ProductIcon2;
    public GameObject PassiveCrafitngMarker;
    public UiItemTooltipForwarder Item1Tooltiop;
    public UiItemTooltipForwarder Item2Tooltiop;

    public void Init(RecipeData recipe)
    {
        gameObject.SetActive(true);
        // Outputs past the second are looked up but not shown.
        for (int i = 0; i < recipe.Output.Count; i++)
        {
            Item itemRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(recipe.Output[i].Id);
            if (i == 0)
            {
                Item1Tooltiop.Setup(itemRef);
                ProductIcon.sprite = itemRef.Icon;
            }
            if (i == 1)
            {
                Item2Tooltiop.Setup(itemRef);
                ProductIcon2.gameObject.SetActive(true);
                ProductIcon2.sprite = itemRef.Icon;
            }
        }

        if (recipe.PreparationTime > 0f)
        {
            PassiveCrafitngMarker.SetActive(true);
        }
    }
}
