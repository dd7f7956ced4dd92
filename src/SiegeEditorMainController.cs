/*
 * Runs the scenario editor scene. On start it picks the scenario to edit: the data handed back
 * from play-testing, the scenario described by the static ScenarioCreationData (a workshop item, a
 * folder path or a new template), or a full copy of the base game data. It then pushes that data
 * through OpenMod into the UI, object, item, character, navmesh and layer systems. Static flags
 * carry editor state across scene loads, and BackToEditorFromPlayMode stores the edited data in a
 * static field so Start can reopen it after the reload. It also builds template scenarios by
 * stripping copies of the base game data, and switches editor modes while remembering the previous
 * one.
 */
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SiegeEditorMainController : MonoBehaviour
{
    /// <summary>
    /// Set true in Awake and again on scene load, and false in OnDestroy; static so other code can
    /// read it without a reference to this component.
    /// </summary>
    public static bool IsEditor = false;
    public static bool IsEditorWithSceneCheck
    {
        // True only while the flag is set and the active scene's name matches exactly;
        // string.Equals here is an ordinal, case-sensitive comparison.
        get { return IsEditor && SceneManager.GetActiveScene().name.Equals("SiegeEditor");} 
    }
    /// <summary>
    /// Read once in Start; when it is null, the editor opens a full copy of the base game data.
    /// </summary>
    public static ScenarioCreationData ScenarioCreationData { get; set; }
    public static bool IsTest = false;
    /// <summary>
    /// Set by OpenMod from its noEnviroMode argument; when play-testing returns, Start reuses the
    /// stored value so the Enviro scene is loaded again only if it was on before.
    /// </summary>
    public static bool IsEnviroOn = false;
    public static bool IsModOpened = false;
    /// <summary>
    /// Filled by BackToEditorFromPlayMode just before the editor scene reloads, then consumed and
    /// cleared by Start, so only the first Start after that reload reopens it.
    /// </summary>
    private static ModData _modDataFromTest = null;
    
    public List<Building> BuildingPrefabs;
    
    /// <summary>
    /// Raised by SceneEditModeSetState only when the state really changes, and it carries the new
    /// value.
    /// </summary>
    public event System.Action<bool> OnSceneEditModeChangedState;

    [SerializeField]
    public SiegeEditorDemoChecker SiegeDemoChecker;
    public CustomStandaloneInputModule InputModule;
    public ObjectsEditorController ObjectsEditorController;
    public CharacterEditorLookController CharactersLookController;
    
    public ModData EditedData;
    private List<ModData> _mods = new List<ModData>();
    private List<MainModule> _mainModModules = new List<MainModule>();

    //Kontrolki na scenie
    public bool IsSceneEditModeOn = false;
    public bool IsPilesViewOn = false;

    /// <summary>
    /// Becomes true only when Left Alt goes down while a waypoint move or assign mode is active,
    /// and is cleared when Alt is released; read through IsRemovingModeOn.
    /// </summary>
    private bool _isRemovingModeOn = false;

    /// <summary>
    /// Written only by ChangeEditorMode, which copies the outgoing mode here before storing the new
    /// one in _currentMode.
    /// </summary>
    private EditorMode _previousMode = EditorMode.None;
    private EditorMode _currentMode = EditorMode.None;

    #region [UNITY_METHODS]
    /// <summary>
    /// Uses a bitwise AND, so a mask built from several modes with | returns true if the current
    /// mode shares any bit with it; a mode whose value is zero never matches.
    /// </summary>
    public bool IsEditorInGivenMode(EditorMode mode)
    {
        return (_currentMode & mode) != 0;
    }

    private void Awake()
    {
        IsEditor = true;
        // The handler removes itself on the first scene load, so it runs once per Awake.
        SceneManager.sceneLoaded += SceneLoaded;
    }

    private void SceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= SceneLoaded; //we subscribed so we need to unsubcribe or we wlil get garbage events
        IsEditor = true;
        StaticTagFinder.NullAllReferences();
        EditorSTF.Nullreferences();
    }

    private void OnDestroy()
    {
        IsEditor = false;
        IsModOpened = false;
    }

    // Use this for initialization
    void Start()
    {
        // Non-null only after BackToEditorFromPlayMode has run and reloaded this scene.
        if (_modDataFromTest != null) //TO jest mod zaladowany z powrotem z test Mode
        {
            IsTest = false;
            // Passing !IsEnviroOn keeps the earlier environment choice: if Enviro was on,
            // noEnviroMode is false and the Enviro scene is loaded again.
            EditorSTF.MainController.OpenMod(_modDataFromTest, !IsEnviroOn);
            _modDataFromTest = null;
        }
        else //to jest edytor
        {
            if (ScenarioCreationData != null)
            {
                string path = ScenarioCreationData.PathToRootFolder;
                var steamData = ScenarioCreationData.SteamWorkshopModData;

                // Checked in priority order: workshop data first, then a non-empty folder path,
                // then a new template named from FolderName and Author.
                if (steamData != null)
                {
                    // The workshop entry prepares its ModData before that data is read.
                    steamData.TryInitModData();
                    OpenMod(steamData.ModData);
                }

                else if (!string.IsNullOrEmpty(path))
                {
                    OpenMod(path);
                }
                else
                {
                    ModData basicEconomy = CreateScenario(ScenarioCreationData.TemplateType);
                    
                    basicEconomy.ModName = ScenarioCreationData.FolderName;
                    basicEconomy.MainModule.ModAuthor = ScenarioCreationData.Author;
                    OpenMod(basicEconomy);
                }
            }
            else
            {
                // With no creation data, the editor starts from an unmodified copy of the base
                // game.
                ModData basicEconomy = CreateScenario(ModTemplateType.FullContent);
                OpenMod(basicEconomy);
            }
        }
        // Runs after every branch, so the loading screen is hidden even when loading from a path
        // fails and nothing is opened.
        if (StaticTagFinder.LoadingScreen.IsOnScreen)
        {
            StaticTagFinder.LoadingScreen.Hide();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // The removing mode turns on only if Alt is pressed while one of the four waypoint modes
        // is active; releasing Alt clears it unconditionally, and both refresh the cursor so it
        // shows the change.
        if (Input.GetKeyDown(KeyCode.LeftAlt))
        {
            bool isMoveFromOn = EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn;
            bool isMoveToOn = EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn;
            bool isAssignedOn = EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn;
            bool isAssignedWaypointOn = EditorSTF.WaypointsEditorController.IsAssignedWaypointToNPCModeOn;

            if (isMoveFromOn || isMoveToOn || isAssignedOn || isAssignedWaypointOn)
            {
                _isRemovingModeOn = true;
                EditorSTF.CursorEditorController.RefreshCursor();
            }
        }
        else if (Input.GetKeyUp(KeyCode.LeftAlt))
        {
            _isRemovingModeOn = false;
            EditorSTF.CursorEditorController.RefreshCursor();
        }

        if (Input.GetMouseButtonDown(1))
        {
            // FindObjectOfType returns a single active instance, so one right click hides at most
            // one dropdown.
            TMP_Dropdown dropdown = GameObject.FindObjectOfType<TMP_Dropdown>();

            if (dropdown != null)
            {
                dropdown.Hide();
            }
        }
    }

    #endregion [UNITY_METHODS]

    #region [STATIC_METHODS] 
    public static void BackToEditorFromPlayMode()
    {
        // The data is captured before the scene reload so Start can reopen it in the new scene.
        _modDataFromTest = LoadingManager.ModDataFromEditedMod;
        StaticTagFinder.NullAllReferences();
        SceneManager.LoadScene("SiegeEditor");
    }
    /// <summary>
    /// Same checks as IsSpecialSelectingModeOn, plus whether a building is being moved.
    /// </summary>
    public static bool IsSpecialModeOn()
    {
        bool isMoveFromOn = EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn;
        bool isMoveToOn = EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn;
        bool isAssignedOn = EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn;
        bool isDeleteModeActive = EditorSTF.DeleteObjectsController.IsDeleteModeActive;
        bool isMoveObjectActive = EditorSTF.MoveBuildingController.IsMovingObject;
        bool isAssignedWaypointOn = EditorSTF.WaypointsEditorController.IsAssignedWaypointToNPCModeOn;

        return isMoveFromOn || isMoveToOn || isAssignedOn || isDeleteModeActive || isMoveObjectActive || isAssignedWaypointOn;
    }

    public static bool IsSpecialSelectingModeOn()
    {
        bool isMoveFromOn = EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn;
        bool isMoveToOn = EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn;
        bool isAssignedOn = EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn;
        bool isDeleteModeActive = EditorSTF.DeleteObjectsController.IsDeleteModeActive;
        bool isAssignedWaypointOn = EditorSTF.WaypointsEditorController.IsAssignedWaypointToNPCModeOn;
       
        return isMoveFromOn || isMoveToOn || isAssignedOn || isDeleteModeActive || isAssignedWaypointOn;
    }

    #endregion [STATIC_METHODS]

    #region [METHODS]

    public void UpdateOldModeName(string name)
    {
        OldModName = name;
    }

    public void SceneEditModeSetState(bool state)
    {
        // Toggling only when the value differs makes the new value equal to state, and repeated
        // calls with the same value raise no event.
        if (IsSceneEditModeOn != state)
        {
            IsSceneEditModeOn = !IsSceneEditModeOn;
            if (OnSceneEditModeChangedState != null)
            {
                OnSceneEditModeChangedState.Invoke(IsSceneEditModeOn);
            }
        }
    }

    private bool LoadModsFromFile()
    {
        // The out argument replaces _mainModModules whatever the method returns, because an out
        // parameter must always be assigned.
        if (SiegeModSaver.LoadAllMainModModulesFromFile(out _mainModModules))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// When the load fails, nothing is opened and the current EditedData stays; the elapsed time in
    /// milliseconds is logged in both cases.
    /// </summary>
    public void OpenMod(string path, bool noEnviroMode = false)
    {
        ModData modData;
        Stopwatch sw = new Stopwatch();
        sw.Start();
        if (SiegeModSaver.TryToLoadModWithPath(path, out modData))
        {
            
            OpenMod(modData, noEnviroMode);
        }
        sw.Stop();
        UnityEngine.Debug.Log(sw.ElapsedMilliseconds.ToString());
    }

    /// <summary>
    /// Sets the static flags, unlocks the camera and disables depth of field, then stores the data
    /// and hands the same instance to the UI, object, item, character and item editor systems.
    /// After that it bakes the navmesh, loads the interactive data, initializes and refreshes the
    /// layers, and adds the Enviro scene last when it is enabled, before freeing unused assets.
    /// </summary>
    public void OpenMod(ModData data, bool noEnviroMode = false)
    {
        IsEnviroOn = !noEnviroMode;
        IsModOpened = true;
        EditorSTF.EditorCameraGizmoController.UnlockCamera();
        StaticTagFinder.PostProcessBehaviour.profile.depthOfField.enabled = false;
        EditedData = data;
        // Records the name as it was when opened; UpdateOldModeName can replace it later.
        OldModName = data.ModName;
        EditorSTF.UiEditorManager.ModName.text = data.ModName;
        EditorSTF.UiEditorManager.OpenSceneEditor(data);  
        ObjectsEditorController.Init(data);
        StaticTagFinder.ItemDatabase.ApplyModItemsData(data);
        StaticTagFinder.CharactersDatabase.SetBaseCharacters(data);
        EditorSTF.EditorItemsController.LoadModData(data);

        StaticTagFinder.NavmeshController.BakeNavmesh();
        StaticTagFinder.IODatabase.LoadModData(data);
        StaticTagFinder.IODatabase.InitInteractiveBuildingsEditorSpeakers(data);
        EditorSTF.UiEditorManager.UiEditorObjectsPalette.CloseWindow();
        SiegeDemoChecker.Check(data);

        EditorSTF.LayerEditorController.Init();
        EditorSTF.LayerEditorController.RefreshObjectsActivity();
        EditorSTF.LayerEditorController.OnDefendingNationChanged();

        if (IsEnviroOn)
        {
            // Loaded additively so the editor scene stays loaded; the load is asynchronous and
            // finishes after this method returns.
            SceneManager.LoadSceneAsync("Enviro", LoadSceneMode.Additive);
        }
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Adds the desiredLayer bit to every item whose mask already has the startLayer bit, across
    /// enemies, waypoints, search points, placed interactives, NPCs, small interactives, piles and
    /// text event triggers. For example, with startLayer 0 and desiredLayer 2, a mask of 1 (binary
    /// 001) becomes 1 + 4 = 5 (binary 101).
    /// </summary>
    private void CopyLayer(int startLayer, int desiredLayer)
    {
        for (int i = 0; i < EditedData.EnemiesModule.EnemiesData.Count; i++)
        {
            var item = EditedData.EnemiesModule.EnemiesData[i];
            if (IsOnLayer(startLayer, item.LayerMask))
            {
                item.LayerMask += (1 << desiredLayer);
            }
        }

        for (int i = 0; i < EditedData.EnemiesModule.WaypointsData.Count; i++)
        {
            var item = EditedData.EnemiesModule.WaypointsData[i];

            if (IsOnLayer(startLayer, item.LayerMask))
            {
                item.LayerMask += (1 << desiredLayer);
            }
        }

        for (int i = 0; i < EditedData.EnemiesModule.SearchPointsData.Count; i++)
        {
            var item = EditedData.EnemiesModule.SearchPointsData[i];

            if (IsOnLayer(startLayer, item.LayerMask))
            {
                item.LayerMask += (1 << desiredLayer);
            }
        }

        for (int i = 0; i < EditedData.InteractivesModule.PlacedInteractivesData.Count; i++)
        {
            var item = EditedData.InteractivesModule.PlacedInteractivesData[i];

            if (IsOnLayer(startLayer, item.LayerMask))
            {
                item.LayerMask += (1 << desiredLayer);
            }
        }

        for (int i = 0; i < EditedData.InteractivesModule.PlacedNPCsData.Count; i++)
        {
            var item = EditedData.InteractivesModule.PlacedNPCsData[i];

            if (IsOnLayer(startLayer, item.LayerMask))
            {
                item.LayerMask += (1 << desiredLayer);
            }
        }

        for (int i = 0; i < EditedData.InteractivesModule.PlacedSmallInteractivesData.Count; i++)
        {
            var item = EditedData.InteractivesModule.PlacedSmallInteractivesData[i];

            if (IsOnLayer(startLayer, item.LayerMask))
            {
                item.LayerMask += (1 << desiredLayer);
            }
        }

        for (int i = 0; i < EditedData.PilesData.Count; i++)
        {
            var item = EditedData.PilesData[i];

            if (IsOnLayer(startLayer, item.LayerMask))
            {
                item.LayerMask += (1 << desiredLayer);
            }
        }

        for (int i = 0; i < EditedData.TextEventTriggers.Count; i++)
        {
            var item = EditedData.TextEventTriggers[i];

            if (IsOnLayer(startLayer, item.LayerMask))
            {
                item.LayerMask += (1 << desiredLayer);
            }
        }
    }

    private bool IsOnLayer(int layerIndex, int layerMask)
    {
        // For example, with layerIndex 2: a mask of 5 (101) gives 5 & 4 = 4, so true; a mask of 3
        // (011) gives 3 & 4 = 0, so false.
        return ((layerMask & (1 << layerIndex)) != 0);
    }

    public void OpenModSelectorUi()
    {
        EditorSTF.UiEditorManager.CloseAll();
    }

    /// <summary>
    /// Builds the chosen template, then sets MainModule.Version to the running application version;
    /// a template type without a case leaves modData null, and null is returned.
    /// </summary>
    public ModData CreateScenario(ModTemplateType templateType)
    {
        ModData modData = null;

        switch (templateType)
        {
            case ModTemplateType.Empty:
                modData = CreateNewEmptyMod();
                break;
            case ModTemplateType.BasicEconomy:
                modData = CreateBasicEconomyMod();
               break;
            case ModTemplateType.FullEconomy:
                modData = CreateFullEconomyMod();
                break;
            case ModTemplateType.BasicStory:
                modData = CreateBasicStoryMod();
                break;
            case ModTemplateType.FullContent:
                modData = CreateNewModBasedOnGame();
                break;
        }
        
        if(modData != null && modData.MainModule != null)
        {
            modData.MainModule.Version = Application.version;
        }

        return modData;
    }

    /// <summary>
    /// Built from new lists rather than a base game copy. It gets one character cloned from the
    /// first base game character with placeholder name and biography, copied general settings, a
    /// reduced bastion setup, and only a scavenge spawner and a bastion box. The base game must
    /// have at least one character.
    /// </summary>
    public ModData CreateNewEmptyMod()
    {
        ModData modData = new ModData();

        modData.InitModulesAndLists();
        ModData data = LoadingManager.BaseGameData;
        CharacterBaseData player = new CharacterBaseData(data.CharactersData[0]);
        player.Name = "Character";
        player.Biography = "Description";

        modData.CharactersData.Add(player);

        modData.ModGeneralSettings = data.ModGeneralSettings.GetCopy();
        modData.BastionData = GetBaseBastionInitData(data.BastionData);

        modData.InteractivesModule = new InteractivesModule();
        modData.InteractivesModule.PlacedSmallInteractivesData = new List<InteractiveBaseData>();
        modData.InteractivesModule.PlacedNPCsData = new List<CharacterBaseData>();
        modData.InteractivesModule.PlacedInteractivesData = new List<InteractiveBaseData>();

        // Each clone is made from the first base game entry of that type that Find returns.
        modData.InteractivesModule.PlacedSmallInteractivesData.Add(new ScavengeSpawnerData(data.InteractivesModule.PlacedSmallInteractivesData.Find(x => x is ScavengeSpawnerData)));
        modData.InteractivesModule.PlacedSmallInteractivesData.Add(new BastionBoxData(data.InteractivesModule.PlacedSmallInteractivesData.Find(x => x is BastionBoxData)));


        return modData;
    }

    private ModData CreateBasicEconomyMod()
    {
        ModData modData = SiegeModSaver.GetCopyOfModData(LoadingManager.BaseGameData);

        modData.Traders.Clear();
        modData.GetItemsContainerWithTag(ItemContainerTag.CommonInventory).Items.Clear();

        ClearInteractivesModule(modData);
        ClearEnemiesModule(modData);
        ClearLootpacksUsedInBuildings(modData);
        // Keeps only index 0; RemoveRange throws if the list is empty, because the count would be
        // -1.
        modData.CharactersData.RemoveRange(1, modData.CharactersData.Count - 1);
        modData.TextEventTriggers.Clear();

        modData.PilesData.Clear();
        modData.TodoSystemData.ToDoElements.Clear();
        modData.TextEventsData.Clear();


        return modData;
    }

    private ModData CreateFullEconomyMod()
    {
        ModData modData = SiegeModSaver.GetCopyOfModData(LoadingManager.BaseGameData);

        modData.CharactersData.RemoveRange(1, modData.CharactersData.Count - 1);
        modData.TextEventsData.Clear();
        modData.TextEventTriggers.Clear();
        modData.TodoSystemData.ToDoElements.Clear();

        ClearInteractivesModule(modData, false);
        ClearEnemiesModule(modData);
        RemoveTriggersFromModData(modData);

        return modData;
    }

    private ModData CreateBasicStoryMod()
    {
        ModData modData = SiegeModSaver.GetCopyOfModData(LoadingManager.BaseGameData);

        modData.TodoSystemData.ToDoElements.Clear();

        ClearInteractivesModule(modData, false);
        ClearEnemiesModule(modData);
        RemoveTriggersFromModData(modData);


        return modData;
    }

    /// <summary>
    /// Returns an unmodified copy; CreateScenario then stamps the version.
    /// </summary>
    public ModData CreateNewModBasedOnGame()
    {
        ModData modData = SiegeModSaver.GetCopyOfModData(LoadingManager.BaseGameData);
        return modData;
    }

    private void ClearEnemiesModule(ModData data)
    {
        data.EnemiesModule.EnemiesData.Clear();
        data.EnemiesModule.SearchPointsData.Clear();
        data.EnemiesModule.WaypointsData.Clear();
    }

    /// <summary>
    /// Collects each distinct lootpack id used in any building component's recipes, then removes
    /// every lootpack whose Id is not among them. For example, if the recipes use 3 and 7 and the
    /// lootpacks are 3, 5 and 7, only 5 is removed.
    /// </summary>
    private void ClearLootpacksUsedInBuildings(ModData data)
    {
        List<int> usedLootpacks = new List<int>();

        for (int i = 0; i < data.BuildingsData.Count; i++)
        {
            for (int j = 0; j < data.BuildingsData[i].Components.Count; j++)
            {
                BuildingComponentDataBase component = data.BuildingsData[i].Components[j];

                List<int> lootpacksInRecipes = component.GetUsedLootpacksInRecipes();

                for (int k = 0; k < lootpacksInRecipes.Count; k++)
                {
                    if (!usedLootpacks.Contains(lootpacksInRecipes[k]))
                    {
                        usedLootpacks.Add(lootpacksInRecipes[k]);
                    }
                }
            }
        }

        data.Lootpacks.RemoveAll(x => !usedLootpacks.Contains(x.Id));
    }

    /// <summary>
    /// NPCs and small interactives are always cleared, and new scavenge spawner and bastion box
    /// copies from the base game are added back; placed castle buildings are cleared only when the
    /// flag is true.
    /// </summary>
    private void ClearInteractivesModule(ModData data, bool clearCastleBuildngs = true)
    {
        if (clearCastleBuildngs)
        {
            data.InteractivesModule.PlacedInteractivesData.Clear();
        }
        data.InteractivesModule.PlacedNPCsData.Clear();
        data.InteractivesModule.PlacedSmallInteractivesData.Clear();

        data.InteractivesModule.PlacedSmallInteractivesData.Add(new ScavengeSpawnerData(LoadingManager.BaseGameData.InteractivesModule.PlacedSmallInteractivesData.Find(x => x is ScavengeSpawnerData)));
        data.InteractivesModule.PlacedSmallInteractivesData.Add(new BastionBoxData(LoadingManager.BaseGameData.InteractivesModule.PlacedSmallInteractivesData.Find(x => x is BastionBoxData)));
    }

    /// <summary>
    /// Resets each trigger in place: clears its activation requirements, sets SpecialExpression to
    /// "-1" and Index to 0, and keeps the list length unchanged.
    /// </summary>
    private void ClearTriggersList(List<TriggerElement> triggers)
    {
        for (int i = 0; i < triggers.Count; i++)
        {
            triggers[i].ActivationRequirements.Clear();
            triggers[i].SpecialExpression = "-1";
            triggers[i].Index = 0;
        }
    }

    /// <summary>
    /// Resets triggers on placed interactives, NPCs, small interactives, piles, characters and text
    /// event triggers. NPCs get IsTriggered false and ShowModelAtStart true instead of
    /// SetDefaultTriggerSettings.
    /// </summary>
    private void RemoveTriggersFromModData(ModData data)
    {
        for (int i = 0; i < data.InteractivesModule.PlacedInteractivesData.Count; i++)
        {
            ClearTriggersList(data.InteractivesModule.PlacedInteractivesData[i].TriggerEffects);
            data.InteractivesModule.PlacedInteractivesData[i].IsTriggered = false;
            data.InteractivesModule.PlacedInteractivesData[i].SetDefaultTriggerSettings();
        }

        for (int i = 0; i < data.InteractivesModule.PlacedNPCsData.Count; i++)
        {
            ClearTriggersList(data.InteractivesModule.PlacedNPCsData[i].TriggerEffects);
            data.InteractivesModule.PlacedNPCsData[i].IsTriggered = false;
            data.InteractivesModule.PlacedNPCsData[i].ShowModelAtStart = true;
        }

        for (int i = 0; i < data.InteractivesModule.PlacedSmallInteractivesData.Count; i++)
        {
            ClearTriggersList(data.InteractivesModule.PlacedSmallInteractivesData[i].TriggerEffects);
            data.InteractivesModule.PlacedSmallInteractivesData[i].IsTriggered = false;
            data.InteractivesModule.PlacedSmallInteractivesData[i].SetDefaultTriggerSettings();
        }

        for (int i = 0; i < data.PilesData.Count; i++)
        {
            ClearTriggersList(data.PilesData[i].TriggerEffects);
            data.PilesData[i].SetDefaultTriggerSettings();
        }
        for (int i = 0; i < data.CharactersData.Count; i++)
        {
            ClearTriggersList(data.CharactersData[i].TriggerEffects);
            data.CharactersData[i].SetDefaultTriggerSettings();
        }

        for (int i = 0; i < data.TextEventTriggers.Count; i++)
        {
            ClearTriggersList(data.TextEventTriggers[i].TriggerEffects);
            data.TextEventTriggers[i].SetDefaultTriggerSettings();
        }
    }
    /// <summary>
    /// Works on a copy so the base game bastion data is left as it is; item packs and battle
    /// consequence item changes are emptied, and only the first bombardment and attack are kept, so
    /// both lists need at least one entry.
    /// </summary>
    private BastionInitData GetBaseBastionInitData(BastionInitData initData)
    {
        BastionInitData copy = initData.GetCopy();

        copy.FortificationItemPacks.Clear();
        copy.ArmamentItemPacks.Clear();
        copy.VictuallingItemPacks.Clear();

        for (int i = 0; i < copy.BattleConsequences.Count; i++)
        {
            copy.BattleConsequences[i].ItemChanges.Clear();
        }

        copy.Bombardments.RemoveRange(1, copy.Bombardments.Count - 1);
        copy.Attacks.RemoveRange(1, copy.Attacks.Count - 1);

        return copy;
    }
    public void MainManuClick()
    {
        SceneManager.LoadScene("MenuStart");
    }

    /// <summary>
    /// Left-pads with zeros to three digits: 7 gives "007", 42 gives "042", 123 gives "123".
    /// Numbers of 1000 or more and negative numbers are returned unpadded, so -5 gives "-5".
    /// </summary>
    public static string ConvertToEditorId(int id)
    {
        if(id >= 0 && id < 10)
        {
            return string.Format("00{0}", id.ToString());
        }
        if(id >= 10 && id < 100)
        {
            return string.Format("0{0}", id.ToString());
        }
        return id.ToString();
    }

    private List<string> GetModNames()
    {
        List<string> modNames = new List<string>();

        for (int i = 0; i < _mainModModules.Count; i++)
        {
            modNames.Add(_mainModModules[i].ModName);
        }

        return modNames;
    }

    public void ShowWindowYouCantRemoveIt()
    {
        ShowAcceptationWindowWithText("This object cannot be removed as you need at least one object of this type to run scenario properly", false);
    }

    /// <summary>
    /// When isTag is true, the text is a translation key looked up through LanguageManager;
    /// otherwise it is shown as given.
    /// </summary>
    public void ShowAcceptationWindowWithText(string text, bool isTag)
    {
        string message = isTag ? LanguageManager.Translate(text) : text;
        StaticTagFinder.UiWindowDecision.Init(null, message);
    }

    /// <summary>
    /// Opens the UI for the requested mode; None opens the scene editor just as SceneEditor does,
    /// and the 3D character mode also initializes the look controller. The mode history is updated
    /// even for values without a case.
    /// </summary>
    public void ChangeEditorMode(EditorMode newMode)
    {
        switch(newMode)
        {
            case EditorMode.None:
                EditorSTF.UiEditorManager.OpenSceneEditor(EditorSTF.ModData);
                break;
            case EditorMode.CharacterEditor:
                EditorSTF.UiEditorManager.OpenCharactersEditor(0);
                break;
            case EditorMode.Character3DEditor:
                EditorSTF.UiEditorManager.OpenCharacters3DEditor();
                EditorSTF.MainController.CharactersLookController.Init();
                break;
            case EditorMode.SceneEditor:
                EditorSTF.UiEditorManager.OpenSceneEditor(EditorSTF.ModData);
                break;
            case EditorMode.ItemsAndCraftingEditor:
                EditorSTF.UiEditorManager.OpenItemsAndCraftingEditor();
                break;
            case EditorMode.TextEventsEditor:
                EditorSTF.UiEditorManager.OpenTextEventsEditor();
                break;
            case EditorMode.TodoEditor:
                EditorSTF.UiEditorManager.OpenTodoEditor();
                break;
            case EditorMode.BastionEditor:
                EditorSTF.UiEditorManager.OpenBastionEditor();
                break;
            case EditorMode.GeneralSettings:
                EditorSTF.UiEditorManager.OpenGeneralSettings();
                break;
        }

        // For example, switching from SceneEditor to BastionEditor stores SceneEditor as the
        // previous mode; RequestPreviousMode then goes back and makes BastionEditor the previous
        // mode, so repeated calls swap between the two.
        _previousMode = _currentMode;
        _currentMode = newMode;
    }

    public void RequestPreviousMode()
    {
        ChangeEditorMode(_previousMode);
    }
    #endregion [METHODS]

    #region [PROPERTIES]
    public bool IsRemovingModeOn
    {
        get { return _isRemovingModeOn; }
    }

    /// <summary>
    /// Set only by OpenMod and UpdateOldModeName.
    /// </summary>
    public string OldModName
    {
        get; private set;
    }

    #endregion [PROPERTIES]

}
