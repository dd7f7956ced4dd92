/*
 * Provides orderings for sorting items in inventories. ItemBandageComparer ranks two items only
 * when both have HealWounds as their first component, and it ranks them by good or poor quality.
 * ItemComparer decides on the first component type of x that y shares among food, drink, heal
 * sickness and heal wounds, comparing feed value, thirst regeneration or heal quality, and
 * otherwise reports equality. The static CompareBySortingOrderAndIdAndAmountAndRottingState orders
 * by OrderPriority, then Id, then rot time or amount, and uses
 * IsStackableWithAnotherChangeableItem to choose between those last two.
 */
using System.Collections.Generic;
using UnityEngine;

//used to sort data only on inventories (slots)
public class ItemBandageComparer : IComparer<Item>
{
    public int Compare(Item x, Item y)
    {        
        // Any pair where either item lacks HealWounds as its first component is reported as equal,
        // so only two wound-healing items are ranked against each other.
        if (x.MainComponent != ItemComponentType.HealWounds || y.MainComponent != ItemComponentType.HealWounds || x.Components.Count == 0 || y.Components.Count == 0)
        {
            return 0;
        }
        ItemComponentBase compX = x.Components[0];
        ItemComponentBase compY = y.Components[0];

        return HealWoundsCompare(compX, compY);
    }

    /// <summary>
    /// Poor quality sorts before good: good against poor gives 1, poor against good gives -1, and
    /// equal or unflagged qualities give 0.
    /// </summary>
    int HealWoundsCompare(ItemComponentBase compX, ItemComponentBase compY)
    {
        ItemComponentHealWounds healCompX = (ItemComponentHealWounds)compX;
        ItemComponentHealWounds healCompY = (ItemComponentHealWounds)compY;
        if (healCompX.GoodQuality && healCompY.GoodQuality)
        {
            return 0;
        }
        else if (healCompX.PoorQuality && healCompY.PoorQuality)
        {
            return 0;
        }
        else if (healCompX.GoodQuality && healCompY.PoorQuality)
        {
            return 1;
        }
        else if (healCompX.PoorQuality && healCompY.GoodQuality)
        {
            return -1;
        }
        return 0;
    }
}

//used to sort data on inventories (slot) and on character inventory sets
public class ItemComparer : IComparer<Item>
{
    /// <summary>
    /// Walks x's components in order and decides on the first type y also has. A shared type other
    /// than Food, Drink, HealSickness or HealWounds does not decide, and the loop moves on to x's
    /// next component. For example, x = [Light, Food] and y = [Food] skips Light, since y lacks it,
    /// and compares feed values.
    /// </summary>
    public int Compare(Item x, Item y)
    {
        for (int i = 0; i < x.Components.Count; i++)
        {
            ItemComponentType componentType = x.Components[i].ComponentType;
            ItemComponentBase yComponenet;
            if (y.HasComponent(componentType, out yComponenet))
            {
                ItemComponentBase xComponent = x.Components[i];
                if (componentType == ItemComponentType.Food)
                {
                    return FoodCompare(xComponent, yComponenet);
                }
                else if (componentType == ItemComponentType.Drink)
                {
                    return DrinkCompare(xComponent, yComponenet);
                }
                else if (componentType == ItemComponentType.HealSickness)
                {
                    return HealSicknessCompare(xComponent, yComponenet);
                }
                else if (componentType == ItemComponentType.HealWounds)
                {
                    return HealWoundsCompare(xComponent, yComponenet);
                }
            }
        }
        // No shared comparable component, or an x with no components, counts as equal.
        return 0;
    }

    /// <summary>
    /// A higher FeedValue sorts later; CompareValues sets the order.
    /// </summary>
    int FoodCompare(ItemComponentBase compX, ItemComponentBase compY)
    {
        ItemComponentFood foodCompX = (ItemComponentFood)compX;
        ItemComponentFood foodCompY = (ItemComponentFood)compY;
        float hungerX = 0f;
        float hungerY = 0f;

        hungerX = foodCompX.FeedValue;
        hungerY = foodCompY.FeedValue;

        return CompareValues(hungerX, hungerY);
    }

    int DrinkCompare(ItemComponentBase compX, ItemComponentBase compY)
    {
        ItemComponentDrink drinkCompX = (ItemComponentDrink)compX;
        ItemComponentDrink drinkCompY = (ItemComponentDrink)compY;
        float thirstX = 0f;
        float thirstY = 0f;

        // Same ascending rule, applied to ThirstRegen.
        thirstX = drinkCompX.ThirstRegen;
        thirstY = drinkCompY.ThirstRegen;
        return CompareValues(thirstX, thirstY);
    }

