/*
 * Runs a timed, possibly repeated work action for one character and mirrors it on the overhead UI.
 * SetCharacterProgressBar must be called first, since StartWork and every callback use the stored
 * CharacterAction and UiCharacterAboveHead. After StartWork loads a Work, the load balancer calls
 * UpdateTick; each call adds frame time scaled by speed factors, and every time progress reaches
 * the work time one tick completes and the counter drops. When the ticks reach zero, FinishWork
 * notifies the action. Character state changes set InteractionSpeedType, which slows only
 * interruptable work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterProgressBar : MonoBehaviour, ILoadBalancerTick
{
    public UiCharacterAboveHead UiCharacterAboveHead { get; set; }
    public WorkType WorkType { get; private set; }
    /// <summary>
    /// Movement stays blocked while the bar is shown or the Work forces it, even if no progress is
    /// being made.
    /// </summary>
    public bool IsBlockingMoving => IsBarVisible || ForceBlockMovement;
    public bool ForceBlockMovement { get; private set; }
    public bool IsBarVisible { get; private set; }
    public Transform ObjectToFollow;
    public bool HasWorkEnded { get; private set; }
    public bool SpeededUp { get; private set; }

    public Action<float> OnProgressChanged;
    public InteractionSpeedType InteractionSpeedType { get; private set; }

    private bool _isWorking;
    private bool _infinityWork;
    private bool _showProgress;
    private float _workTime;
    private float _progress;
    private float _progressValueToStopSpeedUp;
    private int _ticks;
    private int _maxTicks;
    private float _speedMultiplier;
    private CharacterAction _characterAction;

    private bool _interruptable;
    private List<Situation> _situationsCanSay = new List<Situation>();
    private List<BaseStats> _statsOnBadCondition = new List<BaseStats>();

    /// <summary>
    /// A speed-up doubles the rate until progress has advanced by a quarter of the work time.
    /// </summary>
    private const float _speedUpMultiplier = 2f;
    private const float _speedUpMaxAmmount = .25f;
    private const float _maxProgressBarFill = 1f;
    
    private int _loadBalancerId;
    private bool _addedToLoadBalancer;

    private bool _characterStateChangedRegistered;

    /// <summary>
    /// Editor instances never join the load balancer, so they never tick.
    /// </summary>
    private void Start()
    {
        if (!SiegeEditorMainController.IsEditor)
            AddLoadBalancerTick();
    }

    /// <summary>
    /// Leaving either registration in place would let the load balancer or the character's event
    /// keep calling this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (!SiegeEditorMainController.IsEditor)
        {
            RemoveLoadBalancerTick();
            TryUnregisterStateChanged();
        }
    }

    /// <summary>
    /// Infinity work never accumulates progress here, so only BreakWork ends it. _ticks is
    /// decremented before FinishOneTick so the counter shows the remaining count, and zero triggers
    /// completion.
    /// </summary>
    public void UpdateTick()
    {
        if (!HasWorkEnded)
        {
            if (_isWorking)
            {
                float progressDifference = _progress;

                if (!_infinityWork)
                {
                    AddProgress();
                    if (_progress >= _workTime)
                    {
                        _ticks--;
                        FinishOneTick();
                    }
                }
            }
        }
    }

    private void TryToSpeakAboutBadCondition()
    {
        float rand = UnityEngine.Random.Range(0, 100);

        if (rand <= 50)
        {
            BaseStats stats = _statsOnBadCondition.GetRandomObject();
            Situation situation = GetSituationInterruptionFromBaseStats(stats);
            if (situation != Situation.None)
            {
                _characterAction.Character.Speech.GenerateSpeech(situation, SpeechType.Information, _characterAction.transform, null);
            }
        }
    }

    /// <summary>
    /// Stops ticking by setting HasWorkEnded, but _isWorking stays true and
    /// CharacterAction.FinishWork is not called.
    /// </summary>
    public void BreakWork()
    {
        SpeededUp = false;
        _characterAction.Character.Noise.SetNoisyWorkState(false);
        UiCharacterAboveHead.DeactivateProgressBar();
        HasWorkEnded = true;
    }

    /// <summary>
    /// Progress starts from work.ProgressTime rather than 0, so partially done work can resume.
    /// </summary>
    public void StartWork(Work work)
    {
        WorkType = work.WorkType;

        _workTime = work.WorkTime;
        _ticks = work.Ticks;
        _maxTicks = work.Ticks;
        _infinityWork = work.InfinityWork;
        _progress = work.ProgressTime;
        _showProgress = work.ShowProgress;
        _interruptable = work.Interruptable;
        _speedMultiplier = work.SpeedMultiplier;

        _isWorking = true;
        HasWorkEnded = false;
        SpeededUp = false;
        IsBarVisible = work.ShowBar;
        ForceBlockMovement = work.ForceBlockMovement;

        UiCharacterAboveHead.ActivateProgressBar(WorkType, work.ShowBar, work.ShowCounter);

        if (work.ShowCounter)
            UiCharacterAboveHead.SetCounter(_ticks);

        UiCharacterAboveHead.UiSpeedUpButton.gameObject.SetActive(work.EnableSpeedUp);
        // Evaluates the character's state immediately so the speed type and bar colour are correct
        // from the first tick, not only after the next state change.
        OnCharacterStateChanged(_characterAction.Character);
    }

    /// <summary>
    /// Registration is guarded by a flag, so calling this repeatedly subscribes only once.
    /// </summary>
    public void SetCharacterProgressBar(CharacterAction characterAction, UiCharacterAboveHead uiCharacterProgressBar)
    {
        _characterAction = characterAction;
        UiCharacterAboveHead = uiCharacterProgressBar;
        TryRegisterStateChanged();
    }

    private Situation GetSituationInterruptionFromBaseStats(BaseStats stats)
    {
        switch (stats)
        {
            case BaseStats.Hunger:
                return Situation.HungerInterruption;
            case BaseStats.Thirst:
                return Situation.ThirstInterruption;
            case BaseStats.Fatigue:
                return Situation.ThirstInterruption;
            case BaseStats.HitPoints:
                return Situation.WoundInterruption;
            case BaseStats.Health:
                return Situation.SickInterruption;
        }
        return Situation.None;
    }

    /// <summary>
    /// HasWorkEnded is set before the action callback, so UpdateTick makes no further progress even
    /// if the callback starts nothing new.
    /// </summary>
    private void FinishWork()
    {
        _isWorking = false;
        HasWorkEnded = true;
        UiCharacterAboveHead.DeactivateProgressBar();
        _characterAction.FinishWork();
    }

    /// <summary>
    /// Progress is reset to 0, so any overshoot past _workTime is dropped. For example, with a work
    /// time of 3 and 2 ticks, the counter shows 1 after about 3 scaled seconds and reaches 0,
    /// finishing the work, after 3 more.
    /// </summary>
    private void FinishOneTick()
    {
        _progress = 0;
        _characterAction.FinishOneTickOfWork();
        UiCharacterAboveHead.SetCounter(_ticks);

        // The _isWorking check keeps finishing from running again if the work was already stopped.
        if (_ticks == 0 && _isWorking)
            FinishWork();
    }

    /// <summary>
    /// The target is measured from the current progress. With progress 1 and work time 4, speed-up
    /// lasts until progress reaches 2. Calling this again while sped up pushes the target further.
    /// </summary>
    public void SpeedUp()
    {
        SpeededUp = true;
        _progressValueToStopSpeedUp = _progress + _workTime * _speedUpMaxAmmount;
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            _characterAction.Character.Noise.SetNoisyWorkState(true);
    }

    private float GetInteruptionSpeedMultiplier()
    {
        switch (InteractionSpeedType)
        {
            case InteractionSpeedType.Default:
                return 1;
            case InteractionSpeedType.Slowed:
                return .8f;
            case InteractionSpeedType.CriticallySlowed:
                return .5f;
        }
        return 1;
    }

    private void AddProgress()
    {
        // Non-interruptable work always runs at full rate regardless of character state.
        float iterrationSpeedMultiplier = _interruptable && InteractionSpeedType != InteractionSpeedType.Default ? GetInteruptionSpeedMultiplier() : 1;

        if (SpeededUp)
        {
            // For example, a delta time of 0.02, a work multiplier of 1, a speed-up of 2 and a
            // Slowed factor of 0.8 give 0.032 progress this tick.
            _progress += Time.deltaTime * _speedMultiplier * _speedUpMultiplier * iterrationSpeedMultiplier;
            if (_progress >= _progressValueToStopSpeedUp)
            {
                SpeededUp = false;
                _characterAction.Character.Noise.SetNoisyWorkState(false);
            }
        }
        else
        {
            _progress += Time.deltaTime * _speedMultiplier * iterrationSpeedMultiplier;
        }

        // When progress display is off, the bar stays full instead of tracking the ratio.
        if (_showProgress)
            UiCharacterAboveHead.UpdateProgressBar(_progress / _workTime);
        else
            UiCharacterAboveHead.UpdateProgressBar(_maxProgressBarFill);

        OnProgressChanged?.Invoke(_progress / _workTime);
    }

    private void TryRegisterStateChanged()
    {
        if (!_characterStateChangedRegistered)
        {
            if (_characterAction != null)
            {
                _characterAction.Character.OnCharacterStateChange += OnCharacterStateChanged;
                _characterStateChangedRegistered = true;
            }
        }
    }

    private void TryUnregisterStateChanged()
    {
        if (_characterStateChangedRegistered)
        {
            if (_characterAction != null)
            {
                _characterAction.Character.OnCharacterStateChange -= OnCharacterStateChanged;
                _characterStateChangedRegistered = false;
            }
        }
    }

    /// <summary>
    /// A critical statistic takes precedence over interrupting ones. The interrupting check also
    /// refills _statsOnBadCondition through its out parameter.
    /// </summary>
    private void OnCharacterStateChanged(Character character)
    {
        if (character.Statistics.IsAnyStatisticOnCriticalLevel(true))
            InteractionSpeedType = InteractionSpeedType.CriticallySlowed;
        else if (character.Statistics.IsAnyStatisticOnInterruptingState(out _statsOnBadCondition))
            InteractionSpeedType = InteractionSpeedType.Slowed;
        else
            InteractionSpeedType = InteractionSpeedType.Default;

        // Non-interruptable work keeps the default colour, matching AddProgress ignoring the
        // slow-down for it.
        if (_interruptable)
            UiCharacterAboveHead.SetBarImageColor(InteractionSpeedType);
        else
            UiCharacterAboveHead.SetBarImageColor(InteractionSpeedType.Default);
    }

    /// <summary>
    /// Idempotent via the flag; SafeUnregister receives the id by reference.
    /// </summary>
    public void RemoveLoadBalancerTick()
    {
        if (_addedToLoadBalancer)
        {
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
            _addedToLoadBalancer = false;
        }
    }

    /// <summary>
    /// The returned id is stored so GetId and RemoveLoadBalancerTick can refer to this
    /// registration.
    /// </summary>
    public void AddLoadBalancerTick()
    {
        if (!_addedToLoadBalancer)
        {
            _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
            _addedToLoadBalancer = true;
        }
    }

    public int GetId()
    {
        return _loadBalancerId;
    }
}
