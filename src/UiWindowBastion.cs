/*
 * Runs the bastion supply window. It shows the bastion's live values next to a projected copy that
 * also counts the items staged in the bastion box's before-send inventory, and lets the player
 * send those items. Init binds the live BastionData and builds the projection; on first use it
 * also creates the tabs, slots and issue entries. It then refreshes the texts, bars, icons and
 * send button. After that, each state change of the staged inventory recomputes the projection and
 * repeats the refresh while the window is open. Opening and closing run LeanTween slides alongside
 * real-time coroutines, and two animation flags block tab hovers and closing until they finish.
 */
using System.Collections;
using System.Collections.Generic;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiWindowBastion : UiInventoryWindow
{
    public RectTransform UiHolder;
    public Image LeftBannerImage;
    public Image RightBannerImage;
    public Button SendItemsButton;
    public Button BattleHistoryButton;
    public TextMeshProUGUI SendButtonText;
    public TextMeshProUGUI NextBattleText;
    public UiInteractionButton UiBastionButton;
    public Transform BastionBoxSlotsHolder;
    public UiTextTooltip NextBattleDateTooltip;
    public UiTextTooltip BattleHistoryButtonTooltip;
    public Sprite FullStomachSprite;
    public Sprite NoFoodSprite;
    public Sprite NoWaterSprite;
    public Sprite NoWaterAndFoodSprite;
    public Sprite RecoveringStomachSprite;
    public Sprite RecoveringWaterSprite;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI BastionBoxHeaderText;
    public TextMeshProUGUI DefendersCountText;
    public TextMeshProUGUI WoundedOrSickDefendersCountText;
    public Image WoundedSoldiersImage;
    public Image HealthySoldiersImage;
    /// <summary>
    /// Bar text colours: UpdateBars picks DefaultActualValueColor when the projection matches,
    /// AddedValueColor for a rise and LessValueColor for a drop.
    /// </summary>
    public Color DefaultActualValueColor;
    public Color AddedValueColor;
    public Color LessValueColor;
    public UiInteractionButton CloseButton;

    /// <summary>
    /// Live bastion state as passed to Init. Bars, counts, dates and item comparisons treat it as
    /// the baseline.
    /// </summary>
    private BastionData _data;
    /// <summary>
    /// Projected state. It is created once as a copy of the first data. On every Init and handled
    /// box change it is rebuilt by ResetItemAmountsAndDefenders from _data, followed by
    /// ApplyChanges with the before-send inventory.
    /// </summary>
    private BastionData _bastionChangedData;
    /// <summary>
    /// Staged items. Outside the editor this is the BeforeSendInventory of the bastionBox passed to
    /// Init. Its state-change event and the UI slots both work on it.
    /// </summary>
    private Inventory _bastionBoxBeforeSendInventory;
    /// <summary>
    /// Value bars for the defense (fortifications), armament and victualling sections. UpdateBars,
    /// SetVictuallingIcon and the unlock methods drive them.
    /// </summary>
    [SerializeField] private UiBastionSection _uiDefenseValueBar;
    [SerializeField] private UiBastionSection _uiArmamentValueBar;
    [SerializeField] private UiBastionSection _uiVictuallingValueBar;
    public GameObject UiHealingDefenderIconPrefab;
    public Transform HealingIconsHolder;
    public GameObject NextBattlePanel;
    public RectTransform BannersHolder;
    public Transform BastionGarrisonTabHolder;
    public Transform BastionDetailsFortificationsTabHolder;
    public Transform BastionDetailsArmamentTabHolder;
    public Transform BastionDetailsVictuallingTabHolder;
    public UiBastionDetailsTab UiBastionDetailsTabPrefab;
    public UiGarrison UiGarrisonPrefab;

    private UiGarrison _uiGarrison;

    /// <summary>
    /// Resolved on every access, so it is null whenever the interactive object manager is missing.
    /// </summary>
    private BastionBox _bastionBox
    {
        get { return StaticTagFinder.InteractiveObjectManager != null ? StaticTagFinder.InteractiveObjectManager.BastionBox : null; }
    }

    /// <summary>
    /// Recovering-defender icons. SetHealingIcons rebuilds them only when their count no longer
    /// matches.
    /// </summary>
    private List<GameObject> _healingIcons = new List<GameObject>();
    /// <summary>
    /// Filled once by TryInitUiBastionTabs with the Fortifications, Armament and Victualling tabs.
    /// The Defenders tab is served by _uiGarrison instead.
    /// </summary>
    private Dictionary<BastionDetailsTab, UiBastionDetailsTab> _uiBastionDetailsTabs = new Dictionary<BastionDetailsTab, UiBastionDetailsTab>();
    private List<InventorySlot> _uiInventorySlots;
    /// <summary>
    /// Keeps RefreshUiOnBastionBoxInventoryChanged from being attached more than once across
    /// repeated Init calls.
    /// </summary>
    private bool _bastionBoxEventSubscribed;
    private UiTextTooltip _uiSendButtonTooltip;
    /// <summary>
    /// Last item-limit notification raised here. CloseThisWindow deletes it.
    /// </summary>
    private UiNotificationButton _uiNotificationButton;
    /// <summary>
    /// Copy of the projection taken just before it is recomputed after a box change.
    /// TryAddItemLimitReachedNotification compares it with a fresh projection. It stays null until
    /// the first change handled while the window is open.
    /// </summary>
    private BastionData _bastionCachedDataBeforeInventoryChange;

    [Header("Animation values")]
    private float _closedOffset = -1080;
    private float _openedOffset;
    /// <summary>
    /// Banner travel. The banners are hidden at anchored y 100 (the negated value) and rest at y
    /// -100 when shown.
    /// </summary>
    private float _bannersOffset = -100;
    [SerializeField] private float _bannersHideDelay = 0;
    [SerializeField] private float _bannersMoveTime = 0.5f;
    [SerializeField] private float _bannersShowDelay = 0.5f;
    [SerializeField] private float _openWindowTime = 0.5f;
    [SerializeField] private float _closeWindowTime = 0.5f;
    [SerializeField] private LeanTweenType _openWindowLeanTweenType;
    [SerializeField] private LeanTweenType _closeWindowLeanTweenType;
    [SerializeField] private LeanTweenType _openWindowBannersLeanTweenType;
    [SerializeField] private LeanTweenType _closeWindowBannersLeanTweenType;
    /// <summary>
    /// Tween handles are kept so a new open can pause a running close and SkipOpenWindowAnimation
    /// can pause the open.
    /// </summary>
    private LTDescr _openWindowLTD1;
    private LTDescr _openWindowLTD2;
    private LTDescr _closeWindowLTD1;
    private LTDescr _closeWindowLTD2;
    /// <summary>
    /// Pending activation coroutine of the open animation. It is stored so SkipOpenWindowAnimation
    /// can stop it and activate at once.
    /// </summary>
    private Coroutine _openWindowDelayCoroutine;
    /// <summary>
    /// Battle state captured at open. SkipOpenWindowAnimation reuses it to decide whether the
    /// battle UI was hidden.
    /// </summary>
    private BattleState _battleState;
    /// <summary>
    /// Set for the whole open or close animation. They disable tab hovers and make _canCloseWindow
    /// false.
    /// </summary>
    private bool _isOpenAnimationPlaying;
    private bool _isCloseAnimationPlaying;
    private bool _imagesLoaded;

    public override bool ShouldPauseBetweenInventories
    {
        get { return true; }
    }

    /// <summary>
    /// In the editor the init data comes from the mod being edited; in game it comes from the
    /// bastion manager. UpdateBars and GetUiItemIndex read it.
    /// </summary>
    private BastionInitData _initData
    {
        get
        {
            if (SiegeEditorMainController.IsEditor)
            {
                return EditorSTF.ModData.BastionData;
            }
            else
            {
                return StaticTagFinder.BastionManager.InitData;
            }
        }
    }

    /// <summary>
    /// Battle UI source, chosen the same way: the editor's manager in the editor, the bastion
    /// manager in game.
    /// </summary>
    private UiBastionBattle _uiBattle
    {
        get
        {
            if (SiegeEditorMainController.IsEditor)
            {
                return EditorSTF.UiEditorManager.UiBastionBattle;
            }
            else
            {
                return StaticTagFinder.BastionManager.UiBastionBattle;
            }
        }
    }

    /// <summary>
    /// False while either slide animation runs.
    /// </summary>
    protected override bool _canCloseWindow
    {
        get { return !_isOpenAnimationPlaying && !_isCloseAnimationPlaying; }
    }

    public UiBastionIssue UiBastionIssuePrefab;
    public TextMeshProUGUI BastionIssuesText;
    public Transform BastionIssuesHolder;

    /// <summary>
    /// One entry per BastionIssue value, created by the first UpdateIssues call.
    /// </summary>
    private List<UiBastionIssue> _uiIssues = new List<UiBastionIssue>();
    private bool _issuesInitialized;
    private bool _indexesInitialized;

    /// <summary>
    /// Raised at the end of every Init, after all UI has been refreshed and the window activated.
    /// </summary>
    private event System.Action OnInit;

    /// <summary>
    /// Sets the fixed translated labels, tooltip tags and close-button sprite once.
    /// </summary>
    private void Start()
    {
        BattleHistoryButtonTooltip.TooltipTranslationTag = "TooltipBattlesHistory";
        HeaderText.text = LanguageManager.Translate("GuiBastionHeader");
        SendButtonText.text = LanguageManager.Translate("GuiSend");
        BastionBoxHeaderText.text = LanguageManager.Translate("GuiBastionBoxSendItems");
        BastionIssuesText.text = LanguageManager.Translate("BastionIssuesHeader");
        CloseButton.SetButtonSprites(StaticTagFinder.IODatabase.BastionIcon, null, null);
        NextBattleDateTooltip.TooltipTranslationTag = "TooltipBastionAttackDateScoutingNeeded";
    }

    /// <summary>
    /// Only the editor loads the banner sprites here. LoadImages itself does the work at most once
    /// per instance.
    /// </summary>
    private void OnEnable()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            LoadImages();
        }
    }

    /// <summary>
    /// Enter invokes the send button when it is interactable and plays the error sound otherwise.
    /// It returns true in both cases.
    /// </summary>
    public override bool OnEnterPressed()
    {
        if (SendItemsButton.interactable)
        {
            SendItemsButton.onClick.Invoke();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }

        return true;
    }

    /// <summary>
    /// Showing the button also recomputes its interactable state and stops its first-interaction
    /// glow. It is only made visible when the bastion is unlocked, whatever state is passed.
    /// </summary>
    public void TrySetBastionButtonActive(bool state)
    {
        if (state)
        {
            SetBastionPanelButtonInteractable(true);
            UiBastionButton.SetButtonGlowUntilFirstInteraction(false);
        }

        UiBastionButton.gameObject.SetActive(state && BastionManager.IsBastionUnlocked);
    }

    /// <summary>
    /// Order matters. The projection must exist before TryInitUiBastionTabs hands its pack lists to
    /// the tabs. The tabs and garrison must exist before CloseAllBastionDetailsTabs and RefreshTabs
    /// use them.
    /// </summary>
    public void Init(BastionData data, BastionInitData initData, BastionBox bastionBox)
    {
        // Victualling states are updated on the incoming data before it is copied or compared, so
        // both views see the updated states.
        data.UpdateVictuallingStatesOnBastionChanged();
        if (SiegeEditorMainController.IsEditor)
        {
            // The editor uses two new, separate inventories instead of the bastion box's.
            _inventory = new Inventory();
            _inventory.Slots = 9000;
            _bastionBoxBeforeSendInventory = new Inventory();
            _bastionBoxBeforeSendInventory.Slots = 9000;
        }
        else
        {
            _inventory = StaticTagFinder.InteractiveObjectManager.BastionBox.BeforeSendInventory;
            _bastionBoxBeforeSendInventory = bastionBox.BeforeSendInventory;
        }
        _data = data;
        // Only the first Init creates the projection. Later calls reuse the same object, which the
        // tabs and garrison already hold from their first Init.
        if (_bastionChangedData == null)
        {
            _bastionChangedData = new BastionData(data);
        }
        // Rebuild from the live data first and then layer the staged items on top, so amounts from
        // an earlier projection do not carry over.
        _bastionChangedData.ResetItemAmountsAndDefenders(_data);
        _bastionChangedData.ApplyChanges(_bastionBoxBeforeSendInventory, false, false);
        TryInitUiBastionTabs();

        // Detail popups start hidden and appear only on hover.
        CloseAllBastionDetailsTabs();
        if (!SiegeEditorMainController.IsEditor)
        {
            // Box slots are created only outside the editor.
            TryInitInventorySlots();
        }

        InitBattleTextsAndSetHistoryButton();
        UpdateBars();
        RefreshTabs();
        SetVictuallingIcon();
        SubscribeUiToBastionBox();
        SetHealingIcons();
        SetSendButton(_bastionChangedData);
        UpdateIssues();
        // The window is activated only after every value has been filled in.
        gameObject.SetActive(true);
        if (OnInit != null)
        {
            OnInit();
        }
    }

    /// <summary>
    /// Sets the left banner from the defending nation and the right from the attacking one. The
    /// nation comes from the editor's mod data or the running game's mod data, and this runs at
    /// most once per instance.
    /// </summary>
    public void LoadImages()
    {
        if (!_imagesLoaded)
        {
            NationType defendingNation = SiegeEditorMainController.IsEditor ? EditorSTF.ModData.ModGeneralSettings.DefendingNation : StaticTagFinder.LoadingManager.CurrentModData.ModGeneralSettings.DefendingNation;
            NationType attackingNation = SiegeEditorMainController.IsEditor ? EditorSTF.ModData.ModGeneralSettings.AttackingNation : StaticTagFinder.LoadingManager.CurrentModData.ModGeneralSettings.AttackingNation;
            SingleNation left = StaticTagFinder.IODatabase.NationsData.Find(x => x.NationType == defendingNation);
            SingleNation right = StaticTagFinder.IODatabase.NationsData.Find(x => x.NationType == attackingNation);

            LeftBannerImage.sprite = left.BigBanner;
            RightBannerImage.sprite = right.BigBanner;
            _imagesLoaded = true;
        }
    }

    /// <summary>
    /// The icons are identical prefab copies with the same tooltip, so only their count matters.
    /// When the count changes, all icons are destroyed and the needed number recreated; going from
    /// 2 to 3 recovering defenders rebuilds all three.
    /// </summary>
    private void SetHealingIcons()
    {
        List<BastionDefender> healingIconDefenders = _bastionChangedData.GetWoundedOrSickHealingDefenders();
        if (_healingIcons.Count != healingIconDefenders.Count)
        {
            for (int i = 0; i < _healingIcons.Count; i++)
            {
                Destroy(_healingIcons[i]);
            }
            _healingIcons.Clear();
            for (int i = 0; i < healingIconDefenders.Count; i++)
            {
                UiTextTooltip uiTextTooltip;
                GameObject icon = Instantiate(UiHealingDefenderIconPrefab, HealingIconsHolder);
                uiTextTooltip = icon.AddComponent<UiTextTooltip>();
                uiTextTooltip.TooltipTranslationTag = "TooltipBastionBarDefendersRecovering";
                _healingIcons.Add(icon);
            }
        }
    }

    /// <summary>
    /// The first call builds the three detail tabs and the garrison, each given the live and
    /// projected pack lists. Later calls only refresh them.
    /// </summary>
    private void TryInitUiBastionTabs()
    {
        if (_uiBastionDetailsTabs.Count == 0)
        {
            UiBastionDetailsTab fortifications = Instantiate(UiBastionDetailsTabPrefab, BastionDetailsFortificationsTabHolder);
            fortifications.Init(BastionDetailsTab.Fortifications, _data.FortificationsItemPacks, _bastionChangedData.FortificationsItemPacks);
            _uiBastionDetailsTabs.Add(BastionDetailsTab.Fortifications, fortifications);
            UiBastionDetailsTab armament = Instantiate(UiBastionDetailsTabPrefab, BastionDetailsArmamentTabHolder);
            armament.Init(BastionDetailsTab.Armament, _data.ArmamentItemPacks, _bastionChangedData.ArmamentItemPacks);
            _uiBastionDetailsTabs.Add(BastionDetailsTab.Armament, armament);
            UiBastionDetailsTab victualling = Instantiate(UiBastionDetailsTabPrefab, BastionDetailsVictuallingTabHolder);
            victualling.Init(BastionDetailsTab.Victualling, _data.VictuallingItemPacks, _bastionChangedData.VictuallingItemPacks);
            _uiBastionDetailsTabs.Add(BastionDetailsTab.Victualling, victualling);
            _uiGarrison = Instantiate(UiGarrisonPrefab, BastionGarrisonTabHolder);
            _uiGarrison.Init(_data, _bastionChangedData);
        }
        else
        {
            RefreshTabs();
        }
    }

    /// <summary>
    /// Routes the warning to the value bar of the matching tab. Defenders matches no case, so for
    /// it only the notification is added.
    /// </summary>
    public void OnTabSoldiersInjuredInOnePack(BastionDetailsTab tab)
    {
        switch (tab)
        {
            case BastionDetailsTab.Armament:
                _uiArmamentValueBar.OnTabSoldiersInjuredInOnePack();
                break;
            case BastionDetailsTab.Fortifications:
                _uiDefenseValueBar.OnTabSoldiersInjuredInOnePack();
                break;
            case BastionDetailsTab.Victualling:
                _uiVictuallingValueBar.OnTabSoldiersInjuredInOnePack();
                break;
        }
        StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionSoldiersWoundedCannotUseIetems);
    }

    private void CloseAllBastionDetailsTabs()
    {
        foreach (KeyValuePair<BastionDetailsTab, UiBastionDetailsTab> tab in _uiBastionDetailsTabs)
        {
            tab.Value.SetActive(false);
        }
        _uiGarrison.SetActive(false);
    }

    private void SubscribeUiToBastionBox()
    {
        if (!_bastionBoxEventSubscribed)
        {
            _bastionBoxBeforeSendInventory.OnInventoryStateChanged += RefreshUiOnBastionBoxInventoryChanged;
            _bastionBoxEventSubscribed = true;
        }
    }

    /// <summary>
    /// Ignored while the window is closed. Otherwise the previous projection is saved for limit
    /// checks, the projection is rebuilt with the new box contents and every displayed value is
    /// refreshed.
    /// </summary>
    private void RefreshUiOnBastionBoxInventoryChanged(Inventory changedInventory)
    {
        if (IsWindowOpen())
        {
            _bastionCachedDataBeforeInventoryChange = new BastionData(_bastionChangedData);
            _bastionChangedData.ResetItemAmountsAndDefenders(_data);
            _bastionChangedData.ApplyChanges(_bastionBoxBeforeSendInventory, false, false);
            InitBattleTextsAndSetHistoryButton();
            UpdateBars();
            RefreshTabs();
            SetOurPointsText();
            SetHealingIcons();
            SetVictuallingIcon();
            SetSendButton(_bastionChangedData);
            UpdateIssues();
        }
    }

    /// <summary>
    /// Once items have been sent today, sending stays blocked. Otherwise it is allowed when the
    /// projection differs from the live data in any item amount or a needed healing item is staged.
    /// The hint tooltip is shown only while sending is not allowed.
    /// </summary>
    private void SetSendButton(BastionData beforeChangeData)
    {
        if (StaticTagFinder.BastionManager != null && StaticTagFinder.BastionManager.ItemsSentToday)
        {
            SendItemsButton.interactable = false;
        }
        else
        {
            bool anyItemAmountChanged = BastionCalculator.CheckIfAnyItemAmountChanged(_data, _bastionChangedData);
            bool isAnyHealingItemPlaced = BastionCalculator.CheckIfAnyHealingItemIsPlacedAndNeeded(_bastionBoxBeforeSendInventory, _data);
            SendItemsButton.interactable = anyItemAmountChanged || isAnyHealingItemPlaced;
            if (!SendItemsButton.interactable)
            {
                SetButtonTooltipTag("TooltipBastionButtonPlaceItemsToSend");
            }
            else
            {
                SetButtonTooltipTag();
            }
        }
    }

    /// <summary>
    /// The tooltip component is added on first use. An empty tag disables it instead of removing
    /// it.
    /// </summary>
    private void SetButtonTooltipTag(string tag = "")
    {
        if (_uiSendButtonTooltip == null)
        {
            _uiSendButtonTooltip = SendItemsButton.gameObject.AddComponent<UiTextTooltip>();
        }
        _uiSendButtonTooltip.enabled = !string.IsNullOrEmpty(tag);
        _uiSendButtonTooltip.TooltipTranslationTag = tag;
    }

    /// <summary>
    /// Healing items are limited by the number of wounded defenders not yet healing: with 2 such
    /// defenders, a third HealWounds item in the box raises the notification. Other items are
    /// checked by comparing the copy saved before the latest box change with a projection built
    /// here from the live data and the current box.
    /// </summary>
    public void TryAddItemLimitReachedNotification(Item item, int itemChange)
    {
        Debug.Log("[Bastion] TryAddItemLimitReachedNotification. Item change: " + itemChange);
        BastionData beforeChangeData = new BastionData(_data);
        beforeChangeData.ApplyChanges(_bastionBoxBeforeSendInventory, false, false);
        if (item.HasComponent(ItemComponentType.HealWounds))
        {
            int woundedDefendersCount = _data.GetWoundedNotHealingDefenders().Count;
            if (_bastionBoxBeforeSendInventory.GetAmountOfItemsWithType(ItemComponentType.HealWounds) > woundedDefendersCount)
            {
                _uiNotificationButton = StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionItemLimitReached);
            }
        }
        else
        {
            bool itemExceededMaxAmount = BastionCalculator.CheckIfItemExceededMaxAmountAfterChange(item, itemChange, _bastionCachedDataBeforeInventoryChange, beforeChangeData);
            if (itemExceededMaxAmount)
            {
                _uiNotificationButton = StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionItemLimitReached);
            }
        }
    }

    /// <summary>
    /// Needs the tabs and garrison built by TryInitUiBastionTabs, because _uiGarrison is used
    /// without a check.
    /// </summary>
    private void RefreshTabs()
    {
        foreach (KeyValuePair<BastionDetailsTab, UiBastionDetailsTab> bastionTabEntry in _uiBastionDetailsTabs)
        {
            bastionTabEntry.Value.Refresh();
        }
        _uiGarrison.Refresh();
    }

    /// <summary>
    /// Fourteen UI slots are created once and reused. Each call marks the box inventory active
    /// again, rebinds the slots and redraws the items, because CloseThisWindow clears
    /// ActiveInventory.
    /// </summary>
    private void TryInitInventorySlots()
    {
        if (_uiInventorySlots == null || _uiInventorySlots.Count == 0)
        {
            _uiInventorySlots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(14, _bastionBoxBeforeSendInventory, BastionBoxSlotsHolder, null, true, false, false);
        }
        _bastionBoxBeforeSendInventory.ActiveInventory = true;
        _bastionBoxBeforeSendInventory.AssignInventorySlots(_uiInventorySlots);
        _bastionBoxBeforeSendInventory.ShowItemsInInventorySlots(false);
    }

    /// <summary>
    /// Fills the next-battle line, history button, defender counts and point difference. Dates and
    /// counts come from the live data, not the projection.
    /// </summary>
    private void InitBattleTextsAndSetHistoryButton()
    {
        BastionAttack nextAttack = StaticTagFinder.BastionManager != null ? StaticTagFinder.BastionManager.InitData.GetNextAttack() : null;
        if (nextAttack != null)
        {
            bool isNoneBattleState = _uiBattle.GetCurrentBattleState() == BattleState.None;
            bool enabledScouting = NightChoicesManager.EnabledScouting;
            // The attack day counts as revealed when the attack is flagged to always show, or
            // scouting has reached the day-reveal level, or it is battle day and the battle state
            // is not None.
            bool attackRevealed = nextAttack.AlwaysShowAttackInfo || StaticTagFinder.BastionManager.CurrentData.ScoutingLevel >= StaticTagFinder.BastionManager.InitData.LevelToSeeDayOfAttack || (StaticTagFinder.BastionManager.IsBattleDay() && !isNoneBattleState);
            string nextBattleTimeString = string.Empty;

            // Example: NextBattleDay 12 on day 9 gives the countdown text, 3 and the plural Days.
            // A difference of exactly 1 uses the singular, and an unrevealed day shows a question
            // mark instead of a number.
            if (_data.NextBattleDay == Castle.Day && attackRevealed)
            {
                nextBattleTimeString = LanguageManager.Translate("GuiBastionBattleToday");
            }
            else if (attackRevealed)
            {
                int day = _data.NextBattleDay - Castle.Day;
                nextBattleTimeString = string.Format("{0} {1} {2}", LanguageManager.Translate("GuiBastionBattleCountdown"), day, day == 1 ? LanguageManager.Translate("Day") : LanguageManager.Translate("Days"));
            }
            else
            {
                nextBattleTimeString = string.Format("{0} ? {1}", LanguageManager.Translate("GuiBastionBattleCountdown"), LanguageManager.Translate("Days"));
            }
            NextBattleText.gameObject.SetActive(true);
            NextBattleText.text = nextBattleTimeString;
            // Enemy strength has its own scouting threshold, and battle day alone reveals it
            // whatever the battle state.
            bool enemyPointsAreShow = nextAttack.AlwaysShowAttackInfo || StaticTagFinder.BastionManager.CurrentData.ScoutingLevel >= StaticTagFinder.BastionManager.InitData.LevelToSeeStrengthOfAttack || StaticTagFinder.BastionManager.IsBattleDay();
            _uiBattle.SetUiEnemyPoints(enemyPointsAreShow);
            // The scouting hint tooltip is shown only while the date is hidden.
            NextBattleDateTooltip.gameObject.SetActive(!attackRevealed);
        }
        else
        {
            // With no upcoming attack left, 'today' is shown only while the simulator holds a
            // current attack and the first battle is incoming. Otherwise the line is hidden.
            BastionAttack nextBattle = StaticTagFinder.BastionManager != null ? StaticTagFinder.BastionManager.BattleSimulator.CurrentAttackData : null;
            if (nextBattle != null && _uiBattle.GetCurrentBattleState() == BattleState.IncomingFirstBattle)
            {
                NextBattleText.text = LanguageManager.Translate("GuiBastionBattleToday");
                NextBattleText.gameObject.SetActive(true);
            }
            else
            {
                NextBattleText.gameObject.SetActive(false);
            }
        }

        // History is offered once at least one battle summary exists.
        BattleHistoryButton.gameObject.SetActive(StaticTagFinder.BastionManager != null ? StaticTagFinder.BastionManager.BattleSummaryResults.Count > 0 : false);

        DefendersCountText.text = _data.GetHealthyBastionDefenders().Count.ToString();
        // The wounded image and count are hidden entirely when nobody is wounded or sick.
        int woundedOrSickDefendersCount = _data.GetWoundedOrSickBastionDefenders().Count;
        WoundedSoldiersImage.gameObject.SetActive(woundedOrSickDefendersCount > 0);
        WoundedOrSickDefendersCountText.text = woundedOrSickDefendersCount > 0 ? woundedOrSickDefendersCount.ToString() : string.Empty;
        WoundedOrSickDefendersCountText.gameObject.SetActive(woundedOrSickDefendersCount > 0);

        SetOurPointsText();
    }

    /// <summary>
    /// Passes the projected gain in defense value to the battle UI. The int cast truncates toward
    /// zero, so 152.7 against 140.2 shows 12.
    /// </summary>
    private void SetOurPointsText()
    {
        float ourPoints = _bastionChangedData.GetDefenseValue();
        Debug.LogFormat("[Bastion] Our defense points: {0}", ourPoints);
        _uiBattle.SetAdditionalPoints((int)(ourPoints - _data.GetDefenseValue()), true);
    }

    /// <summary>
    /// Each bar gets the live and projected values, with and without loss items, plus the maximum.
    /// </summary>
    private void UpdateBars()
    {
        BastionBattleResultData lastBattleResult = StaticTagFinder.BastionManager != null ? StaticTagFinder.BastionManager.GetBattleResultForDay(Castle.Day - 1) : null;
        // If yesterday's battle lowered armament, the loss is added back before comparing. Live 40
        // with a change of -15 gives 55, so a projection of 50 is coloured LessValueColor, 55
        // DefaultActualValueColor and 60 AddedValueColor. A missing manager or battle result takes
        // the plain branch.
        if (lastBattleResult != null && lastBattleResult.ArmamentChange < 0)
        {
            float modifiedArmamentValue = _data.ArmamentValueCountingLossItems - lastBattleResult.ArmamentChange;

            if (modifiedArmamentValue > _bastionChangedData.ArmamentValueCountingLossItems)
            {
                _uiArmamentValueBar.SetTextColor(LessValueColor);
            }
            else if (modifiedArmamentValue == _bastionChangedData.ArmamentValueCountingLossItems)
            {
                _uiArmamentValueBar.SetTextColor(DefaultActualValueColor);
            }
            else
            {
                _uiArmamentValueBar.SetTextColor(AddedValueColor);
            }
            _uiArmamentValueBar.UpdateBar(_data.ArmamentValueCountingLossItems, _data.ArmamentValue, _bastionChangedData.ArmamentValueCountingLossItems, _bastionChangedData.ArmamentValue, _data.MaxArmamentValue, true, false);
        }
        else
        {
            _uiArmamentValueBar.UpdateBar(_data.ArmamentValueCountingLossItems, _data.ArmamentValue, _bastionChangedData.ArmamentValueCountingLossItems, _bastionChangedData.ArmamentValue, _data.MaxArmamentValue, true, true);
        }
        float victuallingMaxVal = _data.Defenders.Count * _initData.MaxVictuallingPointsPerDefender;
        
        _uiDefenseValueBar.UpdateBar(_data.FortificationsValueCountingLossItems, _data.FortificationsValue, _bastionChangedData.FortificationsValueCountingLossItems, _bastionChangedData.FortificationsValue, _data.MaxFortificationsValue, true, true);
        // Victualling uses its first value for both value pairs and draws its second value on the
        // additional bar. Its text colour is always reset to the default.
        _uiVictuallingValueBar.UpdateBar(_data.VictuallingFirstValue, _data.VictuallingFirstValue, _bastionChangedData.VictuallingFirstValue, _bastionChangedData.VictuallingFirstValue, _data.MaxVictuallingFirstValue, false, false);

        _uiVictuallingValueBar.UiAdditionalProgressBar.UpdateBar(_data.VictuallingSecondValue, _bastionChangedData.VictuallingSecondValue, _data.MaxVictuallingSecondValue);
        _uiVictuallingValueBar.SetTextColor(DefaultActualValueColor);
    }

    /// <summary>
    /// Icons follow a fixed priority: food recovery, then water recovery, then bad water and food,
    /// water only, food only, and finally good food. Recovery means clearing with the penalty on
    /// and is read from the live data; the bad states are read from the projection; good food is
    /// read from the live data. If none applies, the section image is hidden.
    /// </summary>
    private void SetVictuallingIcon()
    {
        float firstVictuallingValuePercentage = _data.VictuallingFirstValue / _data.MaxVictuallingFirstValue * 100;
        float secondValuePercentage = _data.VictuallingSecondValue / _data.MaxVictuallingSecondValue * 100;
        bool waterHealing = _data.VictuallingStateWater.IsBadVictuallingClearing && _data.VictuallingStateWater.IsBadVictuallingPenaltyOn;
        bool foodHealing = _data.VictuallingStateFood.IsBadVictuallingClearing && _data.VictuallingStateFood.IsBadVictuallingPenaltyOn;
        bool newWaterState = _bastionChangedData.VictuallingStateWater.IsBadVictualling;
        bool newFoodState = _bastionChangedData.VictuallingStateFood.IsBadVictualling;
        bool newFoodStateIsGood = _data.VictuallingStateFood.IsGoodVictualling;

        if (foodHealing || foodHealing && waterHealing)
        {
            _uiVictuallingValueBar.SetSectionImage(true, RecoveringStomachSprite);
            _uiVictuallingValueBar.UiTextTooltip.TooltipTranslationTag = "TooltipBastionStarvingSoldiersRecovering";
        }
        else if (waterHealing)
        {
            _uiVictuallingValueBar.SetSectionImage(true, RecoveringStomachSprite);
            _uiVictuallingValueBar.UiTextTooltip.TooltipTranslationTag = "TooltipBastionStarvingSoldiersRecovering";
        }
        else if (newWaterState && newFoodState)
        {
            _uiVictuallingValueBar.SetSectionImage(true, NoWaterAndFoodSprite);
            _uiVictuallingValueBar.UiTextTooltip.TooltipTranslationTag = "TooltipBastionSoldiersStarvingDehydrated";
        }
        else if (newWaterState)
        {
            _uiVictuallingValueBar.SetSectionImage(true, NoWaterSprite);
            _uiVictuallingValueBar.UiTextTooltip.TooltipTranslationTag = "TooltipBastionSoldiersDehydrated";
        }
        else if (newFoodState)
        {
            _uiVictuallingValueBar.SetSectionImage(true, NoFoodSprite);
            _uiVictuallingValueBar.UiTextTooltip.TooltipTranslationTag = "TooltipBastionSoldiersStarving";
        }
        else if (newFoodStateIsGood)
        {
            _uiVictuallingValueBar.SetSectionImage(true, FullStomachSprite);
            _uiVictuallingValueBar.UiTextTooltip.TooltipTranslationTag = "TooltipBastionWellFedSoldiers";
        }
        else
        {
            _uiVictuallingValueBar.SetSectionImage(false, null);
        }
    }

    /// <summary>
    /// Detail popups open on hover only when no slide animation runs. Defenders maps to the
    /// garrison; the other tabs map to the dictionary.
    /// </summary>
    public void OnHoverStartsTab(BastionDetailsTab tab)
    {
        if (tab != BastionDetailsTab.Defenders)
        {
            _uiBastionDetailsTabs[tab].SetActive(!_isOpenAnimationPlaying && !_isCloseAnimationPlaying);
        }
        else
        {
            _uiGarrison.SetActive(!_isOpenAnimationPlaying && !_isCloseAnimationPlaying);
        }
    }

    /// <summary>
    /// Hiding needs no animation check.
    /// </summary>
    public void OnHoverEndsTab(BastionDetailsTab tab)
    {
        if (tab != BastionDetailsTab.Defenders)
        {
            _uiBastionDetailsTabs[tab].SetActive(false);
        }
        else
        {
            _uiGarrison.SetActive(false);
        }
    }

    public void CloseWindowClick()
    {
        CloseWindow();
    }

    /// <summary>
    /// Accept action of the unsent-items dialog. Staged items are moved back to the common
    /// inventory before closing.
    /// </summary>
    private void AcceptActionClick()
    {
        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(_bastionBoxBeforeSendInventory, StaticTagFinder.CommonInventory.Inventory);
        CloseWindow(null);
    }
    public void ShowBattleHistoryClick()
    {
        StaticTagFinder.WindowsManager.UiWindowDaySummary.InitWindowAsBattleHistory();
    }

    /// <summary>
    /// Outside the editor this undoes what OpenThisWindow set up: box inventory inactive, common
    /// inventory button enabled, its tooltip restored and the slot condition detached. The common
    /// inventory window also closes unless another open window still uses it. The battle UI is then
    /// told, the last limit notification is removed and the slide-out starts.
    /// </summary>
    protected override void CloseThisWindow(Character character)
    {
        if (!SiegeEditorMainController.IsEditor)
        {
            _bastionBoxBeforeSendInventory.ActiveInventory = false;
            CloseButton.RefreshSprites();
            StaticTagFinder.WindowsManager.UiWindowCommonInventory.SetButtonInteractable(true);
            StaticTagFinder.CommonInventory.SetButtonTooltipActiveInActiveWindow(true);
            StaticTagFinder.CommonInventory.Inventory.SlotCondition -= ShouldBeBlocked;
            if (!StaticTagFinder.WindowsManager.IsAnyWindowOpenedWithCommonInventory(this))
            {
                StaticTagFinder.WindowsManager.UiWindowCommonInventory.CloseWindow(null);
            }
        }
        else
        {
            EditorSTF.UiEditorManager.ScreenBlock.SetActive(false);
        }

        _uiBattle.OnBastionPanelClosed();
        if (_uiNotificationButton != null)
        {
            StaticTagFinder.UiNotificationsManager.DeleteUiNotificationButton(_uiNotificationButton);
        }
        CloseWindowAnimation();
    }

    /// <summary>
    /// Set only for the duration of the CloseWindow call in SendToBastionClick, so sending skips
    /// the unsent-items confirmation.
    /// </summary>
    private bool _skipConfirmation;

    /// <summary>
    /// There are three outcomes. During the open animation, a close request only finishes the
    /// animation. With items still in the bastion box and no skip flag, a confirmation dialog opens
    /// with AcceptActionClick as its accept action. Otherwise the base close runs.
    /// </summary>
    public override void CloseWindow(Character character = null, bool selectPreviousCharacter = true)
    {
        if (_isOpenAnimationPlaying)
        {
            SkipOpenWindowAnimation();
        }
        else if (_bastionBox != null && _bastionBox.BeforeSendInventory.Items.Count > 0 && !_skipConfirmation)
        {
            StaticTagFinder.WindowsManager.UiWindowGameDecision.Init(AcceptActionClick, LanguageManager.Translate("GuiBastionBoxActionNotCompleteConfirmation"), null, null, true, false, false);
        }
        else
        {
            base.CloseWindow(character, selectPreviousCharacter);
        }
    }

    /// <summary>
    /// The next-battle panel appears only with no battle or before the first battle. Attaching
    /// ShouldBeBlocked and then refreshing the common inventory applies the condition to its
    /// current items straight away.
    /// </summary>
    protected override void OpenThisWindow(Character Character)
    {
        UiHolder.gameObject.SetActive(true);
        BannersHolder.gameObject.SetActive(true);
        BattleState battleState = _uiBattle.GetCurrentBattleState();
        NextBattlePanel.SetActive(battleState == BattleState.None || battleState == BattleState.IncomingFirstBattle);
        if (!SiegeEditorMainController.IsEditor)
        {
            StaticTagFinder.CommonInventory.SetButtonTooltipActiveInActiveWindow(false);
            StaticTagFinder.CommonInventory.Inventory.SlotCondition += ShouldBeBlocked;
            StaticTagFinder.CommonInventory.Inventory.Refresh();
            StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.Bastion);
            StaticTagFinder.WindowsManager.UiWindowCommonInventory.SetButtonInteractable(false);
        }
        OpenWindowAnimation();
    }

    /// <summary>
    /// Returns false for items the bastion can take and true for all others. A healing item returns
    /// false while at least one defender needs that healing and is not yet healing. Other items
    /// return false when their Id appears in an available pack: armament always, fortifications and
    /// victualling only once unlocked.
    /// </summary>
    private bool ShouldBeBlocked(Item item)
    {
        if (item.HasComponent(ItemComponentType.HealWounds) && _data.GetWoundedNotHealingDefenders().Count > 0)
        {
            return false;
        }
        if (item.HasComponent(ItemComponentType.HealSickness) && _data.GetSickNotHealingDefenders().Count > 0)
        {
            return false;
        }

        List<BastionItemPackInGame> availableItemPacks = new List<BastionItemPackInGame>();
        if (BastionManager.FortificationsUnlocked)
        {
            availableItemPacks.AddRange(_data.FortificationsItemPacks);
        }
        availableItemPacks.AddRange(_data.ArmamentItemPacks);
        if (BastionManager.VictuallingUnlocked)
        {
            availableItemPacks.AddRange(_data.VictuallingItemPacks);
        }

        for (int i = 0; i < availableItemPacks.Count; i++)
        {
            BastionItemPackInGame pack = availableItemPacks[i];
            for (int j = 0; j < pack.BastionItems.Length; j++)
            {
                if (pack.BastionItems[j].Id == item.Id)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Snaps UiHolder and the banners to their start positions and pauses any running close tweens
    /// so they stop writing positions. It then starts the slide and a real-time coroutine that
    /// activates the UI after _openWindowTime.
    /// </summary>
    private void OpenWindowAnimation()
    {
        _battleState = _uiBattle.GetCurrentBattleState();
        _isOpenAnimationPlaying = true;
        CloseButton.gameObject.SetActive(false);
        BannersHolder.anchoredPosition = new Vector2(0, -_bannersOffset);
        UiHolder.offsetMax = new Vector2(UiHolder.offsetMax.x, _closedOffset);
        // With no battle or only an incoming first battle, the battle UI is hidden during the
        // slide and shown again on activation. In other states it is left as it is.
        if (_battleState == BattleState.None || _battleState == BattleState.IncomingFirstBattle)
        {
            _uiBattle.gameObject.SetActive(false);
            _openWindowDelayCoroutine = StartCoroutine(ActivateUiElementsWithDelay(_openWindowTime));
        }
        else
        {
            _openWindowDelayCoroutine = StartCoroutine(ActivateUiElementsWithDelay(_openWindowTime, true));
        }

        if (_closeWindowLTD1 != null)
        {
            _closeWindowLTD1.pause();
        }
        if (_closeWindowLTD2 != null)
        {
            _closeWindowLTD2.pause();
        }

        // With default values, UiHolder.offsetMax.y moves from 1080 to 0. setIgnoreTimeScale keeps
        // the tween running when the time scale is zero.
        _openWindowLTD1 = LeanTween.value(gameObject, _closedOffset, _openedOffset, _openWindowTime)
            .setOnUpdate((float val) =>
            {
                UiHolder.offsetMax = new Vector2(UiHolder.offsetMax.x, -val);
            })
            .setIgnoreTimeScale(true)
            .setEase(_openWindowLeanTweenType);
        // Banners drop from y 100 to -100, starting after _bannersShowDelay.
        _openWindowLTD2 = LeanTween.value(gameObject, -_bannersOffset, _bannersOffset, _bannersMoveTime)
            .setOnUpdate((float val) =>
            {
                BannersHolder.anchoredPosition = new Vector2(0, val);
            })
            .setIgnoreTimeScale(true)
            .setEase(_openWindowBannersLeanTweenType)
            .setDelay(_bannersShowDelay);
    }

    /// <summary>
    /// Stops both open tweens and jumps to their end values. If activation is still pending, it
    /// runs now with the skip flag derived from the state stored at open.
    /// </summary>
    public void SkipOpenWindowAnimation()
    {
        _openWindowLTD1.pause();
        _openWindowLTD2.pause();
        UiHolder.offsetMax = new Vector2(UiHolder.offsetMax.x, -_openedOffset);
        BannersHolder.anchoredPosition = new Vector2(0, _bannersOffset);
        if (_openWindowDelayCoroutine != null)
        {
            StopCoroutine(_openWindowDelayCoroutine);
            _openWindowDelayCoroutine = null;
            ActivateUiElements(_battleState != BattleState.None && _battleState != BattleState.IncomingFirstBattle);
        }
    }

    /// <summary>
    /// Ends the open animation. Outside the editor it opens the common inventory beside this window
    /// with its close button hidden. It then shows this window's close button, clears the open flag
    /// and shows the food and walls tutorials when those sections' DisabledImage objects are
    /// inactive.
    /// </summary>
    private void ActivateUiElements(bool skipBattlePanel = false)
    {
        if (!SiegeEditorMainController.IsEditor)
        {
            StaticTagFinder.CommonInventory.CommonInventoryButtonClick();
            StaticTagFinder.WindowsManager.UiWindowCommonInventory.SetCloseButtonActiveState(false);
        }
        
        CloseButton.gameObject.SetActive(true);
        _isOpenAnimationPlaying = false;
        if (_uiVictuallingValueBar.DisabledImage.gameObject.activeSelf == false && StaticTagFinder.TutorialsManager != null)
        {
            StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.BastionFood);
        }
        if (_uiDefenseValueBar.DisabledImage.gameObject.activeSelf == false && StaticTagFinder.TutorialsManager != null)
        {
            StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.BastionWalls);
        }
        if (!skipBattlePanel)
        {
            _uiBattle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// WaitForSecondsRealtime matches the tweens' unscaled timing, so activation lines up with the
    /// slide whatever the time scale.
    /// </summary>
    private IEnumerator ActivateUiElementsWithDelay(float delay, bool skipBattlePanel = false)
    {
        yield return new WaitForSecondsRealtime(delay);
        ActivateUiElements(skipBattlePanel);
    }

    /// <summary>
    /// Hides the UI after the slide-out, clears the close flag and brings back the battle UI if
    /// CloseWindowAnimation hid it.
    /// </summary>
    private IEnumerator DeactivateUiElementsWithdDelay(float delay, bool skipBattlePanel = false)
    {
        yield return new WaitForSecondsRealtime(delay);
        UiHolder.gameObject.SetActive(false);
        _isCloseAnimationPlaying = false;
        if (!skipBattlePanel)
        {
            _uiBattle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Mirrors the open animation. It hides the battle UI in the same states, slides the holder out
    /// and raises the banners after _bannersHideDelay.
    /// </summary>
    private void CloseWindowAnimation()
    {
        _isCloseAnimationPlaying = true;
        BattleState battleState = _uiBattle.GetCurrentBattleState();
        UiHolder.offsetMax = new Vector2(UiHolder.offsetMax.x, _openedOffset);
        if (battleState == BattleState.None || battleState == BattleState.IncomingFirstBattle)
        {
            _uiBattle.gameObject.SetActive(false);
            StartCoroutine(DeactivateUiElementsWithdDelay(_closeWindowTime));
        }
        else
        {
            StartCoroutine(DeactivateUiElementsWithdDelay(_closeWindowTime, true));
        }
        _closeWindowLTD1 = LeanTween.value(gameObject, _openedOffset, _closedOffset, _closeWindowTime)
            .setOnUpdate((float val) =>
            {
                UiHolder.offsetMax = new Vector2(UiHolder.offsetMax.x, -val);
            })
            .setIgnoreTimeScale(true)
            .setEase(_closeWindowLeanTweenType);
        _closeWindowLTD2 = LeanTween.value(gameObject, _bannersOffset, -_bannersOffset, _bannersMoveTime)
            .setOnUpdate((float val) =>
            {
                BannersHolder.anchoredPosition = new Vector2(0, val);
                // Once the banners reach y 100 they are deactivated. OpenThisWindow activates them
                // again.
                if (val >= -_bannersOffset)
                {
                    BannersHolder.gameObject.SetActive(false);
                }
            })
            .setIgnoreTimeScale(true)
            .setEase(_closeWindowBannersLeanTweenType)
            .setDelay(_bannersHideDelay);
    }

    /// <summary>
    /// Unlocks the box action, then closes without the confirmation so the staged items stay in the
    /// box. The flag is reset right after closing. Only then is the selected character sent and the
    /// bastion panel button disabled.
    /// </summary>
    public void SendToBastionClick()
    {
        _bastionBox.UnlockSendingAction();
        _skipConfirmation = true;
        CloseWindow(null);
        _skipConfirmation = false;
        _bastionBox.SendSelectedCharacterToWork();
        SetBastionPanelButtonInteractable(false);
    }

    public void UnlockUiVictuallingSection()
    {
        _uiVictuallingValueBar.UnlockSection();
    }

    public void UnlockUiFortificationsSection()
    {
        _uiDefenseValueBar.UnlockSection();
    }

    /// <summary>
    /// The button is interactable only when requested and SendingAvailable is false on the box. The
    /// tooltip tells which of the two cases applies.
    /// </summary>
    public void SetBastionPanelButtonInteractable(bool state)
    {
        bool buttonInteractable = state && !_bastionBox.SendingAvailable;
        UiBastionButton.SetButtonInteractable(buttonInteractable, false);
        if (buttonInteractable)
        {
            UiBastionButton.InitTooltip("TooltipBastionButton");
        }
        else
        {
            UiBastionButton.InitTooltip("TooltipBastionButtonItemsReadyToSend");
        }
    }

    /// <summary>
    /// Issue entries are created once for every BastionIssue value, in enum order.
    /// </summary>
    private void UpdateIssues()
    {
        if (!_issuesInitialized)
        {
            BastionIssue[] issues = (BastionIssue[])System.Enum.GetValues(typeof(BastionIssue));
            for (int i = 0; i < issues.Length; i++)
            {
                UiBastionIssue uiIssue = Instantiate(UiBastionIssuePrefab, BastionIssuesHolder);
                uiIssue.Init(issues[i]);
                _uiIssues.Add(uiIssue);
            }
            _issuesInitialized = true;
        }

        List<BastionIssue> cuurentIssues = BastionStatusChecker.GetBastionIssues(_bastionChangedData);

        // At most five issues are shown, chosen in enum order. With seven current issues, the
        // first five matching entries are activated and every later entry is hidden.
        int shownIssuesCount = 0;
        for (int i = 0; i < _uiIssues.Count; i++)
        {
            UiBastionIssue uiIssue = _uiIssues[i];
            if (shownIssuesCount < 5)
            {
                uiIssue.SetActiveState(cuurentIssues.Contains(uiIssue.BastionIssue));
                if (uiIssue.IsActive)
                {
                    shownIssuesCount++;
                }
            }
            else
            {
                _uiIssues[i].SetActiveState(false);
            }
        }
    }

    /// <summary>
    /// Maps an item id to its position in one flat list of all bastion items, built on the first
    /// lookup.
    /// </summary>
    private Dictionary<int, int> _itemUiIndexes = new Dictionary<int, int>();

    /// <summary>
    /// Indexes run across armament packs first, then fortification, then victualling. Armament
    /// packs of 3 and 2 items give indexes 0 to 4, and the first fortification item gets 5. An
    /// unknown id logs an error and returns -1. An id that appears in two packs makes
    /// Dictionary.Add throw during the build.
    /// </summary>
    public int GetUiItemIndex(int itemId)
    {
        if (!_indexesInitialized)
        {
            List<BastionItemPack> bastionItemPacks = new List<BastionItemPack>();
            bastionItemPacks.AddRange(_initData.ArmamentItemPacks);
            bastionItemPacks.AddRange(_initData.FortificationItemPacks);
            bastionItemPacks.AddRange(_initData.VictuallingItemPacks);
            List<BastionItem> bastionitems = new List<BastionItem>();
            int index = 0;
            for (int i = 0; i < bastionItemPacks.Count; i++)
            {
                for (int j = 0; j < bastionItemPacks[i].BastionItems.Count; j++)
                {
                    _itemUiIndexes.Add(bastionItemPacks[i].BastionItems[j].ItemID, index);
                    index++;
                }
            }
            _indexesInitialized = true;
        }

        if (_itemUiIndexes.ContainsKey(itemId))
        {
            return _itemUiIndexes[itemId];
        }
        else
        {
            Debug.LogError("Can't get item ui index for item: " + itemId);
            return -1;
        }
    }

    protected override void RefreshThisWindow()
    {
    }

    /// <summary>
    /// Opening always plays the inventory open sound.
    /// </summary>
    protected override void PlaySoundOnOpening()
    {
        StaticTagFinder.AudioController.PlayOpenInventorySoundEffect();
    }

    /// <summary>
    /// The close sound is skipped while the common inventory window is still open.
    /// </summary>
    protected override void PlaySoundOnClose()
    {
        if (StaticTagFinder.WindowsManager != null && !StaticTagFinder.WindowsManager.UiWindowCommonInventory.IsWindowOpen())
        {
            StaticTagFinder.AudioController.PlayCloseInventorySoundEffect();
        }
    }
}
