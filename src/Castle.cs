/*
 * Holds static game state shared across the game: the clock, helpers for choosing characters, and
 * a registry of pile objects keyed by id. Day, Hour, Minute and TimeOfDay are changed through
 * ChangeDay, ChangeHour, ChangeMinute and SetNormalizedTime. Converter methods translate between
 * hour and minute pairs and a normalized fraction of a 24-hour day. GetFirstFreePileId hands out
 * unused multiples of 1000 for RegisterPileObject to store. Destroy resets most clock fields,
 * clears the piles and drops OnCharactedDied subscribers, but it does not reset Hour or clear the
 * other two events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

using PrineRel;

public class Castle
{

	/// <summary>
	/// The clock fields are static, so every reader sees the same time, and Hour is expected to
	/// stay between 0 and 23.
	/// </summary>
	public static int Hour = 0;
	private static int day_;
	public static TimeOfDay TimeOfDay = TimeOfDay.Day;
	public static int Minute = 0;
	public static float NormalizedTime = 0f;

	public delegate void CharactedDiedEventHandler(Character character);
	public static event CharactedDiedEventHandler OnCharactedDied;

	public delegate void MinuteBeforeNightChangedEventHandler();
	public static event MinuteBeforeNightChangedEventHandler OnMinuteBeforeNight;

	public delegate void DaySummaryChangedEventHandler();
	public static event DaySummaryChangedEventHandler OnDaySummaryStarted;
	public static int AbsoluteMinutesSinceScavange = 0; //Debug field

    public const int MinutesInHour = 60;
	public const int HoursInDay = 24;
	public const int HoursInDayGameplay = 16;

	/// <summary>
	/// The telemetry call runs before the assignment, so it receives the day being left, not the
	/// new one.
	/// </summary>
	public static int Day
	{
		get { return day_; }
		set 
		{ 
			Debug.LogFormat("Changing from day {0} to day {1}", day_, value);
			StaticTagFinder.Telemetry.SetState("day", day_.ToString(), false);
			day_ = value; 
		}
	}

	public static void Destroy()
	{
		// Writes the backing field directly, which skips the setter's log and telemetry.
		day_ = 1;
		_pileObjects.Clear();
		TimeOfDay = TimeOfDay.Day;
        Minute = 0;
		AbsoluteMinutesSinceScavange = 0;
		NormalizedTime = 0f;
		OnCharactedDied = null;
	}
	
	// utility methods
	public static float TimeToNormalizedTime(int hour, int minute)
	{
		// For example, 18:30 gives (18 + 30/60) / 24 = 18.5 / 24 ≈ 0.771.
		return (hour + minute / (float)MinutesInHour) / HoursInDay;
	}


	public static float TimeToNormalizedTime(int day, int hour, int minute)
	{
		// During the Day phase, an hour below NightStartHour adds one to the day. For example, day
		// 3 at 10:00 gives 4 + 10/24.
		if (TimeOfDay == TimeOfDay.Day && hour < OtherConstants.NightStartHour)
			day++;
		return day + TimeToNormalizedTime(hour, minute);
	}

	public static int GetMinutesFromDayStartOnDay()
	{
		// Returns a negative value when Hour is earlier than DayStartHour.
		return (Hour - OtherConstants.DayStartHour) * MinutesInHour + Minute;
	}

	public static int GetMinutesFromDayStartOnDay(int currentHour, int currentMinute)
	{
		return (currentHour - OtherConstants.DayStartHour) * MinutesInHour + currentMinute;
	}

	public static float GetNormalizedTimeWithoutDays()
	{
		return TimeToNormalizedTime(Hour, Minute);
	}

	public static float GetNormalizedTimeWithoutDays(int hour, int minute = 0)
	{
		return TimeToNormalizedTime(hour, minute);
	}

	public static float GetNormalizedTimeWithDays()
	{
		return TimeToNormalizedTime(Day, Hour, Minute);
	}

	public static int GetHourFromNormalizedTime()
	{
		var time = GetNormalizedTimeWithoutDays();
		int hour = (int)(time * HoursInDay);

		// A time of 1.0 or more would give hour 24 or higher, so the result is clamped to 23.
		if (hour >= HoursInDay)
			hour = HoursInDay - 1;

		return hour;
	}

	public static int GetMinuteFromNormalizedTime()
	{
		var time = GetNormalizedTimeWithoutDays();
		// Takes the fractional part of the hour count and scales it by 60. Because the cast
		// truncates, a product just below a whole minute yields the previous minute.
		int minute = (int)((time * HoursInDay % 1) * MinutesInHour);

		if (minute >= MinutesInHour)
			minute = MinutesInHour - 1;
		
		return minute;
	}

	public static void GetTimeFromNormalizedTime(out int hour, out int minute)
	{
		var time = GetNormalizedTimeWithoutDays();
		hour = (int)(time * HoursInDay);

		if (hour >= HoursInDay)
			hour = HoursInDay - 1;

        minute = (int)((time * HoursInDay % 1) * MinutesInHour);
		if (minute >= MinutesInHour)
			minute = MinutesInHour - 1;
	}

	public static bool IsLaterThanSecondTime(float normalizedFirstTime, float normalizedSecondTime)
	{
		return normalizedFirstTime > normalizedSecondTime;
	}

	public static void GetMinuteAndHourFromMinutes(int minutes, out int hour, out int minute)
	{ 
		// For example, 135 minutes gives hour 2 and minute 15. Hours past 23 are not wrapped.
		hour = minutes / MinutesInHour;
		minute = minutes - MinutesInHour * hour;  
	}

	public static void GetTimeFromNormalizedTime(float normalizedTime, out int hour, out int minute)
	{
		hour = (int)(normalizedTime * HoursInDay);

		if (hour >= HoursInDay)
			hour = HoursInDay - 1;

		minute = (int)((normalizedTime * HoursInDay % 1) * MinutesInHour);
		if (minute >= MinutesInHour)
			minute = MinutesInHour - 1;
	}

	public static float HourToNormalizedTime(float hour)
	{
		return hour / HoursInDay;
	}

	public static float MinuteToNormalizedTime(int minute)
	{
		return minute / (float)MinutesInHour / HoursInDay;
	}

	public static float GameMinutesToRealTime(float minutes)
	{
		// Scales the real seconds per game hour down to one minute, then multiplies by the number
		// of minutes.
		return OtherConstants.GameHourInSeconds / MinutesInHour * minutes;
	}

	public static void SetNormalizedTime(float time)
	{
		var hour = (int)(time * HoursInDay);
		var minute = (int)((time * HoursInDay % 1) * MinutesInHour);



		if (minute >= MinutesInHour)
			minute = MinutesInHour - 1;

		// Unlike the other converters, which clamp hour and minute separately, a time of 1.0 or
		// more is pinned here to 23:59. This method does not update NormalizedTime or TimeOfDay.
		if (hour >= HoursInDay)
		{
			hour = HoursInDay - 1;
			minute = MinutesInHour - 1;
		}

		Hour = hour;
		Minute = minute;
	}

	public static void ChangeHour(int hour)
	{
		// Only exactly 24 wraps to 0. Larger values are stored unchanged.
		if (hour == HoursInDay)
		{
			hour = 0;
		}
		Hour = hour;
	}

	public static void ChangeMinute(int minute)
	{
		if (minute >= MinutesInHour)
		{
			// For example, 75 becomes 15. The hour is not advanced.
			minute = minute % MinutesInHour;
		}
		Minute = minute;
	}

	public static void ResetMinutes()
	{
		ChangeMinute(0);
	}

	public static void NewDayStarted()
	{
		// Invoked without a null check, so at least one subscriber must be attached or this throws
		// NullReferenceException.
		OnDaySummaryStarted();
	}

	public static void MinuteBeforeNightStart()
	{
		if (OnMinuteBeforeNight != null)
			OnMinuteBeforeNight();
	}

	public static void ChangeDay(int day)
	{
		// The steps run in this order: set the day, switch to the Day phase (which turns shadows
		// on), record analytics, refresh the UI day counter, then refresh particles.
		Day = day;
		ChangeTimeOfDay(TimeOfDay.Day);
		AnalyticsManager.AddDayStartedAnalytics(Day);
		StaticTagFinder.GlobalEventController.UiWeather.RefreshDayCounter();
		ParticleTimeController.RefreshDayDisableStatus();
	}

	public static void ChangeTimeOfDay(TimeOfDay timeOfDay)
	{
		TimeOfDay = timeOfDay;
		// Shadows are enabled only for the Day and Evening phases.
		GameSettingsManager.SetShadowsSettings(timeOfDay == global::TimeOfDay.Day || timeOfDay == global::TimeOfDay.Evening);
	}

	/// <summary>
	/// Imports the Windows user32 function that returns the system double-click interval in
	/// milliseconds. This works only on Windows.
	/// </summary>
	[DllImport("user32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static extern uint GetDoubleClickTime();

	// static methods
	public static Character GetNextControllableCharacter(Character selectedCharacter)
	{
		var characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
		var charactersToSort = new List<Character>(characters);
		// Characters are ordered by SetAsPlayableIndex, and non-selectable ones are removed. The
		// search wraps from the last character to the first. If the current character is not in
		// the list, IndexOf returns -1, so the first character is chosen. For example, with [A, B,
		// C] and C selected, the result is A.
		charactersToSort.Sort((Character x, Character y) => x.CharacterSaveGameRow.SetAsPlayableIndex - y.CharacterSaveGameRow.SetAsPlayableIndex);
		charactersToSort.RemoveAll(x => !x.IsSelectable);
		var selectedCharIndex = charactersToSort.IndexOf(selectedCharacter);
		
		if (charactersToSort.Count == 0)
			return selectedCharacter;
		
		if (charactersToSort.Count == 1 || selectedCharIndex == charactersToSort.Count - 1)
			return charactersToSort[0];
		
		return charactersToSort[selectedCharIndex + 1];
	}

	public static Character GetFirstCharacter()
	{
		var characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
		// There is no empty check. It assumes at least one playable character exists.
		return characters[0];
	}

	public static void CharacterKill(Character character)
	{
		// Handlers run before the loss check and without a null check, so a subscriber must be
		// attached.
		OnCharactedDied(character);

		// The game is lost only when no playable characters remain after the death handlers have
		// run.
		if (StaticTagFinder.CharactersRefManager.GetPlayableCharacters().Count == 0)
		{
			Debug.Log("przegranko");
			StaticTagFinder.GameStateManager.LostGame(EndGameReason.LoseCharactersDied);
		}
	}

	public static void UpdateNormalizedTime()
	{
		NormalizedTime = GetNormalizedTimeWithoutDays();
	}

    public static Character GetCharacterOfId(uint id)
    {
        var characters = StaticTagFinder.CharactersRefManager.GetCharactersRef();

        // A linear scan that returns null when no character has the id.
        for (int i = 0; i < characters.Count; i++)
            if (characters[i].Id == id)
                return characters[i];
        return null;
    }

    //KeepPiles
    private static Dictionary<int, PileObject> _pileObjects = new Dictionary<int, PileObject>();

    public static void RegisterPileObject(PileObject pileObject)
	{
		// Only a non-null pile with data, a non-zero id, and an id not already registered is
		// added. Anything else is rejected with a warning.
		if (pileObject != null && pileObject.Data != null && pileObject.Data.Id != 0 && !_pileObjects.ContainsKey(pileObject.Data.Id))
		{
			_pileObjects.Add(pileObject.Data.Id, pileObject);
		}
		else
		{ 
			Debug.LogWarning(string.Format("Can't register {0}", pileObject.gameObject.name));	 
		}
	}

	/// <summary>
	/// Scans multiples of 1000, so ids are 1000, 2000 and so on. Id 0 is never registered, so the
	/// scan starts at 1000.
	/// </summary>
	public static int GetFirstFreePileId()
	{
		bool found = false;
		int result = 0;
		const int idGap = 1000;
		for (int i = idGap; i < int.MaxValue; i += idGap)
		{
			if (!_pileObjects.ContainsKey(i))
			{
				found = true;
				result = i;
				break;
			}
		}

		// When no id is free, result stays 0, and RegisterPileObject refuses id 0.
		if (!found)
		{
			Debug.LogError("Cannot get free id for pile!");
		}

		return result;
	}

	public static PileObject GetPileObjectWithID(int id)
	{
		if (_pileObjects.ContainsKey(id))
			return _pileObjects[id];
		
		Debug.LogWarning("Can't find pile object with id: " + id);
		return null;
	}

	public static void UnregisterPileObjectWithId(int id)
	{
		// Removing an id that is not registered does nothing.
		if (_pileObjects.ContainsKey(id))
			_pileObjects.Remove(id);
	}

	public static bool EndGameConditionsMet()
	{
		var characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
		// Uses the same condition that CharacterKill checks before ending the game.
		return characters.Count == 0;
	}

	public static void ClearStaticPiles()
	{
		_pileObjects.Clear();
	}
}
