/*
 * Records crafting statistics for a save session: per-building start and finish counts with totals
 * of crafted items, plus daily item snapshots of scavenging backpacks and of the common inventory
 * at day start and day end. Deserialize loads the log from an XML file or creates a new one. The
 * Add methods find or create their entries, so callers need not register buildings first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SiegeLog
{
    [Serializable]
    public class Building
    {
        public int Id;
        public string Name;
        public int FirsTimeUsedDay;
        public int FirstTImeUsedHour;
        public int StartedUsings;
        public int FinishedUsings;
        public List<ItemInfo> CraftedItems = new List<ItemInfo>();

        public void AddCraftedItem(ItemInfo itemInfo)
        {
            // Merges by id. For example, 2 of item 5 and then 3 of item 5 give one entry with
            // Amount 5. A new ItemInfo is stored, so later changes to the argument do not change
            // the log.
            ItemInfo item = CraftedItems.Find(x => x.Id == itemInfo.Id);

            if (item == null)
            {
                item = new ItemInfo(itemInfo.Id, itemInfo.Amount);
                CraftedItems.Add(item);
            }
            else
            {
                item.Amount += itemInfo.Amount;
            }
        }
    }
    
    [Serializable]
    public class ItemInfoName
    {
        public int Id;
        public string Name;
        public int Amount;

        public ItemInfoName() { }

        public ItemInfoName(ItemInfo itemInfo)
        {
            Id = itemInfo.Id;
            Amount = itemInfo.Amount;
            Name = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Id).Name;
        }        
    }

    [Serializable]
    public class InventoryLog
    {
        public int Day;
        public List<ItemInfoName> Items = new List<ItemInfoName>();

        public void AddItems(int day, Inventory inv)
        {
            // Day is set even when inv is null, in which case no items are added.
            Day = day;
                        
            if (inv != null)
            {
                for (int i = 0; i < inv.Items.Count; i++)
                {
                    // Adds up the stacks of each id. For example, two stacks of 10 and 5 of one
                    // item log as 15.
                    ItemInfoName item = Items.Find(x => x.Id == inv.Items[i].Id);

                    if (item != null)
                    {
                        item.Amount += inv.Items[i].Amount;
                    }
                    else
                    {
                        item = new ItemInfoName(new ItemInfo(inv.Items[i].Id, inv.Items[i].Amount));
                        Items.Add(item);
                    }
                }
            }
        }
    }
}

[Serializable]
public class CraftingLog : SiegeLog.SaveLog
{
    public List<SiegeLog.Building> Buildings = new List<SiegeLog.Building>();
    public List<SiegeLog.InventoryLog> ScavengeBackpacks = new List<SiegeLog.InventoryLog>();
    public List<SiegeLog.InventoryLog> CommonInventoryDayStarted = new List<SiegeLog.InventoryLog>();
    public List<SiegeLog.InventoryLog> CommonInventoryDayEnded = new List<SiegeLog.InventoryLog>();

    public static CraftingLog Deserialize(int gameNumber, SiegeLog.SaveLogType logType)
    {
        try
        {
            var path = StaticTagFinder.SaveGameSystem.FileManager.GetCurrentSaveSessionDirectoryFullPath;
            // The file name depends on logType.
            path = Path.Combine(path, _fileNames[logType]);

            CraftingLog log = new CraftingLog();

            // File does not exists
            if (File.Exists(path) == false)
            {
                // Create a new file with log
                log.Serialize(gameNumber, logType);
                return log;
            }

            log = SiegeModSaver.LoadDataFromXml(path, log);
            return log;
        }
        catch (Exception e)
        {
            // Any failure is logged, and a new empty log is returned without being saved.
            Debug.LogErrorFormat("Error while creating crafting log: {0}", e.ToString());
            return new CraftingLog();
        }
    }

    public void AddToLogOnCraftingStarted(int buildingId)
    {
        // The first start or finish event for a building registers it through GetBuilding.
        SiegeLog.Building build = GetBuilding(buildingId);
        build.StartedUsings++;
    }

    public void AddToLogOnCraftingFinished(int buildingId, List<ItemInfo> craftedItems)
    {
        SiegeLog.Building build = GetBuilding(buildingId);
        build.FinishedUsings++;
        // Each crafted item is merged into the building's totals by id.
        for (int i = 0; i < craftedItems.Count; i++)
        {
            build.AddCraftedItem(craftedItems[i]);
        }
    }

    public void AddBackpackLogOnEndScavenge(int day, Inventory inv)
    {
        // One snapshot per day. A later call for a day already logged is ignored, so the first
        // snapshot is kept.
        if (ScavengeBackpacks.Exists(x => x.Day == day) == false)
        {
            SiegeLog.InventoryLog log = new SiegeLog.InventoryLog();
            log.AddItems(day, inv);
            ScavengeBackpacks.Add(log);
        }
    }

    public void AddCommonInventoryLogOnDayStarted(int day, Inventory inv)
    {
        if (CommonInventoryDayStarted.Exists(x => x.Day == day) == false)
        {
            SiegeLog.InventoryLog log = new SiegeLog.InventoryLog();
            log.AddItems(day, inv);
            CommonInventoryDayStarted.Add(log);
        }
    }

    public void AddCommonInventoryLogOnDayEnded(int day, Inventory inv)
    {
        if (CommonInventoryDayEnded.Exists(x => x.Day == day) == false)
        {
            SiegeLog.InventoryLog log = new SiegeLog.InventoryLog();
            log.AddItems(day, inv);
            CommonInventoryDayEnded.Add(log);
        }
    }

    private SiegeLog.Building GetBuilding(int id)
    {
        SiegeLog.Building build = Buildings.Find(x => x.Id == id);

        // A new entry records the building's name and the current day and hour as its first use.
        if (build == null)
        {
            build = new SiegeLog.Building
            {
                Id = id,
                Name = StaticTagFinder.IODatabase.GetBuildingData(id).Name,
                FirsTimeUsedDay = Castle.Day,
                FirstTImeUsedHour = Castle.Hour
            };
            Buildings.Add(build);
        }

        return build;
    }
}
