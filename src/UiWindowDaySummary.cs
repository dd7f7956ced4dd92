/*
 * Drives the end-of-day summary window, which shows one of six panels: calm, alert raised,
 * character died, scavenge kill, incoming battle, or a battle result. A battle result can be fresh
 * (Battle) or browsed from the stored history (BattleHistory). Init is the single entry point: it
 * switches panels, runs the mode's side effects on the bastion, trebuchet and text-event systems,
 * fills texts and counters, then opens the window. Fresh battles are appended to
 * BastionManager.BattleSummaryResults, and the history arrows page through that list by day.
 * StartNewDayClick then either ends the game, continues after the battle, or starts the next day.
 */
using Elvivia.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiWindowDaySummary : UiBaseWindow
{
    [Header("Summary panels")]
    public GameObject CalmPanelHolder;

    public GameObject BattlePanelHolder;
    public GameObject IncomingBattlePanelHolder;
    public GameObject AlertLevelRaisedPanelHolder;
    public GameObject CharacterDiedPanelHolder;
    public GameObject ScavengeKillPanelHolder;

    public UiDemo FinishDemoPanel;

    public Button StartNewDayButton;

    public Sprite BigVictorySprite;
    public Sprite SmallVictorySprite;
    public Sprite SmallDefeatSprite;
    public Sprite BigDefeatSprite;
    public Sprite DeadSoldiersDefeatSprite;
    public Sprite TooManyLosesDeafetSprite;

    public Image BattleResultImage;
    public GameObject[] StartNewDayButtonObjects;

    public Button NextBattleButton;
    public Button PreviousBattleButton;
    public Button CloseWindowButton;

    public TextMeshProUGUI IncomingBattleSummaryHeaderText;
    public TextMeshProUGUI IncomingBattleSummaryDescriptionText;
    public TextMeshProUGUI CalmSummaryHeaderText;
    public TextMeshProUGUI CalmSummaryDescriptionText;
    public TextMeshProUGUI[] UiStartNewDayButtonTexts;
    public TextMeshProUGUI AlertLevelSummaryHeaderText;
    public TextMeshProUGUI AlertLevelSummaryDescriptionText;
    public TextMeshProUGUI CharacterDiedSummaryHeaderText;
    public TextMeshProUGUI CharacterDiedSummaryDescriptionText;
    public TextMeshProUGUI ScavengeKillSummaryHeaderText;
    public TextMeshProUGUI ScavengeKillSummaryDescriptionText;

    public TextMeshProUGUI BattleSummaryDestroyedItemsHeaderText;
    public TextMeshProUGUI BattleSummaryDescriptionText;
    public TextMeshProUGUI BattleSummaryHeaderText;
    public Transform BattleCountersHolder;
    public UiBattleSummaryCounter UiBattleSummaryCounterPrefab;
    /// <summary>
    /// Both of these are set only by InitBattleSummary, including from history views. They keep
    /// those values through later non-battle summaries, and StartNewDayClick reads them in every
    /// mode.
    /// </summary>
    private bool _gameLostInBastion = false;
    private BastionBattleResultData _lastResultData;

    public Transform ItemsHolder;
    public UiBastionDetailsItem UiBastionDetailsItemPrefab;

    /// <summary>
    /// Set by every Init call; OnEnterPressed, the close and open hooks, the arrows and
    /// StartNewDayClick all branch on it.
    /// </summary>
    private DaySummaryType _summaryType;

    public TextMeshProUGUI BattleLogText;

    public UiBattleLog UiBattleLogPrefab;
    public RectTransform BattleLogsHolder;

    /// <summary>
    /// Day of the battle shown in history mode; the arrow handlers find the current entry in
    /// BattleSummaryResults by matching this day.
    /// </summary>
    private int _battleDay;
    /// <summary>
    /// Holds -1 except after a fresh Battle init, so only that mode looks up a node to
    /// auto-activate after the battle.
    /// </summary>
    private int _battleId;

    /// <summary>
    /// Pooled UI rows: counters and logs are reused between Init calls, while items are destroyed
    /// and rebuilt each time.
    /// </summary>
    private List<UiBattleSummaryCounter> _uiCounters = new List<UiBattleSummaryCounter>();
    private List<UiBastionDetailsItem> _uiItems = new List<UiBastionDetailsItem>();
    private List<UiBattleLog> _uiLogs = new List<UiBattleLog>();

    void Awake()
    {
        // Fixed texts are translated once here; the calm description is set in Init instead
        // because it depends on whether the bastion is unlocked at that moment.
        BattleLogText.text = LanguageManager.Translate("GuiSummaryBattleLog");
        CalmSummaryHeaderText.text = LanguageManager.Translate("GuiSummaryNightWasCalmHeader");
        BattleSummaryDestroyedItemsHeaderText.text = LanguageManager.Translate("GuiSummaryBattleEquipmentDamaged");
        IncomingBattleSummaryHeaderText.text = LanguageManager.Translate("GuiSummaryIncomingBattleHeader");
        IncomingBattleSummaryDescriptionText.text = LanguageManager.Translate("GuiSummaryIncomingBattleDescription");

        AlertLevelSummaryHeaderText.text = LanguageManager.Translate("GuiSummaryIncreasedAlertHeader");
        AlertLevelSummaryDescriptionText.text = LanguageManager.Translate("GuiSummaryIncreasedAlert");
        ScavengeKillSummaryHeaderText.text = LanguageManager.Translate("GuiSummaryMaximumAlertHeader");
        ScavengeKillSummaryDescriptionText.text = LanguageManager.Translate("GuiSummaryMaximumAlert");
    }

    public override bool OnEnterPressed()
    {
        // History mode has no new-day button, so Enter does nothing there; the method still
        // returns true in every mode.
        if (_summaryType != DaySummaryType.BattleHistory)
        {
            StartNewDayButton.onClick.Invoke();
        }
        return true;
    }

	public void InitWindowAsBattleHistory()
	{
        // Opens on the most recent stored battle; BattleSummaryResults must not be empty, since
        // Enumerable.Last throws on an empty sequence.
        Init(DaySummaryType.BattleHistory, StaticTagFinder.BastionManager.BattleSummaryResults.Last(), true);
	}

	public void Init(DaySummaryType summaryType, BastionBattleResultData battleResultData = null, bool skipTextEvent = false)
    {
        // Reset before the mode switch so a previous Battle id cannot leak into StartNewDayClick
        // for another mode.
        _battleId = -1;

        _summaryType = summaryType;

        // Only the history view gets a close button; the other modes leave through the new-day or
        // continue button.
        CloseWindowButton.gameObject.SetActive(_summaryType == DaySummaryType.BattleHistory);

        CalmPanelHolder.SetActive(summaryType == DaySummaryType.Calm);
        AlertLevelRaisedPanelHolder.SetActive(summaryType == DaySummaryType.AlertLevelRaised);
        CharacterDiedPanelHolder.SetActive(summaryType == DaySummaryType.CharacterDied);
        ScavengeKillPanelHolder.SetActive(summaryType == DaySummaryType.ScavengeKill);
        // Fresh and history battles share one panel, and differ only in which side effects run
        // below.
        BattlePanelHolder.SetActive(summaryType == DaySummaryType.Battle || summaryType == DaySummaryType.BattleHistory);
        IncomingBattlePanelHolder.SetActive(summaryType == DaySummaryType.IncomingBattle);

        CalmSummaryDescriptionText.text = BastionManager.IsBastionUnlocked ?
            LanguageManager.Translate("GuiSummaryNightWasCalmDescription") :
            LanguageManager.Translate("GuiSummaryNightWasCalmDescriptionBastionLocked");

        if (summaryType == DaySummaryType.CharacterDied)
        {
            SetCharacterDiedSummaryText();
        }

        if (summaryType == DaySummaryType.Battle)
		{
            // Fresh battle: battleResultData must be non-null here. The calls after this reset the
            // battle scene state, fill the panel from the live NotificationsData, record
            // achievements and end-game notes, and set the next day's attack from this result.
            // Current battle data is reset only at the end, after every consumer has read the
            // result.
            _battleId = battleResultData.BattleId;

            StaticTagFinder.BastionManager.CurrentData.ResetScoutingLevel();

            StaticTagFinder.BastionManager.UiBastionBattle.SetBattleState(BattleState.None);
            StaticTagFinder.BastionManager.BattleSimulator.BattleAudioSource.Stop();

            StaticTagFinder.BastionManager.UiBastionBattle.ResetAnimationValues();

            InitBattleSummary(battleResultData);
            SetBattleImage(battleResultData);

            SetBattleLogs(StaticTagFinder.BastionManager.NotificationsData);

            TryAddAchievment(battleResultData);

            TryAddGameSummaryNote(battleResultData);

            StaticTagFinder.TodoManager.TryActivateBastionBattleFinishedTasks();

            StaticTagFinder.TrebuchetAttack.SetHideButtonState(false);

            StaticTagFinder.TrebuchetAttack.DestroyAllArrowsOnBattleEnded();
            StaticTagFinder.TrebuchetAttack.BreakCastleHidingOnBattleFinished();

            StaticTagFinder.BastionManager.CurrentData.SetNextDayAttack(battleResultData.BattleResult);

            StaticTagFinder.BastionManager.BattleSimulator.ResetCurrentBattleData();
        }
		else if (summaryType == DaySummaryType.BattleHistory)
		{
            // History browsing runs no game-state side effects; logs come from the per-day
            // notification history keyed by the battle's day.
            _battleDay = battleResultData.Day;

            InitBattleSummary(battleResultData);
		    SetBattleImage(battleResultData);

		    SetBattleLogs(StaticTagFinder.BastionManager.BastionNotificationsHistory[_battleDay]);
		}
        else
        {
            // After a battle day, any non-battle summary applies the next attack's
            // AddBastionStrength as enemy power and zeroes the extra strength carried for it.
            // Nothing changes when GetNextAttack returns null.
            if (StaticTagFinder.BastionManager.WasBattleLastDay())
            {
                BastionAttack nextEnemyPowerState = StaticTagFinder.BastionManager.InitData.GetNextAttack();
                if (nextEnemyPowerState != null)
                {
                    StaticTagFinder.BastionManager.CurrentData.SetEnemyPower(nextEnemyPowerState.AddBastionStrength);
                    StaticTagFinder.BastionManager.NextAttackAdditionalStrength = 0;

                    StaticTagFinder.TrebuchetAttack.SetEnemyPowerStateAtDayStart();
                }
            }

            // The first root node whose AutoactivateDay equals today gets its text event started
            // with the selected character. Only when no node matches is the generic
            // day-after-battle event tried. skipTextEvent suppresses both paths.
            int dailyCreatedNodeIndex = StaticTagFinder.RootNodeManager.RootNodes.FindIndex(x => x.AutoactivateDay == Castle.Day);
            if (dailyCreatedNodeIndex != -1 && !skipTextEvent)
            {
                StaticTagFinder.RootNodeManager.RootNodes[dailyCreatedNodeIndex].InitTextEventWithCharacter(
                    new List<Character>() { StaticTagFinder.UnitsManager.SelectedCharacter});
            }

            if (dailyCreatedNodeIndex == -1 && !skipTextEvent)
            {
                StaticTagFinder.RootNodeManager.TryActivateTextEventDayAfterBattle();
            }

        }

        // These three run in every mode; the button text and arrows depend on _summaryType, which
        // was set above.
        SetNewDayButtonObjects();

        SetBattleHistoryArrows();

        SetButtonTexts(summaryType);

        OpenWindow();
    }

    private void SetCharacterDiedSummaryText()
    {
        // Both translations use "#" as a placeholder for the dead character's translated name,
        // taken from ScavengeManager.LastDeadCharacter.
        string headerText = LanguageManager.Translate("GuiSummaryCharacterKilledHeader");
        string characterTag = LanguageManager.Translate(StaticTagFinder.ScavengeManager.LastDeadCharacter.NameTag);
        CharacterDiedSummaryHeaderText.text = headerText.Replace("#", characterTag);
        
        string descriptionText = LanguageManager.Translate("GuiSummaryCharacterKilled");
        CharacterDiedSummaryDescriptionText.text = descriptionText.Replace("#", characterTag);
    }

    private void SetNewDayButtonObjects()
    {
        bool isBattleHistory = _summaryType == DaySummaryType.BattleHistory;

        for (int i = 0; i < StartNewDayButtonObjects.Length; i++)
        {
            StartNewDayButtonObjects[i].SetActive(!isBattleHistory);
        }
    }

    private void TryAddAchievment(BastionBattleResultData battleResultData)
    {
        // Both conditions must hold: a BigVictory in the one battle whose id equals
        // AchievmentConstants.BattleBigSuccessId.
        if (battleResultData.BattleResult == BastionBattleConsequenceType.BigVictory && battleResultData.BattleId == AchievmentConstants.BattleBigSuccessId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_VICTORY_LARGE);
        }
    }

    /// <summary>
    /// Called only for fresh battles, so paging through history never adds duplicate notes.
    /// </summary>
    private void TryAddGameSummaryNote(BastionBattleResultData battleResultData)
    {
        if (UiManager.Instance != null && battleResultData != null)
        {
            EndGameNoteData resultNote = null;

            // The result note follows a fixed priority: BigVictory, then BigLoss, then EnemyFled.
            // At most one is added, and other outcomes add none.
            if (battleResultData.BattleResult == BastionBattleConsequenceType.BigVictory)
            {
                resultNote = new EndGameNoteData
                {
                    TextTag = "EndGameSummary_BattleResult_BigVictory",
                    ImageName = "GUI_Sketch_Intro2"
                };
            }
            else if (battleResultData.BattleResult == BastionBattleConsequenceType.BigLoss)
            {
                resultNote = new EndGameNoteData
                {
                    TextTag = "EndGameSummary_BattleResult_BigDefeat",
                    ImageName = "GUI_Sketch_Intro3b"
                };
            }
            else if (battleResultData.EnemyFled)
            {
                resultNote = new EndGameNoteData
                {
                    TextTag = "EndGameSummary_BattleResult_EnemyEscaped",
                    ImageName = "GUI_Sketch_Intro2"
                };
            }

            if (resultNote != null)
            {
                UiManager.Instance.UiEndGame.AddEndGameNote(resultNote);
            }

            // This check is independent of the result note. For example, with
            // LosesToMakeSummaryEntrance = 5, a BigLoss with 6 dead defenders adds two notes.
            if (battleResultData.DeadDefenders >= StaticTagFinder.BastionManager.InitData.LosesToMakeSummaryEntrance)
            {
                EndGameNoteData manyDeadNote = new EndGameNoteData
                {
                    TextTag = "EndGameSummary_BattleResult_ManyDefendersKilled",
                    ImageName = "GUI_Sketch_ManyDefendersKilled"
                };
                UiManager.Instance.UiEndGame.AddEndGameNote(manyDeadNote);
            }
        }
    }

    private void SetBattleLogs(List<BastionNotificationData> notifications)
    {
        // Every pooled row is hidden first, then rows are reused by index and new ones
        // instantiated only past the pool size. For example, 3 pooled rows and 5 notifications
        // reuse rows 0–2 and create 2 more. With 2 notifications, row 2 stays hidden.
        for (int i = 0; i < _uiLogs.Count; i++)
        {
            _uiLogs[i].gameObject.SetActive(false);
        }

        int uiLogsCount = _uiLogs.Count;
        for (int i = 0; i < notifications.Count; i++)
        {
            BastionNotificationData data = notifications[i];
            UiBattleLog uiLog = null;
            if (i >= uiLogsCount)
            {
                uiLog = Instantiate(UiBattleLogPrefab, BattleLogsHolder);
                uiLog.Init(LanguageManager.Translate(data.TextTag), data.Icon);

                _uiLogs.Add(uiLog);
            }
            else
            {
                uiLog = _uiLogs[i];
                uiLog.gameObject.SetActive(true);
                uiLog.Init(LanguageManager.Translate(data.TextTag), data.Icon);
            }
        }
    }

    private void SetButtonTexts(DaySummaryType summaryType)
    {
        // Battle modes say "continue"; every other mode offers to start a new day. The same text
        // goes to every label in UiStartNewDayButtonTexts.
        string buttonText = (summaryType == DaySummaryType.Battle || summaryType == DaySummaryType.BattleHistory) ?
            LanguageManager.Translate("GuiContinue") :
            LanguageManager.Translate("GuiSummaryStartNewDay");
        for (int i = 0; i < UiStartNewDayButtonTexts.Length; i++)
        {
            UiStartNewDayButtonTexts[i].text = buttonText;
        }
    }

    private void SetBattleImage(BastionBattleResultData battleResultData)
    {
        // A lost game picks its sprite from the end-game reason rather than from BattleResult.
        // Otherwise each of the four results maps to its own sprite.
        if (battleResultData.GameLost)
        {
            EndGameReason reaason = GetEndGameReason(battleResultData);

            if (reaason == EndGameReason.LoseSoldiersDied)
            {
                BattleResultImage.sprite = DeadSoldiersDefeatSprite;
            }
            else if (reaason == EndGameReason.LoseBastionLossPoints)
            {
                BattleResultImage.sprite = TooManyLosesDeafetSprite;
            }
            else
            {
                Debug.LogError("Wrong lose game reason: " + reaason);
                BattleResultImage.sprite = TooManyLosesDeafetSprite;
            }
        }
        else
        {
            switch (battleResultData.BattleResult)
            {
                case BastionBattleConsequenceType.BigVictory:
                    BattleResultImage.sprite = BigVictorySprite;
                    break;
                case BastionBattleConsequenceType.SmallVictory:
                    BattleResultImage.sprite = SmallVictorySprite;
                    break;
                case BastionBattleConsequenceType.SmallLoss:
                    BattleResultImage.sprite = SmallDefeatSprite;
                    break;
                case BastionBattleConsequenceType.BigLoss:
                    BattleResultImage.sprite = BigDefeatSprite;
                    break;
            }
        }
    }

	public void SetBattleHistoryArrows()
	{
		if(_summaryType == DaySummaryType.BattleHistory)
		{
            // Looks up the entry by day, so it depends on each day appearing at most once in
            // BattleSummaryResults. Index 0 hides the previous arrow and the last index hides the
            // next arrow; a single entry hides both.
            BastionBattleResultData currentBattle = StaticTagFinder.BastionManager.BattleSummaryResults.Find(x => x.Day == _battleDay);
			int index = StaticTagFinder.BastionManager.BattleSummaryResults.IndexOf(currentBattle);

            bool isFirstBattle = index == 0;
            bool isLastBattle = index == StaticTagFinder.BastionManager.BattleSummaryResults.Count - 1;

            NextBattleButton.gameObject.SetActive(!isLastBattle);
            PreviousBattleButton.gameObject.SetActive(!isFirstBattle);
        }
		else
		{
            NextBattleButton.gameObject.SetActive(false);
            PreviousBattleButton.gameObject.SetActive(false);
        }
	}

	public void NextBattleClick()
	{
        BastionBattleResultData currentBattle = StaticTagFinder.BastionManager.BattleSummaryResults.Find(x => x.Day == _battleDay);
        int index = StaticTagFinder.BastionManager.BattleSummaryResults.IndexOf(currentBattle);

        // No bounds check here: this relies on SetBattleHistoryArrows hiding the next arrow on the
        // last entry. PreviousBattleClick relies on it the same way for the first entry.
        BastionBattleResultData nextBattle = StaticTagFinder.BastionManager.BattleSummaryResults[index + 1];
        Init(DaySummaryType.BattleHistory, nextBattle, true);
    }

    public void PreviousBattleClick()
    {
        BastionBattleResultData currentBattle = StaticTagFinder.BastionManager.BattleSummaryResults.Find(x => x.Day == _battleDay);
        int index = StaticTagFinder.BastionManager.BattleSummaryResults.IndexOf(currentBattle);

        BastionBattleResultData previousBattle = StaticTagFinder.BastionManager.BattleSummaryResults[index - 1];
        Init(DaySummaryType.BattleHistory, previousBattle, true);
    }

    public void CloseWindowClick()
    {
        CloseWindow();
    }

    public void StartNewDayClick()
    {
        // A fresh battle ends in one of two ways: a lost battle ends the game, while a won or
        // survived battle returns to play and may start the text event tied to this battle id.
        // NotificationsData is not cleared on this path.
        if (_summaryType == DaySummaryType.Battle)
        {
            if (_gameLostInBastion)
            {
                int battleId = _lastResultData.BattleId;
                BastionAttack lastAttack = StaticTagFinder.BastionManager.InitData.Attacks.Find(x => x.Id == battleId);
                bool isLastBattle = false;
                // isLastBattle is true only when an attack with this battle id exists and it is
                // the final entry of InitData.Attacks.
                if (lastAttack != null && StaticTagFinder.BastionManager.InitData.Attacks[StaticTagFinder.BastionManager.InitData.Attacks.Count - 1].Id == battleId)
                {
                    isLastBattle = true;
                }

                StaticTagFinder.GameStateManager.LostGame(GetEndGameReason(_lastResultData), isLastBattle);
            }
            else
            {
                StaticTagFinder.TimeSkipController.TryShowSkipButton();
                CloseWindow();
                if (_battleId != -1)
                {
                    int battleAutoactivatedNodeIndex =
                        StaticTagFinder.RootNodeManager.RootNodes.FindIndex(x => x.AutoactivateAfterBattle == _battleId);
                    if (battleAutoactivatedNodeIndex != -1)
                    {
                        StaticTagFinder.RootNodeManager.RootNodes[battleAutoactivatedNodeIndex].InitTextEventWithCharacter(
                            new List<Character>() { StaticTagFinder.UnitsManager.SelectedCharacter });
                    }
                }
            }
        }
        else
		{
            // Other modes check in this order: the demo finish panel when
            // PetsManager.ShouldFinishedAsPtaki is set, then a pending bastion loss, then the
            // normal switch back to Castle mode and the next day. Analytics and notification
            // clearing below run after any of the three.
            if(PetsManager.ShouldFinishedAsPtaki)
			{
                FinishDemoPanel.gameObject.SetActive(true);
            }
            else if (_gameLostInBastion)
            {
                int battleId = _lastResultData.BattleId;
                BastionAttack lastAttack = StaticTagFinder.BastionManager.InitData.Attacks.Find(x => x.Id == battleId);
                bool isLastBattle = false;
                if (lastAttack != null && StaticTagFinder.BastionManager.InitData.Attacks[StaticTagFinder.BastionManager.InitData.Attacks.Count - 1].Id == battleId)
                {
                    isLastBattle = true;
                }

                StaticTagFinder.GameStateManager.LostGame(GetEndGameReason(_lastResultData), isLastBattle);
            }
            else
            {
                StaticTagFinder.GameModeManager.ChangeGameMode(GameMode.Castle);
                CloseWindow();
                CoreLoop.Instance.NewDayButtonClicked();
            }

            AnalyticsManager.AddDaySummaryAnalytics();
            ClearNotificationsData();
        }

    }

    private EndGameReason GetEndGameReason(BastionBattleResultData resultData)
    {
        // Soldier-count losses take precedence. Morale and any other lost state both map to
        // LoseBastionLossPoints, so only two reasons are ever returned.
        if (resultData.GameLostTooFewHealthySoldiers || resultData.GameLostTooFewSoldiers)
        {
            return EndGameReason.LoseSoldiersDied;
        }

        if (resultData.GameLostDueToMorale)
        {
            return EndGameReason.LoseBastionLossPoints;
        }

        return EndGameReason.LoseBastionLossPoints;
    }

    private void ClearNotificationsData()
    {
        StaticTagFinder.BastionManager.NotificationsData.Clear();
    }

    private void InitBattleSummary(BastionBattleResultData battleResultData)
    {
        // Only fresh battles are recorded; history views read entries already in the list, which
        // keeps the list in the order the battles were fought.
        if (_summaryType != DaySummaryType.BattleHistory)
		{
            StaticTagFinder.BastionManager.BattleSummaryResults.Add(battleResultData);
        }

        _gameLostInBastion = battleResultData.GameLost;
        _lastResultData = battleResultData;

        // One counter per BattleSummaryCounterType value, created on first use and then
        // re-initialised in the same enum order.
        BattleSummaryCounterType[] counterTypes = (BattleSummaryCounterType[])Enum.GetValues(typeof(BattleSummaryCounterType));
        if (_uiCounters.Count != counterTypes.Length)
        {
            for (int i = 0; i < counterTypes.Length; i++)
            {
                UiBattleSummaryCounter uiBattleSummaryCounter = Instantiate(UiBattleSummaryCounterPrefab, BattleCountersHolder);
                _uiCounters.Add(uiBattleSummaryCounter);
                uiBattleSummaryCounter.Init(battleResultData, counterTypes[i]);
            }
        }
        else
        {
            for (int i = 0; i < _uiCounters.Count; i++)
            {
                _uiCounters[i].Init(battleResultData, counterTypes[i]);
            }
        }

        if (_gameLostInBastion)
        {
            BattleSummaryHeaderText.text = LanguageManager.Translate("GuiSummaryBattleLostHeader");
            EndGameReason reason = GetEndGameReason(battleResultData);
            if (reason == EndGameReason.LoseSoldiersDied)
            {
                BattleSummaryDescriptionText.text = LanguageManager.Translate("GuiSummaryBattleAllSoldiersKilled");
            }
            else if (reason == EndGameReason.LoseBastionLossPoints)
            {
                BattleSummaryDescriptionText.text = LanguageManager.Translate("GuiSummaryBattleLostDescription");
            }
        }
        else
        {
            int descriptionIndex = battleResultData.ResultDescriptionIndex;
            // The description key is suffixed with the index, clamped to a minimum of 1. For
            // example, 0 or -2 gives "…Description1", and 3 gives "…Description3".
            if (descriptionIndex < 1)
            {
                descriptionIndex = 1;
            }
            switch (battleResultData.BattleResult)
            {
                case BastionBattleConsequenceType.BigVictory:
                    BattleSummaryHeaderText.text = LanguageManager.Translate("GuiSummaryBattleBigVictoryHeader");
                    BattleSummaryDescriptionText.text = LanguageManager.Translate("GuiSummaryBattleBigVictoryDescription" + descriptionIndex);
                    break;
                case BastionBattleConsequenceType.SmallVictory:
                    BattleSummaryHeaderText.text = LanguageManager.Translate("GuiSummaryBattleSmallVictoryHeader");
                    BattleSummaryDescriptionText.text = LanguageManager.Translate("GuiSummaryBattleSmallVictoryDescription" + descriptionIndex);
                    break;
                case BastionBattleConsequenceType.SmallLoss:
                    BattleSummaryHeaderText.text = LanguageManager.Translate("GuiSummaryBattleSmallDefeatHeader");
                    BattleSummaryDescriptionText.text = LanguageManager.Translate("GuiSummaryBattleSmallDefeatDescription" + descriptionIndex);
                    break;
                case BastionBattleConsequenceType.BigLoss:
                    BattleSummaryHeaderText.text = LanguageManager.Translate("GuiSummaryBattleBigDefeatHeader");
                    BattleSummaryDescriptionText.text = LanguageManager.Translate("GuiSummaryBattleBigDefeatDescription" + descriptionIndex);
                    break;
            }

        }

        // History mode replaces the result header with "Battle - Day"; every "#" in either
        // translation becomes the day number. For example, day 7 fills "#" with "7".
        if (_summaryType == DaySummaryType.BattleHistory)
        {
            string day = string.Format("{0} - {1}", LanguageManager.Translate("GuiBattle"), LanguageManager.Translate("GuiDay"));
            day = day.Replace("#", _battleDay.ToString());
            BattleSummaryHeaderText.text = day;
        }

        for (int i = 0; i < _uiItems.Count; i++)
        {
            Destroy(_uiItems[i].gameObject);
        }
        _uiItems.Clear();

        // Sorts ItemChanges in place on the result object, ascending by each item's UI index in
        // the bastion window, so the listing follows that window's order.
        battleResultData.ItemChanges.Sort(delegate (BastionItemChange x, BastionItemChange y)
        {
            return StaticTagFinder.BastionManager.UiWindow.GetUiItemIndex(x.ItemID) - StaticTagFinder.BastionManager.UiWindow.GetUiItemIndex(y.ItemID);
        });

        for (int i = 0; i < battleResultData.ItemChanges.Count; i++)
        {
            BastionItemChange itemChange = battleResultData.ItemChanges[i];
            // Only negative changes, meaning lost or damaged items, get a row; gains and zero
            // changes are skipped.
            if (itemChange.Change < 0)
            {
                UiBastionDetailsItem item = Instantiate(UiBastionDetailsItemPrefab, ItemsHolder);
                item.Init(itemChange);
                _uiItems.Add(item);
            }
        }
    }

    protected override void CloseThisWindow(Character character)
    {
        gameObject.SetActive(false);

        // The camera stays blocked in history mode and is unblocked only when a day or battle
        // summary closes.
        if (_summaryType != DaySummaryType.BattleHistory)
            CameraSystem.UnblockCamera();
    }

    protected override void OpenThisWindow(Character Character)
    {
        gameObject.SetActive(true);

        // BlockEscapeButton is set for every mode except history, matching the close button that
        // only the history view shows.
        BlockEscapeButton = _summaryType != DaySummaryType.BattleHistory;
    }

    public override void CloseWindow(Character character = null, bool selectPreviousCharacter = true)
    {
        base.CloseWindow(character, selectPreviousCharacter);

        // Runs after the base close; only the history view hides UiManager's
        // PauseBackgroundOverEquipment.
        if (_summaryType == DaySummaryType.BattleHistory)
		{
            UiManager.Instance.PauseBackgroundOverEquipment.gameObject.SetActive(false);
        }
    }

    protected override void RefreshThisWindow()
    {
    }

    protected override void PlaySoundOnClose()
    {
    }
}
