/*
 * Holds an alert level as an int and a list of per-zone rows, and reads and writes them in a
 * binary save through a table keyed by format version. The v5_0 pair handles only the level. The
 * v11_0 pair first calls the v5_0 pair, then handles a zone count followed by each zone row, so
 * v11_0 data begins exactly like v5_0 data. SetData fills the row from live values before it is
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class AlertLevelSaveGameRow : SaveGameRow
{
    /// <summary>
    /// Maps each FormatterVersion to a (reader, writer) pair and is exposed through
    /// BinaryFormatter; it is static, so every instance shares the same table.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
                _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        {FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0)},
        {FormatterVersion.v11_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v11_0, Serialize_v11_0)},
    };

    public AlertLevelSaveGameRow()
    {
        // These defaults leave a row read with v5_0 with a non-null, empty zone list, because that
        // reader never touches AlertZones.
        AlertLevel = (int)global::AlertLevel.None;
        AlertZones = new List<AlertZoneSaveGameRow>();
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get { return _binaryFormatters; }
    }

    public int AlertLevel { get; private set; }

    public List<AlertZoneSaveGameRow> AlertZones { get; private set; }

    public override void SetData(params object[] p)
    {
        // p[0] must be a boxed int, or this cast throws; zones are replaced only when a second
        // argument is passed.
        AlertLevel = (int)p[0];

        if (p.Length > 1)
        {
            AlertZones = new List<AlertZoneSaveGameRow>();
            // p[1] must be a List<AlertZone>; any other type yields null here, and the Count
            // access below then throws.
            var savedAlertZones = p[1] as List<AlertZone>;
            for (int i = 0; i < savedAlertZones.Count; i++)
            {
                AlertZoneSaveGameRow alertZone = new AlertZoneSaveGameRow(savedAlertZones[i]);
                AlertZones.Add(alertZone);
            }
        }
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        AlertLevelSaveGameRow data = row as AlertLevelSaveGameRow;

        writer.Write(data.AlertLevel);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        AlertLevelSaveGameRow data = row as AlertLevelSaveGameRow;

        data.AlertLevel = reader.ReadInt32();
    }

    public static void Serialize_v11_0(BinaryWriter writer, SaveGameRow row)
    {
        AlertLevelSaveGameRow data = row as AlertLevelSaveGameRow;

        Serialize_v5_0(writer, row);

        // The count goes before the zones so the reader knows how many nested rows to read back.
        writer.Write(data.AlertZones.Count);

        foreach (AlertZoneSaveGameRow alertZone in data.AlertZones)
        {
            // Nested zone rows are always written in the v14_0 format, whatever version this row
            // is being written in.
            alertZone.Serialize(writer, FormatterVersion.v14_0);
        }
    }

    public static void Deserialize_v11_0(BinaryReader reader, SaveGameRow row)
    {
        AlertLevelSaveGameRow data = row as AlertLevelSaveGameRow;

        Deserialize_v5_0(reader, row);

        // This is the number of zone rows written by Serialize_v11_0.
        int cameraCount = reader.ReadInt32();

        // Any existing list is replaced, not appended to.
        data.AlertZones = new List<AlertZoneSaveGameRow>();

        for (int i = 0; i < cameraCount; i++)
        {
            data.AlertZones.Add(new AlertZoneSaveGameRow(reader));
        }
    }
}
