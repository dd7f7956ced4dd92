/*
 * Shows the items of one ItemCategory as a grid of slots, five to a row. SetTab works out how many
 * rows the list needs, creates any rows that are missing, shows only the needed ones, and then
 * fills slots through ShowItemsInSlots. Rows and slots are pooled: they are created on demand and
 * later hidden, never destroyed. Each new slot is also added to the common inventory's shared slot
 * list, and its index there becomes the slot number for both the slot and its item. The animation
 * methods find slots by matching item Id.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiCommonInventoryTab : MonoBehaviour
{
    public UiCommonInventoryTabRow UiTabRowPrefab;
    public CommonInventorySlot SlotPrefab;
    public Transform TabRowHolder;

    /// <summary>
    /// Used both to count rows and to choose the parent row for slot i (i / 5).
    /// </summary>
    private const int _itemsInOneRow = 5;
    private List<Item> _items;

    /// <summary>
    /// These pools only grow; anything not needed for the current item list is hidden.
    /// </summary>
    private List<UiCommonInventoryTabRow> _uiCommonInventoryTabRows = new List<UiCommonInventoryTabRow>();
    private List<CommonInventorySlot> _uiSlots = new List<CommonInventorySlot>();

    public ItemCategory ItemCategory { get; private set; }

    public void HideTab()
    {
        gameObject.SetActive(false);
    }

    public void Init(ItemCategory itemCategory)
    {
        ItemCategory = itemCategory;
    }

    /// <summary>
    /// Plays the amount animation on every slot whose item has the same Id. For changeable items
    /// the slot item must also be stackable with the given one, so a same-Id stack in a different
    /// state is left alone.
    /// </summary>
    public void TryToPlayChangeAmountAnimationForItem(Item itemToRefresh)
    {
        for (int i = 0; i < _uiSlots.Count; i++)
        {
            CommonInventorySlot slot = _uiSlots[i];

            if(slot.CurrentItem != null && slot.CurrentItem.Id == itemToRefresh.Id)
            {
                if (slot.CurrentItem.IsChangeable)
                {
                    if(slot.CurrentItem.IsStackableWithAnotherChangeableItem(itemToRefresh))
                    {
                        slot.InitAmountAnimation();

                    }

                }
                else
                {
                    slot.InitAmountAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Starts the image scale animation on the first matching slot and returns it, or returns null.
    /// A changeable item that can't stack hits continue, so the search goes on to a later slot with
    /// the same Id.
    /// </summary>
    public CommonInventorySlot TryToPlayImageScaleAnimationForItem(Item itemToRefresh)
    {
        for (int i = 0; i < _uiSlots.Count; i++)
        {
            CommonInventorySlot slot = _uiSlots[i];

            if (slot.CurrentItem != null && slot.CurrentItem.Id == itemToRefresh.Id)
            {
                if (slot.CurrentItem.IsChangeable)
                {
                    if (slot.CurrentItem.IsStackableWithAnotherChangeableItem(itemToRefresh))
                    {
                        slot.InitItemImageScaleUpAndDownAnimationOrReversed(0);
                        return slot;
                    }

                    continue;
                }
                else
                {                    
                    slot.InitItemImageScaleUpAndDownAnimationOrReversed(0);
                    return slot;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Runs on every pooled slot, hidden ones included, stopping the amount animation and snapping
    /// the image back to its small scale.
    /// </summary>
    public void ClearAnimationCoroutinesForAllSlots()
    {
        for (int i = 0; i < _uiSlots.Count; i++)
        {
            CommonInventorySlot slot = _uiSlots[i];

            slot.TryStopScaleAmountAnimation();
            slot.ScaleImageDownInstantly();
        }
    }

    public void SetTab(List<Item> items)
    {
        _items = items;

        // An empty or null list hides the whole tab before any rows are touched, but _items has
        // already been replaced.
        if (_items == null || _items.Count == 0)
        {            
            gameObject.SetActive(false);
            return;
        }

        // Ceiling division: 12 items give 12/5+1 = 3 rows, and 12 % 5 is 2 so it stays 3; 10 items
        // give 3, but 10 % 5 is 0 so it drops to 2.
        int requiredRowsAmount = _items.Count / _itemsInOneRow + 1;

        if (_items.Count % _itemsInOneRow == 0)
            requiredRowsAmount--;

        // Rows are only ever added here; when fewer are needed, the extras are hidden by the loop
        // below.
        if (requiredRowsAmount > _uiCommonInventoryTabRows.Count)
        {
            int amountOfMissingRows = requiredRowsAmount - _uiCommonInventoryTabRows.Count;

            for (int i = 0; i < amountOfMissingRows; i++)
            {
                UiCommonInventoryTabRow row = Instantiate(UiTabRowPrefab, TabRowHolder);
                _uiCommonInventoryTabRows.Add(row);

                // Only the very first row this tab ever creates shows the category icon, so the
                // icon sits at the top of the grid.
                if (_uiCommonInventoryTabRows.IndexOf(row) == 0)
                {
                    row.CategoryIconSetActive(true);
                    row.SetIcon(ItemCategory);
                }
                else
                {
                    row.CategoryIconSetActive(false);
                }
            }
        }

        for (int i = 0; i < _uiCommonInventoryTabRows.Count; i++)
        {
            // Rows with index below the required count are shown: with 4 pooled rows and 2
            // required, rows 0 and 1 show and rows 2 and 3 hide.
            if (i + 1 <= requiredRowsAmount)
            {
                _uiCommonInventoryTabRows[i].gameObject.SetActive(true);
                continue;
            }

            _uiCommonInventoryTabRows[i].gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
        ShowItemsInSlots();
    }


    /// <summary>
    /// Counts all pooled rows, including those hidden by SetTab.
    /// </summary>
    public int GetTabRowsCount()
    {
        return _uiCommonInventoryTabRows.Count;
    }

    /// <summary>
    /// Item i always goes to slot i. A new slot is parented to row i / 5, so item 7 lands in row 1;
    /// SetTab has already made enough rows for this.
    /// </summary>
    private void ShowItemsInSlots()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            CommonInventorySlot slot;

            Item item = _items[i];

            if (_uiSlots.Count <= i)
            {
                slot = Instantiate(SlotPrefab, _uiCommonInventoryTabRows[i / _itemsInOneRow].SlotsHolder);
                // InInventory is set only when a slot is created, not when a pooled slot is
                // reused.
                slot.InInventory = item.InInventory;
                _uiSlots.Add(slot);
            }
            else
            {
                slot = _uiSlots[i];

                slot.ShowSlot();
            }

            int slotNumber;

            // A slot joins the shared slot list only once. Its index at that moment (the list
            // count before Add) becomes its permanent slot number.
            if (StaticTagFinder.CommonInventory.Inventory.InventorySlots.Contains(slot))
            {
                slotNumber = slot.Slot;
            }
            else
            {
                slotNumber = StaticTagFinder.CommonInventory.Inventory.InventorySlots.Count;
                StaticTagFinder.CommonInventory.Inventory.InventorySlots.Add(slot);
            }

            slot.Slot = slotNumber;
            // The item's Slot is kept equal to the slot's number; UiContextMenuBase.Hide compares
            // it with the slot under the mouse.
            item.Slot = slotNumber;

            // An inactive slot still gets a number, but its item is not displayed.
            if (!slot.Inactive)
            {
                slot.SetAndShowItem(item);
            }

            slot.SetSlotBlocked(slot.ShouldSlotBeBlocked(), true);
        }

        // Surplus pooled slots past the item count are cleared and hidden, from the end backwards.
        // They stay in the shared slot list with their numbers.
        if (_uiSlots.Count > _items.Count)
        {
            for (int i = _uiSlots.Count - 1; i >= _items.Count; i--)
            {
                _uiSlots[i].ClearItemSlot();
                _uiSlots[i].HideSlot();
            }
        }
    }
}
