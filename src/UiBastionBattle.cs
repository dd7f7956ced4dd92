/*
 * Drives the bastion battle bar UI: two opposing points bars split at a cutter, darkening overlays
 * that fill over a battle's real-time length, floating "+N" change labels and a notification
 * strip. SetBattleState and the bastion panel open and close handlers decide which holders are
 * visible and then call RefreshPointsValues. That method turns defense and enemy power into a
 * clamped fill amount and either snaps the bar or tweens it. Point changes are buffered in
 * per-tick counters and subtracted from the shown totals until the next battle state clears them.
 * UpdateTick, registered with the load balancer outside the editor, advances the darkening
 * according to _animationState. Notifications either show at once or are handed to the battle
 * simulator with a delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiBastionBattle : MonoBehaviour, ILoadBalancerTick
{
    /// <summary>
    /// Last state passed to SetBattleState; the panel handlers, the highlight logic and the point
    /// setters all branch on it.
    /// </summary>
    private BattleState _currentState;

    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI OurPointsText;
    public TextMeshProUGUI EnemyPointsText;
    public TextMeshProUGUI AdditionalPointsText;
    public TextMeshProUGUI EnemyAdditionalPointsText;
    public TextMeshProUGUI NotificationText;

    public RectTransform NotificationsHolder;
    public GameObject UiHolder;
    public RectTransform BarAndPointsHolder;

    public GameObject GlowPrefab;
    public UiTextTooltip NextBattleEnemyPowerTooltip;
    public RectTransform OurPointsGlowHolder;
    public RectTransform EnemyPowerGlowHolder;

    public Image OurPointsBarImage;
    public Image EnemyPointsBarImage;
    public GameObject LeftBarHighlight;
    public GameObject RightBarHighlight;
    public Image NotificationsHolderImage;
    public Image OurPointsDarkenImage;
    public Image EnemyPointsDarkenImage;
    public Image NotificationImage;
    public Image NotificationBarImage;
    public Image HiddenPowerImage;

    public Image AllyBanner;
    public Image EnemyBanner;

    public RectTransform BarCutterHolderTransform;
    public GameObject BarCutter;

    public Image BarFlashImage;

    /// <summary>
    /// Selects what UpdateTick does: None keeps the darken bars full, FillingDarkenBars advances
    /// them, and FlashingValues only accumulates _flashingValuesFadingTimer.
    /// </summary>
    private UiBattleAnimationState _animationState;
    private int _loadBalancerId;
    /// <summary>
    /// Our-side points gained during the current battle tick. They are subtracted from the defense
    /// value, so the bar shows the earlier total with this amount in a separate "+N" label until
    /// ResetAdditionalPoints zeroes it.
    /// </summary>
    private int _addedPointsThisTick;
    /// <summary>
    /// Last value passed with addedInBastionPanel; each call replaces it rather than adding to it.
    /// </summary>
    private int _addedPointsInBastionPanel;

    /// <summary>
    /// Real enemy power change accumulated by SetAdditionalEnemyPoints; it affects the UI only
    /// after being copied into _visibleEnemyPointsChangeThisTick.
    /// </summary>
    private int _enemyPointsChangeThisTick;
    /// <summary>
    /// Enemy change currently shown; subtracted from CurrentEnemyPower in the same way as
    /// _addedPointsThisTick.
    /// </summary>
    private int _visibleEnemyPointsChangeThisTick;

    /// <summary>
    /// Battle bounds in game minutes; their difference, converted to real time, is the full length
    /// of the darkening fill.
    /// </summary>
    private int _startBattleInGameMinutes;
    private int _endBattleInGaneMinutes;
    private float _currentAnimationTime;
    /// <summary>
    /// Seconds spent in FlashingValues. ResumeDarkeningAnimation keeps this value, and UpdateTick
    /// then uses it to speed up the darkening.
    /// </summary>
    private float _flashingValuesFadingTimer;
    /// <summary>
    /// Target fill of our bar, computed by RefreshPointsValues; UpdateDarkenBars also uses it as
    /// the split point between the two overlays.
    /// </summary>
    private float _desiredFillAmount;

    /// <summary>
    /// Together with _maxBarValue this keeps the fill between 0.35 and 0.65, so neither side's bar
    /// drops below 35 percent whatever the points ratio.
    /// </summary>
    private float _minBarValue = 0.35f;
    private float _maxBarValue = 0.65f;
    /// <summary>
    /// Doubles the distance of the raw ratio from 0.5 before the fill is clamped; see
    /// RefreshPointsValues.
    /// </summary>
    private float _barMultiplier = 2f;
    private float _barMoveTime = 0.75f;

    private float _barGlowFadeOutTime = 0.30f;
    private float _barGlowFadeInTime = 0.30f;

    /// <summary>
    /// Used when StartDarkeningAnimation arrives during FlashingValues: our darken image fades out
    /// from 1.5 s (this delay minus the lightening time) to 2.5 s, then snaps back to _maxAlpha at
    /// 2.7 s.
    /// </summary>
    private float _lightenDelay = 2.50f;
    private float _maxAlpha = 0.68f;
    private float _lighteningTime = 1.00f;

    private Vector2 _defaultScalePointsVector = Vector2.one;
    /// <summary>
    /// Scale the points labels pop to before they return to _defaultScalePointsVector.
    /// </summary>
    private Vector2 _scaledPointsVector = new Vector2(1.4f, 1.4f);
    private float _scalePointsTime = 0.75f;
    /// <summary>
    /// Gap in the middle of AnimatePoints during which the label is fully transparent.
    /// </summary>
    private float _scalePointsInvisibleTime = 0.1f;

    private float _notificationFadeOutTime = 0.4f;
    private float _notificationFadeInTime = 0.4f;
    private float _notificationInvisibleTime = 0.1f;

    /// <summary>
    /// Makes LoadImages take effect only once; later calls do nothing.
    /// </summary>
    private bool _imagesLoaded;

    private void Start()
    {
        AddLoadBalancerTick();
    }

    private void OnDestroy()
    {
        RemoveLoadBalancerTick();
    }

    /// <summary>
    /// Queried on every read, so the visibility checks always use the window's current open state.
    /// </summary>
    private bool _isBastionPanelOpen
    {
        get
        {
            return StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen();
        }
    }

    /// <summary>
    /// In the editor the data comes from the bastion editor instead of the runtime manager; every
    /// points calculation reads through this property.
    /// </summary>
    private BastionData _bastionData
    {
        get
        {
            if (SiegeEditorMainController.IsEditor)
                return EditorSTF._UiBastionEditor.BastionData;
            else
                return StaticTagFinder.BastionManager.CurrentData;
        }
    }

    /// <summary>
    /// Applies the nation art once. The defending nation supplies our banner and bar sprite and the
    /// attacking nation supplies the enemy's, with both nations read from the editor or the loaded
    /// mod settings.
    /// </summary>
    public void LoadImages()
    {
        if (!_imagesLoaded)
        {
            NationType defendingNation = SiegeEditorMainController.IsEditor ? 
                EditorSTF.ModData.ModGeneralSettings.DefendingNation
                : StaticTagFinder.LoadingManager.CurrentModData.ModGeneralSettings.DefendingNation;
            NationType attackingNation = SiegeEditorMainController.IsEditor ?
                EditorSTF.ModData.ModGeneralSettings.AttackingNation
                : StaticTagFinder.LoadingManager.CurrentModData.ModGeneralSettings.AttackingNation;

            SingleNation defendingNationData = StaticTagFinder.IODatabase.NationsData.Find(x => x.NationType == defendingNation);
            SingleNation attackingNationData = StaticTagFinder.IODatabase.NationsData.Find(x => x.NationType == attackingNation);

            AllyBanner.sprite = defendingNationData.BarBanner;
            EnemyBanner.sprite = attackingNationData.BarBanner;

            OurPointsBarImage.sprite = defendingNationData.BarHighlighted;
            EnemyPointsBarImage.sprite = attackingNationData.BarHighlighted;

            _imagesLoaded = true;
        }
    }

    /// <summary>
    /// Called through the ILoadBalancerTick registration made in AddLoadBalancerTick.
    /// </summary>
    public void UpdateTick()
    {
        switch (_animationState)
        {
            case UiBattleAnimationState.FillingDarkenBars:
                float battleDurationRealTime = Castle.GameMinutesToRealTime(_endBattleInGaneMinutes - _startBattleInGameMinutes);
                // Advances by deltaTime scaled by 1 + flashing time / battle length, which makes
                // up the time spent flashing. With a 10 s battle and 2 s flashed, each frame
                // counts 1.2 times, and the fill reaches 1 after about 8.3 s.
                _currentAnimationTime += Time.deltaTime + (Time.deltaTime * (_flashingValuesFadingTimer / battleDurationRealTime));
                // Not clamped here, so percent keeps growing past 1 while the state stays
                // FillingDarkenBars.
                float percent = _currentAnimationTime / battleDurationRealTime;
                UpdateDarkenBars(percent);
                break;

            case UiBattleAnimationState.FlashingValues:
                _flashingValuesFadingTimer += Time.deltaTime;
                break;

            case UiBattleAnimationState.None:
                // Reapplied on every tick while idle, so the bars stay full between animations.
                SetFullDarkenBars();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// During FlashingValues the state is left unchanged: _lightenDelay goes to the battle
    /// simulator's delayed darken call, and our darken overlay fades out and back. In any other
    /// state the flashing timer is zeroed and the fill starts at once.
    /// </summary>
    public void StartDarkeningAnimation(int startBattleInGameMinutes, int endBattleInGaneMinutes)
    {
        _startBattleInGameMinutes = startBattleInGameMinutes;
        _endBattleInGaneMinutes = endBattleInGaneMinutes;

        if(_animationState == UiBattleAnimationState.FlashingValues)
        {
            StaticTagFinder.BastionManager.BattleSimulator.InitUiBattleDarkenAnimationWithDelay(_lightenDelay);
            LeanTween.alpha(OurPointsDarkenImage.rectTransform, 0f, _lighteningTime).setDelay(_lightenDelay - _lighteningTime);
            LeanTween.alpha(OurPointsDarkenImage.rectTransform, _maxAlpha, 0f).setDelay(_lightenDelay + 0.2f);
        } 
        else
        {
            Debug.Log("StartDarkeningAnimation");

            _flashingValuesFadingTimer = 0f;
            _animationState = UiBattleAnimationState.FillingDarkenBars;
        }
    }

    /// <summary>
    /// Enters FillingDarkenBars without touching the timers, so _currentAnimationTime and the
    /// accumulated flashing time carry over.
    /// </summary>
    public void ResumeDarkeningAnimation()
    {   
        Debug.Log("ResumeDarkeningAnimation");
        _animationState = UiBattleAnimationState.FillingDarkenBars;
    }

    /// <summary>
    /// Clears the battle bounds and the elapsed time but keeps _animationState and the flashing
    /// timer; ResetAnimationValues also clears those and returns to None.
    /// </summary>
    public void ResetDarkeningAnimation()
    {
        Debug.Log("ResetDarkeningAnimation");
        _startBattleInGameMinutes = 0;
        _endBattleInGaneMinutes = 0;
        _currentAnimationTime = 0;
    }

    public void ResetAnimationValues()
    {
        Debug.Log("ResetAnimationValues");
        _startBattleInGameMinutes = 0;
        _endBattleInGaneMinutes = 0;
        _currentAnimationTime = 0;
        _flashingValuesFadingTimer = 0;
        _animationState = UiBattleAnimationState.None;
    }

    /// <summary>
    /// Handle bastion battle state
    /// </summary>
    public void SetBattleState(BattleState state, BastionBattleResultData resultData = null, bool useBarMoveAnimation = true)
    {
        // UiHolder stays up in any battle state or while the bastion panel is open. The bar and
        // points need a running or finished battle or the open panel, and notifications show only
        // in the three battle states.
        UiHolder.SetActive(state != BattleState.None || _isBastionPanelOpen);
        BarAndPointsHolder.gameObject.SetActive(state == BattleState.OngoingBattle || state == BattleState.AllBattlesFinished
            || state == BattleState.FirstBattleStarted || _isBastionPanelOpen);
        NotificationsHolder.gameObject.SetActive(state == BattleState.OngoingBattle
            || state == BattleState.AllBattlesFinished || state == BattleState.FirstBattleStarted);

        // Stored before the switch because RefreshPointsValues and SetBarLeftAndRightHighlights
        // branch on it.
        _currentState = state;

        switch (state)
        {
            case BattleState.None:
                break;

            case BattleState.IncomingFirstBattle:
                // Every non-None state clears the per-tick point changes first, so the refresh
                // below shows full totals.
                ResetAdditionalPoints();
                SetFullDarkenBars();
                HeaderText.text = string.Empty;
                break;

            case BattleState.FirstBattleStarted:
                StaticTagFinder.BastionManager.UnlockFortifications();
                ResetAdditionalPoints();
                HeaderText.text = LanguageManager.Translate("GuiBattleHeader");
                break;

            case BattleState.OngoingBattle:
                ResetAdditionalPoints();
                HeaderText.text = LanguageManager.Translate("GuiBattleHeader");    
                break;

            case BattleState.AllBattlesFinished:
                ResetAdditionalPoints();
                HeaderText.text = LanguageManager.Translate("GuiBattleFinishedHeader");
                break;
            default:
                break;
        }

        // Runs after the switch, so the cleared counters and the new state decide whether the bar
        // snaps or tweens.
        RefreshPointsValues(useBarMoveAnimation);
        SetBarLeftAndRightHighlights();

        // The first battle's result is not announced; in other states the result adds ally and
        // enemy notifications.
        if (resultData != null && state != BattleState.FirstBattleStarted)
            TryAddNotification(resultData);


        // Music is chosen again on every state change, including None.
        StaticTagFinder.AudioController.PlayMusicBasedOnGameMode(StaticTagFinder.GameModeManager.ActualMode, true);
    }

    /// <summary>
    /// Handle bastion panel on/off
    /// </summary>
    public void OnBastionPanelOpened()
    {
        // Opening the panel always shows the bar and snaps the values without animation. Our label
        // shows the panel gain plus the tick gain, and the enemy label shows any nonzero visible
        // change, negative values included.
        UiHolder.SetActive(true);
        BarAndPointsHolder.gameObject.SetActive(true);        

        RefreshPointsValues(false);
        int pointsChangeValue = _addedPointsInBastionPanel + _addedPointsThisTick;
        AdditionalPointsText.text = pointsChangeValue > 0 ? string.Format("+{0}", pointsChangeValue) : string.Empty;
        AdditionalPointsText.gameObject.SetActive(pointsChangeValue > 0);

        EnemyAdditionalPointsText.text = _visibleEnemyPointsChangeThisTick != 0 ? _visibleEnemyPointsChangeThisTick.ToString() : string.Empty;
        EnemyAdditionalPointsText.gameObject.SetActive(_visibleEnemyPointsChangeThisTick != 0);
        SetBarLeftAndRightHighlights();

        // Outside battle the darken overlays are forced full.
        if (_currentState == BattleState.None || _currentState == BattleState.IncomingFirstBattle)
            SetFullDarkenBars();
    }

    public void OnBastionPanelClosed()
    {
        // Restores visibility from the stored state alone, since the panel no longer keeps the UI
        // up.
        UiHolder.SetActive(_currentState != BattleState.None);
        BarAndPointsHolder.gameObject.SetActive(_currentState == BattleState.OngoingBattle || _currentState == BattleState.AllBattlesFinished 
            || _currentState == BattleState.FirstBattleStarted);

        SetAdditionalPointsWhenBastionPanelIsClosed();
        SetBarLeftAndRightHighlights();
    }

    private void SetBarLeftAndRightHighlights()
    {
        bool showHighlights;
        // Highlights appear only before the first battle and mark the side with more displayed
        // points; for example, 50 against 40 lights the left bar, and a tie lights neither.
        if (_currentState == BattleState.None || _currentState == BattleState.IncomingFirstBattle)
            showHighlights = true;
        else
            showHighlights = false;

        // Uses the same subtraction as RefreshPointsValues, so the highlight matches the bar.
        float ourPointsValue = _bastionData.GetDefenseValue() - _addedPointsThisTick;
        float ourEnemyPointsValue = _bastionData.CurrentEnemyPower - _visibleEnemyPointsChangeThisTick;
        LeftBarHighlight.SetActive(showHighlights && ourPointsValue > ourEnemyPointsValue);
        RightBarHighlight.SetActive(showHighlights && ourEnemyPointsValue > ourPointsValue);
    }

    /// <summary>
    /// Used to repaint UI when language changed
    /// </summary>
    public void Refresh()
    {
        // Passes no result data, so no notification is added, and leaves useBarMoveAnimation at
        // its default of true.
        SetBattleState(_currentState);
    }

    /// <summary>
    /// Handle setting points on UI
    /// </summary>
    public void SetUiEnemyPoints(bool canSeeEnemyPower)
    {
        // Shows enemy power minus the visible change, matching the bar. Hidden power shows "?" and
        // switches the tooltip to the scouting tag.
        if (canSeeEnemyPower)
            EnemyPointsText.text = GetEnemyPointsText(_bastionData.CurrentEnemyPower - _visibleEnemyPointsChangeThisTick);
        else
            EnemyPointsText.text = "?";

        NextBattleEnemyPowerTooltip.TooltipTranslationTag = canSeeEnemyPower ? "TooltipBastionFlagEnemy" : "TooltipBastionEnemyPowerScoutingNeeded";
    }

    public void SetAdditionalEnemyPoints(int value)
    {
        // Only accumulates; nothing on screen changes until SetVisibleEnemyPointsChangeSameAsReal
        // is called.
        _enemyPointsChangeThisTick += value;
    }

    public void SetVisibleEnemyPointsChangeSameAsReal()
    {
        // Does nothing when the two values already match. Outside running battles it refreshes the
        // totals, animated only in AllBattlesFinished. During a battle it shows the raw change as
        // a label, with no plus sign, and pops it.
        if(_enemyPointsChangeThisTick != _visibleEnemyPointsChangeThisTick)
        {
            _visibleEnemyPointsChangeThisTick = _enemyPointsChangeThisTick;
            if (_currentState == BattleState.IncomingFirstBattle || _currentState == BattleState.None || _currentState == BattleState.AllBattlesFinished)
            {
                RefreshPointsValues(_currentState == BattleState.AllBattlesFinished);
            }
            else
            {
                EnemyAdditionalPointsText.text = _enemyPointsChangeThisTick.ToString();
                EnemyAdditionalPointsText.gameObject.SetActive(true);
                AnimateAdditionalPoints(EnemyAdditionalPointsText);
            }
        }
    }

    public void SetAdditionalPoints(int value, bool addedInBastionPanel = false)
    {
        if (addedInBastionPanel)
        {
            // The panel gain is shown together with the tick gain, and the pop plays only when the
            // positive total differs from the one shown before. Example: tick 3 with a previous
            // panel value of 2 shows +5; a new value of 4 gives +7 and animates, while 2 again
            // gives +5 with no animation.
            int pointsChangeValue = value + _addedPointsThisTick;
            AdditionalPointsText.text = pointsChangeValue > 0 ? string.Format("+{0}", pointsChangeValue) : string.Empty;
            AdditionalPointsText.gameObject.SetActive(pointsChangeValue > 0);
            if (pointsChangeValue > 0 && pointsChangeValue != _addedPointsInBastionPanel + _addedPointsThisTick)
                AnimateAdditionalPoints(AdditionalPointsText);
            _addedPointsInBastionPanel = value;
        }
        else if (_currentState == BattleState.IncomingFirstBattle || _currentState == BattleState.None || _currentState == BattleState.AllBattlesFinished)
        {
            RefreshPointsValues(_currentState == BattleState.AllBattlesFinished);
        }
        else
        {
            // In battle the gain accumulates across calls; for example, +3 followed by +2 shows
            // "+5".
            _addedPointsThisTick += value;
            AdditionalPointsText.text = string.Format("+{0}", _addedPointsThisTick);
            AdditionalPointsText.gameObject.SetActive(true);
            AnimateAdditionalPoints(AdditionalPointsText);
        }        
    }

    /// <summary>
    /// Reached only from OnBastionPanelClosed. A zero or negative tick gain blanks the label text
    /// but does not hide the label.
    /// </summary>
    private void SetAdditionalPointsWhenBastionPanelIsClosed()
    {
        //if we are in incoming attack state then ui will be refreshed when bastion panel closes.
        //if we are here then bastion panel was closed. Note that we dont want to animate because bastion panel is closing
        if (_currentState == BattleState.IncomingFirstBattle)
            RefreshPointsValues(false);
        else if (_addedPointsThisTick <= 0)
            AdditionalPointsText.text = string.Empty;
        else
        {
            AdditionalPointsText.text = string.Format("+{0}", _addedPointsThisTick);
            AdditionalPointsText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears only the tick counters and hides both labels; _addedPointsInBastionPanel is not
    /// cleared.
    /// </summary>
    private void ResetAdditionalPoints()
    {
        _addedPointsThisTick = 0;
        _enemyPointsChangeThisTick = 0;
        _visibleEnemyPointsChangeThisTick = 0;
        AdditionalPointsText.gameObject.SetActive(false);
        EnemyAdditionalPointsText.gameObject.SetActive(false);
    }

    private void TryAddNotification(BastionBattleResultData resultData)
    {
        //To niektore informacje moga sie pojawic z opoznieniem
        bool delayForAllyNotification = UnityEngine.Random.Range(0, 2) == 0;
        bool preventDelays = _currentState == BattleState.AllBattlesFinished;
        // A coin flip picks which side waits. When delayForAllyNotification is true, the ally
        // notice gets 1 s and the enemy notice 10 to 20 s (the int upper bound of Random.Range is
        // exclusive); when false it is the reverse. In AllBattlesFinished both notices get 1 s.
        float delayForAllyNotificationValue = !delayForAllyNotification && !preventDelays ? (UnityEngine.Random.Range(10, 21) * 1.00f) : 1f;
        // Both delays are at least 1, so every notice from this method goes through
        // SetBattleInfo's delayed branch.
        float delayForEnemyNotificationValue = delayForAllyNotification && !preventDelays ? (UnityEngine.Random.Range(10, 21) * 1.00f) : 1f;

        Debug.LogFormat("[Bastion notification] About allies: {0}. Delay for ally notification: {1}. Delay for enemy notification: {2}", 
            delayForAllyNotification, delayForAllyNotificationValue, delayForEnemyNotificationValue);

        // A lost game or a fled enemy produces a single ally-side notice and returns early.
        if (resultData.GameLost)
        {
            if (resultData.GameLostDueToMorale)
            {
                SetBattleInfo(BastionNotificationType.BastionMoraleLost, delayForAllyNotificationValue);
                return;
            }
            else
            {
                SetBattleInfo(BastionNotificationType.BattleNotEnoughSoldiers, delayForAllyNotificationValue);
                return;
            }
        }
        else if (resultData.EnemyFled)
        {
            SetBattleInfo(BastionNotificationType.BattleTickEnemyFled, delayForAllyNotificationValue);
            return;
        }

        // Otherwise the result type and the consequence category pick one ally notice plus one
        // enemy notice. A category outside the three listed adds only the enemy notice, and an
        // unlisted result type adds nothing.
        switch (resultData.BattleResult)
        {
            case BastionBattleConsequenceType.BigVictory:
                switch (resultData.BastionConsequenceCategory)
                {
                    case BastionConsequenceCategory.Armament:                        
                        SetBattleInfo(BastionNotificationType.BattleTickBigVictoryArmament, delayForAllyNotificationValue);
                        break;
                    case BastionConsequenceCategory.Defenders:
                        SetBattleInfo(BastionNotificationType.BattleTickBigVictorySoldiers, delayForAllyNotificationValue);
                        break;
                    case BastionConsequenceCategory.Fortifications:
                        SetBattleInfo(BastionNotificationType.BattleTickBigVictoryFortifications, delayForAllyNotificationValue);
                        break;
                }                
                SetBattleInfo(BastionNotificationType.BattleTickBigVictoryEnemy, delayForEnemyNotificationValue);
                break;
            case BastionBattleConsequenceType.SmallVictory:
                switch (resultData.BastionConsequenceCategory)
                {
                    case BastionConsequenceCategory.Armament:
                        SetBattleInfo(BastionNotificationType.BattleTickSmallVictoryArmament, delayForAllyNotificationValue);
                        break;
                    case BastionConsequenceCategory.Defenders:
                        SetBattleInfo(BastionNotificationType.BattleTickSmallVictorySoldiers, delayForAllyNotificationValue);
                        break;
                    case BastionConsequenceCategory.Fortifications:
                        SetBattleInfo(BastionNotificationType.BattleTickSmallVictoryFortifications, delayForAllyNotificationValue);
                        break;
                }
                SetBattleInfo(BastionNotificationType.BattleTickSmallVictoryEnemy, delayForEnemyNotificationValue);
                break;
            case BastionBattleConsequenceType.SmallLoss:
                switch (resultData.BastionConsequenceCategory)
                {
                    case BastionConsequenceCategory.Armament:
                        SetBattleInfo(BastionNotificationType.BattleTickSmallDefeatArmament, delayForAllyNotificationValue);
                        break;
                    case BastionConsequenceCategory.Defenders:
                        SetBattleInfo(BastionNotificationType.BattleTickSmallDefeatSoldiers, delayForAllyNotificationValue);
                        break;
                    case BastionConsequenceCategory.Fortifications:
                        SetBattleInfo(BastionNotificationType.BattleTickSmallDefeatFortifications, delayForAllyNotificationValue);
                        break;
                }  
                SetBattleInfo(BastionNotificationType.BattleTickSmallDefeatEnemy, delayForEnemyNotificationValue);
                break;
            case BastionBattleConsequenceType.BigLoss:
                switch (resultData.BastionConsequenceCategory)
                {
                    case BastionConsequenceCategory.Armament:
                        SetBattleInfo(BastionNotificationType.BattleTickBigDefeatArmament, delayForAllyNotificationValue);
                        break;
                    case BastionConsequenceCategory.Defenders:
                        SetBattleInfo(BastionNotificationType.BattleTickBigDefeatSoldiers, delayForAllyNotificationValue);
                        break;
                    case BastionConsequenceCategory.Fortifications:
                        SetBattleInfo(BastionNotificationType.BattleTickBigDefeatFortifications, delayForAllyNotificationValue);
                        break;
                }           
                SetBattleInfo(BastionNotificationType.BattleTickBigDefeatEnemy, delayForEnemyNotificationValue);
                break;
        }
    }

    private void RefreshPointsValues(bool useBarMoveAnimation)
    {
        // Captured before anything changes, so the tween starts from the bar's current fill.
        float startFillAmount = OurPointsBarImage.fillAmount;

        // These totals exclude the pending per-tick changes, which appear in the separate labels.
        float ourPointsValue = _bastionData.GetDefenseValue() - _addedPointsThisTick;
        float ourEnemyPointsValue = _bastionData.CurrentEnemyPower - _visibleEnemyPointsChangeThisTick;
        float outRawPercent = ourPointsValue / (ourPointsValue + ourEnemyPointsValue);
        float percentBelowHalf = outRawPercent - 0.5f;
        float percentModified = 0.5f + (percentBelowHalf * _barMultiplier);
        // Example: 60 defense against 40 enemy gives 0.6, which is stretched to 0.7 and clamped to
        // 0.65; 45 against 55 gives 0.45, which is stretched to 0.4 and kept.
        _desiredFillAmount = Mathf.Clamp(percentModified, _minBarValue, _maxBarValue);

        // pokazywanie ataku
        
        BastionAttack nextAttack = StaticTagFinder.BastionManager != null ? StaticTagFinder.BastionManager.InitData.GetNextAttack() : null;
        // Attack info is visible when a next attack exists and it is flagged always-shown, the
        // scouting level meets the required level, or it is a battle day.
        bool showAttack = nextAttack != null && (nextAttack.AlwaysShowAttackInfo || _bastionData.ScoutingLevel >= StaticTagFinder.BastionManager.InitData.LevelToSeeStrengthOfAttack || StaticTagFinder.BastionManager.IsBattleDay());
        // Off battle days, with the attack hidden, only our points show, the enemy side reads "?",
        // and the bar is not moved. With no bastion manager this branch is skipped.
        if (StaticTagFinder.BastionManager != null && !StaticTagFinder.BastionManager.IsBattleDay() && !showAttack)
        {
            // Zero morale shows our points as "0" regardless of the defense value.
            OurPointsText.text = _bastionData.CurrentMorale == 0 ? "0" : ourPointsValue.ToString();
            EnemyPointsText.text = "?";

            BarCutterHolderTransform.gameObject.SetActive(false);
            HiddenPowerImage.gameObject.SetActive(true);

            return;
        }
        else
        {
            BarCutterHolderTransform.gameObject.SetActive(true);
            HiddenPowerImage.gameObject.SetActive(false);
        }
        

        if (_currentState == BattleState.OngoingBattle || _currentState == BattleState.AllBattlesFinished 
            || _currentState == BattleState.FirstBattleStarted)
        {
            if(_currentState == BattleState.FirstBattleStarted)
            {
                // The first battle snaps the bar to its target instead of tweening it.
                OurPointsBarImage.fillAmount = _desiredFillAmount;
                SetBarCutterHolderPosition(_desiredFillAmount);
            }
            else
            {                
                if (useBarMoveAnimation)
                {
                    MoveBarAndScalePointsAnimation(startFillAmount);
                    // The text swaps are scheduled at half the pop time, 0.375 s. That falls
                    // inside the 0.325 to 0.425 s window in which AnimatePoints has faded the
                    // labels out.
                    StaticTagFinder.BastionManager.BattleSimulator.SetPointsTextWithDelay(_scalePointsTime / 2f, OurPointsText, ourPointsValue.ToString());
                    StaticTagFinder.BastionManager.BattleSimulator.SetPointsTextWithDelay(_scalePointsTime / 2f, EnemyPointsText, GetEnemyPointsText(ourEnemyPointsValue));
                    StaticTagFinder.BastionManager.BattleSimulator.HideAdditionalPointsWithDelay(_scalePointsTime / 2f, AdditionalPointsText);
                }
                else
                {
                    OurPointsText.text = _bastionData.CurrentMorale == 0 ? "0" : ourPointsValue.ToString();
                    EnemyPointsText.text = GetEnemyPointsText(ourEnemyPointsValue);
                }
                // A finished battle ends with full darken overlays even when the bar was not
                // animated.
                if (_currentState == BattleState.AllBattlesFinished)
                    SetFullDarkenBars();
            } 
            
        }
        else
        {
            // In non-battle states the bar, the cutter and the darken overlays are always snapped.
            SetFullDarkenBars();
            OurPointsText.text = _bastionData.CurrentMorale == 0 ? "0" : ourPointsValue.ToString();
            EnemyPointsText.text = GetEnemyPointsText(ourEnemyPointsValue);
            OurPointsBarImage.fillAmount = _desiredFillAmount;
            SetBarCutterHolderPosition(_desiredFillAmount);
        }        
    }

    /// <summary>
    /// Enemy totals never show below zero.
    /// </summary>
    private string GetEnemyPointsText(float points)
    {
        if (points <= 0)
            return "0";
        else
            return points.ToString();
    }

    private void MoveBarAndScalePointsAnimation(float startFillAmount)
    {
        // Tweens our fill and the cutter together over 0.75 s, ignoring time scale.
        // StartFlashingValues then switches UpdateTick to FlashingValues, so the darken fill stops
        // advancing.
        LeanTween.value(gameObject, startFillAmount, _desiredFillAmount, _barMoveTime).setOnUpdate(val => {
            SetBarCutterHolderPosition(val);
            OurPointsBarImage.fillAmount = val;
        }).setIgnoreTimeScale(true);

        StartFlashingValues();
        AnimatePoints(OurPointsText);
        AnimatePoints(EnemyPointsText);
        AnimatePoints(AdditionalPointsText);
    }

    private void AnimateAdditionalPoints(TextMeshProUGUI text)
    {
        // The pop scales up over 0.375 s, then back down over the next 0.375 s.
        float firstHalfOfPointsTime = _scalePointsTime / 2f;
        float secondHalfOfPointsTime = _scalePointsTime / 2f;
        LeanTween.scale(text.gameObject, _scaledPointsVector, firstHalfOfPointsTime).setIgnoreTimeScale(true);
        LeanTween.scale(text.gameObject, _defaultScalePointsVector, secondHalfOfPointsTime).setIgnoreTimeScale(true).setDelay(firstHalfOfPointsTime);
    }

    private void AnimatePoints(TextMeshProUGUI text)
    { 
        // With 0.75 s total and 0.1 s invisible, the label scales up and fades out over 0.325 s
        // and stays hidden until 0.425 s. It then scales back and fades in over 0.325 s, finishing
        // at 0.75 s.
        float firstHalfOfPointsTime = (_scalePointsTime - _scalePointsInvisibleTime) / 2f;
        float secondHalfOfPointsTime = (_scalePointsTime + _scalePointsInvisibleTime) / 2f;
        LeanTween.scale(text.gameObject, _scaledPointsVector, firstHalfOfPointsTime).setIgnoreTimeScale(true);
        LeanTween.scale(text.gameObject, _defaultScalePointsVector, firstHalfOfPointsTime).setIgnoreTimeScale(true).setDelay(secondHalfOfPointsTime);
        text.LeanAlphaText(0, firstHalfOfPointsTime);
        text.LeanAlphaText(1, firstHalfOfPointsTime).setDelay(secondHalfOfPointsTime);
    }

    
    private void StartFlashingValues()
    {
        // Resets the flashing timer, then flashes the bar glow and fills the darken overlays.
        _flashingValuesFadingTimer = 0f;
        _animationState = UiBattleAnimationState.FlashingValues;
        SetBarGlow();
        SetFullDarkenBars();
    }

    private void SetBarGlow()
    {
        // The glow rises to full over 0.3 s, then falls back to zero over the next 0.3 s.
        LeanTween.alpha(BarFlashImage.rectTransform, 1f, _barGlowFadeOutTime).setIgnoreTimeScale(true);
        LeanTween.alpha(BarFlashImage.rectTransform, 0f, _barGlowFadeInTime).setIgnoreTimeScale(true).setDelay(_barGlowFadeOutTime);
    }

    public void SetFullDarkenBars()
    {
        OurPointsDarkenImage.fillAmount = 1;
        EnemyPointsDarkenImage.fillAmount = 0;
    }

    public void SetFullLightenBars()
    {
        // Fades the alpha of both overlays, not their fill, to zero over 1 s.
        LeanTween.alpha(OurPointsDarkenImage.rectTransform, 0f, _lighteningTime).setIgnoreTimeScale(true);
        LeanTween.alpha(EnemyPointsDarkenImage.rectTransform, 0f, _lighteningTime).setIgnoreTimeScale(true);
    }

    /// <summary>
    /// Handle battle simulation bar darkening
    /// </summary>
    public void UpdateDarkenBars(float percentTime)
    {
        // Each overlay grows toward its own side's share. At percentTime 0.5 with a desired fill
        // of 0.6, ours is 0.3 and the enemy's 0.2; at 1 they reach 0.6 and 0.4.
        OurPointsDarkenImage.fillAmount = percentTime * _desiredFillAmount;
        EnemyPointsDarkenImage.fillAmount = percentTime * (1 - _desiredFillAmount);
    }

    private void SetBarCutterHolderPosition(float percent)
    {
        // Maps percent across the holder width starting from -width/2; a width of 400 and percent
        // 0.6 put the cutter at x = 40.
        float totalWidth = BarAndPointsHolder.GetWidth();
        float cutterX = -totalWidth / 2f;
        BarCutterHolderTransform.anchoredPosition = new Vector2(cutterX + (percent * totalWidth), 0);
    }

    //notifications
    public void SetBattleInfo(BastionNotificationType notificationType, float delay = 0)
    {
        // The holder is shown even when the notice is delayed.
        NotificationsHolder.gameObject.SetActive(true);

        if(delay > 0)
        {
            // A delayed notice is only handed to the battle simulator with its type; nothing is
            // shown or recorded here.
            StaticTagFinder.BastionManager.BattleSimulator.InitBastionNotificationWithDelay(notificationType, delay);
        }
        else
        {
            BastionNotificationData bastionNotificationData = StaticTagFinder.UiNotificationsManager.NotificationsDB.GetNotificationData(notificationType);

            // Battle-start notices set the text, icon and sound immediately, then fade everything
            // in from zero.
            if (notificationType == BastionNotificationType.BattleHasStarted || notificationType == BastionNotificationType.BattleHasStartedSiegeEngines)
            {
                NotificationText.text = LanguageManager.Translate(bastionNotificationData.TextTag);
                NotificationImage.sprite = bastionNotificationData.Icon;

                if(bastionNotificationData.AudioClip != null)
                    StaticTagFinder.AudioController.PlayInterfaceSound(bastionNotificationData.AudioClip);


                NotificationImage.color = new Color(NotificationImage.color.r, NotificationImage.color.g, NotificationImage.color.b, 0f);
                NotificationBarImage.color = new Color(NotificationBarImage.color.r, NotificationBarImage.color.g, NotificationBarImage.color.b, 0f);
                NotificationText.color = new Color(NotificationText.color.r, NotificationText.color.g, NotificationText.color.b, 0f);

                // Read before zeroing, so the holder fades back to its configured alpha.
                float endAlpha = NotificationsHolderImage.color.a;
                NotificationsHolderImage.color = new Color(NotificationsHolderImage.color.r, NotificationsHolderImage.color.g, NotificationsHolderImage.color.b, 0f);
                LeanTween.alpha(NotificationsHolder, endAlpha, _notificationFadeOutTime).setIgnoreTimeScale(true);
                LeanTween.alpha(NotificationBarImage.rectTransform, 1.0f, _notificationFadeOutTime).setIgnoreTimeScale(true);
                LeanTween.alpha(NotificationImage.rectTransform, 1.0f, _notificationFadeOutTime).setIgnoreTimeScale(true);
                NotificationText.LeanAlphaText(1.0f, _notificationFadeOutTime).setIgnoreTimeScale(true);
            }
            else
            {
                // Other notices crossfade: they fade out over 0.4 s, the simulator swaps the text
                // and sound at 0.45 s while they are hidden, and they fade back in from 0.5 s.
                StaticTagFinder.BastionManager.BattleSimulator.InitChangeNotificationTextAndSoundWithDelay(bastionNotificationData, _notificationFadeOutTime + _notificationInvisibleTime / 2f);

                LeanTween.alpha(NotificationBarImage.rectTransform, 0f, _notificationFadeOutTime).setIgnoreTimeScale(true);
                LeanTween.alpha(NotificationImage.rectTransform, 0f, _notificationFadeOutTime).setIgnoreTimeScale(true);
                NotificationText.LeanAlphaText(0f, _notificationFadeOutTime).setIgnoreTimeScale(true);

                LeanTween.alpha(NotificationBarImage.rectTransform, 1.0f, _notificationFadeInTime).setIgnoreTimeScale(true).setDelay(_notificationFadeOutTime + _notificationInvisibleTime);
                LeanTween.alpha(NotificationImage.rectTransform, 1.0f, _notificationFadeInTime).setIgnoreTimeScale(true).setDelay(_notificationFadeOutTime + _notificationInvisibleTime);
                NotificationText.LeanAlphaText(1.0f, _notificationFadeOutTime).setIgnoreTimeScale(true).setDelay(_notificationFadeOutTime + _notificationInvisibleTime);
            }

            // Each notice shown without a delay is passed to the bastion manager with -1.
            StaticTagFinder.BastionManager.AddBattleNotificationsData(bastionNotificationData, -1);
        }                     
    }

    public BattleState GetCurrentBattleState()
    {
        return _currentState;
    }

    public void RemoveLoadBalancerTick()
    {
        // SafeUnregister takes the stored id by reference.
        if (!SiegeEditorMainController.IsEditor)
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        // In the editor nothing is registered, so the load balancer does not drive UpdateTick
        // there.
        if (!SiegeEditorMainController.IsEditor)
            _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }
}
