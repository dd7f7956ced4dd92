/*
 * Shows one item slot, with an icon and an amount field, for many editor panels. Each Init
 * overload stores one owning controller and displays the item. RemoveItemClick checks the stored
 * controllers in a fixed order and forwards the removal to the first one that is set. During a
 * drag, the slot's ItemInfo is published on the editor manager for drop targets, and it is cleared
 * when the drag ends. The amount field writes into the stored ItemInfo, clamped to 1–999.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiCraftingItem : UiEditorItem
{
    public TMP_InputField UiInputField;
    public Button CloseButton;
    private const int _MIN_POSSIBLE_VALUE = 1;
    private const int _MAX_POSSIBLE_VALUE = 999;
    private UiCraftingRecipe _controller;
    private UiUpgradeEditTab _upgradeController;
    private UiWorkshopBuild _workshopController;
    private UiEatingPlaceEditTab _eatingPlaceController;
    private UiCraftingCommonInventoryTab _commonInventoryController;
    private UiRatTrapEditTab _ratTrapController;
    private UiRepairStage _repairController;
    private UiLootpackList _lootpackListController;
    private UiRequirementEditWindow _nodeRequirementController;
    private UiTodoRequirementEditWindow _todoRequirementController;
    private UiConsequenceEditWindow _consequenceController;
    private UiBastionEditorItemLabel _bastionLabelController;
    private UiDismantleEditTab _dismantleController;
    private UiTrebuchetEditTab _trebuchetController;
    private BastionItemEditorType _bastionItemEditorType;
    private ItemInfo _itemData;
    private RandomValue _randomValue;

    /// <summary>
    /// Builds a new ItemInfo from the id with amount 1. The amount field is left untouched, since
    /// SetItem is called with setInputField false. The eating-place and rat-trap overloads do the
    /// same.
    /// </summary>
    public void Init(int itemId, UiBastionEditorItemLabel controller, BastionItemEditorType type)
    {
        _bastionItemEditorType = type;
        _bastionLabelController = controller;

        _itemData = new ItemInfo();
        _itemData.Id = itemId;
        _itemData.Amount = 1;
        SetItem(_itemData, false);
    }

    public void Init(ItemInfo itemData, IEditorItemContaier container, UiCraftingRecipe controller)
    {
        // Only this overload sets ItemContainer; the other overloads leave it unchanged.
        ItemContainer = container;
        _controller = controller;
        SetItem(itemData);
    }

    public void Init(ItemInfo itemData, UiUpgradeEditTab upgradeController)
    {
        _upgradeController = upgradeController;
        SetItem(itemData);
    }

    public void Init(ItemInfo itemData, UiWorkshopBuild workshopController)
    {
        _workshopController = workshopController;
        SetItem(itemData);
    }

    public void Init(int itemId, UiEatingPlaceEditTab eatingPlaceController)
    {
        _eatingPlaceController = eatingPlaceController;

        _itemData = new ItemInfo();
        _itemData.Id = itemId;
        _itemData.Amount = 1;
        SetItem(_itemData, false);
    }

    public void Init(int itemId, UiRatTrapEditTab ratTrapController)
    {
        _ratTrapController = ratTrapController;

        _itemData = new ItemInfo();
        _itemData.Id = itemId;
        _itemData.Amount = 1;
        SetItem(_itemData, false);
    }

    public void Init(ItemInfo itemData, UiRepairStage repairController)
    {
        _repairController = repairController;
        SetItem(itemData);
    }

    public void Init(ItemInfo itemData, UiCraftingCommonInventoryTab commonInventoryController)
    {
        _commonInventoryController = commonInventoryController;
        SetItem(itemData);
    }

    public void Init(ItemInfo itemData, UiLootpackList lootpackListController)
    {
        _lootpackListController = lootpackListController;
        SetItem(itemData);
    }

    public void Init(ItemInfo itemData, UiRequirementEditWindow controller)
    {
        _nodeRequirementController = controller;
        SetItem(itemData);
    }

    public void Init(ItemInfo itemData, UiTodoRequirementEditWindow controller)
    {
        _todoRequirementController = controller;
        SetItem(itemData);
    }

    public void Init(ItemInfo itemData, UiConsequenceEditWindow controller)
    {
        _consequenceController = controller;
        SetItem(itemData);
    }

    public void Init(ItemInfo itemData, UiDismantleEditTab controller)
    {
        _dismantleController = controller;
        SetItem(itemData);
    }

    public void Init(ItemInfo itemData, UiTrebuchetEditTab controller)
    {
        _trebuchetController = controller;
        SetItem(itemData);
    }


    /// <summary>
    /// Stores the item data and re-enables the icon. The amount text is filled only when asked, and
    /// the shown sprite comes from an item spawned through GetItem.
    /// </summary>
    private void SetItem(ItemInfo itemData, bool setInputField = true)
    {
        _itemData = itemData;

        Icon.enabled = true;
        if (setInputField)
        {
            UiInputField.text = itemData.Amount.ToString();
        }

        _item = GetItem();
        // Falls back to the database's no-icon sprite when GetItem returns no item.
        Icon.sprite = _item == null ? StaticTagFinder.IODatabase.NoIconSprite : _item.Icon;
    }

    /// <summary>
    /// The first controller found in this chain wins, so if several Inits were called on the same
    /// slot, the later branches are never reached. The common-inventory branch forwards nothing.
    /// The item tooltip is hidden in every case, even when no controller is set.
    /// </summary>
    public void RemoveItemClick()
    {
        if (_upgradeController != null)
        {
            _upgradeController.RemoveItem(_itemData);
        }
        else if (_workshopController != null)
        {
            _workshopController.RemoveItem(_itemData);
        }
        else if (_controller != null)
        {
            _controller.RemoveItem(_itemData);
        }
        else if (_eatingPlaceController != null)
        {
            _eatingPlaceController.RemoveItem(_itemData);
        }
        else if (_commonInventoryController != null)
        {
        }
        else if (_ratTrapController != null)
        {
            _ratTrapController.RemoveItem(_itemData);
        }
        else if (_repairController != null)
        {
            _repairController.RemoveItem(_itemData);
        }
        else if (_nodeRequirementController != null)
        {
            _nodeRequirementController.RemoveItem(_itemData);
        }
        else if (_todoRequirementController != null)
        {
            _todoRequirementController.RemoveItem(_itemData);
        }
        else if (_consequenceController != null)
        {
            _consequenceController.RemoveItem(_itemData);
        }
        else if (_bastionLabelController != null)
        {
            _bastionLabelController.RemoveItem(_bastionItemEditorType);
        }
        else if (_dismantleController)
        {
            _dismantleController.RemoveItem(_itemData);
        }
        else if (_trebuchetController)
        {
            _trebuchetController.RemoveItem(_itemData);
        }

        EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
    }

    /// <summary>
    /// A non-negative LootpackIndex means the slot shows a lootpack item. Otherwise an item is
    /// spawned by id with the stored amount.
    /// </summary>
    private Item GetItem()
    {
        if (_itemData.LootpackIndex >= 0)
        {
            return StaticTagFinder.ItemDatabase.SpawnLootpackItem(_itemData.LootpackIndex);
        }
        else
        {
            return StaticTagFinder.ItemDatabase.SpawnItemOfID(_itemData.Id, _itemData.Amount);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        // Set at drag start and cleared at drag end, so it holds a value only while this slot is
        // being dragged.
        EditorSTF.UiEditorManager.DraggedItemInfoForCrafting = _itemData;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        EditorSTF.UiEditorManager.DraggedItemInfoForCrafting = null;
    }

    /// <summary>
    /// Parses the text and clamps it to the range 1 to 999, so "0" becomes 1 and "5000" becomes
    /// 999. Unparseable text leaves the amount unchanged. Either way, the field is rewritten with
    /// the stored amount. Only a repair-stage owner gets its total cost refreshed.
    /// </summary>
    public void UpdateItemAmount(string input)
    {
        int newInputValue = 1;
        if (input.TryIntParse(out newInputValue, int.MinValue, int.MaxValue))
        {
            if (newInputValue < _MIN_POSSIBLE_VALUE)
            {
                newInputValue = _MIN_POSSIBLE_VALUE;
            }

            if (newInputValue > _MAX_POSSIBLE_VALUE)
            {
                newInputValue = _MAX_POSSIBLE_VALUE;
            }

            _itemData.Amount = newInputValue;

            if (_repairController != null)
            {
                _repairController.UpdateTotalCost();
            }
        }

        UiInputField.text = _itemData.Amount.ToString();
    }

    /// <summary>
    /// Raises the shared EditorHotkeysController flag, and DeselectInputField lowers it again, so
    /// the two must be called in pairs.
    /// </summary>
    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
