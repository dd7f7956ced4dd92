/*
 * Shows one building resource cost by spawning an item with the cost's id and amount and placing
 * it in an inventory slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiBuildingSingleResourceCost : MonoBehaviour
{
    public InventorySlot InventorySlot;

    public void SetItem(ItemInfo itemToShow)
    {
        Item itemPlaceholder = StaticTagFinder.ItemDatabase.SpawnItemOfID(itemToShow.Id, itemToShow.Amount, -1f);
        InventorySlot.SetAndShowItem(itemPlaceholder, false);
    }
}
