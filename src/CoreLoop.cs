/*
 * Drives the game clock from a load-balanced fixed tick. Each tick advances a timer by the current
 * game-minute duration, and when a minute elapses the registered callback moves either the castle
 * clock or, in scavenge mode, the scavenge clock. Castle hour rollovers fire the hour callbacks
 * and then the evening, night or new-day lists, and a new day also saves the game and fires the
 * new-day-button callbacks. Other components subscribe through the Register/Unregister pairs.
 * Start wires the minute callbacks and registers the fixed tick, so ticking only begins after that
 * setup. A per-day autobalancer history log is also kept and written on save.
 */
using BitStrap;
using System;
using System.Diagnostics;
using UnityEngine;

public class CoreLoop : MonoBehaviour, ILoadBalancerFixedUpdateTick, ILoadBalancer
{
	private Timer.Latency _latency;

	/// <summary>
	/// Real seconds per game minute: the hour length divided by minutes per hour. ChangeHourLength
	/// rebuilds it whenever the hour length changes.
	/// </summary>
	private Timer.Duration _gameMinuteDuration = new Timer.Duration(OtherConstants.GameHourInSeconds / Castle.MinutesInHour);

	/// <summary>
	/// One timer serves both clocks. Both minute callbacks restart it, and UpdateFixedTick feeds
	/// its latency back in.
	/// </summary>
	private Timer _mainGameTimer = new Timer();

	private SafeAction _minuteActions = new SafeAction();

	private SafeAction _hourActions = new SafeAction();

	/// <summary>
	/// Scavenge-mode minute callbacks. Start puts AddGameNightMinute here, so calling this list is
	/// what advances the scavenge clock.
	/// </summary>
	private SafeAction _scavengeMinuteActions = new SafeAction();

	private SafeAction _scavengeHourActions = new SafeAction();

	/// <summary>
	/// Holds only AddMinute after Start, so castle ticks go through the phase-block check in
	/// AddGameMinute.
	/// </summary>
	private SafeAction _mainMinuteAddAction = new SafeAction();

	/// <summary>
	/// Keyed by a SafeActionPiorities value cast to int.
	/// </summary>
	private PioritizedSafeAction _newDayActions = new PioritizedSafeAction();

	private SafeAction _eveningActions = new SafeAction();

	private PioritizedSafeAction _nightActions = new PioritizedSafeAction();

	private SafeAction _newDayButtonClickedActions = new SafeAction();

	/// <summary>
	/// Captured once when the class is initialized. GetLocalTime measures from this point.
	/// </summary>
	private static readonly long _initalTimestamp = Stopwatch.GetTimestamp();

	private static readonly long _initalFrequency = Stopwatch.Frequency;

	/// <summary>
	/// Reciprocal of the Stopwatch frequency, so a tick difference times this gives seconds.
	/// </summary>
	private static readonly double initalInvFreq = 1.0 / _initalFrequency;

	private static CoreLoop _instance;

	public AutoBalancerLog AutoBalancerLog;

	public bool DayStarted;

	private int _loadBalancerId;

	/// <summary>
	/// Accumulated unfocused wall time in milliseconds, reset to zero in Start.
	/// </summary>
	private static double _timeGameNotFocused;

	private static double _loseFocusTime;

	private static double _gainFocusTime;

