/*
 * Snapshots a placed building and writes or reads that snapshot in one binary layout. The snapshot
 * holds the building's template id, transform and build progress, an optional item left in a
 * destroyed building, its inventory, and the id of the building it was upgraded from. SetInitData,
 * which SetData also reaches, copies from a live TemplateObject, while the reader constructor goes
 * through the inherited Deserialize. The static v5_0 pair in _binaryFormatters does the byte work.
 * The inventory is handed to InventorySaveGameRow, which reads and writes its own bytes inside
 * this row's stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class TemplateObjectSaveGameRow : SaveGameRow
{
    public TemplateObjectSaveGameRow(TemplateObject templateObject)
    {
        SetInitData(templateObject);
    }

    public TemplateObjectSaveGameRow(BinaryReader reader)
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
    /// Only v5_0 is registered. The Pair holds the reader first and the writer second.
    /// </summary>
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
    public int Id
    {
        get; private set;
    }
    /// <summary>
    /// Holds three values. The writer indexes elements 0 to 2, so the array must hold at least
    /// three.
    /// </summary>
    public float[] Position
    {
        get; private set;
    }

    /// <summary>
    /// Holds four quaternion components. The writer indexes elements 0 to 3, so the array must hold
    /// at least four.
    /// </summary>
    public float[] Rotation
    {
        get; private set;
    }

    public float Progress
    {
        get; private set;
    }

    public float BuildTime
    {
        get; private set;
    }

    /// <summary>
    /// True when an item was left in a destroyed building. It gates both ItemInDestroyedBuilding
    /// and the two extra values in the stream.
    /// </summary>
    public bool IsItemNeedToReadWrite
    {
        get; private set;
    }

    public SaveGameItem ItemInDestroyedBuilding
    {
        get; private set;
    }

    public InventorySaveGameRow InventorySaveGameRow
    {
        get; private set;
    }

    public int UpgradedFromBuildingWithId
    {
        get; private set;
    }
    #endregion

    #region Template
    public void SetInitData(TemplateObject templateObject)
    {
        // The inventory snapshot is taken after TryInitInventory runs, so there is always an
        // inventory to copy.
        templateObject.TryInitInventory();
        InventorySaveGameRow = new InventorySaveGameRow(templateObject.Inventory);

        // Id and BuildTime come from the building's WorkshopBuildingData, not from the object
        // itself.
        Id = templateObject.WorkshopBuildingData.Id;
        Position = templateObject.transform.position.ToFloatArray();
        Rotation = templateObject.transform.rotation.ToFloatArray();
        Progress = templateObject.Progress;
        BuildTime = templateObject.WorkshopBuildingData.BuildTime;
        UpgradedFromBuildingWithId = templateObject.UpgradedFromBuildingWithId;

        // The item is copied into a new SaveGameItem that holds only Id and Amount. When there is
        // no item, ItemInDestroyedBuilding is not assigned and the flag is false.
        IsItemNeedToReadWrite = templateObject.ItemInDestroyedBuilding != null;
        if (IsItemNeedToReadWrite)
        {
            ItemInDestroyedBuilding = new SaveGameItem
            {
                Id = templateObject.ItemInDestroyedBuilding.Id,
                Amount = templateObject.ItemInDestroyedBuilding.Amount
            };
        }
    }

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as TemplateObject);
    }
    #endregion

    #region Serialization

    /// <summary>
    /// Записывает данные в файл
    /// </summary> 
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        TemplateObjectSaveGameRow templateObjectSaveGameRow = row as TemplateObjectSaveGameRow;

        // Fixed prefix: Id (4 bytes), three position floats (12), four rotation floats (16), then
        // Progress and BuildTime (8). That is 40 bytes before the item flag.
        writer.Write(templateObjectSaveGameRow.Id);

        writer.Write(templateObjectSaveGameRow.Position[0]);
        writer.Write(templateObjectSaveGameRow.Position[1]);
        writer.Write(templateObjectSaveGameRow.Position[2]);

        writer.Write(templateObjectSaveGameRow.Rotation[0]);
        writer.Write(templateObjectSaveGameRow.Rotation[1]);
        writer.Write(templateObjectSaveGameRow.Rotation[2]);
        writer.Write(templateObjectSaveGameRow.Rotation[3]);

        writer.Write(templateObjectSaveGameRow.Progress);
        writer.Write(templateObjectSaveGameRow.BuildTime);

        writer.Write(templateObjectSaveGameRow.IsItemNeedToReadWrite);

        if (templateObjectSaveGameRow.IsItemNeedToReadWrite)
        {
            writer.Write(templateObjectSaveGameRow.ItemInDestroyedBuilding.Id);
            writer.Write(templateObjectSaveGameRow.ItemInDestroyedBuilding.Amount);
        }

        // A presence flag comes before the inventory, because a row read from a stream can hold no
        // inventory when its flag was false.
        writer.Write(templateObjectSaveGameRow.InventorySaveGameRow != null);

        if (templateObjectSaveGameRow.InventorySaveGameRow != null)
        {
            // The nested row is written with FormatterVersion.v14_0 and read back through its
            // reader constructor, so the two must agree on that layout.
            templateObjectSaveGameRow.InventorySaveGameRow.Serialize(writer, FormatterVersion.v14_0);
        }

        // Written last. The reader takes it after the inventory, so the order of every field here
        // must match Deserialize_v5_0.
        writer.Write(templateObjectSaveGameRow.UpgradedFromBuildingWithId);
    }

    /// <summary>
    /// Загружает даннные из файла
    /// </summary> 
    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        TemplateObjectSaveGameRow templateObjectSaveGameRow = row as TemplateObjectSaveGameRow;

        templateObjectSaveGameRow.Id = reader.ReadInt32();

        templateObjectSaveGameRow.Position = new float[] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() };
        templateObjectSaveGameRow.Rotation = new float[] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() };
        templateObjectSaveGameRow.Progress = reader.ReadSingle();
        templateObjectSaveGameRow.BuildTime = reader.ReadSingle();

        templateObjectSaveGameRow.IsItemNeedToReadWrite = reader.ReadBoolean();
        if (templateObjectSaveGameRow.IsItemNeedToReadWrite)
        {
            templateObjectSaveGameRow.ItemInDestroyedBuilding = new SaveGameItem
            {
                Id = reader.ReadInt32(),
                Amount = reader.ReadInt32()
            };
        }

        // When the flag is false, InventorySaveGameRow stays null on this row.
        if (reader.ReadBoolean())
        {
            templateObjectSaveGameRow.InventorySaveGameRow = new InventorySaveGameRow(reader);
        }

        templateObjectSaveGameRow.UpgradedFromBuildingWithId = reader.ReadInt32();
    }

    #endregion
}