    /// <summary>
    /// Follows the same quality ranking as HealWoundsCompare below.
    /// </summary>
    int HealSicknessCompare(ItemComponentBase compX, ItemComponentBase compY)
    {
        ItemComponentHealSickness healCompX = (ItemComponentHealSickness)compX;
        ItemComponentHealSickness healCompY = (ItemComponentHealSickness)compY;
        if (healCompX.GoodQuality && healCompY.GoodQuality)
        {
            return 0;
        }
        else if (healCompX.PoorQuality && healCompY.PoorQuality)
        {
            return 0;
        }
        else if (healCompX.GoodQuality && healCompY.PoorQuality)
        {
            return 1;
        }
        else if (healCompX.PoorQuality && healCompY.GoodQuality)
        {
            return -1;
        }
        return 0;
    }
    int HealWoundsCompare(ItemComponentBase compX, ItemComponentBase compY)
    {
        ItemComponentHealWounds healCompX = (ItemComponentHealWounds)compX;
        ItemComponentHealWounds healCompY = (ItemComponentHealWounds)compY;
        if (healCompX.GoodQuality && healCompY.GoodQuality)
        {
            return 0;
        }
        else if (healCompX.PoorQuality && healCompY.PoorQuality)
        {
            return 0;
        }
        else if (healCompX.GoodQuality && healCompY.PoorQuality)
        {
            return 1;
        }
        else if (healCompX.PoorQuality && healCompY.GoodQuality)
        {
            return -1;
        }
        return 0;
    }

    int CompareValues(float value1, float value2)
    {
        // Ascending order: 3 against 5 gives -1 and 5 against 3 gives 1; if either value is
        // exactly -2 the pair counts as equal.
        if (value1 == -2f || value2 == -2f)
        {
            return 0;
        }
        else if (value1 == value2)
        {
            if (value1 == value2)
            {
                return 0;
            }
            else if (value1 > value2)
            {
                return -1;
            }
            else if (value1 < value2)
            {
                return 1;
            }
        }
        else if (value1 > value2)
        {
            return 1;
        }
        else if (value1 < value2)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Null on either side gives 0. Lower OrderPriority sorts first, then lower Id; for the same
    /// Id, items that stack by freshness go by ascending RotTime, and the rest go by ascending
    /// Amount.
    /// </summary>
    public static int CompareBySortingOrderAndIdAndAmountAndRottingState (Item x, Item y)
    {
        if (x == null || y == null)
        {
            return 0;
        }         
        if(x.OrderPriority == y.OrderPriority)
        {           
            if (x.Id == y.Id)
            {
                //not change into bool IsDifferent = !x.IsStackableWithAnotherChangeableItem(y);
                bool xIsChangeable = x.IsChangeable;
                bool isStackableWithY = x.IsStackableWithAnotherChangeableItem(y);
                if (isStackableWithY)
                {
                    // Two items on the same side of the freshness minimum with RotTime 500 and 800
                    // give -1, so the lower RotTime comes first.
                    if (x.RotTime == y.RotTime)
                    {
                        return 0;
                    }
                    else if (x.RotTime > y.RotTime)
                    {
                        return 1;
                    }
                    else if (x.RotTime < y.RotTime)
                    {
                        return -1;
                    }
                }
                else
                {
                    // Reached for items that are not changeable or that fall on opposite sides of
                    // the freshness minimum; amounts 3 and 7 give -1, so smaller stacks come
                    // first.
                    if (x.Amount == y.Amount)
                    {
                        // On equal amounts a changeable x falls back to RotTime order; otherwise
                        // the items are equal.
                        if (xIsChangeable && x.RotTime != y.RotTime)
                        {
                            if (x.RotTime > y.RotTime)
                            {
                                return 1;
                            }
                            else if (x.RotTime < y.RotTime)
                            {
                                return -1;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        if (x.Amount > y.Amount)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                }
            }
            else
            {
                // Different Ids within one priority sort by ascending Id.
                if (x.Id > y.Id)
                {
                    return 1;
                }
                else if (x.Id < y.Id)
                {
                    return -1;
                }
            }
        }
        else if (x.OrderPriority > y.OrderPriority)
        {
            return 1;
        }
        else
        {
            return -1;
        }
        return 0;        
    }
}
