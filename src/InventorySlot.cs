/*
 * A Unity UI slot that draws one inventory item (icon, amount text, rot marker, background sprite)
 * and turns pointer and drag events into inventory actions. Static fields are shared by every
 * slot: pointer enter and exit record which inventory and slot index are hovered, and EndDrag
 * reads them to decide whether the dragged item moves, drops or returns. A drag starts in
 * OnBeginDrag, which sets ItemBeingDragged and shows the floating copy, follows the mouse in
 * OnDrag, and is settled and cleared in EndDrag. Blocked, inactive and grayed-out-in-trade states
 * gate input and swap sprites, and saturation is set on per-slot material copies that are created
 * lazily.
 */
using Elvivia.Windows;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler,
                                            IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Optional; every animation wrapper below checks it for null and does nothing without it.
    /// </summary>
    public InventorySlotAnimator InventorySlotAnimator;

    public RectTransform RectTransform;

    public UiDisplayedItem UiDisplayedItem;

    public InventorySlotType SlotType;

    /// <summary>
    /// The item currently being dragged, shared by all slots, or null when no drag is under way.
    /// </summary>
    public static Item ItemBeingDragged;

    /// <summary>
    /// Hovered slot index, written on pointer enter. On exit during a drag it reverts to the
    /// dragged item's own slot, so a drop with no new hover targets the source index.
    /// </summary>
    public static int MouseOnSlot;

    /// <summary>
    /// Inventory under the pointer. Null means the pointer left every usable slot, which EndDrag
    /// treats as a drop outside the inventories.
    /// </summary>
    public static Inventory MouseOnInventory = null;

    public static UiInventoryWindow MouseOnInventoryWindow = null;

    public static bool IsMouseOnSlot = false;

    public static bool IsMouseOnCharacterPortrait = false;

    public static bool IsMouseOnEquipmentSlot = false;

    public Image ProgressImage;
    public Image RotImage;

    public Sprite DefaultBackground;
    public Sprite MouseOnBackground;
    public Sprite MousePointerDownBackground;
    public Sprite BlankedBackground;
    public Sprite InactiveBackground;

    public Image BlockedMask;
    public Image BackgroundImage;

    public Material ItemMaterial;

    public bool BlockTooltip = false;

    public bool CommonInventorySlot;

    public bool Inactive;

    public bool Blocked;

    public bool BlockedByDraggedItem;

    public bool CanUnblock;

    public bool HideAmount;

    public bool ForceShowDefaultAmount = false;

    public bool GrayedOutInTrade = false;

    public bool ForceHideMouseTipsOnTooltip;

    public int Slot;

    public Image Image;

    public TextMeshProUGUI Amount;

    public Item CurrentItem;

    private Item _currentItem;

    public Inventory InInventory;

    public bool EnlargedAmount;

    public bool IsBackgroundOn { get; protected set; } = false;

    /// <summary>
    /// Guards TryInitMaterial so ItemMaterial is copied only once per slot. Each slot then changes
    /// saturation on its own copy, not on the shared asset.
    /// </summary>
    private bool _instantiatedMaterial;

    private Material _itemMaterial;

    private Material _slotBackgroundMaterial;

    /// <summary>
    /// Shader property written by SetSaturationMaterial. Callers pass 0 for the blocked, dragged or
    /// grayed-out look and 1 to restore it.
    /// </summary>
    private string _saturationMatValueName = "_Saturation";

    /// <summary>
    /// Icon alpha on the source slot while its item is dragged; ShowItem resets it to
    /// _defaultAlpha.
    /// </summary>
    private float _alphaOnDrag = 0.75f;

    private float _defaultAlpha = 1f;

    /// <summary>
    /// Draws the item only when its Slot equals this slot's index or forceShow is set. A null or
    /// mismatched item leaves the slot and CurrentItem untouched.
    /// </summary>
    public void ShowItem(Item item, bool forceShow = false)
    {
        if (item != null)
        {
            if (item.Slot == Slot || forceShow)
            {
                CurrentItem = item;
                if (Image != null)
                {
                    Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, _defaultAlpha);
                    Image.enabled = true;
                    Image.sprite = item.Icon;
                }
                if (RotImage != null)
                {
                    // SetRotActivity reads CurrentItem, so CurrentItem must be assigned first, as
                    // above.
                    if (item.IsChangeable)
                    {
                        SetRotActivity();
                    }
                    else
                    {
                        RotImage.gameObject.SetActive(false);
                    }
                }
                if (Amount != null)
                {
                    if (item.IsStackable && !HideAmount)
                    {
                        UpdateAmountText(setAmountForContainer: false);
                        Amount.color = Color.white;
                    }
                    else
                    {
                        UpdateAmountText(setEmpty: true);
                        Amount.color = Color.white;
                    }
                    // The trade gray-out check sits inside the Amount null check, so ShowItem only
                    // grays out slots that have amount text.
                    GrayOutItemIfNeededInTrade();
                    if (GrayedOutInTrade)
                    {
                        ShowGrayedOutSlot();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Outside trade the flag is cleared. During trade, only backpack items that the trade window
    /// cannot show are grayed out.
    /// </summary>
    private void GrayOutItemIfNeededInTrade()
    {
        if (!StaticTagFinder.InventoryManager.IsTradeActive)
        {
            GrayedOutInTrade = false;
        }
        else
        {
            bool isItemFromBackpack = CurrentItem != null && CurrentItem.InInventory != null && CurrentItem.InInventory.ItemPlace == ItemContainer.Backpack;
            GrayedOutInTrade = isItemFromBackpack && !StaticTagFinder.WindowsManager.UiWindowTrade.CanShowItem(CurrentItem);
        }
    }

    /// <summary>
    /// Shows "amount/max" unless ForceShowDefaultAmount is set, in which case it shows the plain
    /// count.
    /// </summary>
    public void SetAmountTextForContainer()
    {
        UpdateAmountText(setEmpty: false, !ForceShowDefaultAmount);
    }

    public void InitAmountAnimation()
    {
        if (InventorySlotAnimator != null)
        {
            InventorySlotAnimator.InitAmountAnimation();
        }
    }

    public void TryStopScaleAmountAnimation()
    {
        if (InventorySlotAnimator != null)
        {
            InventorySlotAnimator.TryStopScaleAmountAnimation();
        }
    }

    public void InitImageScaleAnimationOnPointerEnter()
    {
        if (InventorySlotAnimator != null)
        {
            InventorySlotAnimator.InitImageScaleAnimationOnPointerEnter();
        }
    }

    public void InitItemImageScaleUpAndDownAnimationOrReversed(float delay = 0)
    {
        if (InventorySlotAnimator != null)
        {
            InventorySlotAnimator.InitItemImageScaleUpAndDownAnimation(delay);
        }
    }

    public void ScaleImageDownInstantly()
    {
        if (InventorySlotAnimator != null)
        {
            InventorySlotAnimator.ScaleDownInstantly();
        }
    }

    /// <summary>
    /// TextMeshPro rich text. For example, Amount 5, MaxStack 20 and size 100 give
    /// "&lt;size=100%&gt;5&lt;/size&gt;/&lt;color=white&gt;20". With no CurrentItem the text is
    /// cleared only when setEmpty is true; otherwise it is left as it was.
    /// </summary>
    public void UpdateAmountText(bool setEmpty = false, bool setAmountForContainer = false, float sizeForContainer = 100)
    {
        if (Amount != null && CurrentItem != null)
        {
            if (setAmountForContainer)
            {
                Amount.text = (setEmpty ? string.Empty : string.Format("<size={0}%>{1}</size>/{2}{3}", sizeForContainer, CurrentItem.Amount, "<color=white>", CurrentItem.MaxStack));
            }
            else
            {
                Amount.text = setEmpty ? string.Empty : string.Format("{0}", CurrentItem.Amount);
            }
        }
        else if (Amount != null && setEmpty)
        {
            Amount.text = string.Empty;
        }
    }

    public void SetSlotBlocked(bool state, bool changeSaturation = true)
    {
        // An inactive slot never shows the blocked mask, whatever the caller asks.
        state = state && !Inactive;
        if (BlockedMask != null)
        {
            BlockedMask.gameObject.SetActive(state);
        }
        Blocked = state;
        if (Blocked || GrayedOutInTrade)
        {
            TryInitMaterial();
        }
        // Materials exist only once TryInitMaterial has run. Unblocking a slot that was never
        // blocked or grayed out therefore skips the saturation change.
        if (changeSaturation && _itemMaterial != null && _slotBackgroundMaterial != null)
        {
            SetSaturationMaterial(state ? 0 : 1);
        }
    }

    /// <summary>
    /// The background gets its own separate copy only when BackgroundImage is set. Image itself is
    /// assumed non-null here.
    /// </summary>
    private void TryInitMaterial()
    {
        if (!_instantiatedMaterial)
        {
            _itemMaterial = new Material(ItemMaterial);
            if (BackgroundImage != null)
            {
                _slotBackgroundMaterial = new Material(ItemMaterial);
                BackgroundImage.material = _slotBackgroundMaterial;
            }
            Image.material = _itemMaterial;
            _instantiatedMaterial = true;
        }
    }

    /// <summary>
    /// With onlyOnItem set, only the icon is desaturated and the background keeps its current
    /// saturation.
    /// </summary>
    public void SetSaturationMaterial(float value, bool onlyOnItem = false)
    {
        TryInitMaterial();
        if (_itemMaterial != null)
        {
            _itemMaterial.SetFloat(_saturationMatValueName, value);
            if (Image != null)
            {
                Image.ForceRefresh();
            }
            if (_slotBackgroundMaterial != null && !onlyOnItem)
            {
                _slotBackgroundMaterial.SetFloat(_saturationMatValueName, value);
                if (BackgroundImage != null)
                {
                    BackgroundImage.ForceRefresh();
                }
            }
        }
    }

    /// <summary>
    /// Grayed-out trade look: blanked background, desaturated icon only, and the scale reset to
    /// one. Both BackgroundImage and Image are used without null checks.
    /// </summary>
    public void ShowGrayedOutSlot()
    {
        GrayedOutInTrade = true;
        UpdateAmountText(setEmpty: false);
        if (RotImage != null)
        {
            RotImage.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
        BackgroundImage.sprite = BlankedBackground;
        SetSaturationMaterial(0f, true);
        Image.enabled = true;
        ScaleImageDownInstantly();
        Image.transform.localScale = Vector2.one;
    }

    /// <summary>
    /// Barrel slots keep their CurrentItem when made inactive; other slots drop it. The icon image
    /// shows the InactiveBackground sprite.
    /// </summary>
    public virtual void ShowInactiveSlot()
    {
        Inactive = true;
        if (InInventory != null)
        {
            if (InInventory.ItemPlace != ItemContainer.Barrel)
            {
                CurrentItem = null;
            }
        }
        else
        {
            CurrentItem = null;
        }

        UpdateAmountText(setEmpty: true);
        if (RotImage != null)
        {
            RotImage.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
        Image.sprite = InactiveBackground;
        Image.enabled = true;
        ScaleImageDownInstantly();
        Image.transform.localScale = Vector2.one;
    }

    public void SetAndShowItem(Item item, bool forceShow = false)
    {
        CurrentItem = item;
        ShowItem(item, forceShow);
    }

    public void ClearItemSlot()
    {
        if (RotImage != null)
        {
            RotImage.gameObject.SetActive(false);
        }
        // The background reset is skipped when either the hovered inventory is this one or the
        // hovered index equals this slot's.
        if (MouseOnInventory != InInventory && MouseOnSlot != Slot)
        {
            SetItemBackgroundOff();
        }
        if (Image != null)
        {
            Image.enabled = false;
            Image.sprite = null;
        }
        if (Amount != null)
        {
            UpdateAmountText(setEmpty: true);
        }
        GrayedOutInTrade = false;
        CurrentItem = null;
    }

    public void HideSlot()
    {
        // Animations are stopped before the object is deactivated.
        if (InventorySlotAnimator != null)
        {
            InventorySlotAnimator.StopAnimationsOnEnable();
        }
        gameObject.SetActive(false);
    }

    public void ShowSlot()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Content is redrawn first, then the hover background, and the blocked state last so its mask
    /// and saturation sit on top. The item is not redrawn while any drag is recorded, so the source
    /// slot keeps its dragged look.
    /// </summary>
    public virtual void RefreshSlot()
    {
        if (Inactive)
        {
            ShowInactiveSlot();
        }
        else if (ItemBeingDragged == null && CurrentItem != null)
        {
            ShowItem(CurrentItem);
        }

        // This should only restore shiny background if mouse is still on slot
        if (MouseOnInventory == InInventory && MouseOnSlot == Slot)
        {
            SetMouseUpBackground();
        }
        else
        {
            SetItemBackgroundOff();
        }
        // This should restore non-shiny but blocked version
        SetSlotBlocked(Blocked || GrayedOutInTrade);
    }

    /// <summary>
    /// The marker hides at or above the freshness threshold. Below it, the marker is shown unless
    /// the slot is blocked, in which case it stays as it was.
    /// </summary>
    private void SetRotActivity()
    {
        if (CurrentItem.RotTime >= InteractiveConstants.FreshItemRotTimeInGameMinutesMinimum)
        {
            RotImage.gameObject.SetActive(false);
        }
        else if (!Blocked)
        {
            RotImage.gameObject.SetActive(true);
        }
    }

    #region Drag and drop actions
    /// <summary>
    /// Only the left button starts a drag. The tooltip and context menu close even when the drag is
    /// then refused for slot state, an empty slot, Id 0 or an item in use.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
        UiManager.Instance.UiItemContextMenu.ForceHide();

        if (Inactive || Blocked || GrayedOutInTrade)
        {
            return;
        }

        if (RotImage != null)
        {
            RotImage.gameObject.SetActive(false);
        }

        if (CurrentItem == null || CurrentItem.Id == 0 || CurrentItem.IsInUse)
        {
            return;
        }

        // Records the source inventory so EndDrag's start inventory resolves to it if the pointer
        // never enters another slot.
        MouseOnInventory = InInventory;

        ItemBeingDragged = CurrentItem;
        // The source icon turns translucent and desaturated and its amount text is hidden until
        // the drop redraws it.
        Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, _alphaOnDrag);
        ScaleImageDownInstantly();
        SetSaturationMaterial(value: 0f, onlyOnItem: true);
        UpdateAmountText(true);

        StaticTagFinder.InventoryManager.ItemDragged.SetItem(ItemBeingDragged, false);
        StaticTagFinder.InventoryManager.LeftClickReset();
    }

    /// <summary>
    /// Moves the shared dragged-item visual to the mouse; the slot icon itself stays in place.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (ItemBeingDragged == null || Inactive || Blocked)
        {
            return;
        }

        StaticTagFinder.InventoryManager.ItemDragged.transform.position = Input.mousePosition;
    }

    /// <summary>
    /// Ends the current drag as if it were dropped on the item's own slot, without the interface
    /// sound. The count check guards the index taken from the item's Slot.
    /// </summary>
    public static void ForceStopDraggingItem()
    {
        if (ItemBeingDragged != null)
        {
            MouseOnInventory = ItemBeingDragged.InInventory;
            MouseOnSlot = ItemBeingDragged.Slot;

            List<InventorySlot> slots = ItemBeingDragged.InInventory.InventorySlots;
            if (slots.Count > MouseOnSlot)
            {
                slots[ItemBeingDragged.Slot].EndDrag(false);
            }
        }
    }

    public static void HideTooltipIfNeeded()
    {
        if (!IsMouseOnSlot)
        {
            UiManager.Instance.UiItemToolTip.HideItemTooltip();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        EndDrag();
    }

    /// <summary>
    /// Unity sends OnEndDrag to the slot where the drag began, so InInventory here is the source
    /// inventory. startInventory is the hovered inventory, or the item's own when none is hovered.
    /// </summary>
    protected virtual void EndDrag(bool playInterfaceSound = true)
    {
        if (ItemBeingDragged != null)
        {
            Inventory startInventory = MouseOnInventory != null ? MouseOnInventory : ItemBeingDragged.InInventory;

            StaticTagFinder.InventoryManager.ItemDragged.Hide();

            GameMode mode = StaticTagFinder.GameModeManager.ActualMode;
            bool isInPreparingDefenceMode = mode == GameMode.PreparingDefence;
            bool canDropItem = !isInPreparingDefenceMode && !StaticTagFinder.InventoryManager.IsTradeActive;
            ItemContainer endInvotoryTypeContainer = startInventory.ItemPlace;
            // First branch: with the animal room open, a drop anywhere but the animal room goes to
            // the common inventory. This applies when the drop lands in the source inventory, or
            // in any target other than the common inventory.
            if (StaticTagFinder.InventoryManager.IsAnimalRoomOn && endInvotoryTypeContainer != ItemContainer.AnimalRoom &&
                (InInventory == startInventory || endInvotoryTypeContainer != ItemContainer.CommonInventory))
            {
                AnimalRoomTryMoveToCommonInventory();
            }
            else if ((MouseOnInventory == null || Inactive || Blocked) && canDropItem)
            {
                StaticTagFinder.InventoryManager.TryDropItem(ItemBeingDragged);
            }
            else if (MouseOnInventory == null)
            {
                if (StaticTagFinder.InventoryManager.IsTradeActive &&
                    !StaticTagFinder.TradeManager.TryDropInTradeWindowWhenMouseIsNotOnSlot(ItemBeingDragged) &&
                    CurrentItem == ItemBeingDragged)
                {
                    ShowItem(ItemBeingDragged);
                    SetSaturationMaterial(1f, true);
                }

                // Cleared before Refresh because RefreshSlot skips redrawing items while a drag is
                // recorded.
                ItemBeingDragged = null;
                InInventory.Refresh();

                if (StaticTagFinder.InventoryManager.IsTradeActive)
                {
                    StaticTagFinder.WindowsManager.UiWindowTrade.HideNotNeededInventorySlots();
                }

                Debug.Log("Returning item");
            }
            else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE_PAUSE) ||
                     BothInventoriesAreActive(InInventory, startInventory))
            {
                if (!StaticTagFinder.InventoryManager.TryMoveItem(ItemBeingDragged, startInventory, 
                    MouseOnSlot, false, playInterfaceSound) && 
                    CurrentItem == ItemBeingDragged)
                {
                    ShowItem(ItemBeingDragged);
                    SetSaturationMaterial(1f, true);
                }
            }
            else
            {
                // Any other case cancels the move and redraws the source inventory.
                if (ItemBeingDragged.InInventory != null)
                {
                    Inventory sourceInventory = ItemBeingDragged.InInventory;
                    ItemBeingDragged = null;
                    sourceInventory.Refresh();
                }

                Debug.Log("Item movement stopped.");
            }

            // Clears the drag for every branch, including those that cleared it earlier.
            ItemBeingDragged = null;
        }
    }

    /// <summary>
    /// Only items from outside the common inventory are moved; in both cases the drag ends and this
    /// slot's inventory is redrawn.
    /// </summary>
    private void AnimalRoomTryMoveToCommonInventory()
    {
        if (InInventory.ItemPlace != ItemContainer.CommonInventory)
        {
            StaticTagFinder.CommonInventory.MoveItemToUnlimitedInventory(ItemBeingDragged);
        }
        ItemBeingDragged = null;
        InInventory.Refresh();
    }

    /// <summary>
    /// The highlight is applied even to empty slots. The hover target is recorded only for usable
    /// slots, so blocked, inactive or grayed-out slots never become MouseOnSlot.
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        bool isEmpty = CurrentItem == null;
        bool isDragged = CurrentItem == StaticTagFinder.InventoryManager.ItemDragged.Item;
        SetItemBackgroundOn();
        if (!Inactive && !Blocked && !GrayedOutInTrade)
        {
            MouseOnSlot = Slot;
            MouseOnInventory = InInventory;
        }
        // Empty slots and the slot holding the dragged item get no scale animation or tooltip.
        if (isEmpty || isDragged)
        {
            return;
        }

        if (!GrayedOutInTrade && !Blocked)
        {
            InitImageScaleAnimationOnPointerEnter();
        }

        if (!BlockTooltip)
        {
            UiManager.Instance.UiItemToolTip.ShowItemTooltip(CurrentItem, !ForceHideMouseTipsOnTooltip,
                false, false, Blocked || GrayedOutInTrade);
        }
    }

    /// <summary>
    /// Grayed-out slots clear the hover target on exit even though they never set it on enter.
    /// Inactive and blocked slots leave it unchanged.
    /// </summary>
    public virtual void OnPointerExit(PointerEventData eventData)
    {
        SetItemBackgroundOff();
        if (!Inactive && !Blocked)
        {
            if (ItemBeingDragged != null)
            {
                MouseOnSlot = ItemBeingDragged.Slot;
            }
            MouseOnInventory = null;
        }
        if (CurrentItem == null)
        {
            return;
        }

        UiManager.Instance.UiItemToolTip.Item = null;
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
    }

    /// <summary>
    /// Button state comes from SiegeInput rather than eventData. A right press opens the context
    /// menu at the slot, and a left press closes it and passes the click to the inventory manager.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (SiegeInput.GetMouseState(SiegeMouse.RightMouseDown) && CurrentItem != null &&
            !Inactive && !Blocked && !GrayedOutInTrade)
        {
            UiManager.Instance.UiItemContextMenu.SetActive(CurrentItem, (Vector2)transform.position);
        }
        if (SiegeInput.GetMouseState(SiegeMouse.LeftMouseDown) && CurrentItem != null &&
            !Inactive && !Blocked && !GrayedOutInTrade)
        {
            UiManager.Instance.UiItemContextMenu.ForceHide();
            StaticTagFinder.InventoryManager.LeftClickItem(CurrentItem);
            SetMouseDownBackground();
        }
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        SetMouseUpBackground();
    }

    /// <summary>
    /// Delegates to the inventory's SlotCondition predicate; empty slots and inventories without a
    /// condition are not blocked. InInventory must be set whenever the slot holds an item.
    /// </summary>
    public bool ShouldSlotBeBlocked()
    {
        if (CurrentItem == null)
        {
            return false;
        }

        if (InInventory.SlotCondition != null)
        {
            return InInventory.SlotCondition(CurrentItem);
        }

        return false;
    }

    public virtual void SetMouseDownBackground()
    {
        if (BackgroundImage != null && !Inactive && !Blocked && !GrayedOutInTrade)
        {
            BackgroundImage.sprite = MousePointerDownBackground;
        }
    }

    /// <summary>
    /// After the press, the default sprite returns. The hover highlight is then re-applied if the
    /// pointer is still recorded on this slot, without scaling the item down a second time.
    /// </summary>
    public virtual void SetMouseUpBackground()
    {
        if (BackgroundImage != null && !Inactive && !Blocked && !GrayedOutInTrade)
        {
            BackgroundImage.sprite = DefaultBackground;
            if (MouseOnInventory == InInventory && MouseOnSlot == Slot)
            {
                SetItemBackgroundOn(scaleDownItem: false);
            }
            else
            {
                SetItemBackgroundOff();
            }
        }
    }

    /// <summary>
    /// IsBackgroundOn is set even when the slot state keeps the sprite from changing.
    /// </summary>
    public virtual void SetItemBackgroundOn(bool scaleDownItem = true)
    {
        IsBackgroundOn = true;

        if (BackgroundImage != null && !Inactive && !Blocked && !GrayedOutInTrade)
        {
            BackgroundImage.sprite = MouseOnBackground;
            if (scaleDownItem)
            {
                ScaleImageDownInstantly();
            }
        }
    }

    /// <summary>
    /// Unlike SetItemBackgroundOn, this also resets blocked slots. The exit animation is skipped
    /// for the slot whose item is being dragged, which keeps its instant scale-down from
    /// OnBeginDrag.
    /// </summary>
    public virtual void SetItemBackgroundOff()
    {
        IsBackgroundOn = false;

        if (BackgroundImage != null && !Inactive && !GrayedOutInTrade)
        {
            BackgroundImage.sprite = DefaultBackground;
            if (ItemBeingDragged != CurrentItem && InventorySlotAnimator != null)
            {
                InventorySlotAnimator.InitImageScaleAnimationOnPointerExit();
            }
        }
    }

    #region FastMove actions 
    /// <summary>
    /// The first argument is the source and the second the target. EndDrag passes the slot's own
    /// inventory first and the hovered inventory second. Only the target is null-checked, alongside
    /// this slot's own inventory.
    /// </summary>
    protected bool BothInventoriesAreActive(Inventory startInventory, Inventory targetInventory)
    {
        return targetInventory != null && targetInventory.ActiveInventory && 
            InInventory != null && startInventory.ActiveInventory;
    }
    #endregion

    /// <summary>
    /// True only when the shared flag is set and the recorded hover matches both this inventory and
    /// this slot index.
    /// </summary>
    public bool IsPointerOnCurrentSlot()
    {
        return IsMouseOnSlot && MouseOnInventory == InInventory && MouseOnSlot == Slot;
    }

    #endregion
}
