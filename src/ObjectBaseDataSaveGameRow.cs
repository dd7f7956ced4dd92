/*
 * Stores an object's id, layer mask and transform (position, rotation and scale) as plain float
 * arrays, and serializes them. A row comes from ObjectBaseData, from a Unity Transform, or from a
 * BinaryReader through the inherited Deserialize. The v9_0 writer and reader call the v5_0 ones
 * and then append the layer mask, so the newer layout is the older one plus a trailing Int32.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class ObjectBaseDataSaveGameRow : SaveGameRow
{
    #region Formatting version
    /// <summary>
    /// The v4_0 key is bound to the v5_0 pair. A v4_0 record therefore uses the 44-byte layout
    /// without the layer mask, while v9_0 uses 48 bytes.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v4_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
        { FormatterVersion.v9_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v9_0, Serialize_v9_0) },
    };
    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get { return _binaryFormatters; }
    }
    #endregion

    public int Id { get; private set; }
    public int LayerMask { get; private set; }
    public float[] Position { get; private set; }
    public float[] Rotation { get; private set; }
    public float[] Scale { get; private set; }

    public ObjectBaseDataSaveGameRow(ObjectBaseData objectBaseData)
    {
        SetInitData(objectBaseData);
    }

    /// <summary>
    /// Takes world-space position and rotation but local scale, as Unity's Transform exposes them.
    /// Id and LayerMask keep their default of zero here.
    /// </summary>
    public ObjectBaseDataSaveGameRow(UnityEngine.Transform t)
    {
        Position = t.position.ToFloatArray();
        Rotation = t.rotation.ToFloatArray();
        Scale = t.localScale.ToFloatArray();
    }

    public ObjectBaseDataSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override void SetData(params object[] param) { SetInitData((ObjectBaseData)param[0]); }
    public void SetInitData(ObjectBaseData objectBaseData)
    {
        Id = objectBaseData.Id;
        LayerMask = objectBaseData.LayerMask;
        Position = objectBaseData.Position.ToFloatArray();
        Rotation = objectBaseData.Rotation.ToFloatArray();
        Scale = objectBaseData.Scale.ToFloatArray();
    }

    #region Readers and Writers.
    /// <summary>
    /// Elements are indexed directly, so Position and Scale must hold at least three floats and
    /// Rotation at least four. The layout is Id followed by ten Singles: 4 + 10 × 4 = 44 bytes.
    /// </summary>
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        ObjectBaseDataSaveGameRow r = row as ObjectBaseDataSaveGameRow;

        writer.Write(r.Id);
        writer.Write(r.Position[0]);
        writer.Write(r.Position[1]);
        writer.Write(r.Position[2]);
        writer.Write(r.Rotation[0]);
        writer.Write(r.Rotation[1]);
        writer.Write(r.Rotation[2]);
        writer.Write(r.Rotation[3]);
        writer.Write(r.Scale[0]);
        writer.Write(r.Scale[1]);
        writer.Write(r.Scale[2]);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        ObjectBaseDataSaveGameRow r = row as ObjectBaseDataSaveGameRow;

        r.Id = reader.ReadInt32();
        // Array sizes are fixed at 3, 4 and 3 to match the writer. Any arrays held before are
        // replaced.
        r.Position = new float[3] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() };
        r.Rotation = new float[4] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() };
        r.Scale = new float[3] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() };
    }

    public static void Serialize_v9_0(BinaryWriter writer, SaveGameRow row)
    {
        ObjectBaseDataSaveGameRow r = row as ObjectBaseDataSaveGameRow;

        // Calls the v5_0 writer first so the older record stays an exact prefix of the newer one.
        Serialize_v5_0(writer, row);
        writer.Write(r.LayerMask);
    }

    public static void Deserialize_v9_0(BinaryReader reader, SaveGameRow row)
    {
        ObjectBaseDataSaveGameRow r = row as ObjectBaseDataSaveGameRow;

        // Reads the v5_0 fields first because Serialize_v9_0 wrote them first. The layer mask is
        // the final four bytes.
        Deserialize_v5_0(reader, row);
        r.LayerMask = reader.ReadInt32();
    }
    #endregion
}
