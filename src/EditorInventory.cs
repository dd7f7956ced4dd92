/*
 * Keeps one static active inventory and gives each inventory four item events that its handler
 * methods raise. The active inventory is set through SetActiveInventory, which accepts only
 * inventories built with canBeActive true, and falls back to a shared default instance whenever it
 * is null.
 */
using System;
using UnityEngine;

public class EditorInventory
{
    public EditorInventory(bool canBeActive)
    {
        CanBeActive = canBeActive;
    }

    private static EditorInventory activeInventory_;

    /// <summary>
    /// The getter never returns null: a null field is replaced by the default instance on the next
    /// read, including after SetActiveInventory(null).
    /// </summary>
    public static EditorInventory ActiveInventory
    {
        get
        {
            if (activeInventory_ == null)
            {
                activeInventory_ = _DefaultInstance;
            }

            return activeInventory_;
        }
        private set
        {
            activeInventory_ = value;
        }
    }

    public bool CanBeActive { get; private set; }

    /// <summary>
    /// Each handler raises its event only when it has subscribers, so calling it on an inventory
    /// nobody listens to does nothing.
    /// </summary>
    public void DoubleClickHandler(Item item)
    {
        if (OnDoubleClicked != null)
            OnDoubleClicked(item);
    }

    public void OnDoubleClickReceivedHandler(Item item)
    {
        if (OnDoubleClickReceived != null)
            OnDoubleClickReceived(item);
    }

    public void SingleLeftClickHandler(Item item)
    {
        if (OnSingleLeftClicked != null)
            OnSingleLeftClicked(item);
    }

    public void OnSingleLeftClickReceivedHandler(Item item)
    {
        if (OnSingleLeftClickReceived != null)
            OnSingleLeftClickReceived(item);
    }

    public static void SetActiveInventory(EditorInventory inventory)
    {
        // Null passes the check and clears the field, which the getter then turns back into the
        // default instance. A non-null inventory with CanBeActive false leaves the active one
        // unchanged and logs an error.
        if (inventory == null || inventory.CanBeActive)
            ActiveInventory = inventory;
        else
            Debug.LogErrorFormat("This inventory can't be set as active: {0}", inventory.ToString());
    }

    public static void ResetActiveInventory()
    {
        SetActiveInventory(_DefaultInstance);
    }

    private static EditorInventory _DefaultInstance
    {
        get
        {
            return defaultInstance_;
        }
    }

    // ---

    private static EditorInventory defaultInstance_ = new EditorInventory(true);

    #region Events

    public event Action<Item> OnDoubleClicked;

    public event Action<Item> OnDoubleClickReceived;

    public event Action<Item> OnSingleLeftClicked;

    public event Action<Item> OnSingleLeftClickReceived;

    #endregion
}
