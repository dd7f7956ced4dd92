/*
 * Captures a pile's state into a save row with three chained binary layouts. The state covers id,
 * layer mask, district, looted and trigger flags, display options, random item values, map marks,
 * trigger effects and a transform. Serialize_v8_0 writes the v5_0 layout and appends IsTreasure,
 * and Serialize_v9_0 writes the v8_0 layout and appends LayerMask. The readers mirror this chain,
 * so each version is an exact prefix of the next. Lists are stored as an Int32 count followed by
 * each element's own v14_0 serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class PileBaseDataSaveGameRow : SaveGameRow
{
    #region Formatting version
    /// <summary>
    /// The registered key decides how many trailing fields exist. v5_0 ends at ModelId, v8_0 adds
    /// one byte for IsTreasure, and v9_0 adds a further four-byte LayerMask.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
        { FormatterVersion.v8_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v8_0, Serialize_v8_0) },
        { FormatterVersion.v9_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v9_0, Serialize_v9_0) },
    };
    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get { return _binaryFormatters; }
    }
    #endregion

    public int Id { get; private set; }
    public int LayerMask { get; private set; }
    public District District { get; private set; }
    public bool AlreadyLooted { get; private set; }
    public List<RandomValueSaveGameRow> Items { get; private set; }
    public bool IsTriggered { get; private set; }
    public bool ShowModelAtStart { get; private set; }
    public bool ShowButtonAtStart { get; private set; }
    public bool FlashAtFirstApperance { get; private set; }
    public bool FlashUntilFirstInteraction { get; private set; }
    public bool EnableAcceleration { get; private set; }
    public int MapMarkIndex { get; private set; }
    public List<MapMarkDataSaveGameRow> MapMarks { get; private set; }
    public List<TriggerElementSaveGameRow> TriggerEffects { get; private set; }
    /// <summary>
    /// These are held as SiegeVector3 and SiegeQuaternion values but flattened into ten Singles in
    /// the stream.
    /// </summary>
    public SiegeVector3 Position { get; private set; }
    public SiegeQuaternion Rotation { get; private set; }
    public SiegeVector3 Scale { get; private set; }
    public int ModelId { get; private set; }
    public bool IsTreasure { get; private set; }

    public PileBaseDataSaveGameRow(PileBaseData pileBaseData)
    {
        SetInitData(pileBaseData);
    }

    public PileBaseDataSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    /// <summary>
    /// The first argument must be a PileBaseData. The as cast turns anything else into null, and
    /// SetInitData then throws on data.Id.
    /// </summary>
    public override void SetData(params object[] param) { SetInitData(param[0] as PileBaseData); }
    /// <summary>
    /// Every list is rebuilt from the source, so data.Items, data.MapMarks and data.TriggerEffects
    /// must be non-null for the foreach loops. An empty source list gives an empty row list.
    /// </summary>
    public void SetInitData(PileBaseData data)
    {
        Id = data.Id;
        LayerMask = data.LayerMask;
        AlreadyLooted = data.AlreadyLooted;
        Items = new List<RandomValueSaveGameRow>();
        foreach (RandomValue rv in data.Items)
        {
            Items.Add(new RandomValueSaveGameRow(rv));
        }
        IsTriggered = data.IsTriggered;
        ShowModelAtStart = data.ShowModelAtStart;
        ShowButtonAtStart = data.ShowButtonAtStart;
        FlashAtFirstApperance = data.FlashAtFirstApperance;
        FlashUntilFirstInteraction = data.FlashUntilFirstInteraction;
        EnableAcceleration = data.EnableAcceleration;
        MapMarkIndex = data.MapMarkIndex;
        MapMarks = new List<MapMarkDataSaveGameRow>();
        foreach (MapMarkData mmd in data.MapMarks)
        {
            MapMarks.Add(new MapMarkDataSaveGameRow(mmd));
        }
        TriggerEffects = new List<TriggerElementSaveGameRow>();
        foreach (TriggerElement te in data.TriggerEffects)
        {
            TriggerEffects.Add(new TriggerElementSaveGameRow(te));
        }
        // These assign the Siege values directly from the source data.
        Position = data.Position;
        Rotation = data.Rotation;
        Scale = data.Scale;
        ModelId = data.ModelId;
        IsTreasure = data.IsTreasure;
    }

    #region Readers and Writers.
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        PileBaseDataSaveGameRow r = row as PileBaseDataSaveGameRow;

        writer.Write(r.Id);
        writer.Write((int)r.District);
        writer.Write(r.AlreadyLooted);
        // The count goes before the elements so the reader knows how many to construct. An empty
        // list writes only these four bytes.
        writer.Write(r.Items.Count);
        foreach (RandomValueSaveGameRow rv in r.Items)
        {
            // Every nested element uses v14_0 regardless of the pile row's own version. Its reader
            // must consume exactly the bytes written here, or the next element's read misaligns.
            rv.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(r.IsTriggered);
        writer.Write(r.ShowModelAtStart);
        writer.Write(r.ShowButtonAtStart);
        writer.Write(r.FlashAtFirstApperance);
        writer.Write(r.FlashUntilFirstInteraction);
        writer.Write(r.EnableAcceleration);
        writer.Write(r.MapMarkIndex);
        writer.Write(r.MapMarks.Count);
        foreach (MapMarkDataSaveGameRow mmd in r.MapMarks)
        {
            mmd.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(r.TriggerEffects.Count);
        foreach (TriggerElementSaveGameRow te in r.TriggerEffects)
        {
            te.Serialize(writer, FormatterVersion.v14_0);
        }
        // The transform closes the v5_0 record: Position x, y, z, Rotation x, y, z, w and Scale x,
        // y, z, forty bytes in all, followed by the four-byte ModelId.
        writer.Write(r.Position.x);
        writer.Write(r.Position.y);
        writer.Write(r.Position.z);
        writer.Write(r.Rotation.x);
        writer.Write(r.Rotation.y);
        writer.Write(r.Rotation.z);
        writer.Write(r.Rotation.w);
        writer.Write(r.Scale.x);
        writer.Write(r.Scale.y);
        writer.Write(r.Scale.z);
        writer.Write(r.ModelId);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        PileBaseDataSaveGameRow r = row as PileBaseDataSaveGameRow;

        r.Id = reader.ReadInt32();
        // A C# enum cast accepts any Int32, so a stored number outside District's defined members
        // still loads as a District value.
        r.District = (District)reader.ReadInt32();
        r.AlreadyLooted = reader.ReadBoolean();
        // One count variable serves all three lists in turn. Each list is freshly allocated,
        // replacing any list the row held before.
        int count = reader.ReadInt32();
        r.Items = new List<RandomValueSaveGameRow>();
        for (int i = 0; i < count; i++)
        {
            // Each element's reader constructor advances the stream by one element, so the loop
            // runs exactly count times to stay aligned with the writer.
            r.Items.Add(new RandomValueSaveGameRow(reader));
        }
        r.IsTriggered = reader.ReadBoolean();
        r.ShowModelAtStart = reader.ReadBoolean();
        r.ShowButtonAtStart = reader.ReadBoolean();
        r.FlashAtFirstApperance = reader.ReadBoolean();
        r.FlashUntilFirstInteraction = reader.ReadBoolean();
        r.EnableAcceleration = reader.ReadBoolean();
        r.MapMarkIndex = reader.ReadInt32();
        // The map-mark count is read only after the scalar flags and MapMarkIndex, matching the
        // writer's order.
        count = reader.ReadInt32();
        r.MapMarks = new List<MapMarkDataSaveGameRow>();
        for (int i = 0; i < count; i++)
        {
            r.MapMarks.Add(new MapMarkDataSaveGameRow(reader));
        }
        count = reader.ReadInt32();
        r.TriggerEffects = new List<TriggerElementSaveGameRow>();
        for (int i = 0; i < count; i++)
        {
            r.TriggerEffects.Add(new TriggerElementSaveGameRow(reader));
        }
        // The locals x, y and z are reused for position, rotation and scale, and w is read only
        // for the quaternion. The read order must stay x, y, z (w) to match the writer.
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        float z = reader.ReadSingle();
        r.Position = new SiegeVector3(x, y, z);
        x = reader.ReadSingle();
        y = reader.ReadSingle();
        z = reader.ReadSingle();
        float w = reader.ReadSingle();
        r.Rotation = new SiegeQuaternion(x, y, z, w);
        x = reader.ReadSingle();
        y = reader.ReadSingle();
        z = reader.ReadSingle();
        r.Scale = new SiegeVector3(x, y, z);
        r.ModelId = reader.ReadInt32();
    }

    public static void Serialize_v8_0(BinaryWriter writer, SaveGameRow row)
    {
        PileBaseDataSaveGameRow r = row as PileBaseDataSaveGameRow;

        // A v8_0 record is a complete v5_0 record followed by a one-byte IsTreasure. Calling the
        // older writer first keeps that shared prefix identical.
        Serialize_v5_0(writer, row);
        writer.Write(r.IsTreasure);
    }

    public static void Deserialize_v8_0(BinaryReader reader, SaveGameRow row)
    {
        PileBaseDataSaveGameRow r = row as PileBaseDataSaveGameRow;

        Deserialize_v5_0(reader, row);
        r.IsTreasure = reader.ReadBoolean();
    }

    public static void Serialize_v9_0(BinaryWriter writer, SaveGameRow row)
    {
        PileBaseDataSaveGameRow r = row as PileBaseDataSaveGameRow;

        // Chains through v8_0, so a v9_0 record contains everything v5_0 and v8_0 write, with the
        // layer mask last.
        Serialize_v8_0(writer, row);
        writer.Write(r.LayerMask);
    }

    public static void Deserialize_v9_0(BinaryReader reader, SaveGameRow row)
    {
        PileBaseDataSaveGameRow r = row as PileBaseDataSaveGameRow;

        // Reads the v8_0 record, itself v5_0 plus IsTreasure, before LayerMask. For v9_0 the
        // record therefore ends with ModelId (4 bytes), IsTreasure (1 byte) and LayerMask (4
        // bytes).
        Deserialize_v8_0(reader, row);
        r.LayerMask = reader.ReadInt32();
    }
    #endregion
}
