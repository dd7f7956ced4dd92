/*
 * One clickable alternative in an ingredient dropdown. Init spawns an item of the option's id for
 * the slot icon and tooltip, and RefreshSelectedAmount shows the enabled or disabled button by
 * whether the shared inventory holds the required amount. Hover state is exposed for the selector
 * and drives the item tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiIngredientSelectButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public InventorySlot InventorySlot;
    public Button EnabledButton;
    public Button DisabledButton;

    Item _item;
    UiCraftingIngredientSelector _controller;

    public bool IsPointerOver {
        get; private set;
    }

    public void Init(ItemInfo item, int selectedAmount, UiCraftingIngredientSelector controller) {
        _controller = controller;

        // A fresh item instance is spawned for display; its Amount is then overwritten by
        // RefreshSelectedAmount.
        Item spawnedItem = StaticTagFinder.ItemDatabase.SpawnItemOfID(item.Id, 1);
        InventorySlot.SetAndShowItem(spawnedItem);
        _item = spawnedItem;

        RefreshSelectedAmount(selectedAmount);
    }

    public void SelectIngredientClick() {
        _controller.SelectIngredient(_item.Id);
    }

    public void RefreshSelectedAmount(int selectedAmount) {
        _item.Amount = selectedAmount;
        int inventoryAmount = StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithId(_item.Id);
        // Example: 4 required and 3 in the common inventory gives false, showing the disabled
        // button.
        bool enoughInInventory = selectedAmount <= inventoryAmount;

        EnabledButton.gameObject.SetActive(enoughInInventory);
        DisabledButton.gameObject.SetActive(!enoughInInventory);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        IsPointerOver = true;
        UiManager.Instance.UiItemToolTip.ShowItemTooltip(_item, false);
    }

    public void OnPointerExit(PointerEventData eventData) {
        IsPointerOver = false;
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
    }
}
