/*
 * Runs a day's bastion battle on the in-game minute clock. InitTodayBattle copies the attack's
 * ticks and computes a pre-battle time. Each minute, TryInitBattle first waits for that time to
 * start the pre-battle, then resolves one tick per matching hour through StartBattle,
 * ResolveConsequences and the flee and loss checks. When the final tick runs, the enemy flees or
 * the bastion is lost, the day ends. TryInitSummary then counts minutes before it moves returned
 * items, logs every result and opens one merged summary. The class also keeps per-task tallies of
 * items sent since each task was activated, and offers delayed UI coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Input = UnityEngine.Input;

public class BastionBattleSimulator : MonoBehaviour
{
    /// <summary>
    /// Thresholds, the consequence table and the next-battle modifier are read from here, so
    /// SetData must run before any tick is resolved.
    /// </summary>
    private BastionInitData _initData;

    /// <summary>
    /// Raised at the end of InitPreBattle.
    /// </summary>
    public event Action OnBattleStarted;
    /// <summary>
    /// Raised once the day's battles end, whether by the final tick, the enemy fleeing or the
    /// bastion being lost.
    /// </summary>
    public event Action OnBattleFinished;

    /// <summary>
    /// Pool of categories still free for random ticks; it is drawn without replacement and refilled
    /// by SetCategoriesToPickFrom.
    /// </summary>
    [SerializeField] private List<BastionConsequenceCategory> _categoriesToPick = new List<BastionConsequenceCategory>();
    /// <summary>
    /// One entry per resolved tick of the current day; it is cleared when a day's battle starts or
    /// is blocked, and merged for the summary.
    /// </summary>
    [SerializeField] private List<BastionBattleResultData> _todayBattleResults = new List<BastionBattleResultData>();
    /// <summary>
    /// Per task id, the summed items sent since that task was activated; keys stay after
    /// deactivation and only their lists are cleared.
    /// </summary>
    [SerializeField] private Dictionary<int, List<ItemInfo>> _sentItemsSinceTaskActivated = new Dictionary<int, List<ItemInfo>>();

    public AudioSource BattleAudioSource;
    public Inventory BattleReturnsInventory;

    private BastionData _currentData;
    /// <summary>
    /// Copies of today's attack ticks; processed ticks are removed, so the list holds only the
    /// hours still to fight.
    /// </summary>
    private List<BattleTick> _battleTicks;

    /// <summary>
    /// True from InitTodayBattle until the day's battles end or are blocked; TryInitBattle does
    /// nothing while it is false.
    /// </summary>
    private bool _todayBattle;
    /// <summary>
    /// Clock time at which the pre-battle phase starts, computed by SetPreBattleHourAndMinutes.
    /// </summary>
    private int _preBattleHour;
    private int _preBattleMinutes;
    private bool _waitingForSummary;
    /// <summary>
    /// Minutes counted since the day's battles ended, compared with TimeAfterLastTick.
    /// </summary>
    private int _minutesForSummaryCounter;
    private bool _preBattleStarted;
    /// <summary>
    /// Enemy power captured in InitPreBattle, used as the baseline for the flee ratio in
    /// InitPartialBattle.
    /// </summary>
    private float _enemyPowerAtBattleStart;

    private BastionManager _bastionManager => StaticTagFinder.BastionManager;
    private UiBastionBattle _uiBattle => StaticTagFinder.BastionManager.UiBastionBattle;

    public BastionAttack CurrentAttackData { get; private set; }
    public BastionConsequenceCategory LastBastionConsequenceCategory { get; private set; }
    public void SetData(BastionInitData initData) => _initData = initData;

    /// <summary>
    /// Both handlers run on every in-game minute, and the battle and summary phases advance only
    /// through these calls.
    /// </summary>
    private void Start()
    {
        StaticTagFinder.CoreLoop.RegisterMinuteAction(TryInitBattle);
        StaticTagFinder.CoreLoop.RegisterMinuteAction(TryInitSummary);
    }

    public void ResetCurrentBattleData()
    {
        CurrentAttackData = null;
    }

    private void TryInitSummary()
    {
        // Example: with TimeAfterLastTick 3 the counter goes 0, 1, 2, 3 on successive minutes, and
        // the summary opens on the fourth minute after the flag is set; the counter is reset only
        // here.
        if (_waitingForSummary)
        {
            if (_minutesForSummaryCounter >= CurrentAttackData.TimeAfterLastTick)
            {
                MoveItemsToBeforeSendInventoryAndInitBattleSummary();
                _minutesForSummaryCounter = 0;
            }
            else _minutesForSummaryCounter++;
        }
    }

    private void MoveItemsToBeforeSendInventoryAndInitBattleSummary()
    {
        Debug.Log("[Bastion] Init today battles summary");

        // Items returned from battle go into the box's pre-send inventory, which is where the
        // BastionBox takes its next send from.
        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(
            startInventory: BattleReturnsInventory,
            targetInventory: StaticTagFinder.InteractiveObjectManager.BastionBox.BeforeSendInventory,
            characterAction: null,
            dropExcessItems: false);

        // The log gets every tick's result, while the summary window gets one merged result.
        StaticTagFinder.BastionManager.BastionLog.BattleResultsData.AddRange(_todayBattleResults);

        StaticTagFinder.WindowsManager.UiWindowDaySummary.Init(
            summaryType: DaySummaryType.Battle,
            battleResultData: GetMergedBastionTodayBattleResultsData());

        // Clearing the flag stops TryInitSummary from opening the summary again.
        _waitingForSummary = false;
    }

    private BastionBattleResultData GetMergedBastionTodayBattleResultsData()
    {
        // Requires at least one result; the newest one supplies the category, outcome, id, day,
        // hour and morale.
        var latestBattle = _todayBattleResults[_todayBattleResults.Count - 1];

        var mergedBattleResult = new BastionBattleResultData
        {
            BastionConsequenceCategory = latestBattle.BastionConsequenceCategory,
            BattleResult = latestBattle.BattleResult,
            BattleId = latestBattle.BattleId,
            Day = latestBattle.Day,
            Hour = latestBattle.Hour,
            CurrentMorale = latestBattle.CurrentMorale,
            ItemChanges = new List<BastionItemChange>()
        };

        // Numeric changes are summed and loss flags are OR'd across ticks; for example, ticks with
        // 2 and 3 dead defenders give 5.
        for (int i = 0; i < _todayBattleResults.Count; i++)
        {
            mergedBattleResult.DeadDefenders += _todayBattleResults[i].DeadDefenders;
            mergedBattleResult.WoundedDefenders += _todayBattleResults[i].WoundedDefenders;
            mergedBattleResult.FortificationsChange += _todayBattleResults[i].FortificationsChange;
            mergedBattleResult.ArmamentChange += _todayBattleResults[i].ArmamentChange;
            mergedBattleResult.MoraleChange += _todayBattleResults[i].MoraleChange;
            mergedBattleResult.VictuallingChange += _todayBattleResults[i].VictuallingChange;
            mergedBattleResult.AddToChangedBattleItems(_todayBattleResults[i].ItemChanges);

            if (_todayBattleResults[i].GameLostDueToMorale) mergedBattleResult.GameLostDueToMorale = true;
            if (_todayBattleResults[i].GameLostTooFewHealthySoldiers) mergedBattleResult.GameLostTooFewHealthySoldiers = true;
            if (_todayBattleResults[i].GameLostTooFewSoldiers) mergedBattleResult.GameLostTooFewSoldiers = true;
        }
        
        // The description index is chosen for the merged outcome, which is the last tick's result.
        mergedBattleResult.ResultDescriptionIndex = StaticTagFinder.BastionManager.GetFreeBattleSummaryDescriptionAndAddToUsed(mergedBattleResult.BattleResult);

        return mergedBattleResult;
    }

    private void TryInitBattle()
    {
        // Works in two phases: before the pre-battle it waits for the exact precomputed hour and
        // minute, and afterwards it resolves ticks as their hour arrives.
        if (_todayBattle)
        {
            int currentHour = Castle.Hour;
            int currentMinutes = Castle.Minute;

            if (!_preBattleStarted)
            {
                // The check needs an exact minute match, so a pre-battle time equal to the current
                // minute is caught by the immediate call in InitTodayBattle.
                if (_preBattleMinutes == currentMinutes 
                    && _preBattleHour == currentHour
                    && _battleTicks.Exists(x => x.Hour == GetNextBattleHour()))
                {
                    InitPreBattle(GetNextBattleHour());
                    _preBattleStarted = true;
                }
            }
            else if (_battleTicks.Exists(x => x.Hour == currentHour))
            {
                // A tick hour matches on every minute of that hour, so all ticks of the hour are
                // removed at once and resolved only once; with two ticks at one hour, only the
                // first found is fought.
                BattleTick tickToProcess = _battleTicks.Find(x => x.Hour == currentHour);
                _battleTicks.RemoveAll(x => x.Hour == currentHour);
                InitPartialBattle(tickToProcess);
            }
        }
    }

    private void InitPreBattle(int battleTickHour)
    {
        Debug.Log("[Bastion] First battle starting");
        BastionAttack firstAttackData = CurrentAttackData;
        // Only an attack whose bombardment id is -2 or higher is shown as the food variant; today's
        // attack is read, as TrebuchetAttack schedules its bombardment.
        bool isFoodAttack = firstAttackData != null && firstAttackData.Bombardment.BombardmentId >= -2;

        BattleAudioSource.Play();
        // Stored once per day here; every tick's flee check divides the current enemy power by
        // this value.
        _enemyPowerAtBattleStart = StaticTagFinder.BastionManager.CurrentData.CurrentEnemyPower;
        _uiBattle.SetBattleState(BattleState.FirstBattleStarted, null, false);
        // The screen darkens from now until the first tick's hour.
        _uiBattle.StartDarkeningAnimation(
            startBattleInGameMinutes: Castle.GetMinutesFromDayStartOnDay(),
            endBattleInGaneMinutes: Castle.GetMinutesFromDayStartOnDay(battleTickHour, 0));

        _uiBattle.SetBattleInfo(isFoodAttack ? BastionNotificationType.BattleHasStartedSiegeEngines : BastionNotificationType.BattleHasStarted);

        if (isFoodAttack) StaticTagFinder.TrebuchetAttack.SetHideButtonState(true);

        StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.BastionFirstBattle);

        // Shown only when exactly one battle summary exists and the next battle day is today.
        if (StaticTagFinder.BastionManager.BattleSummaryResults.Count == 1 && StaticTagFinder.BastionManager.CurrentData.NextBattleDay == Castle.Day)
        {
            StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.SecondBattle);
        }

        var bastion = StaticTagFinder.BastionManager;
        if (bastion.TrebuchetUnlocked && StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithId(111) > 0) //trebuchet is unlocked on bastion and commander left trebuchet amunition in inventory
        {
            StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.TrebuchetBattle);
        }

        OnBattleStarted?.Invoke();
    }

    private void InitPartialBattle(BattleTick battleTick)
    {
        // TryInitBattle has already removed this tick, so an empty list means this is the day's
        // final tick.
        bool lastTick = _battleTicks.Count == 0;
        
        _uiBattle.ResetDarkeningAnimation();

        float ourPointsBeforeBattle = _currentData.GetDefenseValue();
        float enemyPointsBeforeBattle = _currentData.CurrentEnemyPower;
        
        Debug.Log($"[Bastion] Battle tick finished. Final battle: {lastTick}");

        // StartBattle compares the defense value with the enemy power to pick the consequence
        // entry, and ResolveConsequences turns that entry into this tick's result record.
        BastionBattleConsequencesData consequences = StartBattle(_currentData, enemyPointsBeforeBattle);
        LastBastionConsequenceCategory = PickFreeCategoryAndRemoveResultFromList(battleTick);
        Debug.Log($"[Bastion] Consequence category:" + LastBastionConsequenceCategory);

        BastionBattleResultData bastionBattleResultData = _bastionManager.ResolveConsequences(
            consequences: consequences,
            consequencesCategory: LastBastionConsequenceCategory,
            isFinalTodayBattle: lastTick);

        // The attack id and category are written into the record here, after ResolveConsequences
        // returns.
        bastionBattleResultData.BattleId = CurrentAttackData.Id;
        bastionBattleResultData.BastionConsequenceCategory = LastBastionConsequenceCategory;
        _todayBattleResults.Add(bastionBattleResultData);

        float currentAttackPower = _currentData.CurrentEnemyPower;
        float enemyPowerLossPercentag = StaticTagFinder.BastionManager.InitData.EnemyStrengthPercentLoss / 100f;
        float enemyPowerStrengthTreshold = StaticTagFinder.BastionManager.InitData.EnemyStrengthValueTreshold;

        // The enemy flees when the remaining power is at or below the fixed threshold, or when its
        // ratio to the start power is at or below the loss fraction. Example: start 200, now 50
        // and a 25 percent loss give 50 / 200 = 0.25, so the enemy flees.
        bastionBattleResultData.EnemyFled = currentAttackPower <= enemyPowerStrengthTreshold ||
                                  currentAttackPower / _enemyPowerAtBattleStart <= enemyPowerLossPercentag;

        if (bastionBattleResultData.EnemyFled)
        {
            // This morale change happens before IsBastionLost is queried below.
            _currentData.ChangeMorale(StaticTagFinder.BastionManager.InitData.MoraleChange);

            if (bastionBattleResultData.BattleResult == BastionBattleConsequenceType.BigVictory)
            {
                // A big victory that makes the enemy flee also sets the next attack's extra
                // strength from the init data.
                _bastionManager.NextAttackAdditionalStrength = _initData.NextBattleModifier;
            }

            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_ENEMY_FLEE);
        }

        bool isBastionLost = _bastionManager.IsBastionLost(out bool gameLostTooFewHealthySoldiers, out bool gameLostDueToMorale, out bool gameLostTooFewSoldiers);

        if (bastionBattleResultData.EnemyFled)
        {
            // RemoveEndBattleItems is called only when ticks would still remain. Clearing the list
            // then skips those ticks, so the day ends at this tick.
            if (!lastTick)
            {
                _bastionManager.RemoveEndBattleItems(consequences, bastionBattleResultData);
            }

            _battleTicks.Clear();
        }

        // A lost bastion takes priority: the loss flags are written into the result, and the day
        // then ends like a normal finish.
        if (isBastionLost)
        {
            bastionBattleResultData.GameLostTooFewHealthySoldiers = gameLostTooFewHealthySoldiers;
            bastionBattleResultData.GameLostDueToMorale = gameLostDueToMorale;
            bastionBattleResultData.GameLostTooFewSoldiers = gameLostTooFewSoldiers;
            
            _waitingForSummary = true;
            _todayBattle = false;
            
            _uiBattle.SetBattleState(BattleState.AllBattlesFinished, bastionBattleResultData, true);
            CallOnAllDayBattlesFinished();
        }
        else if (lastTick || bastionBattleResultData.EnemyFled)
        {
            _waitingForSummary = true;
            _todayBattle = false;

            _uiBattle.SetBattleState(BattleState.AllBattlesFinished, bastionBattleResultData, true);
            CallOnAllDayBattlesFinished();
        }
        else
        {
            // The day continues and the darkening runs to the next tick hour, which has to be
            // later than the current hour.
            _uiBattle.SetBattleState(BattleState.OngoingBattle, bastionBattleResultData, true);
            _uiBattle.StartDarkeningAnimation(
                startBattleInGameMinutes: Castle.GetMinutesFromDayStartOnDay(),
                endBattleInGaneMinutes: Castle.GetMinutesFromDayStartOnDay(GetNextBattleHour(), 0));
        }

        StaticTagFinder.TodoManager.TryActivateBastionCategoryTasks();
        StaticTagFinder.TodoManager.TryActivateBastionStatusTasks();

        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.NotificationClips[9]);

        Debug.Log($"[Bastion] " +
                          $"Our points: {ourPointsBeforeBattle} -> {_currentData.GetDefenseValue()} " +
                          $"Enemy points: {enemyPointsBeforeBattle} -> {_currentData.CurrentEnemyPower} " +
                          $"Battle category: {bastionBattleResultData.BastionConsequenceCategory} " +
                          $"Result: {bastionBattleResultData.BattleResult}");
    }

    private void CallOnAllDayBattlesFinished()
    {
        OnBattleFinished?.Invoke();
    }

    /// <summary>
    /// Returns the smallest remaining tick hour later than Castle.Hour. First throws
    /// InvalidOperationException when there is none, so callers need a later tick to exist.
    /// </summary>
    private int GetNextBattleHour()
    {
        List<int> orderedHours = new List<int>();

        for (int i = 0; i < _battleTicks.Count; i++)
        {
            orderedHours.Add(_battleTicks[i].Hour);
        }

        orderedHours = orderedHours.OrderBy(x => x).ToList();

        return orderedHours.First(x => x > Castle.Hour);
    }

    /// <summary>
    /// Resets the per-day state and copies the attack's ticks, so removing processed ticks never
    /// touches the attack data itself.
    /// </summary>
    public void InitTodayBattle(BastionData currentData, BastionAttack attackData)
    {
        _todayBattleResults.Clear();
        _waitingForSummary = false;
        _preBattleStarted = false;
        _todayBattle = true;
        _currentData = currentData;
        CurrentAttackData = attackData;
        _battleTicks = new List<BattleTick>();
        for (int i = 0; i < attackData.BattleTicks.Count; i++)
        {
            _battleTicks.Add(new BattleTick(CurrentAttackData.BattleTicks[i]));
        }

        SetCategoriesToPickFrom();

        // Needs _battleTicks and CurrentAttackData set above, because it reads the first tick hour
        // and the lead time.
        SetPreBattleHourAndMinutes();
        _uiBattle.SetBattleState(BattleState.IncomingFirstBattle, null, false);
        TryInitBattle();
        StaticTagFinder.TrebuchetAttack.TryInitTrebuchetAttackOnBastionBattle(CurrentAttackData);
    }

    private void SetPreBattleHourAndMinutes()
    {
        // Example: with DayStartHour 6, MinutesInHour 60, a first-tick value of 480 and
        // TimeBeforeFirstTick 30, the total is 360 + 480 - 30 = 810 minutes before it is split
        // into hour and minute.
        int firstBattleHourAsMinutes = Castle.GetMinutesFromDayStartOnDay(GetNextBattleHour(), 0);
        int preBattleTimeInMinutes = OtherConstants.DayStartHour * Castle.MinutesInHour + firstBattleHourAsMinutes - CurrentAttackData.TimeBeforeFirstTick;
        Castle.GetMinuteAndHourFromMinutes(preBattleTimeInMinutes, out _preBattleHour, out _preBattleMinutes);
        
        Debug.Log($"[Bastion] First battle will start at {_preBattleHour}:{_preBattleMinutes}");
    }

    /// <summary>
    /// Ends the day's battle without a summary. Remaining ticks stay in the list but are ignored
    /// because _todayBattle is false.
    /// </summary>
    public void BlockBattleToday()
    {
        _todayBattleResults.Clear();
        LastBastionConsequenceCategory = BastionConsequenceCategory.None;
        _uiBattle.SetBattleState(BattleState.None, null, true);
        _todayBattle = false;
        _waitingForSummary = false;
        _preBattleStarted = false;
    }

    /// <summary>
    /// Picks the outcome from the defense value against attackValue and returns the matching
    /// consequence entry, or null when the table has none.
    /// </summary>
    public BastionBattleConsequencesData StartBattle(BastionData currentData, float attackValue)
    {
        float defenseValue = _currentData.GetDefenseValue();

        Debug.Log($"[Bastion] Battle: your defense points: {defenseValue}");

        BastionBattleConsequenceType battleResult = GetBattleResult(defenseValue, attackValue);

        Debug.Log($"[Bastion] Battle result: {battleResult}");

        return GetConsequencesBasedOnResult(battleResult);
    }

    /// <summary>
    /// A difference at or above BigVictoryThreshold is a big victory, from 0 up to it a small
    /// victory, below BigLossThreshold a big loss, and anything else a small loss. With thresholds
    /// 20 and -15: 30 is a big victory, 5 a small victory, -20 a big loss and -10 a small loss.
    /// </summary>
    private BastionBattleConsequenceType GetBattleResult(float defenseValue, float attackValue)
    {
        float pointsDif = defenseValue - attackValue;

        if (pointsDif >= _initData.BigVictoryThreshold)
        {
            return BastionBattleConsequenceType.BigVictory;
        }
        else if (pointsDif >= 0 && pointsDif < _initData.BigVictoryThreshold)
        {
            return BastionBattleConsequenceType.SmallVictory;
        }
        else if (pointsDif < _initData.BigLossThreshold)
        {
            return BastionBattleConsequenceType.BigLoss;
        }
        else
        {
            return BastionBattleConsequenceType.SmallLoss;
        }
    }

    private BastionBattleConsequencesData GetConsequencesBasedOnResult(BastionBattleConsequenceType result)
    {
        // The first entry with the matching result wins, so later duplicates are never used.
        for (int i = 0; i < _initData.BattleConsequences.Count; i++)
        {
            BastionBattleConsequencesData consData = _initData.BattleConsequences[i];

            if (consData.BattleResult == result)
            {
                return consData;
            }
        }

        return null;
    }

    public void InitUiBattleDarkenAnimationWithDelay(float delay) => StartCoroutine(DarkenAnimationWithDelayCoroutine(delay));

    /// <summary>
    /// WaitForSeconds uses scaled time, so this delay stretches or stops with Time.timeScale,
    /// unlike the realtime waits below.
    /// </summary>
    private IEnumerator DarkenAnimationWithDelayCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        _uiBattle.ResumeDarkeningAnimation();
    }

    public void SetPointsTextWithDelay(float delay, TextMeshProUGUI textUGUI, string text) => StartCoroutine(SetTextCoroutine(delay, textUGUI, text));

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the text changes even when the time scale
    /// is 0.
    /// </summary>
    private IEnumerator SetTextCoroutine(float delay, TextMeshProUGUI textUGUI, string text)
    {
        yield return new WaitForSecondsRealtime(delay);

        textUGUI.text = text;
    }

    public void HideAdditionalPointsWithDelay(float delay, TextMeshProUGUI additionalPointsText) => StartCoroutine(DelayAdditionalPointsHideCoroutine(delay, additionalPointsText));

    private IEnumerator DelayAdditionalPointsHideCoroutine(float delay, TextMeshProUGUI textUGUI)
    {
        yield return new WaitForSecondsRealtime(delay);

        textUGUI.gameObject.SetActive(false);
    }

    public void InitBastionNotificationWithDelay(BastionNotificationType notificationType, float delay) => StartCoroutine(SetBastionNotificationWithDelay(notificationType, delay));

    /// <summary>
    /// Uses scaled time, like the darkening delay.
    /// </summary>
    public IEnumerator SetBastionNotificationWithDelay(BastionNotificationType notificationType, float delay)
    {
        yield return new WaitForSeconds(delay);

        _uiBattle.SetBattleInfo(notificationType);
    }

    public void InitChangeNotificationTextAndSoundWithDelay(BastionNotificationData data, float delay) => StartCoroutine(SetBastionNotificationCoroutine(data, delay));

    private IEnumerator SetBastionNotificationCoroutine(BastionNotificationData data, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // The tag is translated when shown, and a sound plays only when the data has a clip.
        _uiBattle.NotificationText.text = LanguageManager.Translate(data.TextTag);
        _uiBattle.NotificationImage.sprite = data.Icon;

        if (data.AudioClip != null)
        {
            StaticTagFinder.AudioController.PlayInterfaceSound(data.AudioClip);
        }
    }

    /// <summary>
    /// Unknown ids get a fresh empty list that is not stored. Known ids return the stored list
    /// itself, so changes the caller makes alter the tally.
    /// </summary>
    public List<ItemInfo> GetItemsSinceTaskActivated(int taskId)
    {
        if (!_sentItemsSinceTaskActivated.ContainsKey(taskId))
        {
            return new List<ItemInfo>();
        }
        return _sentItemsSinceTaskActivated[taskId];
    }

    /// <summary>
    /// Only clears the list and keeps the key.
    /// </summary>
    public void OnTaskDeactivated(TodoElement task)
    {
        if (task != null && _sentItemsSinceTaskActivated.ContainsKey(task.Id))
        {
            _sentItemsSinceTaskActivated[task.Id].Clear();
        }
    }

    /// <summary>
    /// After a deactivation the key already exists with a cleared list, so counting restarts from
    /// zero.
    /// </summary>
    public void OnTaskActivated(TodoElement task)
    {
        if (task != null && _sentItemsSinceTaskActivated.ContainsKey(task.Id) == false)
        {
            _sentItemsSinceTaskActivated.Add(task.Id, new List<ItemInfo>());
        }
    }

    /// <summary>
    /// Adds each sent stack to every active task, summing amounts by item id; a task not seen
    /// before gets a new list, and a new id stores a copy of the given ItemInfo, so each task
    /// counts its own amount.
    /// </summary>
    public void AddItemsSentSinceToAllActivatedTasks(List<ItemInfo> items)
    {
        List<int> activeTasksIds = StaticTagFinder.TodoManager.GetAllActiveTasksIds();

        for (int i = 0; i < activeTasksIds.Count; i++)
        {
            for (int j = 0; j < items.Count; j++)
            {
                if (!_sentItemsSinceTaskActivated.ContainsKey(activeTasksIds[i]))
                {
                    _sentItemsSinceTaskActivated.Add(activeTasksIds[i], new List<ItemInfo>());
                }

                ItemInfo itemAlreadyDelivered = _sentItemsSinceTaskActivated[activeTasksIds[i]].Find(x => x.Id == items[j].Id);

                if (itemAlreadyDelivered != null)
                {
                    itemAlreadyDelivered.Amount += items[j].Amount;
                }
                else
                {
                    _sentItemsSinceTaskActivated[activeTasksIds[i]].Add(new ItemInfo(items[j]));
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the random pool with up to three categories, leaving out any the attack excludes.
    /// </summary>
    private void SetCategoriesToPickFrom()
    {
        _categoriesToPick.Clear();

        if (CurrentAttackData.ExcludeArmamentFromRandomBattleTick == false) _categoriesToPick.Add(BastionConsequenceCategory.Armament);
        if (CurrentAttackData.ExcludeDefendersFromRandomBattleTick == false) _categoriesToPick.Add(BastionConsequenceCategory.Defenders);
        if (CurrentAttackData.ExcludeFortificationsFromRandomBattleTick == false) _categoriesToPick.Add(BastionConsequenceCategory.Fortifications);
    }

    /// <summary>
    /// Random ticks draw without replacement: with all three categories, three random ticks give
    /// three different categories and a fourth refills the pool. A fixed-category tick also takes
    /// its category out of the pool, so the next random ticks avoid it.
    /// </summary>
    private BastionConsequenceCategory PickFreeCategoryAndRemoveResultFromList(BattleTick tick)
    {
        if (tick.AttackCategory == BastionConsequenceCategory.Random)
        {
            if (_categoriesToPick.Count == 0)
            {
                SetCategoriesToPickFrom();

                if (_categoriesToPick.Count == 0)
                {
                    Debug.LogError("[Bastion] Can't pick any bastion tick consequence category!");
                    // When every category is excluded, the pool stays empty and Fortifications is
                    // returned after an error log.
                    return BastionConsequenceCategory.Fortifications;
                }
            }

            BastionConsequenceCategory randomCategory = _categoriesToPick.GetRandomObject();
            _categoriesToPick.Remove(randomCategory);
            return randomCategory;
        }
        else
        {
            BastionConsequenceCategory strongHitCategory = tick.AttackCategory;

            if (_categoriesToPick.Contains(strongHitCategory))
            {
                _categoriesToPick.Remove(strongHitCategory);
            }

            return strongHitCategory;
        }
    }
}
