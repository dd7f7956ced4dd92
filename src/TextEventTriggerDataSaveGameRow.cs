/*
 * Captures the authored setup of a text event trigger and writes or reads it in one of three
 * binary layouts. The setup covers its root node id, display flags, transform, effect list,
 * optional character subscription, button icon paths, map marks, and district or layer mask.
 * SetInitData, which SetData also reaches, copies from a TextEventTriggerData and turns each
 * effect, icon path and map mark into its own save row. The reader constructor goes through the
 * inherited Deserialize. v5_0 is the base layout; v8_0 and v9_0 each run it and then append one
 * more value, District for v8 and LayerMask for v9, so neither extended layout carries both.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class TextEventTriggerDataSaveGameRow : SaveGameRow
{
    public TextEventTriggerDataSaveGameRow(TextEventTriggerData textEventTriggerData)
    {
        SetInitData(textEventTriggerData);
    }

    public TextEventTriggerDataSaveGameRow(BinaryReader reader)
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
    /// Three layouts are registered, each a Pair of reader then writer. v8_0 and v9_0 each extend
    /// v5_0 on their own; they do not build on each other.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        {
            FormatterVersion.v5_0,
            new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(
                Deserialize_v5_0, 
                Serialize_v5_0)
        },
        {
            FormatterVersion.v8_0,
            new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(
                Deserialize_v8_0, 
                Serialize_v8_0)
        },
        {
            FormatterVersion.v9_0,
            new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(
                Deserialize_v9_0,
                Serialize_v9_0)
        }
    };

    #endregion

    #region Fields
    public int RootNodeId
    {
        get; private set;
    }
    /// <summary>
    /// SetInitData copies this value, but only the v9 layout stores it in the stream. v5 and v8
    /// reads leave it at 0 on a row built from a reader.
    /// </summary>
    public int LayerMask
    {
        get; private set;
    }
    public bool ActivateAtStart
    {
        get; private set;
    }
    public bool FlashAtFirstApperance
    {
        get; private set;
    }
    public bool FlashUntilFirstInteraction
    {
        get; private set;
    }
    public bool NeverHide
    {
        get; private set;
    }
    public bool ForceActivationAtTheEndOfDay
    {
        get; private set;
    }
    public SiegeVector3 Position
    {
        get; private set;
    }
    public SiegeQuaternion Rotation
    {
        get; private set;
    }
    public SiegeVector3 Scale
    {
        get; private set;
    }
    /// <summary>
    /// Both SetInitData and the v5 reader assign a new list here, so neither path leaves it null.
    /// </summary>
    public List<TriggerElementSaveGameRow> TriggerEffects
    {
        get; private set;
    }
    /// <summary>
    /// Null when the trigger is not bound to a character. It is stored as a bool flag, followed by
    /// a 4-byte unsigned id only when set.
    /// </summary>
    public uint? SubscribeToCharacterOfId
    {
        get; private set;
    }
    public bool IsTrigger
    {
        get; private set;
    }
    public bool IsTriggeredBySomething
    {
        get; private set;
    }
    public List<InteractiveButtonIconPathsSaveGameRow> InteractiveButtonIconPaths
    {
        get; private set;
    }
    public int MapMarkIndex
    {
        get; private set;
    }
    public List<MapMarkDataSaveGameRow> MapMarks
    {
        get; private set;
    }
    public int MapMarkLayer
    {
        get; private set;
    }

    /// <summary>
    /// SetInitData does not copy this value; it is assigned only when a v8 layout is read.
    /// </summary>
    public District District
    {
        get; private set;
    }
    #endregion

    #region TemplateObject
    public void SetInitData(TextEventTriggerData data)
    {
        RootNodeId = data.Id;
        LayerMask = data.LayerMask;
        ActivateAtStart = data.ActivateAtStart;
        FlashAtFirstApperance = data.FlashAtFirstApperance;
        FlashUntilFirstInteraction = data.FlashUntilFirstInteraction;
        NeverHide = data.NeverHide;
        ForceActivationAtTheEndOfDay = data.ForceActivationAtTheEndOfDay;
        Position = data.Position;
        Rotation = data.Rotation;
        Scale = data.Scale;
        // Each list is rebuilt with one new save row per source element, so adding or removing
        // source elements later does not change these lists. An empty source gives an empty list,
        // never null.
        TriggerEffects = new List<TriggerElementSaveGameRow>();
        foreach (var effect in data.TriggerEffects)
        {
            TriggerEffects.Add(new TriggerElementSaveGameRow(effect));
        }
        SubscribeToCharacterOfId = data.SubscribeToCharacterOfId;
        IsTrigger = data.IsTrigger;
        IsTriggeredBySomething = data.IsTriggeredBySomething;
        InteractiveButtonIconPaths = new List<InteractiveButtonIconPathsSaveGameRow>();
        foreach (var path in data.InteractiveButtonIconPaths)
        {
            InteractiveButtonIconPaths.Add(new InteractiveButtonIconPathsSaveGameRow(path));
        }
        MapMarkIndex = data.MapMarkIndex;
        MapMarks = new List<MapMarkDataSaveGameRow>();
        foreach (var mark in data.MapMarks)
        {
            MapMarks.Add(new MapMarkDataSaveGameRow(mark));
        }
        MapMarkLayer = data.MapMarkLayer;
    }

    /// <summary>
    /// The data comes from the first argument; any further arguments are ignored.
    /// </summary>
    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as TextEventTriggerData);
    }
    #endregion

    #region Serialization

    #region v5

    /// <summary>
    /// Записывает данные в файл
    /// </summary> 
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        TextEventTriggerDataSaveGameRow textEventTriggerDataSaveGameRow = row as TextEventTriggerDataSaveGameRow;

        // Fixed prefix: RootNodeId (4 bytes) and five bools at 1 byte each, then ten floats (40
        // bytes) for position, rotation and scale. The TriggerEffects count therefore starts after
        // 49 bytes.
        writer.Write(textEventTriggerDataSaveGameRow.RootNodeId);
        writer.Write(textEventTriggerDataSaveGameRow.ActivateAtStart);
        writer.Write(textEventTriggerDataSaveGameRow.FlashAtFirstApperance);
        writer.Write(textEventTriggerDataSaveGameRow.FlashUntilFirstInteraction);
        writer.Write(textEventTriggerDataSaveGameRow.NeverHide);
        writer.Write(textEventTriggerDataSaveGameRow.ForceActivationAtTheEndOfDay);

        #region Serialize SiegeVectors
        // Components are written x, y, z for position, x, y, z, w for rotation and x, y, z for
        // scale. The reader rebuilds the structs in that same order.
        writer.Write(textEventTriggerDataSaveGameRow.Position.x);
        writer.Write(textEventTriggerDataSaveGameRow.Position.y);
        writer.Write(textEventTriggerDataSaveGameRow.Position.z);

        writer.Write(textEventTriggerDataSaveGameRow.Rotation.x);
        writer.Write(textEventTriggerDataSaveGameRow.Rotation.y);
        writer.Write(textEventTriggerDataSaveGameRow.Rotation.z);
        writer.Write(textEventTriggerDataSaveGameRow.Rotation.w);

        writer.Write(textEventTriggerDataSaveGameRow.Scale.x);
        writer.Write(textEventTriggerDataSaveGameRow.Scale.y);
        writer.Write(textEventTriggerDataSaveGameRow.Scale.z);
        #endregion

        // Each list is written as an Int32 count followed by that many nested rows, each
        // serialized with FormatterVersion.v14_0. An empty list costs only the 4-byte count.
        writer.Write(textEventTriggerDataSaveGameRow.TriggerEffects.Count);
        foreach (var effect in textEventTriggerDataSaveGameRow.TriggerEffects)
        {
            effect.Serialize(writer, FormatterVersion.v14_0);
        }

        // Nullable id: one flag byte, plus 4 bytes only when it has a value. An unset id takes 1
        // byte and a set one takes 5.
        bool temp = textEventTriggerDataSaveGameRow.SubscribeToCharacterOfId.HasValue;
        writer.Write(temp);
        if (temp)
        {
            writer.Write(textEventTriggerDataSaveGameRow.SubscribeToCharacterOfId.Value);
        }

        writer.Write(textEventTriggerDataSaveGameRow.IsTrigger);
        writer.Write(textEventTriggerDataSaveGameRow.IsTriggeredBySomething);

        writer.Write(textEventTriggerDataSaveGameRow.InteractiveButtonIconPaths.Count);
        foreach (var path in textEventTriggerDataSaveGameRow.InteractiveButtonIconPaths)
        {
            path.Serialize(writer, FormatterVersion.v14_0);
        }

        // MapMarkIndex sits between the icon paths and the map mark count, and MapMarkLayer closes
        // the v5 layout.
        writer.Write(textEventTriggerDataSaveGameRow.MapMarkIndex);
        writer.Write(textEventTriggerDataSaveGameRow.MapMarks.Count);
        foreach (var mark in textEventTriggerDataSaveGameRow.MapMarks)
        {
            mark.Serialize(writer, FormatterVersion.v14_0);
        }

        writer.Write(textEventTriggerDataSaveGameRow.MapMarkLayer);
    }

    /// <summary>
    /// Загружает даннные из файла
    /// </summary> 
    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        TextEventTriggerDataSaveGameRow textEventTriggerDataSaveGameRow = row as TextEventTriggerDataSaveGameRow;

        // Reads mirror the write order field for field. One misplaced read shifts every later
        // value.
        textEventTriggerDataSaveGameRow.RootNodeId = reader.ReadInt32();
        textEventTriggerDataSaveGameRow.ActivateAtStart = reader.ReadBoolean();
        textEventTriggerDataSaveGameRow.FlashAtFirstApperance = reader.ReadBoolean();
        textEventTriggerDataSaveGameRow.FlashUntilFirstInteraction = reader.ReadBoolean();
        textEventTriggerDataSaveGameRow.NeverHide = reader.ReadBoolean();
        textEventTriggerDataSaveGameRow.ForceActivationAtTheEndOfDay = reader.ReadBoolean();

        #region Deserialize SiegeVectors
        float positionX = reader.ReadSingle();
        float positionY = reader.ReadSingle();
        float positionZ = reader.ReadSingle();
        textEventTriggerDataSaveGameRow.Position = new SiegeVector3(positionX, positionY, positionZ);

        float rotationX = reader.ReadSingle();
        float rotationY = reader.ReadSingle();
        float rotationZ = reader.ReadSingle();
        float rotationW = reader.ReadSingle();
        textEventTriggerDataSaveGameRow.Rotation = new SiegeQuaternion(rotationX, rotationY, rotationZ, rotationW);

        float scaleX = reader.ReadSingle();
        float scaleY = reader.ReadSingle();
        float scaleZ = reader.ReadSingle();
        textEventTriggerDataSaveGameRow.Scale = new SiegeVector3(scaleX, scaleY, scaleZ);
        #endregion

        // Each count is read back as an Int32 and drives a loop that builds every nested row from
        // the same reader. Each nested reader must therefore consume exactly the bytes its writer
        // produced.
        int count = reader.ReadInt32();
        textEventTriggerDataSaveGameRow.TriggerEffects = new List<TriggerElementSaveGameRow>();
        for (int i = 0; i < count; i++)
        {
            textEventTriggerDataSaveGameRow.TriggerEffects.Add(new TriggerElementSaveGameRow(reader));
        }

        // When the flag is false, SubscribeToCharacterOfId is not touched, so a row built from a
        // reader keeps null.
        if (reader.ReadBoolean())
        {
            textEventTriggerDataSaveGameRow.SubscribeToCharacterOfId = reader.ReadUInt32();
        }

        textEventTriggerDataSaveGameRow.IsTrigger = reader.ReadBoolean();
        textEventTriggerDataSaveGameRow.IsTriggeredBySomething = reader.ReadBoolean();

        // A count of zero leaves an empty list, not a null one.
        count = reader.ReadInt32();
        textEventTriggerDataSaveGameRow.InteractiveButtonIconPaths = new List<InteractiveButtonIconPathsSaveGameRow>();
        for (int i = 0; i < count; i++)
        {
            textEventTriggerDataSaveGameRow.InteractiveButtonIconPaths.Add(new InteractiveButtonIconPathsSaveGameRow(reader));
        }

        textEventTriggerDataSaveGameRow.MapMarkIndex = reader.ReadInt32();
        count = reader.ReadInt32();
        textEventTriggerDataSaveGameRow.MapMarks = new List<MapMarkDataSaveGameRow>();
        for (int i = 0; i < count; i++)
        {
            textEventTriggerDataSaveGameRow.MapMarks.Add(new MapMarkDataSaveGameRow(reader));
        }

        textEventTriggerDataSaveGameRow.MapMarkLayer = reader.ReadInt32();
    }

    #endregion

    #region v8

    /// <summary>
    /// Записывает данные в файл
    /// </summary> 
    public static void Serialize_v8_0(BinaryWriter writer, SaveGameRow row)
    {
        TextEventTriggerDataSaveGameRow textEventTriggerDataSaveGameRow = row as TextEventTriggerDataSaveGameRow;

        // The v8 layout is the full v5 layout followed by District as an Int32, 4 extra bytes.
        Serialize_v5_0(writer, row);

        writer.Write((int)textEventTriggerDataSaveGameRow.District);
    }

    /// <summary>
    /// Загружает даннные из файла
    /// </summary> 
    public static void Deserialize_v8_0(BinaryReader reader, SaveGameRow row)
    {
        TextEventTriggerDataSaveGameRow textEventTriggerDataSaveGameRow = row as TextEventTriggerDataSaveGameRow;

        Deserialize_v5_0(reader, row);

        // Read after the whole v5 block. The Int32 is cast to District without a range check.
        textEventTriggerDataSaveGameRow.District = (District)reader.ReadInt32();
    }

    #endregion

    #region v9

    /// <summary>
    /// Записывает данные в файл
    /// </summary> 
    public static void Serialize_v9_0(BinaryWriter writer, SaveGameRow row)
    {
        TextEventTriggerDataSaveGameRow textEventTriggerDataSaveGameRow = row as TextEventTriggerDataSaveGameRow;

        // The v9 layout is the v5 layout followed by LayerMask. District is not written here, so a
        // v9 row does not carry it.
        Serialize_v5_0(writer, row);

        writer.Write(textEventTriggerDataSaveGameRow.LayerMask);
    }

    /// <summary>
    /// Загружает даннные из файла
    /// </summary> 
    public static void Deserialize_v9_0(BinaryReader reader, SaveGameRow row)
    {
        TextEventTriggerDataSaveGameRow textEventTriggerDataSaveGameRow = row as TextEventTriggerDataSaveGameRow;

        Deserialize_v5_0(reader, row);

        // LayerMask is read only in this layout, after the v5 block.
        textEventTriggerDataSaveGameRow.LayerMask = reader.ReadInt32();
    }

    #endregion

    #endregion
}
