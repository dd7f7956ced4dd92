/*
 * Serves as a global, lazily filled registry of the game's managers, UI controllers, databases and
 * settings objects, each exposed as a static property over a private static cache field. The first
 * read of a property resolves the object and later reads return the cached reference. An object is
 * resolved in one of these ways: a scene-wide FindObjectOfType search, a tag lookup, a
 * Resources.Load that is often cloned with Instantiate, a child lookup under
 * ProjectDataHolder.LongLivingObjectsHolder, or creating a new GameObject or plain object. Some
 * getters also run a setup call on what they resolve. NullAllReferences clears most cache fields
 * so that later reads resolve against whatever is loaded then. The getters call Unity APIs, so
 * they belong on the main thread.
 */
using System;
using Siege;
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;


/// <summary>
/// The getters use two kinds of null test. The if (field == null) form uses UnityEngine.Object's
/// overloaded equality, which also treats a destroyed object as null and so searches again. The ??
/// form tests only for a true C# null, so it keeps returning a destroyed object until
/// NullAllReferences clears the field.
/// </summary>
public static class StaticTagFinder
{
    private static CharactersSelectionManager _charactersSelectionManager;
    public static CharactersSelectionManager CharactersSelectionManager { get
        {
            // The scene is searched first. A host object is created only when the search finds
            // nothing, so an existing manager is reused rather than duplicated.
            if (_charactersSelectionManager == null)
            {
                // The non-generic FindObjectOfType(Type) returns UnityEngine.Object, hence the
                // explicit cast. Like the generic form, it skips inactive objects.
                _charactersSelectionManager = (CharactersSelectionManager)UnityEngine.Object.FindObjectOfType(typeof(CharactersSelectionManager));
                if (_charactersSelectionManager == null)
                {
                    // The fallback builds a GameObject named GlobalManagers that holds only this
                    // component, so a missing manager is replaced instead of being returned as
                    // null.
                    GameObject EmptyObject = new GameObject("GlobalManagers");
                    _charactersSelectionManager = EmptyObject.AddComponent<CharactersSelectionManager>();
                }
            }
            return _charactersSelectionManager;
        }
    }

    private static OthersObjectPool _othersObjectPool;

    public static OthersObjectPool OthersObjectPool
    {
        get
        {
            // There is no fallback here. If the scene has no OthersObjectPool, ?? assigns and
            // returns null, and the next read repeats the scene search.
            return _othersObjectPool ?? (_othersObjectPool = UnityEngine.Object.FindObjectOfType<OthersObjectPool>());
        }
    }

    private static BloodParticlesManager _bloodParticlesManager;
    public static BloodParticlesManager BloodParticlesManager
    {
        get
        {
            if (_bloodParticlesManager == null)
            {
                _bloodParticlesManager = UnityEngine.Object.FindObjectOfType<BloodParticlesManager>();
                if (_bloodParticlesManager == null)
                {
                    // This fallback host is named BloodParticlesManager, separate from the
                    // GlobalManagers host. Awake is then called explicitly on the new component
                    // before the reference is returned.
                    GameObject EmptyObject = new GameObject("BloodParticlesManager");
                    _bloodParticlesManager = EmptyObject.AddComponent<BloodParticlesManager>();
                    _bloodParticlesManager.Awake();
                }
            }
            return _bloodParticlesManager;
        }
    }

    private static AdditionalObjectsPool _additionalObjectsPoolStatic;
    public static AdditionalObjectsPool AdditionalObjectsPool
    {
        get
        {
            // This is a scene search only. A failed search leaves the field null, so every read
            // repeats the search until an AdditionalObjectsPool exists.
            if (_additionalObjectsPoolStatic == null)
            {
                _additionalObjectsPoolStatic = UnityEngine.Object.FindObjectOfType<AdditionalObjectsPool>();
                return _additionalObjectsPoolStatic;
            }
            else
            {
                return _additionalObjectsPoolStatic;
            }
        }
    }

    private static EquipmentReferences _equipmentReferences;
    public static EquipmentReferences EquipmentReferences
    {
        get
        {
            if (_equipmentReferences == null)
            {
                // Resources.Load<GameObject> returns the prefab asset, so GetComponent and Setup
                // act on the asset's own component and nothing is instantiated. A missing
                // EquipmentReferences prefab makes this line throw. Setup runs again each time the
                // field is refilled, including the first read after NullAllReferences.
                _equipmentReferences = Resources.Load<GameObject>("EquipmentReferences").GetComponent<EquipmentReferences>();
                _equipmentReferences.Setup();
            }

            return _equipmentReferences;
        }
    }

    private static PostProcessingBehaviour _postProcessBehaviour;

    public static PostProcessingBehaviour PostProcessBehaviour
    {
        // Whenever _postProcessBehaviour is null, the component is read from the main camera, so
        // this read can also trigger the MainCamera tag lookup in CameraMain.
        get { return _postProcessBehaviour ?? CameraMain.GetComponent<PostProcessingBehaviour>(); }
    }

    private static InteractiveObjectsVisibilityManager _interactiveObjectsVisibilityManager;

