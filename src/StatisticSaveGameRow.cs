/*
 * Captures a Statistic's name, order relation and quantity in a save row, and reads or writes them
 * in one fixed binary layout. A row is filled either from a live Statistic through SetInitData,
 * which SetData also reaches, or from a reader through the inherited Deserialize. The static v5_0
 * pair registered in _binaryFormatters does the byte-level work.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class StatisticSaveGameRow : SaveGameRow
{
    public StatisticSaveGameRow(Statistic statistic)
    {
        SetInitData(statistic);
    }

    public StatisticSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get
        {
            return _binaryFormatters;
        }
    }

    #region Init

    /// <summary>
    /// Version table: in each Pair the first item reads a row and the second writes one. Only v5_0
    /// is registered.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        {
            FormatterVersion.v5_0,
            new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(
                Deserialize_v5_0,
                Serialize_v5_0)
        }
    };

    #endregion

    #region Fields
    public BaseStats Name
    {
        get; private set;
    }

    public RelationshipOfOrder RelationshipOfOrder
    {
        get; private set;
    }

    public float Quantity
    {
        get; private set;
    }
    #endregion

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as Statistic);
    }

    public void SetInitData(Statistic statistic)
    {
        Name = statistic.Name;
        RelationshipOfOrder = statistic.RelationshipOfOrder;
        Quantity = statistic.Quantity;
    }

    #region Serialization

    /// <summary>
    /// Записывает данные в файл
    /// </summary> 
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        StatisticSaveGameRow statisticSaveGameRow = row as StatisticSaveGameRow;

        // The layout is 12 bytes: two enums stored as Int32, then the quantity as a 4-byte float.
        // Deserialize_v5_0 must read them in this same order.
        writer.Write((int)statisticSaveGameRow.Name);
        writer.Write((int)statisticSaveGameRow.RelationshipOfOrder);
        writer.Write(statisticSaveGameRow.Quantity);
    }

    /// <summary>
    /// Загружает даннные из файла
    /// </summary> 
    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        StatisticSaveGameRow headItemSaveGameRow = row as StatisticSaveGameRow;

        // Casting an Int32 to an enum does not check it against the declared members, so any
        // stored number is kept as it is.
        headItemSaveGameRow.Name = (BaseStats)reader.ReadInt32();
        headItemSaveGameRow.RelationshipOfOrder = (RelationshipOfOrder)reader.ReadInt32();
        headItemSaveGameRow.Quantity = reader.ReadSingle();
    }

    #endregion
}
