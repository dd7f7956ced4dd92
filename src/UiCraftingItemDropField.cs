using System;
using UnityEngine;

/// <summary>
/// Drop target that hands the item dragged from an editor palette or list to the editor that owns
/// the field. The Init overload chosen decides which editor receives it; a field takes one owner,
/// and a later Init replaces it.
/// </summary>
public class UiCraftingItemDropField : UiDropField
{
    public void Init(UiCraftingRecipe recipe, bool isOutput = false)
    {
        SetActionOnDrop(() => DropDraggedItem(item => recipe.AddItem(item, isOutput)));
    }

    public void Init(UiBastionEditorItemLabel label, BastionItemEditorType type)
    {
        SetActionOnDrop(() => DropDraggedItem(item => label.AddItem(item, type)));
    }

    /// <summary>
    /// Item windows apply their own drop rules, such as asking for an amount.
    /// </summary>
    public void Init(UiEditorItemsWindow itemsWindow)
    {
        SetActionOnDrop(itemsWindow.DropItemToContainer);
    }

    public void Init(UiUpgradeEditTab controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    public void Init(UiWorkshopBuild controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    public void Init(UiEatingPlaceEditTab controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    public void Init(UiRatTrapEditTab controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    public void Init(UiRepairStage controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    public void Init(UiDismantleEditTab controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    public void Init(UiTrebuchetEditTab controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    public void Init(UiRequirementEditWindow controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    public void Init(UiTodoRequirementEditWindow controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    public void Init(UiConsequenceEditWindow controller)
    {
        SetActionOnDrop(() => DropDraggedItem(controller.AddItem));
    }

    /// <summary>
    /// Does nothing when no item is being dragged. Otherwise the drag visual is parked off screen
    /// first, as the item windows do, and the item is passed on.
    /// </summary>
    private void DropDraggedItem(Action<Item> addItem)
    {
        Item draggedItem = EditorSTF.UiEditorManager.DraggedItem;
        if (draggedItem == null)
        {
            return;
        }

        EditorSTF.UiEditorManager.UiDraggedItem.transform.position = EditorSTF.UiEditorManager.OutOfViewPosition;
        addItem(draggedItem);
    }
}