    public static InteractiveObjectsVisibilityManager InteractiveObjectsVisibilityManager
    {
        get
        {
            if (_interactiveObjectsVisibilityManager == null)
            {
                // This uses the same InteractiveObjectManager tag as the InteractiveObjectManager
                // property, so both components must sit on the single object FindWithTag returns.
                // With no tagged object the result is null and the field stays empty, so later
                // reads retry.
                GameObject InteractiveObjectManager = GameObject.FindWithTag("InteractiveObjectManager");
                if (InteractiveObjectManager != null)
                {
                    _interactiveObjectsVisibilityManager = InteractiveObjectManager.GetComponent<InteractiveObjectsVisibilityManager>();
                }
            }
            return _interactiveObjectsVisibilityManager;
        }
    }

    private static CameraSystem _cameraSystem;
    public static CameraSystem CameraSystem
    {
        get
        {
            if (_cameraSystem == null)
            {
                _cameraSystem = UnityEngine.Object.FindObjectOfType<CameraSystem>();
            }
            return _cameraSystem;
        }
    }

    private static Camera _camera;

    public static Camera CameraMain
    {
        // The FindWithTag result is dereferenced directly, so a scene with no MainCamera-tagged
        // object throws NullReferenceException here instead of returning null.
        get { return _camera ?? (_camera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>()); }
    }

    private static GlobalSoundList _globalSoundList;

