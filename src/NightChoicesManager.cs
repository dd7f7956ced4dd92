/*
 * Runs the night phase. After the night fade it switches the game into night choices, then assigns
 * each character a night job from the selected toggles, and on the next day applies fatigue,
 * disease and scouting results. Start registers these steps with the core loop as new-day and
 * night actions at set priorities. The job lists and enable flags are static, so they outlive this
 * component: OnDestroy resets both flags to true, and the lists are cleared only when jobs are
 * sent again.
 */
using System.Collections.Generic;
using UnityEngine;

public class NightChoicesManager : MonoBehaviour
{
	#region Properties

	private UiWindowNightChoices _uiWindowNightChoices
	{
		get
		{
			return StaticTagFinder.WindowsManager.UiWindowNightChoices;
		}
	}

	#endregion

	#region Messages

	private void Start()
	{
		CoreLoop.Instance.RegisterNewDayAction(SafeActionPiorities.High, MakeNightJobsExceptScouting);
		CoreLoop.Instance.RegisterNewDayAction(SafeActionPiorities.VeryLow, ResolveScouting);
		CoreLoop.Instance.RegisterNightAction(SafeActionPiorities.VeryLow, StartFadeInScavengeSequence);
		CoreLoop.Instance.RegisterNightAction(SafeActionPiorities.High, StaticTagFinder.TimeSkipController.StopTimeSkipping);
		CoreLoop.Instance.RegisterNightAction(SafeActionPiorities.VeryLow, AddBastionAnalytics);

		// Ground sleeping is switched on for New Game Plus or for more than one playable
		// character; otherwise the flag keeps its loaded or static value.
		if (StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.IsItNewGamePlus || StaticTagFinder.CharactersRefManager.GetPlayableCharacters().Count > 1)
		{
			NightChoicesManager.EnabledSleepingOnGround = true;
		}
	}

	/// <summary>
	/// The flags are static, so they are reset to their defaults here rather than carried into a
	/// later instance.
	/// </summary>
	private void OnDestroy()
	{
		NightChoicesManager.EnabledScouting = true;
		NightChoicesManager.EnabledSleepingOnGround = true;
	}

	#endregion

	#region Methods

	/// <summary>
	/// A null table or null rows logs an error and leaves the flags unchanged. Only the first row
	/// is read, and subscribing to it makes a later save pass this manager to that same row.
	/// </summary>
	public void LoadNightChoicesVars(ISaveGameTable nightChoicesTable)
	{
		if (nightChoicesTable == null || nightChoicesTable.Rows == null)
		{
			Debug.LogError("[SaveGameSystem] Error while NightChoices table loading! Table is null or table rows are null");
			return;
		}

		var saveRow = nightChoicesTable.Rows[0] as NightChoicesManagerSaveGameRow;
		NightChoicesManager.EnabledSleepingOnGround = saveRow.EnabledSleepingOnGround;
		NightChoicesManager.EnabledScouting = saveRow.EnabledScouting;
		saveRow.OnSaveRequested += this.SaveRequested;
	}

	public void SaveRequested(ISaveGameRow saveGameRow)
	{
		saveGameRow.SetData(this);
	}

	/// <summary>
	/// Work is broken for every playable character before the fade, and OnFadeInEnds is handed to
	/// the fade as its end callback.
	/// </summary>
	private void StartFadeInScavengeSequence()
	{
		StaticTagFinder.UnitsManager.BreakWorkOfAllPlayableCharacters();
		FadeParams fadeParams = StaticTagFinder.FadeController.StartNightChoices;
		StaticTagFinder.FadeController.InitFade(fadeParams, null, this.OnFadeInEnds);
	}

	private void OnFadeInEnds()
	{
		// When an end-of-day text event starts, night choices are not opened here.
		if (!StaticTagFinder.RootNodeManager.TryStartEndOfDayTextEvent())
		{
			this.StartNightChoices();
		}
	}

