/*
 * Models one stack of a game item: catalog values, a list of behaviour components, the inventory
 * and slot holding it, and a rot timer. Each constructor gives the instance a new CustomId,
 * whether it starts blank, copies another item or reads ItemPropertiesBaseData. Lookups scan
 * Components linearly by ItemComponentType, and questions about usability, use and use time are
 * passed on to those components. RotTime is seeded lazily from the Rotting component, and
 * AddRotTime asks the owning inventory to swap the item once the timer reaches zero or below.
 * SaveItem reduces the item to an ItemData record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Item
{
    public string Name;
    public string Description;
    public int Id = int.MaxValue;
    public int MaxStack;

    /// <summary>
    /// lower number equal higher order priority
    /// </summary>
    public int OrderPriority;
    public ItemCategory ItemCategory = ItemCategory.Other;

    public string IconPath;

    public float BuyValue, SellValue;

    public InteractiveObjectBase SpecialObject;
    /// <summary>
    /// Per-instance identity that every constructor regenerates, so a copy never shares it with its
    /// model, unlike Id, which the copy constructor carries over.
    /// </summary>
    public Guid CustomId;

    /// <summary>
    /// Order matters: MainComponent reads the first entry, and the HasComponent and
    /// GetComponentOfType lookups return the first match. AddComponent refuses a second component
    /// of the same runtime class.
    /// </summary>
    public List<ItemComponentBase> Components = new List<ItemComponentBase>();
    private Dictionary<ItemComponentType, ItemComponentBase> compbase = new Dictionary<ItemComponentType, ItemComponentBase>
    {
        { ItemComponentType.AddSicnkess, new ItemComponentDemolish(ItemComponentType.AddSicnkess)   }
    };
    public int Amount;
    public int Slot;
    private int _slot;

    private Inventory _inInventory;

    /// <summary>
    /// we use this to affect highlighting on inventory slots
    /// true = can't mouse up
    /// </summary>
    [HideInInspector]
    public bool IsInUse;

    /// <summary>
    /// character is using this item right now (to eat, drink, repair, etc)
    /// </summary>
    public CharacterAction UsedByCharacter;

    /// <summary>
    /// we need this for use sound in UiCharacter, maybe change it
    /// </summary>
    [HideInInspector]
    public bool GainedOnExpedition;

    public int FirstStatistic;
    public int SecondStatistic;
    public bool IsStackable;

    /// <summary>
    /// Set by the first RotTime access so the Rotting component's RotTime seeds rotTime_ only once;
    /// after that rotTime_ is this item's own timer.
    /// </summary>
    private bool _rotTimeInitialized;
    [SerializeField]
    private float rotTime_;
    [HideInInspector]
    public ItemComponentType[] UsableItemTypes = {
        ItemComponentType.Drink, ItemComponentType.Food, ItemComponentType.HealSickness,
        ItemComponentType.HealWounds
    };
    [HideInInspector]
    public ItemComponentType[] ToolsItemTypes = {
        ItemComponentType.Demolish, ItemComponentType.MeleeWeapon, ItemComponentType.RangedWeapon
    };

    public Item()
    {
        CustomId = Guid.NewGuid();
    }

    /// <summary>
    /// constructor for copying item. does not copy the Guid as a new Custom ID has to be created.
    /// </summary>
    public Item(Item modelItem)
    {
        // Components is still the empty default list when RotTime is set below, so the setter's
        // seeding finds no Rotting component, marks the timer initialized and then stores the
        // model's value; later reads therefore keep the copied time instead of resetting it from
        // the component. Reading modelItem.RotTime also seeds the model's own timer if it was
        // untouched.
        CustomId = Guid.NewGuid();

        RotTime = modelItem.RotTime;

        Name = modelItem.Name;
        Id = modelItem.Id;
        BuyValue = modelItem.BuyValue;
        SellValue = modelItem.SellValue;
        IconPath = modelItem.IconPath;
        FirstStatistic = modelItem.FirstStatistic;
        SecondStatistic = modelItem.SecondStatistic;
        Amount = modelItem.Amount;
        Slot = modelItem.Slot;
        // Only the reference is copied; the constructor does not add the copy to that inventory's
        // items or slots.
        InInventory = modelItem.InInventory;
        MaxStack = modelItem.MaxStack;
        OrderPriority = modelItem.OrderPriority;
        IsStackable = modelItem.IsStackable;
        Description = modelItem.Description;
        ItemCategory = modelItem.ItemCategory;
        // A new list holding the model's entries, so adding or removing components on the copy
        // leaves the model's list unchanged.
        Components = new List<ItemComponentBase>(modelItem.Components);
    }

    /// <summary>
    /// Builds a fresh item from catalog data; Amount and Slot stay 0, and RotTime is seeded from a
    /// Rotting component on first access.
    /// </summary>
    public Item(ItemPropertiesBaseData data)
    {
        CustomId = Guid.NewGuid();

        Id = data.Id;
        BuyValue = data.BuyValue;
        SellValue = data.SellValue;
        Name = data.Name;
        Description = data.Description;
        MaxStack = data.MaxStack;
        OrderPriority = data.OrderPriority;
        // A MaxStack of 1 or less means one unit per slot; for example MaxStack 20 makes the item
        // stackable.
        if (MaxStack <= 1)
        {
            IsStackable = false;
        }
        else
        {
            IsStackable = true;
        }
        IconPath = data.IconPath;
        ItemCategory = data.ItemCategory;
        Components = new List<ItemComponentBase>(data.Components);
    }

    //be careful using this property or component type - list can be empty
    public ItemComponentType MainComponent
    {
        // Falls back to Resource with a warning on an empty list, so callers cannot tell an item
        // with no components from one whose first component really is Resource.
        get
        {
            if (Components.Count > 0)
            {
                return Components[0].ComponentType;
            }
            else
            {
                Debug.LogWarning("No components on item: " + Id);
                return ItemComponentType.Resource;
            }
        }
    }
    public virtual Sprite Icon
    {
        get { return StaticTagFinder.ItemDatabase.GetSpriteForItem(Id); }
    }

    public Inventory InInventory
    {
        get
        {
            return _inInventory;
        }
        set
        {
            _inInventory = value;
        }
    }

    public float LastClickTimer { get; set; }
    public int MouseUpClicks { get; set; }

    public void SetMouseUpBackgroundOnItemSlot()
    {
        // Needs InInventory to be set; the slot is matched by reference to this instance, so
        // another stack with the same Id is not picked.
        var foundItemSlot = InInventory.InventorySlots.Find(x => x.CurrentItem == this);
        if (foundItemSlot != null)
        {
            foundItemSlot.SetMouseUpBackground();
        }
    }
    
    /// <returns>true when the item has the rotting component</returns>
    public bool IsChangeable
    {
        get
        {
            return HasComponent(ItemComponentType.Rotting);
        }
    }

    /// <returns>id of the item after change, -1 if this item can't be changed</returns>
    public int ItemIdAfterChange
    {
        get
        {
            ItemComponentBase foundComp = null;
            if(HasComponent(ItemComponentType.Rotting, out foundComp))
            {
                ItemComponentRotting foundRottingComp = (ItemComponentRotting) foundComp;
                return foundRottingComp.ItemIdAfterChange;
            }
            return -1;
        }
    }

    //is needed for serialization

    public float RotTime
    {
        get
        {
            // Seeding happens in both accessors; without it in the setter, a value written before
            // any read would be replaced by the component's RotTime on the next read.
            TryInitRotTime();
            return rotTime_;
        }
        set
        {
            TryInitRotTime();
            rotTime_ = value;
        }
    }

    public override string ToString()
    {
        return string.Format("{0} - ID: {1}, amount: {2}, slot: {3}, in inventory: {4}, stackable: {5} ", LanguageManager.Translate(Name), Id, Amount, Slot, InInventory.Name, IsStackable);
    }

    /// <summary>
    /// Returns the first component of the given type; component is null when the result is false.
    /// </summary>
    public bool HasComponent(ItemComponentType componentType, out ItemComponentBase component)
    {
        for(int i = 0; i < Components.Count; i++)
        {
            component = Components[i];
            if(component.ComponentType == componentType)
            {
                return true;
            }
        }
        component = null;
        return false;
    }

    public bool HasComponent(ItemComponentType componentType)
    {
        for(int i = 0; i < Components.Count; i++)
        {
            ItemComponentBase component = Components[i];
            if(component.ComponentType == componentType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The array overloads stop at the first component matching any listed type, so the order of
    /// Components decides the result: with Components [Food, Drink] and types [Drink, Food], the
    /// Food component is returned.
    /// </summary>
    public bool HasComponent(ItemComponentType[] componentTypes)
    {
        ItemComponentBase foundComponent = null;
        return HasComponent(componentTypes, out foundComponent);
    }

    public bool HasComponent(ItemComponentType[] componentTypes, out ItemComponentBase component)
    {
        component = null;
        for(int i = 0; i < Components.Count; i++)
        {
            for(int j = 0; j < componentTypes.Length; j++)
            {
                if(Components[i].ComponentType == componentTypes[j])
                {
                    component = Components[i];
                    return true;
                }
            }
        }
        return false;
    }

    public ItemComponentBase GetComponentOfType(ItemComponentType compType)
    {
        for(int i = 0; i < Components.Count; i++)
        {
            if(Components[i].ComponentType == compType)
            {
                return Components[i];
            }
        }
        return null;
    }

    public void AddComponentOfType(ItemComponentType componentType)
    {
        // Types without a case, such as Resource, are silently ignored; a listed type is still
        // rejected by AddComponent when a component of that class is already present.
        switch(componentType)
        {
            case ItemComponentType.Demolish:
                AddComponent(new ItemComponentDemolish(componentType));
                break;
            case ItemComponentType.Drink:
                AddComponent(new ItemComponentDrink(componentType));
                break;
            case ItemComponentType.Food:
                AddComponent(new ItemComponentFood(componentType));
                break;
            case ItemComponentType.HealSickness:
                AddComponent(new ItemComponentHealSickness(componentType));
                break;
            case ItemComponentType.HealWounds:
                AddComponent(new ItemComponentHealWounds(componentType));
                break;
            case ItemComponentType.Light:
                AddComponent(new ItemComponentLight(componentType));
                break;
            case ItemComponentType.MeleeWeapon:
                AddComponent(new ItemComponentMeleeWeapon(componentType));
                break;
            case ItemComponentType.RangedWeapon:
                AddComponent(new ItemComponentRangedWeapon(componentType));
                break;
            case ItemComponentType.Rotting:
                AddComponent(new ItemComponentRotting(componentType));
                break;
            case ItemComponentType.InHand:
                AddComponent(new ItemComponentInHand(componentType));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// colonist damages item 
    /// </summary>
    public bool DamageItem(int value = 0)
    {
        ItemComponentBase component;
        bool itemBroken = false;
        // The else-if chain handles only the first matching kind, checked in the order Light,
        // MeleeWeapon, RangedWeapon, Demolish.
        if (HasComponent(ItemComponentType.Light, out component))
        {
            ItemComponentLight itemRef = (ItemComponentLight)component;
        }
        else if (HasComponent(ItemComponentType.MeleeWeapon, out component))
        {
            ItemComponentMeleeWeapon itemRef = (ItemComponentMeleeWeapon)component;
        }
        else if (HasComponent(ItemComponentType.RangedWeapon, out component))
        {
            ItemComponentRangedWeapon itemRef = (ItemComponentRangedWeapon)component;            
        }
        else if (HasComponent(ItemComponentType.Demolish, out component))
        {
            ItemComponentDemolish itemRef = (ItemComponentDemolish)component;
        }
        if (itemBroken)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.ItemBroken, null, null, this);
        }
        return itemBroken;
    }

    public void RemoveFromCurrentInventory()
    {
        if (InInventory != null)
        {
            InInventory.RemoveSpecificItem(this, Amount);
        }        
    }

    public bool IsInEquipmentSlot()
    {
        if (InInventory == null)
        {
            return false;
        }
        return (InInventory.ItemPlace == ItemContainer.Ammo || InInventory.ItemPlace == ItemContainer.WaterSkin || InInventory.ItemPlace == ItemContainer.Hand);
    }

    public void RemoveComponentOfType(ItemComponentType componentType)
    {
        for(int i = 0; i < Components.Count; i++)
        {
            if(Components[i].ComponentType == componentType)
            {
                Components.Remove(Components[i]);
            }
        }
    }

    void AddComponent(ItemComponentBase itemComponent)
    {
        // Uniqueness below is by runtime class, not by ComponentType, so two components of one
        // class built with different types still count as duplicates.
        if (itemComponent is ItemComponentDemolish)
        {
            Debug.Log("add demolish item component");
        }
        for(int i = 0; i < Components.Count; i++)
        {
            if (Components[i].GetType() == itemComponent.GetType())
            {
                Debug.LogWarning("Can't add second component with the same type.");
                return;
            }
        }
        Components.Add(itemComponent);
    }

    public ItemData SaveItem()
    {
        // Only Id, Amount, GainedOnExpedition, RotTime and Slot go into the record; components,
        // CustomId and the inventory link are left out. Reading RotTime here seeds it from the
        // Rotting component if it was never accessed.
        ItemData item = new ItemData
        {
            Id = Id,
            Amount = Amount,
            GainedOnExpedition = GainedOnExpedition,
            RotTime = RotTime,
            Slot = Slot
        };
        return item;
    }

    private void TryInitRotTime()
    {
        // If the item has no Rotting component at first access, the flag is still set, so a
        // Rotting component added later never seeds rotTime_.
        if (!_rotTimeInitialized)
        {
            ItemComponentBase comp = null;
            if (HasComponent(ItemComponentType.Rotting, out comp))
            {
                ItemComponentRotting rotComp = (ItemComponentRotting)comp;
                rotTime_ = rotComp.RotTime;
            }
            _rotTimeInitialized = true;
        }
    }

    /// <summary>
    /// A fixed check on component types, unlike CanBeUsed, which asks each component about a given
    /// character.
    /// </summary>
    public bool IsUsable()
    {
        for (int i = 0; i < UsableItemTypes.Length; i++)
        {
            if (HasComponent(UsableItemTypes[i]))
            {
                return true;
            }
        }
        return false;
    }

    public bool CanBeUsed(Character character)
    {
        for (int i = 0; i < Components.Count; i++)
        {
            if (Components[i].CanBeUsed(Id, character))
            {
                return true;
            }
        }
        return false;
    }

    public bool UseItem(CharacterAction charAction)
    {
        // Tries components in list order and stops at the first whose Use succeeds, so one call
        // triggers at most one component.
        for (int i = 0; i < Components.Count; i++)
        {
            ItemComponentBase comp = Components[i];
            if (comp.Use(this, charAction))
            {
                Debug.LogFormat("Using item {0} component {1}", Name, comp.ComponentType);
                return true;
            }
        }
        return false;
    }
    
    public float GetUseTime()
    {
        // Averages only non-zero use times: components returning 4, 0 and 2 give (4 + 2) / 2 = 3,
        // not 2. When none is non-zero it warns and returns 0.
        float totalTime = 0;
        int numberOfComponentsWithUseTime = 0;
        for (int i = 0; i < Components.Count; i++)
        {
            float returnedUseTime = Components[i].GetUseTime();
            if (returnedUseTime != 0)
            {
                totalTime += returnedUseTime;
                numberOfComponentsWithUseTime++;
            }
        }
        if (numberOfComponentsWithUseTime > 0)
        {
            var resultTime = totalTime / numberOfComponentsWithUseTime;
            return resultTime;
        }
        else
        {
            Debug.LogWarning("Can't calculate use time. No items wit use time > 0.");
            return 0;
        }
    }
    
    /// <summary>
    /// returns item to destroy
    /// </summary>
    /// <param name="time">time to add to rot time of an item</param>
    public bool AddRotTime(float time)
    {
        // The threshold is crossed only when the timer starts at or below zero or when negative
        // time is added; for example RotTime 30 plus -45 gives -15 and triggers the change. The
        // result is true at zero or below even when there is no inventory to perform the swap.
        RotTime += time;
        bool itemBecomesAnotherItem = false;
        if (RotTime <= 0f) //item to destroy
        {
            itemBecomesAnotherItem = true;
            if (InInventory != null)
            {
                // The replacement id comes from the first Rotting component, or is -1 when there
                // is none.
                InInventory.ChangeItemToItemOfId(this, ItemIdAfterChange);

                //in case that item showing in item tooltip is destroyed or changed we need to update its info (hide it)
                if (UiManager.Instance.UiItemToolTip.Item == this)
                {
                    UiManager.Instance.UiItemToolTip.HideItemTooltip();
                }

                // Both InventorySlots.Count and Slots bound Slot before the slot UI is refreshed,
                // so an index outside either range is skipped.
                if (InInventory.InventorySlots != null && Slot < InInventory.InventorySlots.Count)
                {
                    if (Slot < InInventory.Slots)
                    {
                        InInventory.InventorySlots[Slot].RefreshSlot();
                    }
                }
            }
        }
        return itemBecomesAnotherItem;
    }

    //items with the same id but with different rot time are placed in different slots
    //item with : x.RotTime < 1440f && y.RotTime < 1440f != item with x.RotTime >= 1440f && y.RotTime >= 1440f
    public bool IsStackableWithAnotherChangeableItem(Item item)
    {
        // Both items must be rotting items with the same Id; they then stack only when both sit on
        // the same side of FreshItemRotTimeInGameMinutesMinimum. With that minimum called T, rot
        // times T + 10 and T match, while T - 1 and T do not.
        if(!item.IsChangeable || !IsChangeable || item.Id != Id)
        {
            return false;
        }
        if (item.RotTime >= InteractiveConstants.FreshItemRotTimeInGameMinutesMinimum && RotTime >= InteractiveConstants.FreshItemRotTimeInGameMinutesMinimum)
        {
            return true;
        }
        else if(item.RotTime < InteractiveConstants.FreshItemRotTimeInGameMinutesMinimum && RotTime < InteractiveConstants.FreshItemRotTimeInGameMinutesMinimum)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void TryPlayScaleAnimation()
    {
        // Guards against a missing inventory, a missing slot list and a Slot past the end of that
        // list before animating.
        if (InInventory != null && InInventory.InventorySlots != null && InInventory.InventorySlots.Count > Slot)
        {
            InventorySlot slot = InInventory.InventorySlots[Slot];
            slot.InitItemImageScaleUpAndDownAnimationOrReversed();
        }
    }

    /// <summary>
    /// it's used to check if the item should be added to the inventory when completing a crafting action
    /// we check if the items were removed from the inventory and if the items are still connected with the inventory
    /// </summary>
    public bool InventoryStillContainsThisItem()
    {
        // Membership is tested against the Items list of InInventory, which must be set.
        return InInventory.Items.Contains(this);
    }
}
