using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grid of every item of the item database, or of every lootpack of the edited mod, from which
/// items are dragged into the editor's drop fields and lists. A double click on a tile passes the
/// item to the active editor inventory. Tiles can be greyed out and refused by component type.
/// </summary>
public class UiItemsPalette : MonoBehaviour, IEditorItemContaier
{
    public enum Mode
    {
        DefaultItems,
        Lootpacks
    }

    public Button DefaultItemsButton;
    public Button LootpackItemsButton;
    public Color SelectedButtonColor = Color.white;
    public Color NotSelectedButtonColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    public Transform ItemsHolder;
    public GridLayoutGroup GridGroup;
    public UiEditorItem UiEditorItemPrefab;
    public UiEditorItem UiLootpackItemPrefab;
    /// <summary>
    /// Tile that adds a new item to the database; shown last, and only when items may be edited.
    /// </summary>
    public UiEditorItem UiNewItemPrefab;

    private Mode _mode = Mode.DefaultItems;
    private bool _hideAmounts;
    private bool _allowItemEditing;
    private bool _allowLootpacks;
    private ItemComponentType[] _allowedComponents;
    private bool _buttonsInitialized;
    private bool _subscribedToDatabase;
    private EditorInventory _paletteInventory;
    private readonly List<UiEditorItem> _uiItems = new List<UiEditorItem>();

    private void OnDestroy()
    {
        if (_subscribedToDatabase && StaticTagFinder.ItemDatabase != null)
        {
            StaticTagFinder.ItemDatabase.OnItemModelDataChanged -= OnItemDatabaseChanged;
            StaticTagFinder.ItemDatabase.OnItemRemoved -= OnItemDatabaseChanged;
        }
    }

    /// <summary>
    /// Sets the palette up and fills it. columns, cellSize and spacing shape the grid and
    /// paletteHeight is the height of the palette's rect. Without allowLootpacks the lootpack
    /// button is hidden and the palette shows items. May be called again to change the setup.
    /// </summary>
    public void InitPalette(bool hideAmounts, bool allowItemEditing, bool allowLootpacks, int columns, float paletteHeight, float cellSize, float spacing)
    {
        _hideAmounts = hideAmounts;
        _allowItemEditing = allowItemEditing;
        _allowLootpacks = allowLootpacks;

        if (GridGroup != null)
        {
            GridGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            GridGroup.constraintCount = columns;
            GridGroup.cellSize = new Vector2(cellSize, cellSize);
            GridGroup.spacing = new Vector2(spacing, spacing);
        }

        RectTransform rectTransform = transform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.SetHeight(paletteHeight);
        }

        if (_paletteInventory == null)
        {
            // The palette's own inventory can never be the active one; it only forwards double
            // clicks to the inventory that is.
            _paletteInventory = new EditorInventory(false);
            _paletteInventory.OnDoubleClicked += item => EditorInventory.ActiveInventory.OnDoubleClickReceivedHandler(item);
        }

        InitButtons();
        SubscribeToDatabase();

        if (!_allowLootpacks)
        {
            _mode = Mode.DefaultItems;
        }

