/*
 * Captures a crafting object's paused work and its pile inventory as a save row, and moves it to
 * and from a binary stream through a table of reader and writer delegates keyed by version. The
 * two boolean flags decide which other fields exist. SetInitData and Deserialize_v5_0 fill only
 * the groups whose flag is true, and Serialize_v5_0 writes only those groups, so the flags must
 * come first in the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class CraftingObjectSaveGameRow : SaveGameRow
{
    /// <summary>
    /// The one entry, v5_0, pairs the reader delegate (first) with the writer delegate (second);
    /// the table is static, so every instance shares it.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get { return _binaryFormatters; } }

    public bool WorkPaused { get; private set; }
    public int Ticks { get; private set; }
    public float Progress { get; private set; }
    public RecipeDataSaveGameRow ItemRecipe { get; private set; }
    public InventorySaveGameRow Inventory { get; private set; }
    public bool GatherItems { get; private set; }
    public InventorySaveGameRow PileInventory { get; private set; }

    public CraftingObjectSaveGameRow(CraftingObject craftingObject)
    {
        SetInitData(craftingObject);
    }

    public CraftingObjectSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override void SetData(params object[] param)
    {
        // A first argument that is not a CraftingObject becomes null through the as cast, and
        // SetInitData then throws on its first property read.
        SetInitData(param[0] as CraftingObject);
    }

    public void SetInitData(CraftingObject craftingObject)
    {
        WorkPaused = craftingObject.WorkPaused;
        GatherItems = craftingObject.GatherItems;

        // When work is not paused, Ticks, Progress, ItemRecipe and Inventory keep their defaults
        // (0, 0, null, null).
        if (WorkPaused)
        {
            Ticks = craftingObject.Ticks;
            Progress = craftingObject.Progress;
            ItemRecipe = new RecipeDataSaveGameRow(craftingObject.ItemRecipe);
            Inventory = new InventorySaveGameRow(craftingObject.Inventory);
        }

        if (GatherItems)
        {
            PileInventory = new InventorySaveGameRow(craftingObject.PileObject.Inventory);
        }
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        CraftingObjectSaveGameRow v = row as CraftingObjectSaveGameRow;

        writer.Write(v.WorkPaused);
        writer.Write(v.GatherItems);

        // Example: with WorkPaused false and GatherItems true, the writer emits false, then true,
        // then only the pile inventory; Deserialize_v5_0 reads back in exactly this order.
        if (v.WorkPaused)
        {
            writer.Write(v.Ticks);
            writer.Write(v.Progress);
            v.ItemRecipe.Serialize(writer, FormatterVersion.v14_0);
            v.Inventory.Serialize(writer, FormatterVersion.v14_0);
        }

        if (v.GatherItems)
        {
            v.PileInventory.Serialize(writer, FormatterVersion.v14_0);
        }
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        CraftingObjectSaveGameRow v = row as CraftingObjectSaveGameRow;
        v.WorkPaused = reader.ReadBoolean();
        v.GatherItems = reader.ReadBoolean();

        if (v.WorkPaused)
        {
            v.Ticks = reader.ReadInt32();
            v.Progress = reader.ReadSingle();
            v.ItemRecipe = new RecipeDataSaveGameRow(reader);
            v.Inventory = new InventorySaveGameRow(reader);
        }

        if (v.GatherItems)
        {
            v.PileInventory = new InventorySaveGameRow(reader);
        }
    }
}
