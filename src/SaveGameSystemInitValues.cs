/*
 * Builds the starting rows of each save table for a new game, switching on the table type to a
 * builder that reads the mod data and the global managers reached through StaticTagFinder.
 * Collection tables get one row per mod entry, while single-state tables get one fresh row. The
 * inventory and pile builders roll random contents into Inventory components on temporary
 * GameObjects and destroy those objects once the rows are made. A type without a case is logged
 * and yields null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public static class SaveGameSystemInitValues
{
    public static List<ISaveGameRow> GetInitData(SaveObjectType type, ModData modData)
    {
        switch (type)
        {
            case SaveObjectType.ConsistentData:
                return GetInitDayData();
            case SaveObjectType.Character:
                return GetInitCharactersData(modData);
            case SaveObjectType.AlertLevel:
                return GetInitAlertData();
            case SaveObjectType.InventoryItem:
                return GetInitInventoriesData(modData);
            case SaveObjectType.PileObject:
                return GetInitPileObjectsData(modData);
            case SaveObjectType.BuildingObject:
                return GetInitBuildingObjectsData(modData);
            case SaveObjectType.SmallInteractiveObject:
                return GetInitSmallInteractiveObjectsData(modData);
            case SaveObjectType.TextEventTrigger:
                return GetInitTextEventTriggersData(modData);
            case SaveObjectType.TodoManager:
                return GetInitTodoManagerData(modData);
            case SaveObjectType.Trader:
                return GetInitTradersData(modData);
            case SaveObjectType.Enemy:
                return GetInitEnemiesData(modData);
            case SaveObjectType.Weather:
                return GetInitWeatherData();
            case SaveObjectType.Bastion:
                return GetInitBastionManagerData();
            case SaveObjectType.GateRepairObject:
                return GetInitGateRepairObjectData(modData);
            case SaveObjectType.NightChoicesVars:
                return GetInitNightChoicesVars();
            case SaveObjectType.StartingGameSettings:
                return GetInitStartingGameSettings(modData);
            case SaveObjectType.GameSummaryNotes:
                return GetInitNoteSummaryData(modData);
            default:
                UnityEngine.Debug.LogFormat("Unsuported SaveObjectType: \"{0}\" in SaveGameSystemInitValues", new object[1]
                {
                type
                });
                return null;
        }
    }

    private static List<ISaveGameRow> GetInitDayData()
    {
        // Only logs the game number; the row itself starts from ConsistentDataSaveGameRow's
        // defaults.
        UnityEngine.Debug.LogFormat("<color=blue>Current number: {0}</color>", new object[1]
        {
            StaticTagFinder.GameManager.GameNumber
        });
        return new List<ISaveGameRow>
        {
            new ConsistentDataSaveGameRow()
        };
    }

    private static List<ISaveGameRow> GetInitCharactersData(ModData modData)
    {
        List<ISaveGameRow> rows = new List<ISaveGameRow>();
        foreach (CharacterBaseData characterData in modData.CharactersData)
        {
            CharacterBaseData newData = new CharacterBaseData(characterData);
            // Characters listed among the starting characters start out playable, with the actor,
            // triggered, sitting and dead flags cleared. Every other character is marked not
            // playable and keeps its other flags.
            if (StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.StartingCharacters.Contains(characterData.Id))
            {
                newData.IsActorAtStart = false;
                newData.IsPlayableAtStart = true;
                newData.IsTriggered = false;
                newData.IsSittingAtStart = false;
                newData.IsDead = false;
            }
            else
            {
                newData.IsPlayableAtStart = false;
            }
            rows.Add(new CharacterSaveGameRow(newData));
        }
        // Placed NPCs follow the mod characters in the list and are added without any flag
        // changes.
        foreach (CharacterBaseData npcData in modData.InteractivesModule.PlacedNPCsData)
        {
            CharacterBaseData newNpcData = new CharacterBaseData(npcData);
            rows.Add(new CharacterSaveGameRow(newNpcData));
        }
        return rows;
    }

    private static List<ISaveGameRow> GetInitAlertData()
    {
        return new List<ISaveGameRow>
        {
            new AlertLevelSaveGameRow()
        };
    }

    private static List<ISaveGameRow> GetInitInventoriesData(ModData modData)
    {
        List<ISaveGameRow> rows = new List<ISaveGameRow>();
        GameObject inventoryGO = new GameObject();
        Inventory inventory = inventoryGO.AddComponent<Inventory>();
        inventory.Slots = 9999;
        // When modData is null, no row is made and the list comes back empty, but the temporary
        // object is still destroyed and the window is still initialised.
        if (modData != null)
        {
            LootpackItem availableItemToLootpack = StaticTagFinder.StartingResourcesData.GetStartingLootpack();
            List<RandomValue> itemDatas = modData.GetItemsDataWithTag(ItemContainerTag.CommonInventory);
            List<RandomValue> totalItemDatas = new List<RandomValue>();
            for (int j = 0; j < itemDatas.Count; j++)
            {
                totalItemDatas.Add(new RandomValue(itemDatas[j]));
            }
            // The starting lootpack is appended as an extra entry that carries only its
            // LootpackId, so it is rolled together with the tagged items.
            if (availableItemToLootpack != null)
            {
                RandomValue randomValue = new RandomValue();
                randomValue.LootpackId = availableItemToLootpack.LootpackId;
                totalItemDatas.Add(randomValue);
            }
            inventory.AddRandomItems(totalItemDatas);
            InventorySaveGameRow randomItemRow = new InventorySaveGameRow();
            // The row data is taken from the inventory here, before the Destroy below, which Unity
            // carries out only at the end of the frame.
            randomItemRow.SetInitData(inventory);
            rows.Add(randomItemRow);
        }
        UnityEngine.Object.Destroy(inventoryGO);
        // The common inventory window is bound to the live common inventory, not to the temporary
        // one.
        StaticTagFinder.WindowsManager.UiWindowCommonInventory.Init(StaticTagFinder.CommonInventory.Inventory);
        return rows;
    }

    private static List<ISaveGameRow> GetInitPileObjectsData(ModData modData)
    {
        List<ISaveGameRow> rows = new List<ISaveGameRow>();
        List<PileBaseData> source = new List<PileBaseData>(modData.PilesData);
        IODatabase ioDatabase = StaticTagFinder.IODatabase;
        Dictionary<int, float> itemsMods = new Dictionary<int, float>();
        int emptyFound = 0;
        foreach (PileBaseData pileBaseData in source)
        {
            // Piles outside the selected layers get no row at all.
            if (!LoadingManager.IsOnSelectedLayer(pileBaseData.LayerMask))
            {
                continue;
            }
            GameObject baseGo = new GameObject();
            Inventory inventory = baseGo.AddComponent<Inventory>();
            inventory.ItemPlace = ItemContainer.Pile;
            inventory.Slots = 12;
            // A pile with no items still gets a row with an empty inventory and is added to the
            // empty total.
            if (pileBaseData.Items.Count == 0)
            {
                UnityEngine.Debug.LogWarningFormat("PileBaseData with id={0} has no items!", new object[1]
                {
                    pileBaseData.Id
                });
                emptyFound++;
            }
            else
            {
                try
                {
                    inventory.AddRandomItems(pileBaseData.Items);
                    for (int i = 0; i < inventory.Items.Count; i++)
                    {
                        Item item = inventory.Items[i];
                        if (item != null)
                        {
                            if (!itemsMods.TryGetValue(item.Id, out var mod))
                            {
                                // The scale factor comes from the starting resources for this item
                                // id and the pile's first lootpack id, or -1 when that first entry
                                // is null.
                                mod = StaticTagFinder.StartingResourcesData.GetModForItem(item.Id, (pileBaseData.Items.Count > 0 && pileBaseData.Items[0] != null) ? pileBaseData.Items[0].LootpackId : (-1));
                            }
                            // The sign of mod sets the floor: zero or negative lets an item drop
                            // to 0, while positive keeps at least 1. Amount 10 with mod 0.3 keeps
                            // 3 and removes 7. Mod 0.04 gives 0.4, which rounds to 0 but is raised
                            // to 1. Mod -0.04 keeps 0 and removes all 10.
                            bool positiveNumberRequired = mod <= 0f;
                            mod = Mathf.Abs(mod);
                            int modifiedAmount = Mathf.Max(Mathf.RoundToInt(item.Amount * mod), positiveNumberRequired ? 0 : 1);
                            inventory.RemoveSpecificItem(item, item.Amount - modifiedAmount);
                        }
                    }
                }
                catch
                {
                    // Any exception while rolling or scaling counts the pile as empty, but its row
                    // is still added with whatever the inventory holds.
                    emptyFound++;
                }
            }
            rows.Add(new PileObjectSaveGameRow(pileBaseData, inventory, PileType.EditorPile));
            UnityEngine.Object.Destroy(baseGo);
        }
        UnityEngine.Debug.LogFormat("Total empty piles: {0}.", new object[1]
        {
            emptyFound
        });
        return rows;
    }

    private static List<ISaveGameRow> GetInitBuildingObjectsData(ModData modData)
    {
        // The result is whatever the BuildingObject table holds after InitInteractiveBuildings
        // runs, and the list returned is that table's own Rows object.
        StaticTagFinder.IODatabase.InitInteractiveBuildings(modData, false, true);
        return StaticTagFinder.SaveGameSystem.GetSaveGameTableOfType(SaveObjectType.BuildingObject).Rows;
    }

    private static List<ISaveGameRow> GetInitSmallInteractiveObjectsData(ModData modData)
    {
        List<ISaveGameRow> rows = new List<ISaveGameRow>();
        IODatabase ioDatabase = StaticTagFinder.IODatabase;
        foreach (InteractiveBaseData data in modData.InteractivesModule.PlacedSmallInteractivesData)
        {
            // Placed entries whose Id has no matching SmallInteractiveEditorObject in IODatabase
            // are dropped.
            SmallInteractiveEditorObject smallInterObj = ioDatabase.SmallInteractives.Find((SmallInteractiveEditorObject x) => x.Id == data.Id);
            if (smallInterObj != null)
            {
                InteractiveBaseDataSaveGameRow row = new InteractiveBaseDataSaveGameRow(data);
                // Each row forwards its save requests to the placed data's SaveRequested handler.
                row.OnSaveRequested += data.SaveRequested;
                rows.Add(row);
            }
        }
        return rows;
    }

    private static List<ISaveGameRow> GetInitTextEventTriggersData(ModData modData)
    {
        List<ISaveGameRow> rows = new List<ISaveGameRow>();
        foreach (TextEventTriggerData textEventTriggerData in modData.TextEventTriggers)
        {
            rows.Add(new TextEventTriggerSaveGameRow(textEventTriggerData));
        }
        return rows;
    }

    private static List<ISaveGameRow> GetInitTodoManagerData(ModData modData)
    {
        // The to-do table starts with no rows.
        List<ISaveGameRow> listToDoManagerSaveGameRows = new List<ISaveGameRow>();
        return listToDoManagerSaveGameRows;
    }

    private static List<ISaveGameRow> GetInitTradersData(ModData modData)
    {
        List<ISaveGameRow> rows = new List<ISaveGameRow>();
        foreach (TraderData traderData in modData.Traders)
        {
            rows.Add(new TraderSaveGameRow(traderData));
        }
        return rows;
    }

    private static List<ISaveGameRow> GetInitEnemiesData(ModData modData)
    {
        List<ISaveGameRow> rows = new List<ISaveGameRow>();
        foreach (EnemyBaseData enemyData in modData.EnemiesModule.EnemiesData)
        {
            rows.Add(new EnemySaveGameRow(enemyData));
        }
        return rows;
    }

    private static List<ISaveGameRow> GetInitWeatherData()
    {
        return new List<ISaveGameRow>
        {
            new WeatherSaveGameRow()
        };
    }

    private static List<ISaveGameRow> GetInitBastionManagerData()
    {
        return new List<ISaveGameRow>
        {
            BastionManagerSaveGameRow.GetInitRow()
        };
    }

    private static List<ISaveGameRow> GetInitGateRepairObjectData(ModData modData)
    {
        return new List<ISaveGameRow>
        {
            new RepairComponentDataSaveGameRow()
        };
    }

    private static List<ISaveGameRow> GetInitNightChoicesVars()
    {
        return new List<ISaveGameRow>
        {
            NightChoicesManagerSaveGameRow.GetInitRow()
        };
    }

    private static List<ISaveGameRow> GetInitStartingGameSettings(ModData modData)
    {
        // The constructor takes the manager's current StartingGameSettings, so the row holds
        // whatever settings are chosen at this moment.
        StartingGameSettingsSaveGameRow newRow = new StartingGameSettingsSaveGameRow();
        return new List<ISaveGameRow>
        {
            newRow
        };
    }

    private static List<ISaveGameRow> GetInitNoteSummaryData(ModData modData)
    {
        return new List<ISaveGameRow>
        {
            new GameSummarySaveGameRow()
        };
    }
}
