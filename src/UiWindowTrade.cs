/*
 * Runs the barter screen between a character and a trader. The player moves items from the
 * backpack into a player-offer inventory and from the trader's stock into a trader-offer
 * inventory. The window prices both sides, picks the trader's reaction and enables the deal
 * button. Init must run before anything else, because it stores the trader, character and dialogue
 * root node and builds the slots once. Item moves come in through OnItemMoved, which re-sorts,
 * restacks, hides empty slots, recomputes the ratio and refreshes blocked slots. DealClick swaps
 * the two offers, LeaveClick returns them, and both finish the node tree and call
 * OnTradeWindowClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System;

/// <summary>
/// UiWindowScript
/// </summary>
public class UiWindowTrade : MonoBehaviour
{
    [Header("Texts")]
    public TextMeshProUGUI CharacterNameText;
    public TextMeshProUGUI TraderNameText;
    public TextMeshProUGUI YouOfferText;
    public TextMeshProUGUI YouWantText;
    public TextMeshProUGUI TradeWithText;
    public TextMeshProUGUI ReactionText;
    public TextMeshProUGUI LeaveText;
    public TextMeshProUGUI DealText;

    /// <summary>
    /// The player's offer always gets 12 slots, while the two trader sides are sized from the
    /// trader's stock count.
    /// </summary>
    private int _slotsInPlayerOffer                 
    {
        get
        {
            return 12;
        }
    }

    [Header("Tooltips")]
    public UiTextTooltip UiDealButtonTooltip;

    /***********************************************************/

    [Header("Buttons")]
    public Button LeaveButton;
    public Button DealButton;
    public Image CharacterPortrait;

    [Header("Inventories")]
    public TradeUnlimitedInventory PlayerOfferUnlimitedInventory;
    public TradeUnlimitedInventory TraderOfferUnlimitedInventory;

    [Header("Prefabs")]
    public InventorySlot UnlimitedSlotPrefab;

    [Header("Holders")]
    public Transform PlayerBackpackSlotsHolder;
    public Transform PlayerOfferSlotsHolder;
    public Transform TraderOfferSlotsHolder;
    public Transform TraderStackSlotsHolder;

    /***********************************************************/

    List<InventorySlot> _backpackInventorySlots;
    List<InventorySlot> _playerOfferInventorySlots;
    List<InventorySlot> _traderOfferInventorySlots;
    List<InventorySlot> _traderInventorySlots;

    /// <summary>
    /// _slotsInitialized guards the one-time slot creation; _slotConditionsSubscribed keeps the
    /// SlotCondition handlers from being added or removed twice.
    /// </summary>
    bool _slotsInitialized;
    bool _slotConditionsSubscribed;
    bool _isWindowActive;

    Trader _trader;
    Character _character;
    RootNode _rootNode;

    /// <summary>
    /// Totals of the two offers, written by CalculateItemsValue and read by _currentRatio.
    /// </summary>
    float _playerItemsValue;
    float _traderItemsValue;
    /// <summary>
    /// Player value divided by trader value, e.g. 30 against 20 gives 1.5. A zero trader value
    /// skips the division: the result is 9000 if the player's value is positive, and 0 otherwise.
    /// </summary>
    private float _currentRatio
    {
        get
        {
            if (_traderItemsValue == 0)
            {
                if (_playerItemsValue > 0)
                {
                    return 9000;
                }

                return 0;
            }

            return _playerItemsValue / _traderItemsValue;
        }
    }

    /**********************************************************/

    public void Init(RootNode rootNode, Trader trader, Character character)
    {
        // Both offers are emptied before anything is shown, so leftovers from an earlier session
        // never count toward the ratio. Slots must exist before ShowItemsInSlots and RefreshWindow
        // fill them.
        _isWindowActive = true;
        _rootNode = rootNode;
        _character = character;
        _trader = trader;

        gameObject.SetActive(true);

        ClearInventories();
        SetText();
        SetSlotsAndInventories();
        ShowItemsInSlots();

        CharacterPortrait.sprite = character.Avatar;

        RefreshTraderReaction();
        RefreshWindow();
        SubscribeSlotConditions();

    }

    void SetText()
    {
        CharacterNameText.text = LanguageManager.Translate(_character.NameTag);
        TraderNameText.text = LanguageManager.Translate(_trader.TraderData.Name);
        YouOfferText.text = LanguageManager.Translate("GuiTradeSellCointainerName");
        YouWantText.text = LanguageManager.Translate("GuiTradeBuyCointainerName");
        // The translated template has each # replaced by the trader's translated name.
        var translateString = LanguageManager.Translate("GuiTraderName");
        TradeWithText.text = translateString.Replace("#", LanguageManager.Translate(_trader.TraderData.Name));
        LeaveText.text = LanguageManager.Translate("GuiLeave");
        DealText.text = LanguageManager.Translate("GuiButtonTradeDeal");
    }

    /// <summary>
    /// Clears only the item lists of the two offers; the backpack and the trader's stock are left
    /// as they are.
    /// </summary>
    void ClearInventories()
    {
        PlayerOfferUnlimitedInventory.Inventory.Items.Clear();
        TraderOfferUnlimitedInventory.Inventory.Items.Clear();
    }

    /// <summary>
    /// The first call creates slots for the backpack, the 12-slot player offer and both trader
    /// sides, sized to the trader's current stock count. Later calls only grow the trader lists
    /// through RefreshSlots when the stock has more items than slots, e.g. 8 slots and 10 items
    /// grows the list to 10; the lists never shrink. All four inventories are then marked active,
    /// and the backpack and stock get these slot lists assigned.
    /// </summary>
    void SetSlotsAndInventories()
    {
        if (!_slotsInitialized)
        {
            _backpackInventorySlots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(InteractiveConstants.MaxCharacterInventorySlots, _character.Equipment.Backpack, PlayerBackpackSlotsHolder, null, true, false, false);
            
            _playerOfferInventorySlots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(_slotsInPlayerOffer, 
                PlayerOfferUnlimitedInventory.Inventory, PlayerOfferSlotsHolder, UnlimitedSlotPrefab, true, false, false);
            
            _traderOfferInventorySlots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(_trader.UnlimitedInventory.Inventory.Items.Count, 
                TraderOfferUnlimitedInventory.Inventory, TraderOfferSlotsHolder, UnlimitedSlotPrefab, true, false, false);
            
            _traderInventorySlots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(_trader.UnlimitedInventory.Inventory.Items.Count, 
                _trader.UnlimitedInventory.Inventory, TraderStackSlotsHolder, UnlimitedSlotPrefab, true, false, false);
            
            _slotsInitialized = true;
            
            // Links each offer inventory back to its holder component. This happens once, together
            // with slot creation.
            PlayerOfferUnlimitedInventory.Inventory.UnlimitedInventoryHolder = PlayerOfferUnlimitedInventory;
            TraderOfferUnlimitedInventory.Inventory.UnlimitedInventoryHolder = TraderOfferUnlimitedInventory;
        }

        if (_trader.UnlimitedInventory.Inventory.Items.Count > _traderInventorySlots.Count)
        {
            _traderInventorySlots =  StaticTagFinder.InventoryManager.RefreshSlots(_traderInventorySlots, _trader.UnlimitedInventory.Inventory.Items.Count
                , _trader.UnlimitedInventory.Inventory, TraderStackSlotsHolder, UnlimitedSlotPrefab, true, false, false);
        }

        if (_trader.UnlimitedInventory.Inventory.Items.Count > _traderOfferInventorySlots.Count)
        {
            _traderOfferInventorySlots = StaticTagFinder.InventoryManager.RefreshSlots(_traderOfferInventorySlots, _trader.UnlimitedInventory.Inventory.Items.Count, TraderOfferUnlimitedInventory.Inventory, TraderOfferSlotsHolder, UnlimitedSlotPrefab, true, false, false);
        }

        PlayerOfferUnlimitedInventory.Inventory.ActiveInventory = true;
        TraderOfferUnlimitedInventory.Inventory.ActiveInventory = true;
        _trader.UnlimitedInventory.Inventory.ActiveInventory = true;
        _character.Equipment.Backpack.ActiveInventory = true;
        _character.Equipment.Backpack.AssignInventorySlots(_backpackInventorySlots);
        _trader.UnlimitedInventory.Inventory.AssignInventorySlots(_traderInventorySlots);
    }

    /// <summary>
    /// Adds the blocking predicates once, then refreshes the blocked state so the rules show at
    /// once. UnsubscribeSlotConditions undoes both and refreshes again so the slots unblock.
    /// </summary>
    void SubscribeSlotConditions()
    {
        if (!_slotConditionsSubscribed)
        {
            _trader.UnlimitedInventory.Inventory.SlotCondition += CanTraderNotSellItem;
            _character.Equipment.Backpack.SlotCondition += CanNotBuyItem;
            RefreshSlotsBlockedStateInInventories();
            _slotConditionsSubscribed = true;
        }
    }

    void UnsubscribeSlotConditions()
    {
        if (_slotConditionsSubscribed)
        {
            _trader.UnlimitedInventory.Inventory.SlotCondition -= CanTraderNotSellItem;
            _character.Equipment.Backpack.SlotCondition -= CanNotBuyItem;
            RefreshSlotsBlockedStateInInventories();
            _slotConditionsSubscribed = false;
        }
    }

    void RefreshSlotsBlockedStateInInventories()
    {
        _trader.UnlimitedInventory.Inventory.RefreshSlotBlockedState();
        _character.Equipment.Backpack.RefreshSlotBlockedState();
    }

    /// <summary>
    /// A backpack item is blocked when the trader would not buy it, or when the trader's offer
    /// already holds an item with that id.
    /// </summary>
    bool CanNotBuyItem(Item item)
    {
        return !CanShowItem(item);
    }

    /// <summary>
    /// A trader-stock item is blocked when its buy value is zero or less, or when the player's
    /// offer already holds that id. This keeps the same id from sitting in both offers.
    /// </summary>
    bool CanTraderNotSellItem(Item item)
    {
        var itemCanNotBeReturned = _trader.TraderData.GetBuyValueForItemWithId(item.Id) <= 0 || PlayerOfferUnlimitedInventory.Inventory.HaveAnyItemOfId(item.Id);

        return itemCanNotBeReturned;
    }

    void ShowItemsInSlots()
    {
        _character.Equipment.Backpack.ShowItemsInInventorySlots();
        PlayerOfferUnlimitedInventory.Inventory.ShowItemsInInventorySlots();
        TraderOfferUnlimitedInventory.Inventory.ShowItemsInInventorySlots();
        _trader.UnlimitedInventory.Inventory.ShowItemsInInventorySlots();
    }

    /// <summary>
    /// A null item, such as an empty slot, counts as showable.
    /// </summary>
    public bool CanShowItem(Item item)
    {
        if (item != null)
        {
            return _trader.TraderData.CanSellItemToTrader(item.Id) && !TraderOfferUnlimitedInventory.Inventory.HaveAnyItemOfId(item.Id);
        }

        return true;
    }

    /// <summary>
    /// Finishes the dialogue node tree first. It then moves the whole player offer into the
    /// trader's stock and the whole trader offer into the backpack before closing. The deal button
    /// is only interactable after HaveEnoughSpaceForItems passed in the last reaction refresh.
    /// </summary>
    public void DealClick()
    {
        // post trade node
        _rootNode.FinishNodeTree();

        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(PlayerOfferUnlimitedInventory.Inventory, _trader.UnlimitedInventory.Inventory);
        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(TraderOfferUnlimitedInventory.Inventory, _character.Equipment.Backpack);
        OnTradeWindowClosed();

        // Awards the trade achievement after the window has closed.
        StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_TRADE);
    }

    /// <summary>
    /// Leaving undoes both offers: player items go back to the backpack and trader items back to
    /// the stock. The Count checks skip moves from empty inventories.
    /// </summary>
    public void LeaveClick()
    {
        _rootNode.FinishNodeTree();

        if (PlayerOfferUnlimitedInventory.Inventory.Items.Count > 0)
        {
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(PlayerOfferUnlimitedInventory.Inventory, _character.Equipment.Backpack);
        }
        if (TraderOfferUnlimitedInventory.Inventory.Items.Count > 0)
        {
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(TraderOfferUnlimitedInventory.Inventory, _trader.UnlimitedInventory.Inventory);
        }

        OnTradeWindowClosed();
    }

    public bool IsActive()
    {
        return _isWindowActive;
    }

    /// <summary>
    /// Deactivates all four inventories, hides the window and unsubscribes the slot conditions. It
    /// then hands the backpack back to the character backpack window's slots, since
    /// SetSlotsAndInventories had assigned this window's slots to it.
    /// </summary>
    private void OnTradeWindowClosed()
    {
        _isWindowActive = false;
        PlayerOfferUnlimitedInventory.Inventory.ActiveInventory = false;
        TraderOfferUnlimitedInventory.Inventory.ActiveInventory = false;
        _trader.UnlimitedInventory.Inventory.ActiveInventory = false;
        _character.Equipment.Backpack.ActiveInventory = false;
        _character.Equipment.RefreshEqSlot();
        gameObject.SetActive(false); 
        UnsubscribeSlotConditions();
        StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.AssignWindowInventorySlotsToInventory(_character.Equipment.Backpack);
    }

    public Character GetCurrentCharacter()
    {
        return _character;
    }

    /// <summary>
    /// Returns null before any Init, when no trader is stored.
    /// </summary>
    public UnlimitedInventory GetTraderUnlimitedInventory()
    {
        if (_trader == null)
        {
            return null;
        }

        return _trader.UnlimitedInventory;
    }


    /**********************************************************/

    public void RefreshWindow()
    {
        // Only the trader stock and the two offers are re-sorted and restacked; the backpack is
        // not.
        SortItemsAndShowInInventorySlots(_trader.UnlimitedInventory.Inventory);
        SortItemsAndShowInInventorySlots(PlayerOfferUnlimitedInventory.Inventory);
        SortItemsAndShowInInventorySlots(TraderOfferUnlimitedInventory.Inventory);
        HideNotNeededInventorySlots();
    }

    /// <summary>
    /// Sorts with the shared comparer and then reverses the list for descending order.
    /// ForceStackItems merges the stacks, and Slot is renumbered 0, 1, 2 and so on so items fill
    /// slots from the start. The stacked list then replaces the item list. A null inventory is
    /// ignored.
    /// </summary>
    void SortItemsAndShowInInventorySlots(Inventory inventory)
    {
        if (inventory != null)
        {
            inventory.Items.Sort(ItemComparer.CompareBySortingOrderAndIdAndAmountAndRottingState);
            inventory.Items.Reverse();

            var stackedItems = StaticTagFinder.InventoryManager.ForceStackItems(inventory.Items);

            for (int i = 0; i < stackedItems.Count; i++)
            {
                stackedItems[i].Slot = i;
            }

            inventory.Items = stackedItems;
            inventory.ShowItemsInInventorySlots();
        }
    }

    public void TryPlayScaleImageAnimationForItem(Item item)
    {
        Debug.Log("play scale image animation for item " + item.Name + "  inv: " + item.InInventory.ItemPlace);
    }

    public void RefreshTraderReaction()
    {
        CalculateItemsValue();
        SetTraderReactionTextAndButtonInteractivity();
    }

    /// <summary>
    /// Picks the first reaction in list order whose ratio test passes, so list order decides any
    /// overlaps. If none matches, the fallback text stays and the offer counts as refused. The
    /// button checks run in order: both offers non-empty, the reaction accepts, the backpack has
    /// room. The first failure sets the tooltip, and a lack of space also replaces the reaction
    /// text.
    /// </summary>
    private void SetTraderReactionTextAndButtonInteractivity()
    {
        var acceptOffer = false;
        ReactionText.text = "Reaction not found";

        for (int i = 0; i < _trader.TraderData.TraderReactions.Count; i++)
        {
            var traderReaction = _trader.TraderData.TraderReactions[i];

            if (CheckRatio(traderReaction.Ratio, traderReaction.RelationshipOfOrder))
            {
                acceptOffer = traderReaction.AcceptOffer;
                ReactionText.text = LanguageManager.Translate(traderReaction.ReactionText);
                break;
            }
        }

        if (!IsAnyItemInTraderOrPlayerOffer())
        {
            UiDealButtonTooltip.TooltipTranslationTag = "TooltipTradeDealDisabled";
            UiDealButtonTooltip.enabled = true;
            DealButton.interactable = false;
        }
        else if (!acceptOffer)
        {
            DealButton.interactable = false;
            UiDealButtonTooltip.enabled = true;
            UiDealButtonTooltip.TooltipTranslationTag = "TooltipTraderNotSatisfied";
        }
        else if (!HaveEnoughSpaceForItems())
        {
            DealButton.interactable = false;
            UiDealButtonTooltip.enabled = true;
            UiDealButtonTooltip.TooltipTranslationTag = "TooltipNotEnoughSpaceToTrade";
            ReactionText.text = LanguageManager.Translate("TooltipNotEnoughSpaceToTrade");
        }
        else
        {
            DealButton.interactable = true;
            UiDealButtonTooltip.enabled = false;
        }
    }

    bool HaveEnoughSpaceForItems()
    {
        return _character.Equipment.Backpack.HavePlaceForItems(TraderOfferUnlimitedInventory.Inventory.Items);
    }

    /// <summary>
    /// True only when both offers hold at least one item, so one empty side disables the deal.
    /// </summary>
    bool IsAnyItemInTraderOrPlayerOffer()
    {
        return PlayerOfferUnlimitedInventory.Inventory.Items.Count > 0 && TraderOfferUnlimitedInventory.Inventory.Items.Count > 0;
    }

    /// <summary>
    /// Compares _currentRatio with a reaction's threshold, e.g. a ratio of 1.5 passes
    /// HigherThanOrExactly 1.0 and fails LowerThan 1.0. Exactly uses float equality, and any other
    /// relation never matches.
    /// </summary>
    bool CheckRatio(float ratio, RelationshipOfOrder relOfOrder)
    {
        switch (relOfOrder)
        {
            case RelationshipOfOrder.HigherThanOrExactly:

                return (_currentRatio >= ratio);

            case RelationshipOfOrder.LowerThan:
                return (_currentRatio < ratio);

            case RelationshipOfOrder.Exactly:
                return (_currentRatio == ratio);

            default:
                return false;
        }
    }

    /// <summary>
    /// The trader side sums amount times the trader's buy value times the character's
    /// TradeBuyMultiplier; the player side uses the sell value and TradeSellMultiplier. For
    /// example, 3 items at buy value 10 with a multiplier of 1.2 add 36.
    /// </summary>
    void CalculateItemsValue()
    {
        float traderItemsValue = 0;

        for (int i = 0; i < TraderOfferUnlimitedInventory.Inventory.Items.Count; i++)
        {
            Item item = TraderOfferUnlimitedInventory.Inventory.Items[i];
            float buyPrice = _trader.TraderData.GetBuyValueForItemWithId(item.Id) * _character.CharacterPerksModifier.TradeBuyMultiplier;
            traderItemsValue += item.Amount * buyPrice;
        }

        float playerItemsValue = 0;

        for (int i = 0; i < PlayerOfferUnlimitedInventory.Inventory.Items.Count; i++)
        {
            Item item = PlayerOfferUnlimitedInventory.Inventory.Items[i];
            float sellPrice = _trader.TraderData.GetSellValueForItemWithId(item.Id) * _character.CharacterPerksModifier.TradeSellMultiplier;
            playerItemsValue += item.Amount * sellPrice;
        }

        _playerItemsValue = playerItemsValue;
        _traderItemsValue = traderItemsValue;

        Debug.LogFormat("[TRADE] player items value: {0} trader items value: {1} RATIO: {2}", _playerItemsValue, _traderItemsValue, _currentRatio);
    }

    /// <summary>
    /// Order and stacking are refreshed first. Then the state-changed event is raised and the
    /// source inventory refreshed, and the target too unless it is the same inventory, so one
    /// inventory is not refreshed twice. The reaction and blocked slots are recomputed last because
    /// they depend on the new offer contents.
    /// </summary>
    public void OnItemMoved(Inventory startInventory, Inventory targetInventory)
    {
        Debug.Log("on item moved in trade " + startInventory.ItemPlace + "  target: " + targetInventory.ItemPlace);
        RefreshWindow();
        startInventory.CallOnInventoryStateChanged();
        startInventory.Refresh();

        if (startInventory != targetInventory)
        {
            targetInventory.CallOnInventoryStateChanged();
            targetInventory.Refresh();
        }

        HideNotNeededInventorySlots();
        RefreshTraderReaction();
        RefreshSlotsBlockedStateInInventories();
    }

    public void HideNotNeededInventorySlots()
    {
        HideNotNeededInventorySlots(_traderInventorySlots);
        HideNotNeededInventorySlots(_playerOfferInventorySlots);
        HideNotNeededInventorySlots(_traderOfferInventorySlots);
    }

    /// <summary>
    /// Hides every existing slot that has no item. Slots with items are left untouched, so this
    /// never un-hides a slot.
    /// </summary>
    private void HideNotNeededInventorySlots(List<InventorySlot> slots)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            var slot = slots[i];
            if (slot != null && slot.CurrentItem == null)
            {
                slot.HideSlot();
            }
        }
    }

    /// <summary>
    /// Re-sorts only the inventory matching the source's ItemPlace; any other place, such as the
    /// backpack, is left unchanged.
    /// </summary>
    public void StackItemsIfNeeded(Inventory startInventory)
    {
        if (startInventory.ItemPlace == ItemContainer.TradePlayerOffer)
        {
            SortItemsAndShowInInventorySlots(PlayerOfferUnlimitedInventory.Inventory);
            return;
        }
        if (startInventory.ItemPlace == ItemContainer.TraderOffer)
        {
            SortItemsAndShowInInventorySlots(TraderOfferUnlimitedInventory.Inventory);
            return;
        }
        if (startInventory.ItemPlace == ItemContainer.TraderStack)
        {
            SortItemsAndShowInInventorySlots(_trader.UnlimitedInventory.Inventory);
            return;
        }
    }
}
