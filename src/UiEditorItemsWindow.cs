/*
 * Keeps a list of Item objects and shows it as a grid of UiEditorItem views under
 * PreviewedItemsHolder. Items arrive by drop or by double click. Lootpacks and single-stack items
 * go straight to AddItem, and stackable ones go to UiItemManage so an amount can be chosen, with
 * this window passed as the container. Each AddItem rebuilds the whole grid and raises
 * OnItemAddedOrRemoved. Database events keep held items in sync, and one coroutine slot restores
 * scroll positions after the frame ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiEditorItemsWindow : MonoBehaviour, IEditorItemContaier
{
    public UiDropField UiDropField;
    public Transform PreviewedItemsHolder;
    public UiEditorItem UiEditorItemPrefab;
    public UiEditorItem UiEditorItemSmallPrefab;
    public UiEditorItem UiLootpackItemPrefab;
    public GridLayoutGroup GridGroup;
    /// <summary>
    /// Holds the items themselves; InitPreviewItems rebuilds _uiItems from this list.
    /// </summary>
    protected List<Item> _items = new List<Item>();
    protected List<UiEditorItem> _uiPreviewItems = new List<UiEditorItem>();
    protected List<UiEditorItem> _uiItems = new List<UiEditorItem>();
    /// <summary>
    /// When true, InitPreviewItems uses the small prefab.
    /// </summary>
    protected bool _smallItems;
    public Item DraggedItem => EditorSTF.UiEditorManager.DraggedItem;

    public bool IsListEmpty => this._items.Count == 0;

    public event System.Action OnItemAddedOrRemoved;

    /// <summary>
    /// Subscribes to the static database events here. OnDestroy removes the same handlers so the
    /// database keeps no reference to a destroyed window.
    /// </summary>
    protected virtual void Start()
    {
        StaticTagFinder.ItemDatabase.OnItemModelDataChanged += UpdateItemsWithId;
        StaticTagFinder.ItemDatabase.OnItemRemoved += OnItemRemoved;
        if (this.UiDropField != null)
            this.UiDropField.SetActionOnDrop(new Action(this.DropItemToContainer));
    }

    protected virtual void OnDestroy()
    {
        StaticTagFinder.ItemDatabase.OnItemModelDataChanged -= UpdateItemsWithId;
        StaticTagFinder.ItemDatabase.OnItemRemoved -= OnItemRemoved;
    }

    /// <summary>
    /// Walks backward so that if RemoveItem takes an entry out of _items, the indices still to
    /// visit stay valid. The event fires once after the loop, even when no item matched.
    /// </summary>
    private void OnItemRemoved(int id)
    {
        if (this._items == null)
            return;
        for (int index = this._items.Count - 1; index >= 0; --index)
        {
            if (this._items[index].Id == id)
                this.RemoveItem(this._items[index]);
        }
        this.CallOnItemAddedOrRemoved();
    }

    /// <summary>
    /// Copies Name, Description and MaxStack from the database entry into every held item with that
    /// Id, so duplicates are all updated. Amounts are kept, and the grid is not rebuilt here.
    /// </summary>
    private void UpdateItemsWithId(int itemId)
    {
        if (this._items == null)
            return;
        for (int index = 0; index < this._items.Count; ++index)
        {
            if (this._items[index].Id == itemId)
            {
                this._items[index].Name = StaticTagFinder.ItemDatabase.GetItemRefByItemID(itemId).Name;
                this._items[index].Description = StaticTagFinder.ItemDatabase.GetItemRefByItemID(itemId).Description;
                this._items[index].MaxStack = StaticTagFinder.ItemDatabase.GetItemRefByItemID(itemId).MaxStack;
            }
        }
    }

    /// <summary>
    /// Lootpacks are added by their LootpackId, and MaxStack 1 items are added as one fixed unit.
    /// Anything stackable opens UiItemManage so the user picks an amount.
    /// </summary>
    public void AddItemByDoubleClick(Item item)
    {
        if (item is LootpackItem)
            this.AddItem(1, 1, 1, ((LootpackItem)item).LootpackId);
        else if (item.MaxStack == 1)
            this.AddItem(item.Id, 1, 1);
        else
            EditorSTF.UiEditorManager.UiItemManage.Init(item, this, true, string.Empty);
    }

    /// <summary>
    /// A lootpackId other than -1 takes priority, and id and the amounts are then ignored. Equal
    /// positive bounds give a fixed stack: 2,2 makes an item of amount 2. A larger positive max
    /// gives a RandomItem, for example 1,5. Any other input, such as 3,2 or 0,0, only logs a
    /// warning, but the grid is still rebuilt and the event still raised.
    /// </summary>
    public virtual void AddItem(int id, int minAmount, int maxAmount, int lootpackId = -1)
    {
        if (lootpackId != -1)
        {
            LootpackItem item = StaticTagFinder.ItemDatabase.SpawnLootpackItem(lootpackId);
            this._items.Add(item);
        }
        else if (minAmount == maxAmount && maxAmount > 0)
        {
            Item item = StaticTagFinder.ItemDatabase.CreateNewItem(id, minAmount);
            this._items.Add(item);
        }
        else if (maxAmount > minAmount && maxAmount > 0)
        {
            RandomItem newRandomItem = StaticTagFinder.ItemDatabase.CreateNewRandomItem(id, minAmount, maxAmount, 0);
            this._items.Add(newRandomItem);
        }
        else
        {
            Debug.LogWarning("Can't add item. Wrong input.");
        }
        this.RefreshContainer();
        this.CallOnItemAddedOrRemoved();
    }

    /// <summary>
    /// Returns if nothing is being dragged. Otherwise it moves the dragged visual off screen and
    /// then makes the same three-way choice as AddItemByDoubleClick.
    /// </summary>
    public virtual void DropItemToContainer()
    {
        if (this.DraggedItem == null)
            return;
        EditorSTF.UiEditorManager.UiDraggedItem.transform.position = EditorSTF.UiEditorManager.OutOfViewPosition;
        if (this.DraggedItem is LootpackItem)
            this.AddItem(1, 1, 1, ((LootpackItem)this.DraggedItem).LootpackId);
        else if (this.DraggedItem.MaxStack == 1)
            this.AddItem(this.DraggedItem.Id, 1, 1);
        else
            EditorSTF.UiEditorManager.UiItemManage.Init(this.DraggedItem, this, true, string.Empty);
    }

    /// <summary>
    /// Destroys the old views in reverse child order, and Unity defers the actual destruction to
    /// the end of the frame. It then creates one view per item from the prefab chosen by
    /// _smallItems. The grid cell size is read from that prefab's RectTransform, so every cell
    /// matches the prefab.
    /// </summary>
    protected virtual void InitPreviewItems()
    {
        for (int index = this.PreviewedItemsHolder.childCount - 1; index >= 0; --index)
            UnityEngine.Object.Destroy(PreviewedItemsHolder.GetChild(index).gameObject);
        UiEditorItem uiEditorItem = this._smallItems ? this.UiEditorItemSmallPrefab : this.UiEditorItemPrefab;
        this._uiPreviewItems.Clear();
        this._uiItems.Clear();
        for (int index = 0; index < this._items.Count; ++index)
        {
            UiEditorItem uiEditorItem1 = UnityEngine.Object.Instantiate<UiEditorItem>(uiEditorItem, this.PreviewedItemsHolder);
            uiEditorItem1.Init(this._items[index], this, false, false);
            this._uiItems.Add(uiEditorItem1);
        }
        this.GridGroup.cellSize = new Vector2(((RectTransform)uiEditorItem.transform).rect.width, ((RectTransform)uiEditorItem.transform).rect.height);
    }

    protected virtual void CallOnItemAddedOrRemoved()
    {
        if (this.OnItemAddedOrRemoved == null)
            return;
        this.OnItemAddedOrRemoved();
    }

    public virtual void RefreshContainer()
    {
        if (this._items == null)
            return;
        this.InitPreviewItems();
    }

    public virtual void RemoveItem(Item item)
    {
    }

    /// <summary>
    /// Holds the running restore coroutine. While it is set, new restore requests are ignored, so
    /// only one restore runs at a time.
    /// </summary>
    private Coroutine _scrollerCoroutine;

    /// <summary>
    /// Also refuses when the scroll rect is inactive in the hierarchy.
    /// </summary>
    public void TryToRestoreSingleScrollRectPosition(ScrollRect scrollRect)
    {
        if (!(this._scrollerCoroutine == null) || !scrollRect.gameObject.activeInHierarchy)
            return;
        this._scrollerCoroutine = this.StartCoroutine(this.ForceScrollToPos(scrollRect));
    }

    public void TryToRestoreScrollBarPositions(ScrollRect scrollRect1, ScrollRect scrollRect2)
    {
        if (!(this._scrollerCoroutine == null))
            return;
        this._scrollerCoroutine = this.StartCoroutine(this.RestoreScrollBarPositions(scrollRect1, scrollRect2));
    }

    /// <summary>
    /// Captures both normalized positions now and writes them back after WaitForEndOfFrame. This
    /// undoes any scroll change made later in the same frame, such as one caused by a grid rebuild.
    /// Inactive rects are skipped, and clearing the slot at the end allows the next request.
    /// </summary>
    private IEnumerator RestoreScrollBarPositions(ScrollRect scrollRect1, ScrollRect scrollRect2)
    {
        Vector2 pos1 = scrollRect1.normalizedPosition;
        Vector2 pos2 = scrollRect2.normalizedPosition;
        yield return new WaitForEndOfFrame();
        if (scrollRect1.gameObject.activeInHierarchy)
            scrollRect1.normalizedPosition = pos1;
        if (scrollRect2.gameObject.activeInHierarchy)
            scrollRect2.normalizedPosition = pos2;
        this._scrollerCoroutine = null;
    }

    /// <summary>
    /// Works like RestoreScrollBarPositions for one rect: capture, wait for end of frame, restore
    /// if active, then clear the slot.
    /// </summary>
    private IEnumerator ForceScrollToPos(ScrollRect rectToRestore)
    {
        Vector2 pos = rectToRestore.normalizedPosition;
        yield return new WaitForEndOfFrame();
        if (rectToRestore.gameObject.activeInHierarchy)
            rectToRestore.normalizedPosition = pos;
        this._scrollerCoroutine = null;
    }
}
