/*
 * Save row for the starting game settings, serialized through a static table that maps each
 * FormatterVersion to a read delegate and a write delegate. The v9_0 pair runs the v5_0 pair first
 * and then the settings' v9_0 part, so a reader must use the same version as the writer to stay
 * aligned with the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public sealed class StartingGameSettingsSaveGameRow : SaveGameRow
{
    /// <summary>
    /// Filled once by the static constructor and shared by every instance.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter => _binaryFormatters;

    public StartingGameSettings StartingGameSettings { get; private set; }

    public StartingGameSettingsSaveGameRow()
    {
        StartingGameSettings = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings;
    }

    public override void SetData(params object[] p)
    {
        // p[0] is cast with as, so a value of any other type leaves StartingGameSettings null.
        StartingGameSettings = (p[0] as StartingGameSettings);
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        StartingGameSettingsSaveGameRow starterRow = row as StartingGameSettingsSaveGameRow;
        // Version v5_0 writes only the settings' v1_0 format.
        starterRow.StartingGameSettings.Serialize_v1_0(writer, row);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        StartingGameSettingsSaveGameRow starterRow = row as StartingGameSettingsSaveGameRow;
        starterRow.StartingGameSettings.Deserialize_v1_0(reader, row);
    }

    public static void Serialize_v9_0(BinaryWriter writer, SaveGameRow row)
    {
        StartingGameSettingsSaveGameRow starterRow = row as StartingGameSettingsSaveGameRow;
        // The v5_0 data comes first, so Deserialize_v9_0 must read in the same order.
        Serialize_v5_0(writer, row);
        starterRow.StartingGameSettings.Serialize_v9_0(writer, row);
    }

    public static void Deserialize_v9_0(BinaryReader reader, SaveGameRow row)
    {
        StartingGameSettingsSaveGameRow starterRow = row as StartingGameSettingsSaveGameRow;
        Deserialize_v5_0(reader, row);
        starterRow.StartingGameSettings.Deserialize_v9_0(reader, row);
    }

    static StartingGameSettingsSaveGameRow()
    {
        Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> dictionary = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>();
        dictionary.Add(FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
        dictionary.Add(FormatterVersion.v9_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v9_0, Serialize_v9_0));
        _binaryFormatters = dictionary;
    }
}
