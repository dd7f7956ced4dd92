/*
 * Holds the game's item catalogue as a Unity asset: the item list, the lootpack definitions and
 * the icon lookups built from project sprites. TryInitSpritesDict fills the icon lookups lazily on
 * the first icon query, keying project icons by path and mapping each item id to its icon path. In
 * mod mode that first query instead clears the lookups and rebuilds items, lootpacks and icons
 * from the current mod data, including custom PNG icons. SetBaseItems must run before any lootpack
 * query, because it creates both lootpack dictionaries. Factory methods copy entries from Items,
 * and events report model edits, removals and initialization.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CreateAssetMenu(fileName = "New ItemDB", menuName = "DBs/ItemDB")]
public class ItemDatabase : ScriptableObject
{
    [HideInInspector] public List<Item> Items = new List<Item>();

    /// <summary>
    /// Project sprites keyed by sprite name. LoadAllIcons keeps the paths unique, and
    /// TryInitSpritesDict depends on that because Dictionary.Add throws on a repeated key.
    /// </summary>
    [SerializeField] List<IconPath> _projectIcons = new List<IconPath>();
    public Sprite LootpackItemIcon;
    [HideInInspector] public NewEditorItem EditorNewItem;
    [HideInInspector] public bool IsInitialized;
    private bool _iconsInitialized;
    /// <summary>
    /// Makes the mod rebuild in TryInitSpritesDict happen only once per instance.
    /// </summary>
    private bool _isModApplied;

    /// <summary>
    /// These two maps resolve an item's sprite in two lookups: item id to icon path, then icon path
    /// to sprite. Both stay empty until TryInitSpritesDict fills them.
    /// </summary>
    Dictionary<int, string> _itemIcons = new Dictionary<int, string>();
    Dictionary<string, Sprite> _allIcons = new Dictionary<string, Sprite>();
    /// <summary>
    /// Per-lootpack ingredient lists built by GetItemsForCraftingFromLootpack. The cache is cleared
    /// whenever SetBaseItems reloads lootpacks.
    /// </summary>
    Dictionary<int, List<ItemInfo>> _cachedCraftingLootpacks = new Dictionary<int, List<ItemInfo>>();


    public event Action<int> OnItemModelDataChanged;
    public event Action<int> OnItemRemoved;
    public event Action OnItemDatabaseInitialized;


    /// <summary>
    /// Each lootpack id maps to its own LootpackData copy in each dictionary. The removing copy
    /// loses one list per random roll, and the crafting copy is never trimmed here. Both
    /// dictionaries are null until SetBaseItems runs.
    /// </summary>
    public Dictionary<int, LootpackData> _lootpackForRemoving { get; private set; }
    public Dictionary<int, LootpackData> _lootpackForCrafting { get; private set; }

    /// <summary>
    /// Throws KeyNotFoundException when the id has no icon entry or its path has no sprite. For
    /// example, an item whose path ChangeIcon set to a name missing from _allIcons throws here.
    /// </summary>
    public Sprite GetSpriteForItem(int id)
    {
        TryInitSpritesDict();

        return _allIcons[_itemIcons[id]];
    }

    public Sprite GetSpriteForPath(string path)
    {
        TryInitSpritesDict();

        return _allIcons[path];
    }

    public string GetIconPathForItem(int id)
    {
        TryInitSpritesDict();

        return _itemIcons[id];
    }



    /// <summary>
    /// Replaces items and lootpacks wholesale. Each lootpack is copied twice so random rolls never
    /// shrink the crafting view. A repeated lootpack id makes Dictionary.Add throw partway through,
    /// which leaves the dictionaries partly filled and Items unchanged. The icon lookups are not
    /// rebuilt here.
    /// </summary>
    public void SetBaseItems(List<ItemPropertiesBaseData> itemsData, List<LootpackData> lootpacksData)
    {
        _lootpackForRemoving = new Dictionary<int, LootpackData>();
        _lootpackForCrafting = new Dictionary<int, LootpackData>();
        _cachedCraftingLootpacks.Clear();

        for (int i = 0; i < lootpacksData.Count; i++)
        {
            _lootpackForRemoving.Add(lootpacksData[i].Id, new LootpackData(lootpacksData[i]));
            _lootpackForCrafting.Add(lootpacksData[i].Id, new LootpackData(lootpacksData[i]));
        }

        Items.Clear();

        for (int i = 0; i < itemsData.Count; i++)
        {
            var itemData = itemsData[i];
            var item = new Item(itemData);
            Items.Add(item);
        }

        IsInitialized = true;

        if (OnItemDatabaseInitialized != null)
        {
            OnItemDatabaseInitialized();
        }
    }

    /// <summary>
    /// Returns a new dictionary, so callers can add or remove entries without touching the cache.
    /// The sprite objects themselves are shared.
    /// </summary>
    public Dictionary<string, Sprite> GetAllIcons()
    {
        TryInitSpritesDict();

        return new Dictionary<string, Sprite>(_allIcons);
    }

    /// <summary>
    /// Rebuilds the project icon list and keeps only the first sprite for each name; sprites named
    /// a, b, a give two entries. Lookups already built in _allIcons are not refreshed.
    /// </summary>
    public void LoadAllIcons(Sprite[] icons)
    {
        _projectIcons.Clear();

        for (int i = 0; i < icons.Length; i++)
        {
            if (!IconPathContains(icons[i].name))
            {
                var iconPath = new IconPath
                {
                    Icon = icons[i],
                    Path = icons[i].name,
                };

                _projectIcons.Add(iconPath);
            }
        }
    }

    public int GetIconsCount()
    {
        return _projectIcons.Count;
    }

    /// <summary>
    /// Only logs, and changes nothing. Item ids must run 1, 2, 3... in list order, so ids 1, 2, 4
    /// produce a warning on the third item as "4 -&gt; 3". Each item's IconPath must equal the name
    /// of some sprite in icons. "Database ok." is logged only when both checks pass for every item.
    /// </summary>
    public void CheckDatabase(Sprite[] icons)
    {
        bool allOk = true;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id != i + 1)
            {
                allOk = false;
                Debug.LogWarning(string.Format("Wrong id on item: {0}. Change id: {1} -> {2}", Items[i].Name, Items[i].Id, i + 1));
            }
        }

        for (int i = 0; i < Items.Count; i++)
        {
            var path = Items[i].IconPath;

            bool foundIcon = false;
            for (int j = 0; j < icons.Length; j++)
            {
                if (icons[j].name == path) {
                    foundIcon = true;
                    break;
                }
            }
            if (!foundIcon)
            {
                allOk = false;
                Debug.LogWarning(string.Format("Fix item path for item {0} ", Items[i].Name));
            }
        }
        if (allOk)
        {
            Debug.Log("Database ok.");
        } 
    }

    /// <summary>
    /// Linear scan by path, so LoadAllIcons takes time quadratic in the sprite count.
    /// </summary>
    bool IconPathContains(string path)
    {
        for (int i = 0; i < _projectIcons.Count; i++)
        {
            if (path == _projectIcons[i].Path)
            {
                return true;
            }
        }

        return false;
    }

    public void ApplyModItemsData(ModData modData)
    {
        // Without mod data or its item list the database is left as it is; a mod with no items
        // still gets its empty item list and its lootpacks set.
        if (modData == null || modData.ItemPropertiesData == null)
        {
            return;
        }
        // SetBaseItems runs even for an empty item list. The mod's lootpacks therefore replace the
        // base ones, and listeners still receive OnItemDatabaseInitialized.
        SetBaseItems(modData.ItemPropertiesData, modData.Lootpacks);
        if (modData.ItemPropertiesData.Count == 0)
        {
            return;
        }

        // Makes sure the lookups exist before AddModItems adds custom sprites and replaces the id
        // map.
        TryInitSpritesDict();
        AddModItems(modData);
    }

    /// <summary>
    /// Removes the first item with the id and raises OnItemRemoved. Returns false and raises
    /// nothing when no item matches. The item's icon entry stays in _itemIcons.
    /// </summary>
    public bool RemoveItemFromDatabase(int id)
    {
        var item = Items.Find(x => x.Id == id);

        if (item != null)
        {
            Items.Remove(item);

            CallOnItemRemoved(id);

            return true;
        }

        return false;
    }

    /// <summary>
    /// The first project icon is the template for custom sprites, so _projectIcons must hold at
    /// least one entry. Each custom icon gets the path "custom_" plus the texture name, and a path
    /// already in _allIcons makes Add throw. The id map is replaced by the mod's ids plus the
    /// editor placeholder item, and Items is rebuilt from the mod data.
    /// </summary>
    void AddModItems(ModData modData)
    {
        Sprite defaultIcon = _projectIcons[0].Icon;

        if (modData.MainModule.PathToLocalStorage != null)
        {
            var textures = SiegeModSaver.LoadPNG(modData.MainModule.PathToLocalStorage, "Custom Icons");

            foreach (var texture in textures)
            {
                Sprite sprite = SiegeModSaver.CreateSpriteBasedOnModel(defaultIcon, texture);
                var customIconPath = new IconPath
                {
                    Icon = sprite,
                    Path = "custom_" + texture.name,
                };
                _allIcons.Add(customIconPath.Path, customIconPath.Icon);
            }
        }

        var modItemsData = modData.ItemPropertiesData;
        var tempDict = new Dictionary<int, string>();
        for (int i = 0; i < modItemsData.Count; i++)
        {
            tempDict.Add(modItemsData[i].Id, modItemsData[i].IconPath);
        }
        _itemIcons = tempDict;
        // The editor placeholder's id must not match any mod item id, or Add throws.
        _itemIcons.Add(EditorNewItem.Id, EditorNewItem.IconPath);


        Items.Clear();

        for (int i = 0; i < modData.ItemPropertiesData.Count; i++)
        {
            var item = new Item(modData.ItemPropertiesData[i]);
            Items.Add(item);
        }
    }

    /// <summary>
    /// Clears the icon lookups and refills them from project icons and current items before
    /// applying the mod. The sprite map therefore keeps the project icons alongside the mod's
    /// custom ones.
    /// </summary>
    public void ClearAndInitAgainItemDb(ModData modData)
    {
        _itemIcons.Clear();
        _allIcons.Clear();
        _iconsInitialized = false;
        TryInitSpritesDict();

        ApplyModItemsData(modData);
    }

    /// <summary>
    /// Turns range entries into items through the global database instance. Max &gt; Min gives a
    /// RandomItem, Max == Min gives a plain Item, and Max &lt; Min is dropped. For example, {Id 3,
    /// Min 2, Max 5} yields a RandomItem with Amount 5, MinAmount 2 and MaxAmount 5.
    /// </summary>
    public List<Item> CreateItems(List<RandomValue> randomItemsData)
    {
        List<Item> items = new List<Item>();

        for (int i = 0; i < randomItemsData.Count; i++)
        {
            var item = randomItemsData[i];
            if (item.Max > item.Min)
            {
                RandomItem randomRes = StaticTagFinder.ItemDatabase.CreateNewRandomItem(item.Id, item.Min, item.Max);
                items.Add(randomRes);
            }
            else if (item.Min == item.Max)
            {
                Item createdItem = StaticTagFinder.ItemDatabase.CreateNewItem(item.Id, item.Max);
                items.Add(createdItem);
            }
        }

        return items;
    }

    /// <summary>
    /// Every icon accessor calls this before reading the lookups.
    /// </summary>
    void TryInitSpritesDict()
    {
        if (LoadingManager.IsMod && !_isModApplied)
        {
            var modData = StaticTagFinder.LoadingManager.CurrentModData;
            // The flag is set before the rebuild because ClearAndInitAgainItemDb calls this method
            // again. If the flag were still false, that nested call would start the rebuild over
            // and never return.
            _isModApplied = true;

            ClearAndInitAgainItemDb(modData);

            return;
        }

        // On the normal path both lookups are filled once. Duplicate item ids, or an item id equal
        // to EditorNewItem.Id, make Dictionary.Add throw.
        if (!_iconsInitialized)
        {
            for (int i = 0; i < _projectIcons.Count; i++)
            {
                var iconPath = _projectIcons[i];
                _allIcons.Add(iconPath.Path, iconPath.Icon);
            }


            for (int i = 0; i < Items.Count; i++)
            {
                _itemIcons.Add(Items[i].Id, Items[i].IconPath);
            }
            _itemIcons.Add(EditorNewItem.Id, EditorNewItem.IconPath);

            _iconsInitialized = true;
        }
    }

    /// <summary>
    /// Points an existing or new id at the given path without checking that the path has a sprite,
    /// then raises OnItemModelDataChanged.
    /// </summary>
    public void ChangeIcon(int itemId, string iconPath)
    {
        TryInitSpritesDict();

        _itemIcons[itemId] = iconPath;

        CallOnModelDataChanged(itemId);
    }

    /// <summary>
    /// Copies the item with the matching id and sets Amount on the copy. If ids repeat, the last
    /// match is used.
    /// </summary>
    public Item CreateNewItem(int id, int amount)
    {
        int index = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == id)
            {
                index = i;
            }
        }

        var item = Items[index];
        return new Item(item)
        {
            Amount = amount
        };
    }

    /// <summary>
    /// The returned item's Amount is maxAmount. MinAmount and MaxAmount keep the range, and Chance
    /// defaults to 0.
    /// </summary>
    public RandomItem CreateNewRandomItem(int id, int minAmount, int maxAmount, int chance = 0)
    {
        return new RandomItem(
            CreateNewItem(id, maxAmount)
        )
        {
            MinAmount = minAmount,
            MaxAmount = maxAmount,
            Chance = chance
        };
    }

    /// <summary>
    /// Each entry goes through the Item copy constructor, so the returned list can be reordered or
    /// trimmed without affecting Items.
    /// </summary>
    public List<Item> GetCopiedItems()
    {
        var itemsCopy = new List<Item>();

        for (int i = 0; i < Items.Count; i++)
        {
            itemsCopy.Add(new Item(Items[i]));
        }

        return itemsCopy;
    }

    public NewEditorItem GetCopiedNewEditorItem()
    {
        return new NewEditorItem(EditorNewItem);
    }

    /// <summary>
    /// Returns the live entry, not a copy, so edits through it change the database. Returns null
    /// when the id is absent.
    /// </summary>
    public Item GetItemRefByItemID(int id)
    {
        int size = Items.Count;
        for (int i = 0; i < size; i++)
        {
            if (Items[i].Id == id)
            {
                return Items[i];
            }
        }

        return null;
    }

    /// <summary>
    /// An unknown id logs a warning and yields 0 instead of failing.
    /// </summary>
    public float GetRotTimeOfItemId(int id)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == id)
            {
                return Items[i].RotTime;
            }
        }

        Debug.LogWarning("Can't find item with ID: " + id);

        return 0;
    }


    /// <summary>
    /// The first database item serves as the model, so the result carries that item's data. The
    /// argument is stored only as LootpackId, and the LootpackItem Icon override supplies the
    /// lootpack sprite.
    /// </summary>
    public LootpackItem SpawnLootpackItem(int id)
    {
        var modelItem = SpawnItemOfID(Items[0].Id, 1);
        var item = new LootpackItem(modelItem, id);

        return item;
    }

    public Sprite GetLootpackIcon()
    {
        return LootpackItemIcon;
    }
    /// <summary>
    /// Returns null when the id is absent. A rotTime of exactly -1 keeps the database item's
    /// RotTime. SpawnItemOfID(7, 3) copies item 7's RotTime, while SpawnItemOfID(7, 1, 12.5f) sets
    /// 12.5.
    /// </summary>
    public Item SpawnItemOfID(int id, int amount = 1, float rotTime = -1)
    {
        int index = -1;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == id)
            {
                index = i;
            }
        }

        if (index == -1)
        {
            return null;
        }

        var item = CreateNewItem(id, amount);

        item.RotTime = rotTime != -1 ? rotTime : Items[index].RotTime;

        return item;
    }

    /// <summary>
    /// Shuffles the removing copy through TryShuffle, picks one list and removes it, so that list
    /// is not handed out again until SetBaseItems reloads. Returns the removed list's own Items
    /// object. Unknown ids and exhausted lootpacks give an empty list.
    /// </summary>
    public List<RandomValue> GetRandomListFromLootPack(int lootpackId)
    {
        LootpackData lootpackData;
        List<RandomValue> itemsToReturn = new List<RandomValue>();

        if (_lootpackForRemoving.TryGetValue(lootpackId, out lootpackData))
        {
            if (lootpackData.LootpackLists.Count == 0)
            {
                return new List<RandomValue>();
            }

            lootpackData.TryShuffle();

            var randomIndex = UnityEngine.Random.Range(0, lootpackData.LootpackLists.Count - 1);
            var lootpacks = lootpackData.LootpackLists[randomIndex];
            lootpackData.LootpackLists.RemoveAt(randomIndex);

            return lootpacks.Items;
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Builds the result from the first list only, using each entry's Min as the amount, and caches
    /// it per id. Later calls return the same list instance, so changing it changes the cache.
    /// Unknown ids give null, and a lootpack with no lists makes the [0] index throw.
    /// </summary>
    public List<ItemInfo> GetItemsForCraftingFromLootpack(int lootpackId)
    {
        LootpackData lootpackData;
        if (_lootpackForCrafting.TryGetValue(lootpackId, out lootpackData))
        {
            List<ItemInfo> cachedLootPack;
            if (_cachedCraftingLootpacks.TryGetValue(lootpackId, out cachedLootPack))
            {
                return cachedLootPack;
            }

            cachedLootPack = new List<ItemInfo>();

            var lootpackItems = lootpackData.LootpackLists[0].Items;
            for (int i = 0; i < lootpackItems.Count; i++)
            {
                var itemToAdd = new ItemInfo(lootpackItems[i].Id, lootpackItems[i].Min);
                cachedLootPack.Add(itemToAdd);
            }

            _cachedCraftingLootpacks.Add(lootpackId, cachedLootPack);

            return cachedLootPack;
        }

        return null;
    }

    public LootpackData GetLootpackDataForCraftingFromId(int lootpackId)
    {
        LootpackData lootpackData;
        if (_lootpackForCrafting.TryGetValue(lootpackId, out lootpackData))
        {
            return lootpackData;
        }

        return null;
    }

    /// <summary>
    /// Reads _itemIcons directly without triggering TryInitSpritesDict, so it reflects only what
    /// earlier icon calls have filled.
    /// </summary>
    public bool IconExists(int id)
    {
        return _itemIcons.ContainsKey(id);
    }


    //Medicine SECTION
    public bool IsItemGoodHealWoundsQuality(int id)
    {
        // All four quality checks require the id to exist, because the looked-up item is used
        // without a null check. An item without the matching component reports false.
        var item = GetItemRefByItemID(id);
        ItemComponentBase comp = null;
        if (item.HasComponent(ItemComponentType.HealWounds, out comp))
        {
            var compHealWound = (ItemComponentHealWounds)comp;
            return compHealWound.GoodQuality;
        }

        return false;
    }

    public bool IsItemGoodHealSicknessQuality(int id)
    {
        var item = GetItemRefByItemID(id);
        ItemComponentBase comp = null;
        if (item.HasComponent(ItemComponentType.HealSickness, out comp))
        {
            var compHealSickness = (ItemComponentHealSickness)comp;
            return compHealSickness.GoodQuality;
        }

        return false;
    }

    public bool IsItemBadHealWoundsQuality(int id)
    {
        var item = GetItemRefByItemID(id);
        ItemComponentBase comp = null;
        if (item.HasComponent(ItemComponentType.HealWounds, out comp))
        {
            var compHealWound = (ItemComponentHealWounds)comp;
            return compHealWound.PoorQuality;
        }

        return false;
    }

    public bool IsItemBadHealSicknessQuality(int id)
    {
        var item = GetItemRefByItemID(id);
        ItemComponentBase comp = null;
        if (item.HasComponent(ItemComponentType.HealSickness, out comp))
        {
            var compHealSickness = (ItemComponentHealSickness)comp;
            return compHealSickness.PoorQuality;
        }

        return false;
    }

    /// <summary>
    /// Overwrites the text, prices, stack size and components of the live item in place. Components
    /// gets a new list holding the same component objects. The id must exist in Items, and the icon
    /// path is left unchanged.
    /// </summary>
    public void UpdateModelData(ItemPropertiesBaseData itemData) 
    {
        if (itemData != null)
        {
            var item = GetItemRefByItemID(itemData.Id);
            item.Description = itemData.Description;
            item.Name = itemData.Name;
            item.BuyValue = itemData.BuyValue;
            item.SellValue = itemData.SellValue;
            item.MaxStack = itemData.MaxStack;
            item.Components = new List<ItemComponentBase>(itemData.Components);


            CallOnModelDataChanged(itemData.Id);
        }
    }

    private void CallOnModelDataChanged(int id)
    {
        if (OnItemModelDataChanged != null)
        {
            OnItemModelDataChanged(id);
        }
    }

    private void CallOnItemRemoved(int id)
    {
        if (OnItemRemoved != null)
        {
            OnItemRemoved(id);
        }
    }
}
