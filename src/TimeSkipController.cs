/*
 * Offers a button that fast-forwards the rest of the day. An hourly core loop callback shows the
 * button once conditions hold. Clicking it opens a decision window, and confirming stops time,
 * blocks the camera and fades in. When the fade ends, this registers for ticks that refresh the
 * time text and sets the time scale to the skip speed. StopTimeSkipping ends the skip, fades out
 * and runs the stored end actions once.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimeSkipController : MonoBehaviour, ILoadBalancerTick
{
    public UiFade Ui;
    
    public Button TimeSkipButton;

    private int _loadBalancerId;

    private FadeParams _settings
    {
        get { return StaticTagFinder.FadeController.SkipTimeFade; }
    }

    public bool IsTimeSkipRunning { get; private set; }

    /// <summary>
    /// The time scale applied while skipping, so game time runs 60 times faster.
    /// </summary>
    private float _skipSpeed = 60;


    private void Start()
    {
        StaticTagFinder.CoreLoop.RegisterHourAction(TryShowSkipButton);
    }

    public void UpdateTick()
    {
        Ui.UpdateTimeText();
    }

    public void TryShowSkipButton()
    {
        if (CanShowSkipTimeButton())
        {
            TimeSkipButton.interactable = true;
            TimeSkipButton.gameObject.SetActive(true);
        }
    }

    private bool CanShowSkipTimeButton()
    {   
        // On day one the button never appears, unless a mod is loaded or the game is New Game
        // Plus.
        if (LoadingManager.IsMod == false && Castle.Day == 1 && StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.IsItNewGamePlus == false)
        {
            return false;
        }
        // Shown only while hidden, from the configured hour onward, and when today's battle is
        // over or there is none.
        return TimeSkipButton.gameObject.activeSelf == false && Castle.Hour >= EventConstants.TimeSkipButtonActiveHour
            && StaticTagFinder.BastionManager.IsAfterBattleOrNoBattleToday();
    }
    
    public void InitSkipToDaySummary()
    {
    }

    public void HideTimeSkipButton()
    {
        TimeSkipButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Subscribed to OnTimeSlowedDownOrStopped during a skip. When StartTime restores the normal
    /// speed, this reapplies the skip speed.
    /// </summary>
    public void ResumeTimeSkipping()
    {
        if (IsTimeSkipRunning)
        {
            StartTimeSkippning();
        }
    }

    public void StopTimeSkipping()
    {
        if (IsTimeSkipRunning)
        {
            CameraSystem.UnblockCamera();
            IsTimeSkipRunning = false;
            // Unsubscribes before fading out so later time changes no longer force the skip speed.
            TimeController.OnTimeSlowedDownOrStopped -= ResumeTimeSkipping;
            Ui.InitFadeOut(true);
            if(_onTimeSkipEnds != null)
            {
                // The stored actions run once and are cleared, so a later skip does not repeat
                // them unless they are set again.
                _onTimeSkipEnds.Invoke();
                _onTimeSkipEnds = null;
            }
        }
    }

    private Action[] _onTimeSkipEnds;
    public void SetOnTimeSkipEndsActions(params Action[] onTimeSkipEnds)
    {
        _onTimeSkipEnds = onTimeSkipEnds;
    }

    public void InitTimeSkip(params Action[] callbacks)
    {
        Debug.Log("init time skip");
        
        Ui.SetSettings(_settings);
        CameraSystem.BlockCamera();
        // Subscribes before the fade so any time restart during it returns to skip speed once
        // IsTimeSkipRunning is set.
        TimeController.OnTimeSlowedDownOrStopped += ResumeTimeSkipping;

        // OnFadeEnds is appended to the caller's callbacks, so the skip itself starts only when
        // the fade-in finishes.
        Ui.InitFadeIn(_settings.FadeInTransitionTime, callbacks.AddAction(OnFadeEnds));
    }

    public void TimeSkipBtnClick()
    {
        StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
        UiWindowDecision uiDecision = StaticTagFinder.WindowsManager.UiWindowGameDecision;
        uiDecision.Init(() => { OnTimeSkipClick(uiDecision); }, LanguageManager.Translate("TooltipSkipDay"));
        uiDecision.OpenWindow();
    }

    private void OnTimeSkipClick(UiWindowDecision uiDecision)
    {
        // Time is stopped first so the world is frozen while the fade-in plays.
        TimeController.StopTime();
        InitTimeSkip();
    }

    private void OnFadeEnds()
    {
        // Registers for ticks only now, so the time text updates just while skipping.
        AddLoadBalancerTick();
        StartTimeSkippning();
    }

    private void StartTimeSkippning()
    {
        CameraSystem.BlockCamera();
        IsTimeSkipRunning = true;

        Time.timeScale = _skipSpeed;
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(
            this,
            LoadBalancerTickType.UpdateTick);
    }

    public void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(
            ref _loadBalancerId,
            LoadBalancerTickType.UpdateTick,
            this);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }
}
