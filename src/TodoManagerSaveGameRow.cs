using System;
using System.Collections.Generic;
using System.IO;

public sealed class TodoManagerSaveGameRow : SaveGameRow
{
    /// <summary>
    /// Only a v5_0 reader and writer pair is registered for this row.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>()
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    #region Properties
    public List<TodoElementSaveGameRow> AllTasks { get; private set; }

    public List<int> ActiveTasks { get; private set; }

    public List<int> CompletedTasks { get; private set; }

    public List<int> CollectedPilesID { get; private set; }

    public List<int> FirstTimeEquippedItems { get; private set; }

    public List<int> CachedBuildingsBuilt { get; private set; }

    public List<int> BuildingsBuilt { get; private set; }

    public Dictionary<int, List<int>> ActivatedNodes { get; private set; }
    #endregion

    #region constructors
    /// <summary>
    /// Leaves every collection null until SetData or the deserializer fills it. Serializing in that
    /// state throws on the first Count.
    /// </summary>
    public TodoManagerSaveGameRow()
    {
    }

    public TodoManagerSaveGameRow(TodoManager todoManager)
    {
        SetInitDataBeforeSaving(todoManager);
    }
    #endregion
    #region implementations
    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter => _binaryFormatters;

    public override void SetData(params object[] param)
    {
        SetInitDataBeforeSaving(param[0] as TodoManager);
    }

    #endregion

    /// <summary>
    /// Each list and the dictionary are rebuilt from scratch. Calling this again therefore replaces
    /// earlier data instead of merging with it, and later edits to the manager do not reach the
    /// row.
    /// </summary>
    public void SetInitDataBeforeSaving(TodoManager manager)
    {
        AllTasks = new List<TodoElementSaveGameRow>();
        foreach (TodoElement todoElement in manager.AllTasks)
        {
            AllTasks.Add(new TodoElementSaveGameRow(todoElement));
        }

        ActiveTasks = new List<int>();
        // Only the Id of each active task is stored here, not its full data.
        foreach (TodoElement activeTask in manager.ActiveTasks)
        {
            ActiveTasks.Add(activeTask.Id); 
        }

        CompletedTasks = new List<int>();
        foreach (int id in manager.CompletedTasks)
        {
            CompletedTasks.Add(id);
        }

        CollectedPilesID = new List<int>();
        foreach (int id in manager.CollectedPilesID)
        {
            CollectedPilesID.Add(id);
        }

        FirstTimeEquippedItems = new List<int>();
        foreach (int id in manager.FirstTimeEquippedItems)
        {
            FirstTimeEquippedItems.Add(id);
        }

        CachedBuildingsBuilt = new List<int>();
        foreach (int id in manager.CachedBuildingsBuilt)
        {
            CachedBuildingsBuilt.Add(id);
        }

        BuildingsBuilt = new List<int>();
        foreach (int buildingID in manager.BuildingsBuilt)
        {
            BuildingsBuilt.Add(buildingID);
        }

        // Each value list is copied as well, so the row never shares a list with the manager.
        ActivatedNodes = new Dictionary<int, List<int>>();
        foreach (KeyValuePair<int, List<int>> keyValuePair in manager.ActivatedNodes)
        {
            List<int> values = new List<int>();
            foreach (int i in keyValuePair.Value)
            {
                values.Add(i);
            }
            ActivatedNodes.Add(keyValuePair.Key, values);
        }
    }

    #region Formatters

    #region Serialize
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        var saveGameRow = row as TodoManagerSaveGameRow;

        writer.Write(saveGameRow.AllTasks.Count);
        foreach (TodoElementSaveGameRow todElement in saveGameRow.AllTasks)
        {
            todElement.Serialize(writer, FormatterVersion.v14_0);
        }

        writer.Write(saveGameRow.ActiveTasks.Count);
        foreach (int i in saveGameRow.ActiveTasks)
        {
            writer.Write(i);
        }

        writer.Write(saveGameRow.CompletedTasks.Count);
        foreach (int i in saveGameRow.CompletedTasks)
        {
            writer.Write(i);
        }

