/*
 * Stores a dismantle object's paused flag and progress as a save row, filled from the live object
 * by the constructor or by SetData. It is written and read through the shared v5_0 delegate pair,
 * and the stream holds exactly one boolean followed by one four-byte float.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class DismantleObjectSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get { return _binaryFormatters; } }

    public bool WorkPaused { get; private set; }
    public float Progress { get; private set; }

    public DismantleObjectSaveGameRow(DismantleObject dismantleObject)
    {
        SetInitData(dismantleObject);
    }

    public DismantleObjectSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override void SetData(params object[] param)
    {
        // The as cast gives null for any other argument type, so SetInitData throws when it reads
        // WorkPaused.
        SetInitData(param[0] as DismantleObject);
    }

    public void SetInitData(DismantleObject dismantleObject)
    {
        WorkPaused = dismantleObject.WorkPaused;
        Progress = dismantleObject.Progress;
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        DismantleObjectSaveGameRow v = row as DismantleObjectSaveGameRow;

        writer.Write(v.WorkPaused);
        writer.Write(v.Progress);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        // Reads must stay in the order Serialize_v5_0 writes them (bool, then float), or Progress
        // would take the wrong bytes.
        DismantleObjectSaveGameRow v = row as DismantleObjectSaveGameRow;
        v.WorkPaused = reader.ReadBoolean();
        v.Progress = reader.ReadSingle();
    }
}
