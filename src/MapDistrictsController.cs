/*
 * Owns the district shapes on the map UI and the per-district resource summaries their tooltips
 * show. Awake passes the shared colours and alpha threshold to every UiMapDistrict.
 * ReloadItemsSummary totals the items in each district's piles and vegetables and stores a
 * DistrictItemsSummaryData for each district. GetItemsForDistrict then turns one tier of that
 * summary into a translated, coloured line of text. The static helpers map districts and
 * categories to translation tags and return an empty string when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class MapDistrictsController : MonoBehaviour
{
    public List<UiMapDistrict> UiMapDistricts = new List<UiMapDistrict>();

    public Color DefaultColor;
    public Color HighlightedColor;
    public Color TextColor;

    /// <summary>
    /// Each district Image receives this as alphaHitTestMinimumThreshold, so pixels with lower
    /// alpha do not take pointer events.
    /// </summary>
    public float DistrictAlphaThreshold;

    public bool DebugReInit;
    
    /// <summary>
    /// ReloadItemsSummary fills this list and GetItemsForDistrict reads it, so a reload must happen
    /// before any district tooltip is built.
    /// </summary>
    private List<DistrictItemsSummaryData> _itemsSummary = new List<DistrictItemsSummaryData>();
    
    private void Update()
    {
    }

    public void SetActiveState(bool state)
    {
        gameObject.SetActive(state);
    }

    private void Awake()
    {
        InitUiDistricts();
    }

    private void InitUiDistricts()
    {
        for (int i = 0; i < UiMapDistricts.Count; i++)
        {
            UiMapDistricts[i].Init(this, DistrictAlphaThreshold, DefaultColor, HighlightedColor, TextColor);
        }
    }
    
    public void ReloadItemsSummary()
    {
        _itemsSummary.Clear();
        // The loop starts at index 2, so the first two values Enum.GetValues returns get no
        // summary.
        var districts = (District[])Enum.GetValues(typeof(District));
        for (int i = 2; i < districts.Length; i++)
        {
            var dataset = new DistrictItemsSummaryData();
            dataset.Init(districts[i], GetAmountOfItemsInDistrict(districts[i]));
            this._itemsSummary.Add(dataset);
        }
    }

    public void TryHideActiveDistricts()
    {
        for (int i = 0; i < UiMapDistricts.Count; i++)
        {
            if (UiMapDistricts[i].IsActive)
            {
                // OnPointerExit does not read its event data, so passing null still resets the
                // colour, the tooltip and any pending highlight.
                UiMapDistricts[i].OnPointerExit(null);
            }   
        }
    }
    
    /// <summary>
    /// Categories with no items are absent from the result rather than zero. Example: two piles
    /// holding 5 and 7 food give Food = 12.
    /// </summary>
    private Dictionary<ItemCategory, int> GetAmountOfItemsInDistrict(District district)
    {
        var pilesAndVegetablesThere = StaticTagFinder.InteractiveObjectManager.GetPilesAndVegetablesFromDistrict(district);
        var summary = new Dictionary<ItemCategory, int>();
        for (int i = 0; i < pilesAndVegetablesThere.Count; i++)
        {
            var pile = pilesAndVegetablesThere[i];
            for (int j = 0; j < pile.Inventory.Items.Count; j++)
            {
                var item = pile.Inventory.Items[j];
                if (!summary.ContainsKey(item.ItemCategory))
                {
                    summary.Add(item.ItemCategory, 0);
                }
                summary[item.ItemCategory] += item.Amount;
            }
        }
        return summary;
    }

    public string GetItemsForDistrict(District district, ResourcesCount resourcesCount)
    {
        // Find returns null when no summary exists for the district, so ReloadItemsSummary must
        // already have covered it.
        var dataset = _itemsSummary.Find(x => x.District == district);
        var namesList = dataset.Items[resourcesCount];
        // The stored list is sorted in place by enum value, so the new order stays in the summary.
        namesList.Sort((x, y) => x.CompareTo(y));
        // An empty tier yields an empty string, without the coloured header.
        if (namesList.Count == 0)
        {
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder();
        // The result is rich text: a colour tag around the translated tier name and a colon,
        // followed by the translated category names joined with commas.
        sb.AppendFormat("<color=#{0}>{1}:</color> ", GetColorForResourcesCount(resourcesCount), LanguageManager.Translate(GetTagForResourcesCount(resourcesCount)));
        for (int i = 0; i < namesList.Count; i++)
        {
            sb.Append(LanguageManager.Translate(GetTooltipTagForCategory(namesList[i])));
            if (i < namesList.Count - 1)
            {
                sb.Append(", ");
            }
        }

        return sb.ToString();
        
    }

    private string GetColorForResourcesCount(ResourcesCount resourcesCont)
    {
        switch (resourcesCont)
        {
            case ResourcesCount.Plenty:
                return "48d921";
            case ResourcesCount.Average:
                return "dee51f";
            case ResourcesCount.Few:
                return "ec3838";
        }

        // Values outside the three tiers get the same colour as Few.
        return "ec3838";
    }

    private string GetTagForResourcesCount(ResourcesCount resourcesCount)
    {
        switch (resourcesCount)
        {
            case ResourcesCount.Plenty:
                return "GuiNewGamePlenty";
            case ResourcesCount.Average:
                return "GuiNewGameResourcesAverage";
            case ResourcesCount.Few:
                return "GuiNewGameFew";
        }

        return string.Empty;
    }
    
    public static string GetTagForDistrict(District district)
    {
        // The first area whose District matches wins. No match gives an empty string, which
        // UiMapDistrict treats as no tooltip.
        foreach (AreaModData area in StaticTagFinder.ModGeneralSettings.Areas)
        {
            if (area.District == district)
            {
                return area.Name;
            }
        }
        return string.Empty;
    }
    
    public static string GetTagForDistrictDescription(District district)
    {
        foreach (AreaModData area in StaticTagFinder.ModGeneralSettings.Areas)
        {
            if (area.District == district)
            {
                return area.Description;
            }
        }
        return string.Empty;
    }
    
    public static string GetTooltipTagForCategory(ItemCategory category)
    {
        switch (category)
        {
            case ItemCategory.WoodResources:
                return "GuiCategoryWoodResources";
            case ItemCategory.BuildingMaterials:
                return "GuiCategoryBuildingMaterials";
            case ItemCategory.TextilesAndGreens:
                return "GuiCategoryTextiles";
            case ItemCategory.Food:
                return "GuiCategoryFood";
            case ItemCategory.Medicine:
                return "GuiCategoryMedicine";
            case ItemCategory.Other:
                return "GuiCategoryOther";
            case ItemCategory.Water:
                return "GuiCategoryWater";
            case ItemCategory.Armament:
                return "GuiCategoryArmament";
        }
        return string.Empty;
    }
}
