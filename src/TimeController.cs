/*
 * Runs the game clock, the day and night visuals, and pause and game speed. On each load balancer
 * tick, the castle's normalized time advances unless the core loop blocks it. The time is written
 * into an Animator, which is evaluated at once, and the public sun, fog, ambient and skybox fields
 * are then copied into the scene. Static state tracks the pause origin and the chosen unpaused
 * speed. StopTime sets the time scale to zero, and StartTime restores it from
 * CurrentTimeScaleUnpausedGame; both notify subscribers. Storms trigger coroutine lightning
 * flashes that temporarily take over the sun light.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

public class TimeController : MonoBehaviour, ILoadBalancerTick
{
    /// <summary>
    /// Hashed once so every SetFloat call avoids a string lookup.
    /// </summary>
    public static int AnimatorTimeId = Animator.StringToHash("NormalizedTime");

    public Animator SunAnimator;

    public Vector3 SunRotation;

    public float SunLightIntensity;
    public float CloudyWeatherSunLightIntensity;

    public Color SunLightColor;


    public Color FogColor;
    public float FogDensity;

    /// <summary>
    /// When set, UpdateFogSettings uses ConsoleFreezeFogDensityValue instead of the FogDensity
    /// field.
    /// </summary>
    public static bool ConsoleFreezeFogDensity = false;

    public Color FowColor;
    public float FowSaturation;

    public Color AmbientSkyColor;
    public Color AmbientEquatorColor;
    public Color AmbientGroundColor;

    public float SkyboxAtmosphereThickness;
    public Color SkyboxSkyTint;
    public float SkyboxExposure;

    /// <summary>
    /// The speed the player picked. It survives pauses because StartTime recomputes the time scale
    /// from it.
    /// </summary>
    public static TimeScale CurrentTimeScaleUnpausedGame { get; private set; }
    /// <summary>
    /// A plain static delegate. StopTime and StartTime both invoke it, so subscribers run on every
    /// stop and every restart done through them.
    /// </summary>
    public static Action OnTimeSlowedDownOrStopped;
    public static event Action OnTimeStarted;

    /// <summary>
    /// _isEscapePressed records that the current pause came from Escape. _gamePaused records any
    /// pause made through PauseGame.
    /// </summary>
    private static bool _isEscapePressed;
    private static bool _gamePaused;

    bool _isThunderflashGoingOn;
    float _remainingTimeToNextThunderflash;

    /// <summary>
    /// Desired and current intensities let the sun light move toward weather targets in steps
    /// instead of jumping.
    /// </summary>
    float _desiredLightInsesivity;
    float _currentLightIntensitivity;
    bool _lowerLightIntensivity;
    private int _loadBalancerId;

    public Material _skyboxResourcesMaterial;
    /// <summary>
    /// Loaded from Resources on first use. It serves only as a template; UpdateAnimationValues
    /// assigns a copy to the scene.
    /// </summary>
    public Material SkyboxResourcesMaterial
    {
        get
        {
            if (_skyboxResourcesMaterial == null)
            {
                _skyboxResourcesMaterial = Resources.Load<Material>("Skybox");
            }
            return _skyboxResourcesMaterial;
        }
    }

    private Animator _mainTimeAnimator;
    /// <summary>
    /// Uses the Animator on this object, adding one if missing and loading the MainTimeAnimator
    /// controller from Resources if none is set.
    /// </summary>
    public Animator MainTimeAnimator
    {
        get
        {
            if (_mainTimeAnimator == null)
            {
                _mainTimeAnimator = GetComponent<Animator>();

                if (_mainTimeAnimator == null)
                {
                    _mainTimeAnimator = gameObject.AddComponent<Animator>();
                }

                if (_mainTimeAnimator.runtimeAnimatorController == null)
                {
                    _mainTimeAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(
                        "MainTimeAnimator");
                }
            }
            return _mainTimeAnimator;
        }
    }

    [SerializeField]
    private Light _sunLight;
    /// <summary>
    /// Falls back to a scene object named SunLight when none is serialized; it stays null if that
    /// object is absent.
    /// </summary>
    public Light SunLight
    {
        get
        {
            if (_sunLight == null)
            {
                GameObject sunLightObject = GameObject.Find("SunLight");
                if (sunLightObject != null)
                {
                    _sunLight = sunLightObject.GetComponent<Light>();
                }
            }

            return _sunLight;
        }
    }

    bool _gameTimePassingBlocked;

    /// <summary>
    /// The static flags outlive scene reloads, so they are reset each time a controller starts.
    /// </summary>
    private void Start()
    {
        _isEscapePressed = false;
        _gamePaused = false;

        AddLoadBalancerTick();
    }

    private void OnDestroy()
    {
        RemoveLoadBalancerTick();
    }

    /// <summary>
    /// Escape only unpauses a stop it caused itself. If time was stopped by something else, such as
    /// a window or the debug key, pressing Escape does nothing.
    /// </summary>
    public static void EscapePressed()
    {
        if (IsTimeStopped() && _isEscapePressed)
        {
            UnpauseGame();
            _isEscapePressed = false;
        }
        else if (!IsTimeStopped())
        {
            PauseGame();
            _isEscapePressed = true;
        }
    }

    public void UpdateTick()
    {
        // When the core loop refuses the next minute, the clock stops but the visuals below still
        // update.
        _gameTimePassingBlocked = !StaticTagFinder.CoreLoop.ShouldAddNextMinute();
        if (!_gameTimePassingBlocked)
        {
            // Scaled deltaTime is used, so game speed scales the clock. For example, with 60
            // seconds per game hour and 24 hours, one second adds 1/1440 of a day.
            Castle.NormalizedTime += Time.deltaTime / OtherConstants.GameHourInSeconds / Castle.HoursInDay;
        }

        UpdateTimeAnimation();

        if (StaticTagFinder.WeatherManager.CurrentWeather == WeatherState.Storm ||
            StaticTagFinder.WeatherManager.CurrentWeather == WeatherState.StormNoRain)
        {
            // The countdown runs only during storms and starts at zero, so the first flash fires
            // on the first storm tick.
            _remainingTimeToNextThunderflash -= Time.deltaTime;
            if (_remainingTimeToNextThunderflash <= 0f)
            {
                StartCoroutine(ThunderFlash());
                _remainingTimeToNextThunderflash = UnityEngine.Random.Range(OtherConstants.MinTimeToThunderflash, OtherConstants.MaxTimeToThunderflash);
            }
        }

        // Debug keys work only in the editor or with the console argument. Pause toggles between
        // zero and the remembered scale once EnablePauseButton has been called, and keypad
        // multiply forces 20x.
        if (Application.isEditor || CommandLineArgs.HasArg(CommandLineArgs.Console))
        {
            if (_pauseButtonEnabled && Input.GetKeyDown(KeyCode.Pause) &&
                !StaticTagFinder.WindowsManager.IsAnyWindowOpen())
            {
                if (Time.timeScale != 0)
                {
                    _previousPauseTimeScale = Time.timeScale;
                    Time.timeScale = 0;
                }
                else
                {
                    Time.timeScale = _previousPauseTimeScale;
                }
            }

            if (Input.GetKeyDown(KeyCode.KeypadMultiply))
            {
                Time.timeScale = 20;
            }
        }
        // Reacts on key release, so holding a key changes speed one step at a time.
        if (SiegeInput.GetKeyUp(SiegeKeyCode.SpeedUp))
        {
            TryChangeUnpausedTimeScale(true);
        }
        else if (SiegeInput.GetKeyUp(SiegeKeyCode.SpeedDown))
        {            
            TryChangeUnpausedTimeScale(false);
        }
    }

    public static void SetTimeScaleOnScavengeStarted()
    {
        // Unlike SetTimeScaleOnGameStarted, this applies the scale immediately.
        CurrentTimeScaleUnpausedGame = TimeScale.Normal;
        UpdateCurrentTimeScale();
    }

    public static void SetTimeScaleOnGameStarted()
    {
        CurrentTimeScaleUnpausedGame = TimeScale.Normal;
        StaticTagFinder.CoreLoop.DayStarted = true;
    }

    /// <summary>
    /// Steps speed along SlowedDown, Normal and SpeedUp, only in castle mode with no window open
    /// and time running. At either end of the ladder, or when the conditions fail, it plays the
    /// error sound. The scale is reapplied even when unchanged.
    /// </summary>
    public static void TryChangeUnpausedTimeScale(bool isAddition)
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE) &&
            !StaticTagFinder.WindowsManager.IsAnyWindowOpen() &&
            !TimeController.IsTimeStopped())
        {
            if (isAddition)
            {
                if(CurrentTimeScaleUnpausedGame == TimeScale.SlowedDown)
                {
                    TimeController.CurrentTimeScaleUnpausedGame = TimeScale.Normal;
                    StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                }
                else if(CurrentTimeScaleUnpausedGame == TimeScale.Normal)
                {
                    TimeController.CurrentTimeScaleUnpausedGame = TimeScale.SpeedUp;
                    StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                }
                else
                {
                    StaticTagFinder.AudioController.PlayErrorSound();
                }
            }
            else
            {
                if (CurrentTimeScaleUnpausedGame == TimeScale.SpeedUp)
                {
                    TimeController.CurrentTimeScaleUnpausedGame = TimeScale.Normal;
                    StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                }
                else if (CurrentTimeScaleUnpausedGame == TimeScale.Normal)
                {
                    TimeController.CurrentTimeScaleUnpausedGame = TimeScale.SlowedDown;
                    StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                }
                else
                {
                    StaticTagFinder.AudioController.PlayErrorSound();
                }
            }
            UpdateCurrentTimeScale();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }
    }
    
    public void UpdateFogSettings()
    {
        if (!ConsoleFreezeFogDensity)
        {
            RenderSettings.fogDensity = FogDensity;
        }
        else
        {
            RenderSettings.fogDensity = ConsoleFreezeFogDensityValue;
        }
        RenderSettings.fogColor = FogColor;
    }

    public static float ConsoleFreezeFogDensityValue = 0f;

    /// <summary>
    /// Each call pushes the animated fields into the sun, fog, fog-of-war, ambient light and
    /// skybox. The sun's colour and intensity are left alone while a thunder flash runs.
    /// </summary>
    public void UpdateAnimationValues()
    {
        SunLight.transform.localEulerAngles = SunRotation;

        if (_isThunderflashGoingOn == false)
        {
            SunLight.color = SunLightColor;
            ChangeLightIntesivity();
        }

        UpdateFogSettings();

        
        StaticTagFinder.FowManager.FowColor = FowColor;
        StaticTagFinder.FowManager.FowDesaturation = FowSaturation;

        RenderSettings.ambientSkyColor = AmbientSkyColor;
        RenderSettings.ambientEquatorColor = AmbientEquatorColor;
        RenderSettings.ambientGroundColor = AmbientGroundColor;

        // The copy is made when there is no skybox or when the shared asset itself is assigned.
        // Parameter writes then go to the instance rather than the asset.
        if (RenderSettings.skybox == null || RenderSettings.skybox == SkyboxResourcesMaterial)
        {
            RenderSettings.skybox = Instantiate(SkyboxResourcesMaterial);
        }
        RenderSettings.skybox.SetFloat("_AtmosphereThickness", SkyboxAtmosphereThickness);
        RenderSettings.skybox.SetColor("_SkyTint", SkyboxSkyTint);
        RenderSettings.skybox.SetFloat("_Exposure", SkyboxExposure);
    }

    private void ChangeLightIntesivity()
    {
        // Rain, cloudy weather and a storm without rain lower the sun; everything else restores
        // full intensity.
        if (StaticTagFinder.WeatherManager.IsItRaining || StaticTagFinder.WeatherManager.CurrentWeather == WeatherState.Cloudy
            || StaticTagFinder.WeatherManager.CurrentWeather == WeatherState.StormNoRain)
        {
            SetDesiredLightIntensivity(true);
        }
        else
        {
            SetDesiredLightIntensivity(false);
        }
        SetCurrentLightIntensivity();

        SunLight.intensity = _currentLightIntensitivity;
    }
    void SetDesiredLightIntensivity(bool lower)
    {
        if (lower)
        {
            _lowerLightIntensivity = true;
            if(Castle.TimeOfDay == TimeOfDay.Day)
            {
                // In cloudy daytime the sun drops to two thirds, so 1.5 becomes 1.0. Other times
                // of day use the fixed cloudy intensity.
                _desiredLightInsesivity = SunLightIntensity / 1.5f;
            }
            else
            {
                _desiredLightInsesivity = CloudyWeatherSunLightIntensity;
            }
        }
        else if (lower == false)
        {
            _lowerLightIntensivity = false;
            _desiredLightInsesivity = SunLightIntensity;
        }
    }
    /// <summary>
    /// Moves 0.05 per call in the flagged direction and snaps once it passes the target. Going from
    /// 1.5 to 1.0 takes about ten calls. If the current value is already on the far side of the
    /// target, it snaps there at once.
    /// </summary>
    void SetCurrentLightIntensivity()
    {
        if (_lowerLightIntensivity)
        {
            if (_currentLightIntensitivity > _desiredLightInsesivity)
            {
                _currentLightIntensitivity -= .05f;
            }
            else
            {
                _currentLightIntensitivity = _desiredLightInsesivity;
            }
        }
        else if (_lowerLightIntensivity == false)
        {
            if (_currentLightIntensitivity < _desiredLightInsesivity)
            {
                _currentLightIntensitivity += .05f;
            }
            else
            {
                _currentLightIntensitivity = _desiredLightInsesivity;
            }
        }
    }
    
    public void UpdateTimeAnimation()
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            // During scavenging the sun can be frozen at hour 8 instead of following the clock.
            float desiredNormalizedTime = StaticTagFinder.ScavengeManager.ScavengeStopSunTimePassed ? Castle.HourToNormalizedTime(8) : Castle.NormalizedTime;
            MainTimeAnimator.SetFloat(AnimatorTimeId, desiredNormalizedTime);
        }
        else
        {
            MainTimeAnimator.SetFloat(AnimatorTimeId, Castle.NormalizedTime);
        }

        // Update(0) evaluates the Animator at the new parameter without advancing its own time.
        MainTimeAnimator.Update(0);
        UpdateAnimationValues();
    }

    /// <summary>
    /// Turns the sun white and raises its intensity by one tick per wait until it reaches the
    /// maximum. It then lowers it until it is back at the starting value, and finally restores the
    /// saved colour and intensity exactly.
    /// </summary>
    IEnumerator ThunderFlash()
    {
        bool gotMax = false;
        float initialLightIntensivity = SunLight.intensity;
        Color initialLightColor = SunLight.color;

        SunLight.color = Color.white;
        _isThunderflashGoingOn = true;

        while (true)
        {
            if (gotMax == false)
            {
                SunLight.intensity += OtherConstants.MaxLightIntensivityTick;

                if (SunLight.intensity >= OtherConstants.MaxLightIntensivity)
                {
                    gotMax = true;
                }

                yield return WaitConstants.ThunderLightChange;
            }
            else
            {
                SunLight.intensity -= OtherConstants.MaxLightIntensivityTick;

                if (SunLight.intensity <= initialLightIntensivity)
                {                    
                    break;
                }

                yield return WaitConstants.ThunderLightChange;
            }
        }

        SunLight.color = initialLightColor;
        SunLight.intensity = initialLightIntensivity;
        _isThunderflashGoingOn = false;
    }

    private float _previousPauseTimeScale;

    public static void StopTime()
    {
        // Unlike PauseGame, this does not set _gamePaused.
        Debug.Log("stopping time");

        Time.timeScale = 0;
        MadeOnTimeStoppedOrSlowed();
    }

    public static void StartTime()
    {
        Debug.Log("Starting time");

        // Restores the player's chosen speed, not the scale that was active before the stop.
        UpdateCurrentTimeScale();

        MadeOnTimeStoppedOrSlowed();

        if (OnTimeStarted != null)
        {
            OnTimeStarted();
        }
    }

    private static void UpdateCurrentTimeScale()
    {
        Time.timeScale = GetTimeScale(CurrentTimeScaleUnpausedGame);

        StaticTagFinder.WeatherManager.UiWeather.RefreshGameSpeedInterface();
    }

    /// <summary>
    /// Any value not handled below falls back to a scale of 1.
    /// </summary>
    public static float GetTimeScale(TimeScale scale)
    {
        switch (scale)
        {
            case TimeScale.Normal:
                return OtherConstants.DefaultTimeScale;
            case TimeScale.SlowedDown:
                return OtherConstants.SlowDownTimeScale;
            case TimeScale.SpeedUp:
                return OtherConstants.SpeedUpTimeScale;
        }

        return 1;
    }

    /// <summary>
    /// Does nothing in the main menu or without a windows manager. Otherwise it pauses while a
    /// pausing window is open, the mode is PAUSE or a fade is running, and unpauses when none of
    /// these hold. The _gamePaused checks keep StopTime and StartTime from being called repeatedly.
    /// Blur and grey-out are refreshed on every call.
    /// </summary>
    public static void UpdatePauseState()
    {
        _UiWindowsManager w = StaticTagFinder.WindowsManager;

        if (w != null && !w.IsInMainMenu)
        {
            if (w.IsAnyWindowPausingTheGame() 
                || StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.PAUSE) 
                || StaticTagFinder.FadeController.IsFadeRunning())
            {
                if (!_gamePaused)
                {
                    PauseGame();
                }
            }
            else
            {
                if (_gamePaused)
                {
                    UnpauseGame();
                }
            }

            w.UpdateBlurAndGrayOutScreen();
        }
        else
        {
            return;
        }
    }

    private static void PauseGame()
    {
        _gamePaused = true;
        StopTime();
    }

    private static void UnpauseGame()
    {
        // HUD holders are reactivated and depth of field turned off before time restarts.
        UnblockScreen();

        _gamePaused = false;
        StartTime();
    }

    private static void UnblockScreen()
    {
        UiManager.Instance.ObjectButtonsHolder.SetActive(true);
        UiManager.Instance.BuildingHealthBarsHolder.gameObject.SetActive(true);
        UiManager.Instance.SpeechBubblesHolder.gameObject.SetActive(true);
        UiManager.Instance.UiCharactersProgressBarsHolder.SetActive(true);
        StaticTagFinder.PostProcessBehaviour.profile.depthOfField.enabled = false;

        UiManager.Instance.HidePauseBackground();
    }

    public static bool IsTimeStopped()
    {
        if(Time.timeScale == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only for pauses made through PauseGame. IsTimeStopped also covers direct StopTime calls
    /// and the debug pause key.
    /// </summary>
    public static bool IsTimeStoppedBySystem()
    {
        return _gamePaused;
    }

    private static void MadeOnTimeStoppedOrSlowed()
    {
        if (OnTimeSlowedDownOrStopped != null)
        {
            OnTimeSlowedDownOrStopped();
        }
    }

    private static bool _pauseButtonEnabled;

    public static void EnablePauseButton()
    {
        _pauseButtonEnabled = true;
    }

    public void RemoveLoadBalancerTick()
    {
        // Takes the id by reference so the unregister helper can update the stored id.
        LoadBalancer.SafeUnregister(
            ref _loadBalancerId,
            LoadBalancerTickType.UpdateTick,
            this);
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(
                                        this,
                                        LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }
}
