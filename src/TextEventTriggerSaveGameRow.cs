/*
 * Holds the runtime state of one text event trigger, together with a nested
 * TextEventTriggerDataSaveGameRow for its authored setup. The state covers its destroyed flag,
 * node-driven hide flags, current map mark, flash settings, activation and visibility. A row can
 * be filled from authored TextEventTriggerData, from a live ExpeditionTrigger through SetInitData
 * or SetData, or from a reader through the inherited Deserialize. The static v5_0 pair writes a
 * destroyed trigger as a single flag; otherwise it writes the state followed by the nested data
 * row.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class TextEventTriggerSaveGameRow : SaveGameRow
{
    public TextEventTriggerSaveGameRow()
    {
    }

    /// <summary>
    /// Builds the starting state from authored data. IsHidden is the inverse of ActivateAtStart, so
    /// a trigger that starts active is not hidden, while Activated and both hidden-by-node flags
    /// stay false.
    /// </summary>
    public TextEventTriggerSaveGameRow(TextEventTriggerData triggerData)
    {
        CurrentMapMarkIndex = triggerData.MapMarkIndex;
        FlashAtFirstApperance = triggerData.FlashAtFirstApperance;
        FlashUntilFirstInteraction = triggerData.FlashUntilFirstInteraction;
        IsHidden = !triggerData.ActivateAtStart;
        TextEventTriggerData = new TextEventTriggerDataSaveGameRow(triggerData);
    }

    public TextEventTriggerSaveGameRow(ExpeditionTrigger trigger)
    {
        SetInitData(trigger);
    }

    public TextEventTriggerSaveGameRow(BinaryReader reader)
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
    public TextEventTriggerDataSaveGameRow TextEventTriggerData
    {
        get; private set;
    }
    /// <summary>
    /// The only property with a public setter. SetInitData checks it, and it decides how much of
    /// the row is written and read.
    /// </summary>
    public bool IsDestroyed
    {
        get; set;
    }
    public bool IsButtonHiddenByNode
    {
        get; private set;
    }
    public bool IsModelHiddenByNode
    {
        get; private set;
    }

    public int CurrentMapMarkIndex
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
    public bool Activated
    {
        get; private set;
    }
    public bool IsHidden
    {
        get;
        private set;
    }
    #endregion

    #region Init ExpeditionTriger
    public void SetInitData(ExpeditionTrigger trigger)
    {
        // A row already marked destroyed keeps its values. A row built through the
        // ExpeditionTrigger constructor starts with IsDestroyed false, so that path always copies.
        if (!IsDestroyed)
        {
            IsButtonHiddenByNode = trigger.IsButtonHiddenByNode;
            IsModelHiddenByNode = trigger.IsModelHiddenByNode;
            CurrentMapMarkIndex = trigger.CurrentMapMarkIndex;
            FlashAtFirstApperance = trigger.FlashAtFlashAtFirstApperance;
            FlashUntilFirstInteraction = trigger.FlashUntilFirstInteraction;
            Activated = trigger.TriggerActivated;
            IsHidden = trigger.GetIsHidden;
            // The nested data row is rebuilt from trigger.Data on each call that passes the check.
            TextEventTriggerData = new TextEventTriggerDataSaveGameRow(trigger.Data);
        }
    }

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as ExpeditionTrigger);
    }
    #endregion

    #region Serialization

    /// <summary>
    /// Записывает данные в файл
    /// </summary> 
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        TextEventTriggerSaveGameRow textEventTriggerSaveGameRow = row as TextEventTriggerSaveGameRow;

        // The destroyed flag comes first. When it is true, that one byte is the whole row and
        // nothing else follows.
        writer.Write(textEventTriggerSaveGameRow.IsDestroyed);
        if (!textEventTriggerSaveGameRow.IsDestroyed)
        {
            writer.Write(textEventTriggerSaveGameRow.IsButtonHiddenByNode);
            writer.Write(textEventTriggerSaveGameRow.IsModelHiddenByNode);
            writer.Write(textEventTriggerSaveGameRow.CurrentMapMarkIndex);
            writer.Write(textEventTriggerSaveGameRow.FlashAtFirstApperance);
            writer.Write(textEventTriggerSaveGameRow.FlashUntilFirstInteraction);
            writer.Write(textEventTriggerSaveGameRow.Activated);
            writer.Write(textEventTriggerSaveGameRow.IsHidden);
            // The nested row is written with FormatterVersion.v14_0 and read back through its
            // reader constructor.
            textEventTriggerSaveGameRow.TextEventTriggerData.Serialize(writer, FormatterVersion.v14_0);
        }
    }

    /// <summary>
    /// Загружает даннные из файла
    /// </summary> 
    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        TextEventTriggerSaveGameRow textEventTriggerSaveGameRow = row as TextEventTriggerSaveGameRow;

        textEventTriggerSaveGameRow.IsDestroyed = reader.ReadBoolean();
        // For a destroyed row the other properties keep their defaults and TextEventTriggerData
        // stays null.
        if (!textEventTriggerSaveGameRow.IsDestroyed)
        {
            textEventTriggerSaveGameRow.IsButtonHiddenByNode = reader.ReadBoolean();
            textEventTriggerSaveGameRow.IsModelHiddenByNode = reader.ReadBoolean();
            textEventTriggerSaveGameRow.CurrentMapMarkIndex = reader.ReadInt32();
            textEventTriggerSaveGameRow.FlashAtFirstApperance = reader.ReadBoolean();
            textEventTriggerSaveGameRow.FlashUntilFirstInteraction = reader.ReadBoolean();
            textEventTriggerSaveGameRow.Activated = reader.ReadBoolean();
            textEventTriggerSaveGameRow.IsHidden = reader.ReadBoolean();
            textEventTriggerSaveGameRow.TextEventTriggerData = new TextEventTriggerDataSaveGameRow(reader);
        }
    }

    #endregion
}
