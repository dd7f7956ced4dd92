/*
 * Saves the state of a passive crafting object: its optional inventory, recipe in use and pile
 * inventory as nested save rows, plus a usage time and status flags. A bool written just before
 * each optional part tells the reader whether that part's bytes follow. Nested rows are always
 * written with FormatterVersion.v14_0, whatever version this row uses, and are read back through
 * their own BinaryReader constructors. Only the v5_0 pair is registered.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class PassiveCraftingObjectSaveGameRow : SaveGameRow
{
    #region Formatting version
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
    };
    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get { return _binaryFormatters; }
    }
    #endregion

    /// <summary>
    /// This flag, not a null check on Inventory, decides whether the inventory's bytes are written
    /// and read. The two other presence flags work the same way for their rows.
    /// </summary>
    public bool IsInventoryNotNull { get; private set; }
    public InventorySaveGameRow Inventory { get; private set; }
    public bool IsRecipeInUseNotNull { get; private set; }
    public RecipeDataSaveGameRow RecipeInUse { get; private set; }
    public bool IsPileInventoryNotNull { get; private set; }
    public InventorySaveGameRow PileInventory { get; private set; }
    public float TimeOfUsage { get; private set; }
    public bool IsWorking { get; private set; }
    public bool ItemsReadyToCollect { get; private set; }

    public bool IsPausedOnBuildingDestroyed { get; private set; }

    public PassiveCraftingObjectSaveGameRow(PassiveCraftingObject passiveCraftingObject)
    {
        SetInitData(passiveCraftingObject);
    }

    public PassiveCraftingObjectSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    /// <summary>
    /// A nested row is built only when its source is present. For the pile, only its Inventory is
    /// captured, not the pile itself.
    /// </summary>
    public void SetInitData(PassiveCraftingObject passiveCrafting)
    {
        if (passiveCrafting.Inventory != null)
        {
            Inventory = new InventorySaveGameRow(passiveCrafting.Inventory);
            IsInventoryNotNull = true;
        }
        else IsInventoryNotNull = false;
        if (passiveCrafting.RecipeInUse != null)
        {
            RecipeInUse = new RecipeDataSaveGameRow(passiveCrafting.RecipeInUse);
            IsRecipeInUseNotNull = true;
        }
        else IsRecipeInUseNotNull = false;
        if (passiveCrafting.Pile != null)
        {
            PileInventory = new InventorySaveGameRow(passiveCrafting.Pile.Inventory);
            IsPileInventoryNotNull = true;
        }
        else IsPileInventoryNotNull = false;
        TimeOfUsage = passiveCrafting.TimeOfUsage;
        IsWorking = passiveCrafting.IsWorking;
        ItemsReadyToCollect = passiveCrafting.ItemsReadyToCollect;
        IsPausedOnBuildingDestroyed = passiveCrafting.IsPausedOnBuildingDestroyed;
    }

    /// <summary>
    /// The first argument must be a PassiveCraftingObject. With the as cast, any other type becomes
    /// null and SetInitData throws on its first property access.
    /// </summary>
    public override void SetData(params object[] param) { SetInitData(param[0] as PassiveCraftingObject); }

    #region Readers and Writers.
    /// <summary>
    /// Example: with no inventory, a recipe in use and no pile, the stream holds false, true, the
    /// recipe's v14_0 bytes and false. Then come the four-byte TimeOfUsage and three one-byte
    /// flags.
    /// </summary>
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        PassiveCraftingObjectSaveGameRow r = row as PassiveCraftingObjectSaveGameRow;

        writer.Write(r.IsInventoryNotNull);
        if (r.IsInventoryNotNull)
        {
            // The nested version is fixed at v14_0 here. InventorySaveGameRow's reader constructor
            // must consume exactly what this writes, or every later field shifts.
            r.Inventory.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(r.IsRecipeInUseNotNull);
        if (r.IsRecipeInUseNotNull)
        {
            r.RecipeInUse.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(r.IsPileInventoryNotNull);
        if (r.IsPileInventoryNotNull)
        {
            r.PileInventory.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(r.TimeOfUsage);
        writer.Write(r.IsWorking);
        writer.Write(r.ItemsReadyToCollect);
        writer.Write(r.IsPausedOnBuildingDestroyed);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        PassiveCraftingObjectSaveGameRow r = row as PassiveCraftingObjectSaveGameRow;


        // When a presence flag is false, nothing is read for that part and the property keeps its
        // current value. For a row built from a reader, that value is null.
        r.IsInventoryNotNull = reader.ReadBoolean();
        if (r.IsInventoryNotNull)
        {
            r.Inventory = new InventorySaveGameRow(reader);
        }
        r.IsRecipeInUseNotNull = reader.ReadBoolean();
        if (r.IsRecipeInUseNotNull)
        {
            r.RecipeInUse = new RecipeDataSaveGameRow(reader);
        }
        r.IsPileInventoryNotNull = reader.ReadBoolean();
        if (r.IsPileInventoryNotNull)
        {
            r.PileInventory = new InventorySaveGameRow(reader);
        }
        // These four trailing fields must follow the writer's order: one Single, then three
        // Booleans.
        r.TimeOfUsage = reader.ReadSingle();
        r.IsWorking = reader.ReadBoolean();
        r.ItemsReadyToCollect = reader.ReadBoolean();
        r.IsPausedOnBuildingDestroyed = reader.ReadBoolean();
    }
    #endregion
}