	public void StartNightChoices()
	{
		StaticTagFinder.GameModeManager.ChangeGameMode(GameMode.NightChoices);
		StaticTagFinder.CoreLoop.DayStarted = false;
		TimeController.StopTime();
		StaticTagFinder.AlertManager.OnNightStarted();
		StaticTagFinder.TimeSkipController.HideTimeSkipButton();

		UiManager.Instance.UiCharacterInventory.gameObject.SetActive(false);
		UiManager.Instance.CharacterCardsHolder.parent.gameObject.SetActive(false);

		this._uiWindowNightChoices.OpenWindow();
		StaticTagFinder.BuildingController.AddCommonInventoryLogOnDayEnded(
			Castle.Day,
			StaticTagFinder.CommonInventory.Inventory);
		UiManager.Instance.UiMap.MapDistrictsController.ReloadItemsSummary();

		// Scouting tutorials show only when scouting is enabled; the advanced one also needs the
		// trebuchet unlocked.
		if (EnabledScouting)
		{
			StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.Scouting);
			if (StaticTagFinder.BastionManager.TrebuchetUnlocked)
			{
				StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.AdvancedScouting);
			}
		}
	}

	/// <summary>
	/// Empties the toggle list that SendCharactersToNightJob and the analytics read, so toggles
	/// must be added again before those run.
	/// </summary>
	public void Init()
	{
		StaticTagFinder.UiNotificationsManager.ClearAllNotifications();
		this.UiNightChoiceToggles.Clear();
	}

	private void MakeNightJobsExceptScouting()
	{
		Character character;

		// True when at least one dormitory's buttons are not hidden by the trigger system; only
		// then is the disease roll skipped.
		var dormitoriesLocked = StaticTagFinder.InteractiveObjectManager.GetDormitoryObjects()
			.Exists(x => !x.Building.AreButtonsHiddenByTriggerSystem());
		List<Transform> sleepPoints = StaticTagFinder.InteractiveObjectManager.GetSleepPoints();
		for (int i = 0; i < NightChoicesManager.GroundSleepers.Count; i++)
		{
			character = NightChoicesManager.GroundSleepers[i];
			// Sleeping on the ground raises fatigue at most up to the night cap. For example, a
			// cap of 60, fatigue of 50 and a ground restore of 20 give Clamp(20, 0, 10) = 10.
			if (character.Statistics.Fatigue < InteractiveConstants.MaxFatigueRestoredWhenSleepingAtNightOnGround)
			{
				int fatigue = Mathf.Clamp(
					InteractiveConstants.MaxFatigueRestoredOnGround,
					0,
					InteractiveConstants.MaxFatigueRestoredWhenSleepingAtNightOnGround - character.Statistics.Fatigue);
				character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Fatigue, fatigue), false, 1f, false);
			}

			if (!dormitoriesLocked)
			{
				// Range(0, 100) on ints yields 0 to 99, so values below 10 give a 10 in 100 chance
				// of a new disease.
				int chanceForDisease = UnityEngine.Random.Range(0, 100);
				if (chanceForDisease < 10)
				{
					character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Health, EventConstants.NewDisease), false, 1f, false);
					character.NewDisease = true;
				}
			}

			// Each point that is taken is removed, so no two ground sleepers share one; if no
			// point is returned, the character is not moved.
			Transform sleepPoint = sleepPoints.GetRandomObject();
			if (sleepPoint != null)
			{
				sleepPoints.Remove(sleepPoint);
				character.Action.NavMeshAgent.Warp(sleepPoint.position);
			}
		}

		// Bed sleepers and explorers get a fixed fatigue gain, with no cap applied here.
		for (int i = 0; i < NightChoicesManager.BedSleepers.Count; i++)
		{
			character = NightChoicesManager.BedSleepers[i];
			character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Fatigue, InteractiveConstants.MaxFatigueRestoredInBed), false, 1f, false);
		}

		for (int i = 0; i < NightChoicesManager.Explorers.Count; i++)
		{
			character = NightChoicesManager.Explorers[i];
			character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Fatigue, InteractiveConstants.FatigueRestoredAtScavenge), false, 1f, false);
		}
	}

	private void ResolveScouting()
	{
		// Scouts regain fatigue, then the scouting level rises by the number of scouts and the
		// manager is told that the level changed.
		for (int i = 0; i < NightChoicesManager.Scouts.Count; i++)
		{
			Character character = NightChoicesManager.Scouts[i];
			character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Fatigue, InteractiveConstants.FatigueRestoredAtScouting), false, 1f, false);
		}
		BastionAttack attack = StaticTagFinder.BastionManager.InitData.GetNextAttack(null);
		StaticTagFinder.BastionManager.CurrentData.RaiseScoutingLevel(NightChoicesManager.Scouts.Count,
			StaticTagFinder.BastionManager.InitData);
		StaticTagFinder.BastionManager.CallOnScoutingLevelChanged();
	}

	public void SendCharactersToNightJob(List<Character> characters)
	{
		var nightJobs = new List<NightJob>();
		// Selected toggles are paired by position, so the i-th character gets the i-th selected
		// job. There must be at least as many selected toggles as characters.
		for (int i = 0; i < this.UiNightChoiceToggles.Count; i++)
		{
			if (this.UiNightChoiceToggles[i].IsSelected)
			{
				nightJobs.Add(this.UiNightChoiceToggles[i].NightJob);
			}
		}

		// Analytics are counted from the toggles before the lists are cleared, and clearing drops
		// the previous night's assignments.
		this.AddAnalytics();
		this.ClearNightJobsCharacterList();
		for (int i = 0; i < characters.Count; i++)
		{
			Character actingCharacter = characters[i];

			actingCharacter.Action.BreakWork();

			NightJob nightJob = nightJobs[i];
			switch (nightJob)
			{
				case NightJob.Scavenge:
					NightChoicesManager.Explorers.Add(actingCharacter);
					break;
				case NightJob.Scout:
					NightChoicesManager.Scouts.Add(actingCharacter);
					break;
				case NightJob.SleepOnGround:
					NightChoicesManager.GroundSleepers.Add(actingCharacter);
					break;
				case NightJob.SleepInBed:
					NightChoicesManager.BedSleepers.Add(actingCharacter);
					break;
				default:
					Debug.LogErrorFormat("{0} have not night job", actingCharacter.NameTag);
					break;
			}
		}

		// Any explorer switches the hour length to the night value.
		if (NightChoicesManager.Explorers.Count > 0)
		{
			CoreLoop.Instance.ChangeHourLength(OtherConstants.NightGameHourInSeconds);
		}

		// Bed sleepers are placed only if an unlocked dormitory exists. The night-taken flags are
		// cleared first, then each sleeper marks the spot it takes.
		DormitoryObject dormitory = StaticTagFinder.InteractiveObjectManager.GetFirstUnlockedDormitory();
		if (dormitory != null)
		{
			StaticTagFinder.DormitoryObject.ClearTakenInNightFlags();
			for (int i = 0; i < NightChoicesManager.BedSleepers.Count; i++)
			{
				var sleepSpot = StaticTagFinder.DormitoryObject.BedSleepingManager.GetFreeSleepSpot();
				sleepSpot.TakenInNightAction = true;
				NightChoicesManager.BedSleepers[i].Action.NavMeshAgent.Warp(sleepSpot.Transform.position);
			}
		}

		if (NightChoicesManager.Scouts.Count >= 2)
		{
			StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_SCOUTING_GROUP);
		}
	}

	private void AddBastionAnalytics()
	{
		Debug.Log("Add bastion analytics");
		AnalyticsManager.AddBastionAnalytics((int)StaticTagFinder.BastionManager.CurrentData.GetDefenseValue(), Castle.Day);
	}

	private void AddAnalytics()
	{
		// Every job is given 0 up front so the += below finds its key and unselected jobs report
		// 0. For example, two scavenge toggles and one bed toggle give Scavenge 2, SleepInBed 1
		// and 0 for the rest.
		var nightJobCounts = new Dictionary<NightJob, int>
		{
			{ NightJob.Scavenge, 0 },
			{ NightJob.Scout, 0 },
			{ NightJob.SleepInBed, 0 },
			{ NightJob.SleepOnGround, 0 },
		};

		for (int i = 0; i < this.UiNightChoiceToggles.Count; i++)
		{
			if (this.UiNightChoiceToggles[i].IsSelected)
			{
				nightJobCounts[this.UiNightChoiceToggles[i].NightJob] += 1;
			}
		}

		AnalyticsManager.AddNightChoicesAnalytics(Castle.Day, nightJobCounts);
	}

	private void ClearNightJobsCharacterList()
	{
		NightChoicesManager.Explorers.Clear();
		NightChoicesManager.Scouts.Clear();
		NightChoicesManager.GroundSleepers.Clear();
		NightChoicesManager.BedSleepers.Clear();
	}

	/// <summary>
	/// Calls Disable on every toggle whose last selected job is scavenge; the caller is skipped
	/// even if it matches.
	/// </summary>
	public void SelectedScavenge(UiNightChoiceToggle caller)
	{
		for (int i = 0; i < this.UiNightChoiceToggles.Count; i++)
		{
			UiNightChoiceToggle nightChoice = this.UiNightChoiceToggles[i];
			if (nightChoice.LastSelectedNightJob == NightJob.Scavenge && caller != nightChoice)
			{
				nightChoice.Disable();
			}
		}
	}

	#endregion

	#region Fields

	public List<UiNightChoiceToggle> UiNightChoiceToggles;
	public bool IsSelectedScavenger;
	public bool DebugEnableScouting;
	public bool DebugEnabledSleepingOnGround;

	/// <summary>
	/// Static flags shared by every instance; they are set from saves and in Start, and reset in
	/// OnDestroy.
	/// </summary>
	public static bool EnabledSleepingOnGround = true;
	public static bool EnabledScouting = true;

	/// <summary>
	/// Static job lists that SendCharactersToNightJob fills and that the new-day actions and the
	/// scouting step read.
	/// </summary>
	public static List<Character> Explorers = new List<Character>();
	public static List<Character> Scouts = new List<Character>();
	public static List<Character> GroundSleepers = new List<Character>();
	public static List<Character> BedSleepers = new List<Character>();

	#endregion
}
