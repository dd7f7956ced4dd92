/*
 * Stores a character-status record for a save game: a list of statistic rows, two flags and a
 * character id, with a single v5_0 binary layout. A row comes either from CharacterStatusData,
 * through the constructor or SetData (both go through SetInitData), or straight from a stream
 * through the reader constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class CharacterStatusDataSaveGameRow : SaveGameRow
{
    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get { return _binaryFormatters; } }

    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        {FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0)}
    };

    public List<StatisticSaveGameRow> Statistics { get; private set; }

    public bool AnyCharacter { get; private set; }
    public bool ActiveCharacter { get; private set; }
    public uint CharacterId { get; private set; }

    public CharacterStatusDataSaveGameRow(CharacterStatusData characterStatusData)
    {
        SetInitData(characterStatusData);
    }

    /// <summary>
    /// Fills the row from the stream through the inherited Deserialize instead of from status data.
    /// </summary>
    public CharacterStatusDataSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }
    
    public override void SetData(params Object[] param)
    {
        // A param[0] that is not a CharacterStatusData becomes null, and SetInitData then throws
        // when it reads data.Statistics.
        SetInitData(param[0] as CharacterStatusData);
    }

    /// <summary>
    /// Builds a new Statistics list on each call, so repeated calls replace the entries instead of
    /// appending to them.
    /// </summary>
    public void SetInitData(CharacterStatusData data)
    {
        Statistics = new List<StatisticSaveGameRow>();
        
        foreach (var stat in data.Statistics)
        {
            Statistics.Add(new StatisticSaveGameRow(stat));        
        }

        AnyCharacter = data.AnyCharacter;
        ActiveCharacter = data.ActiveCharacter;
        CharacterId = data.CharacterId;
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        CharacterStatusDataSaveGameRow _row = row as CharacterStatusDataSaveGameRow;

        // The count prefix tells the reader how many statistic records follow; each is written in
        // the v14_0 statistic format.
        writer.Write(_row.Statistics.Count);
        foreach (var stat in _row.Statistics)
        {
            stat.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(_row.AnyCharacter);
        writer.Write(_row.ActiveCharacter);
        writer.Write(_row.CharacterId);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        CharacterStatusDataSaveGameRow _row = row as CharacterStatusDataSaveGameRow;

        // The count is read first, and a count of 0 yields an empty list. Each
        // StatisticSaveGameRow reads its own record, so the flags and id are read only after every
        // statistic.
        var count = reader.ReadInt32();
        _row.Statistics = new List<StatisticSaveGameRow>();
        for (var i = 0; i < count; i++)
        {
            _row.Statistics.Add(new StatisticSaveGameRow(reader));
        }

        _row.AnyCharacter = reader.ReadBoolean();
        _row.ActiveCharacter = reader.ReadBoolean();
        _row.CharacterId = reader.ReadUInt32();
    }
}
