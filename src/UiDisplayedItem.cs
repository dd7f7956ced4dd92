/*
 * Displays an item requirement: the item icon, an amount text and, when OldMechanic is set, a
 * background tinted by whether the current inventory has enough. Owned and required counts are
 * cached so HaveEnoughIngredients and HaveEnoughAmountForMoreItems can answer without querying the
 * inventory again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDisplayedItem : MonoBehaviour
{
    public Text Amount;
    public bool OldMechanic;

    public Color Blocked;
    public Color NotBlocked;
    public Color PartialColor;

    public InventorySlot InventorySlot;
    public Image CountBgImage;

    int _amount;
    int _haveAmount;

    public int ItemId { get; private set; }

    public void SetItem(ItemInfo itemInfo, bool setBlockedColor = true) {
        // A null item hides the whole element instead of showing an empty slot.
        if (itemInfo != null) {
            _amount = itemInfo.Amount;
            ItemId = itemInfo.Id;
            Inventory inventory = Inventory.GetCommonInventoryMatchingGameMode;
            InventorySlot.SetAndShowItem(itemInfo.GetItemRefFromDB());
            _haveAmount = inventory.GetAmountOfItemsWithId(itemInfo.Id);

            if(setBlockedColor) {
                // With setBlockedColor the text is owned/required, e.g. "3/5"; otherwise only the
                // required amount, e.g. "5".
                Amount.text = string.Format("{0}/{1}", _haveAmount, _amount);
            } else {
                Amount.text = _amount.ToString();
            }

            SetPanelColor(inventory);
            gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);
        }
    }

    private void SetPanelColor(Inventory inventory) {
        // The tint changes only when OldMechanic is set; otherwise the background keeps its
        // colour.
        if (OldMechanic) {
            CountBgImage.color = inventory.HaveEnoughItemsOfId(ItemId, _amount) ? NotBlocked : Blocked;
        }
    }

    public void SetItemPartialColor() {

    }

    public void SetIngredientCount(int amount, Inventory inventory) {
        _haveAmount = inventory.GetAmountOfItemsWithId(ItemId);
        _amount = amount;
        SetPanelColor(inventory);
        // Here the text lists the required amount first, then the owned amount, e.g. "5/3" for 5
        // needed with 3 held.
        Amount.text = string.Format("{0}/{1}", _amount, _haveAmount);
    }

    public bool HaveEnoughIngredients() {
        // Uses cached counts, which change only on SetItem or SetIngredientCount.
        return _amount <= _haveAmount;
    }

    public bool HaveEnoughAmountForMoreItems(int itemPrice) {
        return _amount + itemPrice <= _haveAmount;
    }
}
