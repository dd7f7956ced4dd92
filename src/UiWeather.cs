/*
 * Drives a time-and-weather panel: each load-balancer tick rotates a clock hand from the castle's
 * normalized time of day and spins a gear. Callbacks registered in Start swap the day and night
 * panels when the game mode changes, hide the glow and restore the day sprite at each new day, and
 * redo the day counter and panels after a save loads. Weather and game-speed visuals change only
 * through the public SetWeather and RefreshGameSpeedInterface, which toggle child graphics,
 * hourglass sprites and tooltip tags. Start does the load-balancer registration that UpdateTick
 * depends on, and OnDestroy undoes it together with the scavenge event subscription.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiWeather : UiBaseObject, ILoadBalancerTick, ILoadBalancer
{
	public bool GearClockwise;

	public UiTextTooltip UiTooltip;

	public GameObject Dry;

	public GameObject Sunny;

	public GameObject Cloudy;

	public GameObject Rain;

	public GameObject Storm;

	public GameObject ClearSky;

	public GameObject DayPanelHolder;

	public GameObject NightPanelHolder;

	public UiTextTooltip UiHourglassTooltip;

	public UiTextTooltip UiSpeedUpButtonTooltip;

	public UiTextTooltip UiSlowDownButtonTooltip;

	public Image HourglassImage;

	public Sprite HourglassNormalSprite;
    
    public Sprite HourglassSpeedUpSprite;
    
	public Sprite HourglassSlowDownSprite;

	public GameObject DayRaycastTargetsHolder;

	public GameObject NightRaycastTargetsHolder;

	public Transform WeatherGrahpicsHolder;

	public Button SpeedUpButton;

	public Button SlowDownButton;

	public GameObject ClockHand;

	public GameObject Gear;

	public Image SunMoon;

	public Sprite DayPanelSprite;

	public Sprite NightPanelSprite;

	public Animator GlowAnimator;

	public TextMeshProUGUI DayText;

	/// <summary>
	/// Set once in Start for the hand's first position; UpdateTick overwrites the rotation from
	/// then on.
	/// </summary>
	private Quaternion _startQuaternion;

	/// <summary>
	/// Written only by ChangeSunMoonToDayOrNight; picks the night formulas in GetClockHandRotation.
	/// </summary>
	private bool _isNight;

	/// <summary>
	/// Rotation constants are Euler z-angles in degrees; a normalized time is scaled by a span and
	/// shifted by an offset.
	/// </summary>
	private const float _sunMoonStandardOffset = -190f;

	private const float _sunMoonNightOffsetBeforeMidnight = -53.5f;

	private const float _sunMoonNightOffsetAfterMidnight = 88.5f;

	private const float _oneDayRotation = 218f;

	private const float _nightRotation = 440f;

	public float GearRotationSpeed = 40f;

	private int _loadBalancerId;

	private void Start()
	{
		UiSpeedUpButtonTooltip.TooltipTranslationTag = "GuiOptionsKeybindsGameSpeedUp";
		UiSlowDownButtonTooltip.TooltipTranslationTag = "GuiOptionsKeybindsGameSpeedDown";
		AddLoadBalancerTick();
		// Same formula as the daytime branch of GetClockHandRotation, so the hand is already in
		// place before the first tick; at normalized time 0.5 this gives -190 - 0.5 * 218 = -299.
		_startQuaternion = Quaternion.Euler(new Vector3(0f, 0f, _sunMoonStandardOffset - Castle.GetNormalizedTimeWithoutDays() * _oneDayRotation));
		ClockHand.transform.rotation = _startQuaternion;
		StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, RefreshDayCounter);
		// Each new day forces the day state, which sets the day sprite and switches the hand back
		// to the daytime formula.
		StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, delegate
		{
			ChangeSunMoonToDayOrNight(true);
		});
		Type = UiSelectableType;
		SubscribeToDisabler();
		StaticTagFinder.ScavengeManager.OnScavengeMorningHourPassed += GlowOnScavengeMorningStart;
		// The glow is hidden at every new day and shown again only by the scavenge morning event.
		StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.VeryHigh, delegate
		{
			SetGlowEnabled(false);
		});
		StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.VeryHigh, SetPanelStateOnGameModeChanged);
		StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.NightChoices, true, SetPanelStateOnGameModeChanged);
		// After loading, the day number and game mode may differ from what Start saw, so both are
		// applied again.
		StaticTagFinder.SaveGameSystem.AddPostLoadingAction(Setup);
		SetPanelStateOnGameModeChanged();
	}

	private void GlowOnScavengeMorningStart()
	{
		SetGlowEnabled(true);
	}

	private void Setup()
	{
		RefreshDayCounter();
		SetPanelStateOnGameModeChanged();
	}

	private void OnDestroy()
	{
		// Guarded so that teardown still completes when the scavenge manager is already null.
		if (StaticTagFinder.ScavengeManager != null)
		{
			StaticTagFinder.ScavengeManager.OnScavengeMorningHourPassed -= GlowOnScavengeMorningStart;
		}
		RemoveLoadBalancerTick();
		UnubsribeFromDisabler();
	}

	public void SetGlowEnabled(bool state)
	{
		GlowAnimator.gameObject.SetActive(state);
	}

	public void SpeedUpClick()
	{
		PlaySoundBasedOnButtonState(SpeedUpButton);
		TimeController.TryChangeUnpausedTimeScale(true);
	}

	public void SlowDownClick()
	{
		PlaySoundBasedOnButtonState(SlowDownButton);
		TimeController.TryChangeUnpausedTimeScale(false);
	}

	/// <summary>
	/// A button that is not interactable gets the error sound instead of the click sound.
	/// </summary>
	private void PlaySoundBasedOnButtonState(Button button)
	{
		if (button.interactable)
		{
			StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
		}
		else
		{
			StaticTagFinder.AudioController.PlayErrorSound();
		}
	}

	/// <summary>
	/// Keeps a NoneSound component on the button only while it is interactable, adding or
	/// destroying it as needed.
	/// </summary>
	private void SetProperNoneSoundComponentActivity(Button button)
	{
		NoneSound component = button.gameObject.GetComponent<NoneSound>();
		if (button.interactable)
		{
			if (component == null)
			{
				button.gameObject.AddComponent<NoneSound>();
			}
		}
		else if (component != null)
		{
			UnityEngine.Object.Destroy(component);
		}
	}

	public void RefreshGameSpeedInterface()
	{
		// Each button is disabled once the unpaused time scale already sits at the speed it would
		// select.
		SpeedUpButton.interactable = TimeController.CurrentTimeScaleUnpausedGame != TimeScale.SpeedUp;
		SlowDownButton.interactable = TimeController.CurrentTimeScaleUnpausedGame != TimeScale.SlowedDown;
		SetProperNoneSoundComponentActivity(SpeedUpButton);
		SetProperNoneSoundComponentActivity(SlowDownButton);
		switch (TimeController.CurrentTimeScaleUnpausedGame)
		{
		case TimeScale.SlowedDown:
			UiHourglassTooltip.TooltipTranslationTag = "TooltipGameSpeedDown";
			HourglassImage.sprite = HourglassSlowDownSprite;
			break;
		case TimeScale.Normal:
			HourglassImage.sprite = HourglassNormalSprite;
			UiHourglassTooltip.TooltipTranslationTag = "TooltipGameSpeedRegular";
			break;
		case TimeScale.SpeedUp:
			HourglassImage.sprite = HourglassSpeedUpSprite;
			UiHourglassTooltip.TooltipTranslationTag = "TooltipGameSpeedUp";
			break;
		}
	}

	public void SetPanelStateOnGameModeChanged()
	{
		bool isCastleMode = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE);
		DayPanelHolder.SetActive(isCastleMode);
		NightPanelHolder.SetActive(!isCastleMode);
		DayRaycastTargetsHolder.SetActive(isCastleMode);
		NightRaycastTargetsHolder.SetActive(!isCastleMode);
	}

	public void UpdateTick()
	{
		ClockHand.transform.rotation = GetClockHandRotation();
		// Turns by 0.5 * deltaTime * speed degrees per call; with the default speed of 40 that is
		// 20 degrees per second of frame time, in opposite directions for the two settings.
		if (GearClockwise)
		{
			Gear.transform.Rotate(0f, 0f, -0.5f * Time.deltaTime * GearRotationSpeed);
		}
		else
		{
			Gear.transform.Rotate(0f, 0f, 0.5f * Time.deltaTime * GearRotationSpeed);
		}
	}

	public void Show(bool value)
	{
		WantToBeActive = value;
		ChangeActivity();
	}

	public void SetWeather(WeatherState weather)
	{
		// Every child is hidden first so that at most one graphic stays visible; a state with no
		// case below leaves all of them hidden and the tooltip unchanged.
		for (int i = 0; i < WeatherGrahpicsHolder.childCount; i++)
		{
			WeatherGrahpicsHolder.GetChild(i).gameObject.SetActive(false);
		}
		switch (weather)
		{
		case WeatherState.Dry:
			UiTooltip.TooltipTranslationTag = "GuiDry";
			Dry.SetActive(true);
			break;
		case WeatherState.Sunny:
			UiTooltip.TooltipTranslationTag = "GuiSunny";
			Sunny.SetActive(true);
			break;
		case WeatherState.Cloudy:
			UiTooltip.TooltipTranslationTag = "GuiCloudy";
			Cloudy.SetActive(true);
			break;
		case WeatherState.Rain:
			UiTooltip.TooltipTranslationTag = "GuiRain";
			Rain.SetActive(true);
			break;
		case WeatherState.Storm:
		// StormNoRain shares the storm graphic and tooltip.
		case WeatherState.StormNoRain:
			UiTooltip.TooltipTranslationTag = "GuiStorm";
			Storm.SetActive(true);
			break;
		case WeatherState.ClearSky:
			UiTooltip.TooltipTranslationTag = "GuiClearSky";
			ClearSky.SetActive(true);
			break;
		}
	}

	private Quaternion GetClockHandRotation()
	{
		float z = 0f;
		// The night uses three formulas. After the scavenge hour, time is normalized from the day
		// start hour and spans 440 degrees. Before the night start hour, the default normalization
		// spans 440 degrees. Otherwise, in the evening, it spans 218 degrees with the -53.5
		// offset; at 0.9 this gives -0.9 * 218 - 53.5 = -249.7.
		if (_isNight)
		{
			if (StaticTagFinder.ScavengeManager.ScavengeHourPassed)
			{
				z = 0f - Castle.GetNormalizedTimeWithoutDays(OtherConstants.DayStartHour, 0) * _nightRotation + _sunMoonNightOffsetAfterMidnight;
			}
			else if (Castle.Hour < OtherConstants.NightStartHour)
			{
				z = 0f - Castle.GetNormalizedTimeWithoutDays() * _nightRotation + _sunMoonNightOffsetAfterMidnight;
			}
			else
			{
                z = -Castle.GetNormalizedTimeWithoutDays() * _oneDayRotation + _sunMoonNightOffsetBeforeMidnight;
			}
		}
		else
		{
			z = -Castle.GetNormalizedTimeWithoutDays() * _oneDayRotation + _sunMoonStandardOffset;
		}
		return Quaternion.Euler(new Vector3(0f, 0f, z));
	}

	public void ChangeSunMoonToDayOrNight(bool isDay)
	{
		// Only the flag and sprite change here; the hand picks up the new formula on its next
		// tick.
		_isNight = !isDay;
		if (isDay)
		{
			SunMoon.sprite = DayPanelSprite;
		}
		else
		{
			SunMoon.sprite = NightPanelSprite;
		}
	}

	public void RemoveLoadBalancerTick()
	{
		// The id is passed by reference, so the stored value is the one the load balancer works
		// on.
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

	public void RefreshDayCounter()
	{
		// The translated text is expected to contain "#", which is replaced with the current day
		// number; if "#" is absent, the text is shown without the number.
		string text = LanguageManager.Translate("GuiDay");
		text = text.Replace("#", Castle.Day.ToString());
		DayText.text = text;
	}
}
