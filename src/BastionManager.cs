using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BastionManager : MonoBehaviour
{
    [HeaderAttribute("Open DataHolder asset to edit data")]
    [HeaderAttribute("")]
    public BastionInitDataHolder DataHolder;

    private BastionInitData initData_;

    public BastionInitData InitData
    {
        get
        {
            if (initData_ == null)
            {
                initData_ = StaticTagFinder.LoadingManager.CurrentModData.BastionData;
            }
            return initData_;
        }
    }

    public BastionBattleSimulator BattleSimulator;

    public UiBastionBattle UiBastionBattle;

    public BastionData CurrentData;
    public List<BastionData> BastionDataGameHistory;
    public BastionLog BastionLog;
    public List<BastionBattleResultData> BattleSummaryResults = new List<BastionBattleResultData>();
    public List<BastionStatusHistory> BastionStatusHistory = new List<BastionStatusHistory>();

    public List<BastionNotificationData> NotificationsData = new List<BastionNotificationData>();
    public Dictionary<int, List<BastionNotificationData>> BastionNotificationsHistory = new Dictionary<int, List<BastionNotificationData>>();

    public event Action<int> OnScoutingLevelChanged;

    public static bool IsBastionUnlocked = true;
    public static bool IsArmamentUnlocked = true;
    public static bool VictuallingUnlocked = true;
    public static bool FortificationsUnlocked = true;

    private Dictionary<BastionBattleConsequenceType, List<int>> _usedSummaryDescriptions = new Dictionary<BastionBattleConsequenceType, List<int>>()
    {
        { BastionBattleConsequenceType.BigVictory, new List<int>() },
        { BastionBattleConsequenceType.SmallVictory, new List<int>() },
        { BastionBattleConsequenceType.BigLoss, new List<int>() },
        { BastionBattleConsequenceType.SmallLoss, new List<int>() },
    };

    private Dictionary<BastionBattleConsequenceType, int> _summaryDescriptionsCount = new Dictionary<BastionBattleConsequenceType, int>()
    {
        { BastionBattleConsequenceType.BigVictory, 3 },
        { BastionBattleConsequenceType.SmallVictory, 5 },
        { BastionBattleConsequenceType.BigLoss, 3 },
        { BastionBattleConsequenceType.SmallLoss, 5 },
    };

    private List<ItemInfo> _bastionReturns = new List<ItemInfo>();

    public bool ItemsSentToday;

    public bool DebugUnlockTrebuchet;
    public bool DebugUnlockBastion;
    public bool DebugUnlockFortifications;
    public bool DebugUnlockVictualling;
    public bool DebugEnableScouting;
    public bool DebugRaiseScoutingByOne;
    public bool DebugLowerScoutingByOne;

    public UiWindowBastion UiWindow
    {
        get
        {
            return StaticTagFinder.WindowsManager.UiWindowBastion;
        }
    }

    private BastionBox _bastionBox
    {
        get
        {
            return StaticTagFinder.InteractiveObjectManager.BastionBox;
        }
    }

    public BastionBombardmentType LastBombardmentType;

    public bool TrebuchetUnlocked { get; set; }
    public bool TrebuchetRepaired { get; set; }

    public int NextAttackAdditionalStrength { get; set; }

    public static int SoldiersCountChangeAtStart = 0;
    public static int WoundedSoldiersCountChangeAtStart = 0;
    public static int SickSoldiersCountChangeAtStart = 0;

    private bool _initialized = false;
    private int _lastAttackValue;

    List<ItemInfo> _itemsSentToday = new List<ItemInfo>();

    #region Init
    private void OnDestroy()
    {
        IsBastionUnlocked = true;
        IsArmamentUnlocked = true;
        VictuallingUnlocked = true;
        FortificationsUnlocked = true;

        SoldiersCountChangeAtStart = 0;
        WoundedSoldiersCountChangeAtStart = 0;
        SickSoldiersCountChangeAtStart = 0;
    }

    public void ChangePanelState()
    {
        if (!UiWindow.IsWindowOpen())
        {
            OpenBastionPanel();
        }
        else
        {
            UiWindow.CloseWindow(null, true);
        }
    }

    public void OpenBastionPanel()
    {
        if (!UiWindow.IsWindowOpen())
        {
            UiWindow.Init(CurrentData, InitData, _bastionBox);
            UiWindow.OpenWindow(null);
            UiWindow.UiBastionButton.StopButtonGlow();
            UiBastionBattle.OnBastionPanelOpened();
        }
    }

    public void UnlockTrebuchetDebug()
    {
        var trebuchets = new List<TrebuchetObject>();

        UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().ToList().ForEach(g =>
        {
            trebuchets.AddRange(g.GetComponentsInChildren<TrebuchetObject>(true));
        });

        foreach (var trebuchet in trebuchets)
        {
            trebuchet.Building.Activate(TriggerEffectType.Activate, 0);
            trebuchet.Building.Activate(TriggerEffectType.ShowButton, 0);
        }
    }

    public void UnlockBastion()
    {
#if UNITY_EDITOR
        if(StaticTagFinder.IODatabase == null)
        {
            Debug.LogError("Something wrong - IODatabase is null when unlocking bastion!");
        }
#endif

        IsBastionUnlocked = true;
        UiWindow.TrySetBastionButtonActive(true);
    }

    public void UnlockFortifications()
    {
        if (!FortificationsUnlocked)
        {
            FortificationsUnlocked = true;
            Debug.Log("[Bastion] Unlock fortifications section");
            UiWindow.UnlockUiFortificationsSection();
        }
    }

    public void UnlockVictualling()
    {
        if (!VictuallingUnlocked)
        {
            VictuallingUnlocked = true;
            Debug.Log("[Bastion] Unlock victualling section");
            UiWindow.UnlockUiVictuallingSection();
        }
    }

    public void InitDailyChangesAndTryStartTodayBattle(int day)
    {
        _itemsSentToday.Clear();

        BastionAttack attackData = null;
        string correctPresetName = String.Empty;

        if (day == CurrentData.NextBattleDay)
        {
            var lastAttackData = InitData.Attacks.Find(x => x.Id == CurrentData.LastAttackId);
            int lastAttackIndex = InitData.Attacks.IndexOf(lastAttackData);
            if(lastAttackIndex < InitData.Attacks.Count - 1)
            {
                attackData = InitData.Attacks[lastAttackIndex + 1];
                CurrentData.LastAttackId = attackData.Id;
            }
        }

        if (attackData != null)
        {
            ApplyDailyChanges(attackData);
            BattleSimulator.InitTodayBattle(CurrentData, attackData);
        }
        else
        {
            BattleSimulator.BlockBattleToday();
            ApplyDailyChanges();
        }
    }

    public BastionAttack GetAttackDataWithBattleId(int battleId)
    {
        return InitData.Attacks.Find(x => x.Id == battleId);
    }

    public BastionBattleResultData GetBattleResultForDay(int day)
    {
        return BattleSummaryResults.Find(x => x.Day == day);
    }

    public void ChangeEnemyPoints(int value)
    {
        if (value != 0)
        {
            CurrentData.CurrentEnemyPower += value;
            UiBastionBattle.SetAdditionalEnemyPoints(value);

            _lastAttackValue = value;
        }
    }
    #endregion

    #region CurrentData changes
    public void ApplyBastionBox(bool removeRealItems = false, bool forceAddFoodAndWater = false)
    {
        BastionDataGameHistory.Add(new BastionData(CurrentData) { Day = Castle.Day });

        float pointsBefore = CurrentData.GetDefenseValue();

        List<ItemInfo> returnedItems =  CurrentData.ApplyChanges(_bastionBox.Inventory, removeRealItems, forceAddFoodAndWater);

        for (int i = 0; i < returnedItems.Count; i++)
        {
            _bastionBox.BeforeSendInventory.AddItem(returnedItems[i]);
        }

        float pointsAfter = CurrentData.GetDefenseValue();

        if (pointsAfter > pointsBefore)
        {
            UiBastionBattle.SetAdditionalPoints((int)(pointsAfter - pointsBefore), false);
        }

        if(pointsAfter >= AchievmentConstants.BastionPoints)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_BASTION_POWER_MAX);
        }

        if(CurrentData.VictuallingStateFood.IsGoodVictualling && CurrentData.VictuallingStateWater.IsGoodVictualling)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_BASTION_FOOD_BONUS);
        }

        if(pointsAfter >= 50f)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_BASTION_STRENGTH_50);
        }

        if(pointsAfter >= 75f)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_BASTION_STRENGTH_75);
        }

        UpdateVictuallingStatesOnBastionChanged();

        StaticTagFinder.TodoManager.TryActivateBastionStatusTasks();

        StaticTagFinder.GameSummaryManager.UpdateMaxDefenseStrengthThisSession((int)CurrentData.GetDefenseValue());
    }

    List<BastionItemChange> ApplyPackChange(BastionPackChange packChange, List<BastionItemPackInGame> packsToPickFrom)
    {
        List<BastionItemChange> pieceChanges = new List<BastionItemChange>();

        List<BastionItemInGame> itemsToPickFrom = new List<BastionItemInGame>();
        for (int i = 0; i < packChange.ItemOrCategoryChanges.Count; i++)
        {
            BastionItemOrCategoryChange itemOrCategoryChange = packChange.ItemOrCategoryChanges[i];

            if (itemOrCategoryChange.IsCategory)
            {
                int packIndex = itemOrCategoryChange.Id;
                if (packIndex >= 0 && packIndex < packsToPickFrom.Count)
                {
                    BastionItemPackInGame pack = packsToPickFrom[packIndex];

                    for (int j = 0; j < pack.BastionItems.Length; j++)
                    {
                        BastionItemInGame item = pack.BastionItems[j];

                        if (!itemsToPickFrom.Contains(item))
                        {
                            itemsToPickFrom.Add(item);
                        }
                    }
                }
            }
            else
            {
                List<BastionItemPackInGame> allItemPacks = CurrentData.GetAllItemPacks();

                for (int k = 0; k < allItemPacks.Count; k++)
                {
                    for (int j = 0; j < allItemPacks[k].BastionItems.Length; j++)
                    {
                        BastionItemInGame item = allItemPacks[k].BastionItems[j];
                        if (item.Id == itemOrCategoryChange.Id && !itemsToPickFrom.Contains(item))
                        {
                            itemsToPickFrom.Add(item);
                        }
                    }
                }
            }
        }

        int itemsToMax = Mathf.Abs(packChange.MaxChange);

        if (packChange.DamagedAmount > 0 || packChange.DestroyedAmount > 0)
        {
            List<BastionItemInGame> nonEmptyItems = new List<BastionItemInGame>(itemsToPickFrom);

            nonEmptyItems.RemoveAll(x => x.Amount <= 0);

            int damaged = packChange.DamagedAmount;
            int destroyed = packChange.DestroyedAmount;

            int toRemove = damaged + destroyed;

            while(nonEmptyItems.Count > 0 && toRemove > 0)
            {
                BastionItemInGame item = GetRandomItem(nonEmptyItems);

                ItemChangeAfterBattle changedItem = new ItemChangeAfterBattle()
                {
                    ItemID = item.Id,
                    ChangedItemID = item.BrokenItemId
                };

                int change = 0;

                if (item.Amount > 0)                    
                {
                    if (item.IsResistant() && destroyed > 0)
                    {
                        destroyed--;
                        toRemove--;

                        Debug.LogFormat("Can't destroy resistant item: {0}. Items amount left to destroy: {1}. Items amount left to remove: {2}", item.Id, destroyed, toRemove);
                    }
                    else
                    {
                        change = item.ChangeAmount(-1);

                        pieceChanges.Add(new BastionItemChange()
                        {
                            ItemID = item.Id,
                            Change = change
                        });

                        toRemove--;
                    }
                }

                if (item.GetBaseMaxAmount() <= 0 || item.Amount <= 0)
                {
                    nonEmptyItems.Remove(item);
                }

                if (changedItem != null && change < 0)
                {
                    if (destroyed > 0)
                    {
                        destroyed--;
                    }
                    else if(damaged > 0)
                    {
                        _bastionBox.BeforeSendInventory.AddItem(new ItemInfo()
                        {
                            Id = changedItem.ChangedItemID,
                            Amount = Mathf.Abs(change)
                        });

                        damaged--;
                    }
                }
            }
        }

        itemsToPickFrom.RemoveAll(x => x.GetBaseMaxAmount() <= 0);

        if (itemsToMax > 0)
        {
            if (itemsToPickFrom.Exists(x => x.GetBaseMaxAmount() > 0))
            {
                while (itemsToPickFrom.Count > 0 && itemsToMax > 0)
                {
                    BastionItemInGame item = itemsToPickFrom.GetRandomObject();

                    ItemChangeAfterBattle changedItem = new ItemChangeAfterBattle()
                    {
                        ItemID = item.Id,
                        ChangedItemID = item.BrokenItemId
                    };

                    int change = item.ChangeBaseMaxAmount(-1);

                    pieceChanges.Add(new BastionItemChange()
                    {
                        ItemID = item.Id,
                        Change = change
                    });

                    itemsToMax--;

                    if (item.GetBaseMaxAmount() <= 0)
                    {
                        itemsToPickFrom.Remove(item);
                    }
                }
            }
        }

        return pieceChanges;
    }

    private BastionItemInGame GetRandomItem(List<BastionItemInGame> itemsToPickFrom)
    {
        int totalAmount = 0;
        for (int i = 0; i < itemsToPickFrom.Count; i++)
        {
            totalAmount += itemsToPickFrom[i].Amount;
        }

        int randomIndex = UnityEngine.Random.Range(0, totalAmount);

        int counterIndex = 0;
        for (int i = 0; i < itemsToPickFrom.Count; i++)
        {
            BastionItemInGame item = itemsToPickFrom[i];

            if (randomIndex >= counterIndex && randomIndex < item.Amount + counterIndex)
            {
                return item;
            }

            counterIndex += item.Amount;
        }

        return null;
    }

    public BastionBattleResultData ResolveConsequences(BastionBattleConsequencesData consequences, BastionConsequenceCategory consequencesCategory, bool isFinalTodayBattle)
    {
        float beforeDefenseValue = CurrentData.GetDefenseValue();
        float beforeArmament = CurrentData.ArmamentValue;
        float beforeFortifications = CurrentData.FortificationsValue;
        int beforeMorale = CurrentData.CurrentMorale;

        if (isFinalTodayBattle)
        {
            CurrentData.ChangeMorale(consequences.MoraleChange, false);
        }

        BastionBattleResultData resultData = new BastionBattleResultData()
        {
            BattleResult = consequences.BattleResult,
            ItemChanges = new List<BastionItemChange>()
        };

        List<BastionPackChange> itemChanges = consequences.GetItemOrPackChangesForCategory(consequencesCategory);
        itemChanges.RemoveAll(x => !x.AddLossAtBattleTick);

        for (int i = 0; i < itemChanges.Count; i++)
        {
            BastionPackChange packChange = itemChanges[i];
            List<BastionItemChange> changedBattleItems = ApplyPackChange(packChange, CurrentData.GetPacksForCategory(consequencesCategory));
            resultData.AddToChangedBattleItems(changedBattleItems);
        }

        if (consequencesCategory == BastionConsequenceCategory.Defenders)
        {
            ApplyDefendersConsequences(consequences, resultData);
        }

        if (isFinalTodayBattle)
        {
            RemoveEndBattleItems(consequences, resultData);
        }

        ProcessAdditionalItems();

        float afterArmament = CurrentData.ArmamentValue;
        float afterFortifications = CurrentData.FortificationsValue;
        int afterMorale = CurrentData.CurrentMorale;

        float afterDefenseValue = CurrentData.GetDefenseValue();

        ApplyEnemyPowerChange(consequences, afterDefenseValue - beforeDefenseValue);

        if (isFinalTodayBattle)
        {
            NextAttackAdditionalStrength = consequences.NextBattleModifier;
        }

        StaticTagFinder.GameSummaryManager.UpdateMaxDefenseStrengthThisSession((int)CurrentData.GetDefenseValue());

        resultData.ArmamentChange = afterArmament - beforeArmament;
        resultData.FortificationsChange = afterFortifications - beforeFortifications;
        resultData.MoraleChange = afterMorale - beforeMorale;

        resultData.CurrentMorale = CurrentData.CurrentMorale;
        resultData.Hour = Castle.Hour;
        resultData.Day = Castle.Day;

        return resultData;
    }

    public void RemoveEndBattleItems(BastionBattleConsequencesData consequences, BastionBattleResultData resultData)
    {
        float beforeArmament = CurrentData.ArmamentValue;
        float beforeFortifications = CurrentData.FortificationsValue;

        List<BastionPackChange> allPacksChanges = new List<BastionPackChange>(consequences.ItemChanges);
        allPacksChanges.RemoveAll(x => x.AddLossAtBattleTick);

        for (int i = 0; i < allPacksChanges.Count; i++)
        {
            BastionPackChange packChange = allPacksChanges[i];
            List<BastionItemChange> changedBattleItems;
            changedBattleItems = ApplyPackChange(packChange, CurrentData.GetAllItemPacks());
            resultData.AddToChangedBattleItems(changedBattleItems);
        }

        ProcessAdditionalItems();

        StaticTagFinder.GameSummaryManager.UpdateMaxDefenseStrengthThisSession((int)CurrentData.GetDefenseValue());

        float AfterArmament = CurrentData.ArmamentValue;
        float AfterFortifications = CurrentData.FortificationsValue;

        resultData.ArmamentChange += AfterArmament - beforeArmament;
        resultData.FortificationsChange += AfterFortifications - beforeFortifications;
    }

    private void ApplyEnemyPowerChange(BastionBattleConsequencesData consequences, float defenseValueChange)
    {
        float totalChange = Mathf.Clamp(defenseValueChange + consequences.AdditionalEnemyPowerChange, -900f, 0f);

        CurrentData.CurrentEnemyPower = Mathf.Clamp(CurrentData.CurrentEnemyPower + totalChange, 0, 9000); 
    }

    private void ProcessAdditionalItems()
    {
        for (int i = 0; i < CurrentData.ArmamentItemPacks.Length; i++)
        {
            ProcessAdditionalItemsInPack(CurrentData.ArmamentItemPacks[i], true);
        }
        for (int i = 0; i < CurrentData.FortificationsItemPacks.Length; i++)
        {
            ProcessAdditionalItemsInPack(CurrentData.FortificationsItemPacks[i], false);
        }

        for (int i = 0; i < CurrentData.VictuallingItemPacks.Length; i++)
        {
            ProcessAdditionalItemsInPack(CurrentData.VictuallingItemPacks[i], true);
        }
    }

    private void ProcessAdditionalItemsInPack(BastionItemPackInGame pack, bool giveItemsBack)
    {
        bool pickBestOnly = pack.PickBestFromPack;

        List<BastionItemInGame> orderedItems = pack.BastionItems.ToList();
        orderedItems.Sort((x, y) => (int)(x.OnePieceValue * 10) - (int)(y.OnePieceValue * 10));

        for (int i = 0; i < orderedItems.Count; i++)
        {
            int packValue = (int)BastionCalculator.GetTotalItemAmountForPack(pack);

            BastionItemInGame item = orderedItems[i];
            if (pickBestOnly && packValue > item.MaxAmount)
            {
                int restTotal = (int)BastionCalculator.GetTotalItemAmountForPack(pack, item.Id);

                int toSubtract = item.Amount - Mathf.Clamp((int)(item.MaxAmount - restTotal), 0, (int)item.MaxAmount);
                if (giveItemsBack)
                {
                    BattleSimulator.BattleReturnsInventory.AddItem(new ItemInfo()
                    {
                        Id = item.Id,
                        Amount = toSubtract
                    });
                }                
                item.Amount -= toSubtract;
            }
            else if (item.Amount > item.MaxAmount)
            {
                int toSubtract = item.Amount - (int)item.MaxAmount;

                if (giveItemsBack)
                {
                    BattleSimulator.BattleReturnsInventory.AddItem(new ItemInfo()
                    {
                        Id = item.Id,
                        Amount = toSubtract
                    });
                }
                item.Amount = (int)item.MaxAmount;
            }
        }
    }

    public void UpdateVictuallingStatesOnBastionChanged()
    {
        CurrentData.UpdateVictuallingStatesOnBastionChanged();
    }

    private void ApplyDailyChanges(BastionAttack attackData = null)
    {
        bool didFoodVictuallingWasBad = CurrentData.VictuallingStateFood.IsBadVictualling;
        bool didWaterVictuallingWasBad = CurrentData.VictuallingStateWater.IsBadVictualling;

        bool didWaterPenaltyOn = CurrentData.VictuallingStateWater.IsBadVictuallingPenaltyOn;
        bool didFoodPenaltyOn = CurrentData.VictuallingStateFood.IsBadVictuallingPenaltyOn;

        bool didFoodRewardOn = CurrentData.VictuallingStateFood.IsGoodVictuallingRewardOn;

        float victuallingDayUsage = InitData.DailyPointsConsumptionPerDefender * CurrentData.GetNotDeadDefenders().Count;

        Debug.Log("[Bastion] Applying food buff/debuff data");
        CurrentData.VictuallingStateFood.ApplyData(CurrentData.VictuallingFirstValue, CurrentData.MaxVictuallingFirstValue, victuallingDayUsage, InitData);
        Debug.Log("[Bastion] Applying water buff/debuff data");
        CurrentData.VictuallingStateWater.ApplyData(CurrentData.VictuallingSecondValue, CurrentData.MaxVictuallingSecondValue, victuallingDayUsage, InitData);

        if (CurrentData.DaysWithBothStatesBad >= InitData.DaysToStartPenalty)
        {
            CurrentData.DoubleDebuffPenaltyOn = true;

            CurrentData.DaysWithDoubleDebuffPenalty++;

            Debug.LogFormat("[Bastion] Victualling PENALTY debuff is ON. Days: {0}", CurrentData.DaysWithDoubleDebuffPenalty);
        }
        else if (CurrentData.DoubleDebuffPenaltyOn)
        {
            CurrentData.DaysClearingDebuffPenalty++;
            if (CurrentData.DaysClearingDebuffPenalty >= InitData.DaysOfPenaltyPersisting)
            {
                CurrentData.DoubleDebuffPenaltyOn = false;
                CurrentData.DaysWithDoubleDebuffPenalty = 0;
                CurrentData.DaysClearingDebuffPenalty = 0;

                Debug.Log("[Bastion] Victualling PENALTY debuff is OFF.");
            }
            else
            {
                Debug.LogFormat("[Bastion] Victualling PENALTY debuff clearing. Days: {0}", CurrentData.DaysClearingDebuffPenalty);
            }
        }
        else
        {
            CurrentData.DaysClearingDebuffPenalty = 0;
            CurrentData.DaysWithDoubleDebuffPenalty = 0;
        }

        BastionBattleResultData bastionBattleResultData = null;

        bool isSickSoldiersPenaltyFood = CurrentData.VictuallingStateFood.IsBadVictuallingPenaltyOn && !CurrentData.VictuallingStateFood.IsBadVictuallingClearing;
        bool isSickSoldiersPenaltyWater = CurrentData.VictuallingStateWater.IsBadVictuallingPenaltyOn && !CurrentData.VictuallingStateWater.IsBadVictuallingClearing;

        if (isSickSoldiersPenaltyFood || isSickSoldiersPenaltyWater)
        {
            bastionBattleResultData = new BastionBattleResultData();

            if (CurrentData.DaysWithPenaltyForDrawingSickSoldiers % InitData.DaysToDrawSickDefenders == 0)
            {
                CurrentData.DaysWithPenaltyForDrawingSickSoldiers = 0;
                CurrentData.SickDefendersRandomedDay = UnityEngine.Random.Range(1, InitData.DaysToDrawSickDefenders + 1);

                Debug.LogFormat("[Bastion] Randomed day to get sick defender: {0}. Reseting days counter.", CurrentData.SickDefendersRandomedDay);
            }

            CurrentData.DaysWithPenaltyForDrawingSickSoldiers++;

            if(CurrentData.DaysWithPenaltyForDrawingSickSoldiers == CurrentData.SickDefendersRandomedDay)
            {
                Debug.LogFormat("[Bastion] Trying to add sick defender. Day counter: {0}. Randomed day: {1}", CurrentData.DaysWithPenaltyForDrawingSickSoldiers, CurrentData.SickDefendersRandomedDay);

                if (CurrentData.TryToAddSickDenfeder())
                {
                    Debug.Log("[Bastion] Sick defender added.");
                    bastionBattleResultData.SickDefenders++;
                }
            }
            else
            {
                Debug.LogFormat("[Bastion] There will be no sick defender this day. Day counter: {0}. Randomed day: {1}", CurrentData.DaysWithPenaltyForDrawingSickSoldiers, CurrentData.SickDefendersRandomedDay);
            }                
        }
        else
        {
            Debug.LogFormat("[Bastion] Reseting sick soldiers penalty counter because there is no debuff active.");
            CurrentData.DaysWithPenaltyForDrawingSickSoldiers = 0;
            CurrentData.SickDefendersRandomedDay = 0;
        }

        if (CurrentData.VictuallingStateFood.IsBadVictuallingPenaltyOn || CurrentData.VictuallingStateWater.IsBadVictuallingPenaltyOn)
        {
            if (!CurrentData.IsVictuallingMoralePenaltyApplied)
            {
                if(CurrentData.CurrentMorale + InitData.PenaltyMoraleChange >= InitData.LowMoraleMin)
                {
                    CurrentData.ChangeMorale(InitData.PenaltyMoraleChange, true);
                    CurrentData.IsVictuallingMoralePenaltyApplied = true;
                    Debug.Log("[Bastion] Morale penalty from victualling applied. Change " + InitData.PenaltyMoraleChange);
                }
                else
                {
                    Debug.Log("[Bastion] Can't add morale penalty because of too low current morale.");
                }
            }
        }

        if (CurrentData.VictuallingStateFood.IsGoodVictuallingRewardOn && CurrentData.VictuallingStateWater.IsGoodVictuallingRewardOn && !CurrentData.IsVictuallingMoraleRewardApplied
            && CurrentData.CurrentMorale + InitData.RewardMoraleChange <= InitData.MaxMorale)
        {
            CurrentData.ChangeMorale(InitData.RewardMoraleChange, true);
            CurrentData.IsVictuallingMoraleRewardApplied = true;
            Debug.Log("[Bastion] Morale reward from victualling applied. Change " + InitData.RewardMoraleChange);
        }

        if (CurrentData.VictuallingStateFood.IsGoodVictuallingRewardOn)
        {
            Debug.LogFormat("[Bastion] Days with reward on: {0}. Applying day {0} mods.", CurrentData.VictuallingStateFood.DaysWithReward);

            VictuallingDayConsequenceData victuallingConsequencesData = InitData.GetVictuallingConsequenceDataForDay(CurrentData.VictuallingStateFood.DaysWithReward, true);

            bool didFoodVictuallingStateGoodForDefendersNow = CurrentData.VictuallingStateFood.IsGoodVictualling;

            if (didFoodVictuallingStateGoodForDefendersNow)
            {
                ApplyDefendersConsequences(victuallingConsequencesData.DefenderConsequences, null);
            }

            Debug.LogFormat("[Bastion] Reward applied. Applying defender consequences: {0}", didFoodVictuallingStateGoodForDefendersNow);
        }

        Debug.LogFormat("[Bastion] Days clearing victualling penalty: {0}. Days with bad victualling (food and water): {1}. Days with good food victualling: {2} Days clearing good food victualling: {3}.Days with bad food state: {4}. Days with bad water state: {5}",
            CurrentData.DaysWithDoubleDebuffPenalty, CurrentData.DaysWithBothStatesBad, CurrentData.VictuallingStateFood.DaysWithGoodVictualling, CurrentData.VictuallingStateFood.DaysClearingGoodVictuallingReward, CurrentData.VictuallingStateFood.DaysWithBadVictualling, CurrentData.VictuallingStateWater.DaysWithBadVictualling);
        Debug.LogFormat("[Bastion] Days with food reward ON: {0}. Days with double penalty ON: {1}.", CurrentData.VictuallingStateFood.DaysWithReward, CurrentData.DaysWithDoubleDebuffPenalty);

        float beforeFood = CurrentData.VictuallingFirstValue;
        float beforeWater = CurrentData.VictuallingSecondValue;

        float victuallingTake = InitData.DailyPointsConsumptionPerDefender * CurrentData.GetNotDeadDefenders().Count;

        CurrentData.VictuallingItemPacks[0].RemoveItemsOfValue(victuallingTake);
        Debug.LogFormat("[Bastion] Victualling food daily change: {0} Changed from {1} to {2}", victuallingTake, beforeFood, CurrentData.VictuallingFirstValue);

        CurrentData.VictuallingItemPacks[1].RemoveItemsOfValue(victuallingTake);
        Debug.LogFormat("[Bastion] Victualling water daily change: {0} Changed from {1} to {2}", victuallingTake, beforeWater, CurrentData.VictuallingSecondValue);

        UpdateVictuallingStatesOnBastionChanged();

        if (attackData != null)
        {
            if(attackData.DefendersToGive > 0)
            {
                for (int i = 0; i < attackData.DefendersToGive; i++)
                { 
                    CurrentData.Defenders.Add(new BastionDefender());
                    Debug.Log("[Bastion] Added defender.");
                }

                TryAddNotificationAboutNewDefender();
            }
            else if(attackData.DefendersToGive < 0)
            {
                List<BastionDefender> lastNotDeadBastionDefenders = CurrentData.GetNotDeadDefenders();
                lastNotDeadBastionDefenders = lastNotDeadBastionDefenders.OrderByDescending(x => (int)x.State).ToList();

                BastionDefender[] notDeadBastionDefenders = lastNotDeadBastionDefenders.ToArray();

                if (notDeadBastionDefenders.Length > 0)
                {
                    int turnIntoDeadCount = Mathf.Clamp(-attackData.DefendersToGive, 0, notDeadBastionDefenders.Length);

                    for (int i = 0; i < turnIntoDeadCount; i++)
                    {
                        notDeadBastionDefenders[i].State = BastionDefenderState.Dead;
                        Debug.Log("[Bastion] Defender died.");
                    }
                }
            }
        }

        bool healingRecoveredSickness;
        bool healingRecoveredWounds;
        CurrentData.HealDefendersOnDayChanged(out healingRecoveredSickness, out healingRecoveredWounds);

        if (healingRecoveredWounds)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionSoldiersWoundsRecovered);
        }

        if (healingRecoveredSickness)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionSoldiersSicknessRecovered);
        }

        UpdateBastionStatusHistory();

        if(CurrentData.VictuallingStateFood.IsGoodVictuallingRewardOn && !didFoodRewardOn)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionSoldiersFed);
        }

        if (CurrentData.VictuallingStateWater.IsBadVictualling && !didWaterVictuallingWasBad)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionNoWater);
        }

        if (CurrentData.VictuallingStateFood.IsBadVictualling && !didFoodVictuallingWasBad)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionNoFood);
        }

        if ((CurrentData.VictuallingStateFood.IsBadVictuallingPenaltyOn && !didFoodPenaltyOn) || (CurrentData.VictuallingStateWater.IsBadVictuallingPenaltyOn && !didWaterPenaltyOn))
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionStarvation);
        }

        if (bastionBattleResultData != null && bastionBattleResultData.SickDefenders > 0)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionSoldiersSick);
        }
    }

    public void TryAddNotificationAboutNewDefender()
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            StaticTagFinder.UiNotificationsManager.TryAddNotificationOnStartNewDay(NotificationType.BastionNewSoldiers);
        }
        else
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionNewSoldiers);
        }
    }
    #endregion

    public List<ItemInfo> GetItemsSentTodayInfo()
    {
        return _itemsSentToday;
    }

    public void AddItemsSentToday(List<ItemInfo> items)
    {
        BattleSimulator.AddItemsSentSinceToAllActivatedTasks(items);

        for(int i = 0; i < items.Count; i++)
        {
            ItemInfo item = _itemsSentToday.Find(x => x.Id == items[i].Id);

            if(item != null)
            {
                item.Amount += (items[i].Amount);
            }
            else
            {
                _itemsSentToday.Add(items[i]);
            }
        }
    }

    private void TryInitEventNotifications()
    {
        if (BattleSummaryResults.Count > 0)
        {
            BastionBattleResultData result = BattleSummaryResults[BattleSummaryResults.Count - 1];
            if (result.Day + 1 == Castle.Day && result.WoundedDefenders > 0)
            {
                StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionSoldiersWounded);
            }
        }
    }

    public void ApplyDefendersConsequences(BastionBattleConsequencesData data, BastionBattleResultData resultData)
    {
        var attackData = BattleSimulator.CurrentAttackData;

        int lossAmount = data.SoldiersLoss;

        float attackLossModifier = attackData.LossModifier;
        float modifiersLossModifier = BastionCalculator.GetTotalCurrentLossModifiersValueForPacks(CurrentData.ArmamentItemPacks) +
            BastionCalculator.GetTotalCurrentLossModifiersValueForPacks(CurrentData.FortificationsItemPacks) +
            BastionCalculator.GetTotalCurrentLossModifiersValueForPacks(CurrentData.VictuallingItemPacks);

        float amountWithModifiers = lossAmount + attackLossModifier - modifiersLossModifier;

        int deadCount = (int)(amountWithModifiers / 2 * data.DeadSoldiers / 100);
        int woundedCount = (int)amountWithModifiers - 2 * deadCount;

        BastionDefenderConsequence defenderConsequences = new BastionDefenderConsequence()
        {
            DeadDefenders = deadCount,
            WoundedDefenders = woundedCount
        };

        int deadSoldiersCount;
        int woundedSoldiersCount;
        int sickSoldiersCount;
        ApplyChoosenDefendersConsequence(defenderConsequences, out woundedSoldiersCount, out deadSoldiersCount, out sickSoldiersCount);

        resultData.WoundedDefenders += woundedSoldiersCount;
        resultData.DeadDefenders += deadSoldiersCount;

        UpdateVictuallingStatesOnBastionChanged();
    }

    public void ApplyDefendersConsequences(BastionDefenderConsequence[] consequences, BastionBattleResultData resultData)
    {
        float commulatedValue = 0;
        for (int i = 0; i < consequences.Length; i++)
        {
            commulatedValue += consequences[i].Chance;
        }

        float randomValue = UnityEngine.Random.Range(0f, commulatedValue);

        commulatedValue = 0;
        int sickSoldiersCount = 0;
        int woundedSoldiersCount = 0;
        int deadSoldiersCount = 0;

        for (int i = 0; i < consequences.Length; i++)
        {
            if (i == consequences.Length - 1)
            {
                ApplyChoosenDefendersConsequence(consequences[i], out woundedSoldiersCount, out deadSoldiersCount, out sickSoldiersCount);
            }
            else
            {
                commulatedValue += consequences[i].Chance;

                if (randomValue < commulatedValue)
                {
                    ApplyChoosenDefendersConsequence(consequences[i], out woundedSoldiersCount, out deadSoldiersCount, out sickSoldiersCount);
                    break;
                }
            }
        }

        if (resultData != null)
        {
            resultData.DeadDefenders = deadSoldiersCount;
            resultData.WoundedDefenders = woundedSoldiersCount;
            resultData.SickDefenders = sickSoldiersCount;
        }
    }

    private void ApplyChoosenDefendersConsequence(BastionDefenderConsequence consequenceData, out int woundedDefendersCount, out int deadDefendersCount, out int sickDefendersCount)
    {
        List<BastionDefender> bastionDefenders = CurrentData.Defenders;

        woundedDefendersCount = 0;
        deadDefendersCount = 0;
        sickDefendersCount = 0;

        if (consequenceData.WoundedDefenders > 0)
        {
            List<BastionDefender> healthyBastionDefenders = CurrentData.GetHealthyBastionDefenders();

            if (healthyBastionDefenders.Count > 0)
            {
                int turnIntoWoundedCount = Mathf.Clamp(consequenceData.WoundedDefenders, 0, healthyBastionDefenders.Count);

                for (int i = 0; i < turnIntoWoundedCount; i++)
                {
                    healthyBastionDefenders[i].State = BastionDefenderState.Wounded;
                    woundedDefendersCount++;
                    Debug.LogFormat("[Bastion] One defender got wounded. All alive defenders: {0} Wounded: {1}/{2} (+ {3} dead)", bastionDefenders.Count, CurrentData.GetWoundedBastionDefenders().Count, CurrentData.GetNotDeadDefenders().Count, CurrentData.GetDeadDefenders().Count);
                }
            }
        }

        if (consequenceData.SickDefenders > 0)
        {
            List<BastionDefender> healthyBastionDefenders = CurrentData.GetHealthyBastionDefenders();

            if (healthyBastionDefenders.Count > 0)
            {
                int turnIntoSickCount = Mathf.Clamp(consequenceData.SickDefenders, 0, healthyBastionDefenders.Count);

                for (int i = 0; i < turnIntoSickCount; i++)
                {
                    healthyBastionDefenders[i].State = BastionDefenderState.Sick;
                    sickDefendersCount++;
                    Debug.LogFormat("[Bastion] One defender got sick. All alive defenders: {0} Sick: {1}/{2} (+ {3} dead)", bastionDefenders.Count, CurrentData.GetSickBastionDefenders().Count, CurrentData.GetNotDeadDefenders().Count, CurrentData.GetDeadDefenders().Count);
                }
            }
        }

        if (consequenceData.DeadDefenders > 0)
        {
            List<BastionDefender> healthyDefendersPlusWounded = CurrentData.GetHealthyAndThenWoundedDefenders();

            if (healthyDefendersPlusWounded.Count > 0)
            {
                int turnIntoDeadCount = Mathf.Clamp(consequenceData.DeadDefenders, 0, healthyDefendersPlusWounded.Count);

                for (int i = 0; i < turnIntoDeadCount; i++)
                {
                    if(healthyDefendersPlusWounded[i].State == BastionDefenderState.Wounded)
                    {
                        woundedDefendersCount--;
                    }

                    healthyDefendersPlusWounded[i].State = BastionDefenderState.Dead;
                    deadDefendersCount++;

                    Debug.LogFormat("[Bastion] One defender died. All alive defenders: {0} Dead: {1}", bastionDefenders.Count, CurrentData.GetDeadDefenders().Count);
                }
            }
        }

        if (consequenceData.DeadDefenders <= 0 && consequenceData.WoundedDefenders <= 0 && consequenceData.SickDefenders <= 0)
        {
            Debug.Log("[Bastion] No dead, sick or wounded defenders in consequence result.");
        }
    }

    public void AddBattleNotificationsData(BastionNotificationData data, int day = -1)
    {
        day = day == -1 ? Castle.Day : day;

        NotificationsData.Add(data);

        if (!BastionNotificationsHistory.ContainsKey(day))
        {
            BastionNotificationsHistory.Add(day, new List<BastionNotificationData>());
        }

        BastionNotificationsHistory[day].Add(data);
    }

    public void AddHealthyDefenders(int count)
    {
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                CurrentData.Defenders.Add(new BastionDefender());
            }
        }
    }

    public void InstantHealWoundedOrSickDefenders(int count, BastionDefenderState previousState)
    {
        if (count > 0)
        {
            int healed = 0;

            for (int i = 0; i < CurrentData.Defenders.Count; i++)
            {
                BastionDefender defender = CurrentData.Defenders[i];

                if (defender.State == previousState)
                {
                    defender.BastionDefenderHealingState.Reset();
                    defender.State = BastionDefenderState.Healthy;
                    healed++;
                }

                if (healed == count)
                {
                    break;
                }
            }
        }
    }

    public List<BastionItemInGame> GetAllItems()
    {
        List<BastionItemPackInGame> allPacks = new List<BastionItemPackInGame>();    

        allPacks.AddRange(CurrentData.FortificationsItemPacks);

        allPacks.AddRange(CurrentData.ArmamentItemPacks);

        allPacks.AddRange(CurrentData.VictuallingItemPacks);

        List<BastionItemInGame> allItems = new List<BastionItemInGame>();

        for (int j = 0; j < allPacks.Count; j++)
        {
            for (int i = 0; i < allPacks[j].BastionItems.Length; i++)
            {
                allItems.Add(allPacks[j].BastionItems[i]);
            }
        }

        return allItems;
    }

    public void LoadBastionManager(ISaveGameTable bastionSaveGameTable)
    {
        if(_initialized)
        {
            return;
        }

        if (bastionSaveGameTable.Rows == null || bastionSaveGameTable.Rows.Count > 1)
        {
            Debug.LogError("Error during BastionManager loading. Row table is null or have inpropriate rows count");
            return;
        }

        BastionManagerSaveGameRow bastionMangerData = bastionSaveGameTable.Rows[0] as BastionManagerSaveGameRow;

        NightChoicesManager.EnabledScouting = bastionMangerData.EnabledScouting;

        BastionDataGameHistory = new List<BastionData>();
        foreach (var bData in bastionMangerData.BastionDataGameHistory)
        {
            BastionDataGameHistory.Add(new BastionData(bData));
        }

        CurrentData = new BastionData(bastionMangerData.CurrentData);

        UiWindow.UiBastionButton.SetFlashAtFirstAppearance(bastionMangerData.FlashAtFirstAppearance);

        if(bastionMangerData.Inventory != null)
        {
            _bastionBox.Inventory.SetInventory(bastionMangerData.Inventory, false);
        }

        if(bastionMangerData.BeforeSendInventory != null)
        {
            _bastionBox.BeforeSendInventory.SetInventory(bastionMangerData.BeforeSendInventory, false);
        }
        
        IsArmamentUnlocked = !bastionMangerData.ArmamentViewLocked;

        IsBastionUnlocked = false;
        if (bastionMangerData.IsBastionUnlocked)
        {
            UnlockBastion();

            if (bastionMangerData.SendingAvailable)
            {
                _bastionBox.UnlockSendingAction();

                _bastionBox.Progress = bastionMangerData.Progress;
            }
            else
            {
                _bastionBox.BreakSending();
            }
        }

        BattleSimulator.SetData(InitData);

        if (CurrentData.NextBattleDay == Castle.Day)
        {
            BastionAttack attackData = InitData.GetAttackWithId(CurrentData.LastAttackId);

            if (attackData != null)
            {
                BattleSimulator.InitTodayBattle(CurrentData, attackData);
            }
        }

        if(bastionMangerData.CurrentPhaseEndBlocked)
        {
            StaticTagFinder.CoreLoop.BlockCurrentPhaseEnd();
        }

        UiWindow.UiBastionButton.SetButtonSprites(StaticTagFinder.IODatabase.BastionIcon, StaticTagFinder.IODatabase.BastionDisabledButton, StaticTagFinder.IODatabase.BastionDisabledButton);
        UiWindow.TrySetBastionButtonActive(true);

        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.VeryHigh, () => { SetItemsSentTodayState(false); });
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.High, () => { UiWindow.TrySetBastionButtonActive(true); });

        UiWindow.UiBastionButton.Button.onClick.AddListener(OpenBastionPanel);

        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.VeryLow, TryInitEventNotifications);

        bastionMangerData.OnSaveRequested += SaveRequested;
        BattleSummaryResults = new List<BastionBattleResultData>();

        _initialized = true;

        FortificationsUnlocked = false;
        if (!bastionMangerData.FortificationViewLocked)
        {
            UnlockFortifications();
        }

        VictuallingUnlocked = false;
        if (!bastionMangerData.VictuallingViewLocked)
        {
            UnlockVictualling();
        }

        if(bastionMangerData.BastionBattleResultHistory != null)
        {
            foreach (var result in bastionMangerData.BastionBattleResultHistory)
            {
                BattleSummaryResults.Add(new BastionBattleResultData(result));

                if(result.Notifications != null)
                {
                    for (int i = 0; i < result.Notifications.Count; i++)
                    {
                        BastionNotificationData data = StaticTagFinder.UiNotificationsManager.NotificationsDB.GetNotificationData(result.Notifications[i]);
                        AddBattleNotificationsData(data, result.Day);
                    }
                }
            }
        }

        LastBombardmentType = bastionMangerData.LastBombardmentType;

        CurrentData.SetItemDependencies();

        StaticTagFinder.TrebuchetAttack.SetEnemyPowerStateAtDayStart();

        StaticTagFinder.TrebuchetAttack.TryInitTrebuchetAttackOnBastionBattle(StaticTagFinder.BastionManager.InitData.GetAttackWithId(StaticTagFinder.BastionManager.CurrentData.LastAttackId));

        UpdateBastionStatusHistory();

        StaticTagFinder.GameSummaryManager.UpdateMaxDefenseStrengthThisSession((int)CurrentData.GetDefenseValue());

        TrebuchetUnlocked = bastionMangerData.IsTrebuchetUnlocked;
        TrebuchetRepaired = bastionMangerData.IsTrebuchetRepaired;

        _usedSummaryDescriptions[BastionBattleConsequenceType.BigVictory] = bastionMangerData.UsedBigVictoryDescriptions != null ? new List<int>(bastionMangerData.UsedBigVictoryDescriptions) : new List<int>();
        _usedSummaryDescriptions[BastionBattleConsequenceType.SmallVictory] = bastionMangerData.UsedSmallVictoryDescriptions != null ? new List<int>(bastionMangerData.UsedSmallVictoryDescriptions) : new List<int>();
        _usedSummaryDescriptions[BastionBattleConsequenceType.BigLoss] = bastionMangerData.UsedBigDefeatDescriptions != null ? new List<int>(bastionMangerData.UsedBigDefeatDescriptions) : new List<int>(); ;
        _usedSummaryDescriptions[BastionBattleConsequenceType.SmallLoss] = bastionMangerData.UsedSmallDefeatDescriptions != null ? new List<int>(bastionMangerData.UsedSmallDefeatDescriptions) : new List<int>(); ;

        UiWindow.LoadImages();
        UiBastionBattle.LoadImages();
    }

    public void SetItemsSentTodayState(bool state)
    {
        ItemsSentToday = state;
    }

    public bool WasBattleLastDay()
    {
        return BattleSummaryResults.Exists(x => x.Day == Castle.Day - 1);
    }

    public bool IsBattleDay()
    {
        return BattleSummaryResults.Exists(x => x.Day == Castle.Day) || CurrentData.NextBattleDay == Castle.Day;
    }

    public bool IsAfterBattleOrNoBattleToday()
    {
        if (CurrentData.NextBattleDay == Castle.Day)
        {
            return UiBastionBattle.GetCurrentBattleState() == BattleState.None;
        }
        return true;
    }

    public void SaveRequested(ISaveGameRow row)
    {
        row.SetData(this);
    }

    public bool IsBastionLost()
    {
        bool tooFewHealthySoldiers, tooLowMorale, tooFewSoldiers;
        return IsBastionLost(out tooFewHealthySoldiers, out tooLowMorale, out tooFewSoldiers);
    }

    public bool IsBastionLost(out bool tooFewHealthySoldiers, out bool tooLowMorale, out bool tooFewSoldiers)
    {
        tooLowMorale = CurrentData.CurrentMorale <= StaticTagFinder.BastionManager.InitData.MinMorale;
        tooFewSoldiers = CurrentData.GetNotDeadDefenders().Count <= StaticTagFinder.BastionManager.InitData.MinimalDefendersNumber;
        tooFewHealthySoldiers = CurrentData.GetHealthyBastionDefenders().Count == 0;

        return tooLowMorale || tooFewSoldiers || tooFewHealthySoldiers;
    }

    public void OnTrebuchetFiredCoroutine(TrebuchetObject trebuchetObject)
    {
        StartCoroutine(TrebuchetFireCoroutine(trebuchetObject));
    }

    System.Collections.IEnumerator TrebuchetFireCoroutine(TrebuchetObject trebuchetObject)
    {
        yield return new WaitForSeconds(5);

        int attackValue = Mathf.Abs(_lastAttackValue);

        int maxAttackValue = trebuchetObject.AttackValuesToRandom.Max();
        int minAttackValue = trebuchetObject.AttackValuesToRandom.Min();

        BastionNotificationData notificationData = null;
        if (attackValue == maxAttackValue)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TrebuchetShotVeryEffective);
            notificationData = StaticTagFinder.UiNotificationsManager.NotificationsDB.GetNotificationData(BastionNotificationType.TrebuchetShotVeryEffective);
        }
        else if (attackValue == minAttackValue)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TrebuchetShotNotEffective);
            notificationData = StaticTagFinder.UiNotificationsManager.NotificationsDB.GetNotificationData(BastionNotificationType.TrebuchetShotNotEffective);
        }
        else
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.TrebuchetShotEffective);
            notificationData = StaticTagFinder.UiNotificationsManager.NotificationsDB.GetNotificationData(BastionNotificationType.TrebuchetShotEffective);
        }

        StaticTagFinder.BastionManager.AddBattleNotificationsData(notificationData, -1);

        UiBastionBattle.SetVisibleEnemyPointsChangeSameAsReal();

        StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_SHOOT_TREBUCHET);
    }    

    public void CallOnScoutingLevelChanged()
    {
        if (OnScoutingLevelChanged != null)
        {
            OnScoutingLevelChanged(CurrentData.ScoutingLevel);
        }
    }

    public Dictionary<BastionBattleConsequenceType, List<int>> GetUsedSummaryDescriptions()
    {
        return _usedSummaryDescriptions;
    }

    public int GetFreeBattleSummaryDescriptionAndAddToUsed(BastionBattleConsequenceType type)
    {
        List<int> used = _usedSummaryDescriptions[type];
        List<int> all = new List<int>();

        for (int i = 0; i < _summaryDescriptionsCount[type]; i++)
        {
            all.Add(i + 1);
        }

        List<int> free = all.Except(used).ToList();

        if(free.Count == 0)
        {
            _usedSummaryDescriptions[type].Clear();
            int randValue = all.GetRandomObject();
            AddToUsedSummaryDescription(type, randValue);
            return randValue;
        }
        else
        {
            int randValue = free.GetRandomObject();
            AddToUsedSummaryDescription(type, randValue);
            return randValue;
        }
    }

    private void AddToUsedSummaryDescription(BastionBattleConsequenceType type, int index)
    {
        List<int> used = _usedSummaryDescriptions[type];

        if (!used.Contains(index))
        {
            used.Add(index);
        }
    }

    public void UpdateBastionStatusHistory()
    {
        BastionStatusHistory historyData = new BastionStatusHistory()
        {
            Day = Castle.Day,
            AllDefendersCount = CurrentData.GetNotDeadDefenders().Count,
            HealthyDefendersCount = CurrentData.GetHealthyBastionDefenders().Count,
            WoundedDefendersCount = CurrentData.GetWoundedBastionDefenders().Count,
            DeadDefendersCount = CurrentData.GetDeadDefenders().Count,
            Strength = CurrentData.GetDefenseValue(),
            FortificationsPoints = CurrentData.FortificationsValue,
            MaxFortificationsPoints = CurrentData.MaxFortificationsValue,
            ArmamentPoints = CurrentData.ArmamentValue,
            MaxArmamentPoints = CurrentData.MaxArmamentValue,
            FoodPoints = CurrentData.VictuallingFirstValue,
            MaxFoodPoints = CurrentData.MaxVictuallingFirstValue,
            WaterPoints = CurrentData.VictuallingSecondValue,
            MaxWaterPoints = CurrentData.MaxVictuallingSecondValue,
            Morale = CurrentData.CurrentMorale
        };

        if (!BastionStatusHistory.Exists(x => x.Day == historyData.Day))
        {
            this.BastionStatusHistory.Add(historyData);
            this.BastionLog.BastionStatusHistory.Add(historyData);
        }

        StaticTagFinder.TodoManager.TryActivateBastionStatusTasks();
    }

    public void TryLoadBastionLog(int saveGameNumber)
    {
        this.BastionLog = global::BastionLog.Deserialize(saveGameNumber, SiegeLog.SaveLogType.Bastion);
    }

    public void TryUpdateBastionLogOnGameSaved()
    {
        if (this.BastionLog != null && StaticTagFinder.GameManager.SessionNumber != 0)
        {
            this.BastionLog.Serialize(SiegeLog.SaveLogType.Bastion);
        }
    }
}
