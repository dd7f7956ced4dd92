/*
 * Holds the item stacks of one container (a character backpack, a pile, the common inventory and
 * others), limited to a slot capacity, and draws them onto UI slot components. Adding goes through
 * AddItem, which first tops up compatible stacks and then puts the rest into new stacks at the
 * first free slot through AddNewItem. Removal shrinks or drops stacks, and for rotting items it
 * walks a list sorted by rot time. Most changes raise OnInventoryStateChanged and call Refresh.
 * Start registers with the inventory manager and, unless rotting is disabled, with the game mode
 * manager; OnDestroy undoes both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Slot capacity. Items whose Slot index is at or above this value are left out of the
    /// free-slot counts and are not drawn as usable slots.
    /// </summary>
    public int Slots = 20;
    /// <summary>
    /// Only SetStartSlots writes this value, and it copies Slots at that moment, so later changes
    /// to Slots leave it as it was.
    /// </summary>
    public int StartSlots { get; private set; }

    /// <summary>
    /// When set, Start and OnDestroy skip the rot registration and TryAddRotTimeToItems returns at
    /// once.
    /// </summary>
    public bool DisableFoodRotting;

    /// <summary>
    /// Handle returned when the rot callback is registered. OnDestroy passes it back to unregister
    /// the same callback.
    /// </summary>
    BooleanAction _rotAction;

    private bool _activeInventory = false;
    /// <summary>
    /// Marks the inventory as the one shown for interaction. The setter also registers or
    /// unregisters it as open with the inventory manager.
    /// </summary>
    public bool ActiveInventory
    {
        get { return _activeInventory; }
        set
        {
            if (value)
            {
                Debug.LogFormat("#### INVENTORY ACTIVE: {0}, owner: {1}", ItemPlace, Owner != null ? Owner.Character != null ? Owner.Character.NameTag : "character null" : "null");
            }

            // A backpack only takes the requested true value while CanActivateBackpack passes.
            // Other containers store the value as given.
            if (ItemPlace == ItemContainer.Backpack)
            {
                if (CanActivateBackpack())
                    _activeInventory = value;
                else
                    _activeInventory = false;
            }
            else
                _activeInventory = value;

            // Registration and slot clearing use the requested value, not the stored flag.
            // Deactivating walks InventorySlots, so the slot list has to be assigned first.
            if (value)
            {                
                StaticTagFinder.InventoryManager.RegisterOpenInventory(this);
            }
            else
            {
                ClearItemSlotsBackground();
                StaticTagFinder.InventoryManager.UnregisterOpenInventory(this);
            }
        }
    }
            
    public string Name;
    public List<Item> Items = new List<Item>();
    public ItemContainer ItemPlace;

    /// <summary>
    /// In modes where the shared inventory is in use, this returns the common inventory. Otherwise
    /// it returns the backpack of the currently selected character.
    /// </summary>
    public static Inventory GetCommonInventoryMatchingGameMode
    {
        get { return StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.COMMON_INVENTORY_USES) ? StaticTagFinder.CommonInventory.Inventory : StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.Backpack; }
    }
    public UnlimitedInventory UnlimitedInventoryHolder { get; set; }

    /// <summary>
    /// Collects every stack with the given id and, when the first of them is changeable, sorts that
    /// new list with ItemRotTimeComparer. It returns the first entry, or null when no stack has the
    /// id. The inventory's own order is not touched.
    /// </summary>
    public Item GetItemWithLowestTimeToRotWithId(int idItemToEat)
    {
        List<Item> lsitOfItemsOfaGivenId = GetAllItemsOfId(idItemToEat);
        if(lsitOfItemsOfaGivenId.Count > 0)
        {
            if (lsitOfItemsOfaGivenId[0].IsChangeable)
            {
                ItemRotTimeComparer itemRotTimeComparer = new ItemRotTimeComparer();
                lsitOfItemsOfaGivenId.Sort(itemRotTimeComparer);
            }

            return lsitOfItemsOfaGivenId[0];
        }

        return null;
    }

    /// <summary>
    /// Sets the live capacity and the recorded starting capacity to the same number.
    /// </summary>
    public void SetStartSlots(int inventorySlotsNumber)
    {
        Slots = inventorySlotsNumber;
        StartSlots = Slots;
    }
    public Button InventoryButton;
    public List<InventorySlot> InventorySlots;
    public Action<Inventory> OnInventoryStateChanged;
    public Action<Inventory, List<int>, List<int>> OnItemRotted;
    public Func<Item, bool> SlotCondition;
    /// <summary>
    /// Scans all character references on every read and returns the action of the character whose
    /// backpack is this inventory. It returns null for piles, the common inventory and any other
    /// container that is not a backpack.
    /// </summary>
    public CharacterAction Owner
    {
        get
        {
            List<Character> charRefs = StaticTagFinder.CharactersRefManager.GetCharactersRef();
            for (int i = 0; i < charRefs.Count; i++)
            {
                if (charRefs[i].Equipment.Backpack == this)
                {
                    return charRefs[i].Action;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Restores capacity, container type and stacks from a save row. The row is cast with "as", so
    /// it must be an InventorySaveGameRow. Loaded stacks are appended to Items, which is not
    /// cleared first.
    /// </summary>
    public void SetInventory(ISaveGameRow saveGameRow, bool subscribeToSave = true)
    {
        InventorySaveGameRow row = saveGameRow as InventorySaveGameRow;
        Slots = row.SlotsCount;     
        ItemPlace = row.InventoryType;  
        bool dataWasLoaded = false;

        for (int i = 0; i < row.Items.Length; i++)
        {
            // An entry with Id 0 marks an empty save slot and is skipped.
            if (row.Items[i].Id != 0)
            {              
                Item item = StaticTagFinder.ItemDatabase.SpawnItemOfID(row.Items[i].Id, row.Items[i].Amount, row.Items[i].RotTime);
                item.Slot = row.Items[i].Slot;
                item.InInventory = this;
                Items.Add(item);
                dataWasLoaded = true;
            }
        }

        // The state-changed event fires only if at least one stack was loaded.
        if (dataWasLoaded)
        {
            CallOnInventoryStateChanged();
        }

        // Subscribing makes later save requests on this row call back into OnSaveRequested, which
        // writes this inventory into the row.
        if (subscribeToSave)
        {
            saveGameRow.OnSaveRequested += OnSaveRequested;
        }
    }

    void OnSaveRequested(ISaveGameRow row)
    {
        row.SetData(this);
    }

    private void Start()
    {
        // In the siege editor, nothing is registered.
        if (SiegeEditorMainController.IsEditor)
            return;
        // The rot callback is registered to run when the game mode changes to NightChoices.
        // OnDestroy repeats the same condition, so unregistration matches registration as long as
        // DisableFoodRotting is not changed in between.
        if(!DisableFoodRotting && StaticTagFinder.CoreLoop != null)
        {
            _rotAction = StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.NightChoices, true, TryAddRotTimeToItems);
        }
        if (StaticTagFinder.InventoryManager != null)
        {
            StaticTagFinder.InventoryManager.RegisterInventory(this);
        }
    }
    private void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor)
            return;
        if (StaticTagFinder.InventoryManager != null)
        {
            StaticTagFinder.InventoryManager.UnregisterInventory(GetInstanceID());
        }

        if(!DisableFoodRotting && StaticTagFinder.CoreLoop != null)
        {
            StaticTagFinder.GameModeManager.UnRegisterGameModeChangedAction(GameMode.NightChoices, _rotAction);
        }
    }
    /// <summary>
    /// Deactivates this inventory when the selected unit is not its owner. SetPileInventory
    /// detaches this handler from UnitsManager.OnUnitSelected.
    /// </summary>
    void SetInventoryInactive(Character Character)
    {
        if (Character != this.Owner)
            ActiveInventory = false;
    }

    public void CallOnInventoryStateChanged()
    {
        if(OnInventoryStateChanged != null)
            OnInventoryStateChanged.Invoke(this);
    }
    public void CallOnItemRotted(Inventory inventory, List<int> inputIds, List<int> outputIds)
    {       
        if (OnItemRotted != null)
            OnItemRotted.Invoke(inventory, inputIds, outputIds);       
    }

    /// <summary>
    /// Turns the inventory into a pile, which no unit selection should deactivate.
    /// </summary>
    public void SetPileInventory()
    {
        ItemPlace = ItemContainer.Pile;
        UnitsManager.OnUnitSelected -= SetInventoryInactive;
    }
    /// <summary>
    /// Checks if inventory has free slot
    /// </summary>
    /// <returns></returns>
    public bool HaveFreeSlot()
    {
        // Counts only stacks inside the capacity. For example, with Slots 5 and stacks in slots 0,
        // 1 and 6, two are counted and three slots are free.
        return Slots > GetItemsCountWithoutExcessingItemsOnBackpackDropped();
    }
    public int GetFreeSlotsCount()
    {
        return Slots - GetItemsCountWithoutExcessingItemsOnBackpackDropped();
    }
    /// <summary>
    /// Redraws the slot components. Slots below the capacity are cleared and shown, and any that
    /// are not blocked are made active. Slots above it are shown as inactive for owned backpacks or
    /// when showDisabledSlots is set, and hidden otherwise. Each stack is then drawn in the slot
    /// whose index equals its Slot.
    /// </summary>
    public void ShowItemsInInventorySlots(bool showDisabledSlots = false)
    {
        if (InventorySlots == null)
            return;
        // For the common inventory, this per-slot layout is skipped and only RefreshSlot runs.
        if (ItemPlace != ItemContainer.CommonInventory)
        {
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                if (i < Slots)
                {
                    if (!InventorySlots[i].Blocked)
                        InventorySlots[i].Inactive = false;
                    InventorySlots[i].ClearItemSlot();
                    InventorySlots[i].ShowSlot();
                }
                else
                {
                    if (showDisabledSlots || Owner != null)
                        InventorySlots[i].ShowInactiveSlot();
                    else
                        InventorySlots[i].HideSlot();
                }
            }
            
            for (int i = 0; i < Items.Count; i++)
            {
                // A stack whose Slot lies beyond the slot list is not drawn.
                if (Items[i].Slot < InventorySlots.Count)
                    InventorySlots[Items[i].Slot].ShowItem(Items[i], false);
            }
        }

        for(int i = 0; i < InventorySlots.Count; i++)
        {
            InventorySlots[i].RefreshSlot();
        }
    }   

    /// <summary>
    /// Slots are redrawn only while this inventory is active or the mode is NightChoices or
    /// PreparingDefence. An open common inventory window is refreshed separately.
    /// </summary>
    public void Refresh()
    {
        GameMode gMode = StaticTagFinder.GameModeManager.ActualMode;
        if (ActiveInventory || gMode == GameMode.NightChoices || gMode == GameMode.PreparingDefence)
        {
            ShowItemsInInventorySlots();
        }
        if (ItemPlace == ItemContainer.CommonInventory && StaticTagFinder.WindowsManager.UiWindowCommonInventory.IsWindowOpen())
        {
            StaticTagFinder.WindowsManager.UiWindowCommonInventory.RefreshWindow(null);
        }
    }

    /// <summary>
    /// Sums Amount over every stack of the id. For example, stacks of 10 and 4 give 14.
    /// </summary>
    public int GetAmountOfItemsWithId(int id)
    {
        Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(id);
        int amount = 0;
        for(int i = 0; i < Items.Count; i++)
        {
            if(Items[i].Id == id)
            {
                amount += Items[i].Amount;
            }
        }
        return amount;
    }
    public int GetAmountOfItemsWithType(ItemComponentType itemType)
    {
        int amount = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].HasComponent(itemType))
            {
                amount += Items[i].Amount;
            }
        }
        return amount;
    }

    public void AddRandomItems(List<RandomValue> randomItems)
    {
        randomItems.ForEach(randomItem => AddRandomItem(randomItem));
    }
    /// <summary>
    /// A LootpackId other than -1 expands into that loot pack's random list, which is added
    /// recursively, so nested loot packs unfold fully. Any other entry is added as a plain item.
    /// </summary>
    public void AddRandomItem(RandomValue randomItem)
    {
        if (randomItem.LootpackId != -1)
        {
            List<RandomValue> randomItemsFromLootPack = StaticTagFinder.ItemDatabase.GetRandomListFromLootPack(randomItem.LootpackId);
            AddRandomItems(randomItemsFromLootPack);
        }
        else
        {
            AddItem(new ItemInfo(randomItem));
        }    
    }

    public void AddItems(List<ItemInfo> items)
    {
        for(int i = 0; i < items.Count; i++)
        {
            AddItem(items[i].Id, items[i].Amount);
        }
    }
    public Item AddItem(ItemInfo itemInfo)
    {
        return AddItem(itemInfo.Id, itemInfo.Amount);
    }
    /// <summary>
    /// Spawns a new stack with rot time -1 and passes it through AddItem by reference. The returned
    /// object is the spawned one, not the stack stored in Items, and its Amount is what could not
    /// be placed: 0 when everything fit. It returns null, after logging an error, when the id
    /// cannot be spawned.
    /// </summary>
    public Item AddItem(int id, int amount)
    {
        Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(id);
        Item newItem = StaticTagFinder.ItemDatabase.SpawnItemOfID(id, amount, -1f);
        if (newItem != null)
        {
            AddItem(ref newItem);
            Refresh();
        }
        else
        {
            Debug.LogErrorFormat("item with id {0} dont exist!", id);
        }
        return newItem;
    }
    /// <summary>
    /// Linear search by CustomId. It returns null when no stack matches.
    /// </summary>
    public Item GetItemWithGuid(Guid id)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            Item item = Items[i];
            if (item.CustomId == id)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// Like AddItem(id, amount) but with a given rot time. There is no null check after spawning,
    /// and the returned item's Amount is the unplaced remainder.
    /// </summary>
    public Item AddItemToInventory(int id, int amount, float rotTime)
    {
        Debug.Log($"id: {id}, amount: {amount}, rot time: {rotTime}");
        
        Item newItem = StaticTagFinder.ItemDatabase.SpawnItemOfID(id, amount, rotTime);
        AddItem(ref newItem);
        return newItem;
    }

    /// <summary>
    /// Only stacks held in Items animate their slot's amount display, and every slot that currently
    /// shows that stack is animated.
    /// </summary>
    public void OnAmountChanged(Item item)
    {
        if(Items.Contains(item))
        {
            if (InventorySlots != null)
            {
                InventorySlot slot = null;
                for (int i = 0; i < InventorySlots.Count; i++)
                {
                    slot = InventorySlots[i];
                    if (slot.CurrentItem == item)
                    {
                        slot.InitAmountAnimation();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false and logs an error only when item is null. A stack above 1 loses one unit. A
    /// stack of 1 or less is removed completely.
    /// </summary>
    public bool RemoveOneItem(Item item)
    {
        if (item == null)
        {
            Debug.LogError("Item not found.");
            return false;
        }

        if (item.Amount > 1)
        {
            item.Amount--;
            CallOnInventoryStateChanged();
            if (item.Amount != 0)
                OnAmountChanged(item);
        }
        else
        {
            RemoveItemStack(item);
        }
        Refresh();
        return true;
    }
    /// <summary>
    /// If amount is equal to or above the stack size, the whole stack is removed. Otherwise the
    /// stack is reduced in place. Refresh runs even when item is null.
    /// </summary>
    public void RemoveSpecificItem(Item item, int amount)
    {
        if (item == null)
        {
            Debug.LogWarning("Item is null.");
        }
        else if (amount >= item.Amount)
        {
            RemoveItemStack(item);
        }
        else
        {
            item.Amount -= amount;
            OnAmountChanged(item);
            CallOnInventoryStateChanged();
        }
        Refresh();
    }
    /// <summary>
    /// Drops every stack of the id, however many there are, and hides the item tooltip without
    /// checking which item it shows.
    /// </summary>
    public void RemoveItemStacks(int id)
    {
        Debug.Log($"Removing stack of id {id} ");
        Items.RemoveAll(x => x.Id == id);
        CallOnInventoryStateChanged();
        Refresh();
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
    }
    /// <summary>
    /// Reads item.Amount for the log before anything else, so item must not be null. With
    /// isSwapping set, the event and Refresh are skipped so that a caller adding a replacement
    /// stack right away triggers only one redraw.
    /// </summary>
    public void RemoveItemStack(Item item, bool isSwapping = false)
    {
        Debug.Log($"Removing stack of {item.Amount} {LanguageManager.Translate(item.Name)}");
        if (Items.Contains(item))
        {
            Items.Remove(item);
            TryHideItemTooltipForItem(item);
        }

        if (!isSwapping)
        {
            CallOnInventoryStateChanged();
            Refresh();
        } 
        
    }

    /// <summary>
    /// Only the first stack of the id in list order loses a unit. If there is none, a warning is
    /// logged.
    /// </summary>
    public void RemoveOneItemOfId(int id)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == id)
            {
                RemoveOneItem(Items[i]);
                return;
            }
        }
        Debug.LogWarning("You don't have any item of id: " + id);
    }

    /// <summary>
    /// Averages RotTime over the changeable stacks that would supply each ingredient, counting each
    /// stack once whatever its size. For example, for 5 of an id with stacks of 3 then 4, the first
    /// stack covers 3, the second covers the remaining 2 and the inner loop breaks. The result is
    /// the mean of the two stacks' rot times.
    /// </summary>
    public float GetAverageRotTimeOfItems(List<ItemInfo> ingeredients)
    {
        float rotTime = 0;
        List<Item> itemsFromIngeredients = new List<Item>();
        for (int i = 0; i < ingeredients.Count; i++)
        {
            int itemsToCheck = ingeredients[i].Amount;
            for (int j = 0; j < Items.Count; j++)
            {
                if (Items[j].Id == ingeredients[i].Id)
                {
                    if (Items[j].IsChangeable)
                    {
                        int amountAfterRemoving = Items[j].Amount - itemsToCheck;
                        if (amountAfterRemoving < 0)
                        {
                            itemsToCheck -= Items[j].Amount;
                            itemsFromIngeredients.Add(Items[j]);
                        }
                        else
                        {
                            itemsFromIngeredients.Add(Items[j]);
                            break;
                        }                        
                    }
                }
            }
        }

        for(int i = 0; i < itemsFromIngeredients.Count; i++)
        {
            rotTime += itemsFromIngeredients[i].RotTime;
        }

        rotTime /= itemsFromIngeredients.Count;
        
        return rotTime;
    }

    /// <summary>
    /// For each requested entry, moves up to the amount the target can still hold. The amount is
    /// clamped to the target's free stack space. Partial stacks are split off as new items, and
    /// whole stacks are handed to InventoryManager.MoveItemToAnotherInventory.
    /// </summary>
    public void MoveItemsToAnotherInventory(List<ItemInfo> itemsToMove, Inventory targetInventory, bool sortRottingItemsDescending = false)
    {
        for (int i = 0; i < itemsToMove.Count; i++)
        {
            ItemInfo newItem = itemsToMove[i];
            bool isItemRotting = StaticTagFinder.ItemDatabase.GetItemRefByItemID(newItem.Id).IsChangeable;
            // if item is rotting, go by its rot time
            List<Item> sortedItems = isItemRotting ? GetSortedItemListByRotTime(sortRottingItemsDescending) : Items;
            // For a rotting id this reverses a new sorted list. Otherwise sortedItems is Items
            // itself, which gets reversed in place. The backwards walk below then visits stacks in
            // the order they had before the reverse.
            sortedItems.Reverse();

            if (targetInventory.HaveSlotForItemOfId(newItem.Id))
            {
                // Example: the target can take 23 more and 30 were requested, so 23 move. If the
                // target can take 40, the requested 30 move.
                int amountToMove = Mathf.Clamp(targetInventory.GetItemAmountToFullStacks(newItem.Id), 0, newItem.Amount);
                int j = sortedItems.Count;
                while (j-- > 0)
                {
                    Item checkedItem = sortedItems[j];
                    if (amountToMove > 0)
                        if (checkedItem.Id == newItem.Id)
                        {
                            int amountToRemove = checkedItem.Amount;
                            // If the stack is larger than what is still owed, only the owed amount
                            // is split off into the target and the loop ends. Otherwise the whole
                            // stack moves and the owed amount shrinks by its size.
                            if (amountToRemove > amountToMove)
                            {
                                Item tempItem = new Item(checkedItem);
                                tempItem.Amount = amountToMove;
                                List<Item> editedItems = new List<Item>();
                                targetInventory.AddNewItem(ref tempItem, ref editedItems);
                                RemoveSpecificItem(checkedItem, amountToMove);
                                break;
                            }
                            else
                            {
                                amountToMove -= amountToRemove;
                                InventoryManager.MoveItemToAnotherInventory(checkedItem, targetInventory);
                            }
                        }

                }
            }
        }
    }

    /// <summary>
    /// Returns a new list, so sorting never reorders Items. The descending flag chooses between the
    /// two rot-time comparers.
    /// </summary>
    public List<Item> GetSortedItemListByRotTime(bool descending = false)
    {
        List<Item> listItemsToSort = new List<Item>(Items);
        if (descending)
        {            
            listItemsToSort.Sort(new ItemRotTimeReverseComparer());
        }
        else
        {
            listItemsToSort.Sort(new ItemRotTimeComparer());
        }

        return listItemsToSort;
    }
    /// <summary>
    /// Works on new ItemInfo entries built from the request and removes each id as far as stock
    /// allows. Entries that are fully satisfied are dropped from itemsLeft. For example, a request
    /// for 5 of an id with 3 in stock returns 3 and leaves that id in itemsLeft with 2.
    /// </summary>
    public int RemoveItems(List<ItemInfo> items, out List<ItemInfo> itemsLeft)
    {
        itemsLeft = new List<ItemInfo>();
        for (int i = 0; i < items.Count; i++)
        {
            itemsLeft.Add(new ItemInfo(items[i]));
        }

        int removedItemsAmount = 0;
        int idx = itemsLeft.Count;
        // The walk goes backwards because satisfied entries are removed from itemsLeft during the
        // loop.
        while (idx-- > 0)
        {
            ItemInfo newItem = itemsLeft[idx];
            int result = RemoveItemsFromInventory(newItem.Id, newItem.Amount);
            removedItemsAmount += result;
            newItem.Amount -= result;
            if (newItem.Amount <= 0)
            {
                itemsLeft.Remove(newItem);
            }
        }

        return removedItemsAmount;
    }
    /// <summary>
    /// Returns the total number of units removed across all entries, which can be less than
    /// requested.
    /// </summary>
    public int RemoveItems(List<ItemInfo> items)
    {
        int removedItemsAmount = 0;
        for (int i = 0; i < items.Count; i++)
        {
            removedItemsAmount += RemoveItemsFromInventory(items[i].Id, items[i].Amount);
        }

        return removedItemsAmount;
    }
    /// <summary>
    /// Converts each random value to an ItemInfo first, then removes the same way as the ItemInfo
    /// overload.
    /// </summary>
    public int RemoveItems(List<RandomValue> items)
    {
        int removedItemsAmount = 0;

        List<ItemInfo> itemInfos = new List<ItemInfo>();

        for(int i = 0; i < items.Count; i++)
        {
            itemInfos.Add(new ItemInfo(items[i]));
        }

        for (int i = 0; i < itemInfos.Count; i++)
        {
            removedItemsAmount += RemoveItemsFromInventory(itemInfos[i].Id, itemInfos[i].Amount);
        }

        return removedItemsAmount;
    }

    /// <summary>
    /// Takes up to amount units of the id and returns how many were taken. For rotting items it
    /// walks a new list sorted with the descending comparer, starting from its end. Otherwise it
    /// walks Items from the end, so removing stacks during the walk does not shift the indexes
    /// still to visit.
    /// </summary>
    public int RemoveItemsFromInventory(int id, int amount)
    {
        List<Item> items = Items;

        int result = 0;

        bool isItemRotting = StaticTagFinder.ItemDatabase.GetItemRefByItemID(id).IsChangeable;

        if (isItemRotting)
        {
            items = GetSortedItemListByRotTime(true);       
        }

        int j = items.Count;
        while (j-- > 0)
        {
            Item checkedItem = items[j];
            if (checkedItem.Id == id && amount > 0)
            {
                // A stack at least as large as the remaining need covers all of it, and an exact
                // match removes the stack. A smaller stack is removed whole and the rest is taken
                // from later stacks.
                if (checkedItem.Amount >= amount)
                {
                    RemoveSpecificItem(checkedItem, amount);
                    result += amount;
                    amount = 0;
                }
                else
                {
                    amount -= checkedItem.Amount;
                    result += checkedItem.Amount;
                    RemoveItemStack(checkedItem);
                }
            }
        }
        // An active inventory is redrawn at once. Owned backpacks also notify their equipment and
        // show their disabled slots.
        if (ActiveInventory)
        {
            if (Owner != null)
            {
                Owner.Equipment.ActiveInventoryContentMayChanged();
                ShowItemsInInventorySlots(true);
            }
            else
            {
                ShowItemsInInventorySlots(false);
            }
        }

        return result;
    }

    /// <summary>
    /// Goes through stacks in list order and collects those that are fully used. The stack that
    /// covers the rest of the amount is reduced in place and not collected. removedAmount returns
    /// the units taken.
    /// </summary>
    List<Item> GetListOfItemsToRemove(int id, int amount, out int removedAmount)
    {
        List<Item> result = new List<Item>();
        removedAmount = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            Item item = Items[i];
            if (item.Id == id)
            {
                int number = item.Amount - amount;
                Debug.Log($"Removing {amount} {LanguageManager.Translate(item.Name)}. Items left: {number * -1}");
                if (number < 0)
                {
                    removedAmount += item.Amount;
                    amount -= item.Amount;
                    result.Add(item);
                }
                else if (number == 0)
                {
                    removedAmount += item.Amount;
                    amount -= item.Amount;
                    result.Add(item);
                    break;
                }
                else if (number > 0)
                {
                    removedAmount += amount;
                    item.Amount -= amount;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Removes each listed stack from Items and raises the state event once per stack.
    /// </summary>
    void RemoveItems(List<Item> itemsToRemove)
    {
        for (int i = 0; i < itemsToRemove.Count; i++)
        {
            Items.Remove(itemsToRemove[i]);
            CallOnInventoryStateChanged();
        }
    }

    /// <summary>
    /// Clears inventory from items 
    /// </summary>
    public void ClearInventorySlots()
    {
        // Clears only the slot components. Items is left as it is.
        for (int i = 0; i < InventorySlots.Count; i++)
        {
            InventorySlots[i].ClearItemSlot();
        }
    }

    /// <summary>
    /// Checks if inventory have any item
    /// </summary>
    /// <returns></returns>
    public bool HasAnyItem()
    {
        // A null list, null entries and stacks with zero or negative Amount do not count as
        // holding an item.
        if (Items != null)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] != null && Items[i].Amount > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// True if any stack has the first id or one of the extra ids.
    /// </summary>
    public bool HaveAnyItemOfId(int id, params int[] ids)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == id)
            {
                return true;
            }
            else
            {
                for(int j = 0; j < ids.Length; j++)
                {
                    if (Items[i].Id == ids[j])
                        return true;
                }
            }
        }
        return false;
    }
    public bool HaveAnyItemWithComponent(ItemComponentType compType)
    {
        Item item;
        ItemComponentBase componentBase;
        return HaveAnyItemWithComponent(compType, out item, out componentBase);
    }
    public bool HaveAnyItemWithComponent(ItemComponentType compType, out Item item)
    {
        ItemComponentBase componentBase;
        return HaveAnyItemWithComponent(compType, out item, out componentBase);
    }
    /// <summary>
    /// Returns the first stack in list order that has the component, together with that component.
    /// Both out values are null when no stack has it.
    /// </summary>
    public bool HaveAnyItemWithComponent(ItemComponentType compType, out Item item, out ItemComponentBase componentBase)
    {      
        for (int i = 0; i < Items.Count; i++)
        {
            item = Items[i];
            if (item.HasComponent(compType, out componentBase))
            {                
                return true;
            }
        }
        item = null;
        componentBase = null;
        return false;
    }
    
    /// <summary>
    /// Counts this inventory plus any extra items the caller adds. A required amount of 0 or less
    /// returns true even with no stock.
    /// </summary>
    public bool HaveEnoughItemsOfId(int id, int amount, List<Item> additionalItemsToCount = null)
    {
        int result = 0;
        List<Item> _items = new List<Item>(Items);
        if (additionalItemsToCount != null)
        {
            _items.AddRange(additionalItemsToCount);
        }

        for (int i = 0; i < _items.Count; i++)
        {
            Item item = _items[i];
            if (item.Id == id)
            {
                result += item.Amount;
            }
        }        

        if (result >= amount)
        {
            return true;            
        }

        return false;
    }
    /// <summary>
    /// Collects stacks of the same id that are below their MaxStack. A changeable stack must also
    /// pass IsStackableWithAnotherChangeableItem against the given item.
    /// </summary>
    public List<Item> GetStackableItemsWith(Item givenItem)
    {
        List<Item> stackableItems = new List<Item>();

        for (int i = 0; i < Items.Count; i++)
        {
            Item checkedItem = Items[i];
            if (checkedItem.Id == givenItem.Id && checkedItem.Amount < checkedItem.MaxStack)
            {
                if (checkedItem.IsChangeable)
                {
                    if (givenItem.IsStackableWithAnotherChangeableItem(checkedItem))
                    {
                        stackableItems.Add(checkedItem);
                    }
                }
                else
                {
                    stackableItems.Add(checkedItem);
                }
            }
        }

        return stackableItems;
    }
    /// <summary>
    /// Same rules as GetStackableItemsWith, but it returns the first match or null.
    /// </summary>
    public Item GetFirstStackableItemWithGivenItem(Item givenItem)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            Item checkedItem = Items[i];
            if (checkedItem.Id == givenItem.Id && checkedItem.Amount < checkedItem.MaxStack)
            {
                if (checkedItem.IsChangeable)
                {
                    if (givenItem.IsStackableWithAnotherChangeableItem(checkedItem))
                    {
                        return checkedItem;
                    }
                }
                else
                {
                    return checkedItem;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// With includeFullStacks false, stacks that already reached MaxStack are skipped.
    /// </summary>
    public Item GetFirstItemOfID(int id, bool includeFullStacks = true)
    {
        Item result = null;
        if (includeFullStacks)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                result = Items[i];
                if (result.Id == id)
                {
                    return result;
                }
            }
        }
        else
        {
            for (int i = 0; i < Items.Count; i++)
            {
                result = Items[i];
                if (result.Id == id && result.Amount < result.MaxStack)
                {
                    return result;
                }
            }
        }
        
        return null;
        
    }
    /// <summary>
    /// A changeable item matches by IsStackableWithAnotherChangeableItem alone, with no id or
    /// fullness check here. Other items match by id. AddItem uses this list as its stacking
    /// candidates.
    /// </summary>
    public List<Item> GetAllItemsStakableWith(Item item)
    {
        List<Item> itemsStackableWithGivenItem = new List<Item>();
        for (int i = 0; i < Items.Count; i++)
        {
            Item checkedItem = Items[i];
            if (item.IsChangeable)
            {
                if (item.IsStackableWithAnotherChangeableItem(checkedItem))
                {
                    itemsStackableWithGivenItem.Add(checkedItem);
                }
            }
            else
            {
                if (item.Id == checkedItem.Id)
                {
                    itemsStackableWithGivenItem.Add(checkedItem);
                }
            }
        }
        return itemsStackableWithGivenItem;
    }
    public List<Item> GetAllItemsOfId(int id)
    {
        List<Item> itemsStackableWithGivenItem = new List<Item>();
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == id)
            {
                itemsStackableWithGivenItem.Add(Items[i]);
            }
        }
        return itemsStackableWithGivenItem;
    }
    /// <summary>
    /// Filters the given list rather than Items.
    /// </summary>
    public List<Item> GetAllItemsOfId(List<Item> items, int id)
    {
        List<Item> itemsStackableWithGivenItem = new List<Item>();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Id == id)
            {
                itemsStackableWithGivenItem.Add(items[i]);
            }
        }
        return itemsStackableWithGivenItem;
    }
    /// <summary>
    /// With checkOnlyMainComponent, only MainComponent is compared. Without it, any component
    /// counts. When includeDuplicates is false, only the first stack of each id is kept.
    /// </summary>
    public List<Item> GetAllItemsWithComponent(ItemComponentType itemType, bool includeDuplicates = true, bool checkOnlyMainComponent = false)
    {       
        List<Item> result = new List<Item>();
        for (int i = 0; i < Items.Count; i++)
        {
            if (checkOnlyMainComponent)
            {
                if (Items[i].MainComponent == itemType)
                {
                    if (includeDuplicates)
                        result.Add(Items[i]);
                    else if (!result.Exists(x => x.Id == Items[i].Id))
                    {
                        result.Add(Items[i]);
                    }
                }
                continue;
            }

            if (Items[i].HasComponent(itemType))
            {               
                if (includeDuplicates)
                    result.Add(Items[i]);
                else if (!result.Exists(x => x.Id == Items[i].Id))
                {
                    {
                        result.Add(Items[i]);
                    }
                }
            }            
        }

        return result;
    }
    /// <summary>
    /// Adds FeedValue once per food stack. The value is not multiplied by the stack's Amount.
    /// </summary>
    public float CountAllFoodValue()
    {
        float result = 0f;
        for (int i = 0; i < Items.Count; i++)
        {
            Item item = Items[i];
            ItemComponentBase itemCompBase;
            if (item.HasComponent(ItemComponentType.Food, out itemCompBase))
            {
                ItemComponentFood compFood = (ItemComponentFood)itemCompBase;
                result += compFood.FeedValue;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Sums amounts per id into the given dictionary, or into a new one when null is passed. The
    /// ItemInfo entries already in a passed dictionary are changed in place, which lets two
    /// inventories be totalled together.
    /// </summary>
    public Dictionary<int, ItemInfo> CountAllItems(Dictionary<int, ItemInfo> allItems = null)
    {
        if (allItems == null)
            allItems = new Dictionary<int, ItemInfo>();
        for (int i = 0; i < Items.Count; i++)
        {
            Item item = Items[i];
            if (allItems.ContainsKey(Items[i].Id))
            {
                allItems[item.Id].Amount += item.Amount;
            }
            else
            {
                ItemInfo info = new ItemInfo()
                {
                    Id = item.Id,
                    Amount = item.Amount,
                };
                allItems.Add(info.Id, info);
            }
        }

        return allItems;
    }

    /// <summary>
    /// Puts item into new stacks at the first free slot. The remainder goes back through item by
    /// reference. An amount above MaxStack stores one full stack and sends the rest through
    /// AddItem. For example, 25 with MaxStack 10 makes stacks of 10, 10 and 5 while slots remain.
    /// </summary>
    void AddNewItem(ref Item item, ref List<Item> editedItems)
    {
        Item newItem = new Item(item);
        if (newItem.Amount > 0)
        {
            if (newItem.Amount > newItem.MaxStack)
            {
                newItem.Amount = newItem.MaxStack;
                newItem.InInventory = this;
                newItem.Slot = GetFirstFreeSlot();
                Items.Add(newItem);
                editedItems.Add(Items[Items.Count - 1]);
                item.Amount -= newItem.MaxStack; 
                AddItem(ref item, ref editedItems);
            }
            else
            {
                newItem.InInventory = this;
                newItem.Slot = GetFirstFreeSlot();
                Items.Add(newItem);
                editedItems.Add(Items[Items.Count - 1]);
                item.Amount = 0;
            }          
        }
        // This runs even when nothing was added, because the animation and event do not depend on
        // the amount.
        RefreshInventoryWithImageScaleAnimation(newItem);
    }
    void RefreshInventoryWithImageScaleAnimation(Item item)
    {
        CallOnInventoryStateChanged();
        Refresh();
        // The scale animation is played only on slot lists that reach the new stack's slot, and
        // never for the common inventory.
        if (InventorySlots != null && InventorySlots.Count > item.Slot && ItemPlace != ItemContainer.CommonInventory)
        {
            InventorySlots[item.Slot].InitItemImageScaleUpAndDownAnimationOrReversed(0);
        }      
    }

    /// <summary>
    /// Moves amountToSplit from the stack into a new stack with the same rot time. For example,
    /// splitting 4 from 10 leaves 6 and adds a stack of 4. A split that would not empty the stack
    /// needs a free slot; if none is free, the method only logs a warning.
    /// </summary>
    public void SplitItem(Item item, int amountToSplit)
    {
        if (!HaveFreeSlot() && amountToSplit < item.Amount)
        {
            Debug.LogWarning("Can't split item. No free slots in inventory.");
            return;
        }
        item.Amount -= amountToSplit;
        // An emptied stack is removed with isSwapping set, because AddNewItem below raises the
        // event and redraws anyway.
        if (item.Amount <= 0)
            RemoveItemStack(item, true);
        Item newItem = null;
        newItem = StaticTagFinder.ItemDatabase.SpawnItemOfID(item.Id, amountToSplit, item.RotTime);
        List<Item> editedItems = new List<Item>();
        AddNewItem(ref newItem, ref editedItems);
    }
    /// <summary>
    /// Adds item to the inventory. Returns true if there is place in inventory
    /// </summary>
    /// <param name="oldItem"></param>
    /// <returns></returns>
    public bool AddItem(ref Item oldItem)
    {
        List<Item> editedItems = new List<Item>();
        return AddItem(ref oldItem, ref editedItems);
    }
    
    /// <summary>
    /// Adds item to the inventory. Returns true if there is place in inventory
    /// </summary>
    /// <param name="oldItem"></param>
    /// <returns></returns>
    public bool AddItem(ref Item oldItem, ref List<Item> editedItems)
    {       
        Item item = new Item(oldItem);        
        List<Item> stackableItems = null;
        if(item.IsChangeable)
        {            
            stackableItems = GetAllItemsStakableWith(item);
        }
        else
        {
            stackableItems = GetAllItemsOfId(item.Id);
        }
        if (stackableItems.Count > 0 && item.IsStackable)
        {
            for (int i = 0; i < stackableItems.Count; i++)
            {                
                if (stackableItems[i].Amount < item.MaxStack)
                {
                    int amountToFullStack = item.MaxStack - stackableItems[i].Amount;
                    // If the rest fits in this stack, all of it goes in, rot times are merged and
                    // the method returns.
                    if (item.Amount - amountToFullStack <= 0)
                    {
                        stackableItems[i].Amount += item.Amount;
                        editedItems.Add(stackableItems[i]);
                        oldItem.Amount = 0;
                        if (item.IsChangeable)
                        {
                            stackableItems[i].RotTime = StaticTagFinder.InventoryManager.CombineRotTimes(stackableItems[i], item);
                        }
                        Refresh();
                        CallOnInventoryStateChanged();
                        OnAmountChanged(stackableItems[i]);
                        return true;
                    }
                    else
                    {
                        stackableItems[i].Amount = item.MaxStack;
                        editedItems.Add(stackableItems[i]);
                        // The rot time is merged using only the portion that filled this stack,
                        // not the whole incoming amount.
                        if (item.IsChangeable)
                        {
                            Item tempItemWithAddedValues = new Item(item);
                            tempItemWithAddedValues.Amount = amountToFullStack;
                            stackableItems[i].RotTime = StaticTagFinder.InventoryManager.CombineRotTimes(stackableItems[i], tempItemWithAddedValues);
                        }
                        item.Amount -= amountToFullStack;
                        oldItem.Amount = item.Amount;
                        if (item.InInventory != null && item.InInventory.InventorySlots != null && item.InInventory.InventorySlots.Count > item.Slot)
                            item.InInventory.InventorySlots[item.Slot].RefreshSlot();
                        OnAmountChanged(item);
                        Refresh();
                    }
                }
            }

            // After stacking, oldItem.Amount holds what remains. If no slot is free, false is
            // returned with that remainder left in oldItem.
            if (HaveFreeSlot())
            {
                AddNewItem(ref oldItem, ref editedItems);
                return oldItem.Amount == 0;
            }
            else
            {
               
                return false;
            }
        }
        else
        {
            if (HaveFreeSlot())
            {
                AddNewItem(ref oldItem, ref editedItems);
                return oldItem.Amount == 0;
            }
            else
            { 
                return false;
            }
        }
    }


    /// <summary>
    /// Gets ID of the first free slot. If everything is ok, method gives ID of slot that is supposed to be free
    /// but if there is mess in inventory than it returns next free slot id that is in chain 
    /// </summary>
    /// <returns></returns>
    public int GetFirstFreeSlot()
    {
        int i = 0;
        if (Items.Count == 0 && Slots > 0)
            return 0;
        Items.Sort(delegate (Item x, Item y)  { return x.Slot - y.Slot; });
        for (; i < Slots; i++)
        {
            if (i >= Items.Count)
            {
                return i;
            }
            else
            {
                if (i != Items[i].Slot)
                {
                    return i;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Removes slots and leaves the staring amount
    /// </summary>
    public void RemoveInventorySlots()
    {
        for (int i = InventorySlots.Count - 1; i >= 0; i--)
        {
            if (i + 1 > Slots)
            {

                InventorySlots.Remove(InventorySlots[i]);
            }
        }
    }

    /// <summary>
    /// Returns amount of spaces for items with given id
    /// </summary>
    /// <returns></returns>
    public int GetItemAmountToFullStacks(int id)
    {
        int maxStack = StaticTagFinder.ItemDatabase.GetItemRefByItemID(id).MaxStack;
        int result = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == id)
                result += maxStack - Items[i].Amount;
        }
        result += (Slots - Items.Count) * maxStack;
        return result;
    }
    /// <summary>
    /// Room for empty capacity slots at the item's MaxStack, plus the gaps in compatible stacks
    /// that lie inside the capacity.
    /// </summary>
    public int GetFreePlaceAmountForItem(Item item)
    {        
        ItemInfo itemInfo = new ItemInfo()
        {
            Id = item.Id,
            Amount = item.Amount,
        };
        int result = 0;
        int itemsCount = GetItemsCountWithoutExcessingItemsOnBackpackDropped();
        if (itemsCount < Slots)
        {
            result += (Slots - itemsCount) * item.MaxStack; // inventory dont have all of the slots filled with stacks of max items
        }
        for (int i = 0; i < Items.Count; i++)
        {
            Item test = Items[i];
            if (test.Amount < test.MaxStack && test.Slot < Slots)
            {
                if (item.IsChangeable)
                {
                    if (item.IsStackableWithAnotherChangeableItem(test))
                    {
                        result += test.MaxStack - test.Amount;
                    }
                }
                else
                {
                    if (test.Id == item.Id)
                    {
                        result += test.MaxStack - test.Amount;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Counts the stacks whose Slot lies inside the capacity. Stacks kept above it are left out.
    /// </summary>
    int GetItemsCountWithoutExcessingItemsOnBackpackDropped()
    {
        int result = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Slot < Slots)
            {
                result++;
            }
        }
        return result;
    }
    /// <summary>
    /// Simulates placing each item in turn against a shrinking free-slot count; remaining stack
    /// space is reduced by earlier items in the list.
    /// </summary>
    public bool HavePlaceForItems(List<Item> items)
    {
        // Records, per existing stack, how much earlier items in the list have already used, so
        // two items cannot claim the same gap.
        Dictionary<Item, int> usedSpaceInStacks = new Dictionary<Item, int>();
        int freeSlots = GetFreeSlotsCount();      
        
        for (int i = 0; i < items.Count; i++)
        {
            Item item = items[i];            
            List<Item> stackableItems = GetStackableItemsWith(item);

            if (stackableItems.Count > 0)
            {
                int freeSpaceInStacks = 0;
                int amountToStack = item.Amount;
                for (int j = 0; j < stackableItems.Count; j++)
                {
                    Item stackableItem = stackableItems[j];
                    int usedSpace;
                    usedSpaceInStacks.TryGetValue(stackableItem, out usedSpace);
                    // Because earlier items only take up to the gap that is left, this never drops
                    // below zero. For example, a 7-stack with MaxStack 10 that earlier items used
                    // 2 of has a gap of 1.
                    int stackGap = stackableItem.MaxStack - stackableItem.Amount - usedSpace;
                    freeSpaceInStacks += stackGap;
                    int takenSpace = Mathf.Min(stackGap, amountToStack);
                    amountToStack -= takenSpace;
                    usedSpaceInStacks[stackableItem] = usedSpace + takenSpace;
                }
                if (freeSpaceInStacks >= 0)
                {
                    // Only the part that no existing gap can take needs new slots. For example,
                    // gaps of 3 and 4 with an amount of 10 leave 3, which needs one slot when
                    // MaxStack is 10.
                    if (item.Amount - freeSpaceInStacks > 0)
                    {
                        freeSlots -= HowManySlotsItemWillTake(item.Amount - freeSpaceInStacks, item.MaxStack);                        
                    }
                }
                else
                {
                    freeSlots -= HowManySlotsItemWillTake(item.Amount, item.MaxStack); 
                }
            }
            else
            {
                freeSlots -= HowManySlotsItemWillTake(item.Amount, item.MaxStack);
            }

            if (freeSlots < 0)
            {
                Debug.LogFormat("[TRADE] Free slots after moving items to your backpack: {0}", freeSlots);
                return false;
            }
        }
        Debug.LogFormat("[TRADE] Free slots after moving items to your backpack: {0}", freeSlots);
        return freeSlots >= 0;
    }

    /// <summary>
    /// Ceiling division: 25 units with MaxStack 10 give (24 / 10) + 1 = 3 slots, and 20 units give
    /// 2. An amount of 0 needs no slot.
    /// </summary>
    private int HowManySlotsItemWillTake(int itemAmount, int maxStack)
    {
        if (itemAmount == 0) return 0;
        if (maxStack == 1) return itemAmount;

        return (itemAmount - 1) / maxStack + 1;
    }

    /// <summary>
    /// With anyAmount, the check is made for a single unit instead of the whole stack.
    /// </summary>
    public bool HavePlaceForItem(Item item, bool anyAmount = false)
    {
        ItemInfo infoAboutItemToPlaceInInventory = new ItemInfo()
        {
            Id = item.Id,
            Amount = anyAmount ? 1 : item.Amount
        };

        return HavePlaceForItem(infoAboutItemToPlaceInInventory);
    }

    /// <summary>
    /// True at once for the common inventory or when a slot is free. Otherwise the current total of
    /// the id plus the incoming amount must fit into the existing stacks of the id. For example,
    /// with MaxStack 10 and stacks of 10 and 6, adding 3 gives 19, which is within 20; adding 5
    /// gives 21, which fails.
    /// </summary>
    public bool HavePlaceForItem(ItemInfo itemToPlaceInInventory)
    {
        if (ItemPlace == ItemContainer.CommonInventory || HaveFreeSlot())
        {
            return true;
        }
        int itemAmountInInventory = 0;
        int slotsWithItem = 0;
        int freeSpaceInSlotsToFillWithItem = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == itemToPlaceInInventory.Id)
            {
                slotsWithItem += 1;
                itemAmountInInventory += Items[i].Amount;
            }
        }
        int itemMaxStack = itemToPlaceInInventory.GetItemRefFromDB().MaxStack;
        if (itemAmountInInventory + itemToPlaceInInventory.Amount <= (itemMaxStack * slotsWithItem) + freeSpaceInSlotsToFillWithItem)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// True if a slot is free or, failing that, if some stack can take the id. A changeable stack
    /// qualifies when it is stackable with the database reference, and any other stack needs the
    /// same id and room below MaxStack.
    /// </summary>
    public bool HaveSlotForItemOfId(int id)
    {
        if (HaveFreeSlot())
        {
            return true;
        }
        else
        {
            //if inventory container is max one stack type type and inventory al least one slot, return false
            if (ItemPlace == ItemContainer.MaxOnePieceOfItem && Items.Count > 0)
            {
                return false;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                Item checkedItem = Items[i];
                if (checkedItem.IsChangeable)
                {
                    if (checkedItem.IsStackableWithAnotherChangeableItem(StaticTagFinder.ItemDatabase.GetItemRefByItemID(id)))
                    {
                        return true;
                    }
                }
                else
                {
                    if (checkedItem.Id == id && checkedItem.Amount < checkedItem.MaxStack)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// The new stack is added through AddItem(id, amount), so it starts with rot time -1 and is not
    /// given the old stack's rot time.
    /// </summary>
    public void ChangeItemToItemOfId(Item item, int id)
    {
        Debug.Log("Changing item to item of id " + id);
        RemoveItemStack(item);
        AddItem(id, item.Amount);
    }
    public bool HaveAnyItemOfType(ItemComponentType itemType)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].HasComponent(itemType))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each required amount is multiplied first, so an entry of 2 with a multiplier of 3 needs 6
    /// units.
    /// </summary>
    public bool HaveEveryItemFromList(List<ItemInfo> items, int amountMultiplier = 1, List<Item> additionalItemsToCount = null)
    {
        for (int i = 0; i < items.Count; i++)
        {
            ItemInfo component = items[i];
            if (!HaveEnoughItemsOfId(component.Id, component.Amount * amountMultiplier, additionalItemsToCount))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Totals of this inventory and the optional second one must equal each listed amount exactly.
    /// For example, needing 3 with 2 here and 1 there passes, while a total of 4 fails. Ids not in
    /// the list are ignored.
    /// </summary>
    public bool HaveExactlyEveryItemFromList(List<ItemInfo> items, Inventory additionalInventory = null)
    {
        Dictionary<int, ItemInfo> allItemsFromThisInventory = CountAllItems(null);
        if(additionalInventory != null)
        {
            allItemsFromThisInventory = additionalInventory.CountAllItems(allItemsFromThisInventory);
        }
        for (int i = 0; i < items.Count; i++)
        {            
            if (!allItemsFromThisInventory.ContainsKey(items[i].Id))
            {                
                return false;
            }
            else
            {
                int itemInInventoryAmount = allItemsFromThisInventory[items[i].Id].Amount;
                if (itemInInventoryAmount != items[i].Amount)
                {               
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Links every slot component back to this inventory so the slots know which inventory they
    /// show.
    /// </summary>
    public void AssignInventorySlots(List<InventorySlot> inventorySlots)
    {
        InventorySlots = inventorySlots;
        for (int i = 0; i < inventorySlots.Count; i++)
        {
            inventorySlots[i].InInventory = this;
        }
    }

	public void AssignSingleInventorySlot(InventorySlot inventorySlot)
    {
        List<InventorySlot> slots = new List<InventorySlot>() { inventorySlot };
        AssignInventorySlots(slots);
    }

    /// <summary>
    /// A stack with both Food and Drink components is added to both lists.
    /// </summary>
    public void FindConsumableItems(ref List<Item> food, ref List<Item> drinks)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].HasComponent(ItemComponentType.Food))
            {
                food.Add(Items[i]);
            }
            if (Items[i].HasComponent(ItemComponentType.Drink))
            {
                drinks.Add(Items[i]);
            }
        }
    }

    /// <summary>
    /// HealSickness is checked first, so a stack with both components goes only into medicines.
    /// </summary>
    public void FindHealingItems(ref List<Item> medicines, ref List<Item> bandages)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].HasComponent(ItemComponentType.HealSickness))
                medicines.Add(Items[i]);
            else if (Items[i].HasComponent(ItemComponentType.HealWounds))
                bandages.Add(Items[i]);
        }
    }
    /// <summary>
    /// Gathers every stack with the component and returns the last one in that list's order, or
    /// null when there are none.
    /// </summary>
    public Item GetMostValuableItemOfType(ItemComponentType itemType)
    {
        Item mostValuableItem = null;
        List<Item> items = GetAllItemsWithComponent(itemType, true, false);
        if (items != null)
        {
            if (items.Count > 0)
            {
                mostValuableItem = items[0];
                for (int i = 0; i < items.Count; i++)
                {
                    mostValuableItem = items[i];
                }
            }
        }
        return mostValuableItem;
    }

    /// <summary>
    /// Replaces all stacks with the saved data and redraws the slots. OnInventoryStateChanged is
    /// not raised here.
    /// </summary>
    public void LoadItems(List<ItemData> itemsData)
    {
        Items.Clear();
        for (int i = 0; i < itemsData.Count; i++)
        {
            LoadItem(itemsData[i]);
        }
        Refresh();
    }
    public void LoadItems(ItemData itemData)
    {
        Items.Clear();
        LoadItem(itemData);
        Refresh();
    }
    /// <summary>
    /// Spawns with rot time -1 and then overwrites the slot, rot time and expedition flag with the
    /// saved values. The stack is attached to this inventory.
    /// </summary>
    void LoadItem(ItemData itemData)
    {     
        Item newItem = StaticTagFinder.ItemDatabase.SpawnItemOfID(itemData.Id, itemData.Amount, -1f);
        newItem.Slot = itemData.Slot;
        newItem.RotTime = itemData.RotTime;
        newItem.GainedOnExpedition = itemData.GainedOnExpedition;
        newItem.InInventory = this;
        Items.Add(newItem);        
    }

    /// <summary>
    /// One ItemData per stack, in the current list order.
    /// </summary>
    public List<ItemData> SaveItems()
    {
        List<ItemData> itemsData = new List<ItemData>();
        for (int i = 0; i < Items.Count; i++)
        {
            itemsData.Add(Items[i].SaveItem());
        }
        return itemsData;
    }

    /// <summary>
    /// Sets IsInUse on every stack at once.
    /// </summary>
    public void SetAllItemsBlocked(bool state)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].IsInUse = state;
        }
    }

    /// <summary>
    /// Runs from the NightChoices mode callback and passes -960 to AddRotTime on each changeable
    /// stack. The list is walked from the end.
    /// </summary>
    void TryAddRotTimeToItems()
    {

        if (DisableFoodRotting)
            return;

        Item itemToCheck = null;
        bool rotten = false;
        List<int> inputIds = new List<int>();
        List<int> outputIds = new List<int>();

        int rotTimeToRemove = 960;

        for (int i = Items.Count - 1; i >= 0; i--)
        {
            itemToCheck = Items[i];
            if (itemToCheck.IsChangeable)
            {
                // The id is read before AddRotTime, so the recorded input is the id the item had
                // before the call. The output comes from ItemIdAfterChange.
                int id = itemToCheck.Id;
                if (itemToCheck.AddRotTime(-rotTimeToRemove))
                {
                    inputIds.Add(id);
                    outputIds.Add(itemToCheck.ItemIdAfterChange);
                    rotten = true;
                }
            }
        }
        // Listeners, the state event and the redraw run only when at least one stack reported a
        // change.
        if (rotten)
        {
            CallOnItemRotted(this, inputIds, outputIds);
            CallOnInventoryStateChanged();
            Refresh();
        }
    }

    /// <summary>
    /// The tooltip is hidden only when the item is no longer found in its inventory.
    /// </summary>
    void TryHideItemTooltipForItem(Item item)
    {
        if (!item.InventoryStillContainsThisItem())
        {
            UiManager.Instance.UiItemToolTip.HideItemTooltip();
        }
    }

    void ClearItemSlotsBackground()
    {
        for (int i = 0; i < InventorySlots.Count; i++)
        {
            InventorySlot inventorySlot = InventorySlots[i];
            if(inventorySlot != null)
            {
                inventorySlot.SetItemBackgroundOff();
            }            
        }
    }

    /// <summary>
    /// A backpack may become active only while the night choices window or the character backpack
    /// window is open, or during an expedition.
    /// </summary>
    private bool CanActivateBackpack()
    {
        InventoryManager invManager = StaticTagFinder.InventoryManager;

        bool isBackpackCharacterScreenOpen = StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.IsWindowOpen();

        if (StaticTagFinder.WindowsManager.UiWindowNightChoices.IsWindowOpen() || invManager.IsOnExpedition || isBackpackCharacterScreenOpen)
            return true;

        return false;
    }

    /// <summary>
    /// Re-evaluates each slot's blocked state from its own rule and skips null entries.
    /// </summary>
    public void RefreshSlotBlockedState()
    {
        for (int i = 0; i < InventorySlots.Count; i++)
        {
            InventorySlot inventorySlot = InventorySlots[i];
            if(inventorySlot != null)
            {
                inventorySlot.SetSlotBlocked(inventorySlot.ShouldSlotBeBlocked(), true);
            }
        }
    }

    /// <summary>
    /// Sorts ascending by Slot using the difference of the slot indexes.
    /// </summary>
    public void SortItemsBySlotNumber() 
    {
        Items.Sort(delegate (Item x, Item y) { return x.Slot - y.Slot; });
    }

    /// <summary>
    /// Sets every stack to 99 without checking MaxStack, and raises no event.
    /// </summary>
    public void AddAllItem()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].Amount = 99;
        }
    }

    /// <summary>
    /// In debug builds, pressing F1 calls AddAllItem on this inventory.
    /// </summary>
    private void OnGUI()
    {
        if (Debug.isDebugBuild && Input.anyKeyDown)
        {
            Event e = Event.current;

            if (e.isKey && e.keyCode == KeyCode.F1)
            {
                AddAllItem();
            }
        }
    }
}
