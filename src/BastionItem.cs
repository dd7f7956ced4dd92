/*
 * Tracks one bastion item during play: its piece count, its value per piece, and flags that decide
 * how its cap and its contribution are worked out. An item can be built from editor configuration,
 * copied from another in-game item, or restored from a save row. The maximum amount is a base cap,
 * optionally multiplied by a dependent item's amount and by a defender count. The value is the
 * amount, clamped to that cap and, when value-dependent, to the dependent item's amount, times the
 * per-piece value. Defender counts and dependent lookups come from the editor's bastion data in
 * editor mode and from the manager's current data otherwise. BastionItemPack groups configured
 * items and loads its icons lazily.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class BastionItemInGame
{
    public int Id;
    public int Amount;
    public float OnePieceValue;
    public bool IsMaxAmountDepndentOnItem { get; private set; }
    public BastionItemInGame DependentItemRef { get; private set; }
    public bool IsValueDependentOnItem { get; private set; }
    public bool MultiplyAmountByDefenders { get; private set; }
    public bool CountWoundedDefenders { get; private set; }
    public bool ModifySoldiersLossValue { get; private set; }
    public int BrokenItemId { get; private set; }
    public Item ItemDbRef { get; private set; }
    public string DependencyErrorTag { get; private set; }

    /// <summary>
    /// Base cap before any multiplier for defenders or a dependent item. Every max-amount
    /// calculation starts from it, and after construction only ChangeBaseMaxAmount and
    /// SetAmountAndBaseMaxAmountTheSameAs change it.
    /// </summary>
    private float _baseMaxAmount;

    public BastionItemInGame() { }
    /// <summary>
    /// Builds the item from editor configuration. If the ID is missing from the item database, the
    /// error is logged and construction stops after Id, Amount and OnePieceValue, so all flags stay
    /// false and the base cap stays 0.
    /// </summary>
    public BastionItemInGame(BastionItem bastionItem, BastionInitData initData, BastionItemPackInGame inPack)
    {
        BastionItemInitData = bastionItem;
        Id = bastionItem.ItemID;
        Amount = bastionItem.StartAmount;
        OnePieceValue = bastionItem.Value;

        ItemDbRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Id);
        if (ItemDbRef == null)
        {
            Debug.LogErrorFormat("[Bastion] Can't find item with ID {0} for pack {1}", Id, LanguageManager.Translate(inPack.NameTag));
            return;
        }

        // The dependent item is resolved only outside the editor; there it stays null until
        // SetMaxAmountDependentItem or SetValueDependentItem assigns one.
        if (!SiegeEditorMainController.IsEditor)
        {
            DependentItemRef = StaticTagFinder.BastionManager.CurrentData.FindBastionItem(bastionItem.DependentItemId);
        }

        IsMaxAmountDepndentOnItem = bastionItem.MaxAmountIsItemDependent;
        IsValueDependentOnItem = bastionItem.ValueIsItemDependent;
        _baseMaxAmount = bastionItem.MaxAmount;
        MultiplyAmountByDefenders = bastionItem.MultiplyMaxAmountByDefenders;
        CountWoundedDefenders = bastionItem.CountWoundedDefenders;
        ModifySoldiersLossValue = bastionItem.AddValueToArmour;
        BrokenItemId = bastionItem.BrokenItemId;
        DependencyErrorTag = bastionItem.DependencyErrorTag;
    }
    public BastionItemInGame(BastionItemInGame bastionItem, BastionInitData initData, BastionItemPackInGame inPack)
    {
        BastionItemInitData = bastionItem.BastionItemInitData;
        Id = bastionItem.Id;
        Amount = bastionItem.Amount;
        OnePieceValue = bastionItem.OnePieceValue;

        ItemDbRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Id);
        if (ItemDbRef == null)
        {
            Debug.LogErrorFormat("[Bastion] Can't find item with ID {0} for pack {1}", Id, LanguageManager.Translate(inPack.NameTag));
            return;
        }

        // The dependent reference is shared rather than looked up again, so the copy points at the
        // same dependent instance as the source.
        DependentItemRef = bastionItem.DependentItemRef;
        IsMaxAmountDepndentOnItem = bastionItem.IsMaxAmountDepndentOnItem;
        IsValueDependentOnItem = bastionItem.IsValueDependentOnItem;
        _baseMaxAmount = bastionItem._baseMaxAmount;
        MultiplyAmountByDefenders = bastionItem.MultiplyAmountByDefenders;
        CountWoundedDefenders = bastionItem.CountWoundedDefenders;
        ModifySoldiersLossValue = bastionItem.ModifySoldiersLossValue;
        BrokenItemId = bastionItem.BrokenItemId;
        DependencyErrorTag = bastionItem.DependencyErrorTag;
    }
    public BastionItemInGame(BastionItemInGameSaveGameRow row)
    {
        BastionItemInitData = new BastionItem(row.BastionItemInitData);

        Id = row.Id;
        Amount = row.Amount;
        OnePieceValue = row.OnePieceValue;

        ItemDbRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Id);
        if (ItemDbRef == null)
        {
            Debug.LogErrorFormat("[Bastion] Can't find item with ID {0}", Id);
            return;
        }

        _baseMaxAmount = row.BaseMaxAmount;
        // The dependent item is looked up by its saved ID in whichever bastion data _bastionData
        // returns at the moment this constructor runs.
        DependentItemRef = _bastionData.FindBastionItem(row.DependentItemId);
        IsValueDependentOnItem = row.IsValueDepndentOnItem;
        IsMaxAmountDepndentOnItem = row.IsMaxAmountDepndentOnItem;
        MultiplyAmountByDefenders = row.MultiplyAmountByDefenders;
        CountWoundedDefenders = row.CountWoundedDefenders;
        ModifySoldiersLossValue = row.ModifySoldiersLossValue;
        BrokenItemId = row.BrokenItemId;
        DependencyErrorTag = row.DependencyErrorTag;
    }
    /// <summary>
    /// This is the strength value, so it is 0 for items flagged to modify soldier losses;
    /// GetModifyLossValue gives those items' value instead.
    /// </summary>
    public float Value => GetValue();
    public float MaxAmount => GetMaxAmount();
    public float MaxAmountValue => GetMaxAmountValue();

    /// <summary>
    /// Every defender count and dependent lookup below goes through this, so results change with
    /// editor mode.
    /// </summary>
    private BastionData _bastionData => SiegeEditorMainController.IsEditor
        ? EditorSTF._UiBastionEditor.BastionData
        : StaticTagFinder.BastionManager.CurrentData;

    public BastionItem BastionItemInitData { get; set; }

    public bool IsResistant()
    {
        var itemInDb = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Id);
        return itemInDb != null && itemInDb.HasComponent(ItemComponentType.Resistant);
    }
    public int GetClampedAmountByMaxAmount()
    {
        // The cast truncates after clamping: Amount 7 with MaxAmount 4.5 gives 4.
        return (int) Mathf.Clamp(Amount, 0, MaxAmount);
    }
    public float GetNotClampedLossModifyValue()
    {
        // Ignores every cap, so 12 pieces at 0.5 each give 6 even when MaxAmount is 10.
        if (!ModifySoldiersLossValue)
            return 0;
        return Amount * OnePieceValue;
    }
    public float GetNotClampedValue(bool useLossValue = false)
    {
        // These two checks split items into strength items and loss modifiers: with useLossValue
        // false only items without the loss flag return a value, and with it true only flagged
        // items do.
        if (!useLossValue && ModifySoldiersLossValue)
            return 0;
        if (useLossValue && !ModifySoldiersLossValue)
            return 0;
        return Amount * OnePieceValue;
    }

    public float GetValueForPorgressBar()
    {
        // Pieces without value still show progress: 3 pieces at 0 give 3, while 3 pieces at 2 give
        // 6.
        if (this.OnePieceValue == 0)
        {
            return this.Amount;
        }
        return this.Amount * this.OnePieceValue;
    }

    public float GetValue(bool useLossValue = false)
    {
        if (!useLossValue && ModifySoldiersLossValue)
            return 0;
        if (useLossValue && !ModifySoldiersLossValue)
            return 0;
        // Applies the same split as GetNotClampedValue, but uses the capped value.
        return GetValueFromAnyItem();
    }

    public float GetValueFromAnyItem()
    {
        // The cap uses all non-dead defenders when wounded ones count, otherwise only healthy
        // ones, truncated to int. With base 2, the defender multiplier on, 5 alive of which 3 are
        // healthy, and wounded not counted, the cap is 6, so 8 pieces count as 6.
        var amount = Mathf.Clamp(Amount, 0, CountWoundedDefenders ? (int)MaxAmount : (int)GetMaxAmountCountingOnlyHealthyDefenders());
        if (IsValueDependentOnItem)
            return Mathf.Clamp(amount, 0, DependentItemRef.Amount) * OnePieceValue;
        return amount * OnePieceValue;
    }

    public float GetModifyLossValue()
    {
        return GetValue(true);
    }
    public int GetMaxAmountNotCountingDependentItems()
    {
        var multiplyPercent = MultiplyAmountByDefenders ? _bastionData.GetNotDeadDefenders().Count : 1;

        // Unlike GetMaxAmount, this multiplies by the dependent item's MaxAmount instead of its
        // current Amount, then truncates to int.
        return (int) (IsMaxAmountDepndentOnItem ? _baseMaxAmount * DependentItemRef.MaxAmount * multiplyPercent : _baseMaxAmount * multiplyPercent);
    }

    public float GetMaxAmountCountingDefenders()
    {
        // The defender source follows CountWoundedDefenders here, whereas GetMaxAmount always
        // counts non-dead defenders.
        var defCount = CountWoundedDefenders ? _bastionData.GetNotDeadDefenders().Count : _bastionData.GetHealthyBastionDefenders().Count;
        var multiply = MultiplyAmountByDefenders ? defCount : 1;

        return IsMaxAmountDepndentOnItem ? _baseMaxAmount * DependentItemRef.Amount * multiply : _baseMaxAmount * multiply;

    }

    private float GetMaxAmount()
    {
        var multiplyPercent = MultiplyAmountByDefenders ? _bastionData.GetNotDeadDefenders().Count : 1;

        // Backs MaxAmount. With base 1, a dependent amount of 3 and 4 non-dead defenders, the cap
        // is 12. If the dependent item has 0 pieces, the cap is 0.
        return IsMaxAmountDepndentOnItem ? _baseMaxAmount * DependentItemRef.Amount * multiplyPercent : _baseMaxAmount * multiplyPercent;

       
    }

    private float GetMaxAmountValue()
    {
        // Falls back to the plain cap when pieces carry no value, as GetValueForPorgressBar does
        // for the amount.
        if (this.OnePieceValue == 0)
        {
            return this.MaxAmount;
        }
        return this.MaxAmount * this.OnePieceValue;
    }

    private float GetMaxAmountCountingOnlyHealthyDefenders()
    {
        // Same formula as GetMaxAmount but counts only healthy defenders; GetValueFromAnyItem uses
        // it when wounded defenders don't count.
        var multiplyPercent = MultiplyAmountByDefenders ? _bastionData.GetHealthyBastionDefenders().Count : 1;

        return IsMaxAmountDepndentOnItem ? _baseMaxAmount * DependentItemRef.Amount * multiplyPercent : _baseMaxAmount * multiplyPercent;
    }

    /// <summary>
    /// It will also set the "IsMaxAmountDepndentOnItem" value to TRUE
    /// </summary>
    public void SetMaxAmountDependentItem(BastionItemInGame item)
    {
        // Both setters write the single DependentItemRef, so setting one kind of dependency also
        // changes the item the other kind uses.
        DependentItemRef = item;
        IsMaxAmountDepndentOnItem = true;
    }

    /// <summary>
    /// It will also set the "IsValueDependentOnItem" value to TRUE
    /// </summary>
    public void SetValueDependentItem(BastionItemInGame item)
    {
        DependentItemRef = item;
        IsValueDependentOnItem = true;
    }

    /// <summary>
    /// will find all items that point to this one, and check if this is lacking
    /// </summary>
    public bool IsValueDependentItemOnThisItemLackingAmount()
    {
        // Searches the fortification, armament and victualling packs for any item whose value
        // depends on this one. It returns true at the first such item while this item's own Amount
        // is below its MaxAmount, and false when nothing depends on it.
        var packs = new System.Collections.Generic.List<BastionItemPackInGame>();
        packs.AddRange(_bastionData.FortificationsItemPacks);
        packs.AddRange(_bastionData.ArmamentItemPacks);
        packs.AddRange(_bastionData.VictuallingItemPacks);
        for (var p = 0; p < packs.Count; p++)
        for (var i = 0; i < packs[p].BastionItems.Length; i++)
        {
            var item = packs[p].BastionItems[i];
            if (item.IsValueDependentOnItem && item.DependentItemRef.Id == Id)
                if (Amount < MaxAmount)
                {
                    return true;
                }
        }
        return false;
    }

    /// <summary>
    /// Returns calculated change
    /// </summary>
    public int ChangeAmount(int change)
    {
        var oldAmount = Amount;
        // The returned change can be smaller than requested. With Amount 8 and MaxAmount 10, a
        // change of +5 ends at 10 and returns 2, and a change of -20 ends at 0 and returns -8.
        var newAmount = (int)Mathf.Clamp(Amount + change, 0, MaxAmount);
        Amount = (int) Mathf.Clamp(Amount + change, 0, MaxAmount);

        return (newAmount - oldAmount);
    }

    public float GetBaseMaxAmount()
    {
        return _baseMaxAmount;
    }
    /// <summary>
    /// Returns calculated change
    /// </summary>
    public int ChangeBaseMaxAmount(float change)
    {

        var oldAmount = Amount;

        // The current amount is re-clamped against the new cap, so lowering it removes pieces:
        // with no multipliers, going from base 10 to 6 with 8 pieces leaves 6 and returns -2.
        // Raising the cap never adds pieces and returns 0.
        _baseMaxAmount += change;
        var changedAmount = Mathf.Clamp(Amount, 0, MaxAmount);
        Amount = (int)changedAmount;

        return Amount - oldAmount;
    }

    /// <summary>
    /// Copies values from bastionItemInGame to this item
    /// </summary>
    public void SetAmountAndBaseMaxAmountTheSameAs(BastionItemInGame bastionItemInGame)
    {
        // Only the amount and base cap are copied; flags, the dependency and the per-piece value
        // are kept.
        Amount = bastionItemInGame.Amount;
        _baseMaxAmount = bastionItemInGame.GetBaseMaxAmount();
    }
}

[System.Serializable]
public class BastionItem
{
    [Header("base options")]
    public int ItemID;
    [SiegeEditorRange(0, 100)]
    public float Value;
    [SiegeEditorRange(0, 100)]
    public int StartAmount;
    [SiegeEditorRange(1, 100)]
    public float MaxAmount;
    [SiegeEditorCustomTextTooltip("Increases strength only if have required items – example: Bastion get stronger with bow only if have also arrows")]
    public bool ValueIsItemDependent;
    [SiegeEditorCustomTextTooltip("Can be added only if have required item – example: can send arrows to the Bastion only if have bows (more bows than arrows)")]
    public bool MaxAmountIsItemDependent;
    public bool MultiplyMaxAmountByDefenders;
    public bool CountWoundedDefenders;
    public bool AddValueToArmour;
    public string DependencyErrorTag;
    [Header("additional options for packets")]
    public int BrokenItemId = -1;
    public int DependentItemId = -1;

    public BastionItem() { }
    /// <summary>
    /// The two dependency flags are not taken from this row; BastionItemInGame restores them from
    /// its own save row.
    /// </summary>
    public BastionItem(BastionItemSaveGameRow row)
    {
        ItemID = row.ItemID;
        Value = row.Value;
        StartAmount = row.StartAmount;
        MaxAmount = row.MaxAmount;
        BrokenItemId = row.BrokenItemId;
        DependentItemId = row.ItemDependentId;
        MultiplyMaxAmountByDefenders = row.MultiplyMaxAmountByDefenders;
        CountWoundedDefenders = row.CountWoundedDefenders;
        // The save row's ModifySoldiersLossValue maps to AddValueToArmour, which the in-game item
        // reads back as ModifySoldiersLossValue.
        AddValueToArmour = row.ModifySoldiersLossValue;
        DependencyErrorTag = row.DependencyErrorTag;
    }

    public int MaxAmountItemDependentID => MaxAmountIsItemDependent ? DependentItemId : -1;
}


[System.Serializable]
public class BastionItemPack
{
    public string CategoryName;
    public bool PickBestFromPack;
    public System.Collections.Generic.List<BastionItem> BastionItems;

    [Header("Icons - optional")]
    public bool UseIcon;
    
    public BastionPackIconPaths BastionPackIconPaths;

    /// <summary>
    /// The cached sprites are kept out of XML, so only paths and tooltips persist.
    /// </summary>
    [XmlIgnore]
    private Sprite _defaultIcon;
    [XmlIgnore]
    public Sprite DefaultIcon
    {
        get { return GetDefaultSprite(); }
    }

    [XmlIgnore]
    private Sprite _errorIcon;
    [XmlIgnore]
    public Sprite ErrorIcon
    {
        get { return GetErrorSprite(); }
    }

    public string ErrorIconTooltip
    {
        get { return GetErrorIconTooltip(); }
    }
    [XmlIgnore]
    private Sprite _goodIcon;
    [XmlIgnore]
    public Sprite GoodIcon
    {
        get { return GetGoodIconSprite(); }
    }

    public string GoodIconTooltip
    {
        get { return GetGoodIconTooltip(); }
    }

    public BastionItemPack() { }

    private string GetErrorIconTooltip()
    {
        // Returns an empty string rather than null when no tooltip is configured.
        if (this.BastionPackIconPaths != null && this.BastionPackIconPaths.BadTooltip != null)
        {
            return this.BastionPackIconPaths.BadTooltip;
        }
        return string.Empty;
    }
    private string GetGoodIconTooltip()
    {
        if (this.BastionPackIconPaths != null && this.BastionPackIconPaths.GoodTooltip != null)
        {
            return this.BastionPackIconPaths.GoodTooltip;
        }
        return string.Empty;
    }

    private Sprite GetDefaultSprite()
    {
        // Loads only when icons are enabled, a path is set and nothing is cached yet. If the load
        // returns null, the cache stays empty and the next call tries again.
        if (this.UseIcon && this.BastionPackIconPaths != null && this.BastionPackIconPaths.Default != null && _defaultIcon == null)
        {
            _defaultIcon = StaticTagFinder.IODatabase.GetIconForPath(this.BastionPackIconPaths.Default, true);
        }
        return _defaultIcon;
    }
    private Sprite GetErrorSprite()
    {
        if (this.UseIcon && this.BastionPackIconPaths != null && this.BastionPackIconPaths.Bad != null && _errorIcon == null)
        {
            _errorIcon = StaticTagFinder.IODatabase.GetIconForPath(this.BastionPackIconPaths.Bad, true);
        }
        return _errorIcon;
    }
    private Sprite GetGoodIconSprite()
    {
        if (this.UseIcon && this.BastionPackIconPaths != null && this.BastionPackIconPaths.Good != null && _goodIcon == null)
        {
            _goodIcon = StaticTagFinder.IODatabase.GetIconForPath(this.BastionPackIconPaths.Good, true);
        }
        return _goodIcon;
    }
}
