/*
 * Builds a running game when its scene starts. Awake clears the cached mod data, raises
 * OnGameWillBeLoaded and then runs Load. Load picks the game data (intro data, the editor's mod or
 * the base game), loads the additive Enviro scene and hands that data to the databases. It then
 * restores each saved system through SaveGameSystem.LoadSingleSystem in a fixed order. Static
 * properties cache base-game data lazily, taking it from the loaded save or from SiegeModSaver,
 * and IsMod switches them to EditorModData. When Load ends it sets GameLoaded and fires
 * OnGameFullyLoaded; AddPostLoadingAction either runs an action at once or queues it for that
 * event.
 */
using System;
using System.Collections.Generic;
using PrineRel;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
	/// <summary>
	/// GlobalDataSave key under which Load stores the current game's number.
	/// </summary>
	public const string LAST_GAME_NUMBER_KEY = "LastGameKey";
	public const string LAST_GAME_BRANCH_KEY = "LastGameBranch";

	/// <summary>
	/// When true, CurrentModData, BaseGameData and Load all return or use EditorModData.
	/// StartModdedGame sets it to true.
	/// </summary>
	public static bool IsMod;

	/// <summary>
	/// Load sets this from the selected mod data, so it reflects the game loaded most recently.
	/// </summary>
	public static ModConstants Constants
	{
		get;
		private set;
	}

	/// <summary>
	/// Static event raised from Awake before any data is selected or loaded.
	/// </summary>
	public static event Action OnGameWillBeLoaded;
	/// <summary>
	/// Raised at the end of Load. While GameLoaded is false, AddPostLoadingAction subscribes
	/// actions to it.
	/// </summary>
	public event Action OnGameFullyLoaded;

	/// <summary>
	/// Load sets this to true after every system is restored, and OnDestroy sets it back to false.
	/// </summary>
	public bool GameLoaded;

	private ModData _modData;

	/// <summary>
	/// Lazy caches for the two base-game data variants. Awake and NullBaseGameData clear both, so
	/// the next read loads them again.
	/// </summary>
	private static ModData _baseGameData;
	private static ModData _baseGameDataNoEnviro;

	/// <summary>
	/// StartModdedGame stores the result of GetCopyOfModData here, while ModDataFromEditedMod keeps
	/// the instance that was passed in.
	/// </summary>
	public static ModData EditorModData;
	public static ModData ModDataFromEditedMod;

	/// <summary>
	/// In mod mode this always returns EditorModData. Otherwise the first read tries the current
	/// save with a false flag and falls back to BaseGameData, and the result stays cached until
	/// Awake clears _modData.
	/// </summary>
	public ModData CurrentModData
	{
		get
		{
			if (IsMod)
			{
				_modData = EditorModData;
			}
			else if (_modData == null)
			{
				if (!SiegeModSaver.TryToLoadModFromSave(out _modData, false))
				{
					_modData = BaseGameData;
				}
			}
			return _modData;
		}
	}

	public static ModData BaseGameData
	{
		get
		{
			if (IsMod)
			{
				_baseGameData = EditorModData;
			}
			else if (_baseGameData == null)
			{
				// A save is used only outside the editor, in SiegeMainScene, when the session came
				// from a loaded game. Short-circuiting means TryToLoadModFromSave runs only when
				// all three checks pass. If any check fails, or the load itself fails, base data
				// is loaded with true.
				if (SiegeEditorMainController.IsEditor || SceneManager.GetActiveScene().name != "SiegeMainScene" || !StaticTagFinder.SaveGameSystem.IsItLoadedGame || !SiegeModSaver.TryToLoadModFromSave(out _baseGameData, true))
				{
					_baseGameData = SiegeModSaver.LoadBaseGameData(true);
				}
			}
			return _baseGameData;
		}
	}

	/// <summary>
	/// Unlike BaseGameData, this getter ignores IsMod. It follows the same save-or-base rules but
	/// passes false.
	/// </summary>
	public static ModData BaseGameDataNoEnviro
	{
		get
		{
			if (_baseGameDataNoEnviro == null)
			{
				if (SiegeEditorMainController.IsEditor || SceneManager.GetActiveScene().name != "SiegeMainScene" || !StaticTagFinder.SaveGameSystem.IsItLoadedGame || !SiegeModSaver.TryToLoadModFromSave(out _baseGameDataNoEnviro, false))
				{
					_baseGameDataNoEnviro = SiegeModSaver.LoadBaseGameData(false);
				}
			}
			return _baseGameDataNoEnviro;
		}
	}

	/// <summary>
	/// Forces the next read of either property to load the data again.
	/// </summary>
	public static void NullBaseGameData()
	{
		_baseGameData = null;
		_baseGameDataNoEnviro = null;
	}

	/// <summary>
	/// The caches are cleared before the event and before Load, so subscribers and Load never see
	/// data from an earlier session.
	/// </summary>
	void Awake()
	{
		_modData = null;
		_baseGameData = null;
		_baseGameDataNoEnviro = null;
		if (OnGameWillBeLoaded != null)
		{
			OnGameWillBeLoaded();
		}
		Load();
	}

	/// <summary>
	/// Start runs after Awake, so Load has already finished when the loading screen is hidden.
	/// </summary>
	void Start()
	{
		if (StaticTagFinder.LoadingScreen != null)
		{
			StaticTagFinder.LoadingScreen.Hide(null);
		}
	}

	/// <summary>
	/// If the game is already loaded, the action runs at once. Otherwise it waits for
	/// OnGameFullyLoaded.
	/// </summary>
	public void AddPostLoadingAction(Action action)
	{
		if (GameLoaded)
		{
			action();
		}
		else
		{
			OnGameFullyLoaded += action;
		}
	}

	public void Load()
	{
		// Intro data takes precedence over a mod. Clearing IsIntro makes the intro path apply to
		// one load only.
		if (IntroController.IsIntro)
		{
			Debug.Log("Loading Intro data");
			_modData = StaticTagFinder.IntroController.GameData;
			IntroController.IsIntro = false;
		}
		else if (IsMod)
		{
			Debug.Log("Loading mod");
			_modData = EditorModData;
			Debug.Log(_modData.ModName);
		}
		else
		{
			Debug.Log("Loading base game.");
			// Normal games use the NoEnviro variant, which is the one taken from the save with a
			// false flag.
			_modData = BaseGameDataNoEnviro;
		}

		Debug.LogFormat("Selected game layer: {0}", StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer);
		SceneManager.LoadScene("Enviro", LoadSceneMode.Additive);
		StaticTagFinder.IODatabase.InitEnviroObjectsForLayerIndex(StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer);
		UiManager.Instance.UiMap.SetMapSpriteBasedOnLayer(true);

		Constants = _modData.Constants;
		Debug.Log("Game Loading...");
		StaticTagFinder.NullAllReferences();
		StaticTagFinder.IODatabase.SetInitFlagsToFalse();
		if (SiegeEditorMainController.IsTest)
		{
			UiManager.Instance.InitBackToEditorButton();
		}
		// From here on, the base-data getters no longer take the editor branch.
		SiegeEditorMainController.IsEditor = false;
		// The tutorial is shown when the loading screen fades out, and the handler then removes
		// itself.
		StaticTagFinder.LoadingScreen.AddOrInvokeOnLoadingSceenFadeOutAction(ShowStartGameTutorial);

		// Base
		StaticTagFinder.ItemDatabase.SetBaseItems(_modData.ItemPropertiesData, _modData.Lootpacks);
		StaticTagFinder.CharactersDatabase.SetBaseCharacters(_modData);
		StaticTagFinder.CastleObjectsController.LoadModData(_modData, false);

		StaticTagFinder.IODatabase.LoadModData(_modData);
		StaticTagFinder.IODatabase.InitEnviroObjectsForNation(_modData.ModGeneralSettings.DefendingNation);

		StaticTagFinder.StartingGameSettingsManager.LoadModData(_modData);

		// A phase-end block requested by the intro is applied once, and the flag is then cleared
		// for later loads.
		if (IntroController.FirstDayEndPhaseBlocked)
		{
			StaticTagFinder.CoreLoop.BlockCurrentPhaseEnd();
		}
		IntroController.FirstDayEndPhaseBlocked = false;

		// InitLoad with the selected data runs before every LoadSingleSystem call below.
		StaticTagFinder.SaveGameSystem.InitLoad(_modData);

		// ConsistentData is read twice: first by CastleLoader.LoadDay here, and later by
		// GameManager.LoadConsistentData.
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.ConsistentData, StaticTagFinder.CastleLoader.LoadDay);
		
		StaticTagFinder.UnitsManager.InitManager();
		StaticTagFinder.CameraSystem.InitCameraSystem();
		StaticTagFinder.MouseController.Init();
		StaticTagFinder.ControlsManager.InitControlsManager();
		UiManager.Instance.UiCharacterPanel.SetEvents();
		StaticTagFinder.InventoryManager.CharSlotsInitialized = false;
		Debug.Log("Managers Initialized.");

		QualitySettings.lodBias = 1f;
		StaticTagFinder.TooltipManager.InitFakeTooltipHax();

		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.ConsistentData, StaticTagFinder.GameManager.LoadConsistentData);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.StartingGameSettings, StaticTagFinder.StartingGameSettingsManager.LoadStartingGameSetting);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.BuildingObject, StaticTagFinder.IODatabase.LoadBuildingObjects);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.SmallInteractiveObject, StaticTagFinder.IODatabase.LoadSmallInteractiveObjects);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.TextEventTrigger, StaticTagFinder.IODatabase.LoadTextEventTriggers);
		StaticTagFinder.RootNodeManager.InitData(_modData.TextEventsData);
		TimeController.SetTimeScaleOnGameStarted();
		CoreLoop.Instance.StartGameTime();

		// Static piles are cleared before characters and pile objects are loaded again.
		Castle.ClearStaticPiles();
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.Character, StaticTagFinder.CharactersManager.LoadCharacters);

		// The result is true only when no playable character existed. In that case the intro is
		// started after everything else has loaded.
		bool isIntroActivatedRequired = TryUnlockFirstCharacterInCastle();
		Debug.Log("Characters loaded.");
		
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.Enemy, StaticTagFinder.EnemyController.LoadEnemiesFromSaveGameTable);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.GateRepairObject, DELETE_GATE_FROM_SAVE_SYSTEM_PLEASE);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.PileObject, StaticTagFinder.InteractiveObjectManager.LoadPileObjects);

		// The first character is selected only after characters and enemies have been restored and
		// a character may have been unlocked.
		var firstCharacter = Castle.GetFirstCharacter();
		firstCharacter.Action.Select();
		firstCharacter.Action.ProgressBar.UiCharacterAboveHead.SetIndicatorOnCharacterSelected(false);
		StaticTagFinder.UnitsManager.SelectedCharacter.CallOnCharacterStateChanged();
		Debug.Log("First char selected.");

		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.InventoryItem, StaticTagFinder.InventoryManager.LoadCommonInventory);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.AlertLevel, StaticTagFinder.AlertManager.LoadAlertLevel);
		StaticTagFinder.GlobalEventController.Init();
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.Weather, StaticTagFinder.WeatherManager.LoadWeatherState);
		UiManager.Instance.UiCharacterPanel.Init();
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.Trader, StaticTagFinder.TradeManager.LoadTradeManager);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.Bastion, StaticTagFinder.BastionManager.LoadBastionManager);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.TodoManager, StaticTagFinder.TodoManager.LoadTodoManager);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.NightChoicesVars, StaticTagFinder.NightChoicesManager.LoadNightChoicesVars);
		StaticTagFinder.SaveGameSystem.LoadSingleSystem(SaveObjectType.GameSummaryNotes, StaticTagFinder.GameSummaryManager.LoadGameSummary);
		StaticTagFinder.SaveGameSystem.SetSessionDayStatred(Castle.Day);
		Debug.Log("Selected char inventory opened.");
		SpeechRepetitionChecker.PopulateDictionary();
		
		// The camera is unblocked before the optional intro starts.
		CameraSystem.UnblockCamera();

		if (isIntroActivatedRequired)
		{
			TryActivateIntro();
		}

		// Puts the original terrain data back on the terrain and drops the instance reference.
		MainTerrain.Terrain.terrainData = MainTerrain.OriginalTerrainData;
		MainTerrain.TerrainDataInstance = null;

		GrassCuttersManager.CutAllGrass();

		// This subscription is removed in OnDestroy under the same Ironmode condition.
		if (StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.Ironmode)
		{
			StaticTagFinder.GameStateManager.OnGameLost += RemoveSaveInIronmode;
		}

		GlobalDataSave.SetInt(LAST_GAME_NUMBER_KEY, StaticTagFinder.GameManager.ConsistentData.GameNumber);
		// The session number becomes one more than the value stored in the consistent data.
		StaticTagFinder.GameManager.SessionNumber = StaticTagFinder.GameManager.ConsistentData.SessionNumber + 1;
		// GameLoaded is set before the event fires, so actions added during the callbacks run at
		// once instead of being queued.
		GameLoaded = true;
		if (OnGameFullyLoaded != null)
		{
			OnGameFullyLoaded();
		}
		// Data from first save (if there was no logs till then).
		// Initing here, since it requires inventory data that is loaded on last system load (IODatabase).
		InitCraftingLog();
		InitBastionLog();
		InitAutobalancerLog();

		// The tutorial is reset only for a new game on layer 0.
		if (!StaticTagFinder.SaveGameSystem.IsItLoadedGame && StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer == 0)
		{
			TutorialsManager.ResetTutorial();
		}
		GlobalDataSave.SetInt("IsFirstGameEverStarted", 1);
		Debug.LogFormat("<b><color=red>############### last version {0}</color></b>", (FormatterVersion)StaticTagFinder.GameManager.ConsistentData.LastGameVersion);
	}

	void ShowStartGameTutorial()
	{
		StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.GameStart);
		StaticTagFinder.LoadingScreen.RemoveOnLoadingSceenFadeOutAction(ShowStartGameTutorial);
	}

	/// <summary>
	/// Returns true whenever there were no playable characters, even if no spawner qualified and
	/// only an error was logged. A spawner qualifies when its position is inside the castle and its
	/// character is neither an actor nor playable at start.
	/// </summary>
	private bool TryUnlockFirstCharacterInCastle()
	{
		if (StaticTagFinder.CharactersRefManager.GetPlayableCharacters().Count == 0)
		{
			var spawnersArray = FindObjectsOfType<CharacterSpawner>();
			List<CharacterSpawner> spawnersList = new List<CharacterSpawner>();
			for (int i = 0; i < spawnersArray.Length; i++)
			{
				var spawner = spawnersArray[i];
				if (spawner.CharData.Position.IsPositionInsideCastle() && !spawner.CharData.IsActorAtStart && !spawner.CharData.IsPlayableAtStart)
				{
					spawnersList.Add(spawner);
				}
			}

			// Sorts by ascending Id so the lowest-Id spawner inside the castle is chosen.
			spawnersList.Sort((x, y) => x.CharData.Id.CompareTo(y.CharData.Id));
			if (spawnersList.Count > 0)
			{
				spawnersList[0].Activate(TriggerEffectType.SetAsPlayable,0);
			}
			else
			{
				Debug.LogError("Can't spawn any character in castle!");
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// If a save file path is available, the crafting log is loaded by that save's game number. On
	/// day 1 it also records the current common inventory as that day's starting entry.
	/// </summary>
	void InitCraftingLog()
	{
		var loadSaveFileName = StaticTagFinder.SaveGameSystem.FileManager.GetLoadGameFileNameFullPath;
		if (loadSaveFileName != null)
		{
			var consistantTable = StaticTagFinder.SaveGameSystem.GetConsistantData(loadSaveFileName);
			StaticTagFinder.BuildingController.TryLoadCraftingLog(consistantTable.GameNumber);
		}
		//logs created in first load not present yet.
		if (Castle.Day == 1)
		{
			StaticTagFinder.BuildingController.AddCommonInventoryLogOnDayStarted(Castle.Day, StaticTagFinder.CommonInventory.Inventory);
		}
	}

	/// <summary>
	/// Follows the same pattern as InitCraftingLog, loading the bastion log by the save's game
	/// number.
	/// </summary>
	void InitBastionLog()
	{
		var loadSaveFileName = StaticTagFinder.SaveGameSystem.FileManager.GetLoadGameFileNameFullPath;
		if (loadSaveFileName != null)
		{
			var consistantTable = StaticTagFinder.SaveGameSystem.GetConsistantData(loadSaveFileName);
			StaticTagFinder.BastionManager.TryLoadBastionLog(consistantTable.GameNumber);
		}
	}

	/// <summary>
	/// Follows the same pattern, loading the core loop's autobalancer log by the save's game
	/// number.
	/// </summary>
	void InitAutobalancerLog()
	{
		var loadSaveFileName = StaticTagFinder.SaveGameSystem.FileManager.GetLoadGameFileNameFullPath;
		if (loadSaveFileName != null)
		{
			var consistantTable = StaticTagFinder.SaveGameSystem.GetConsistantData(loadSaveFileName);
			StaticTagFinder.CoreLoop.TryLoadAutobalancerLog(consistantTable.GameNumber);
		}
	}

	void TryActivateIntro()
	{
		// New Game Plus games start the NG+ intro node, and all other games start the base intro
		// node.
		var introId = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.IsItNewGamePlus ? RootNode.NgPlusIntroId : RootNode.BaseIntroId;

		StaticTagFinder.TodoManager.ActivateRootNode(introId);
	}

	private void DELETE_GATE_FROM_SAVE_SYSTEM_PLEASE(ISaveGameTable table)
	{
	}

	/// <summary>
	/// Scene and Ironmode are checked again when the game is lost, and the currently loaded game's
	/// folder is removed only if both still hold.
	/// </summary>
	void RemoveSaveInIronmode(EndGameReason endGameReason, bool isItLastBattle)
	{
		if (SceneManager.GetActiveScene().name == "SiegeMainScene" && StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.Ironmode)
		{
			StaticTagFinder.SaveGameSystem.RemoveSave(StaticTagFinder.SaveGameSystem.FileManager.GetCurrentlyLoadedGameDirectoryFolder, null, false);
		}
	}

	void OnDestroy()
	{
		GameLoaded = false;
		if (StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.Ironmode)
		{
			StaticTagFinder.GameStateManager.OnGameLost -= RemoveSaveInIronmode;
		}
	}

	/// <summary>
	/// Returns true when the selected layer's bit is already set in the mask. Shift binds tighter
	/// than OR. With mask 5 and layer 2, 5 | 4 = 5, so the result is true. With layer 1, 5 | 2 = 7,
	/// so it is false.
	/// </summary>
	public static bool IsOnSelectedLayer(int objectLayerMask)
	{ 
		return objectLayerMask == (objectLayerMask | 1 << StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer);
	}

	/// <summary>
	/// Switches to mod mode and requests a new game, whose LoadingManager then loads EditorModData.
	/// </summary>
	public static void StartModdedGame(ModData modData)
	{
		IsMod = true;
		EditorModData = SiegeModSaver.GetCopyOfModData(modData);
		ModDataFromEditedMod = modData;
		StaticTagFinder.GameManager.RequestNewGame();
	}
}
