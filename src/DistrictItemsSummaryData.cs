/*
 * Sorts a district's per-category item totals into three tiers: Plenty, Average and Few. Init
 * records the district and creates an empty list for each tier. It then checks each category total
 * against that category's own two thresholds and a floor, adding the category to at most one tier.
 * MapDistrictsController builds one instance per district and later reads the tier lists to build
 * tooltip text.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DistrictItemsSummaryData
{
    public District District;
    /// <summary>
    /// Empty until Init adds the three tier keys, so looking up a tier before Init fails.
    /// </summary>
    public Dictionary<ResourcesCount, List<ItemCategory>> Items = new Dictionary<ResourcesCount, List<ItemCategory>>();

    /// <summary>
    /// Call once per instance, because a second call would Add the same tier keys again and
    /// Dictionary rejects that with an exception. Totals below a category's floor get no tier, and
    /// so do categories without a case here, such as Other.
    /// </summary>
    public void Init(District district, Dictionary<ItemCategory, int> itemsCount)
    {
        District = district;
        Items.Add(ResourcesCount.Plenty, new List<ItemCategory>());
        Items.Add(ResourcesCount.Average, new List<ItemCategory>());
        Items.Add(ResourcesCount.Few, new List<ItemCategory>());
        foreach (var kvp in itemsCount)
        {
            switch (kvp.Key)
            {
                // Example: a wood total of 20 fails the check against 30, passes the check against
                // 15 and goes to Average; a total of 2 fails all three checks and is left out.
                case ItemCategory.WoodResources:
                    if (kvp.Value >= 30)
                    {
                        Items[ResourcesCount.Plenty].Add(kvp.Key);
                    }
                    else if (kvp.Value >= 15)
                    {
                        Items[ResourcesCount.Average].Add(kvp.Key);
                    }   
                    else if(kvp.Value >= 3)
                    {
                        Items[ResourcesCount.Few].Add(kvp.Key);
                    }
                    break;
                case ItemCategory.BuildingMaterials:
                    if (kvp.Value >= 26)
                    {
                        Items[ResourcesCount.Plenty].Add(kvp.Key);
                    }
                    else if (kvp.Value >= 13)
                    {
                        Items[ResourcesCount.Average].Add(kvp.Key);
                    }   
                    else if(kvp.Value >= 2)
                    {
                        Items[ResourcesCount.Few].Add(kvp.Key);
                    }
                    break;
                case ItemCategory.TextilesAndGreens:
                    if (kvp.Value >= 22)
                    {
                        Items[ResourcesCount.Plenty].Add(kvp.Key);
                    }
                    else if (kvp.Value >= 11)
                    {
                        Items[ResourcesCount.Average].Add(kvp.Key);
                    }   
                    else if(kvp.Value >= 2)
                    {
                        Items[ResourcesCount.Few].Add(kvp.Key);
                    }
                    break;
                case ItemCategory.Water:
                    if (kvp.Value >= 22)
                    {
                        Items[ResourcesCount.Plenty].Add(kvp.Key);
                    }
                    else if (kvp.Value >= 11)
                    {
                        Items[ResourcesCount.Average].Add(kvp.Key);
                    }   
                    else if(kvp.Value >= 2)
                    {
                        Items[ResourcesCount.Few].Add(kvp.Key);
                    }
                    break;
                // Food uses lower cut-offs of 12, 6 and 1, so a total of 5 goes to Few and a total
                // of 6 goes to Average.
                case ItemCategory.Food:
                    if (kvp.Value >= 12)
                    {
                        Items[ResourcesCount.Plenty].Add(kvp.Key);
                    }
                    else if (kvp.Value >= 6)
                    {
                        Items[ResourcesCount.Average].Add(kvp.Key);
                    }
                    else if(kvp.Value >= 1)
                    {
                        Items[ResourcesCount.Few].Add(kvp.Key);
                    }
                    break;
                // Medicine and Armament share the cut-offs 8, 4 and 1, so a single item is enough
                // to list them as Few.
                case ItemCategory.Medicine:
                    if (kvp.Value >= 8)
                    {
                        Items[ResourcesCount.Plenty].Add(kvp.Key);
                    }
                    else if (kvp.Value >= 4)
                    {
                        Items[ResourcesCount.Average].Add(kvp.Key);
                    }
                    else if(kvp.Value >= 1)
                    {
                        Items[ResourcesCount.Few].Add(kvp.Key);
                    }
                    break;
                case ItemCategory.Armament:
                    if (kvp.Value >= 8)
                    {
                        Items[ResourcesCount.Plenty].Add(kvp.Key);
                    }
                    else if (kvp.Value >= 4)
                    {
                        Items[ResourcesCount.Average].Add(kvp.Key);
                    }
                    else if(kvp.Value >= 1)
                    {
                        Items[ResourcesCount.Few].Add(kvp.Key);
                    }
                    break;
            }
        }
    }
}
