/*
 * Edits a plain list of item ids through an editor inventory view. The list given to Init is kept
 * by reference, so adding or removing items changes the caller's list itself. Double-clicks in the
 * editor inventory and drops onto the container both go through the same checks: ignore lootpacks
 * and apply the optional filter. Each change rebuilds the preview grid and raises
 * OnContainerRefresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class UiSingleItemListInventoryEditor : UiEditorItemsWindow
{
    public Action OnContainerRefresh;
    /// <summary>
    /// Holds the same list object passed to Init, not a copy.
    /// </summary>
    private List<int> _itemIds;
    /// <summary>
    /// An optional filter on item ids. When it is null, every non-lootpack item is accepted.
    /// </summary>
    private Func<int, bool> _conditionToAddItem;
    private EditorInventory _singleItemListEditorInventory;

    public bool IsItemIdsListEmpty => _itemIds == null || _itemIds.Count == 0;

    public void Init(List<int> items, Func<int, bool> conditionToAddItem = null)
    {
        _conditionToAddItem = conditionToAddItem;
        _itemIds = items;
        InitEditorInventory();
        RefreshContainer();
    }
    
    private void InitEditorInventory()
    {
        // The inventory and its double-click subscription are created only once, so calling Init
        // again doesn't stack handlers.
        if (_singleItemListEditorInventory == null)
        {
            _singleItemListEditorInventory = new EditorInventory(true);
            _singleItemListEditorInventory.OnDoubleClickReceived += HandleDoubleClickReceived;
        }
        // This runs on every Init, so this editor's inventory becomes the active one again.
        SetThisInventoryAsActive();
    }

    public void HandleDoubleClickReceived(Item item)
    {
        if (item != null && !(item is LootpackItem))
        {
            if (_conditionToAddItem != null)
            {
                if (_conditionToAddItem(item.Id))
                { 
                    AddItem(item.Id, 1, 1);
                }
            }
            else
            {
                AddItem(item.Id, 1, 1);
            }
        }
    }

    public void SetThisInventoryAsActive()
    {
        EditorInventory.SetActiveInventory(_singleItemListEditorInventory);
    }

    void OnDisable()
    {
        // Clears the active inventory when the window is disabled, so double-clicks no longer
        // reach this editor.
        EditorInventory.ResetActiveInventory();
    }

    public override void DropItemToContainer()
    {
        if (DraggedItem != null)
        {
            // The dragged-item visual is moved out of view whether or not the item is then
            // accepted.
            EditorSTF.UiEditorManager.UiDraggedItem.transform.position = EditorSTF.UiEditorManager.OutOfViewPosition;
            if (!(DraggedItem is LootpackItem))
            {
                if (_conditionToAddItem != null)
                {
                    if (_conditionToAddItem(DraggedItem.Id))
                    { 
                        AddItem(DraggedItem.Id, 1, 1);
                    }
                }
                else
                {
                    AddItem(DraggedItem.Id, 1, 1);
                }
            }
        }
    }

    public override void RefreshContainer()
    {
        // Every previous preview child is destroyed before the grid is rebuilt from _itemIds.
        int count = PreviewedItemsHolder.childCount;
        for (int i = count - 1; i >= 0; i--)
        {
            Destroy(PreviewedItemsHolder.GetChild(i).gameObject);
        }

        var itemPrefabToUse = _smallItems ? UiEditorItemSmallPrefab : UiEditorItemPrefab;

        for (int i = 0; i < _itemIds.Count; i++)
        {
            _uiPreviewItems.Clear();
            var uiEditorItem = Instantiate(itemPrefabToUse, PreviewedItemsHolder);
            // Each id spawns a fresh item with amount 1, used only to draw the preview.
            Item item = StaticTagFinder.ItemDatabase.SpawnItemOfID(_itemIds[i], 1, -1f);
            uiEditorItem.Init(item, this, false, true);
            _uiItems.Add(uiEditorItem);
        }
        var prefabRect = ((RectTransform)itemPrefabToUse.transform).rect;
        // The grid cell size follows the chosen prefab's rect, so small and normal previews each
        // get a matching cell.
        GridGroup.cellSize = new Vector2(prefabRect.width, prefabRect.height);

        if (OnContainerRefresh != null)
        {
            OnContainerRefresh();
        }
    }

    public override void AddItem(int id, int minAmount, int maxAmount, int lootpackId = -1)
    {
        // Duplicate ids are skipped, and the amount arguments are ignored. The list holds ids
        // only.
        if (!_itemIds.Contains(id))
        {
            _itemIds.Add(id);
        }
        RefreshContainer();
    }

    public override void RemoveItem(Item item)
    {
        if (_itemIds.Contains(item.Id))
        {
            _itemIds.Remove(item.Id);
        }
        RefreshContainer();
    }
}
