/*
 * Rotates a sun transform with in-game time and switches its light on from hour 5 through hour 18.
 * Each game minute, in normal play and while scavenging, SetLightIntensity advances a target
 * angle, and on each load balancer tick MoveSun eases the sun toward it. FixSunIfNeeded snaps the
 * sun to the current hour at start and when scavenging ends. Movement freezes once the core loop
 * reports that no next minute should be added, and resumes when the night choices game mode
 * starts.
 */
using UnityEngine;

public class SunMovement : MonoBehaviour, ILoadBalancerTick
{
    public Transform Sun;
    public Light SunLight;
    private Quaternion _sunRotation;

    private const int _sunTurnOff = 19;
    private const int _sunTurnOn = 5;

    private float _minuteCounter = 60f;

    /// <summary>
    /// A quarter degree per minute gives 15 degrees per 60 minutes, matching hourToMinute in
    /// FixSunIfNeeded.
    /// </summary>
    private const float _rotationAfterMinute = 0.25f;
    private const float _maxDeegres = 360f;

    private float _xAxisOfSun;
    private const float _yAxisOfSun = 90f;
    private const float _zAxisOfSun = 0f;

    private const float _sunLerpTime = 0.08f;
    private int _loadBalancerId;

    private bool _sunMovementBlocked;

    private void Start()
    {
        StaticTagFinder.CoreLoop.RegisterHourAction(SunSwitch);
        StaticTagFinder.CoreLoop.RegisterScavengeHourAction(SunSwitch);
        // The returned handle is kept so that OnDestroy can unregister this action.
        _nightChoicesStarted = StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.NightChoices, true, OnNightChoicesStarted);
        StaticTagFinder.CoreLoop.RegisterMinuteAction(SetLightIntensity);
        StaticTagFinder.CoreLoop.RegisterScavengeMinuteAction(SetLightIntensity);
        FixSunIfNeeded();
        AddLoadBalancerTick();
        StaticTagFinder.ScavengeManager.OnScavengeEnded += FixSunIfNeeded;
    }

    private void OnDestroy()
    {
        StaticTagFinder.GameModeManager.UnRegisterGameModeChangedAction(GameMode.NightChoices, _nightChoicesStarted);
        StaticTagFinder.ScavengeManager.OnScavengeEnded -= FixSunIfNeeded;
        RemoveLoadBalancerTick();
    }

    public void UpdateTick()
    {
        MoveSun();
    }

    public void EditorUpdate()
    {
        SetLightIntensity();
        FixSunIfNeeded();
        MoveSun();
    }

    private void OnNightChoicesStarted()
    {
        _sunMovementBlocked = false;
    }

    private void FixSunIfNeeded()
    {
        const int sunRotationOffset = 90;
        const int hourToMinute = 15;

        if (Castle.Hour >= _sunTurnOn && Castle.Hour < _sunTurnOff)
        {
            SunLight.enabled = true;
        }
        else
        {
            SunLight.enabled = false;
        }
        // Maps the hour to an X angle at 15 degrees per hour, offset so that hour 6 gives 0. For
        // example, hour 12 gives 12 * 15 - 90 = 90, and hour 0 gives -90.
        _minuteCounter = (Castle.Hour * hourToMinute) - sunRotationOffset;

        _xAxisOfSun = _minuteCounter;
        Sun.rotation = Quaternion.Euler(_xAxisOfSun, _yAxisOfSun, _zAxisOfSun);
    }

    private void SunSwitch()
    {
        if (Castle.Hour == _sunTurnOn)
        {
            SunLight.enabled = true;
        }
        else if (Castle.Hour == _sunTurnOff)
        {
            SunLight.enabled = false;
        }
    }

    private void SetLightIntensity()
    {
        // The % operator keeps the sign of its left operand, so a negative start such as -90 stays
        // negative until it climbs past 0.
        _minuteCounter = (_minuteCounter + _rotationAfterMinute) % _maxDeegres;
        _xAxisOfSun = _minuteCounter;

        _sunRotation = Quaternion.Euler(_xAxisOfSun, _yAxisOfSun, _zAxisOfSun);
    }

    private void MoveSun()
    {
        if (_sunMovementBlocked)
        {
            return;
        }

        // Once no further minute is to be added, the sun stays where it is until
        // OnNightChoicesStarted clears the block.
        if (!StaticTagFinder.CoreLoop.ShouldAddNextMinute())
        {
            _sunMovementBlocked = true;
            return;
        }

        // A fixed factor of 0.08 covers 8 percent of the remaining angle per tick, so the speed of
        // approach depends on how often the load balancer ticks.
        Sun.rotation = Quaternion.Slerp(Sun.rotation, _sunRotation, _sunLerpTime);
    }

    public void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }

    private BooleanAction _nightChoicesStarted;
}