        writer.Write(saveGameRow.CollectedPilesID.Count);
        foreach (int i in saveGameRow.CollectedPilesID)
        {
            writer.Write(i);
        }

        writer.Write(saveGameRow.FirstTimeEquippedItems.Count);
        foreach (int i in saveGameRow.FirstTimeEquippedItems)
        {
            writer.Write(i);
        }

        writer.Write(saveGameRow.CachedBuildingsBuilt.Count);
        foreach (int i in saveGameRow.CachedBuildingsBuilt)
        {
            writer.Write(i);
        }

        writer.Write(saveGameRow.BuildingsBuilt.Count);
        foreach (int buildingID in saveGameRow.BuildingsBuilt)
        {
            writer.Write(buildingID);
        }

        // Nested layout: the pair count, then for each entry the key, its value count and its
        // values. For { 4: [1, 2] } the ints written are 1, 4, 2, 1, 2.
        writer.Write(saveGameRow.ActivatedNodes.Count);
        foreach (KeyValuePair<int, List<int>> keyValuePair in saveGameRow.ActivatedNodes)
        {
            writer.Write(keyValuePair.Key);
            writer.Write(keyValuePair.Value.Count);
            foreach (int i in keyValuePair.Value)
            {
                writer.Write(i);
            }
        }
    }

    #endregion

    #region Deserialize

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        var saveGameRow = row as TodoManagerSaveGameRow;

        // Reads in exactly the order Serialize_v5_0 writes. A misread count shifts every field
        // after it.
        int allTasksCount = reader.ReadInt32();
        saveGameRow.AllTasks = new List<TodoElementSaveGameRow>();
        for (int i = 0; i < allTasksCount; i++)
        {
            // Each task row built by the reader constructor consumes its own bytes from the shared
            // reader before the next count is read.
            saveGameRow.AllTasks.Add(new TodoElementSaveGameRow(reader));
        }

        int activeTasksCount = reader.ReadInt32();
        saveGameRow.ActiveTasks = new List<int>();
        for (int i = 0; i < activeTasksCount; i++)
        {
            saveGameRow.ActiveTasks.Add(reader.ReadInt32());
        }

        int completedTasksCount = reader.ReadInt32();
        saveGameRow.CompletedTasks = new List<int>();
        for (int i = 0; i < completedTasksCount; i++)
        {
            saveGameRow.CompletedTasks.Add(reader.ReadInt32());
        }

        int collectedPilesIDCount = reader.ReadInt32();
        saveGameRow.CollectedPilesID = new List<int>();
        for (int i = 0; i < collectedPilesIDCount; i++)
        {
            saveGameRow.CollectedPilesID.Add(reader.ReadInt32());
        }

        int firstTimeEquippedItems = reader.ReadInt32();
        saveGameRow.FirstTimeEquippedItems = new List<int>();
        for (int i = 0; i < firstTimeEquippedItems; i++)
        {
            saveGameRow.FirstTimeEquippedItems.Add(reader.ReadInt32());
        }

        int cachedBuildingsBuiltCount = reader.ReadInt32();
        saveGameRow.CachedBuildingsBuilt = new List<int>();
        for (int i = 0; i < cachedBuildingsBuiltCount; i++)
        {
            saveGameRow.CachedBuildingsBuilt.Add(reader.ReadInt32());
        }

        int buildingsBuiltCount = reader.ReadInt32();
        saveGameRow.BuildingsBuilt = new List<int>();
        for (int i = 0; i < buildingsBuiltCount; i++)
        {
            saveGameRow.BuildingsBuilt.Add(reader.ReadInt32());
        }

        // Dictionary.Add throws ArgumentException if the stream holds the same key twice.
        saveGameRow.ActivatedNodes = new Dictionary<int, List<int>>();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int key = reader.ReadInt32();
            // This is the number of values under the key just read, and the values follow directly
            // after it.
            int values = reader.ReadInt32();
            List<int> valueList = new List<int>();
            for (int j = 0; j < values; j++)
            {
                valueList.Add(reader.ReadInt32());
            }
            saveGameRow.ActivatedNodes.Add(key, valueList);
        }
    }

    #endregion
    #endregion
}
