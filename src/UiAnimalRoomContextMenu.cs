/*
 * Shows a two-button context menu for an item, with one button to transfer a single unit and one
 * to transfer all. Init places the menu next to the item, rewires the button click handlers, and
 * enables or greys out both buttons according to CanGiveItem. It then marks the menu as wanting to
 * be active. Labels are translated once in Start, and Init overwrites them on every call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAnimalRoomContextMenu : UiContextMenuBase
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
        // ItemButtonsOffset is in canvas units, so it is multiplied by the canvas scaleFactor
        // before being added to the item's screen position; offset (20,0), scale 1.5 and item at
        // (100,200) give (130,200).
        transform.position = ItemButtonsOffset * UiManager.Instance.Canvas.scaleFactor + itemPosOnScreen;

        InventoryManager invManager = StaticTagFinder.InventoryManager;

        _item = item;

        // SetButtons clears old listeners before adding new ones, so calling Init many times still
        // leaves exactly one handler per button.
        SetButtons();

        // Both buttons share one state: enabled with white labels, or disabled with the
        // semi-transparent white from OtherConstants.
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

        // The flag is set before ChangeActivity is called, the same order ForceHide uses when
        // hiding.
        WantToBeActive = true;
        ChangeActivity();

        GiveOneText.text = "do okodowania UiAnimalRoomContextMenu";
        GiveAllText.text = "do okodowania UiAnimalRoomContextMenu";
    }

    private bool CanGiveItem()
    {
        return true;
    }

    /// <summary>
    /// Removing all listeners first matters because Init runs each time the menu opens for another
    /// item.
    /// </summary>
    protected override void SetButtons()
    {
        GiveOne.onClick.RemoveAllListeners();
        GiveAll.onClick.RemoveAllListeners();

        GiveOne.onClick.AddListener(TransferOneItem);
        GiveAll.onClick.AddListener(TransferAllItem);
    }

    private void TransferOneItem()
    {

    }

    private void TransferAllItem()
    {

    }
}
