/*
 * A checkbox tied to one item component type. AddOrRemoveComponent uses EditorItemsController to
 * add that component to the current item when checked and to remove it when unchecked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAvailableComponentToggle : UiCheckboxEditorEdit
{
    public ItemComponentType GetItemComponentType { get; private set; }
    public ItemPropertiesBaseData GetItemBaseData { get; private set; }

    public void Init(ItemComponentType type, ItemPropertiesBaseData itemData)
    {
        GetItemComponentType = type;
        GetItemBaseData = itemData;
    }

    public void AddOrRemoveComponent(bool state)
    {
        if (state)
        {
            EditorSTF.EditorItemsController.AddComponentToItem(GetItemBaseData, GetItemComponentType);
        }
        else
        {
            EditorSTF.EditorItemsController.RemoveComponentFromItem(GetItemBaseData, GetItemComponentType);
        }
    }

    /// <summary>
    /// Swaps the item while keeping the component type set by Init.
    /// </summary>
    public void SetItemData(ItemPropertiesBaseData itemData)
    {
        GetItemBaseData = itemData;
    }
}
