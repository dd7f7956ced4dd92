/*
 * Turns a drop field into a bin. Dropping an item on it asks the editor manager to delete that
 * item and then raises OnItemDeleted.
 */
using System;
using static EditorSTF;
using UnityEngine;

public class UiBinItems : MonoBehaviour
{
    public UiDropField UiDropField;

    public event Action OnItemDeleted;

    private void Start()
    {
        // The drop action is wired only when a drop field has been assigned.
        if (UiDropField != null)
        {
            UiDropField.SetActionOnDrop(DeleteItemDropField);
        }
    }

    public void DeleteItemDropField()
    {
        EditorSTF.UiEditorManager.TryToDeleteItem();
        OnItemDeleted?.Invoke();
    }
}
