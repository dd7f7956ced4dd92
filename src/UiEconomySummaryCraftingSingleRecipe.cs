/*
 * One recipe row in the crafting tab, showing up to two output items, the building tier and icon,
 * and one entry per ingredient. A loot-pack ingredient shows its first possible item as the main
 * entry, and the main entry receives this component in its Init. The other possible items become
 * hidden replacement entries, grouped by the first item's id. SetReplacementsState later shows or
 * hides one of these groups.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEconomySummaryCraftingSingleRecipe : MonoBehaviour
{
    public Image ProductIcon;
    public Image ProductIcon2;
    public TextMeshProUGUI ProducAmount1;
    public TextMeshProUGUI ProducAmount2;
    public TextMeshProUGUI Tier;
    public UiItemTooltipForwarder Item1Tooltip;
    public UiItemTooltipForwarder Item2Tooltip;
    public Image BuildingIcon;
    public Transform RecipesHolder;
    public GameObject PassiveCrafitngMarker;
    public UiEconomySummaryCraftingSingleItem UiEconomySummaryCraftingSingleItemRef;
    public UiEconomySummaryCraftingSingleReplacement UiEconomySummaryCraftingSingleReplacementRef;
    public UiTextTooltip BuildingTooltip;

    /// <summary>
    /// Keyed by the id of the first item a loot pack offers; a second loot pack starting with the
    /// same item adds its substitutes to the same list.
    /// </summary>
    private Dictionary<int, List<UiEconomySummaryCraftingSingleReplacement>> _itemsReplacements = new Dictionary<int, List<UiEconomySummaryCraftingSingleReplacement>>();

    public void Init(RecipeWithMatchingBuilding item)
    {
        gameObject.SetActive(true);
        // Only outputs 0 and 1 are shown; further outputs are looked up but not displayed. The
        // second icon is enabled only when a second output exists.
        for (int i = 0; i < item.Recipe.Output.Count; i++)
        {
            Item itemRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(item.Recipe.Output[i].Id);
            if (i == 0)
            {
                ProducAmount1.text = item.Recipe.Output[i].Amount.ToString();
                ProductIcon.sprite = itemRef.Icon;
                Item1Tooltip.Setup(itemRef);
            }
            if (i == 1)
            {
                ProducAmount2.text = item.Recipe.Output[i].Amount.ToString();
                ProductIcon2.gameObject.SetActive(true);
                ProductIcon2.sprite = itemRef.Icon;
                Item2Tooltip.Setup(itemRef);
            }
        }

        // The tier is cast to int and rendered by ToRoman, so for example tier 2 shows "II".
        Tier.text = UiEconomySummaryWarehousesSingleRecipe.ToRoman((int)item.Building.Tier);
        if (item.Recipe.PreparationTime > 0f)
        {
            // The marker is only switched on here; a recipe with zero preparation time leaves it
            // in its prefab state.
            PassiveCrafitngMarker.SetActive(true);
        }

        BuildingIcon.sprite = StaticTagFinder.IODatabase.GetIconForPath(item.Workshop.IconDefaultPath, false);
        BuildingTooltip.TooltipTranslationTag = item.Building.Name;

        foreach (ItemInfo ingredient in item.Recipe.Ingredients)
        {
            if (ingredient.IsLootPack)
            {
                List<ItemInfo> possibleItems = StaticTagFinder.ItemDatabase.GetItemsForCraftingFromLootpack(ingredient.LootpackIndex);
                // Assumes the loot pack yields at least one item; the first one becomes the
                // visible entry, flagged true.
                Instantiate(UiEconomySummaryCraftingSingleItemRef, RecipesHolder).Init(possibleItems[0], true, this);
                if (!_itemsReplacements.TryGetValue(possibleItems[0].Id, out List<UiEconomySummaryCraftingSingleReplacement> replacements))
                {
                    replacements = new List<UiEconomySummaryCraftingSingleReplacement>();
                    _itemsReplacements.Add(possibleItems[0].Id, replacements);
                }

                // Items from index 1 on become replacement entries, added to the group and hidden
                // at once; with only one possible item the group stays empty.
                for (int i = 1; i < possibleItems.Count; i++)
                {
                    var replacementUi = Instantiate(UiEconomySummaryCraftingSingleReplacementRef, RecipesHolder);
                    replacementUi.Init(possibleItems[i]);
                    replacements.Add(replacementUi);
                    replacementUi.SetActive(false);
                }
            }
            else
            {
                Instantiate(UiEconomySummaryCraftingSingleItemRef, RecipesHolder).Init(ingredient, false, this);
            }
        }
    }

    public void SetReplacementsState(int id, bool state)
    {
        // An id with no group, such as a plain ingredient's, is ignored.
        if(_itemsReplacements.TryGetValue(id, out List<UiEconomySummaryCraftingSingleReplacement> items))
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SetActive(state);
            }
        }
    }
}
