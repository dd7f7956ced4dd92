/*
 * Two-button menu for giving one unit or a whole stack of an item during trade. Init positions the
 * menu, rebinds the buttons and enables them only while trade is active; each click moves the item
 * to the next active inventory. The labels are translated once in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;

//Shows a context menu on spacific position over screen
public class UiTransferItemsContextMenu : UiContextMenuBase
{
    public Button GiveOne;
    public Text GiveOneText;
    public Button GiveAll;
    public Text GiveAllText;

    private void Start()
    {
        GiveOneText.text = LanguageManager.Translate("GuiItemContextMenuTransferOne");
        GiveAllText.text = LanguageManager.Translate("GuiItemContextMenuTransferAll");
    }

    public override void Init(Item item, Vector2 itemPosOnScreen)
    {
        // The offset is scaled by the canvas and added to the item's screen position; unlike the
        // item menu, no menu height is added.
        transform.position = ItemButtonsOffset * UiManager.Instance.Canvas.scaleFactor + itemPosOnScreen;

        _item = item;
        SetButtons();

        if (CanGiveItem())
        {
            GiveOne.interactable = true;
            GiveAll.interactable = true;
            GiveOneText.color = Color.white;
            GiveAllText.color = Color.white;
        }
        else
        {
            GiveOne.interactable = false;
            GiveAll.interactable = false;
            GiveOneText.color = OtherConstants.ContextTransparentWhite;
            GiveAllText.color = OtherConstants.ContextTransparentWhite;
        }

        WantToBeActive = true;
        ChangeActivity();
    }


    private bool CanGiveItem()
    {
        return StaticTagFinder.InventoryManager.IsTradeActive;
    }

    /// <summary>
    /// Listeners are cleared first, so repeated Init calls leave one handler per button.
    /// </summary>
    protected override void SetButtons()
    {
        GiveOne.onClick.RemoveAllListeners();
        GiveAll.onClick.RemoveAllListeners();

        GiveOne.onClick.AddListener(TransferOneItem);
        GiveAll.onClick.AddListener(TransferAllItem);
    }

    /// <summary>
    /// Trade is checked again at click time because it may have ended after the menu opened.
    /// </summary>
    private void TransferOneItem()
    {
        if (StaticTagFinder.InventoryManager.IsTradeActive)
        {
            StaticTagFinder.InventoryManager.MoveItemStackToNextActiveInventory(_item, false);
        }
    }

    private void TransferAllItem()
    {
        if (StaticTagFinder.InventoryManager.IsTradeActive)
        {
            StaticTagFinder.InventoryManager.MoveItemStackToNextActiveInventory(_item, true);
        }
    }
}
