/*
 * Saves a rat trap's state: two optional inventories, an optional nested pile, the trap state,
 * three flags and a day counter. A row is built from a live RatTrapObject or read back through the
 * inherited Deserialize. Each optional part is preceded by a presence boolean, so null parts
 * round-trip as null. Writer and reader follow the same order, and the single v5_0 pair is
 * registered in the static constructor.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class RatTrapComponentDataSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

    public InventorySaveGameRow BaitInventory { get; private set; }
    public InventorySaveGameRow ProductInventory { get; private set; }
    public PileObjectSaveGameRow Pile { get; private set; }

    public RatTrapStates State { get; private set; }

    public bool SettingBait { get; private set; }
    public bool IsWorking { get; private set; }
    public bool ItemsReadyToCollect { get; private set; }
    public int ElapsedDaysWithBaitedStatus { get; private set; }

    /// <summary>
    /// The parameterless constructor leaves every part null and every flag false. The writer
    /// handles null parts through their presence markers.
    /// </summary>
    public RatTrapComponentDataSaveGameRow() { }

    public RatTrapComponentDataSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public RatTrapComponentDataSaveGameRow(RatTrapObject ratTrapObject) 
    {
        SetInitData(ratTrapObject);
    }

    public override Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get
        {
            return _binaryFormatters;
        }
    }

    /// <summary>
    /// Ignores its arguments. Rows are filled only through the RatTrapObject constructor or the
    /// reader.
    /// </summary>
    public override void SetData(params object[] param)
    {
    }

    private void SetInitData(RatTrapObject ratTrapObject)
    {
        // Each live part is copied only when present, and a missing part stays null. The writer
        // turns that null into a false marker.
        BaitInventory = ratTrapObject.BaitInventory != null ? new InventorySaveGameRow(ratTrapObject.BaitInventory) : null;
        ProductInventory = ratTrapObject.ProductInventory != null ? new InventorySaveGameRow(ratTrapObject.ProductInventory) : null;
        // The nested pile row takes its Type from the pile itself, because SetInitData overrides
        // the Default argument.
        Pile = ratTrapObject.Pile != null ? new PileObjectSaveGameRow(ratTrapObject.Pile, PileType.Default) : null;
        // Only Baited and Unarmed are derived here; any other RatTrapStates value can come only from
        // a loaded save.
        State = ratTrapObject.IsBaited ? RatTrapStates.Baited : RatTrapStates.Unarmed;
        SettingBait = ratTrapObject.SettingBait;
        IsWorking = ratTrapObject.IsWorking;
        ItemsReadyToCollect = ratTrapObject.ItemsReadyToCollect;
        ElapsedDaysWithBaitedStatus = ratTrapObject.ElapsedDaysWithBaitedStatus;
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        RatTrapComponentDataSaveGameRow ratTrapComponentDataSaveGameRow = (RatTrapComponentDataSaveGameRow)row;

        // Each optional part is written as a boolean marker followed, only when true, by the
        // part's own v14_0 record. For example, a trap with no bait inventory writes just false in
        // that spot.
        writer.Write(ratTrapComponentDataSaveGameRow.BaitInventory != null);
        if (ratTrapComponentDataSaveGameRow.BaitInventory != null)
        {
            ratTrapComponentDataSaveGameRow.BaitInventory.Serialize(writer, FormatterVersion.v14_0);
        }

        writer.Write(ratTrapComponentDataSaveGameRow.ProductInventory != null);
        if (ratTrapComponentDataSaveGameRow.ProductInventory != null)
        {
            ratTrapComponentDataSaveGameRow.ProductInventory.Serialize(writer, FormatterVersion.v14_0);
        }

        writer.Write(ratTrapComponentDataSaveGameRow.Pile != null);
        if (ratTrapComponentDataSaveGameRow.Pile != null)
        {
            ratTrapComponentDataSaveGameRow.Pile.Serialize(writer, FormatterVersion.v14_0);
        }

        // The state is stored as its integer value. Renumbering RatTrapStates would therefore
        // change what old records read back as.
        writer.Write((int)ratTrapComponentDataSaveGameRow.State);

        writer.Write(ratTrapComponentDataSaveGameRow.SettingBait);
        writer.Write(ratTrapComponentDataSaveGameRow.IsWorking);
        writer.Write(ratTrapComponentDataSaveGameRow.ItemsReadyToCollect);
        writer.Write(ratTrapComponentDataSaveGameRow.ElapsedDaysWithBaitedStatus);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        RatTrapComponentDataSaveGameRow ratTrapComponentDataSaveGameRow = (RatTrapComponentDataSaveGameRow)row;

        // A false marker skips the part entirely, leaving the property null. A true marker means
        // the nested record follows directly.
        bool hasBaitInventory = reader.ReadBoolean();
        if (hasBaitInventory)
        {
            ratTrapComponentDataSaveGameRow.BaitInventory = new InventorySaveGameRow(reader);
        }

        bool hasProductInventory = reader.ReadBoolean();
        if (hasProductInventory)
        {
            ratTrapComponentDataSaveGameRow.ProductInventory = new InventorySaveGameRow(reader);
        }

        bool hasPile = reader.ReadBoolean();
        if (hasPile)
        {
            // The nested pile reads itself with its own formatter. It consumes its full record,
            // including its destroyed and DeadAnimal branches, before the state is read.
            ratTrapComponentDataSaveGameRow.Pile = new PileObjectSaveGameRow(reader);
        }

        // Any stored integer is cast back to RatTrapStates without a range check.
        ratTrapComponentDataSaveGameRow.State = (RatTrapStates)reader.ReadInt32();

        ratTrapComponentDataSaveGameRow.SettingBait = reader.ReadBoolean();
        ratTrapComponentDataSaveGameRow.IsWorking = reader.ReadBoolean();
        ratTrapComponentDataSaveGameRow.ItemsReadyToCollect = reader.ReadBoolean();
        ratTrapComponentDataSaveGameRow.ElapsedDaysWithBaitedStatus = reader.ReadInt32();
    }

    static RatTrapComponentDataSaveGameRow()
    {
        var dict = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>();

        dict.Add(FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));

        _binaryFormatters = dict;
    }

}
