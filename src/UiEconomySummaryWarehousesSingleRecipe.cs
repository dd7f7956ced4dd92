/*
 * One recipe in a workshop entry: shows up to two output icons, the building tier in Roman
 * numerals and the passive crafting marker. The static ToRoman is also used for the warehouse
 * title and the crafting rows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEconomySummaryWarehousesSingleRecipe : MonoBehaviour
{
    public Image ProductIcon;
    public Image ProductIcon2;
    public TextMeshProUGUI Tier;
    public GameObject PassiveCrafitngMarker;
    public UiItemTooltipForwarder Item1Tooltip;
    public UiItemTooltipForwarder Item2Tooltip;

    public void Init(RecipeWithBuildingTier workshop)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < workshop.Recipe.Output.Count; i++)
        {
            Item itemRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(workshop.Recipe.Output[i].Id);
            if (i == 0)
            {
                Item1Tooltip.Setup(itemRef);
                ProductIcon.sprite = itemRef.Icon;
            }
            if (i == 1)
            {
                Item2Tooltip.Setup(itemRef);
                ProductIcon2.gameObject.SetActive(true);
                ProductIcon2.sprite = itemRef.Icon;
            }
        }

        Tier.text = ToRoman((int)workshop.Tier);
        if (workshop.Recipe.PreparationTime > 0f)
        {
            PassiveCrafitngMarker.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the numeral recursively from V, IV and I, and numbers below 1 give an empty string.
    /// For example, 7 gives "V" + "II" = "VII", and 4 gives "IV".
    /// </summary>
    public static string ToRoman(int number)
    {
        if ((number < 1))
            return string.Empty;
        if (number >= 5)
            return "V" + ToRoman(number - 5);
        if (number >= 4)
            return "IV" + ToRoman(number - 4);
        if (number >= 1)
            return "I" + ToRoman(number - 1);

        return string.Empty;
    }
}
