/*
 * Base for item context menus. Subclasses position and fill the menu in Init and wire the buttons
 * in SetButtons. While the menu is enabled, left and right mouse-up both call Hide. Hide closes
 * the menu unless the pointer is still over the slot and inventory of the item it was opened for.
 */
using UnityEngine;

public abstract class UiContextMenuBase : UiBaseObject
{
    /// <summary>
    /// Offset from the item's screen position; subclasses scale it by the canvas factor.
    /// </summary>
    public Vector2 ItemButtonsOffset;

    /// <summary>
    /// Set by the subclass Init and read by Hide, so Init must run before any mouse-up reaches
    /// Hide.
    /// </summary>
    protected Item _item;

    public abstract void Init(Item item, Vector2 itemPosOnScreen);

    protected abstract void SetButtons();

    protected virtual void Start()
    {
        Type = UiSelectableType;

        SubscribeToDisabler();
    }

    /// <summary>
    /// Registering in OnEnable and unregistering in OnDisable ties the click-away handlers to the
    /// menu's own enabled time.
    /// </summary>
    protected virtual void OnEnable()
    {
        StaticTagFinder.ControlsManager.RegisterMouseAction(SiegeMouse.LeftMouseUp, Hide);
        StaticTagFinder.ControlsManager.RegisterMouseAction(SiegeMouse.RightMouseUp, Hide);
    }

    protected virtual void OnDisable()
    {
        StaticTagFinder.ControlsManager.UnregisterMouseAction(SiegeMouse.LeftMouseUp, Hide);
        StaticTagFinder.ControlsManager.UnregisterMouseAction(SiegeMouse.RightMouseUp, Hide);
    }

    protected virtual void OnDestroy()
    {
        UnubsribeFromDisabler();
    }

    public void SetActive(Item item, Vector2 itemPosOnScreen)
    {
        // && binds tighter than ||, so the menu closes if it is already open for this same item or
        // if the item is in use. Any other item reopens it through Init.
        if (gameObject.activeSelf && item == _item || item.IsInUse)
        {
            ForceHide();
        }
        else
        {
            Init(item, itemPosOnScreen);
        }
    }

    public void Hide()
    {
        // A mouse-up over the same slot in the same inventory keeps the menu open; a mouse-up
        // anywhere else closes it.
        if(InventorySlot.MouseOnSlot != _item.Slot || InventorySlot.MouseOnInventory != _item.InInventory)
            ForceHide();
    }

    public virtual void ForceHide()
    {
        WantToBeActive = false;
        ChangeActivity();
    }
}
