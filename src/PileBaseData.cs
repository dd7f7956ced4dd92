/*
 * Holds the editable and savable state of one loot pile: id, layer mask, trigger flags, map marks,
 * trigger effects, transform, model id and item ranges. New instances come from one of four
 * constructors: the field defaults, a copy of another instance, a pile placed in the scene, or a
 * save-game row. The copy and save-row constructors build fresh lists with new elements, so later
 * adds or removes on one instance leave the other's lists unchanged. After construction, editor
 * code calls TryInitTriggerEffects to seed trigger effects and UpdateRandomItems to rebuild Items
 * from item objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PileBaseData
{
    public int Id;
    public int LayerMask;

    public bool AlreadyLooted = false;

    public bool IsTriggered = false;
    /// <summary>
    /// These five flags share the InteractiveBaseData group, and their initial values are the same
    /// ones SetDefaultTriggerSettings restores.
    /// </summary>
    [SiegeEditorGroup("InteractiveBaseData")] public bool ShowModelAtStart = true;
    [SiegeEditorGroup("InteractiveBaseData")] public bool ShowButtonAtStart = true;
    [SiegeEditorGroup("InteractiveBaseData")] public bool FlashAtFirstApperance = false;
    [SiegeEditorGroup("InteractiveBaseData")] public bool FlashUntilFirstInteraction = false;
    [SiegeEditorGroup("InteractiveBaseData")] public bool EnableAcceleration = true;

    /// <summary>
    /// -1 means no map mark is shown; any other value is a position in MapMarks, and removing a
    /// mark on a pile speaker shifts it to keep pointing at the same mark.
    /// </summary>
    public int MapMarkIndex = -1;
    public List<MapMarkData> MapMarks = new List<MapMarkData>();
    public int MapMarkLayer;

    /// <summary>
    /// Pile speakers read element 0 when adding a map mark, so this list must not be empty at that
    /// point.
    /// </summary>
    public List<TriggerElement> TriggerEffects = new List<TriggerElement>();

    public SiegeVector3 Position;
    public SiegeQuaternion Rotation;
    public SiegeVector3 Scale;

    public int ModelId;

    public List<RandomValue> Items = new List<RandomValue>();

    public bool IsTreasure;
    public bool BlockInDemo;

    public PileBaseData()
    {

    }

    /// <summary>
    /// Copies each field; the three lists are rebuilt element by element through each element
    /// type's copy constructor rather than sharing the source list objects.
    /// </summary>
    public PileBaseData(PileBaseData modelData)
    {
        Id = modelData.Id;
        LayerMask = modelData.LayerMask;
        AlreadyLooted = modelData.AlreadyLooted;

        Items = new List<RandomValue>();
        for (int i = 0; i < modelData.Items.Count; i++)
        {
            Items.Add(new RandomValue(modelData.Items[i]));
        }

        IsTriggered = modelData.IsTriggered;
        ShowModelAtStart = modelData.ShowModelAtStart;
        ShowButtonAtStart = modelData.ShowButtonAtStart;
        FlashAtFirstApperance = modelData.FlashAtFirstApperance;
        FlashUntilFirstInteraction = modelData.FlashUntilFirstInteraction;
        EnableAcceleration = modelData.EnableAcceleration;

        MapMarkIndex = modelData.MapMarkIndex;

        MapMarks = new List<MapMarkData>();
        for (int i = 0; i < modelData.MapMarks.Count; i++)
        {
            MapMarks.Add(new MapMarkData(modelData.MapMarks[i]));
        }

        MapMarkLayer = modelData.MapMarkLayer;

        TriggerEffects = new List<TriggerElement>();
        for (int i = 0; i < modelData.TriggerEffects.Count; i++)
        {
            TriggerEffects.Add(new TriggerElement(modelData.TriggerEffects[i]));
        }

        Position = modelData.Position;
        Rotation = modelData.Rotation;
        Scale = modelData.Scale;

        ModelId = modelData.ModelId;

        IsTreasure = modelData.IsTreasure;
        BlockInDemo = modelData.BlockInDemo;
    }

    /// <summary>
    /// Builds data for a pile placed from a scene object: a fresh id from the mod data, the
    /// transform read from the scene, and ModelId from the prefab data; all other fields keep their
    /// initializer defaults, e.g. MapMarkIndex -1 and empty mark and effect lists.
    /// </summary>
    public PileBaseData(PileObject modelPile, bool emptyInventory = false)
    {
        Id = EditorSTF.ModData.GetFreePileId();
        Position = modelPile.transform.position.ToSiegeVector3();
        ModelId = modelPile.Data.ModelId;
        Rotation = modelPile.transform.rotation.ToSiegeQuatenion();
        Scale = modelPile.transform.localScale.ToSiegeVector3();

        if (!emptyInventory)
        {
            // The new list is separate from RandomizeBoundaries, so adding or removing entries
            // here does not change the prefab's collection.
            Items = new List<RandomValue>(modelPile.Data.RandomizeBoundaries);
        }
        else
        {
            Items.Clear();
        }
    }

    /// <summary>
    /// Restores a pile from a save-game row, converting each stored item, map mark and trigger
    /// effect row into a new runtime object.
    /// </summary>
    public PileBaseData(PileBaseDataSaveGameRow row)
    {
        Id = row.Id;
        LayerMask = row.LayerMask;
        AlreadyLooted = row.AlreadyLooted;

        Items = new List<RandomValue>();
        foreach (RandomValueSaveGameRow rv_Row in row.Items)
        {
            Items.Add(new RandomValue(rv_Row));
        }

        IsTriggered = row.IsTriggered;
        ShowModelAtStart = row.ShowModelAtStart;
        ShowButtonAtStart = row.ShowButtonAtStart;
        FlashAtFirstApperance = row.FlashAtFirstApperance;
        FlashUntilFirstInteraction = row.FlashUntilFirstInteraction;
        EnableAcceleration = row.EnableAcceleration;

        MapMarkIndex = row.MapMarkIndex;

        MapMarks = new List<MapMarkData>();
        foreach (MapMarkDataSaveGameRow mm_Row in row.MapMarks)
        {
            MapMarks.Add(new MapMarkData(mm_Row));
        }      

        TriggerEffects = new List<TriggerElement>();
        foreach (TriggerElementSaveGameRow te_Row in row.TriggerEffects)
        {
            TriggerEffects.Add(new TriggerElement(te_Row));
        }

        Position = row.Position;
        Rotation = row.Rotation;
        Scale = row.Scale;

        ModelId = row.ModelId;

        IsTreasure = row.IsTreasure;
    }

    public bool ShowMapMark
    {
        // For example, the default -1 gives false, and 0 (the first mark) gives true.
        get { return MapMarkIndex >= 0; }
    }  

    public void SetDefaultTriggerSettings()
    {
        IsTriggered = false;

        ShowModelAtStart = true;
        ShowButtonAtStart = true;
        FlashAtFirstApperance = false;
        FlashUntilFirstInteraction = false;
        EnableAcceleration = true;
    }

    /// <summary>
    /// Acts only when the list is null or empty, so configured effects are never overwritten;
    /// ShowButton is placed first, and that is the element AddMapMark copies activation
    /// requirements from.
    /// </summary>
    public void TryInitTriggerEffects()
    {
        if (TriggerEffects == null || TriggerEffects.Count == 0)
			TriggerEffects = new List<TriggerElement>()
			{
				new TriggerElement() { TriggerEfectType = TriggerEffectType.ShowButton },
				new TriggerElement() { TriggerEfectType = TriggerEffectType.HideButton },

				new TriggerElement() { TriggerEfectType = TriggerEffectType.Activate },
				new TriggerElement() { TriggerEfectType = TriggerEffectType.Deactivate },

				new TriggerElement() { TriggerEfectType = TriggerEffectType.FlashButton },

				new TriggerElement() { TriggerEfectType = TriggerEffectType.HideMapMark },
			};
    }

    /// <summary>
    /// Replaces Items with one entry per item, in the same order; the case for an item is chosen by
    /// its runtime type, and LootpackItem is tested first.
    /// </summary>
    public void UpdateRandomItems(List<Item> items)
    {
        Items.Clear();

        for (int i = 0; i < items.Count; i++)
        {
            RandomValue randItem = new RandomValue();
            randItem.Id = items[i].Id;

            LootpackItem loot = items[i] as LootpackItem;
            if (loot != null)
            {
                // Only the lootpack id is set here; Min and Max keep RandomValue's defaults.
                randItem.LootpackId = loot.LootpackId;
            }
            else if (items[i] is RandomItem)
            {
                randItem.Min = ((RandomItem)items[i]).MinAmount;
                randItem.Max = ((RandomItem)items[i]).MaxAmount;
            }
            else
            {
                // A plain item becomes a fixed range, e.g. Amount 5 gives Min 5 and Max 5.
                randItem.Min = items[i].Amount;
                randItem.Max = items[i].Amount;
            }

            Items.Add(randItem);
        }
    }
}
