/*
 * Describes one item type: its display text, prices, stack and pickup-order limits, icon, and a
 * list of behaviour components that decides its category. Components are added from a private
 * table of one prototype per component type, duplicates by type are refused, and every add or
 * remove recomputes ItemCategory from the first component in the list. The XmlInclude attributes
 * let XmlSerializer write and read each concrete component class held in the base-typed Components
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
[XmlInclude(typeof(ItemComponentAmmo))]
[XmlInclude(typeof(ItemComponentDemolish))]
[XmlInclude(typeof(ItemComponentDrink))]
[XmlInclude(typeof(ItemComponentFood))]
[XmlInclude(typeof(ItemComponentHealSickness))]
[XmlInclude(typeof(ItemComponentHealWounds))]
[XmlInclude(typeof(ItemComponentLight))]
[XmlInclude(typeof(ItemComponentMeleeWeapon))]
[XmlInclude(typeof(ItemComponentRangedWeapon))]
[XmlInclude(typeof(ItemComponentResource))]
[XmlInclude(typeof(ItemComponentRotting))]
[XmlInclude(typeof(ItemComponentAddSickness))]
[XmlInclude(typeof(ItemComponentInHand))]
[XmlInclude(typeof(ItemComponentResistant))]
public class ItemPropertiesBaseData
{
    [SiegeEditorCustomWidth(315f)]
    [SiegeEditorCustomHeight(60f)]
    public string Name;

    [SiegeEditorCustomWidth(410f)]
    [SiegeEditorCustomHeight(90f)]
    public string Description;

    public int Id;

    /// <summary>
    /// Both prices are limited by the editor to the range 0 to 9999.
    /// </summary>
    [SiegeEditorRange(0, 9999, false)] public float BuyValue;
    [SiegeEditorRange(0, 9999, false)] public float SellValue;

    public string IconPath;

    /// <summary>
    /// The editor limits this to 1 to 999 and uses it to order items taken from a pile by the "Take
    /// all" button.
    /// </summary>
    [SiegeEditorRange(1, 999, false)] [SiegeEditorCustomTextTooltip("Order of taking items from pile by \"Take all\" button", false) ]
    public int OrderPriority;

    [SiegeEditorRange(1, 100, false)]
    public int MaxStack;

    /// <summary>
    /// Derived by SetCategory from the first component; it starts as Other until that method runs.
    /// </summary>
    public ItemCategory ItemCategory = ItemCategory.Other;

    /// <summary>
    /// Order matters: the first entry is the main component that sets the category.
    /// </summary>
    public List<ItemComponentBase> Components = new List<ItemComponentBase>();

    /// <summary>
    /// Each data object builds its own table with one instance per component type;
    /// AddComponentOfType adds these instances themselves, not new ones, and a type missing from
    /// the table throws KeyNotFoundException.
    /// </summary>
    private Dictionary<ItemComponentType, ItemComponentBase> _availableComponents
        = new Dictionary<ItemComponentType, ItemComponentBase>
        {
            { ItemComponentType.AddSicnkess, new ItemComponentAddSickness(ItemComponentType.AddSicnkess) },
            { ItemComponentType.Ammo, new ItemComponentAmmo(ItemComponentType.Ammo) },
            { ItemComponentType.Demolish, new ItemComponentDemolish(ItemComponentType.Demolish) },
            { ItemComponentType.Drink, new ItemComponentDrink(ItemComponentType.Drink) },
            { ItemComponentType.Food, new ItemComponentFood(ItemComponentType.Food) },
            { ItemComponentType.HealSickness, new ItemComponentHealSickness(ItemComponentType.HealSickness) },
            { ItemComponentType.HealWounds, new ItemComponentHealWounds(ItemComponentType.HealWounds) },
            { ItemComponentType.Light, new ItemComponentLight(ItemComponentType.Light) },
            { ItemComponentType.MeleeWeapon, new ItemComponentMeleeWeapon(ItemComponentType.MeleeWeapon) },
            { ItemComponentType.RangedWeapon, new ItemComponentRangedWeapon(ItemComponentType.RangedWeapon) },
            { ItemComponentType.Resource, new ItemComponentResource(ItemComponentType.Resource) },
            { ItemComponentType.Rotting, new ItemComponentRotting(ItemComponentType.Rotting) },
            { ItemComponentType.InHand, new ItemComponentInHand(ItemComponentType.InHand) },
            { ItemComponentType.Resistant, new ItemComponentResistant(ItemComponentType.Resistant) }
        };

    public ItemPropertiesBaseData(Item modelItem)
    {
        Name = modelItem.Name;
        Description = modelItem.Description;
        MaxStack = modelItem.MaxStack;
        OrderPriority = modelItem.OrderPriority;
        Id = modelItem.Id;
        BuyValue = modelItem.BuyValue;
        SellValue = modelItem.SellValue;
        IconPath = modelItem.IconPath;
        Components = modelItem.Components;
        Components.Clear();
    }

    /// <summary>
    /// The new list holds the same component objects as the source, so only adding or removing
    /// entries is independent; ItemCategory is not copied but recomputed from the components.
    /// </summary>
    public ItemPropertiesBaseData(ItemPropertiesBaseData modelData)
    {
        Name = modelData.Name;
        Description = modelData.Description;
        MaxStack = modelData.MaxStack;
        OrderPriority = modelData.OrderPriority;
        Id = modelData.Id;
        BuyValue = modelData.BuyValue;
        SellValue = modelData.SellValue;
        IconPath = modelData.IconPath;
        Components = new List<ItemComponentBase>(modelData.Components);
        SetCategory();
    }

    /// <summary>
    /// Starts with placeholder tag text, a stack of 1, no icon path and no components.
    /// </summary>
    public ItemPropertiesBaseData()
    {
        Name = "Name/Tag";
        Description = "Description/Tag";
        MaxStack = 1;
        IconPath = string.Empty;
        Components = new List<ItemComponentBase>();
    }

    /// <summary>
    /// When there are no components this reports Rotting; SetCategory checks for an empty list
    /// first and never relies on that value.
    /// </summary>
    public ItemComponentType MainComponentType
    {
        get
        {
            if (Components.Count > 0)
            {
                return Components[0].ComponentType;
            }
            else
            {
                return ItemComponentType.Rotting;
            }
        }
    }

    /// <summary>
    /// Linear scan by component type; an empty list gives false.
    /// </summary>
    public bool HasComponent(ItemComponentType componentType)
    {
        for (int i = 0; i < Components.Count; i++)
        {
            ItemComponentBase component = Components[i];

            if (component.ComponentType == componentType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// At most one component per type: a second one of the same type is refused with a warning and
    /// null is returned, leaving the list and category unchanged.
    /// </summary>
    private ItemComponentBase AddComponent(ItemComponentBase itemComponent)
    {
        for (int i = 0; i < Components.Count; i++)
        {
            if (Components[i].ComponentType == itemComponent.ComponentType)
            {
                Debug.LogWarning("Can't add second component with the same type.");
                return null;
            }
        }
        Components.Add(itemComponent);
        SetCategory();
        return itemComponent;
    }

    public ItemComponentBase AddComponentOfType(ItemComponentType componentType)
    {
        return AddComponent(_availableComponents[componentType]);
    }

    /// <summary>
    /// Recomputes the category afterwards, so removing the first component lets the next one become
    /// the main component.
    /// </summary>
    public void RemoveComponentOfType(ItemComponentType componentType)
    {
        for (int i = 0; i < Components.Count; i++)
        {
            if (Components[i].ComponentType == componentType)
            {
                Components.Remove(Components[i]);
            }
        }
        SetCategory();
    }

    /// <summary>
    /// Maps the main component to a category, e.g. Components [Food, Light] gives Food,
    /// [MeleeWeapon] gives Armament, and an empty list gives Other.
    /// </summary>
    public void SetCategory()
    {
        if (Components.Count > 0)
        {
            switch (MainComponentType)
            {
                // An AddSickness main component leaves ItemCategory at whatever value it already
                // had.
                case ItemComponentType.AddSicnkess:
                    break;

                case ItemComponentType.RangedWeapon:
                case ItemComponentType.MeleeWeapon:
                case ItemComponentType.Ammo:
                    ItemCategory = ItemCategory.Armament;
                    break;

                case ItemComponentType.Resource:
                    // A resource item takes its category from the resource component itself; the
                    // cast holds because MainComponentType is read from this same first entry.
                    ItemComponentResource componentResource = (ItemComponentResource)Components[0];

                    ItemCategory = componentResource.Category;
                    break;

                case ItemComponentType.HealWounds:
                case ItemComponentType.HealSickness:
                    ItemCategory = ItemCategory.Medicine;
                    break;
                case ItemComponentType.Food:
                    ItemCategory = ItemCategory.Food;
                    break;
                case ItemComponentType.Drink:
                    ItemCategory = ItemCategory.Water;
                    break;
                default:
                    ItemCategory = ItemCategory.Other;
                    break;
            }
        }
        else
        {
            ItemCategory = ItemCategory.Other;
        }
    }
}