    public static GlobalSoundList GlobalSoundList
    {
        get
        {
            if (_globalSoundList == null)
            {
                _globalSoundList = UnityEngine.Object.FindObjectOfType<GlobalSoundList>();
                if (_globalSoundList == null)
                {
                    // Instantiating a component clones its whole prefab GameObject and returns the
                    // clone's GlobalSoundList. The cached reference therefore points at a scene
                    // instance, not at the asset.
                    _globalSoundList = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("_SfxManagerGlobalSoundList").GetComponent<GlobalSoundList>());
                }
            }
            return _globalSoundList;
        }
    }

    private static CharactersManager _charactersManager;

    public static CharactersManager CharactersManager
    {
        get { return _charactersManager ?? (_charactersManager = UnityEngine.Object.FindObjectOfType<CharactersManager>()); }
    }

    private static FowManager _fowManager;

    public static FowManager FowManager
    {
        get
        {
            if (_fowManager == null)
            {
                // This is a tag lookup rather than a type search. GetComponent checks only that
                // object and not its children, so FowManager must sit on the tagged object itself.
                GameObject fowManager = GameObject.FindWithTag("FowManager");
                if (fowManager != null)
                {
                    _fowManager = fowManager.GetComponent<FowManager>();
                }
            }
            return _fowManager;
        }
    }

    private static SpecialBuildingManager _specialBuildingManager;

    public static SpecialBuildingManager SpecialBuildingManager
    {
        get { return _specialBuildingManager ?? (_specialBuildingManager = UnityEngine.Object.FindObjectOfType<SpecialBuildingManager>()); }
    }

    private static InventoryManager _inventoryManager;

    public static InventoryManager InventoryManager
    {
        get { return _inventoryManager ?? (_inventoryManager = UnityEngine.Object.FindObjectOfType<InventoryManager>()); }
    }

    private static SpeechDB _speechDB;

    public static SpeechDB SpeechDB
    {
        // The asset is taken straight from Resources without cloning, so any change made through
        // this reference acts on the loaded asset.
        get { return _speechDB ?? (_speechDB = Resources.Load<SpeechDB>("SpeechDB")); }
    }

    private static UiBaseInteractiveObjectManager _uiBaseObjectManager;

    public static UiBaseInteractiveObjectManager UiBaseObjectManager
    {
        get { return _uiBaseObjectManager ?? (_uiBaseObjectManager = UnityEngine.Object.FindObjectOfType<UiBaseInteractiveObjectManager>()); }
    }

    private static CharacterBioManager _characterBiographyManager;

    public static CharacterBioManager CharacterBiographyManager
    {
        get { return _characterBiographyManager ?? (_characterBiographyManager = UnityEngine.Object.FindObjectOfType<CharacterBioManager>()); }
    }

    private static InteractiveObjectManager _interactiveObjectManager;

    public static InteractiveObjectManager InteractiveObjectManager
    {
        get
        {
            if (_interactiveObjectManager == null)
            {
                GameObject imanager = GameObject.FindWithTag("InteractiveObjectManager");
                if (imanager != null)
                {
                    _interactiveObjectManager = imanager.GetComponent<InteractiveObjectManager>();
                }
            }
            return _interactiveObjectManager;
        }
    }

    private static EnemyController _enemyController;

    public static EnemyController EnemyController
    {
        get { return _enemyController ?? (_enemyController = UnityEngine.Object.FindObjectOfType<EnemyController>()); }
    }

    private static UnitsManager _unitsManager;

    public static UnitsManager UnitsManager
    {
        get { return _unitsManager ?? (_unitsManager = UnityEngine.Object.FindObjectOfType<UnitsManager>()); }
    }

    /// <summary>
    /// The field name differs from its StatisticsManager type. NullAllReferences resets this
    /// property by clearing _situationsManager.
    /// </summary>
    private static StatisticsManager _situationsManager;

    public static StatisticsManager StatisticsManager
    {
        get { return _situationsManager ?? (_situationsManager = UnityEngine.Object.FindObjectOfType<StatisticsManager>()); }
    }

    private static UiTextEventsManager _uiExpeditionEventManager;

    public static UiTextEventsManager UiExpeditionEventManager
    {
        get { return _uiExpeditionEventManager ?? (_uiExpeditionEventManager = UnityEngine.Object.FindObjectOfType<UiTextEventsManager>()); }
    }

    private static UiNotificationsManager _uiNotificationsManager;

    public static UiNotificationsManager UiNotificationsManager
    {
        get { return _uiNotificationsManager ?? (_uiNotificationsManager = UnityEngine.Object.FindObjectOfType<UiNotificationsManager>()); }
    }

    private static UiSpeechBubbleManager _uiSpeechBubbleManager;

    public static UiSpeechBubbleManager UiSpeechBubbleManager
    {
        get { return _uiSpeechBubbleManager ?? (_uiSpeechBubbleManager = UnityEngine.Object.FindObjectOfType<UiSpeechBubbleManager>()); }
    }

    private static _UiWindowsManager _windowsManager;

    public static _UiWindowsManager WindowsManager
    {
        get { return _windowsManager ?? (_windowsManager = UnityEngine.Object.FindObjectOfType<_UiWindowsManager>()); }
    }

    private static RootNodeManager _rootNodeManager;

    public static RootNodeManager RootNodeManager
    {
        get { return _rootNodeManager ?? (_rootNodeManager = UnityEngine.Object.FindObjectOfType<RootNodeManager>()); }
    }

    private static TrebuchetAttack _trebuchetAttack;

    public static TrebuchetAttack TrebuchetAttack
    {
        get { return _trebuchetAttack ?? (_trebuchetAttack = UnityEngine.Object.FindObjectOfType<TrebuchetAttack>()); }
    }

    private static MenuOptions _menuOptions;

    public static MenuOptions MenuOptions
    {
        get { return _menuOptions ?? (_menuOptions = UnityEngine.Object.FindObjectOfType<MenuOptions>()); }
    }

    private static CharactersRefManager _charactersRefManager;

    public static CharactersRefManager CharactersRefManager
    {
        get { return _charactersRefManager ?? (_charactersRefManager = UnityEngine.Object.FindObjectOfType<CharactersRefManager>()); }
    }

    private static AiSpeechManager _aiSpeechManager;

    public static AiSpeechManager AiSpeechManager
    {
        get { return _aiSpeechManager ?? (_aiSpeechManager = UnityEngine.Object.FindObjectOfType<AiSpeechManager>()); }
    }

    private static ControlsManager _controlsManager;

    public static ControlsManager ControlsManager
    {
        get { return _controlsManager ?? (_controlsManager = UnityEngine.Object.FindObjectOfType<ControlsManager>()); }
    }

    private static CoreLoop _coreLoop;

    public static CoreLoop CoreLoop
    {
        get { return _coreLoop ?? (_coreLoop = UnityEngine.Object.FindObjectOfType<CoreLoop>()); }
    }

    private static NewDaySpeechesGenerator _newDaySpeechesGenerator;

    public static NewDaySpeechesGenerator NewDaySpeechesGenerator
    {
        get { return _newDaySpeechesGenerator ?? (_newDaySpeechesGenerator = UnityEngine.Object.FindObjectOfType<NewDaySpeechesGenerator>()); }
    }

    private static LoadBalancer _loadBalancer;

    public static LoadBalancer LoadBalancer
    {
        get
        {
            // When SiegeEditorMainController.IsEditorWithSceneCheck is true, the getter returns
            // null before reading or filling the cache, even if a LoadBalancer-tagged object
            // exists.
            if (SiegeEditorMainController.IsEditorWithSceneCheck)
            {
                return null;
            }

            if (_loadBalancer == null)
            {
                // The LoadBalancer component must be on the tagged object itself. A missing tag
                // leaves the field null and the next read retries.
                var loadBalancer = GameObject.FindWithTag("LoadBalancer");
                if (loadBalancer != null)
                {
                    _loadBalancer = loadBalancer.GetComponent<LoadBalancer>();
                }
            }
            return _loadBalancer;
        }
    }

    private static BuildingController _buildingController;

    public static BuildingController BuildingController
    {
        get { return _buildingController ?? (_buildingController = UnityEngine.Object.FindObjectOfType<BuildingController>()); }
    }

    private static AudioController _audioController;

    public static AudioController AudioController
    {
        get
        {
            if (_audioController == null)
            {
                _audioController = UnityEngine.Object.FindObjectOfType<AudioController>();
                if (_audioController == null)
                {
                    // The fallback instantiates the AudioController prefab from Resources and
                    // takes the component from the clone's root object. The result is not cached
                    // as a failure, so an AudioController already in the scene always wins on a
                    // fresh cache.
                    _audioController = UnityEngine.Object.Instantiate((Resources.Load("AudioController") as GameObject)).GetComponent<AudioController>();
                }
            }
            return _audioController;
        }
    }

    private static SpeechManager _speechManager;

    public static SpeechManager SpeechManager
    {
        get { return _speechManager ?? (_speechManager = UnityEngine.Object.FindObjectOfType<SpeechManager>()); }
    }

    private static MouseController _mouseController;

    public static MouseController MouseController
    {
        get { return _mouseController ?? (_mouseController = UnityEngine.Object.FindObjectOfType<MouseController>()); }
    }

    private static StandaloneInputController _standaloneInputController;

    public static StandaloneInputController StandaloneInputController
    {
        get { return _standaloneInputController ?? (_standaloneInputController = UnityEngine.Object.FindObjectOfType<StandaloneInputController>()); }
    }

    private static AplicationFocusManager _aplicationFocusManager;

    public static AplicationFocusManager AplicationFocusManager
    {
        get { return _aplicationFocusManager ?? (_aplicationFocusManager = UnityEngine.Object.FindObjectOfType<AplicationFocusManager>()); }
    }

    private static CommonInventory _commonInventory;

    public static CommonInventory CommonInventory
    {
        get { return _commonInventory ?? (_commonInventory = UnityEngine.Object.FindObjectOfType<CommonInventory>()); }
    }

    private static GlobalEventController _globalEventController;

    public static GlobalEventController GlobalEventController
    {
        get { return _globalEventController ?? (_globalEventController = UnityEngine.Object.FindObjectOfType<GlobalEventController>()); }
    }

    private static ScavengeManager _scavengeManager;

    public static ScavengeManager ScavengeManager
    {
        get { return _scavengeManager ?? (_scavengeManager = UnityEngine.Object.FindObjectOfType<ScavengeManager>()); }
    }

    private static TimeSkipController _timeSkipController;

    public static TimeSkipController TimeSkipController
    {
        get { return _timeSkipController ?? (_timeSkipController = UnityEngine.Object.FindObjectOfType<TimeSkipController>()); }
    }

    private static FadeController _fadeController;

    public static FadeController FadeController
    {
        get { return _fadeController ?? (_fadeController = UnityEngine.Object.FindObjectOfType<FadeController>()); }
    }

    private static GameModeManager _gameModeManager;

    public static GameModeManager GameModeManager
    {
        get { return _gameModeManager ?? (_gameModeManager = UnityEngine.Object.FindObjectOfType<GameModeManager>()); }
    }

    private static IODatabase _ioDatabase;
    public static IODatabase IODatabase
    {
        get
        {
            // The four databases (IODatabase, ItemDatabase, CharactersDatabase and EnemyDB) share
            // this scheme. An instance found in the scene is used first. Otherwise the Resources
            // asset is cloned with Instantiate, so runtime edits land on the clone and the asset
            // itself is left unchanged.
            if (_ioDatabase == null)
            {
                _ioDatabase = (IODatabase)UnityEngine.Object.FindObjectOfType(typeof(IODatabase));

                if (_ioDatabase == null)
                {
                    // Resources.Load returns null for an unknown path, and Instantiate then
                    // throws, so the asset must be named InteractiveObjectsDB.
                    IODatabase original = Resources.Load<IODatabase>("InteractiveObjectsDB");
                    IODatabase instance = UnityEngine.Object.Instantiate<IODatabase>(original);
                    _ioDatabase = instance;
                }
            }
            return _ioDatabase;
        }
    }

    private static CastleObjectsController _castleObjectsController;
    public static CastleObjectsController CastleObjectsController
    {
        get { return _castleObjectsController ?? (_castleObjectsController = UnityEngine.Object.FindObjectOfType<CastleObjectsController>()); }
    }

    private static ItemDatabase _itemDatabase;
    public static ItemDatabase ItemDatabase
    {
        get
        {
            // NullAllReferences does not clear _itemDatabase, unlike the other three databases.
            // The clone made here is looked up again only once Unity reports it destroyed.
            if (_itemDatabase == null)
            {
                _itemDatabase = (ItemDatabase)UnityEngine.Object.FindObjectOfType(typeof(ItemDatabase));
                if (_itemDatabase == null)
                {
                    // The resource path contains a space and must match the asset name exactly for
                    // the fallback to load it.
                    ItemDatabase original = Resources.Load<ItemDatabase>("Item Database");
                    ItemDatabase instance = UnityEngine.Object.Instantiate<ItemDatabase>(original);
                    _itemDatabase = instance;
                }
            }
            return _itemDatabase;
        }
    }

    private static CharactersDatabase _charactersDatabase;
    public static CharactersDatabase CharactersDatabase
    {
        get
        {
            if (_charactersDatabase == null)
            {
                _charactersDatabase = (CharactersDatabase)UnityEngine.Object.FindObjectOfType(typeof(CharactersDatabase));

                if (_charactersDatabase == null)
                {
                    // The resource path is CharactersDB rather than the type name, and the asset
                    // must keep that name.
                    CharactersDatabase original = Resources.Load<CharactersDatabase>("CharactersDB");
                    CharactersDatabase instance = UnityEngine.Object.Instantiate<CharactersDatabase>(original);
                    _charactersDatabase = instance;
                }
            }
            return _charactersDatabase;
        }
    }

    private static EnemyDB _enemyDB;
    public static EnemyDB EnemyDB
    {
        get
        {
            if (_enemyDB == null)
            {
                _enemyDB = (EnemyDB)UnityEngine.Object.FindObjectOfType(typeof(EnemyDB));

                if (_enemyDB == null)
                {
                    EnemyDB original = Resources.Load<EnemyDB>("EnemyDB");
                    EnemyDB instance = UnityEngine.Object.Instantiate<EnemyDB>(original);
                    _enemyDB = instance;
                }
            }
            return _enemyDB;
        }
    }

    private static NightChoicesManager _nightChoicesManager;

    public static NightChoicesManager NightChoicesManager
    {
        get { return _nightChoicesManager ?? (_nightChoicesManager = UnityEngine.Object.FindObjectOfType<NightChoicesManager>()); }
    }

    private static AlertManager _alertManager;
    public static AlertManager AlertManager
    {
        get { return _alertManager ?? (_alertManager = UnityEngine.Object.FindObjectOfType<AlertManager>()); }
    }

    private static DormitoryObject _dormitoryObject;
    public static DormitoryObject DormitoryObject
    {
        // FindObjectOfType returns a single match. If several DormitoryObject components are
        // active, this code does not define which one gets cached.
        get { return _dormitoryObject ?? (_dormitoryObject = UnityEngine.Object.FindObjectOfType<DormitoryObject>()); }
    }

    private static NavmeshController _navmeshController;
    public static NavmeshController NavmeshController
    {
        get { return _navmeshController ?? (_navmeshController = UnityEngine.Object.FindObjectOfType<NavmeshController>()); }
    }

    private static CastleExpeditionManager _castleExpeditionManager;
    public static CastleExpeditionManager CastleExpeditionManager
    {
        get { return _castleExpeditionManager ?? (_castleExpeditionManager = UnityEngine.Object.FindObjectOfType<CastleExpeditionManager>()); }
    }

    private static WeatherManager _weatherManager;
    public static WeatherManager WeatherManager
    {
        get { return _weatherManager ?? (_weatherManager = UnityEngine.Object.FindObjectOfType<WeatherManager>()); }
    }

    private static TooltipManager _tooltipManager;
    public static TooltipManager TooltipManager
    {
        get { return _tooltipManager ?? (_tooltipManager = UnityEngine.Object.FindObjectOfType<TooltipManager>()); }
    }

    private static CastleCollider _castleCollider;
    public static CastleCollider CastleCollider
    {
        get { return _castleCollider ?? (_castleCollider = UnityEngine.Object.FindObjectOfType<CastleCollider>()); }
    }

    private static SpecialSoundsManager _specialSoundsManager;
    public static SpecialSoundsManager SpecialSoundsManager
    {
        get { return _specialSoundsManager ?? (_specialSoundsManager = UnityEngine.Object.FindObjectOfType<SpecialSoundsManager>()); }
    }

    private static EquipmentCache _equipmentCahce;

    public static EquipmentCache EquipmentCache
    {
        get
        {
            if (_equipmentCahce == null)
            {
                // The tag lookup is dereferenced without a check, so a scene without a
                // Cache-tagged object throws here. Setup(false) runs each time the field is
                // refilled, including after NullAllReferences.
                _equipmentCahce = GameObject.FindWithTag("Cache").GetComponent<EquipmentCache>();
                _equipmentCahce.Setup(false);
            }
            return _equipmentCahce;
        }
    }

    private static ProjectDataHolder _projectDataHolder;

    public static ProjectDataHolder ProjectDataHolder
    {
        get
        {
            if (_projectDataHolder == null)
            {
                // The tagged scene object is tried first. The second if covers both the missing
                // tag and a tagged object that lacks the component, and in either case a clone of
                // the ProjectDataHolder resource is used. Getters such as LoadingScreen,
                // OnboardingManager, GameManager, Telemetry and StartingResourcesData read through
                // this property, so on an empty cache they run this lookup first.
                var projectDataHolder = GameObject.FindWithTag("ProjectDataHolder");
                if (projectDataHolder != null)
                {
                    _projectDataHolder = projectDataHolder.GetComponent<ProjectDataHolder>();
                }

                if (_projectDataHolder == null)
                {
                    ProjectDataHolder original = Resources.Load<ProjectDataHolder>("ProjectDataHolder");
                    _projectDataHolder = UnityEngine.Object.Instantiate(original);
                }
            }
            return _projectDataHolder;
        }
    }

    private static TodoManager _todoManager;

    public static TodoManager TodoManager
    {
        get
        {
            if (_todoManager == null)
            {
                var todo = GameObject.FindWithTag("ToDoManager");
                if (todo != null)
                {
                    _todoManager = todo.GetComponent<TodoManager>();
                }
            }
            return _todoManager;
        }
    }

    private static UiDisabler _uiDisabler;

    public static UiDisabler UiDisabler
    {
        get { return _uiDisabler ?? (_uiDisabler = UnityEngine.Object.FindObjectOfType<UiDisabler>()); }
    }

    private static UiAnimalBuilding _uiAnimalBuilding;

    public static UiAnimalBuilding UiAnimalBuilding
    {
        get { return _uiAnimalBuilding ?? (_uiAnimalBuilding = UnityEngine.Object.FindObjectOfType<UiAnimalBuilding>()); }
    }

    private static LoadingManager _loadingManager;

    public static LoadingManager LoadingManager
    {
        get { return _loadingManager ?? (_loadingManager = UnityEngine.Object.FindObjectOfType<LoadingManager>()); }
    }

    private static SpawnersManager _spawnersManager;

    public static SpawnersManager SpawnersManager
    {
        // This object is constructed with new rather than found in the scene. After
        // NullAllReferences the next read builds a fresh instance, so state held by the old one is
        // no longer reachable through this property.
        get { return _spawnersManager ?? (_spawnersManager = new SpawnersManager()); }
    }

    private static ScavengeAggroController _scavengeAggroController;

    public static ScavengeAggroController ScavengeAggroController
    {
        get { return _scavengeAggroController ?? (_scavengeAggroController = UnityEngine.Object.FindObjectOfType<ScavengeAggroController>()); }
    }

    private static TutorialsManager _tutorialsManager;

    public static TutorialsManager TutorialsManager
    {
        get { return _tutorialsManager ?? (_tutorialsManager = UnityEngine.Object.FindObjectOfType<TutorialsManager>()); }
    }

    private static TradeManager _tradeManager;

    public static TradeManager TradeManager
    {
        get { return _tradeManager ?? (_tradeManager = UnityEngine.Object.FindObjectOfType<TradeManager>()); }
    }

    private static AiManager _aiManager;

    public static AiManager AiManager
    {
        get
        {
            if (_aiManager == null)
            {
                _aiManager = UnityEngine.Object.FindObjectOfType<AiManager>();
                if (_aiManager == null)
                {
                    GameObject EmptyObject = new GameObject("AiManager");
                    // This follows the same find-or-create scheme as CharactersSelectionManager,
                    // but with its own host object named AiManager.
                    _aiManager = EmptyObject.AddComponent<AiManager>();
                }
            }
            return _aiManager;
        }
    }

    private static CastleLoader _castleLoader;

    public static CastleLoader CastleLoader
    {
        get
        {
            // There is no scene search. Whenever the field is null, a new CastleHolder GameObject
            // with a new CastleLoader is created. After NullAllReferences the next read adds
            // another holder, whether or not an earlier one is still in the scene.
            if (_castleLoader == null)
            {
                GameObject CastleHodler = new GameObject("CastleHolder");
                _castleLoader = CastleHodler.AddComponent<CastleLoader>();
            }
            return _castleLoader;
        }
    }

    private static SaveGameSystem _saveGameSystem;
    public static SaveGameSystem SaveGameSystem
    {
        get
        {
            if (_saveGameSystem == null)
            {
                _saveGameSystem = UnityEngine.Object.FindObjectOfType<SaveGameSystem>();
                if (_saveGameSystem == null)
                {
                    // The fallback creates a dedicated SaveGameSystem host only when the scene
                    // search finds none.
                    GameObject EmptyObject = new GameObject("SaveGameSystem");
                    _saveGameSystem = EmptyObject.AddComponent<SaveGameSystem>();
                }
            }
            return _saveGameSystem;
        }
    }

    private static BastionManager _bastionManager;

    public static BastionManager BastionManager
    {
        get { return _bastionManager ?? (_bastionManager = UnityEngine.Object.FindObjectOfType<BastionManager>()); }
    }

    private static GameVersion _gameVersion;

    public static GameVersion GameVersion
    {
        get
        {
            if (_gameVersion == null)
            {
                // This is built with new on the first read and again after NullAllReferences, with
                // no scene or asset lookup.
                _gameVersion = new GameVersion();
            }

            return _gameVersion;
        }
    }

    private static UiWindowDecision _uiWindowDecision;

    /// <summary>
    /// Lets callers test for the decision window without the side effect of the UiWindowDecision
    /// getter, which instantiates it. Unity's equality is used, so a destroyed window reports
    /// false.
    /// </summary>
    public static bool DoesWindowDecisionExist
    {
        get { return _uiWindowDecision != null; }
    }

    public static UiWindowDecision UiWindowDecision
    {
        get
        {
            if (_uiWindowDecision == null)
            {
                // The window is parented under the main canvas. If MainCanvas yields null, the
                // getter logs an error and returns null with the field still empty, so a later
                // read tries again.
                if (MainCanvas == null)
                {
                    Debug.LogError("There is no Canvas with tag 'MainCanvas' on scene, UiWindowDecision will not work.");
                    return null;
                }

                GameObject original = Resources.Load<GameObject>("UiWindowGameDecision");
                // The prefab is instantiated as a child of the main canvas transform so that it is
                // laid out and drawn within that canvas.
                GameObject instance = UnityEngine.Object.Instantiate(original, MainCanvas.transform);
                _uiWindowDecision = instance.GetComponent<UiWindowDecision>();
            }

            // This runs on every read, not only after creation. Unity's UI draws later siblings
            // over earlier ones, so moving the window to the last sibling keeps it above the
            // canvas's other children.
            _uiWindowDecision.transform.SetAsLastSibling();

            return _uiWindowDecision;
        }
    }

    private static Canvas _canvas;

    public static Canvas MainCanvas
    {
        get
        {
            if (_canvas == null)
            {
                // The FindGameObjectWithTag result is dereferenced directly, so a missing
                // MainCanvas tag throws here rather than returning null. NullAllReferences does
                // not clear _canvas, but the == null test finds the canvas again once the old one
                // is destroyed.
                _canvas = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<Canvas>();
            }
            return _canvas;
        }
    }

    private static UiOptions _uiOptions;

    public static UiOptions UiOptions
    {
        get { return _uiOptions ?? (_uiOptions = UnityEngine.Object.FindObjectOfType<UiOptions>()); }
    }

    private static LoadingScreen _loadingScreen;

    public static LoadingScreen LoadingScreen
    {
        // Reaches the loading screen through ProjectDataHolder's LongLivingObjectsHolder, so an
        // empty ProjectDataHolder cache is resolved first. GetComponentInChildren searches the
        // holder and its children and skips inactive objects, so a disabled loading screen yields
        // null. OnboardingManager, StartingGameSettingsManager, GameStateManager and GameManager
        // below use the same path.
        get { return _loadingScreen ?? (_loadingScreen = ProjectDataHolder.LongLivingObjectsHolder.GetComponentInChildren<LoadingScreen>()); }
    }

    private static SceneLoader _sceneLoader;

    public static SceneLoader SceneLoader
    {
        get { return _sceneLoader ?? (_sceneLoader = UnityEngine.Object.FindObjectOfType<SceneLoader>()); }
    }

    private static MainMenu _mainMenu;

    public static MainMenu MainMenu
    {
        get { return _mainMenu ?? (_mainMenu = UnityEngine.Object.FindObjectOfType<MainMenu>()); }
    }

    private static OnboardingManager _onboardingManager;

    public static OnboardingManager OnboardingManager
    {
        get { return _onboardingManager ?? (_onboardingManager = ProjectDataHolder.LongLivingObjectsHolder.GetComponentInChildren<OnboardingManager>()); }
    }

    private static UiNewGamePlus _uiNewGamePlus;

    public static UiNewGamePlus UiNewGamePlus
    {
        get { return _uiNewGamePlus ?? (_uiNewGamePlus = UnityEngine.Object.FindObjectOfType<UiNewGamePlus>()); }
    }

    private static StartingGameSettingsManager _startingGameSettingsManager;

    public static StartingGameSettingsManager StartingGameSettingsManager
    {
        get { return _startingGameSettingsManager ?? (_startingGameSettingsManager = ProjectDataHolder.LongLivingObjectsHolder.GetComponentInChildren<StartingGameSettingsManager>()); }
    }

    private static GameStateManager _gameStateManager;

    public static GameStateManager GameStateManager
    {
        get { return _gameStateManager ?? (_gameStateManager = ProjectDataHolder.LongLivingObjectsHolder.GetComponentInChildren<GameStateManager>()); }
    }

    private static GameManager _gameManager;

    public static GameManager GameManager
    {
        get { return _gameManager ?? (_gameManager = ProjectDataHolder.LongLivingObjectsHolder.GetComponentInChildren<GameManager>()); }
    }

    private static IntroController _introController;

    public static IntroController IntroController
    {
        get { return _introController ?? (_introController = UnityEngine.Object.FindObjectOfType<IntroController>()); }
    }

    private static TrailerVideoPlayer _trailerVideoPlayer;

    public static TrailerVideoPlayer TrailerVideoPlayer
    {
        get { return _trailerVideoPlayer ?? (_trailerVideoPlayer = UnityEngine.Object.FindObjectOfType<TrailerVideoPlayer>()); }
    }

    private static SteamAchievmentsClient _steamAchievmentsClient;

    public static SteamAchievmentsClient SteamAchievmentsClient
    {
        get { return _steamAchievmentsClient ?? (_steamAchievmentsClient = ProjectDataHolder.LongLivingObjectsHolder.GetComponentInChildren<SteamAchievmentsClient>()); }
    }

    private static LastClickedButtonInterceptor _lastClickedButtonInterceptor;

    public static LastClickedButtonInterceptor LastClickedButtonInterceptor
    {
        get { return _lastClickedButtonInterceptor ?? (_lastClickedButtonInterceptor = UnityEngine.Object.FindObjectOfType<LastClickedButtonInterceptor>()); }
    }

    private static RatTrapsManager _ratTrapsManager;

    public static RatTrapsManager RatTrapsManager
    {
        get { return _ratTrapsManager ?? (_ratTrapsManager = UnityEngine.Object.FindObjectOfType<RatTrapsManager>()); }
    }

    private static FPSCounter _fPSCounter;

    public static FPSCounter FPSCounter
    {
        get { return _fPSCounter ?? (_fPSCounter = UnityEngine.Object.FindObjectOfType<FPSCounter>()); }
    }

        private static StartingResourcesData _startingResourcesData;
    public static StartingResourcesData StartingResourcesData
    {
        get {
            if (_startingResourcesData == null)
            {
                // ProjectDataHolder.StartingResourcesData is cloned, and Init runs on the clone
                // only, so the source held by ProjectDataHolder is left unchanged.
                // NullAllReferences clears the field, so the next read makes and initializes a new
                // clone.
                _startingResourcesData = UnityEngine.Object.Instantiate(ProjectDataHolder.StartingResourcesData);
                _startingResourcesData.Init();
            }

            return _startingResourcesData;
        }
    }

    private static TelemetryComponent _telemetry;

    public static TelemetryComponent Telemetry
    {
        get
        {
            if (_telemetry == null)
            {
                // Init runs when the component is first resolved. A missing TelemetryComponent
                // under the holder makes the Init call throw. NullAllReferences leaves _telemetry
                // set, so Init runs again only after Unity reports the cached component destroyed.
                _telemetry = ProjectDataHolder.LongLivingObjectsHolder.GetComponentInChildren<TelemetryComponent>();
                _telemetry.Init();
            }

	        return _telemetry;
        }
    }

    private static GameSummaryManager _gameSummaryManager;

    public static GameSummaryManager GameSummaryManager
    {
        get { return _gameSummaryManager ?? (_gameSummaryManager = UnityEngine.Object.FindObjectOfType<GameSummaryManager>()); }
    }

    private static SplatMapManager _splatMapManager;

    public static SplatMapManager SplatMapManager
    {
        get { return _splatMapManager ?? (_splatMapManager = UnityEngine.Object.FindObjectOfType<SplatMapManager>()); }
    }

    public static ModGeneralSettings ModGeneralSettings
    {
        get
        {
            // This property has no cache. Each read picks its source again: the editor's mod data
            // when SiegeEditorMainController.IsEditor is true, otherwise
            // LoadingManager.CurrentModData, which goes through the LoadingManager getter and
            // throws if no LoadingManager is found.
            if (SiegeEditorMainController.IsEditor)
            {
                return EditorSTF.ModData.ModGeneralSettings;
            }
            else
            {
                return LoadingManager.CurrentModData.ModGeneralSettings;
            }
        }
    }

    private static UiLoadGameWindow _uiLoadGameWindow;

    public static UiLoadGameWindow UiLoadGameWindow
    {
        get { return _uiLoadGameWindow ?? (_uiLoadGameWindow = UnityEngine.Object.FindObjectOfType<UiLoadGameWindow>()); }
    }

    private static SteamWorkshopManager _steamWorkshopManager;

    public static SteamWorkshopManager SteamWorkshopManager
    {
        // Like SpawnersManager, this is built with new on the first read and rebuilt on the first
        // read after NullAllReferences.
        get { return _steamWorkshopManager ?? (_steamWorkshopManager = new SteamWorkshopManager()); }
    }

    private static LongLivingObjectsHolder _longLivingObjectsHolder;

    public static LongLivingObjectsHolder LongLivingObjectsHolder
    {
        // This is resolved by its own scene search. The code does not tie it to the
        // ProjectDataHolder.LongLivingObjectsHolder member used by LoadingScreen and the other
        // holder-based getters.
        get { return _longLivingObjectsHolder ?? (_longLivingObjectsHolder = UnityEngine.Object.FindObjectOfType<LongLivingObjectsHolder>()); }
    }

    private static UiSaveGameMarker _uiSaveGameMarker;

    public static UiSaveGameMarker UiSaveGameMarker
    {
        get { return _uiSaveGameMarker ?? (_uiSaveGameMarker = UnityEngine.Object.FindObjectOfType<UiSaveGameMarker>()); }
    }

    /// <summary>
    /// Drops cached references so the next read of each cleared property resolves again against the
    /// objects loaded at that time. Twelve fields are left as they are:
    /// _charactersSelectionManager, _bloodParticlesManager, _additionalObjectsPoolStatic,
    /// _itemDatabase, _canvas and _telemetry still refresh once Unity reports their object
    /// destroyed. _menuOptions, _controlsManager, _sceneLoader, _startingGameSettingsManager,
    /// _introController and _fPSCounter use ?? and keep their reference.
    /// </summary>
    public static void NullAllReferences()
    {
        Debug.Log("NullAllReferences");
        // Clearing a field destroys nothing. Objects made by earlier fallbacks, such as
        // CastleHolder or cloned databases, stay alive, while the next read of these properties
        // may create new ones.
        _camera = null;
        _othersObjectPool = null;
        _equipmentReferences = null;
        _postProcessBehaviour = null;
        _interactiveObjectsVisibilityManager = null;
        _cameraSystem = null;
        _globalSoundList = null;
        _inventoryManager = null;
        _charactersManager = null;
        _fowManager = null;
        _specialBuildingManager = null;
        _speechDB = null;
        _uiBaseObjectManager = null;
        _characterBiographyManager = null;
        _interactiveObjectManager = null;
        _enemyController = null;
        _unitsManager = null;
        _situationsManager = null;
        _uiExpeditionEventManager = null;
        _uiNotificationsManager = null;
        _uiSpeechBubbleManager = null;
        _windowsManager = null;
        _rootNodeManager = null;
        _trebuchetAttack = null;
        _charactersRefManager = null;
        _aiSpeechManager = null;
        _coreLoop = null;
        _newDaySpeechesGenerator = null;
        _loadBalancer = null;
        _buildingController = null;
        _speechManager = null;
        _mouseController = null;
        _standaloneInputController = null;
        _aplicationFocusManager = null;
        _commonInventory = null;
        _globalEventController = null;
        _scavengeManager = null;
        _timeSkipController = null;
        _fadeController = null;
        _gameModeManager = null;
        _ioDatabase = null;
        _castleObjectsController = null;
        _charactersDatabase = null;
        _enemyDB = null;
        _nightChoicesManager = null;
        _alertManager = null;
        _dormitoryObject = null;
        _navmeshController = null;
        _castleExpeditionManager = null;
        _weatherManager = null;
        _tooltipManager = null;
        _castleCollider = null;
        _specialSoundsManager = null;
        _equipmentCahce = null;
        _projectDataHolder = null;
        _todoManager = null;
        _uiDisabler = null;
        _loadingManager = null;
        _uiAnimalBuilding = null;
        _scavengeAggroController = null;
        _spawnersManager = null;
        _tutorialsManager = null;
        _tradeManager = null;
        _castleLoader = null;
        _saveGameSystem = null;
        _bastionManager = null;
        _audioController = null;
        _gameVersion = null;
        _uiWindowDecision = null;
        _uiOptions = null;
        _loadingScreen = null;
        _mainMenu = null;
        _onboardingManager = null;
        _uiNewGamePlus = null;
        _gameStateManager = null;
        _gameManager = null;
        _trailerVideoPlayer = null;
        _steamAchievmentsClient = null;
        _lastClickedButtonInterceptor = null;
        _ratTrapsManager = null;
        _aiManager = null;
        _startingResourcesData = null;
        _gameSummaryManager = null;
        _splatMapManager = null;
        _uiLoadGameWindow = null;
        _steamWorkshopManager = null;
        _longLivingObjectsHolder = null;
        _uiSaveGameMarker = null;
    }
}
