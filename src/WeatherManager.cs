/*
 * Drives the weather from a daily integer weather number. Each night SetWeatherNumber builds
 * tomorrow's number from the days without rain or storm, a balancer, a two-sunny-days bonus, a
 * random roll and the difficulty setting. At the start of the day that number is turned into a
 * state using the first option. Every ChangeWeatherPeriodInMinutes counted minutes, the same
 * number is turned into a state again, picking at random among the options. ChangeWeather updates
 * the counters, notifies listeners and the UI, and plays the ambiance. Each hour of rain or storm
 * may make one unsheltered character sick. State is kept in a single save row, and loading calls
 * Init, which registers all core-loop callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;

public class WeatherManager : MonoBehaviour
{
	#region Variables
	public UiWeather UiWeather;
	/// <summary>
	/// NumberToWeatherState maps this number as follows: 0 or less, or 10 and above, is Dry; 1–2 is
	/// Sunny; 3–9 offers mixes of sunny, cloudy, rain and storm.
	/// </summary>
	public int CurrentWeatherNumber { get; private set; }
	public int LastDayWeatherNumber { get; private set; }
	/// <summary>
	/// Reset to 0 by any Rain, Storm or StormNoRain in ChangeWeather, and increased once each night
	/// after the number is computed.
	/// </summary>
	public int DaysNoRainOrStorm { get; private set; }
	/// <summary>
	/// Adds _cValue to the next number once both yesterday's and today's numbers fell in 1–4.
	/// </summary>
	public bool TwoDaysSunny { get; private set; }
	/// <summary>
	/// Set by the first Dry weather and never cleared here. It blocks the dry-weather path in
	/// CheckConditionsForDryWeather from then on.
	/// </summary>
	public bool DryWeatherOccured { get; private set; }

	/// <summary>
	/// Invoked on every ChangeWeather call, even when the state did not change.
	/// </summary>
	public Action<WeatherState> OnWeatherChanged;
	public WeatherState CurrentWeather = WeatherState.Sunny;

	private System.Random _rnd = new System.Random();

	private int _minWeatherNumberRain = 6;
	private int _maxWeatherNumberRain = 9;

	/// <summary>
	/// _bValue is subtracted after a dry day, and _cValue is added after two sunny days.
	/// </summary>
	private int _bValue = 7;
	private int _cValue = 2;
	private int _weatherChangeMinuteCounter = 0;

	/// <summary>
	/// The first minute tick only syncs the counter to the clock. Counting starts on the next tick.
	/// </summary>
	private bool _weatherManagerInitialized = false;
	/// <summary>
	/// Set at the start of the day when the balancer number is at least 6. The following night's
	/// SetWeatherNumber reads it.
	/// </summary>
	private bool _bValueModfiedThisDay;

	#endregion Variables
	public void Init()
	{
		// A loaded game keeps its restored state. A new game maps the current number, choosing at
		// random where a band has several states.
		WeatherState startingNewGameWeatherState = StaticTagFinder.SaveGameSystem.IsItLoadedGame ? CurrentWeather : NumberToWeatherState(CurrentWeatherNumber);

		Debug.LogFormat("[Weather] Loading weather {0} at hour {1} weather number: {2}", startingNewGameWeatherState, Castle.Hour, CurrentWeatherNumber);
		ChangeWeather(startingNewGameWeatherState);

		// The night action computes the next number, and the very-high-priority new-day action
		// applies it. The hourly action handles sickness, and the minute action re-rolls within
		// the day.
		StaticTagFinder.CoreLoop.RegisterNightAction(SafeActionPiorities.Low, SetWeatherNumber);
		StaticTagFinder.CoreLoop.RegisterHourAction(SearchAndGiveSicknessToCharacters);

		StaticTagFinder.CoreLoop.RegisterMinuteAction(TryChangeWeather);
		StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.VeryHigh, SetNewDayWeatherAndResetCounter);

		// This is called explicitly because ChangeWeather plays the sound only on a change, and at
		// start the state may already match.
		PlayWeatherSound(CurrentWeather);
	}

	public void LoadWeatherState(ISaveGameTable weatherTable)
	{
		// Exactly one row is expected. A null or larger list logs an error and returns without
		// Init, so no weather callbacks get registered.
		if (weatherTable.Rows == null || weatherTable.Rows.Count > 1)
		{
			Debug.LogError("[Weather] Error during weather loading. Row table is null or have inpropriate rows count");
			return;
		}

		WeatherSaveGameRow tmpWeatherRow = weatherTable.Rows[0] as WeatherSaveGameRow;
		CurrentWeather = tmpWeatherRow.CurrentWeather;
		CurrentWeatherNumber = tmpWeatherRow.CurrentWeatherNumber;
		LastDayWeatherNumber = tmpWeatherRow.LastDayWeatherNumber;
		DaysNoRainOrStorm = tmpWeatherRow.DaysNoRainOrStorm;
		TwoDaysSunny = tmpWeatherRow.TwoDaysSunny;
		DryWeatherOccured = tmpWeatherRow.DryWeatherOccured;
		// Subscribing makes later saves write this manager's data into the same row.
		tmpWeatherRow.OnSaveRequested += SaveRequested;
		Init();
	}

	private void SearchAndGiveSicknessToCharacters()
	{
		if (IsItRaining)
		{
			int rand = UnityEngine.Random.Range(0, 100);
			// This runs only in Rain or Storm. A roll from 0 to 99 below SickChance makes someone
			// sick, and during Storm any roll below 6 also does.
			if (rand < EventConstants.SickChance || ((CurrentWeather == WeatherState.Storm || CurrentWeather == WeatherState.StormNoRain) &&
				rand < 6))
			{
				TryAddCharacterSickness(StaticTagFinder.CharactersRefManager.GetPlayableCharacters());
			}
		}
	}

	private void TryAddCharacterSickness(List<Character> characters)
	{
		// Only characters not already flagged with NewDisease can be picked, so each one gets sick
		// from weather at most once while the flag stays set.
		List<int> possibleToSick = new List<int>();
		for (int i = 0; i < characters.Count; i++)
		{
			if (characters[i].NewDisease == false)
			{
				possibleToSick.Add(i);
			}
		}
		if (possibleToSick.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, possibleToSick.Count);

			Character character = characters[possibleToSick[index]];

			// A character counts as sheltered if any collider up to 100 units straight above them
			// carries a SickFromRainAvoider.
			RaycastHit[] collider = Physics.RaycastAll(character.transform.position, Vector3.up, 100f);
			int collidersLength = collider.Length;
			bool isSheltered = false;
			for (int j = 0; j < collidersLength; j++)
			{
				SickFromRainAvoider sickFromRainAvoider = collider[j].transform.GetComponent<SickFromRainAvoider>();
				if (sickFromRainAvoider != null)
				{
					isSheltered = true;
					break;
				}
			}
			// An unsheltered character gets the disease stat change, the flag and a notification.
			// Only one character is tried per call.
			if (!isSheltered)
			{
				character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Health, EventConstants.NewDisease));

				character.NewDisease = true;
				StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.SickWeather, null, character);
			}
		}
	}

	private void TryChangeWeather()
	{
		if (!_weatherManagerInitialized)
		{
			// Starting the count at the current minute lines re-rolls up with the clock. From
			// minute m, the first re-roll comes after (period − m) counted minutes.
			_weatherChangeMinuteCounter = Castle.Minute;
			_weatherManagerInitialized = true;
		}
		else
		{
			if (!StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
			{
				// Minutes are not counted in scavenge mode or during the night-start hour, so the
				// period stretches across those times.
				if (Castle.Hour != OtherConstants.NightStartHour)
				{
					_weatherChangeMinuteCounter++;
					// The check is for exact equality, and the counter goes back to 0 after each
					// re-roll.
					if (_weatherChangeMinuteCounter == EventConstants.ChangeWeatherPeriodInMinutes)
					{
						RandomWeather();
						_weatherChangeMinuteCounter = 0;
					}
				}
			}
		}
	}

	private void RandomWeather()
	{
		// The number is not recalculated, so changes during the day stay within today's band.
		WeatherState newWeather = NumberToWeatherState(CurrentWeatherNumber);
		Debug.LogFormat("[Weather] Setting random weather {0} at {1}:{2} weather number: {3}", newWeather, Castle.Hour, Castle.Minute, CurrentWeatherNumber);
		ChangeWeather(newWeather);
	}


	public void ChangeWeather(WeatherState weather)
	{
		// The ambiance is switched only on a real change, so repeating the same state does not
		// restart the clip.
		if (weather != CurrentWeather)
		{
			PlayWeatherSound(weather);
		}

		CurrentWeather = weather;

		if (CurrentWeather == WeatherState.Rain || CurrentWeather == WeatherState.Storm || CurrentWeather == WeatherState.StormNoRain)
		{
			DaysNoRainOrStorm = 0;
		}

		if (CurrentWeather == WeatherState.Dry)
		{
			DryWeatherOccured = true;
		}

		// Listeners are notified before the UI is updated.
		if (OnWeatherChanged != null)
		{
			OnWeatherChanged(weather);
		}

		UiWeather.SetWeather(CurrentWeather);
	}

	private void PlayWeatherSound(WeatherState weather)
	{
		int stateId = (int)weather;
		// The enum value is used as an index and capped at the last clip, so any state at or past
		// that index plays the last clip.
		if (stateId >= StaticTagFinder.GlobalSoundList.WeatherStateAmbiance.Length - 1)
		{
			stateId = StaticTagFinder.GlobalSoundList.WeatherStateAmbiance.Length - 1;
		}
		StaticTagFinder.CameraSystem.WeatherAudioSource.clip = StaticTagFinder.GlobalSoundList.WeatherStateAmbiance[stateId];

		StaticTagFinder.CameraSystem.WeatherAudioSource.Play();
	}

	private void SetNewDayWeatherAndResetCounter()
	{
		// The flag is cleared every day, so the modified B value applies only on nights after a
		// day that qualified.
		_bValueModfiedThisDay = false;

		bool conditionsForDryWeatherMet = CheckConditionsForDryWeather();

		if (conditionsForDryWeatherMet)
		{
			float weatherBalancerNumber = GetWeatherBalancerNumber();
			// Example: a balancer number of 6 or more sets the flag, and SetWeatherNumber then
			// subtracts WeatherBValueModified instead of 7 or 0.
			if (weatherBalancerNumber >= 6f)
			{
				_bValueModfiedThisDay = true;
				Debug.Log("[Weather] B value modified this day because of good water supplies condition.");
			}
		}

		// Passing true makes the day start on the first listed state. For example, 6–8 starts as
		// Rain and 9 as Storm.
		WeatherState newWeather = NumberToWeatherState(CurrentWeatherNumber, true);
		Debug.LogFormat("[Weather] Setting new day weather {0} at hour {1} weather number: {2}", newWeather, Castle.Hour, CurrentWeatherNumber);
		ChangeWeather(newWeather);


		// If the new day falls in the day-start hour, the counter is aligned to the current
		// minute. Otherwise it restarts from 0.
		if (Castle.Hour == OtherConstants.DayStartHour)
		{
			_weatherChangeMinuteCounter = Castle.Minute;
		}
		else
		{
			_weatherChangeMinuteCounter = 0;
		}
	}

	private float GetWeatherBalancerNumber()
	{
		int collectorsWaterLevel = 0;
		int allItemsWaterInFireplacesAndStorages = StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithId(SpecialItemsIds.Water);
		int allInventoryTeas = StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithId(508);

		bool anyAdvancedFireplaceInGame = false;
		List<Building> registeredBuildings = StaticTagFinder.InteractiveObjectManager.GetAllRegisteredBuildingsRef();

		foreach (var building in registeredBuildings)
		{
			// Null buildings and buildings whose buttons are hidden by the trigger system are not
			// counted.
			if (building == null || building.AreButtonsHiddenByTriggerSystem())
			{
				continue;
			}

			if (building.SpecialBuilding == SpecialBuilding.Fireplace)
			{
				foreach (var io in building.InteractiveObjects)
				{
					if (io is CraftingObject co)
					{
						BuildingBaseData data = StaticTagFinder.IODatabase.GetBuildingData(building.BuildingId);
						// A tier II fireplace holding a crafting object drops the item 508 count
						// to 0 further down.
						if (co != null && data.Tier == BuildingTier.II)
						{
							anyAdvancedFireplaceInGame = true;
						}
					}
				}
			}
			else if (building.SpecialBuilding == SpecialBuilding.WaterSource)
			{
				foreach (var io in building.InteractiveObjects)
				{
					if (io is WaterObject wo)
					{
						BuildingBaseData data = StaticTagFinder.IODatabase.GetBuildingData(building.BuildingId);
						int value = data.Tier == BuildingTier.I ? 1 : 2;
						collectorsWaterLevel += value;
						// Water stored inside water sources is added to the shared inventory's
						// water before dividing by 3.
						allItemsWaterInFireplacesAndStorages += wo.Inventory.GetAmountOfItemsWithId(SpecialItemsIds.Water);
					}
				}
			}
		}
		if (anyAdvancedFireplaceInGame)
		{
			allInventoryTeas = 0;
		}
		// Integer division drops remainders, so for example 8 water counts as 2.
		int waterGround = allItemsWaterInFireplacesAndStorages / 3;
		int waterInCollector = allInventoryTeas / 6;

		// The victualling ratio is rounded to one decimal place before being multiplied by 10.
		double tmpBastionValue = Math.Round((double)(StaticTagFinder.BastionManager.CurrentData.VictuallingSecondValue / StaticTagFinder.BastionManager.CurrentData.MaxVictuallingSecondValue), 1);

		float weatherBalancerNumber = collectorsWaterLevel + waterGround + waterInCollector + (10 * (float)tmpBastionValue) - 4;

		string log = $"C: {collectorsWaterLevel}. Wa/3: {waterGround}. Wb/6: {waterInCollector}. B: {tmpBastionValue}. {collectorsWaterLevel}+{waterGround}+{waterInCollector}+10*{tmpBastionValue}-4= {weatherBalancerNumber}";
		Debug.LogFormat("[Weather] {0}", log);
		// The same breakdown is logged and passed on to the core loop's autobalancer log.
		StaticTagFinder.CoreLoop.UpdateWeatherAutobalancerLog(log);

		return weatherBalancerNumber;
	}

	/// <summary>
	/// Returns true on the first active water source found and false when there is none.
	/// </summary>
	private bool IsAnyWaterCollectorBuilt()
	{
		List<Building> allBuildings = StaticTagFinder.InteractiveObjectManager.GetAllRegisteredBuildingsRef();

		foreach (Building b in allBuildings)
		{
			if (b != null && b.SpecialBuilding == SpecialBuilding.WaterSource && !b.AreButtonsHiddenByTriggerSystem())
			{
				return true;
			}
		}

		return false;
	}

	private bool CheckConditionsForDryWeather()
	{
		bool playerHasAnyWaterCollectorBuilt = IsAnyWaterCollectorBuilt();

		bool anyCharacterWithCriticalThirst = false;
		List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();

		for (int i = 0; i < playableCharacters.Count; i++)
		{
			if (!playableCharacters[i].Statistics.IsStatisticNotOnCriticalLevel(BaseStats.Thirst))
			{
				anyCharacterWithCriticalThirst = true;
				break;
			}
		}

		bool bastionHasBadWaterLevel = StaticTagFinder.BastionManager.CurrentData.VictuallingStateWater.IsBadVictualling;

		// All four conditions must hold. Once a Dry weather has occurred, this returns false for
		// the rest of the game.
		bool conditionsForDryWeatherMet = playerHasAnyWaterCollectorBuilt && !anyCharacterWithCriticalThirst && !bastionHasBadWaterLevel && !DryWeatherOccured;

		Debug.LogFormat("[Weather] Any collector built: {0}. Any character with critical thirst: {1}. Bastion critical water state: {2}. Dry weather occured: {3}. Conditions for dry weather met: {4}", playerHasAnyWaterCollectorBuilt, anyCharacterWithCriticalThirst, bastionHasBadWaterLevel, DryWeatherOccured, conditionsForDryWeatherMet);

		return conditionsForDryWeatherMet;
	}

	private void SetWeatherNumber()
	{
		StartingGameSettingsScale weatherSetting = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.Weather);
		// This runs before LastDayWeatherNumber is overwritten, so it compares yesterday's number
		// with today's.
		CheckForTwoDaysSunny();

		LastDayWeatherNumber = CurrentWeatherNumber;

		int daysCounter = DaysNoRainOrStorm;
		// The dry check reads the number just moved into LastDayWeatherNumber. A flagged day
		// overrides it with the modified value.
		int balancer = _bValueModfiedThisDay ? AutoBalancerConstants.WeatherBValueModified : (LastDayWeatherNumber <= 0 || LastDayWeatherNumber >= 10) ? _bValue : 0;
		int sunnyValue = TwoDaysSunny ? _cValue : 0;
		// Random.Next(1, 7) yields 1–6. Mild turns the roll off, and Harsh adds 2 more further
		// down.
		int randomValue = weatherSetting == StartingGameSettingsScale.Mild ? 0 : _rnd.Next(1, 7);
		int harshWeatherModifier = (weatherSetting == StartingGameSettingsScale.Harsh) ? 2 : 0;

		//compose all parameters in one value
		CurrentWeatherNumber = daysCounter - balancer + sunnyValue + randomValue + harshWeatherModifier;

		// Example: 3 days without rain, yesterday's number 4, TwoDaysSunny true, a roll of 4 and a
		// normal setting give 3 − 0 + 2 + 4 + 0 = 9, which maps mostly to Storm.
		string log = $"[Weather] Setting weather number. Current: {CurrentWeatherNumber} last day weather number: {LastDayWeatherNumber}. {daysCounter}-{balancer}+{sunnyValue}+{randomValue}";
		Debug.Log(log);
		StaticTagFinder.CoreLoop.UpdateWeatherNumberLog(log);

		// The increment comes after the sum, so tonight's number uses the count from before
		// tonight.
		DaysNoRainOrStorm++;
	}

	private void CheckForTwoDaysSunny()
	{
		// A current number outside 1–5 clears the bonus. A number of 5, or a mix of bands, leaves
		// the previous value in place.
		if (CurrentWeatherNumber <= 0 || CurrentWeatherNumber >= 6)
		{
			TwoDaysSunny = false;
		}

		if ((LastDayWeatherNumber >= 1 && LastDayWeatherNumber <= 4) && (CurrentWeatherNumber >= 1 && CurrentWeatherNumber <= 4))
		{
			TwoDaysSunny = true;
		}
	}

	/// <summary>
	/// Bands with several states pick at random unless takeFirstWeatherState is set. Repeated
	/// entries add weight: at 8, Storm is 2 of 4 choices, and at 9 it is 2 of 3.
	/// </summary>
	private WeatherState NumberToWeatherState(int number, bool takeFirstWeatherState = false)
	{
		if (number <= 0)
		{
			return WeatherState.Dry;
		}
		else if (number >= 1 && number <= 2)
		{
			return WeatherState.Sunny;
		}
		else if (number >= 3 && number <= 4)
		{
			List<WeatherState> weatherStates = new List<WeatherState>() { WeatherState.Sunny, WeatherState.Cloudy };
			return takeFirstWeatherState ? weatherStates[0] : weatherStates.GetRandomObject();
		}
		else if (number == 5)
		{
			List<WeatherState> weatherStates = new List<WeatherState>() { WeatherState.Cloudy, WeatherState.Sunny };
			return takeFirstWeatherState ? weatherStates[0] : weatherStates.GetRandomObject();
		}
		else if (number >= 6 && number <= 7)
		{
			List<WeatherState> weatherStates = new List<WeatherState>() { WeatherState.Rain, WeatherState.Cloudy };
			return takeFirstWeatherState ? weatherStates[0] : weatherStates.GetRandomObject();
		}
		else if (number == 8)
		{
			List<WeatherState> weatherStates = new List<WeatherState>() { WeatherState.Rain, WeatherState.Cloudy, WeatherState.Storm, WeatherState.Storm };
			return takeFirstWeatherState ? weatherStates[0] : weatherStates.GetRandomObject();
		}
		else if (number == 9)
		{
			List<WeatherState> weatherStates = new List<WeatherState>() { WeatherState.Storm, WeatherState.Rain, WeatherState.Storm };
			return takeFirstWeatherState ? weatherStates[0] : weatherStates.GetRandomObject();
		}
		else
		{
			// Numbers of 10 and above also map to Dry, which is the same as for 0 and below.
			return WeatherState.Dry;
		}
	}

	public void SaveRequested(ISaveGameRow saveGameRow)
	{
		saveGameRow.SetData(this);
	}

	/// <summary>
	/// Only Rain and Storm count. StormNoRain and Cloudy do not, so they never cause sickness.
	/// </summary>
	public bool IsItRaining { get => CurrentWeather == WeatherState.Rain || CurrentWeather == WeatherState.Storm; }
}