        LootpackItemsButton.gameObject.SetActive(_allowLootpacks);
        SelectMode(_mode);
    }

    public Mode GetSelectedMode()
    {
        return _mode;
    }

    public void SelectMode(Mode mode)
    {
        _mode = mode == Mode.Lootpacks && !_allowLootpacks ? Mode.DefaultItems : mode;
        DefaultItemsButton.image.color = _mode == Mode.DefaultItems ? SelectedButtonColor : NotSelectedButtonColor;
        LootpackItemsButton.image.color = _mode == Mode.Lootpacks ? SelectedButtonColor : NotSelectedButtonColor;
        RefreshContainer();
    }

    /// <summary>
    /// Greys out and refuses every tile whose item has none of the given component types, e.g.
    /// only food and drink stay usable. Lootpacks have no components and are always refused then.
    /// The filter stays until UnblockAllItems.
    /// </summary>
    public void BlockItemsWithComponentsExcept(params ItemComponentType[] allowedComponents)
    {
        _allowedComponents = allowedComponents;
        ApplyBlocking();
    }

    public void UnblockAllItems()
    {
        _allowedComponents = null;
        ApplyBlocking();
    }

    #region IEditorItemContaier

    /// <summary>
    /// Rebuilds the tiles of the current mode, so the lootpack tiles show current counts.
    /// </summary>
    public void RefreshContainer()
    {
        for (int i = 0; i < _uiItems.Count; i++)
        {
            if (_uiItems[i] != null)
            {
                Destroy(_uiItems[i].gameObject);
            }
        }

        _uiItems.Clear();

        if (_mode == Mode.Lootpacks)
        {
            List<LootpackItem> lootpacks = EditorSTF.ModData.GetLootpackItems();
            for (int i = 0; i < lootpacks.Count; i++)
            {
                AddTile(UiLootpackItemPrefab != null ? UiLootpackItemPrefab : UiEditorItemPrefab, lootpacks[i]);
            }
        }
        else
        {
            List<Item> items = new List<Item>();
            List<Item> databaseItems = StaticTagFinder.ItemDatabase.Items;
            for (int i = 0; i < databaseItems.Count; i++)
            {
                // Copies are shown, so the tiles never change the database entries.
                items.Add(StaticTagFinder.ItemDatabase.CreateNewItem(databaseItems[i].Id, databaseItems[i].MaxStack));
            }

            items.Sort(ItemComparer.CompareBySortingOrderAndIdAndAmountAndRottingState);
            for (int i = 0; i < items.Count; i++)
            {
                AddTile(UiEditorItemPrefab, items[i]);
            }

            if (_allowItemEditing && UiNewItemPrefab != null)
            {
                AddTile(UiNewItemPrefab, StaticTagFinder.ItemDatabase.GetCopiedNewEditorItem());
            }
        }

        ApplyBlocking();
    }

    /// <summary>
    /// The palette mirrors the database and lootpack list, so an item dragged from it onto a bin
    /// leaves nothing to remove; the tiles are only rebuilt.
    /// </summary>
    public void RemoveItem(Item item)
    {
        RefreshContainer();
    }

    /// <summary>
    /// Items are not added to a palette; new items are made through the new item tile.
    /// </summary>
    public void AddItem(int id, int minAmount, int maxAmount, int lootpackId = -1)
    {
        RefreshContainer();
    }

    #endregion

    private void AddTile(UiEditorItem prefab, Item item)
    {
        UiEditorItem uiItem = Instantiate(prefab, ItemsHolder);
        uiItem.Init(item, this, !_allowItemEditing, _hideAmounts, _paletteInventory);
        _uiItems.Add(uiItem);
    }

    private void ApplyBlocking()
    {
        for (int i = 0; i < _uiItems.Count; i++)
        {
            UiEditorItem uiItem = _uiItems[i];
            Item item = uiItem.GetItem();
            bool blocked = _allowedComponents != null && _allowedComponents.Length > 0 && (item == null || !item.HasComponent(_allowedComponents));
            uiItem.SetBlocked(blocked);
        }
    }

    private void InitButtons()
    {
        if (_buttonsInitialized)
        {
            return;
        }

        DefaultItemsButton.onClick.AddListener(() => SelectMode(Mode.DefaultItems));
        LootpackItemsButton.onClick.AddListener(() => SelectMode(Mode.Lootpacks));
        _buttonsInitialized = true;
    }

    private void SubscribeToDatabase()
    {
        if (_subscribedToDatabase)
        {
            return;
        }

        StaticTagFinder.ItemDatabase.OnItemModelDataChanged += OnItemDatabaseChanged;
        StaticTagFinder.ItemDatabase.OnItemRemoved += OnItemDatabaseChanged;
        _subscribedToDatabase = true;
    }

    private void OnItemDatabaseChanged(int itemId)
    {
        RefreshContainer();
    }
}
