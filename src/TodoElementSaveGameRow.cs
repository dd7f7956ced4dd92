using System;
using System.Collections.Generic;
using System.IO;


public sealed class TodoElementSaveGameRow : SaveGameRow
{
    public TodoElementSaveGameRow(TodoElement todoElement)
    {
        SetInitData(todoElement);
    }

    /// <summary>
    /// Fills the row straight from the stream. On this path IsTutorial comes from the stream rather
    /// than from a live element.
    /// </summary>
    public TodoElementSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }


    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter => _binaryFormatters;

    /// <summary>
    /// Shared by every instance. A v6_0 stream is the v5_0 stream followed by ParentTask, the child
    /// count and ids, and OneTimeTaskCompleted.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>()
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
        { FormatterVersion.v6_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v6_0, Serialize_v6_0) }
    };

    public RequirableElementSaveGameRow RequirableElement { get; private set; }

    public bool ActivateAtStart { get; private set; }

    public bool ActiveDuringDay { get; private set; }

    public bool ActiveDuringNight { get; private set; }

    public bool OneTimeTask { get; private set; }
    
    public bool IsTutorial { get; private set; }

    public bool AlwaysEndAfterCurrentPhase { get; private set; }

    public string Message { get; private set; }

    public float TimeDelay { get; private set; }

    public string DeactivationSpecialExpression { get; private set; }
    
    public string ActivationSpecialExpression { get; private set; }

    public List<TodoRequirementSaveGameRow> DeactivationRequirements { get; private set; }

    public bool ParentTask { get; private set; }

    public List<int> ChildTasks { get; private set; }

    public bool OneTimeTaskCompleted { get; private set; }

    /// <summary>
    /// Copies the task's state into the row. ChildTasks is copied value by value, and each
    /// deactivation requirement is wrapped in its own save row, so later edits to the live lists do
    /// not reach this row. IsTutorial is not set here and keeps its prior value, which is false on
    /// a new row.
    /// </summary>
    public void SetInitData(TodoElement element)
    {
        RequirableElement = new RequirableElementSaveGameRow(element);
        ActivateAtStart = element.ActivateAtStart;
        ActiveDuringDay = element.ActiveDuringDay;
        ActiveDuringNight = element.ActiveDuringNight;
        OneTimeTask = element.OneTimeTask;
        AlwaysEndAfterCurrentPhase = element.AlwaysEndAfterCurrentPhase;
        Message = element.Message;
        TimeDelay = element.TimeDelay;
        DeactivationSpecialExpression = element.DeactivationSpecialExpression;
        ActivationSpecialExpression = element.ActivationSpecialExpression;
        DeactivationRequirements = new List<TodoRequirementSaveGameRow>();
        foreach(TodoRequirement requirement in element.DeactivationRequirements)
        {
            DeactivationRequirements.Add(new TodoRequirementSaveGameRow(requirement));
        }
        ParentTask = element.ParentTask;
        ChildTasks = new List<int>();
        for(int i=0; i< element.ChildTasks.Count; i++)
        {
            ChildTasks.Add(element.ChildTasks[i]);
        }
        OneTimeTaskCompleted = element.OneTimeTaskCompleted;
    }

    #region implementations
    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as TodoElement);
    }

    #endregion

    #region Formatters

    #region Serialize
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        var saveGameRow = row as TodoElementSaveGameRow;
        saveGameRow.RequirableElement.Serialize(writer, FormatterVersion.v14_0);
        writer.Write(saveGameRow.ActivateAtStart);
        writer.Write(saveGameRow.ActiveDuringDay);
        writer.Write(saveGameRow.ActiveDuringNight);
        writer.Write(saveGameRow.OneTimeTask);
        // The slot that Deserialize_v5_0 reads into IsTutorial is always written as false here, so
        // after a round trip IsTutorial reads back false.
        writer.Write(false);
        writer.Write(saveGameRow.AlwaysEndAfterCurrentPhase);
        // Each optional string is preceded by a presence flag. A null Message writes only false; a
        // set Message writes true followed by the length-prefixed string.
        bool hasMessage = saveGameRow.Message != null;
        writer.Write(hasMessage);
        if (hasMessage)
        {
            writer.Write(saveGameRow.Message);
        }    
        writer.Write(saveGameRow.TimeDelay);
        hasMessage = saveGameRow.DeactivationSpecialExpression != null;
        writer.Write(hasMessage);
        if (hasMessage)
        {
            writer.Write(saveGameRow.DeactivationSpecialExpression);
        }
        hasMessage = saveGameRow.ActivationSpecialExpression != null;
        writer.Write(hasMessage);
        if (hasMessage)
        {
            writer.Write(saveGameRow.ActivationSpecialExpression);
        }
        // The count comes first so that the reader knows how many requirement rows follow. Each
        // row then writes its own bytes in turn.
        writer.Write(saveGameRow.DeactivationRequirements.Count);
        foreach (TodoRequirementSaveGameRow item in saveGameRow.DeactivationRequirements)
        {
            item.Serialize(writer, FormatterVersion.v14_0);
        }
    }

    public static void Serialize_v6_0(BinaryWriter writer, SaveGameRow row)
    {
        var saveGameRow = row as TodoElementSaveGameRow;
        // Writes the whole v5_0 layout first, and the fields below are appended after it.
        Serialize_v5_0(writer, row);
        writer.Write(saveGameRow.ParentTask);
        // A null ChildTasks is replaced by an empty list on the row itself, so writing has this
        // side effect and emits a count of 0. For ChildTasks [3, 7], the ints written after
        // ParentTask are 2, 3, 7.
        if(saveGameRow.ChildTasks == null)
        {
            saveGameRow.ChildTasks = new List<int>();
        }
        writer.Write(saveGameRow.ChildTasks.Count);
        for(int i = 0; i < saveGameRow.ChildTasks.Count; i++)
        {
            writer.Write(saveGameRow.ChildTasks[i]);
        }
        writer.Write(saveGameRow.OneTimeTaskCompleted);
    }
    #endregion

    #region Deserialize

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        var saveGameRow = row as TodoElementSaveGameRow;
        saveGameRow.RequirableElement = new RequirableElementSaveGameRow(reader);
        saveGameRow.ActivateAtStart = reader.ReadBoolean();
        saveGameRow.ActiveDuringDay = reader.ReadBoolean();
        saveGameRow.ActiveDuringNight = reader.ReadBoolean();
        saveGameRow.OneTimeTask = reader.ReadBoolean();
        saveGameRow.IsTutorial = reader.ReadBoolean(); 
        saveGameRow.AlwaysEndAfterCurrentPhase = reader.ReadBoolean();
        // When the flag is false the property is left as it was, which is null on a row built by
        // the reader constructor.
        bool hasMessage = reader.ReadBoolean();
        if (hasMessage)
        {
            saveGameRow.Message = reader.ReadString();
        }
        saveGameRow.TimeDelay = reader.ReadSingle();
        hasMessage = reader.ReadBoolean();
        if (hasMessage)
        {
            saveGameRow.DeactivationSpecialExpression = reader.ReadString();
        }
        hasMessage = reader.ReadBoolean();
        if (hasMessage)
        {
            saveGameRow.ActivationSpecialExpression = reader.ReadString();
        }
        // A fresh list is made even for a count of 0, so DeactivationRequirements is never null
        // after reading.
        saveGameRow.DeactivationRequirements = new List<TodoRequirementSaveGameRow>();
        int reqCount = reader.ReadInt32();
        for (int i = 0; i < reqCount; i++)
        {
            saveGameRow.DeactivationRequirements.Add(new TodoRequirementSaveGameRow(reader));
        }
    }

    public static void Deserialize_v6_0(BinaryReader reader, SaveGameRow row)
    {
        var saveGameRow = row as TodoElementSaveGameRow;
        // Must run first, because the v6_0 fields sit after the v5_0 fields in the stream.
        Deserialize_v5_0(reader, row);
        saveGameRow.ParentTask = reader.ReadBoolean();
        saveGameRow.ChildTasks = new List<int>();
        int count = reader.ReadInt32();
        for(int i = 0; i < count; i++)
        {
            saveGameRow.ChildTasks.Add(reader.ReadInt32());
        }
        // Read last to mirror Serialize_v6_0, which writes it after the child ids.
        saveGameRow.OneTimeTaskCompleted = reader.ReadBoolean();
    }

    #endregion
    #endregion
}
