/*
 * Inventory wrapper with no capacity limit. It moves items in from other inventories, merges them
 * into existing stacks, and records what was added or increased since the cache was last cleared.
 * Subclasses enable refresh and highlight behavior by overriding IsActive, RefreshWindow and
 * PlayScaleImageAnimationForItem, which do nothing in this base class. AddToChangedItems fills the
 * two tracking lists, and only ClearAddedItemsCache empties them.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnlimitedInventory : MonoBehaviour
{
    public Inventory Inventory;

    protected List<Item> _itemWithAmountChangedSinceLastInit = new List<Item>();
    protected List<Item> _itemsAddedSinceLastInit = new List<Item>();

    public virtual bool IsActive
    {
        get
        {
            return false;
        }
    }


    /// <summary>
    /// After the rolled items are added, the list returned by ForceStackItems replaces Items.
    /// </summary>
    public void AddItems(List<RandomValue> itemsData)
    {
        Inventory.AddRandomItems(itemsData);
        Inventory.Items = StaticTagFinder.InventoryManager.ForceStackItems(Inventory.Items);
    }

    public void MoveItemTo(Item item)
    {

        // An item from another inventory is moved in and stacked. An item already here is instead
        // swapped with the slot under the mouse when both share a main component type.
        if (item.InInventory != Inventory)
        {
            MoveItemToUnlimitedInventory(item);
        }
        else
        {
            if (CommonInventorySlot.MouseOnCommonInventorySlot != null)
            {
                var onMouse = CommonInventorySlot.MouseOnCommonInventorySlot.CurrentItem;

                if (onMouse != null && item.MainComponent == onMouse.MainComponent)
                {
                    var index1 = Inventory.Items.IndexOf(item);
                    var index2 = Inventory.Items.IndexOf(onMouse);

                    Inventory.Items[index1] = onMouse;
                    Inventory.Items[index2] = item;
                }
            }

            item.InInventory.CallOnInventoryStateChanged();
        }

        if (IsActive)
        {
            RefreshWindow();
        }
    }

    public Item MoveItemToUnlimitedInventory(Item item)
    {
        var originalInventory = item.InInventory;
        var accumulationHappened = false;
        // Captured before AddItem, because AddItem can change item.InInventory.
        var wasntInThisInventory = item.InInventory != Inventory;

        // The stacking check runs before the move, so true means a matching stack already existed.
        // An item already in this inventory matches itself.
        if (HaveItemToStackWith(item)) {
            accumulationHappened = true;
        }

        if (item.InInventory != Inventory)      //move to this inventory
        {
            // AddItem takes item by ref, so the removal from the original inventory and all later
            // lookups use whatever reference AddItem leaves in item.
            Inventory.AddItem(ref item);

            if (originalInventory != null)
            {
                originalInventory.RemoveItemStack(item, false);
            }           
        }

        if (IsActive)
        {
            // The item is passed only when it merged into an existing stack and came from
            // elsewhere; otherwise the refresh receives null.
            RefreshWindow(accumulationHappened && wasntInThisInventory ? item : null);
        }

        if (wasntInThisInventory)
        {
            AddToChangedItems(item, accumulationHappened);
        }

        if (!accumulationHappened)
        {
            // A newly created stack is found by id and rot time so the scale animation plays on
            // it.
            Item newlyCreatedItem = Inventory.Items.Find(x => x.Id == item.Id && x.RotTime == item.RotTime);
            PlayScaleImageAnimationForItem(newlyCreatedItem);
        }

        // Returns the stack in this inventory that now holds the item. For a changeable item this
        // is the first entry stackable with it; otherwise it is the first entry with the same id.
        if (item.IsChangeable)
        {
            return Inventory.Items.Find(x => x.IsStackableWithAnotherChangeableItem(item));
        }
        else
        {
            return Inventory.Items.Find(x => x.Id == item.Id);
        }
        
    }

    /// <summary>
    /// Merged items go to the amount-changed list and new stacks go to the added list. Each item is
    /// recorded at most once per list, and null is ignored.
    /// </summary>
    public void AddToChangedItems(Item item, bool hadThisItemBefore)
    {
        if (item == null)
        {
            return;
        }

        if (hadThisItemBefore)
        {
            if (!_itemWithAmountChangedSinceLastInit.Contains(item))
            {
                _itemWithAmountChangedSinceLastInit.Add(item);
            }
        }
        else
        {
            if (!_itemsAddedSinceLastInit.Contains(item))
            {
                _itemsAddedSinceLastInit.Add(item);
            }
        }
    }

    /// <summary>
    /// Two changeable items match only through IsStackableWithAnotherChangeableItem, never by id.
    /// Any other pair matches on equal id, so a changeable id 5 against a non-changeable id 5
    /// matches.
    /// </summary>
    public bool HaveItemToStackWith(Item sourceItem)
    {
        for (int i = 0; i < Inventory.Items.Count; i++)
        {
            Item item = Inventory.Items[i];

            if (sourceItem.IsChangeable && item.IsChangeable)
            {
                if (sourceItem.IsStackableWithAnotherChangeableItem(item))
                {
                    return true;
                }
            }
        
            else if (sourceItem.Id == item.Id)
            {
                return true;
            }

        }

        return false;
    }

    protected virtual void RefreshWindow(Item item = null)
    {
    }

    protected virtual void PlayScaleImageAnimationForItem(Item item)
    {
    }

    /// <summary>
    /// Empties both tracking lists to start a new tracking period.
    /// </summary>
    public void ClearAddedItemsCache()
    {
        _itemsAddedSinceLastInit.Clear();
        _itemWithAmountChangedSinceLastInit.Clear();
    }
}