	/// <summary>
	/// Found lazily with FindObjectOfType and cached. OnDestroy clears the cache, so the next
	/// access searches the scene again.
	/// </summary>
	public static CoreLoop Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType(typeof(CoreLoop)) as CoreLoop;
			}
			return _instance;
		}
	}

	/// <summary>
	/// While true, the castle clock cannot move past the last minute before night (see
	/// ShouldAddNextMinute).
	/// </summary>
	public bool IsNodeConsequenceEndPhaseBLocked
	{
		get;
		private set;
	}

	public void RegisterMinuteAction(Action action)
	{
		_minuteActions.Register(action);
	}

	public void UnregisterMinuteAction(Action action)
	{
		_minuteActions.Unregister(action);
	}

	public void RegisterScavengeMinuteAction(Action action)
	{
		_scavengeMinuteActions.Register(action);
	}

	public void UnregisterScavengeMinuteAction(Action action)
	{
		_scavengeMinuteActions.Unregister(action);
	}

	public void RegisterHourAction(Action action)
	{
		_hourActions.Register(action);
	}

	public void UnregisterHourAction(Action action)
	{
		_hourActions.Unregister(action);
	}

	public void RegisterScavengeHourAction(Action action)
	{
		_scavengeHourActions.Register(action);
	}

	public void UnregisterScavengeHourAction(Action action)
	{
		_scavengeHourActions.Unregister(action);
	}

	public void RegisterNewDayAction(SafeActionPiorities priority, Action action)
	{
		_newDayActions.Register((int)priority, action);
	}

	public void UnregisterNewDayAction(Action action)
	{
		if (!ConsoleGlobalFlags.DisableScavange)
		{
			_newDayActions.Unregister(action);
		}
	}

	public void RegisterEveningAction(Action action)
	{
		_eveningActions.Register(action);
	}

	public void UnregisterEveningAction(Action action)
	{
		_eveningActions.Unregister(action);
	}

	public void RegisterNightAction(SafeActionPiorities priority, Action action)
	{
		if (!ConsoleGlobalFlags.DisableScavange)
		{
			_nightActions.Register((int)priority, action);
		}
	}

	public void UnregisterNightAction(Action action)
	{
		_nightActions.Unregister(action);
	}

	public void RegisterNewDayButtonClickedAction(Action action)
	{
		_newDayButtonClickedActions.Register(action);
	}

	public void UnregisterNewDayButtonClickedAction(Action action)
	{
		_newDayButtonClickedActions.Unregister(action);
	}

	private void Start()
	{
		_timeGameNotFocused = 0.0;
		_mainMinuteAddAction.Register(AddMinute);
		RegisterScavengeMinuteAction(AddGameNightMinute);
		ChangeHourLength(OtherConstants.DayGameHourInSeconds);
		AddLoadBalancerFixedTick();
		// Each new day returns the hour length to the day value, whatever ChangeHourLength set in
		// the meantime.
		RegisterNewDayAction(SafeActionPiorities.Normal, delegate
		{
			ChangeHourLength(OtherConstants.DayGameHourInSeconds);
		});
		RegisterNewDayAction(SafeActionPiorities.High, StaticTagFinder.UnitsManager.BreakWorkOfAllPlayableCharacters);
		AudioController audioController = StaticTagFinder.AudioController;
		// Registered at VeryLow priority, next to the High-priority work break and the
		// Normal-priority hour reset.
		RegisterNewDayAction(SafeActionPiorities.VeryLow, TryStartBastionBattleAndInitDaySummary);
	}

	/// <summary>
	/// Runs the bastion's daily update first, then reads NextBattleDay. The summary type is the
	/// first match among: battle today, a character died, an enemy died, alert raised; otherwise it
	/// is calm.
	/// </summary>
	private void TryStartBastionBattleAndInitDaySummary()
	{
		StaticTagFinder.BastionManager.InitDailyChangesAndTryStartTodayBattle(Castle.Day);
		if (StaticTagFinder.BastionManager.CurrentData.NextBattleDay == Castle.Day)
		{
			StaticTagFinder.WindowsManager.UiWindowDaySummary.Init(DaySummaryType.IncomingBattle, null, false);
		}
		else if (StaticTagFinder.AlertManager.CharacterDied)
		{
			StaticTagFinder.WindowsManager.UiWindowDaySummary.Init(DaySummaryType.CharacterDied, null, false);
		}
		else if (StaticTagFinder.AlertManager.EnemyDied)
		{
			StaticTagFinder.WindowsManager.UiWindowDaySummary.Init(DaySummaryType.ScavengeKill, null, false);
		}
		else if (StaticTagFinder.AlertManager.HadAggro)
		{
			StaticTagFinder.WindowsManager.UiWindowDaySummary.Init(DaySummaryType.AlertLevelRaised, null, false);
		}
		else
		{
			StaticTagFinder.WindowsManager.UiWindowDaySummary.Init(DaySummaryType.Calm, null, false);
		}
	}

	private void OnDestroy()
	{
		LoadingManager.IsMod = false;
		// Drops every castle callback list and the AddMinute hookup before the cached instance and
		// the tick registration go.
		ClearAllEvents();
		_instance = null;
		RemoveLoadBalancerFixedTick();
	}

	/// <summary>
	/// Seconds since class initialization minus unfocused time. For example, 120 s elapsed with
	/// 5000 ms unfocused gives 120 − 5 = 115.
	/// </summary>
	public static double GetLocalTime()
	{
		long timestamp = Stopwatch.GetTimestamp();
		return (timestamp - _initalTimestamp) * initalInvFreq - _timeGameNotFocused / 1000.0;
	}

	/// <summary>
	/// Losing focus records the time of day in milliseconds, and regaining it adds the gap. For
	/// example, losing at 1000 ms and regaining at 4000 ms adds 3000.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (!focus)
		{
			_loseFocusTime = DateTime.Now.TimeOfDay.TotalMilliseconds;
		}
		else
		{
			_gainFocusTime = DateTime.Now.TimeOfDay.TotalMilliseconds;
			_timeGameNotFocused += _gainFocusTime - _loseFocusTime;
		}
	}

	public void UpdateFixedTick()
	{
		// Neither clock advances while TimeController reports time stopped.
		if (!TimeController.IsTimeStopped())
		{
			if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge))
			{
				_latency = _mainGameTimer.Update(_gameMinuteDuration).TryCall(_scavengeMinuteActions);
			}
			else
			{
				_latency = _mainGameTimer.Update(_gameMinuteDuration).TryCall(_mainMinuteAddAction);
			}
			// The latency is truthy when the minute fired. The callback has already restarted the
			// timer, so adding the latency length afterwards keeps it as progress toward the next
			// minute.
			if (_latency)
			{
				_mainGameTimer.AddProgress(_latency.length);
			}
		}
	}

	/// <summary>
	/// Sets the clock to DayStartHour, minute 1, derives the normalized time and time of day, then
	/// starts time and the timer.
	/// </summary>
	public void StartGameTime()
	{
		Castle.Hour = OtherConstants.DayStartHour;
		Castle.Minute = 1;
		Castle.UpdateNormalizedTime();
		ChangeTimeOfDayAtStart();
		TimeController.StartTime();
		_mainGameTimer.Start();
	}

	/// <summary>
	/// The scavenge minute and hour lists and the new-day-button list are left untouched. With the
	/// AddMinute hookup gone, castle ticks stop moving the clock.
	/// </summary>
	public void ClearAllEvents()
	{
		_mainMinuteAddAction.UnregisterAll();
		_minuteActions.UnregisterAll();
		_hourActions.UnregisterAll();
		_newDayActions.UnregisterAll();
		_eveningActions.UnregisterAll();
		_nightActions.UnregisterAll();
	}

	/// <summary>
	/// Hours from DayStartHour up to 20 are day, hours 21 up to NightStartHour − 1 are evening, and
	/// anything else is night.
	/// </summary>
	public void ChangeTimeOfDayAtStart()
	{
		if (Castle.Hour >= OtherConstants.DayStartHour && Castle.Hour < 21)
		{
			Castle.ChangeTimeOfDay(TimeOfDay.Day);
		}
		else if (Castle.Hour >= 21 && Castle.Hour < OtherConstants.NightStartHour)
		{
			Castle.ChangeTimeOfDay(TimeOfDay.Evening);
		}
		else
		{
			Castle.ChangeTimeOfDay(TimeOfDay.Night);
		}
	}

	public void ChangeHourLength(float newHourLengthInSeconds)
	{
		// Writes the shared OtherConstants value too, so every reader of GameHourInSeconds sees
		// the new length.
		OtherConstants.GameHourInSeconds = newHourLengthInSeconds;
		_gameMinuteDuration = new Timer.Duration(OtherConstants.GameHourInSeconds / Castle.MinutesInHour);
	}

	/// <summary>
	/// In castle mode, advances one minute at a time with all hour and time-of-day side effects,
	/// stopping once the hour reaches NightStartHour. If the phase block holds the clock at the
	/// last minute, the remaining iterations change nothing.
	/// </summary>
	public void ForceAddMinutes(int minutes)
	{
		if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
		{
			for (int i = 0; i < minutes; i++)
			{
				AddGameMinute();
				if (Castle.Hour == OtherConstants.NightStartHour)
				{
					break;
				}
			}
			return;
		}
		if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
		{
			for (int j = 0; j < minutes; j++)
			{
				// Scavenge minute actions are called directly here; AddGameNightMinute is registered
				// among them in Start, so each iteration advances one minute.
				_scavengeMinuteActions.Call();
			}
		}
	}

	/// <summary>
	/// The timer restart comes first so that UpdateFixedTick can add the latency after this
	/// returns.
	/// </summary>
	private void AddMinute()
	{
		_mainGameTimer.Start();
		AddGameMinute();
	}

	/// <summary>
	/// When blocked at the last minute, returns without running minute callbacks or refreshing
	/// normalized time. Hour and time-of-day callbacks run before the hour wraps to 0, so at
	/// midnight they see Hour equal to HoursInDay. Minute callbacks run after all hour work.
	/// </summary>
	private void AddGameMinute()
	{
		if (!ShouldAddNextMinute())
		{
			return;
		}
		Castle.Minute++;
		if (Castle.Minute >= Castle.MinutesInHour)
		{
			Castle.Minute = 0;
			Castle.Hour++;
			_hourActions.Call();
			CallTimeOfDayActions();
			if (Castle.Hour >= Castle.HoursInDay)
			{
				Castle.Hour = 0;
			}
		}
		else if (Castle.Minute == 59 && Castle.Hour == OtherConstants.NightStartHour - 1)
		{
			Castle.MinuteBeforeNightStart();
		}
		_minuteActions.Call();
		Castle.UpdateNormalizedTime();
	}

	/// <summary>
	/// Also counts absolute minutes since the scavenge began. Outside scavenge mode it only
	/// restarts the timer and refreshes normalized time.
	/// </summary>
	private void AddGameNightMinute()
	{
		_mainGameTimer.Start();
		if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
		{
			Castle.Minute++;
			Castle.AbsoluteMinutesSinceScavange++;
			if (Castle.Minute >= Castle.MinutesInHour)
			{
				Castle.Minute = 0;
				Castle.Hour++;
				_scavengeHourActions.Call();
				if (Castle.Hour >= Castle.HoursInDay)
				{
					Castle.Hour = 0;
				}
			}
		}
		Castle.UpdateNormalizedTime();
	}

	/// <summary>
	/// False only when the block is set and the clock sits at the last minute. A blocked clock at
	/// any other minute keeps advancing.
	/// </summary>
	public bool ShouldAddNextMinute()
	{
		return !IsNodeConsequenceEndPhaseBLocked || !IsLastMinuteOfTheDay();
	}

	public void BlockCurrentPhaseEnd()
	{
		IsNodeConsequenceEndPhaseBLocked = true;
	}

	public void UnblockCurrentPhaseEnd()
	{
		IsNodeConsequenceEndPhaseBLocked = false;
	}

	/// <summary>
	/// The last minute is minute 59 of hour NightStartHour − 1.
	/// </summary>
	private bool IsLastMinuteOfTheDay()
	{
		if (Castle.Hour == OtherConstants.NightStartHour - 1)
		{
			return Castle.Minute == 59;
		}
		return false;
	}

	public void DebugUnlockFirstDayTimePassing()
	{
		IsNodeConsequenceEndPhaseBLocked = false;
	}

	/// <summary>
	/// Steps back one minute, wrapping to minute 59 of the previous hour and from hour 0 to hour
	/// 23.
	/// </summary>
	private void RemoveGameMinute()
	{
		Castle.Minute--;
		if (Castle.Minute < 0)
		{
			Castle.Minute = 59;
			Castle.Hour--;
			if (Castle.Hour < 0)
			{
				Castle.Hour = 23;
			}
		}
		Castle.UpdateNormalizedTime();
	}

	/// <summary>
	/// Acts only on exact hour matches, checked in order: NightStartHour, then 21, then
	/// DayStartHour. Nothing runs when DisableScavange is set.
	/// </summary>
	private void CallTimeOfDayActions()
	{
		if (ConsoleGlobalFlags.DisableScavange)
		{
			return;
		}
		if (Castle.Hour == OtherConstants.NightStartHour)
		{
			Castle.ChangeTimeOfDay(TimeOfDay.Night);
			_nightActions.Call();
			AnalyticsManager.AddNightStartedAnalytics(Castle.Day);
		}
		else if (Castle.Hour == 21)
		{
			Castle.ChangeTimeOfDay(TimeOfDay.Evening);
			_eveningActions.Call();
		}
		else if (Castle.Hour == OtherConstants.DayStartHour)
		{
			UnityEngine.Debug.LogError("Adding day in CallTimeOfDayActions");
			// A new day increments the day, runs the new-day callbacks, then NewDayButtonClicked
			// saves and fires the button callbacks.
			Castle.ChangeDay(Castle.Day + 1);
			_newDayActions.Call();
			NewDayButtonClicked();
		}
	}

	/// <summary>
	/// Same day advance as the hour rollover, but without saving or the button callbacks.
	/// </summary>
	public void StartNewDayAndCallNewDayActions()
	{
		Castle.ChangeDay(Castle.Day + 1);
		_newDayActions.Call();
	}

	/// <summary>
	/// Sets DayStarted and saves first, then refreshes the crafting, bastion and autobalancer logs.
	/// The button callbacks run only when PetsManager.ShouldFinishedAsPtaki is false.
	/// </summary>
	public void NewDayButtonClicked()
	{
		DayStarted = true;
		StaticTagFinder.SaveGameSystem.SaveGame(string.Empty, StaticTagFinder.GameVersion.ActualGameVersion);
		StaticTagFinder.BuildingController.TryUpdateCraftingLogOnGameSaved();
		StaticTagFinder.BastionManager.TryUpdateBastionLogOnGameSaved();
		TryUpdateAutobalancerLogOnGameSaved();
		if (!PetsManager.ShouldFinishedAsPtaki)
		{
			_newDayButtonClickedActions.Call();
		}
		else
		{
			UnityEngine.Debug.Log("Can't start day - demo finished!");
		}
	}

	public void TryLoadAutobalancerLog(int saveGameNumber)
	{
		// Replaces the current log with whatever Deserialize returns for that save number.
		AutoBalancerLog = global::AutoBalancerLog.Deserialize(saveGameNumber, SiegeLog.SaveLogType.Autobalancer);
	}

	public void TryUpdateAutobalancerLogOnGameSaved()
	{
		// Writes only when a log is loaded and SessionNumber is nonzero.
		if (AutoBalancerLog != null && StaticTagFinder.GameManager.SessionNumber != 0)
		{
			AutoBalancerLog.Serialize(SiegeLog.SaveLogType.Autobalancer);
		}
	}

	/// <summary>
	/// Each Update…Log method overwrites one field of today's history entry and does nothing when
	/// no log is loaded.
	/// </summary>
	public void UpdateRatTrapLog(string log)
	{
		AutoBalancerHistoryData data = GetData();
		if (data != null)
		{
			data.RatTrapsLog = log;
		}
	}

	public void UpdateWeatherNumberLog(string log)
	{
		AutoBalancerHistoryData data = GetData();
		if (data != null)
		{
			data.WeatherLog = log;
		}
	}

	public void UpdateWeatherAutobalancerLog(string log)
	{
		AutoBalancerHistoryData data = GetData();
		if (data != null)
		{
			data.WeatherAutobalancerLog = log;
		}
	}

	public void UpdateBattlePacingLog(string log)
	{
		AutoBalancerHistoryData data = GetData();
		if (data != null)
		{
			data.BattlePacingLog = log;
		}
	}

	public void UpdateBombardmentLog(string log)
	{
		AutoBalancerHistoryData data = GetData();
		if (data != null)
		{
			data.BombardmentLog = log;
		}
	}

	/// <summary>
	/// Finds the entry whose Day equals Castle.Day and appends one if none exists, so later calls
	/// on the same day reuse it. Returns null without a loaded log.
	/// </summary>
	private AutoBalancerHistoryData GetData()
	{
		if (AutoBalancerLog != null)
		{
			AutoBalancerHistoryData todayData = AutoBalancerLog.AutoBalancerHistoryData.Find((AutoBalancerHistoryData x) => x.Day == Castle.Day);
			if (todayData == null)
			{
				todayData = new AutoBalancerHistoryData
				{
					Day = Castle.Day
				};
				AutoBalancerLog.AutoBalancerHistoryData.Add(todayData);
			}
			return todayData;
		}
		return null;
	}

	public void RemoveLoadBalancerFixedTick()
	{
		LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.FixedUpdateTick, this);
	}

	public void AddLoadBalancerFixedTick()
	{
		// The id is stored so that RemoveLoadBalancerFixedTick and GetId can refer to this
		// registration.
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.FixedUpdateTick);
	}

	public int GetId()
	{
		return _loadBalancerId;
	}
}
