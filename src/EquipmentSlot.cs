/*
 * Shows one equipped item as a UI slot and lets the player swap it from a pop-up list. Init reads
 * the current item and the backpack and builds the candidate list. It then refreshes the icon and
 * rebuilds one selector per candidate, plus a fist entry. A pointer press toggles the list through
 * SetChangeItemButtonState, which also registers two global mouse-down callbacks while the list is
 * open, so a click outside the slot and its selectors closes it. Selectors report back through
 * OnItemSelected or OnFistSelected, which pass the choice to the equipment object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EquipmentSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public UiEquipmentItemSelect UiEquipmentItemSelectPrefab;

    public Sprite NoItemIcon;
    public Sprite BackgroundDefaultSprite;
    public Sprite BackgroundHighlightedSprite;

    public Image BackgroundImage;
    public Image ItemIconImage;

    public Button ChangeItemButton;
    public Button ChangeItemExpandedButton;
    public InventorySlotAnimator SlotAnimator;

    /// <summary>
    /// Both null and an item whose Id is int.MaxValue count as no item in the icon, selector and
    /// CanChangeItems checks.
    /// </summary>
    private Item _currentItem;
    private CharacterEquipmentOld _characterEquipment;

    /// <summary>
    /// Backpack items that can be picked. Each Init call rebuilds it, and CanChangeItems reads it,
    /// so it must be filled before the buttons are shown.
    /// </summary>
    private List<Item> _itemsToSelect = new List<Item>();
    /// <summary>
    /// Selectors spawned by this slot. They are kept so the next rebuild can destroy them and so
    /// the outside-click check can ask each one whether the pointer is over it.
    /// </summary>
    private List<UiEquipmentItemSelect> _uiItemSelects = new List<UiEquipmentItemSelect>();
    private bool _isPointerOver;
    private bool _isItemsSelectExpaned;
    /// <summary>
    /// Keeps the same callbacks from being registered twice or unregistered when they were never
    /// added.
    /// </summary>
    private bool _mouseActionsRegistered;
    /// <summary>
    /// The holder is one shared object under the character inventory, so any EquipmentSlot spawns
    /// its selectors into the same parent.
    /// </summary>
    private RectTransform ItemSelectsHolder => UiManager.Instance.UiCharacterInventory.EqItemsSelectHolder;

    private void OnDisable()
    {
        // Cleared here so that a stale true cannot make IsPointerOverEqOrItemSelect treat a later
        // outside click as a click on this slot.
        _isPointerOver = false;
    }

    public void SetItemBackgroundDefault()
    {
        BackgroundImage.sprite = BackgroundDefaultSprite;
    }

    public void SetItemBackgroundHighlighted()
    {
        BackgroundImage.sprite = BackgroundHighlightedSprite;
    }

    public void RefreshBackground()
    {
        BackgroundImage.sprite = NoItemIcon;
    }

    public void Init(CharacterEquipmentOld eq)
    {
        _characterEquipment = eq;
        _currentItem = eq.CurrentEquippedItem;
        if (_currentItem != null && _currentItem.HasComponent(ItemComponentType.RangedWeapon))
        {
            var ammoInBackpack = eq.Backpack.GetAllItemsWithComponent(ItemComponentType.Ammo,
                includeDuplicates: true, checkOnlyMainComponent: false);
        }

        _itemsToSelect = (eq.Backpack.GetAllItemsWithComponent(ItemComponentType.InHand, false, false));
        // The match is by Id, so every backpack copy with the equipped item's Id drops out of the
        // list. When nothing is equipped, or the equipped item is the int.MaxValue one, the list
        // stays whole.
        if (_currentItem != null && _currentItem.Id != int.MaxValue)
        {
            //можно убрать эту проверку, если дефолтный Id только у кулака, и он всегда в списке для выбора
            _itemsToSelect.RemoveAll(x => x.Id == _currentItem.Id);
        }

        // RefreshItemImage calls SetChangeItemButtonState(false), which reads _itemsToSelect
        // through CanChangeItems, so the list has to be built before this call.
        RefreshItemImage();
        SetItemSelects();
    }

    private void SetItemSelects()
    {
        //чистим старые
        for (var i = 0; i < _uiItemSelects.Count; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old selectors can sit
            // beside the new ones until then.
            Destroy(_uiItemSelects[i].gameObject);
        }

        _uiItemSelects.Clear();
        //спавним новые
        for (var i = 0; i < _itemsToSelect.Count; i++)
        {
            var newSelect = Instantiate(UiEquipmentItemSelectPrefab, ItemSelectsHolder);
            newSelect.Init(_itemsToSelect[i], this);
            _uiItemSelects.Add(newSelect);
        }

        // The fist entry is added only when a real item is equipped, and choosing it equips null.
        // Example: with two backpack candidates and a real item equipped, the holder gets three
        // selectors.
        if (_currentItem != null && _currentItem.Id != int.MaxValue)
        {
            var fist = Instantiate(UiEquipmentItemSelectPrefab, ItemSelectsHolder);
            fist.InitFist(this);
            _uiItemSelects.Add(fist);
        }
    }

    private void RefreshItemImage()
    {
        // Each icon refresh also collapses the list and resets both buttons.
        SetChangeItemButtonState(false);
        var isEmptyItem = _currentItem == null || _currentItem.Id == int.MaxValue;
        ItemIconImage.sprite = isEmptyItem ? NoItemIcon : _currentItem.Icon;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isPointerOver = true;
        SetItemBackgroundHighlighted();
        SlotAnimator.InitImageScaleAnimationOnPointerEnter();
        // _currentItem is passed as it is, including when it is null.
        UiManager.Instance.UiItemToolTip.ShowItemTooltip(
            item: _currentItem,
            showMouseHints: false,
            debug: false,
            isEquipmentTooltip: true,
            slotBlocked: false
        );
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isPointerOver = false;
        SetItemBackgroundDefault();
        SlotAnimator.InitImageScaleAnimationOnPointerExit();
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press while the list is open collapses it, and a press while it is closed asks to
        // expand it, which only shows the list if CanChangeItems allows it.
        SetChangeItemButtonState(!_isItemsSelectExpaned);
    }

    public void SetChangeItemButtonState(bool isExpanded)
    {
        var isVisible = CanChangeItems();
        ChangeItemButton.gameObject.SetActive(!isExpanded && isVisible);
        ChangeItemExpandedButton.gameObject.SetActive(isExpanded && isVisible);
        ItemSelectsHolder.gameObject.SetActive(isExpanded && isVisible);
        // The state is read back from the holder, not taken from isExpanded, so when changing is
        // not allowed the slot counts as collapsed even after an expand request.
        _isItemsSelectExpaned = ItemSelectsHolder.gameObject.activeSelf;
        //если окно выбора раскрыто, регистрируем действия мыши по выходу за рамки минименю
        if (isExpanded)
        {
            TryRegisterMouseActions();
        }
        else
        {
            TryUnregisterMouseActions();
        }
    }

    private void TryRegisterMouseActions()
    {
        if (!_mouseActionsRegistered)
        {
            StaticTagFinder.ControlsManager.RegisterMouseAction(SiegeMouse.LeftMouseDown, CloseItemsMenuOnClick);
            StaticTagFinder.ControlsManager.RegisterMouseAction(SiegeMouse.RightMouseDown, CloseItemsMenuOnClick);
            _mouseActionsRegistered = true;
        }
    }

    private void TryUnregisterMouseActions()
    {
        if (_mouseActionsRegistered)
        {
            StaticTagFinder.ControlsManager.UnregisterMouseAction(SiegeMouse.LeftMouseDown, CloseItemsMenuOnClick);
            StaticTagFinder.ControlsManager.UnregisterMouseAction(SiegeMouse.RightMouseDown, CloseItemsMenuOnClick);
            _mouseActionsRegistered = false;
        }
    }

    private void CloseItemsMenuOnClick()
    {
        // A left or right press over the slot or any of its selectors leaves the list open. A
        // press anywhere else closes it.
        if (!IsPointerOverEqOrItemSelect())
        {
            SetChangeItemButtonState(false);
            // SetChangeItemButtonState(false) has already unregistered the callbacks, so the flag
            // turns this call into a no-op.
            TryUnregisterMouseActions();
        }
    }

    private bool IsPointerOverEqOrItemSelect()
    {
        for (var i = 0; i < _uiItemSelects.Count; i++)
        {
            if (_uiItemSelects[i].IsPointerOver)
            {
                return true;
            }
        }

        return _isPointerOver;
    }

    public bool CanChangeItems()
    {
        var canSelect = false;
        // Example: an empty slot with an empty candidate list gives false, which hides both
        // buttons and the holder.
        if (_currentItem == null || _currentItem.Id == int.MaxValue)
        {
            //текущего предмета нет или это "пустой" предмет. если есть доступные для выбора - разрешаем менять
            canSelect = _itemsToSelect.Count > 0;
        }
        else
        {
            //разрешаем менять всегда, т.к. есть кулак
            canSelect = true;
        }

        return canSelect;
    }

    public void OnItemSelected(Item item)
    {
        // This only forwards the choice. The slot's icon and lists change only when Init runs
        // again.
        _characterEquipment.TryToEquipItem(item, true);
    }

    public void OnFistSelected()
    {
        _characterEquipment.TryToEquipItem(null, false);
    }

    public bool IsPointerOverUi()
    {
        // EquipmentSlotAnimator uses this to decide whether the pointer is on this slot.
        return _isPointerOver;
    }
}
