/*
 * Builds the right-click menu for an inventory item. Init records the item and the inventory it
 * sits in, and creates the seven buttons once through SetButtons. It then decides for each button
 * whether it is shown and whether it can be clicked, using the ButtonState checks against the
 * item's container, the game mode and open windows. Items in trade containers get the two transfer
 * buttons in place of the regular actions. The menu height is summed from the buttons left active
 * and used to place the menu relative to the item. The take, equip, drop and use handlers close
 * the menu instead of acting if the item has moved since it opened.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiItemContextMenu : UiContextMenuBase
{
    public RectTransform NameTextHolder;
    public TextMeshProUGUI ItemNameText;

    public UiItemContextMenuButton UiItemContextMenuButtonPrefab;
    public Transform ButtonsHolder;            //Holder for instantiating buttons

    /// <summary>
    /// Every button in creation order. CalculateMenuHeight counts the active ones here, so a new
    /// button must be added to this list to be measured.
    /// </summary>
    private List<UiItemContextMenuButton> _allButtons = new List<UiItemContextMenuButton>();

    private UiItemContextMenuButton _takButton;
    private UiItemContextMenuButton _equipOrUnequipButton;
    private UiItemContextMenuButton _useButton;
    private UiItemContextMenuButton _splitOrEmptyButton;
    private UiItemContextMenuButton _dropButton;
    private UiItemContextMenuButton _transferOneButton;
    private UiItemContextMenuButton _transferAllButton;
    /// <summary>
    /// Set once SetButtons has created the buttons, so reopening the menu reuses them instead of
    /// instantiating more.
    /// </summary>
    private bool _buttonsInstantiated;

    /// <summary>
    /// Chosen in Init: true when the equip/unequip button should equip, false when it should
    /// unequip. It is left as it was when the button is disabled, and EquipOrUnEquip reads it on
    /// click.
    /// </summary>
    private bool _equip;
    /// <summary>
    /// Set in Init together with the split/empty label; SplitOrEmptyItem splits only while it is
    /// false.
    /// </summary>
    private bool _empty;

    /// <summary>
    /// Inventory holding the item when the menu opened. The take, equip, drop and use handlers
    /// compare it with the item's current inventory and hide the menu instead of acting when the
    /// two differ.
    /// </summary>
    private Inventory _startInventory;

    /// <summary>
    /// Returns false when there is no item or the item is in no inventory, so it can be called
    /// before any container check.
    /// </summary>
    private bool IsItemInAnimalRoom()
    {
        if (_item == null || _item.InInventory == null)
        {
            return false;
        }
        else
        {
            return _item.InInventory.ItemPlace == ItemContainer.AnimalRoom;
        }
    }

    /// <summary>
    /// True only for the three trade containers. Init uses it to hide the regular actions and show
    /// the transfer buttons instead.
    /// </summary>
    private bool IsTransferable()
    {
        if (_item == null || _item.InInventory == null)
        {
            return false;
        }
        else
        {
            var itemPlace = _item.InInventory.ItemPlace;
            return itemPlace == ItemContainer.TradePlayerOffer
                   || itemPlace == ItemContainer.TraderOffer
                   || itemPlace == ItemContainer.TraderStack;
        }
    }

    /// <summary>
    /// Order matters here. _item must be set before SetButtons and IsTransferable run, and every
    /// show/hide call must come before CalculateMenuHeight, which counts only buttons whose
    /// IsActive is true.
    /// </summary>
    public override void Init(Item item, Vector2 itemPosOnScreen)
    {
        UiManager.Instance.UiItemToolTip.HideItemTooltip();

        ItemNameText.text = LanguageManager.Translate(item.Name);

        _startInventory = item.InInventory;
        _item = item;
        SetButtons();

        var doItemHaveTransfer = IsTransferable();

        SetButtonInteractable(_takButton, CanTakeItem(item), "GuiItemContextMenuTake");
        // Take is shown only outside the common inventory and ownerless inventories, and never for
        // trade items. It is clickable only when an active inventory has room and the item is not
        // in Ammo, WaterSkin or Hand.
        SetButtonHidden(_takButton, !IsTakeOptionAvailable(item) || doItemHaveTransfer);


        var equippingAvailable = IsEquippingAvailable();

        SetButtonHidden(_equipOrUnequipButton, !equippingAvailable || doItemHaveTransfer);

        // When neither equipping nor unequipping is possible, the button stays visible but
        // disabled. It is labelled Unequip if the item is in an equipment container and Equip
        // otherwise.
        if (equippingAvailable)
        {
            if (CanEquipItem(item))
            {
                SetButtonInteractable(_equipOrUnequipButton, true, "GuiItemContextMenuEquip");
                _equip = true;
            }
            else if (CanUnequipItem(item))
            {
                SetButtonInteractable(_equipOrUnequipButton, true, "GuiItemContextMenuUnequip");
                _equip = false;
            }
            else
            {
                SetButtonInteractable(
                    _equipOrUnequipButton,
                    false,
                    IsInEquipment(item) ? "GuiItemContextMenuUnequip" : "GuiItemContextMenuEquip");
            }
        }

        var canBeUsed = item.IsUsable();

        SetButtonHidden(_useButton, !canBeUsed || doItemHaveTransfer);
        // Use is hidden for items that are not usable; for usable ones CanUseItem decides whether
        // it can be clicked.
        if (canBeUsed)
        {
            var canUseItem = CanUseItem(item);
            SetButtonInteractable(_useButton, canUseItem, "GuiItemContextMenuUse");
        }


        var splitOrEmptyAvailable = IsSplitOrEmptyOptionAvailable(item);

        SetButtonHidden(_splitOrEmptyButton, !splitOrEmptyAvailable || doItemHaveTransfer);
        // Split is tried before Empty; if neither applies, the button shows a disabled Split.
        if (splitOrEmptyAvailable)
        {
            if (CanSplitItem(item))
            {
                _empty = false;
                SetButtonInteractable(_splitOrEmptyButton, true, "GuiItemContextMenuSplit");
            }
            else if (CanEmptyItem(item))
            {
                _empty = true;
                SetButtonInteractable(_splitOrEmptyButton, true, "GuiItemContextMenuEmpty");
            }
            else
            {
                SetButtonInteractable(_splitOrEmptyButton, false, "GuiItemContextMenuSplit");
            }
        }

        if (CanDropItem(item))
        {
            SetButtonInteractable(_dropButton, true, "GuiItemContextMenuDrop");
        }
        else
        {
            SetButtonInteractable(_dropButton, false, "GuiItemContextMenuDrop");
        }

        // Drop is hidden for trade items, while Transfer one shows only for them. Transfer all
        // also needs more than one unit, so a stack of 1 shows only Transfer one.
        SetButtonHidden(_dropButton, doItemHaveTransfer);
        SetButtonHidden(_transferOneButton, !doItemHaveTransfer);
        SetButtonHidden(_transferAllButton, !doItemHaveTransfer || _item.Amount <= 1);


        // The offset and height are in canvas units, so they are scaled before the screen position
        // is added. Example: offset (10, -5), height 105, scale 2 and item at (400, 300) give (10,
        // 100) * 2 + (400, 300) = (420, 500).
        transform.position =
            (ItemButtonsOffset + new Vector2(0, CalculateMenuHeight()))
            * UiManager.Instance.Canvas.scaleFactor
            + itemPosOnScreen;

        WantToBeActive = true;
        ChangeActivity();

        // The layout is rebuilt at once, so shown and hidden buttons are arranged this frame
        // instead of at the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    /// <summary>
    /// Equipping is offered only when all three hold: the item has an InHand component, the game is
    /// in SCAVENGE mode, and the item lies in the Backpack container.
    /// </summary>
    private bool IsEquippingAvailable()
    {
        var itemHaveHandComponent = _item.HasComponent(ItemComponentType.InHand);
        var scavengeMode = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE);
        var inCorpseInventory = _item.InInventory != null && _item.InInventory.ItemPlace == ItemContainer.Backpack;
        return itemHaveHandComponent && scavengeMode && inCorpseInventory;
    }

    /// <summary>
    /// Adds one take-button height per active button to the name header, assuming all buttons share
    /// that height. For example, a header of 30 and three active buttons of 25 give 105.
    /// </summary>
    private float CalculateMenuHeight()
    {
        float height = NameTextHolder.GetHeight();
        var buttonHeight = ((RectTransform)_takButton.transform).GetHeight();
        for (int i = 0; i < _allButtons.Count; i++)
        {
            if (_allButtons[i].IsActive)
            {
                height += buttonHeight;
            }
        }

        return height;
    }

    /// <summary>
    /// Assumes the item has an inventory. Take is offered only when that inventory is not the
    /// common one and has no owner.
    /// </summary>
    private bool IsTakeOptionAvailable(Item item)
    {
        var itemIsInCommonInventory = item.InInventory.ItemPlace == ItemContainer.CommonInventory;
        var itemIsInnventoryWithOwner = item.InInventory.Owner != null;
        return !itemIsInCommonInventory && !itemIsInnventoryWithOwner;
    }

    /// <summary>
    /// Split/empty is offered anywhere except the common inventory and equipment slots.
    /// </summary>
    private bool IsSplitOrEmptyOptionAvailable(Item item)
    {
        var itemIsInCommonInventory = item.InInventory.ItemPlace == ItemContainer.CommonInventory;
        var itemIsInEquipment = item.IsInEquipmentSlot();
        return itemIsInCommonInventory || itemIsInEquipment ? false : true;
    }

    private bool CanEmptyItem(Item item)
    {
        return false;
    }

    /// <summary>
    /// state means hidden, so it is inverted before SetActive, which also updates the button's
    /// IsActive flag.
    /// </summary>
    private void SetButtonHidden(UiItemContextMenuButton button, bool state)
    {
        button.SetActive(!state);
    }

    /// <summary>
    /// The label is translated again each time because the same button carries different texts
    /// between openings, such as Equip and Unequip. OverrideTextAlpha runs after the colour is
    /// assigned.
    /// </summary>
    private void SetButtonInteractable(UiItemContextMenuButton button, bool state, string textToDisplay)
    {
        button.Button.interactable = state;

        if (state)
            button.Text.color = Color.white;
        else
            button.Text.color = OtherConstants.ContextTransparentWhite;

        button.Text.text = LanguageManager.Translate(textToDisplay);
        OverrideTextAlpha(button.Text);
    }

    #region ButtonState

    /// <summary>
    /// Needs an open active inventory with room for the item, and the item must not be in Ammo,
    /// WaterSkin or Hand.
    /// </summary>
    private bool CanTakeItem(Item item)
    {
        var activeInventory = StaticTagFinder.InventoryManager.GetActiveInventory();
        bool otherInventoryIsOpenAndHavePlace =
            activeInventory != null && activeInventory.HavePlaceForItem(item, false);
        return !IsInEquipment(item) && otherInventoryIsOpenAndHavePlace;
    }

    /// <summary>
    /// Ammo, WaterSkin and Hand count as equipment; any other place returns false.
    /// </summary>
    private bool IsInEquipment(Item item)
    {
        var itemPlace = item.InInventory.ItemPlace;
        return itemPlace == ItemContainer.Ammo
               || itemPlace == ItemContainer.WaterSkin
               || itemPlace == ItemContainer.Hand;
    }

    /// <summary>
    /// Outside SCAVENGE mode equipping is refused before the selected character is consulted; in
    /// that mode the character's equipment decides.
    /// </summary>
    private bool CanEquipItem(Item item)
    {
        if (!StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            return false;
        }

        var character = StaticTagFinder.UnitsManager.SelectedCharacter;
        return character.Equipment.CanEquipItem(item);
    }

    /// <summary>
    /// Only items in an equipment slot can be unequipped. In Scavenge and NightChoices the target
    /// inventory must have room.
    /// </summary>
    private bool CanUnequipItem(Item item)
    {
        if (!item.IsInEquipmentSlot())
        {
            return false;
        }

        bool canPlaceItemInBackpack = false;
        if (StaticTagFinder.GameModeManager.ActualMode == GameMode.Scavenge)
        {
            canPlaceItemInBackpack =
                StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.Backpack.HavePlaceForItem(item, false);
        }
        else if (StaticTagFinder.GameModeManager.ActualMode == GameMode.NightChoices)
        {
            canPlaceItemInBackpack = StaticTagFinder.WindowsManager.UiWindowNightChoices
                .GetActualCharacterInventory().HavePlaceForItem(item,
                    false);
        }
        else if (StaticTagFinder.GameModeManager.ActualMode == GameMode.PreparingDefence)
        {
            canPlaceItemInBackpack = true;
        }
        else
        {
            canPlaceItemInBackpack = true;
        }

        return canPlaceItemInBackpack;
    }

    /// <summary>
    /// Splitting needs more than one unit and a free slot in the same inventory for the new stack.
    /// The container must also be neither the animal room nor the common inventory. A stack of 5 in
    /// a full container therefore cannot be split.
    /// </summary>
    private bool CanSplitItem(Item item)
    {
        var itemIsInAnimalRoom = IsItemInAnimalRoom();

        return !itemIsInAnimalRoom &&
               item.Amount > 1 &&
               item.InInventory.HaveFreeSlot() &&
               item.InInventory.ItemPlace != ItemContainer.CommonInventory;
    }

    /// <summary>
    /// Use requires a usable item, no castle pause, no active trade and no open bastion window. The
    /// item must also be outside the animal room, OnlyTake and MaxOnePieceOfItem containers.
    /// </summary>
    private bool CanUseItem(Item item)
    {
        var character = StaticTagFinder.UnitsManager.SelectedCharacter;
        bool itemIsNotInAnimalRoom = _item.InInventory.ItemPlace != ItemContainer.AnimalRoom;
        bool tradeActive = StaticTagFinder.InventoryManager.IsTradeActive;

        bool bastionWindowOpen = StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen();

        bool pauseActive = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE_PAUSE);

        var itemIsInAnimalRoom = IsItemInAnimalRoom();

        var itemIsInOnlyTakeInventory = _item.InInventory.ItemPlace == ItemContainer.OnlyTake;
        
        bool itemInsideTakeOnlyOnePieceOfInventory = _item.InInventory.ItemPlace == ItemContainer.MaxOnePieceOfItem;

        return item.IsUsable() &&
               itemIsNotInAnimalRoom &&
               !pauseActive &&
               !tradeActive &&
               !bastionWindowOpen &&
               !itemIsInAnimalRoom &&
               !itemIsInOnlyTakeInventory &&
               !itemInsideTakeOnlyOnePieceOfInventory;
    }

    /// <summary>
    /// The same blocking conditions as using apply, except usability is not required and the common
    /// inventory also blocks dropping.
    /// </summary>
    private bool CanDropItem(Item item)
    {
        bool itemIsInCommon = item.InInventory.ItemPlace == ItemContainer.CommonInventory;
        bool tradeActive = StaticTagFinder.InventoryManager.IsTradeActive;
        bool bastionWindowOpen = StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen();

        var mode = StaticTagFinder.GameModeManager.ActualMode;
        bool pauseActive = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE_PAUSE);

        var itemInAnimalRoom = IsItemInAnimalRoom();

        var itemIsInOnlyTakeInventory = _item.InInventory.ItemPlace == ItemContainer.OnlyTake;
        
        bool itemInsideTakeOnlyOnePieceOfInventory = _item.InInventory.ItemPlace == ItemContainer.MaxOnePieceOfItem;

        return !itemIsInCommon &&
               !pauseActive &&
               !tradeActive &&
               !bastionWindowOpen &&
               !itemInAnimalRoom &&
               !itemIsInOnlyTakeInventory &&
               !itemInsideTakeOnlyOnePieceOfInventory;
    }

    #endregion

    /// <summary>
    /// Creates the seven buttons on the first call only, each with its click handler added once;
    /// _allButtons keeps them in this creation order.
    /// </summary>
    protected override void SetButtons()
    {
        if (!_buttonsInstantiated)
        {
            _takButton = Instantiate(UiItemContextMenuButtonPrefab, ButtonsHolder);
            _takButton.Init("GuiItemContextMenuTake", TryToTakeItem);
            _allButtons.Add(_takButton);

            _equipOrUnequipButton = Instantiate(UiItemContextMenuButtonPrefab, ButtonsHolder);
            _equipOrUnequipButton.Init("GuiItemContextMenuEquip", EquipOrUnEquip);
            _allButtons.Add(_equipOrUnequipButton);

            _useButton = Instantiate(UiItemContextMenuButtonPrefab, ButtonsHolder);
            _useButton.Init("GuiItemContextMenuUse", TryToUseItem);
            _allButtons.Add(_useButton);

            _splitOrEmptyButton = Instantiate(UiItemContextMenuButtonPrefab, ButtonsHolder);
            _splitOrEmptyButton.Init("GuiItemContextMenuSplit", SplitOrEmptyItem);
            _allButtons.Add(_splitOrEmptyButton);

            _dropButton = Instantiate(UiItemContextMenuButtonPrefab, ButtonsHolder);
            _dropButton.Init("GuiItemContextMenuDrop", TryToDropItem);
            _allButtons.Add(_dropButton);

            _transferOneButton = Instantiate(UiItemContextMenuButtonPrefab, ButtonsHolder);
            _transferOneButton.Init("GuiItemContextMenuTransferOne", TryToTransferOneItem);
            _allButtons.Add(_transferOneButton);

            _transferAllButton = Instantiate(UiItemContextMenuButtonPrefab, ButtonsHolder);
            _transferAllButton.Init("GuiItemContextMenuTransferAll", TryToTransferAllItem);
            _allButtons.Add(_transferAllButton);

            _buttonsInstantiated = true;
        }
    }

    /// <summary>
    /// Moves the whole stack to the next active inventory. Unlike take, it does not compare against
    /// _startInventory.
    /// </summary>
    private void TryToTransferAllItem()
    {
        if (_item != null)
        {
            StaticTagFinder.InventoryManager.MoveItemStackToNextActiveInventory(_item, true);
        }
    }

    /// <summary>
    /// Same call as Transfer all, but with false as the second argument, matching the Transfer one
    /// label.
    /// </summary>
    private void TryToTransferOneItem()
    {
        if (_item != null)
        {
            StaticTagFinder.InventoryManager.MoveItemStackToNextActiveInventory(_item, false);
        }
    }

    private void SplitOrEmptyItem()
    {
        if (!_empty)
        {
            StaticTagFinder.InventoryManager.SplitItem(_item);
        }
    }

    /// <summary>
    /// Performs the same stack move as Transfer all, but only while the item is still in the
    /// inventory it had when the menu opened; otherwise the menu is hidden.
    /// </summary>
    private void TryToTakeItem()
    {
        if (_item != null && _startInventory == _item.InInventory)
        {
            StaticTagFinder.InventoryManager.MoveItemStackToNextActiveInventory(_item, true);
        }
        else
        {
            ForceHide();
        }
    }

    /// <summary>
    /// Equips through the inventory manager when Init chose equip. Otherwise the destination
    /// depends on the mode: the scavenger's backpack in SCAVENGE, the current character's inventory
    /// in NightChoices, or the unlimited common inventory in CASTLE.
    /// </summary>
    private void EquipOrUnEquip()
    {
        if (_item != null && _startInventory == _item.InInventory)
        {
            if (_equip)
            {
                StaticTagFinder.InventoryManager.EquipOrUseItem(_item, _equip);
            }
            else
            {
                var gmm = StaticTagFinder.GameModeManager;
                Inventory inventoryToMove = null;
                if (gmm.CheckIfGameModeIs(GameMode.SCAVENGE))
                {
                    inventoryToMove = StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.Backpack;
                }
                else if (gmm.CheckIfGameModeIs(GameMode.NightChoices))
                {
                    inventoryToMove = StaticTagFinder.WindowsManager.UiWindowNightChoices
                        .GetActualCharacterInventory();
                }
                else if (gmm.CheckIfGameModeIs(GameMode.CASTLE))
                {
                    // Take that item out
                    StaticTagFinder.CommonInventory.MoveItemToUnlimitedInventory(_item);
                }

                // Stays null in CASTLE because that branch has already moved the item, so no
                // second move happens; in modes not listed above, nothing moves.
                if (inventoryToMove != null)
                {
                    InventoryManager.MoveItemToAnotherInventory(_item, inventoryToMove);
                }
            }
        }
        else
        {
            ForceHide();
        }
    }

    private void TryToDropItem()
    {
        if (_item != null && _startInventory == _item.InInventory)
        {
            StaticTagFinder.InventoryManager.TryDropItem(_item);
        }
        else
        {
            ForceHide();
        }
    }

    private void TryToUseItem()
    {
        if (_item != null && _startInventory == _item.InInventory)
        {
            StaticTagFinder.InventoryManager.UseItem(_item);
        }
        else
        {
            ForceHide();
        }
    }

    /// <summary>
    /// Closes the menu only if it was opened for this exact item, compared by reference.
    /// </summary>
    public void ForceHideIfItIsThisItem(Item item)
    {
        if (_item == item)
        {
            ForceHide();
        }
    }

    /// <summary>
    /// Deactivates the object directly, without going through WantToBeActive and ChangeActivity.
    /// </summary>
    public override void ForceHide()
    {
        gameObject.SetActive(false);
    }
}
