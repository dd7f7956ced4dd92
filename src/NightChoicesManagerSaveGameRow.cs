/*
 * Captures the two night-choice switches that NightChoicesManager holds statically, and moves them
 * to and from a binary stream. GetInitRow and SetData both read the manager's current static
 * values, so each row is a snapshot taken when it is called. Only the v5_0 reader/writer pair is
 * registered for the inherited SaveGameRow handling.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class NightChoicesManagerSaveGameRow : SaveGameRow
{
    #region Formatting version
    /// <summary>
    /// Each entry holds the reader first and the writer second, matching the Pair type arguments. A
    /// new format version needs a new key with both delegates.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
    };
    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get { return _binaryFormatters; }
    }
    #endregion

    public bool EnabledSleepingOnGround { get; private set; }
    public bool EnabledScouting { get; private set; }

    public static NightChoicesManagerSaveGameRow GetInitRow()
    {
        NightChoicesManagerSaveGameRow row = new NightChoicesManagerSaveGameRow()
        {
            EnabledSleepingOnGround = NightChoicesManager.EnabledSleepingOnGround,
            EnabledScouting = NightChoicesManager.EnabledScouting
        };

        return row;
    }

    /// <summary>
    /// The arguments are ignored. Values always come from the manager's statics.
    /// </summary>
    public override void SetData(params object[] param)
    {
        EnabledSleepingOnGround = NightChoicesManager.EnabledSleepingOnGround;
        EnabledScouting = NightChoicesManager.EnabledScouting;
    }

    #region Readers and Writers.
    /// <summary>
    /// BinaryWriter stores each bool as one byte, and Deserialize_v5_0 must consume them in exactly
    /// this order.
    /// </summary>
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        NightChoicesManagerSaveGameRow r = row as NightChoicesManagerSaveGameRow;

        writer.Write(r.EnabledSleepingOnGround);
        writer.Write(r.EnabledSleepingOnGround);
        writer.Write(r.EnabledScouting);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        // The row must really be of this type; otherwise the as cast gives null and the first
        // assignment throws.
        NightChoicesManagerSaveGameRow r = row as NightChoicesManagerSaveGameRow;

        r.EnabledSleepingOnGround = reader.ReadBoolean();
        r.EnabledSleepingOnGround = reader.ReadBoolean();
        r.EnabledScouting = reader.ReadBoolean();
    }
    #endregion
}
