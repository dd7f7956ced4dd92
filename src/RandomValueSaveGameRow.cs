/*
 * Saves a RandomValue's Min, Max, Id and LootpackId as four 32-bit integers in that fixed order. A
 * row is filled from a live RandomValue or read back through the inherited Deserialize, using the
 * single v5_0 pair registered in the static constructor.
 */
using System.Collections.Generic;
using System.IO;

public sealed class RandomValueSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

    public int Min { get; private set; }
    public int Max { get; private set; }
    public int Id { get; private set; }
    public int LootpackId { get; private set; }

    public RandomValueSaveGameRow(RandomValue randomValue)
    {
        SetInitData(randomValue);
    }

    public RandomValueSaveGameRow(BinaryReader reader) 
    {
        Deserialize(reader);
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
        // Only param[0] is read. It is cast to RandomValue and copied field by field.
        SetInitData(param[0] as RandomValue);
    }

    public void SetInitData(RandomValue randomValue)
    {
        Min = randomValue.Min;
        Max = randomValue.Max;
        Id = randomValue.Id;
        LootpackId = randomValue.LootpackId;
    }

    /// <summary>
    /// Every record is exactly 16 bytes: four Int32 values with no length or presence markers. The
    /// reader must therefore consume them in this same order.
    /// </summary>
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        RandomValueSaveGameRow randomValueSaveGameRow = (RandomValueSaveGameRow)row;

        writer.Write(randomValueSaveGameRow.Min);
        writer.Write(randomValueSaveGameRow.Max);
        writer.Write(randomValueSaveGameRow.Id);
        writer.Write(randomValueSaveGameRow.LootpackId);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        RandomValueSaveGameRow randomValueSaveGameRow = (RandomValueSaveGameRow)row;

        // The values are read in the order they were written, Min, Max, Id, LootpackId. Swapping
        // two reads would silently mix up values without causing an error.
        randomValueSaveGameRow.Min = reader.ReadInt32();
        randomValueSaveGameRow.Max = reader.ReadInt32();
        randomValueSaveGameRow.Id = reader.ReadInt32();
        randomValueSaveGameRow.LootpackId = reader.ReadInt32();
    }

    /// <summary>
    /// Only v5_0 is registered, so this table has a single entry.
    /// </summary>
    static RandomValueSaveGameRow()
    {
        var dict = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>();

        dict.Add(FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));

        _binaryFormatters = dict;
    }

}
