/*
 * Shows a context menu next to the cursor for one item in an item container, offering quantity
 * edit, property edit and delete. Pointer enter and exit events keep _mouseOnUi current, and
 * Update closes the menu on any left or right click made outside it.
 */
using static EditorSTF;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiItemEditContextMenu : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
{
    private Item _item;
    private IEditorItemContaier _container;
    /// <summary>
    /// Screen offset from the cursor, scaled by the canvas scale factor in Init; at scale 1.5 the
    /// menu is placed at (-30, 90) from the mouse.
    /// </summary>
    private Vector2 _itemButtonsOffset = new Vector2(-20, 60);
    bool _mouseOnUi = false;

    /// <summary>
    /// Any left or right mouse press while the pointer is outside the menu closes it; clicks inside
    /// it are left to the buttons.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            if (!this._mouseOnUi)
            {
                this.CloseContextMenu();
            }
        }
    }

    private void CloseContextMenu()
    {
        this.gameObject.SetActive(false);
        EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
    }

    /// <summary>
    /// Opens the item manage window for this item and container, passing false and an empty string,
    /// then closes the menu.
    /// </summary>
    public void EditQuantityClick()
    {
        EditorSTF.UiEditorManager.UiItemManage.Init(this._item, this._container, false, string.Empty);
        this.CloseContextMenu();
    }

    public void PropertiesClick()
    {
        // The dropdown switch, the economy tab change and the edit request run in this order
        // before the menu closes.
        EditorSTF.UiEditorManager.TabDropdown.value = 2; //index of TabDropdown to show items tab
        EditorSTF.UiEditorManager._UiEconomyEditor.ChangeTab(EconomyTab.Items);
        EditorSTF.EditorItemsController.TryToEdit(this._item.Id);
        this.CloseContextMenu();
    }

    /// <summary>
    /// Removes the item from its container, closes the menu, then refreshes the properties panel
    /// with true.
    /// </summary>
    public void DeleteClick()
    {
        this._container.RemoveItem(this._item);  
        this.CloseContextMenu();
        EditorSTF.UiEditorManager.UiPropertiesPanel.Refresh(true);
    }

    /// <summary>
    /// Hides any open item tooltip before showing the menu, then places the menu at the mouse
    /// position plus the scaled offset.
    /// </summary>
    public void Init(IEditorItemContaier container, Item item, Vector2 posOnScreen)
    {
        this._container = container;
        this._item = item;
        EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
        this.gameObject.SetActive(true);
        this.transform.position = (Vector3)(EditorSTF.UiEditorManager.Canvas.scaleFactor * _itemButtonsOffset) + Input.mousePosition;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this._mouseOnUi = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this._mouseOnUi = false;
    }
}
