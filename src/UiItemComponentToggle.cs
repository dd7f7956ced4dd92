/*
 * Toggles one item component type on an item being edited. A click flips _isOn, shows or hides the
 * checkmark, and adds or removes the component through EditorItemsController, while SetToggle only
 * syncs the display from existing state.
 */
using static EditorSTF;
using UnityEngine;
using UnityEngine.UI;

public class UiItemComponentToggle : MonoBehaviour
{
    public GameObject CheckMark;
    public GameObject ToolTipHolder;
    public Text TooltipText;
    public Text ToggleName;

    private ItemPropertiesBaseData _itemData;
    /// <summary>
    /// Local copy of the checked state; ToggleClick flips it, so it must match the item's real
    /// state, which SetToggle sets.
    /// </summary>
    private bool _isOn = false;
    private ItemComponentType _type;

    public ItemComponentType GetItemComponentType()
    {
        return this._type;
    }

    public void SetItemData(ItemPropertiesBaseData itemData)
    {
        this._itemData = itemData;
    }
    public void ToggleClick()
    {
        this._isOn = !this._isOn;
        CheckMark.SetActive(this._isOn);
        if(this._isOn)
        {
            EditorSTF.EditorItemsController.AddComponentToItem(this._itemData, this._type);
        }
        else
        {
            EditorSTF.EditorItemsController.RemoveComponentFromItem(this._itemData, this._type);
        }
    }

    /// <summary>
    /// Updates the state and checkmark without calling the controller, so it does not add or remove
    /// components.
    /// </summary>
    public void SetToggle(bool state)
    {
        this._isOn = state;
        CheckMark.SetActive(state);
    }

    public void TooltipSetActive(bool state)
    {
        ToolTipHolder.SetActive(state);
    }

    /// <summary>
    /// The label shows the enum name; SetItemData can later change the target item while the type
    /// stays the same.
    /// </summary>
    public void Init(ItemComponentType type, ItemPropertiesBaseData itemData)
    {
        ToggleName.text = type.ToString();
        this._itemData = itemData;
        this._type = type;
    }
}
