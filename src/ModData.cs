/*
 * Holds a whole mod's content and gives the editor lookups and edits over it: piles, items,
 * lootpacks, buildings, waypoints, enemies and environment data. The base game is loaded from two
 * XML resources, one for the main data and one for the environment, and the second is merged into
 * the first. The free-ID helpers sort IDs and return the first gap in the sequence, so deleted IDs
 * are reused before the highest one is extended. The layer checks treat bits 0 to 4 of a layer
 * mask as the five editor layers and count an object only if one of its layers is active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlInclude(typeof(WaterSourceBaseData))]
[XmlInclude(typeof(CorpsePileData))]
[XmlInclude(typeof(DemolishBaseData))]
[XmlInclude(typeof(BastionBoxData))]
[XmlInclude(typeof(HangmanData))]
[XmlInclude(typeof(ScavengeSpawnerData))]
[XmlInclude(typeof(RandomValueChance))]
public class ModData : BaseData
{
    #region Load
    public ModData()
    {

    }

    /// <summary>
    /// Reads the BaseGame resource, then the BaseGameEnvi resource, and keeps only the environment
    /// list from the second; both must exist as text assets for the casts to succeed.
    /// </summary>
    public static ModData LoadFreshBaseGameData()
    {
        ModData data;

        XmlSerializer serializer = new XmlSerializer(typeof(ModData));

        TextAsset textAsset = (TextAsset)Resources.Load("BaseGame");

        StringReader reader = new StringReader(textAsset.text);

        data = (ModData)serializer.Deserialize(reader);
        reader.Close();
        reader = new StringReader(((TextAsset)Resources.Load("BaseGameEnvi")).text);
        data.MergeEnviData((ModData)serializer.Deserialize(reader));
        reader.Close();

        return data;
    }

    /// <summary>
    /// Replaces the current environment list with a new list holding the same entries as the given
    /// data.
    /// </summary>
    public void MergeEnviData(ModData data)
    {
        EnvironmentData = new List<EnviBaseData>(data.EnvironmentData);
    }
    #endregion

    #region Piles
    /// <summary>
    /// Returns the first pile with that ID, or logs a warning and returns null when none matches.
    /// </summary>
    public PileBaseData GetPileDataWithId(int id)
    {
        for (int i = 0; i < PilesData.Count; i++)
        {
            if (PilesData[i].Id == id)
            {
                return PilesData[i];
            }
        }
        Debug.LogWarning("Cant find pile data with id " + id);
        return null;
    }

    /// <summary>
    /// Sorts PilesData in place by ID, then returns the first index whose ID is above it; e.g. IDs
    /// 0, 1, 4 give 2, and IDs 0, 1, 2 give 3.
    /// </summary>
    public int GetFreePileId()
    {
        PilesData.Sort((PileBaseData x, PileBaseData y) => { return x.Id - y.Id; });

        for (int i = 0; i < PilesData.Count; i++)
        {
            if (PilesData[i].Id > i)
            {
                return i;
            }
        }

        return PilesData.Count;
    }

    /// <summary>
    /// Works on a sorted copy, so the placed list keeps its order; IDs start at 0, e.g. 0, 2 gives
    /// 1.
    /// </summary>
    public int GetFreeSmallInteractiveId()
    {
        List<InteractiveBaseData> list = this.InteractivesModule.PlacedSmallInteractivesData.OrderBy(x => x.ObjectID).ToList();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].ObjectID > i)
            {
                return i;
            }
        }
        return list.Count;
    }

    public void RemoveWaypointWithId(int id)
    {
        WaypointBaseData waypointData = EnemiesModule.WaypointsData.Find(x => x.Id == id);
        if (waypointData != null)
        {
            EnemiesModule.WaypointsData.Remove(waypointData);
        }
    }

    /// <summary>
    /// When no pile matches, the lookup logs a warning and returns null, and removing null leaves
    /// the list unchanged.
    /// </summary>
    public void RemovePileDataWithId(int id)
    {
        PileBaseData pileData = GetPileDataWithId(id);
        PilesData.Remove(pileData);
    }

    public void RemoveEnemyDataWithId(int id)
    {
        EnemyBaseData enemyData = EnemiesModule.EnemiesData.Find(x => x.Id == id);
        if (enemyData != null)
        {
            EnemiesModule.EnemiesData.Remove(enemyData);
        }
    }

    /// <summary>
    /// Counts pile entries that refer to the lootpack with this ID, looking only at piles on at
    /// least one active editor layer.
    /// </summary>
    public int GetLootpacksCountForLayerMask(int id)
    {
        int count = 0;

        for (int i = 0; i < PilesData.Count; i++)
        {
            PileBaseData pile = PilesData[i];

            if (IsObjectOnLayerMask(pile.LayerMask))
            {

                for (int j = pile.Items.Count - 1; j >= 0; j--)
                {
                    if (pile.Items[j].LootpackId == id)
                    {
                        count++;
                    }
                }

            }

        }
        return count;
    }

    /// <summary>
    /// Checks the five layers 0 to 4; any one that is both active in the layer editor and set in
    /// the mask is enough.
    /// </summary>
    public bool IsObjectOnLayerMask(int objectLayerMask)
    {
        bool onEnabled = false;
        for (int i = 0; i < 5; i++)
        {
            if (EditorSTF.LayerEditorController.IsLayerActive(i) && IsOnLayer(objectLayerMask, i))
            {
                onEnabled = true;
            }
        }
        return onEnabled;
    }

    /// <summary>
    /// Tests a single bit, e.g. mask 5 (binary 101) is on layers 0 and 2 but not layer 1.
    /// </summary>
    public bool IsOnLayer(int layerMask, int layerIndex)
    {
        return (layerMask & (1 << layerIndex)) != 0;
    }

    public void RemoveAllLootpacksWithIdFromPiles(int id)
    {
        for (int i = 0; i < PilesData.Count; i++)
        {
            PileBaseData pile = PilesData[i];
            // Walks backwards so RemoveAt does not shift entries that have not been checked yet.
            for (int j = pile.Items.Count-1; j >= 0; j--)
            {
                if (pile.Items[j].LootpackId == id)
                {
                    pile.Items.RemoveAt(j);
                }
            }

        }
    }

    public bool PileWithIdExists(int id)
    {
        for (int i = 0; i < PilesData.Count; i++)
        {
            if (PilesData[i].Id == id)
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Items

    /// <summary>
    /// Returns the live list of the first container with the tag, so changes to it change the mod
    /// data; an unknown tag logs a warning and returns a new empty list.
    /// </summary>
    public List<RandomValue> GetItemsDataWithTag(ItemContainerTag tag)
    {
        for (int i = 0; i < ItemsData.Count; i++)
        {
            if (ItemsData[i].ContainerTag == tag)
            {
                return ItemsData[i].Items;
            }
        }
        Debug.LogWarning("No items saved with tag: " + tag);
        return new List<RandomValue>();
    }

    /// <summary>
    /// Removes the item ID from every item container and every pile, walking each list backwards so
    /// removals do not skip entries.
    /// </summary>
    public void DeleteAllItemsOfId(int id)
    {
        for (int i = 0; i < ItemsData.Count; i++)
        {
            int itemCount = ItemsData[i].Items.Count;
            for (int j = itemCount - 1; j >= 0; j--)
            {
                if (ItemsData[i].Items[j].Id == id)
                {
                    ItemsData[i].Items.Remove(ItemsData[i].Items[j]);
                }

                // Inside the loop, so it fires as soon as a container becomes empty; a container
                // that was empty to begin with is never warned about.
                if (ItemsData[i].Items.Count == 0)
                {
                    Debug.LogWarning(string.Format("Warning! Container {0} has no items", ItemsData[i].ContainerTag));
                }
            }
        }

        for (int i = 0; i < PilesData.Count; i++)
        {
            int itemCount = PilesData[i].Items.Count;
            for (int j = itemCount - 1; j >= 0; j--)
            {
                if (PilesData[i].Items[j].Id == id)
                {
                    PilesData[i].Items.Remove(PilesData[i].Items[j]);
                }
            }
            // Checked per pile after its removals, so piles that were already empty also log a
            // warning.
            if (PilesData[i].Items.Count == 0)
            {
                Debug.LogWarning(string.Format("Warning! Pile with ID {0} has no items!", PilesData[i].Id));
            }
        }
    }


    #endregion

    #region Lootpacks
    /// <summary>
    /// Spawns one lootpack item per lootpack, in list order, through the item database.
    /// </summary>
    public List<LootpackItem> GetLootpackItems()
    {
        List<LootpackItem> list = new List<LootpackItem>();
        for (int i = 0; i < Lootpacks.Count; i++)
        {
            LootpackItem lootpackItem = StaticTagFinder.ItemDatabase.SpawnLootpackItem(Lootpacks[i].Id);
            list.Add(lootpackItem);
        }
        return list;
    }
    #endregion

    #region Buildings
    /// <summary>
    /// Returns the first building whose Upgrade component points to the given building ID, or null
    /// when no building upgrades into it.
    /// </summary>
    public BuildingBaseData GetBuildingDataUpgradableTo(int id)
    {
        for (int i = 0; i < BuildingsData.Count; i++)
        {

            BuildingComponentDataBase component = null;
            if (BuildingsData[i].HasComponent(BuildingType.Upgrade, out component))
            {
                UpgradeComponentData upgradeData = (UpgradeComponentData)component;
                if (upgradeData.NextBuildingId == id)
                {
                    return BuildingsData[i];
                }
            }
        }

        return null;
    }
    #endregion 
    /// <summary>
    /// Sums the navigation cubes over all environment entries; an empty list gives 0.
    /// </summary>
    public int GetNavCubesCount()
    {
        int returnThis = 0;

        for (int i = 0; i < EnvironmentData.Count; i++)
        {
            returnThis += EnvironmentData[i].NavCubes.Count;
        }
        return returnThis;
    }

    public BuildingBaseData GetBuildingBaseData(int id)
    {
        return BuildingsData.Find(x => x.Id == id);
    }

    private void CreateNewEmptyMod()
    {
        Debug.Log("setting data, empty mod");
    }

    #region Multipart

    /// <summary>
    /// Lootpack IDs start at 1: Lootpacks is sorted in place by ID and the first gap is returned,
    /// e.g. IDs 1, 2, 4 give 3, and IDs 1, 2, 3 give 4.
    /// </summary>
    public int GetNextIdForLootpack()
    {
        Lootpacks.Sort((LootpackData x, LootpackData y) => { return x.Id - y.Id; });

        for (int i = 0; i < Lootpacks.Count; i++)
        {
            if (Lootpacks[i].Id > i + 1)
            {
                return i + 1;
            }
        }

        return Lootpacks.Count + 1;
    }
    #endregion
}
