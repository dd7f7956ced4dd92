/*
 * Snapshots a node object trigger's root/node flags and its two node ids into a save row, and
 * writes them in a fixed v5_0 binary layout. A row is built either from live
 * NodeObjectTriggerData, through the constructor or SetData, or from a BinaryReader. The reader
 * constructor hands off to the inherited Deserialize, which uses the registered v5_0 reader.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class NodeObjectTriggerDataSaveGameRow : SaveGameRow
{
    #region Formatting version
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
    };
    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get { return _binaryFormatters; }
    }
    #endregion

    public bool IsRootNodeTrigger { get; private set; }
    public bool IsNodeTrigger { get; private set; }
    public int NodeId { get; private set; }
    public int RootNodeId { get; private set; }

    public NodeObjectTriggerDataSaveGameRow(NodeObjectTriggerData nodeObjectTriggerData)
    {
        SetInitData(nodeObjectTriggerData);
    }

    public NodeObjectTriggerDataSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    /// <summary>
    /// The trigger data must be the first argument. Because of the as cast, any other type arrives
    /// as null, and SetInitData then throws when it reads the first property.
    /// </summary>
    public override void SetData(params object[] param) { SetInitData(param[0] as NodeObjectTriggerData); }
    public void SetInitData(NodeObjectTriggerData triggerData)
    {
        IsRootNodeTrigger = triggerData.IsRootNodeTrigger;
        IsNodeTrigger = triggerData.IsNodeTrigger;
        NodeId = triggerData.NodeId;
        RootNodeId = triggerData.RootNodeId;
    }

    #region Readers and Writers.
    /// <summary>
    /// The layout is two one-byte bools followed by two four-byte Int32 ids, 10 bytes in all. The
    /// reader below consumes the same fields in the same order, so reordering either side breaks
    /// loading of existing saves.
    /// </summary>
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        NodeObjectTriggerDataSaveGameRow r = row as NodeObjectTriggerDataSaveGameRow;

        writer.Write(r.IsRootNodeTrigger);
        writer.Write(r.IsNodeTrigger);
        writer.Write(r.NodeId);
        writer.Write(r.RootNodeId);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        NodeObjectTriggerDataSaveGameRow r = row as NodeObjectTriggerDataSaveGameRow;

        r.IsRootNodeTrigger = reader.ReadBoolean();
        r.IsNodeTrigger = reader.ReadBoolean();
        r.NodeId = reader.ReadInt32();
        r.RootNodeId = reader.ReadInt32();
    }
    #endregion
}
