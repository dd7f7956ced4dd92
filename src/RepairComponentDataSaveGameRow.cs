/*
 * Saves a repairable object's damage state, and from v12_0 onward also its repair progress and
 * inventory. A row comes from static RepairComponentData, from a live RepairObject, or from a
 * BinaryReader through the inherited Deserialize. Two formatter pairs are registered, v5_0 and
 * v12_0. The v12_0 pair first runs the v5_0 one and then appends progress and, only when progress
 * is positive, the inventory. The live-object paths call TryInitInventory when the object has no
 * inventory yet, so capturing a row can change the object.
 */
using System.Collections.Generic;
using System.IO;

public sealed class RepairComponentDataSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

    public bool DamageAtStart { get; private set; }
    public float StartHealthPercent { get; private set; }
    public float Progress { get; private set; }
    public InventorySaveGameRow Inventory { get; private set; }

    public RepairComponentDataSaveGameRow() { }

    public RepairComponentDataSaveGameRow(BinaryReader reader) 
    {
        Deserialize(reader);
    }

    /// <summary>
    /// Built from static data alone, so Inventory stays null. Progress is 0, so the v12_0 writer
    /// never touches the inventory.
    /// </summary>
    public RepairComponentDataSaveGameRow(RepairComponentData repairComponentData) 
    {
        DamageAtStart = repairComponentData.DamageAtStart;
        StartHealthPercent = repairComponentData.StartHealthPercent;
        Progress = 0;
    }

    public RepairComponentDataSaveGameRow(RepairObject repairObject)
    {
        // Damage here is decided by Health compared with MaxHealth. SetInitData instead compares
        // HealthPercent with exactly 100.
        DamageAtStart = repairObject.Health < repairObject.MaxHealth;
        StartHealthPercent = repairObject.HealthPercent;
        Progress = repairObject.Progress;
        // Creates the object's inventory when it has none, so the capture below has one to copy.
        if (repairObject.Inventory == null)
        {
            repairObject.TryInitInventory();
        }
        Inventory = new InventorySaveGameRow(repairObject.Inventory);
    }

    public override Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get
        {
            return _binaryFormatters;
        }
    }

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as RepairObject);
    }

    private void SetInitData(RepairObject repairObject)
    {
        // This is an exact float comparison. For example, 99.5 marks the object damaged and stores
        // 99.5, while 100 stores the fixed 100.
        if (repairObject.HealthPercent == 100)
        {
            DamageAtStart = false;
            StartHealthPercent = 100;
        }
        else
        {
            DamageAtStart = true;
            StartHealthPercent = repairObject.HealthPercent;
        }

        if (repairObject.Inventory == null)
        {
            repairObject.TryInitInventory();
        }

        // The inventory is captured after the possible TryInitInventory call. Reversing the order
        // would pass a null inventory.
        Inventory = new InventorySaveGameRow(repairObject.Inventory);
        Progress = repairObject.Progress;
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        RepairComponentDataSaveGameRow repairComponentDataSaveGameRow = (RepairComponentDataSaveGameRow)row;

        // The health percent is written only for damaged objects. An undamaged record is a single
        // false byte.
        writer.Write(repairComponentDataSaveGameRow.DamageAtStart);
        if (repairComponentDataSaveGameRow.DamageAtStart)
        {
            writer.Write(repairComponentDataSaveGameRow.StartHealthPercent);
        }
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        RepairComponentDataSaveGameRow repairComponentDataSaveGameRow = (RepairComponentDataSaveGameRow)row;

        repairComponentDataSaveGameRow.DamageAtStart = reader.ReadBoolean();
        if (repairComponentDataSaveGameRow.DamageAtStart)
        {
            repairComponentDataSaveGameRow.StartHealthPercent = reader.ReadSingle();
        }
        else
        {
            // When the health value is absent it is restored as 100, which matches what
            // SetInitData stores for an undamaged object.
            repairComponentDataSaveGameRow.StartHealthPercent = 100;
        }
    }

    public static void Serialize_v12_0(BinaryWriter writer, SaveGameRow row)
    {
        RepairComponentDataSaveGameRow repairComponentDataSaveGameRow = (RepairComponentDataSaveGameRow)row;
        // The v12_0 layout is the full v5_0 layout followed by progress, so the base part is
        // written first and unchanged.
        Serialize_v5_0(writer, row);

        writer.Write(repairComponentDataSaveGameRow.Progress);
        // The inventory follows only when progress is positive. At 0 it is dropped from the record
        // and reads back as null.
        if (repairComponentDataSaveGameRow.Progress > 0)
        {
            repairComponentDataSaveGameRow.Inventory.Serialize(writer, FormatterVersion.v14_0);
        }
    }

    public static void Deserialize_v12_0(BinaryReader reader, SaveGameRow row)
    {
        RepairComponentDataSaveGameRow repairComponentDataSaveGameRow = (RepairComponentDataSaveGameRow)row;
        // The base fields are read first, mirroring the writer, before progress and the optional
        // inventory.
        Deserialize_v5_0(reader, row);

        repairComponentDataSaveGameRow.Progress = reader.ReadSingle();
        if (repairComponentDataSaveGameRow.Progress > 0)
        {
            repairComponentDataSaveGameRow.Inventory = new InventorySaveGameRow(reader);
        }
    }

    static RepairComponentDataSaveGameRow()
    {
        var dict = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>();

        dict.Add(FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
        // The layouts are keyed by version, so a v5_0 record without progress can still be read
        // through its own pair.
        dict.Add(FormatterVersion.v12_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v12_0, Serialize_v12_0));

        _binaryFormatters = dict;
    }

}
