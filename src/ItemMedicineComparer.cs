/*
 * Orders items by the quality of their sickness cure. In an ascending sort, poor-quality cures
 * come before good ones, and every other pair counts as equal.
 */
using System.Collections.Generic;

public class ItemMedicineComparer : IComparer<Item>
{
    public int Compare(Item x, Item y)
    {
        // A pair that is not two HealSickness items with components compares equal, so its
        // relative order is left to the sort.
        if (x.MainComponent != ItemComponentType.HealSickness 
            || y.MainComponent != ItemComponentType.HealSickness 
            || x.Components.Count == 0 
            || y.Components.Count == 0)
        {
            return 0;
        }

        var compX = x.Components[0];
        var compY = y.Components[0];

        return HealSicknessCompare(compX, compY);
    }


    /// <summary>
    /// The first component is cast to ItemComponentHealSickness, so a HealSickness item whose first
    /// component has another type throws InvalidCastException. Good against poor returns 1, which
    /// places good after poor.
    /// </summary>
    int HealSicknessCompare(ItemComponentBase compX, ItemComponentBase compY)
    {
        ItemComponentHealSickness healSicknessX = (ItemComponentHealSickness)compX;
        ItemComponentHealSickness healSicknessY = (ItemComponentHealSickness)compY;

        if (healSicknessX.GoodQuality && healSicknessY.GoodQuality)
        {
            return 0;
        }
        else if (healSicknessX.PoorQuality && healSicknessY.PoorQuality)
        {
            return 0;
        }
        else if (healSicknessX.GoodQuality && healSicknessY.PoorQuality)
        {
            return 1;
        }
        else if (healSicknessX.PoorQuality && healSicknessY.GoodQuality)
        {
            return -1;
        }

        return 0;
    }
}
