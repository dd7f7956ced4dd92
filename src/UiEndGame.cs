/*
 * Runs the end-of-game screen for both a win and a loss. Each path records telemetry, starts a
 * screen fade through the fade controller and sets the background and description. After a win, or
 * a loss in the last battle, it builds a list of dated summary notes and fades in the headers. It
 * then auto-scrolls the list with LeanTween until the end options appear, and a hold-to-skip jumps
 * straight to that final state. Notes are collected in EndGameNotes during play or restored by
 * LoadNotes. They must be in place before the sequence starts, because InitUiNotes reads them only
 * once.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEndGame : MonoBehaviour
{
    public GameObject MainPanel;
    public GameObject GameEndOptionsPanel;
    public GameObject SummaryNotesPanel;
    public GameObject ScrollbarHolder;
    public RectTransform EndScrollSpacer;
    public RectTransform EndOptionsHolder;
    public TextMeshProUGUI SummaryNotesHeaderText;
    public TextMeshProUGUI SummaryNotesSubHeaderText;
    public UiGameSummaryPanel UiGameSummaryPanel;
    public UiGameSummaryNote[] UiGameSummaryNotePrefabs;
    public UiGameSummaryDayLabel UiGameSummaryDayLabelPrefab;
    public TextMeshProUGUI DescriptionText;
    public TextMeshProUGUI ContinueButtonText;
    public Image Bg;
    public Sprite WinBg;
    public Sprite LooseBg;
    public Sprite LostLastBattleBg;
    public ScrollRect ScrollRect;
    public HoldToSkip HoldToSkip;
    public RectTransform NotesHolder;

    /// <summary>
    /// Set by both the win and loss paths. It is later read by SetSummaryHeaders,
    /// GetTranslatedAdditionalText, and ContinueClick to pick texts and the win flag.
    /// </summary>
    private EndGameReason _endGameReason;
    /// <summary>
    /// Written only by InitLoseGame, so the win path leaves whatever value it already holds;
    /// OnFadeOutEnds also checks the reason for Win.
    /// </summary>
    private bool _isItLastBattle;
    /// <summary>
    /// Seconds of scrolling per unit of summed content height.
    /// </summary>
    private float _scrollingSpeedMultiplier = 0.015f;
    private float _initDelay = 0.2f;
    private float _headersFadeOutTime = 1f;
    private float _fadeTextAlphaTime = 1f;
    private LeanTweenType _easingType = LeanTweenType.easeInCirc;
    private List<UiGameSummaryDayLabel> _uiDayLabels = new List<UiGameSummaryDayLabel>();
    private List<UiGameSummaryNote> _uiGameNotes = new List<UiGameSummaryNote>();
    /// <summary>
    /// With the defaults this is 0.2 + 1 + 1 + 1 + 0.2 = 3.4 s. That is the header fade (0.2–1.2
    /// s), then the subheader (1.2–2.2 s), then the first day label and note (2.2–3.2 s), plus a
    /// 0.2 s margin before scrolling starts.
    /// </summary>
    private float _beforeScrollingTime => _initDelay + _headersFadeOutTime + _headersFadeOutTime + _fadeTextAlphaTime + 0.2f;
    /// <summary>
    /// Filled through AddEndGameNote or replaced wholesale by LoadNotes, then turned into UI
    /// entries by InitUiNotes.
    /// </summary>
    public List<EndGameNoteData> EndGameNotes = new List<EndGameNoteData>();

    private void Start()
    {
        // Manual scrolling stays off during the automatic scroll and is switched back on by
        // SetEndOptionsOnScrollingCompleted.
        ScrollRect.enabled = false;
        ContinueButtonText.text = LanguageManager.Translate("GuiGameSummary");
        StaticTagFinder.GameStateManager.OnGameLost += InitLoseGame;
        StaticTagFinder.GameStateManager.OnGameWon += InitWinGame;
    }

    private void OnDestroy()
    {
        StaticTagFinder.GameStateManager.OnGameLost -= InitLoseGame;
        StaticTagFinder.GameStateManager.OnGameWon -= InitWinGame;
        // OnSkip is only subscribed in InitSummaryNotesSequence; removing a handler that was never
        // added does nothing in C#.
        HoldToSkip.OnSkip -= OnSkip;
    }

    /// <summary>
    /// Only stores the loss state here; background, description and music are chosen in
    /// OnFadeInEnds once the fade reaches that callback.
    /// </summary>
    private void InitLoseGame(EndGameReason endGameReason, bool isItLastBattle)
    {
        StaticTagFinder.Telemetry.Submit("finished_game", "lost", false);
        _isItLastBattle = isItLastBattle;
        _endGameReason = endGameReason;
        StaticTagFinder.FadeController.InitFade(StaticTagFinder.FadeController.EndGame, OnFadeOutEnds, OnFadeInEnds);
    }

    public void InitWinGame(EndGameReason endGameReason)
    {
        // JsonUtility serializes public fields, so this yields {"finished":true}.
        var endgameJson = new JSON_endgame() { finished = true };
        string json = JsonUtility.ToJson(endgameJson);
        StaticTagFinder.Telemetry.Submit("mission", json, true);
        StaticTagFinder.Telemetry.Submit("finished_game", "won", false);

        _endGameReason = endGameReason;

        Bg.sprite = WinBg;
        DescriptionText.text = LanguageManager.Translate("EndGameWin");

        StaticTagFinder.AudioController.PlayWinGameMusic();
        // Unlike the loss path, the win background and text are set immediately, and a separate
        // fade-in callback that always shows the notes panel is used.
        StaticTagFinder.FadeController.InitFade(StaticTagFinder.FadeController.EndGame, OnFadeOutEnds, OnFadeInEndsWinGame);
        TryInitSteamAchievement();
    }

    private void TryInitSteamAchievement()
    {
        var scenarioType = StaticTagFinder.GameManager.ConsistentData.ScenarioType;
        var achievementClient = StaticTagFinder.SteamAchievmentsClient;

        // Story, Quickstart and Explorer share the onboarding achievement; scenario types without
        // a case award nothing.
        switch (scenarioType)
        {
            case ScenarioType.Story:
            case ScenarioType.Quickstart:
            case ScenarioType.Explorer:
                achievementClient.AddAchievment(SteamAchievmentType.ACH_SCENARIO_COMPLETED_ONBOARDING);
                break;
            case ScenarioType.Scavenger:
                achievementClient.AddAchievment(SteamAchievmentType.ACH_SCENARIO_COMPLETED_SCAVENGER);
                break;
            case ScenarioType.Defender:
                achievementClient.AddAchievment(SteamAchievmentType.ACH_SCENARIO_COMPLETED_DEFENDER);
                break;
            case ScenarioType.Survivalist:
                achievementClient.AddAchievment(SteamAchievmentType.ACH_SCENARIO_COMPLETED_SURVIVALIST);
                break;
        }
    }

    private void SetSummaryHeaders()
    {
        SummaryNotesHeaderText.text = LanguageManager.Translate("GUIGameSummaryTitle");
        // Both headers start fully transparent so the LeanAlphaText tweens in
        // InitSummaryNotesSequence can fade them to 1.
        SummaryNotesHeaderText.color = new Color(SummaryNotesHeaderText.color.r, SummaryNotesHeaderText.color.g, SummaryNotesHeaderText.color.b, 0f);
        SummaryNotesSubHeaderText.color = new Color(SummaryNotesSubHeaderText.color.r, SummaryNotesSubHeaderText.color.g, SummaryNotesSubHeaderText.color.b, 0f);

        if (_endGameReason == EndGameReason.Win)
        {

            SummaryNotesSubHeaderText.text = LanguageManager.Translate("GUIGameSummarySubtitleWin");
        }
        else
        {
            SummaryNotesSubHeaderText.text = LanguageManager.Translate("GUIGameSummarySubtitleLost");
        }
    }

    private void OnFadeOutEnds()
    {
        // A regular loss skips the note sequence entirely; OnFadeInEnds shows the end options
        // panel for it instead.
        if (_isItLastBattle || _endGameReason == EndGameReason.Win)
        {
            InitSummaryNotesSequence();
        }
    }

    private void OnFadeInEndsWinGame()
    {
        TimeController.StopTime();
        MainPanel.SetActive(true);
        // The scrollbar stays hidden until scrolling completes or is skipped.
        ScrollbarHolder.SetActive(false);
        GameEndOptionsPanel.SetActive(false);
        SummaryNotesPanel.SetActive(true);
    }

    private void OnFadeInEnds()
    {
        string endGameDescriptionText = LanguageManager.Translate("EndGameLost");
        string translatedAdditionalText = GetTranslatedAdditionalText();
        // The translated loss text carries a "#" placeholder that receives the reason text; an
        // unlisted reason inserts an empty string.
        string fullDescription = endGameDescriptionText.Replace("#", translatedAdditionalText);
        DescriptionText.text = fullDescription;

        StaticTagFinder.AudioController.PlayLoseGameMusic();
        TimeController.StopTime();
        MainPanel.SetActive(true);
        ScrollbarHolder.SetActive(false);
        HoldToSkip.gameObject.SetActive(false);

        // A last-battle loss shows the summary notes with its own background, matching the branch
        // in OnFadeOutEnds; any other loss goes straight to the options panel.
        if (_isItLastBattle)
        {
            Bg.sprite = LostLastBattleBg;
            GameEndOptionsPanel.SetActive(false);
            SummaryNotesPanel.SetActive(true);
        }
        else
        {
            Bg.sprite = LooseBg;
            GameEndOptionsPanel.SetActive(true);
            SummaryNotesPanel.SetActive(false);
        }
    }

    private void InitSummaryNotesSequence()
    {
        // Lets a hold-to-skip cut the sequence short via OnSkip.
        HoldToSkip.OnSkip += OnSkip;
        SetSummaryHeaders();
        // Must run before the height sum below, since it adds the notes, day labels, spacers and
        // the end options holder whose heights make up the scroll length.
        InitUiNotes();

        float scrollRectHeight = 0f;
        for (int i = 0; i < NotesHolder.childCount; i++)
        {
            var child = NotesHolder.GetChild(i) as RectTransform;
            scrollRectHeight += child.GetHeight();
        }

        // For example, children totalling 2000 units of height scroll for 2000 × 0.015 = 30 s.
        float scrollingTime = scrollRectHeight * _scrollingSpeedMultiplier;

        // Tweens the vertical normalized position from 1 (top) to 0 (bottom) on unscaled time
        // after the header delay, then reveals the end options.
        LeanTween.value(gameObject, 1f, 0f, scrollingTime)
            .setOnUpdate((float val) =>
            {
                ScrollRect.normalizedPosition = new Vector2(0f, val);
            })
            .setIgnoreTimeScale(true)
            .setDelay(_beforeScrollingTime)
            .setOnComplete(SetEndOptionsOnScrollingCompleted);

        // Guards the [0] lookups below; with no notes or no day labels the headers stay
        // transparent, while the scroll still runs.
        if (_uiGameNotes.Count > 0 && _uiDayLabels.Count > 0)
        {
            SummaryNotesHeaderText
                .LeanAlphaText(1f, _headersFadeOutTime)
                .setIgnoreTimeScale(true)
                .setDelay(_initDelay)
                .setEase(_easingType);

            SummaryNotesSubHeaderText
                .LeanAlphaText(1f, _headersFadeOutTime)
                .setIgnoreTimeScale(true)
                .setDelay(_initDelay + _headersFadeOutTime)
                .setEase(_easingType);

            // Only the first day label and first note get a fade here, both starting at 0.2 + 1 +
            // 1 = 2.2 s, right after the subheader finishes.
            _uiDayLabels[0]
                .InitAlphaFadeOut(_headersFadeOutTime + _headersFadeOutTime + _initDelay
                    , _fadeTextAlphaTime
                    , _easingType);

            _uiGameNotes[0]
                .InitAlphaFadeOut(_headersFadeOutTime + _headersFadeOutTime + _initDelay
                    , _fadeTextAlphaTime
                    , _easingType);
        }
    }

    private void SetEndOptionsOnScrollingCompleted()
    {
        // Shared end state for natural completion and for OnSkip: scrollbar shown, manual
        // scrolling enabled, skip control hidden.
        ScrollbarHolder.SetActive(true);
        ScrollRect.enabled = true;
        HoldToSkip.gameObject.SetActive(false);
    }

    public void OnSkip()
    {
        // cancelAll stops every running LeanTween tween, including the header and note fades,
        // before jumping to the bottom.
        LeanTween.cancelAll();
        SetEndOptionsOnScrollingCompleted();
        ScrollRect.normalizedPosition = new Vector2(0f, 0f);
        // The three-argument Color constructor sets alpha to 1, so both headers become fully
        // visible even if their fades were cut off.
        SummaryNotesHeaderText.color = new Color(SummaryNotesHeaderText.color.r, SummaryNotesHeaderText.color.g, SummaryNotesHeaderText.color.b);
        SummaryNotesSubHeaderText.color = new Color(SummaryNotesSubHeaderText.color.r, SummaryNotesSubHeaderText.color.g, SummaryNotesSubHeaderText.color.b);
    }

    private void InitUiNotes()
    {
        // Tracks the last labelled day. A label is inserted only when a note's day rises above it.
        // For example, days 1, 1, 3 give a "Day 1" label before the first note and a "Day 3" label
        // before the third.
        int currentDay = 0;

        for (int i = 0; i < EndGameNotes.Count; i++)
        {
            int dayToSet = EndGameNotes[i].Day;
            if (currentDay < dayToSet)
            {
                UiGameSummaryDayLabel uiDayLabel = Instantiate(UiGameSummaryDayLabelPrefab, NotesHolder);
                uiDayLabel.SetDay(dayToSet);
                _uiDayLabels.Add(uiDayLabel);
                currentDay = dayToSet;
            }

            // Note prefabs are used in rotation by index, and the second Init argument is true for
            // even indices (0, 2, 4…).
            UiGameSummaryNote uiNote = Instantiate(UiGameSummaryNotePrefabs[i % UiGameSummaryNotePrefabs.Length], NotesHolder);
            uiNote.Init(EndGameNotes[i], i % 2 == 0);
            _uiGameNotes.Add(uiNote);
        }

        // Trailing layout: two spacer copies, then the end options holder moved into the list,
        // then one more spacer, so the options scroll into view after the notes.
        Instantiate(EndScrollSpacer, NotesHolder);
        Instantiate(EndScrollSpacer, NotesHolder);
        EndOptionsHolder.SetParent(NotesHolder);
        EndOptionsHolder.SetAsLastSibling();
        Instantiate(EndScrollSpacer, NotesHolder);
        // Moves the spacer template itself to the end of its own sibling order.
        EndScrollSpacer.SetAsLastSibling();
    }

    private string GetTranslatedAdditionalText()
    {
        // Supplies the text that replaces "#" in the loss description; Win and any unlisted reason
        // give an empty string.
        switch (_endGameReason)
        {
            case EndGameReason.LoseCharactersDied:
                return LanguageManager.Translate("EndGameLostReasonAllCharactersDied");
            case EndGameReason.LoseSoldiersDied:
                return LanguageManager.Translate("EndGameLostReasonAllSoldiersDied");
            case EndGameReason.LoseBastionLossPoints:
                return LanguageManager.Translate("EndGameLostReasonTooManyLoses");
            default:
                return string.Empty;
        }
    }

    public void AddEndGameNote(EndGameNoteData endGameNote)
    {
        // A day of zero or less is replaced with the current Castle.Day, so notes without an
        // explicit day are filed under today; notes restored by LoadNotes keep their stored day.
        if (endGameNote.Day <= 0)
        {
            endGameNote.Day = Castle.Day;
        }

        EndGameNotes.Add(endGameNote);
    }

    public void ContinueClick()
    {
        MainPanel.SetActive(false);
        // Passes whether the game was won to the summary panel, then has the summary manager save.
        UiGameSummaryPanel.Init(_endGameReason == EndGameReason.Win);
        StaticTagFinder.GameSummaryManager.Save();
    }

    public void LoadNotes(ISaveGameTable notesTable)
    {
        // Reads only the first row of the table and replaces the current list with its notes, in
        // stored order.
        GameSummarySaveGameRow gameSummarySaveGameRow = notesTable.Rows[0] as GameSummarySaveGameRow;
        EndGameNotes = new List<EndGameNoteData>();

        for (int i = 0; i < gameSummarySaveGameRow.SummaryNotes.Count; i++)
        {
            var endGameNoteData = gameSummarySaveGameRow.SummaryNotes[i].GetEndGameNoteData();
            EndGameNotes.Add(endGameNoteData);
        }
    }
}

public class JSON_endgame{
	public JSON_endgame() {
	}
	
	public bool finished;
}
