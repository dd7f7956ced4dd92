/*
 * A slot for rummage inventory rows that edits the quantity and percent chance of a
 * RandomValueChance through two input fields. Init always passes a null inventory, so these slots
 * never subscribe an inventory to double clicks. Each update handler writes the accepted value to
 * the data record and, when the shown item is a RandomItem, to that item too, then rewrites the
 * field from the record, so rejected input reverts on screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEditorItemChance : UiEditorItem
{
    public TMP_InputField QuantityInputField;
    public TMP_InputField ChanceInputField;

    /// <summary>
    /// Parsed quantities are clamped to this range; for example 250 is stored as 100.
    /// </summary>
    const int _MIN_QUANTITY = 1;
    const int _MAX_QUANTITY = 100;

    private RandomValueChance _itemData;
    private UiRummageInventoryEditor _controller;

    public override void Init(Item item, IEditorItemContaier container, bool isContextMenuBlocked = false, bool hideAmount = false, EditorInventory editorInventory = null)
    {
        base.Init(item, container, isContextMenuBlocked, hideAmount, null);
    }

    public void SetData(RandomValueChance itemData, UiRummageInventoryEditor controller)
    {
        _itemData = itemData;
        _controller = controller;

        QuantityInputField.text = _itemData.GetAmount();
        ChanceInputField.text = _itemData.Chance.ToString();
    }

    public void DeleteButtonClick()
    {
        _controller.RemoveItem(_item);
    }

    public void UpdateItemAmount(string input)
    {
        int result; 
        if(ExtensionMethods.TryPositiveIntParse(input, out result))
        {
            if(result < _MIN_QUANTITY)
            {
                result = _MIN_QUANTITY;
            } 

            if(result > _MAX_QUANTITY)
            {
                result = _MAX_QUANTITY;
            }

            // A fixed quantity, so Min and Max get the same value.
            _itemData.Min = result;
            _itemData.Max = result;

            RandomItem randomItem = _item as RandomItem;

            if(randomItem != null)
            {
                randomItem.MinAmount = result;
                randomItem.MaxAmount = result;
            }
        }

        QuantityInputField.text = _itemData.GetAmount();
    }

    public void UpdateChance(string input)
    {
        float result; 
        // Values above 100 are rejected rather than clamped, e.g. "150" leaves Chance as it was
        // and the field shows the old value again.
        if(ExtensionMethods.TryPositiveFloatParse(input, out result) && result <= 100)
        {
            _itemData.Chance = result;

            RandomItem randomItem = _item as RandomItem;

            if(randomItem != null)
            {
                randomItem.Chance = result;
            }
        }

        ChanceInputField.text = _itemData.Chance.ToString();
    }
}
