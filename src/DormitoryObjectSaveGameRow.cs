/*
 * Saves a dormitory's total bed count, taken from GetTotalBedCount when the row is built from a
 * live object or through SetData. The count moves as a single 32-bit integer through the v5_0
 * writer and reader registered in the static formatter table.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class DormitoryObjectSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get { return _binaryFormatters; }  }
    public int BedCount { get; private set; }

    public DormitoryObjectSaveGameRow(DormitoryObject dormitoryObject)
    {
        SetInitData(dormitoryObject);
    }

    public DormitoryObjectSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public void SetInitData(DormitoryObject dormitoryObject)
    {
        // The count is fixed when the row is built, so later changes to the dormitory are saved
        // only if SetData is called again.
        BedCount = dormitoryObject.GetTotalBedCount();
    }

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as DormitoryObject);
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        DormitoryObjectSaveGameRow v = row as DormitoryObjectSaveGameRow;

        writer.Write(v.BedCount);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        DormitoryObjectSaveGameRow v = row as DormitoryObjectSaveGameRow;
        // Reads four bytes, matching the single Write(int) in Serialize_v5_0.
        v.BedCount = reader.ReadInt32();
    }
}
