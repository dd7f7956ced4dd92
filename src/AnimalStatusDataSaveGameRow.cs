/*
 * Copies an animal status entry (a status type id, a RelationshipOfOrder and a float value) and
 * stores it in the v5_0 binary format as two int32 values followed by a single-precision float. A
 * row is built either from a live AnimalStatusData, through SetInitData, which SetData also uses,
 * or from a reader through Deserialize.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class AnimalStatusDataSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
                    _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        {FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0)},
    };

    public AnimalStatusDataSaveGameRow(AnimalStatusData animalStatusData)
    {
        SetInitData(animalStatusData);
    }

    public AnimalStatusDataSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get { return _binaryFormatters; }
    }

    public int AnimalStatusType { get; private set; }

    public RelationshipOfOrder RelationshipOfOrder { get; private set; }

    public float Value { get; private set; }

    public override void SetData(params object[] param)
    {
        // If param[0] is not an AnimalStatusData, the as-cast gives null and SetInitData throws on
        // its first property read.
        SetInitData(param[0] as AnimalStatusData);
    }

    private void SetInitData(AnimalStatusData data)
    {
        AnimalStatusType = data.AnimalStatusType;
        RelationshipOfOrder = data.RelationshipOfOrder;
        Value = data.Value;
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        AnimalStatusDataSaveGameRow data = row as AnimalStatusDataSaveGameRow;

        writer.Write(data.AnimalStatusType);
        // The enum is stored as its underlying int and cast back on read, so changing enum member
        // values changes how existing saves are read.
        writer.Write((int)data.RelationshipOfOrder);

        writer.Write(data.Value);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        AnimalStatusDataSaveGameRow data = row as AnimalStatusDataSaveGameRow;

        data.AnimalStatusType = reader.ReadInt32();
        data.RelationshipOfOrder = (RelationshipOfOrder)reader.ReadInt32();

        // This read order (int, int, float) must mirror Serialize_v5_0 exactly.
        data.Value = reader.ReadSingle();
    }
}
