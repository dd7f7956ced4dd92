/*
 * Captures an animal building's inventories, optional production inventory and pile, feed amount,
 * and per-animal feed and production-timer values for a binary save with a single v5_0 format.
 * Both the live-object constructor and SetData go through SetInitData. The reader constructor goes
 * through Deserialize, which fills the same properties from the stream. Each optional sub-row is
 * written behind a boolean flag, and the per-animal arrays are written as a count followed by
 * interleaved pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class AnimalBuildingObjectSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
                    _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        {FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0)},
    };

    /// <summary>
    /// If the building is not yet initialized on the scene, the spawned-animal values from
    /// SetInitData are replaced by the configured AnimalsCount. Feed starts at StartingFeedLevel
    /// and production timers start at 0. For example, AnimalsCount 3 and StartingFeedLevel 50 give
    /// FeedValues {50,50,50} and TimeSinceLastProductions {0,0,0}.
    /// </summary>
    public AnimalBuildingObjectSaveGameRow(AnimalBuildingObject animalBuildingObject)
    {
        SetInitData(animalBuildingObject);
        if (!animalBuildingObject.InitializedOnScene)
        {
            AnimalCount = animalBuildingObject.AnimalBuildingData.AnimalsCount;
            FeedValues = new int[AnimalCount];
            TimeSinceLastProductions = new int[AnimalCount];

            for (int i = 0; i < AnimalCount; i++)
            {
                FeedValues[i] = animalBuildingObject.AnimalBuildingData.AnimalToBeSpawned.StartingFeedLevel;
            }
        }
    }

    public AnimalBuildingObjectSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get { return _binaryFormatters; }
    }

    public InventorySaveGameRow Inventory { get; private set; }

    /// <summary>
    /// This flag is written ahead of ProductionInventory so the reader knows whether a nested row
    /// follows.
    /// </summary>
    private bool IsProductionInventoryNotNull
    {
        get { return ProductionInventory != null; }
    }

    public InventorySaveGameRow ProductionInventory { get; private set; }

    private bool IsProductionPileNotnull
    {
        get { return ProductionPile != null; }
    }

    public PileObjectSaveGameRow ProductionPile { get; private set; }

    public int CurrentFeedAmount { get; private set; }

    public int AnimalCount { get; private set; }

    public int[] FeedValues { get; private set; }

    public int[] TimeSinceLastProductions { get; private set; }

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as AnimalBuildingObject);
    }

    private void SetInitData(AnimalBuildingObject animalBuildingObject)
    {
        Inventory = new InventorySaveGameRow(animalBuildingObject.Inventory);
        // A null production inventory or pile leaves the matching property untouched instead of
        // setting it.
        if (animalBuildingObject.ProductionInventory != null)
        {
            ProductionInventory = new InventorySaveGameRow(animalBuildingObject.ProductionInventory);
        }
        if (animalBuildingObject.ProductionPile != null)
        {
            ProductionPile = new PileObjectSaveGameRow(animalBuildingObject.ProductionPile, PileType.Default);
        }
        CurrentFeedAmount = animalBuildingObject.CurrentFeedAmount;
        AnimalCount = animalBuildingObject.SpawnedAnimals.Count;
        FeedValues = new int[AnimalCount];
        TimeSinceLastProductions = new int[AnimalCount];
        // Array slots follow the enumeration order of SpawnedAnimals, so the two arrays line up
        // per animal, but the ushort keys themselves are not saved.
        int index = 0;
        foreach (KeyValuePair<ushort, AnimalAgentManager> animalAgentManager in animalBuildingObject.SpawnedAnimals)
        {
            FeedValues[index] = animalAgentManager.Value.AnimalFoodSystem.FeedValue;
            TimeSinceLastProductions[index] = animalAgentManager.Value.AnimalProductionSystem.TimeSinceLastProduction;
            index++;
        }
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        AnimalBuildingObjectSaveGameRow data = row as AnimalBuildingObjectSaveGameRow;

        // Every write here must match the order of reads in Deserialize_v5_0. Nested rows are
        // always written in the v14_0 format.
        data.Inventory.Serialize(writer, FormatterVersion.v14_0);
        writer.Write(data.IsProductionInventoryNotNull);
        if (data.IsProductionInventoryNotNull)
        {
            data.ProductionInventory.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(data.IsProductionPileNotnull);
        if (data.IsProductionPileNotnull)
        {
            data.ProductionPile.Serialize(writer, FormatterVersion.v14_0);
        }

        writer.Write(data.CurrentFeedAmount);

        writer.Write(data.AnimalCount);

        // Values are interleaved per animal, feed then timer. For 2 animals the stream holds count
        // 2, f0, t0, f1, t1.
        for (int i = 0; i < data.AnimalCount; i++)
        {
            writer.Write(data.FeedValues[i]);
            writer.Write(data.TimeSinceLastProductions[i]);
        }
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        AnimalBuildingObjectSaveGameRow data = row as AnimalBuildingObjectSaveGameRow;

        data.Inventory = new InventorySaveGameRow(reader);
        bool isProductionInventoryNotNull = reader.ReadBoolean();
        if (isProductionInventoryNotNull)
        {
            data.ProductionInventory = new InventorySaveGameRow(reader);
        }
        // The variable is reused here, and this second flag tells whether a production pile row
        // follows.
        isProductionInventoryNotNull = reader.ReadBoolean();
        if (isProductionInventoryNotNull)
        {
            data.ProductionPile = new PileObjectSaveGameRow(reader);
        }

        data.CurrentFeedAmount = reader.ReadInt32();

        int animalCount = reader.ReadInt32();
        data.AnimalCount = animalCount;

        // With a count of 0 the arrays are not assigned here. For a row built by the reader
        // constructor they stay null rather than becoming empty.
        if (animalCount > 0)
        {
            data.FeedValues = new int[animalCount];
            data.TimeSinceLastProductions = new int[animalCount];

            for (int i = 0; i < animalCount; i++)
            {
                data.FeedValues[i] = reader.ReadInt32();
                data.TimeSinceLastProductions[i] = reader.ReadInt32();
            }
        }
    }
}
