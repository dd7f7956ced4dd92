/*
 * Window that lists the materials a repair costs and lets the player confirm it. Init builds the
 * label from the missing health percentage and fills reusable item slots with the total cost. It
 * checks each item against the common inventory to enable the repair button, rewires the buttons
 * and opens the window. Confirming sends the selected character to work on the repair object and
 * closes the window.
 */
using Elvivia.Windows;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiWindowRepair : UiBaseWindow
{
    [Header("Images")]
    public Image RepairImage;

    [Header("Buttons")]
    public Button RepairButton;
    public Button CancelButton;
    public Button CloseButton;

    [Header("Labels")]
    public Text RepairText;
    public Text RepairButtonText;
    public Text CancelText;

    [Header("Holders")]
    public Transform ItemSlotsHolder;

    [Header("Prefabs")]
    public InventorySlot ItemSlotPrefab;

    [Header("Colors")]
    public Color InteractableColor;
    public Color NotInteractableColor;

    private RepairObject _repairObject;
    private List<UiDisplayedItem> _uiItems = new List<UiDisplayedItem>();

    public void Init(Character character, RepairObject repairObject)
    {
        List<ItemInfo> itemsToReapir = ((RepairComponentData)repairObject.ComponentData).GetTotalCost();
        float percent = repairObject.MissingHealthInPercent;
        // The fraction is truncated to a whole percent, for example 0.375 gives 37, which replaces
        // "#" in the translated text.
        RepairText.text = LanguageManager.Translate("GuiRepairXFor")
                          .Replace("#",((int)(percent*100)).ToString());

        RepairButtonText.text = LanguageManager.Translate("GuiRepair");
        CancelText.text = LanguageManager.Translate("GuiCancel");
        _repairObject = repairObject;
        // The character is kept so the button handlers close the window for the same character.
        dgo = character;

        var commonInventory = StaticTagFinder.CommonInventory.Inventory;

        //Init window
        if (_uiItems.Count == 0)
        {

            // Six slots are created on the first Init and reused later, so a cost list must have
            // no more than six entries.
            var slots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(6, null, ItemSlotsHolder, ItemSlotPrefab, false, true);
            for (int i = 0; i < slots.Count; i++)
            {
                _uiItems.Add(slots[i].UiDisplayedItem);
            }
        }

        // Hides the surplus slots from the end. With 6 slots and 4 cost items, index drops to 5
        // and then 4, hiding both; the check 4 > 4 fails, so slots 0 to 3 stay for the loop below.
        var index = _uiItems.Count;
        while (index-- > itemsToReapir.Count)
        {
            _uiItems[index].gameObject.SetActive(false);
        }

        bool haveEnoughItems = true;

        for (int i = 0; i < itemsToReapir.Count; i++)
        {
            _uiItems[i].gameObject.SetActive(true);

            _uiItems[i].SetItem(itemsToReapir[i]);

            // Any single shortfall disables repair, but every cost item is still shown.
            if (!commonInventory.HaveEnoughItemsOfId(itemsToReapir[i].Id,
                                                     itemsToReapir[i].Amount))
            {
                haveEnoughItems = false;
            }
        }

        SetButtonInteractable(haveEnoughItems);

        SetButtonListeners();

        OpenWindow(character);
    }

    private void SetButtonListeners()
    {
        // Clearing first stops a repeated Init from stacking handlers.
        CancelButton.onClick.RemoveAllListeners();
        CloseButton.onClick.RemoveAllListeners();
        RepairButton.onClick.RemoveAllListeners();

        CancelButton.onClick.AddListener(() =>
        {
            CloseWindow(dgo);
        });

        CloseButton.onClick.AddListener(() =>
        {
            CloseWindow(dgo);
        });

        RepairButton.onClick.AddListener(() =>
        {
            // The character is sent to work before the window closes.
            _repairObject.SendSelectedCharacterToWork();
            CloseWindow(dgo);
        });
    }

    public void HideWindow()
    {
        WantToBeActive = false;
        ChangeActivity();
    }

    /// <summary>
    /// Hides the window through ChangeActivity directly, without going through CloseWindow.
    /// </summary>
    public void RepairClick()
    {
        WantToBeActive = false;
        ChangeActivity();

        _repairObject.SendSelectedCharacterToWork();
    }

    private void SetButtonInteractable(bool haveEnoughItems)
    {
        // Tints the image and sets the button state together, so the look matches whether the
        // player can afford the repair.
        if (haveEnoughItems)
        {
            RepairImage.color = InteractableColor;
            RepairButton.interactable = true;
        }
        else
        {
            RepairImage.color = NotInteractableColor;
            RepairButton.interactable = false;
        }
    }

    /// <summary>
    /// Opening and closing both set WantToBeActive and let ChangeActivity apply it.
    /// </summary>
    protected override void CloseThisWindow(Character character)
    {
        WantToBeActive = false;
        ChangeActivity();
    }

    protected override void OpenThisWindow(Character Character)
    {
        WantToBeActive = true;
        ChangeActivity();
    }

    protected override void RefreshThisWindow()
    {

    }
} 
