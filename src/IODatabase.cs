/*
 * Acts as a shared asset database that turns mod data and save-game rows into scene objects:
 * environment prefabs, piles, corpses, text-event triggers, buildings, build templates and small
 * interactives, plus icon and texture lookups by path. Serialized lists are filled in the
 * inspector, and lookup dictionaries are built from them lazily on first use, each guarded by a
 * flag that SetInitFlagsToFalse clears. LoadModData must fill the building data dictionary before
 * runtime spawning by id, because SpawnBuildingWithId and SpawnTemplateObject read it directly. On
 * a new game, InitInteractiveBuildings places the objects listed in mod data once.
 * LoadBuildingObjects, LoadSmallInteractiveObjects and LoadTextEventTriggers rebuild objects from
 * save tables and link each object to its row, so later saves write back into the same entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siege;
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "IODatabase", menuName = "DBs/Interactive Objects DB")]
public class IODatabase : ScriptableObject
{
    /// <summary>
    /// Scene object prefabs grouped by environment layer; bit i of a layer mask in
    /// InitEnviroObjectsForLayerMask selects the matching LayerN list, and GetEnviroLayerGameObject
    /// returns element 0 of the chosen list.
    /// </summary>
    public List<GameObject> Layer0Objects;
    public List<GameObject> Layer1Objects;
    public List<GameObject> Layer2Objects;
    public List<GameObject> Layer3Objects;
    public List<GameObject> Layer4Objects;
    public GameObject       SleepPoints;

    /// <summary>
    /// Per-nation scene object prefabs; InitEnviroObjectsForNation instantiates the SceneObjects of
    /// the first entry whose NationType matches.
    /// </summary>
    public List<SingleNation> NationsData;

    /// <summary>
    /// Prefabs for these two corpse types are held in fields here instead of being looked up in
    /// SmallInteractives; the ToLoad objects supply the prefab and button icons when such corpses
    /// are restored from a save.
    /// </summary>
    public BurnCorpseObject AurochsProjectilePrefab;
    public SmallInteractiveEditorObject AurochsProjectileToLoadObject;

    public BurnCorpseObject HangmanCorpsePrefab;
    public SmallInteractiveEditorObject HangmanCorpseToLoadObject;

    public AudioMixer MainAudioMixer;
    /// <summary>
    /// Template build audio: SpawnTemplateObject gives the fireplace variant to building id 1 and
    /// the common one to every other id.
    /// </summary>
    public AudioSource TemplateObjectAudioSourcePrefab;
    public AudioSource TemplateFireplaceBuildingAudioSourcePrefab;

    public Sprite NoIconSprite;
    public Sprite DisabledBackgroundSprite;
    public Sprite IconProgressDefault;
    public Sprite IconProgressHighlighted;
    public Sprite BastionDisabledButton;

    public Texture NoTextureFound;

    public BuildingComponentDataBase PileComponentDataBase;
    public BuildingComponentDataBase HideObjectComponentDataBase;

    public InteractiveButtonIconPaths DemolishButtonIcon;
    public InteractiveButtonIconPaths MapButtonIcon;
    public InteractiveButtonIconPaths BackpackButtonIcon;
    public InteractiveButtonIconPaths CommonInventoryButtonIcon;
    public InteractiveButtonIconPaths BlankButtonIcon;
    public InteractiveButtonIconPaths BlankRedButtonIcon;
    public InteractiveButtonIconPaths CollectButtonIcon;
    public InteractiveButtonIconPaths CollectItemsRottedButtonIcon;
    public InteractiveButtonIconPaths BedSleepButtonIcon;
    public InteractiveButtonIconPaths GroundSleepButtonIcon;
    public InteractiveButtonIconPaths RepairButtonIcon;
    public InteractiveButtonIconPaths StopFireButtonIcon;
    public InteractiveButtonIconPaths RepairGateButtonIcon;
    public InteractiveButtonIconPaths GateDefenseReadyIcon;
    public InteractiveButtonIconPaths ResumeWorkIcon;
    public InteractiveButtonIconPaths BuildBedIcon;
    public InteractiveButtonIconPaths GateOpenIcon;
    public InteractiveButtonIconPaths GateCloseIcon;
    public InteractiveButtonIconPaths BurnIcon;
    public InteractiveButtonIconPaths BastionIcon;
    public InteractiveButtonIconPaths SpeedUpGatheringIcon;
    public InteractiveButtonIconPaths TrebuchetLongAttackIcon;
    public InteractiveButtonIconPaths TrebuchetMediumAttackIcon;
    public InteractiveButtonIconPaths TrebuchetShortAttackIcon;
    public InteractiveButtonIconPaths TarKilnButtonIcon;
    public InteractiveButtonIconPaths EconomySummaryIcon;

    /// <summary>
    /// Searched by button type in GetTextEventButtonImageData; the first match wins and null comes
    /// back when none matches.
    /// </summary>
    public List<TextEventButtonData> TextEventButtonImages;

    public List<RootNode> RootNodes;

    public List<MapMarkData> DefaultScavengeSpawnerMapMarks;
    public string ScavengeSpawnSelectedHighlight;

    /// <summary>
    /// Catalogue of small interactive prefabs keyed by Id; placed mod data, corpse types and save
    /// rows all resolve their prefab by matching this Id.
    /// </summary>
    public List<SmallInteractiveEditorObject> SmallInteractives;

    /// <summary>
    /// Source list for the name-keyed dictionary built by TryInitEnviPrefabsDict; null entries are
    /// skipped there.
    /// </summary>
    public List<EnviLoader> EnviPrefabs;

    public AudioClip BuildingClip;

    public GameObject              AllPilesPrefab;
    public TemplateBuildingUI      UiTemplateBuildingPrefab;
    public ExpeditionTrigger       TextEventInteractivePrefab;
    public ExpeditionTrigger       TextEventTriggerPrefab;

    /// <summary>
    /// Source lists for the path-keyed icon and texture dictionaries; AddIconPath and
    /// AddTexturePath append to them, using each asset's name as its path.
    /// </summary>
    public List<IconPath>    ProjectIcons;
    public List<TexturePath> ProjectTextures;

    /// <summary>
    /// Building model prefabs, matched by their Path string in GetBuildingModelInstance and
    /// GetModelIconForPath.
    /// </summary>
    public List<BuildingModel> BuildingModels;

    /// <summary>
    /// Pile prefabs matched by Data.ModelId in InstantiatePile; the animal list below is matched by
    /// GameObject name instead.
    /// </summary>
    [SerializeField]
    private List<PileObject> pilePrefabs;

    [SerializeField]
    private List<PileObject> pileAnimalPrefabs;

    /// <summary>
    /// Building data by Id, refilled by LoadModData and read by the runtime spawn paths; in the
    /// editor, lookups go to EditorSTF.ModData instead.
    /// </summary>
    private readonly Dictionary<int, BuildingBaseData> _interactiveObjectsBaseData = new Dictionary<int, BuildingBaseData>();
    private readonly Dictionary<string, EnviLoader>    _enviPrefabs                = new Dictionary<string, EnviLoader>();

    /// <summary>
    /// Laziness flag for the environment dictionary; each TryInit method builds its dictionary once
    /// and sets its flag, and SetInitFlagsToFalse forces a rebuild on next use.
    /// </summary>
    private          bool                          _enviPrefabDictInitialized;
    private readonly Dictionary<string, IconPath>    _iconPaths    = new Dictionary<string, IconPath>();
    private readonly Dictionary<string, TexturePath> _texturePaths = new Dictionary<string, TexturePath>();

    private bool _iconsDictInitialized;
    private bool _texturesDictInitialized;

    /// <summary>
    /// Set by the first InitInteractiveBuildings call so that later calls return null without
    /// spawning mod-data objects a second time.
    /// </summary>
    private bool _buildingsInitialized;

    [HideInInspector]
    public string DefaultIconBackgroundPath = "GUI_IconButton_Blue";

    [HideInInspector]
    public string IconPrefix = "GUI_Icon_";

    [HideInInspector]
    public string BackgroundPrefix = "GUI_IconButton_";
    [HideInInspector]

    public string BackgroundPrefix2 = "GUI_MapIconBckg";

    /// <summary>
    /// Appended to an icon path by GetHighlightedIconPath; with the default value, "GUI_Icon_Gate"
    /// becomes "GUI_Icon_Gate_Highlighted".
    /// </summary>
    [HideInInspector]
    public string IconHighlightedSuffix = "_Highlighted";

    /// <summary>
    /// Appended by GetPressedIconPath, which falls back to the highlighted variant and then to the
    /// plain path.
    /// </summary>
    [HideInInspector]
    public string IconPressedSuffix = "_Pressed";

    /// <summary>
    /// Localization tag per building type; Drinking and Water share one tag, Dismantle uses a Gui
    /// tag, and types missing from the map have no entry, so an indexer lookup on them throws.
    /// </summary>
    public Dictionary<BuildingType, String> TooltipTags = new Dictionary<BuildingType, string>
    {
        { BuildingType.ActiveCrafting, "TooltipActiveCrafting" },
        { BuildingType.Workshop, "TooltipWorkshop" },
        { BuildingType.Drinking, "TooltipWater" },
        { BuildingType.PassiveCrafting, "TooltipPassiveCrafting" },
        { BuildingType.Upgrade, "TooltipUpgradeNewRecipes" },
        { BuildingType.Repair, "TooltipRepair" },
        { BuildingType.EatingPlace, "TooltipEatingPlace" },
        { BuildingType.Dormitory, "TooltipDormitory" },
        { BuildingType.AnimalRoom, "TooltipAnimalRoom" },
        { BuildingType.RatTrap, "TooltipRatTrap" },
        { BuildingType.Water, "TooltipWater" },
        { BuildingType.Rummage, "TooltipRummage" },
        { BuildingType.Demolish, "TooltipDemolish" },
        { BuildingType.Pantry, "TooltipPantry" },
        { BuildingType.Dismantle, "GuiDismantle" },
    };

    /// <summary>
    /// Model id written into InteractiveData.Id for each corpse type; InstantiateBurnCorpseObject
    /// reads it forward and GetCorpseTypeBasedOnModelId reverses it, so each id must belong to one
    /// type only.
    /// </summary>
    private readonly Dictionary<CorpseType, int> _corpseTypeWithIdModel = new Dictionary<CorpseType, int>
    {
        { CorpseType.CitizenSingle, 9 },
        { CorpseType.CitizenMultiple, 8 },
        { CorpseType.Hangman, 28 },
        { CorpseType.AurochsProjectile, 29 }
    };

    /// <summary>
    /// Pile model ids that select a stone or bag interaction sound in
    /// GetInteractionSoundBasedOnPileModel; any other id gets the default sound.
    /// </summary>
    private readonly List<Int32> _pileModelsWithStoneId = new List<int> { 2, 3, 4, 5 };
    private readonly List<Int32> _pileModelsWithBagId = new List<int> { 14, 16 };

    /// <summary>
    /// Returns the live dictionary itself, not a copy, so changes made through it are seen by the
    /// runtime lookups in this class.
    /// </summary>
    public Dictionary<int, BuildingBaseData> AllInteractiveObjectsBaseData
    {
        get { return _interactiveObjectsBaseData; }
    }

    public void Init()
    {

    }

    /// <summary>
    /// Takes the prefab name and transform from saved environment data and forwards to the
    /// name-based overload, so an unknown name yields null here too.
    /// </summary>
    public EnviLoader InstantiateEnviPrefab(EnviBaseData enviData, Transform parent)
    {
        EnviLoader instantiatedObject = InstantiateEnviPrefab(enviData.ModelPath, parent, enviData.Position.ToVector3(),
            enviData.Rotation.ToQuaternion(), enviData.Scale.ToVector3());

        return instantiatedObject;
    }

    /// <summary>
    /// Clearing the parent first makes localScale equal the world scale; assigning the parent back
    /// keeps the world transform, so the given scale ends up as the object's world scale under its
    /// old parent.
    /// </summary>
    private void UnParentAndSetScale(Transform t, Vector3 scale)
    {
        if (t.parent != null)
        {
            Transform parent = t.parent;
            t.parent = null;
            t.localScale = scale;
            t.parent = parent;
        }
        else
        {
            t.localScale = scale;
        }
    }

    /// <summary>
    /// Position and rotation are set in world space, but scale is local and therefore relative to
    /// the parent's scale. An unknown name returns null without logging.
    /// </summary>
    public EnviLoader InstantiateEnviPrefab(string prefabName, Transform parent, Vector3 pos, Quaternion rotation, Vector3 scale)
    {
        TryInitEnviPrefabsDict();
        if (_enviPrefabs.ContainsKey(prefabName))
        {
            EnviLoader prefab = _enviPrefabs[prefabName];
            EnviLoader instantiatedObject = Instantiate(prefab, parent);
            instantiatedObject.transform.position = pos;
            instantiatedObject.transform.rotation = rotation;
            instantiatedObject.transform.localScale = scale;
            return instantiatedObject;
        }

        return null;
    }

    /// <summary>
    /// The icon dictionary is rebuilt only when its flag is false or it is empty, so sprites added
    /// after it was built stay invisible to GetIconForPath until SetInitFlagsToFalse runs.
    /// </summary>
    public void AddIconPath(Sprite[] sprites)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            ProjectIcons.Add(new IconPath() { Icon = sprites[i], Path = sprites[i].name });
        }
    }

    /// <summary>
    /// The texture dictionary likewise keeps its old contents until SetInitFlagsToFalse; once it is
    /// rebuilt, a texture whose name repeats an existing path makes Dictionary.Add throw.
    /// </summary>
    public void AddTexturePath(Texture[] textures)
    {
        for (int i = 0; i < textures.Length; i++)
        {
            ProjectTextures.Add(new TexturePath() { Texture = textures[i], Path = textures[i].name });
        }
    }

    /// <summary>
    /// The names are the dictionary keys, which are the prefab asset names.
    /// </summary>
    public List<string> GetAllEnviPrefabNames()
    {
        TryInitEnviPrefabsDict();
        List<string> names = new List<string>();
        foreach (KeyValuePair<string, EnviLoader> pair in _enviPrefabs)
        {
            names.Add(pair.Key);
        }

        return names;
    }

    /// <summary>
    /// Returns the serialized list itself, not a copy.
    /// </summary>
    public List<PileObject> GetAllPilePrefabs()
    {
        return pilePrefabs;
    }

    /// <summary>
    /// Example: model id 3 is in the stone list and yields a StonePileInteractionSound, 16 yields a
    /// bag sound, and 7 falls through to DefaultInteractionSound. Each call creates a new sound
    /// object.
    /// </summary>
    public IPlayableInteractionSound GetInteractionSoundBasedOnPileModel(int modelId)
    {
        if (_pileModelsWithStoneId.Contains(modelId))
        {
            return new StonePileInteractionSound();
        }

        if (_pileModelsWithBagId.Contains(modelId))
        {
            return new BagPileInteractionSound();
        }

        return new DefaultInteractionSound();
    }

    /// <summary>
    /// The row's OnSaveRequested event calls the pile's SaveRequested so the pile can write its
    /// state into the row, and the pile keeps the row in SaveGameRow; both links are made before
    /// the row enters the PileObject table.
    /// </summary>
    public void RegisterPileToSaveSystem(PileObject pile)
    {
        PileObjectSaveGameRow pileSaveGameRow = new PileObjectSaveGameRow(pile, pile.PileType);
        pileSaveGameRow.OnSaveRequested += pile.SaveRequested;
        pile.SaveGameRow = pileSaveGameRow;
        StaticTagFinder.SaveGameSystem.AddRow(SaveObjectType.PileObject, pileSaveGameRow);
        Debug.LogFormat("[IODatabase] Added {0} PileObject with gameobject name = \"{1}\" to SaveGameTable.", pile.PileType, pile.gameObject.name);
    }

    /// <summary>
    /// Picks the prefab from the animal list by exact GameObject name; unlike InstantiatePile, it
    /// applies no saved scale and keeps Unity's default clone name.
    /// </summary>
    public PileObject InstantiateDeadAnimalPile(PileBaseData data, string name, Transform parent = null, bool needToRegister = true, PileType pileType = PileType.DeadAnimal)
    {
        PileObject prefab = GetDeadAnimalPilePrefabByName(name);
        PileObject instance = Instantiate(prefab, data.Position.ToVector3(), data.Rotation.ToQuaternion(), parent);
        instance.InitData(data, needToRegister, pileType);
        return instance;
    }

    /// <summary>
    /// Renaming to the prefab name drops the "(Clone)" suffix Unity adds, and InitData runs last so
    /// it sees the final transform and name.
    /// </summary>
    public PileObject InstantiatePile(PileBaseData data, Transform parent = null, bool needToRegister = true, PileType pileType = PileType.Default)
    {
        PileObject prefab = GetPilePrefabWithModelId(data.ModelId);
        PileObject instance = Instantiate(prefab, data.Position.ToVector3(), data.Rotation.ToQuaternion(), parent);
        instance.transform.localScale = data.Scale.ToVector3();
        instance.name = prefab.name;
        instance.InitData(data, needToRegister, pileType);
        return instance;
    }

    /// <summary>
    /// Only the interactive data goes into the SmallInteractiveObject table; no save event is
    /// hooked up here.
    /// </summary>
    public void RegisterBurnCorpseObjectToSaveSystem(BurnCorpseObject corpseObject)
    {
        InteractiveBaseDataSaveGameRow saveGameRow = new InteractiveBaseDataSaveGameRow(corpseObject.InteractiveData);
        StaticTagFinder.SaveGameSystem.AddRow(SaveObjectType.SmallInteractiveObject, saveGameRow);
        Debug.LogFormat("[IODatabase] Added burnCorpseObject with name = \"{0}\" to SaveGameTable.", corpseObject.gameObject.name);
    }

    /// <summary>
    /// A non-null prefab means the type is Aurochs, Hangman or another key of
    /// _corpseTypeWithIdModel, and Aurochs and Hangman are keys too, so the id lookup below cannot
    /// miss. Scale is stored as one whatever the prefab's own scale.
    /// </summary>
    public BurnCorpseObject InstantiateBurnCorpseObject(Vector3 position, Quaternion rotation, Transform parent, CorpseType corpseType, bool registerToSave)
    {
        BurnCorpseObject prefab = GetBurnCorpsePrefabBasedOnType(corpseType);
        if (prefab == null)
        {
            Debug.LogErrorFormat("[IODatabase] Can't find corpse prefab type of \"{0}\"", corpseType.ToString());
            return null;
        }

        BurnCorpseObject instance = Instantiate(prefab, position, rotation, parent);
        // ObjectID is the lowest id not yet used in the small interactive save table, so it is
        // taken before this object's own row is added by the registration below.
        instance.InteractiveData = new InteractiveBaseData()
        {
            Id = _corpseTypeWithIdModel[corpseType],
            Position = position.ToSiegeVector3(),
            Rotation = rotation.ToSiegeQuatenion(),
            Scale = Vector3.one.ToSiegeVector3(),
            ObjectID = GetFreeSmallInteractiveObjectIdBasedOnSaveTable()
        };
        if (registerToSave)
        {
            RegisterBurnCorpseObjectToSaveSystem(instance);
        }

        return instance;
    }

    /// <summary>
    /// The prefab is chosen by IsTrigger, and the instance name is later taken from that same
    /// prefab.
    /// </summary>
    public ExpeditionTrigger InstantiateTextEventTriggerOrInteractive(TextEventTriggerData data, Transform parent)
    {
        ExpeditionTrigger instance = Instantiate(
            data.IsTrigger ? TextEventTriggerPrefab : TextEventInteractivePrefab,
            data.Position.ToVector3(), data.Rotation.ToQuaternion(), parent);

        // Only objects placed in a district other than None and Castle are counted in the game
        // summary, and only when a GameSummaryManager exists; this runs for new objects and for
        // those restored by LoadTextEventTriggers alike.
        District district = StaticTagFinder.SplatMapManager.GetDistrictForPosition(data.Position.ToVector3());
            
        if (district != District.None && district != District.Castle && StaticTagFinder.GameSummaryManager != null)
        {
            StaticTagFinder.GameSummaryManager.AddScavengeTextEventTrigger(data.Id);
        }
            
        instance.transform.localScale = data.Scale.ToVector3();
        instance.name = data.IsTrigger ? TextEventTriggerPrefab.name : TextEventInteractivePrefab.name;
        instance.InitData(data);
        return instance;
    }

    /// <summary>
    /// In the editor the mod data list is searched directly; at runtime the dictionary filled by
    /// LoadModData is used. Both give null for an unknown id.
    /// </summary>
    public BuildingBaseData GetBuildingData(int id)
    {
        if (SiegeEditorMainController.IsEditor)
            return EditorSTF.ModData.BuildingsData.Find(x => x.Id == id);
        
        if (_interactiveObjectsBaseData.ContainsKey(id))
            return _interactiveObjectsBaseData[id];
        return null;
    }

    /// <summary>
    /// Follows the upgrade chain, using each building's UpgradeComponentData.NextBuildingId as the
    /// next start. Example: if 10 upgrades to 11 and 11 to 12 with no further upgrade, the result
    /// is [10, 11, 12]; if 12 pointed back to 10, the repeat would end the walk.
    /// </summary>
    public List<int> GetBuldingUpgradesIds(int startBuildingId, bool includeStartBuildingId = true)
    {
        List<int> output = new List<int>();
        if (includeStartBuildingId)
        {
            output.Add(startBuildingId);
        }

        // hasUpgrade starts false, so an id missing from the dictionary on the first pass ends the
        // loop after one iteration.
        bool hasUpgrade = false;
        do
        {
            if (_interactiveObjectsBaseData.ContainsKey(startBuildingId))
            {
                BuildingBaseData data = _interactiveObjectsBaseData[startBuildingId];
                UpgradeComponentData upgradeComponentData;
                hasUpgrade = data.HasUpgrade(out upgradeComponentData);

                if (hasUpgrade)
                {
                    startBuildingId = upgradeComponentData.NextBuildingId;
                    // The Contains check stops a cyclic chain; without it, a building that
                    // upgrades back into an earlier one would loop forever.
                    if (!output.Contains(startBuildingId))
                    {
                        output.Add(startBuildingId);
                    }
                    else
                        break;
                }
            }
        } while (hasUpgrade);

        return output;
    }

    /// <summary>
    /// List.Find returns null when no prefab has this name.
    /// </summary>
    private PileObject GetDeadAnimalPilePrefabByName(string name)
    {
        return pileAnimalPrefabs.Find(x => x.name == name);
    }

    /// <summary>
    /// Linear scan that returns the first prefab whose Data.ModelId matches; otherwise it logs a
    /// warning and returns null.
    /// </summary>
    private PileObject GetPilePrefabWithModelId(int id)
    {
        for (int i = 0; i < pilePrefabs.Count; i++)
        {
            if (pilePrefabs[i].Data.ModelId == id)
            {
                return pilePrefabs[i];
            }
        }

        Debug.LogWarning("Can't find pile with model id " + id);
        return null;
    }

    /// <summary>
    /// Example: CitizenSingle maps to model id 9, so the prefab comes from the SmallInteractives
    /// entry with Id 9, cast to BurnCorpseObject; the cast throws if that entry's prefab is of
    /// another type.
    /// </summary>
    private BurnCorpseObject GetBurnCorpsePrefabBasedOnType(CorpseType type)
    {
        if (type == CorpseType.AurochsProjectile)
            return AurochsProjectilePrefab;
        if (type == CorpseType.Hangman)
            return HangmanCorpsePrefab;

        int corpseObjectId;
        if (_corpseTypeWithIdModel.TryGetValue(type, out corpseObjectId))
        {
            for (int i = 0; i < SmallInteractives.Count; i++)
            {
                if (SmallInteractives[i].Id == corpseObjectId)
                    return (BurnCorpseObject)SmallInteractives[i].InteractivePrefab;
            }
        }

        return null;
    }

    /// <summary>
    /// Reverse lookup: 28 yields Hangman, and an id not in the map yields CorpseType.None.
    /// LoadSmallInteractiveObjects uses this to tell runtime-spawned corpses from unknown rows.
    /// </summary>
    public CorpseType GetCorpseTypeBasedOnModelId(int modelId)
    {
        foreach (KeyValuePair<CorpseType, int> pair in _corpseTypeWithIdModel)
        {
            if (pair.Value == modelId)
            {
                return pair.Key;
            }
        }

        return CorpseType.None;
    }

    /// <summary>
    /// Clearing first makes a second mod load replace the data instead of merging it; a duplicate
    /// Id within one mod makes Dictionary.Add throw.
    /// </summary>
    public void LoadModData(ModData data)
    {
        _interactiveObjectsBaseData.Clear();
        List<BuildingBaseData> list = data.BuildingsData;
        for (int i = 0; i < list.Count; i++)
        {
            _interactiveObjectsBaseData.Add(list[i].Id, list[i]);
        }
    }

    /// <summary>
    /// Builds editor speakers for every placed building and small interactive, with no layer filter
    /// and no init guard, and returns null in every case. Small interactives with no
    /// SmallInteractives entry are skipped.
    /// </summary>
    public GameObject InitInteractiveBuildingsEditorSpeakers(ModData data)
    {
        for (int i = 0; i < data.InteractivesModule.PlacedInteractivesData.Count; i++)
        {
            InteractiveBaseData objData = data.InteractivesModule.PlacedInteractivesData[i];
            InteractiveSpeaker speaker = EditorSTF.MainController.ObjectsEditorController.AddNewBuilding(GetBuildingData(objData.Id), false, objData);
                
            speaker.UpdatePostionByTransformEdit(objData.Position.ToVector3());
            speaker.UpdateRotationByTransformEdit(objData.Rotation.ToQuaternion());
            speaker.UpdateScaleByTransformEdit(objData.Scale.ToVector3());
        }
        
        for (int i = 0; i < data.InteractivesModule.PlacedSmallInteractivesData.Count; i++)
        {
            InteractiveBaseData objData = data.InteractivesModule.PlacedSmallInteractivesData[i];
            SmallInteractiveEditorObject obj = SmallInteractives.Find(x => x.Id == objData.Id);
            if (obj != null)
            {
                InteractiveSpeaker speaker = EditorSTF.MainController.ObjectsEditorController.AddNewSmallInteractive(objData, false);
                speaker.Init(objData);
                
                speaker.UpdatePostionByTransformEdit(objData.Position.ToVector3());
                speaker.UpdateRotationByTransformEdit(objData.Rotation.ToQuaternion());
                speaker.UpdateScaleByTransformEdit(objData.Scale.ToVector3());
            }
        }
        
        Debug.LogFormat("[{0}] Interactive Buildings Speaker's has been inited from mod data", GetType().Name);
        
        return null;
    }

    /// <summary>
    /// Runs once until SetInitFlagsToFalse. Both LoadBuildingObjects and
    /// LoadSmallInteractiveObjects call it, and only the first call does work. On a loaded game
    /// nothing is spawned from mod data because the save tables hold those objects, so the empty
    /// root is destroyed and null is returned.
    /// </summary>
    public GameObject InitInteractiveBuildings(ModData data, bool initEditorSpeakers = false, bool shouldBeSavedInGameTable = true)
    {
        if (_buildingsInitialized)
        {
            return null;
        }

        _buildingsInitialized = true;
        GameObject instance = new GameObject("Loaded interactivities");
        if (!StaticTagFinder.SaveGameSystem.IsItLoadedGame)
        {
            for (int i = 0; i < data.InteractivesModule.PlacedInteractivesData.Count; i++)
            {
                InteractiveBaseData objData = data.InteractivesModule.PlacedInteractivesData[i];
                // With initEditorSpeakers set, the layer filter is skipped and editor speakers are
                // created in place of real buildings.
                if (initEditorSpeakers)
                {
                    InteractiveSpeaker speaker = EditorSTF.MainController.ObjectsEditorController.AddNewBuilding(GetBuildingData(objData.Id), false, objData);
                    
                    speaker.UpdatePostionByTransformEdit(objData.Position.ToVector3());
                    speaker.UpdateRotationByTransformEdit(objData.Rotation.ToQuaternion());
                    speaker.UpdateScaleByTransformEdit(objData.Scale.ToVector3());
                }
                else if(LoadingManager.IsOnSelectedLayer(objData.LayerMask))
                {
                    // Buildings are spawned with components and UI and counted as built, and they
                    // are saved as shouldBeSavedInGameTable says; base data is set before the
                    // transform is applied.
                    Building building = SpawnBuildingWithId(objData.Id, true, true, true, shouldBeSavedInGameTable);
                    
                    if (PetsManager.IsPtakiOrSsaki && objData.Id == PetsManager.WoodpeckerId)
                    {
                        SetDemoTrebuchetObject(building);
                    }
                    
                    building.SetBaseInteractiveData(objData);
                    building.transform.position = objData.Position.ToVector3();
                    building.transform.rotation = objData.Rotation.ToQuaternion();
                    building.transform.localScale = objData.Scale.ToVector3();
                    building.transform.SetParent(instance.transform);
                    
                    // Start animals are spawned only on this new-game path; LoadBuildingObjects
                    // does not call this for restored buildings.
                    TryInitStartAnimalBuildingData(building);
                }
            }
           
            for (int i = 0; i < data.InteractivesModule.PlacedSmallInteractivesData.Count; i++)
            {
                InteractiveBaseData objData = data.InteractivesModule.PlacedSmallInteractivesData[i];
                SmallInteractiveEditorObject obj = SmallInteractives.Find(x => x.Id == objData.Id);
                if (obj != null)
                {
                    if (initEditorSpeakers)
                    {
                        InteractiveSpeaker speaker = EditorSTF.MainController.ObjectsEditorController.AddNewSmallInteractive(objData, false);
                        speaker.Init(objData);
                        
                        speaker.UpdatePostionByTransformEdit(objData.Position.ToVector3());
                        speaker.UpdateRotationByTransformEdit(objData.Rotation.ToQuaternion());
                        speaker.UpdateScaleByTransformEdit(objData.Scale.ToVector3());
                    }
                    else if(LoadingManager.IsOnSelectedLayer(objData.LayerMask))
                    {
                        // Registration and map mark setup come before the transform is applied;
                        // SetSpecialSmallInteractive gets a null row, so no saved values are
                        // copied into objData.
                        InteractiveObjectBase instanceObject = UnityEngine.Object.Instantiate(obj.InteractivePrefab);
                        instanceObject.InteractiveData = objData;
                        instanceObject.RegisterObject();

                        instanceObject.ChangeMapMarkActivity(objData.ShowMapMark);
                        instanceObject.RegisterMapMark();
                        
                        instanceObject.gameObject.transform.position = objData.Position.ToVector3();
                        instanceObject.gameObject.transform.localScale = objData.Scale.ToVector3();
                        instanceObject.gameObject.transform.rotation = objData.Rotation.ToQuaternion();
                        instanceObject.transform.SetParent(instance.transform);
                        SetSpecialSmallInteractive(instanceObject, objData, obj.ButtonIconPaths, null);
                    }
                }
            }
        }

        // The root is kept only when at least one object was parented to it.
        if (instance.transform.childCount == 0)
        {
            Destroy(instance);
            return null;
        }

        return instance;
    }

    /// <summary>
    /// Uses the first AnimalBuildingObject among the building's interactive objects, and does
    /// nothing when there is none.
    /// </summary>
    private void TryInitStartAnimalBuildingData(Building building)
    {
        AnimalBuildingObject animalBuildingObject = building.InteractiveObjects.Find(x => x is AnimalBuildingObject) as AnimalBuildingObject;
        if (animalBuildingObject != null)
        {
            animalBuildingObject.SpawnStartAnimals();
        }
    }

    /// <summary>
    /// Works only on the building's first interactive object: its front button, when it is a
    /// tooltip button, is disabled, given PetsManager's tooltip tag and has its listener hidden,
    /// and a RepairObject also hides its repair UI.
    /// </summary>
    private void SetDemoTrebuchetObject(Building building)
    {
        UiInteractionPanel interactionPanel = building.InteractiveObjects[0].GetInteractionPanel();
        UiInteractionItemTooltipButton button = interactionPanel.GetFrontButton() as UiInteractionItemTooltipButton;
        if (button != null)
        {
            button.SetButtonInteractable(false);
            button.InitTooltip(PetsManager.GetTooltipTag());
            button.UiInteractionTooltipButtonListener.gameObject.SetActive(false);
        }

        RepairObject repairObject = building.InteractiveObjects[0] as RepairObject;
        if (repairObject != null)
        {
            repairObject.HideRepairUiInDemo();
        }
    }
    
    /// <summary>
    /// Each object type is initialized only when the object and its data both have the matching
    /// pair of types, so any other pairing is ignored. When a save row is given, its button, model
    /// and map-mark values overwrite objData first, so the InitData calls see the restored state.
    /// </summary>
    public void SetSpecialSmallInteractive(InteractiveObjectBase interactiveObj, InteractiveBaseData objData, InteractiveButtonIconPaths iconPaths, 
        InteractiveBaseDataSaveGameRow row)
    {
        if (row != null)
        {
            objData.ShowButtonAtStart = row.ShowButtonAtStart;
            objData.ShowModelAtStart = row.ShowModelAtStart;
            objData.MapMarkIndex = row.MapMarkIndex;
        }

        BurnCorpseObject burnCorpseObject = interactiveObj as BurnCorpseObject;
        CorpsePileData corpsePileData = objData as CorpsePileData;

        DemolishObject demolishObject = interactiveObj as DemolishObject;
        DemolishBaseData demolishBaseData = objData as DemolishBaseData;

        BastionBoxData bastionBoxData = objData as BastionBoxData;
        BastionBox bastionBox = interactiveObj as BastionBox;

        VegetableData vegetableData = objData as VegetableData;
        VegetableObject vegetableObject = interactiveObj as VegetableObject;

        ScavengeSpawnerData scavengeSpawnerData = objData as ScavengeSpawnerData;
        ScavengeSpawner scavengeSpawner = interactiveObj as ScavengeSpawner;

        DestinationObjectData destinationObjectData = objData as DestinationObjectData;
        DestinationObject destinationObject = interactiveObj as DestinationObject;

        ChangeItemObjectData changeItemObjectData = objData as ChangeItemObjectData;
        ChangeItemObject changeItemObject = interactiveObj as ChangeItemObject;

        Hangman hangman = interactiveObj as Hangman;
        HangmanData hangmanData = objData as HangmanData;

        if (burnCorpseObject != null && corpsePileData != null)
        {
            burnCorpseObject.InitData(corpsePileData);
        }

        if (demolishObject != null && demolishBaseData != null)
        {
            demolishObject.SetDemolishData(demolishBaseData);
        }

        if (bastionBoxData != null && bastionBox != null)
        {
            bastionBox.InitData(bastionBoxData, iconPaths);
        }

        if (vegetableData != null && vegetableObject != null)
        {
            vegetableObject.InitData(vegetableData, iconPaths, row);
        }

        if (scavengeSpawnerData != null && scavengeSpawner != null)
        {
            scavengeSpawner.InitData(scavengeSpawnerData, iconPaths, row);
        }

        if (destinationObjectData != null && destinationObject != null)
        {
            destinationObject.InitData(destinationObjectData);
        }

        if (changeItemObject != null && changeItemObjectData != null)
        {
            changeItemObject.InitData(changeItemObjectData);
        }

        if (hangman != null && hangmanData != null)
        {
            hangman.InitData(hangmanData, row);
        }
    }

    /// <summary>
    /// Rows marked destroyed or lying on unselected layers are skipped. Each remaining trigger gets
    /// a fresh copy of the row's data with saved values restored, and the row and object are linked
    /// both ways so later saves reach the object.
    /// </summary>
    public void LoadTextEventTriggers(ISaveGameTable textEventTriggerTable)
    {
        GameObject instance = new GameObject("Loaded TextEventTriggers");
        foreach (ISaveGameRow saveGameRow in textEventTriggerTable.Rows)
        {
            TextEventTriggerSaveGameRow row = saveGameRow as TextEventTriggerSaveGameRow;
            if (!row.IsDestroyed && LoadingManager.IsOnSelectedLayer(row.TextEventTriggerData.LayerMask))
            {
                TextEventTriggerData tData = new TextEventTriggerData(row.TextEventTriggerData);
                tData.RestoreValues(row);

                ExpeditionTrigger triggerObj = InstantiateTextEventTriggerOrInteractive(tData, instance.transform);
                triggerObj.SaveGameRow = row;
                row.OnSaveRequested += triggerObj.SaveRequested;
            }
        }
        
        
    }

    /// <summary>
    /// In the editor the data comes from EditorSTF.ModData; at runtime the dictionary indexer
    /// throws KeyNotFoundException for an id that LoadModData did not supply.
    /// </summary>
    public Building SpawnBuildingWithId(int id, bool addComponents = true, bool initInteractionPanel = true, bool addToBuildingsBuilt = true,
        bool shouldBeSavedInGameTable = true)
    {
        if (SiegeEditorMainController.IsEditor)
        {
            BuildingBaseData buildData = EditorSTF.ModData.BuildingsData.Find(x => x.Id == id);
            return SpawnBuilding(buildData, addComponents, initInteractionPanel, addToBuildingsBuilt, shouldBeSavedInGameTable);
        }

        return SpawnBuilding(_interactiveObjectsBaseData[id], addComponents, initInteractionPanel, addToBuildingsBuilt, shouldBeSavedInGameTable);
    }

    /// <summary>
    /// Wraps the id and build time in a minimal WorkshopBuildingData, then calls Spawn with the
    /// optional cost list.
    /// </summary>
    public TemplateObject SpawnTemplateObject(int id, float buildTime, bool shouldBeSavedInGameTable = true, List<ItemInfo> buildingCost = null)
    {
        WorkshopBuildingData buildData = new WorkshopBuildingData()
        {
            BuildTime = buildTime,
            Id = id
        };

        TemplateObject objectToBuild = SpawnTemplateObject(buildData, shouldBeSavedInGameTable);
        objectToBuild.Spawn(buildingCost);
        return objectToBuild;
    }

    /// <summary>
    /// The building is spawned without components and not counted as built, so SpawnBuilding adds
    /// no end-game note for it.
    /// </summary>
    public TemplateObject SpawnTemplateObject(WorkshopBuildingData buildData, bool shouldBeSavedInGameTable = true)
    {
        Debug.Log("SpawnTemplateObject: " + buildData.Id);

        Building building = SpawnBuildingWithId(buildData.Id, false, true, false, shouldBeSavedInGameTable);

        TemplateObject templateObject = building.gameObject.AddComponent<TemplateObject>();
        templateObject.BuildingCollider = building.BuildingModel.BuildingCollider;

        // Collision setup and load-balancer registration happen only for saved templates;
        // templates restored by LoadBuildingObjects pass false.
        if (shouldBeSavedInGameTable)
        {
            templateObject.BuildingCollider.SetCollisionOnStartAndAddToLoadBalancer();
        }

        // The name is read from the runtime dictionary, so this path expects LoadModData to have
        // run for this id.
        templateObject.InitData(buildData, building);
        templateObject.gameObject.name = string.Format("{0} - template", _interactiveObjectsBaseData[buildData.Id].Name);
        // Building id 1 takes the fireplace audio source; every other id takes the common template
        // audio source.
        if (buildData.Id == 1)
        {
            templateObject.SetAudioSource(TemplateFireplaceBuildingAudioSourcePrefab);
        }
        else
        {
            templateObject.SetAudioSource(TemplateObjectAudioSourcePrefab);
        }
        
        building.BuildingModel.BuildingCollider.gameObject.SetActive(true);
        building.AttachedTemplateObject = templateObject;

        // The highlighter goes on the building's GameObject and gathers its renderers, and the
        // collider is pointed back at the template before its highlight colors are set.
        templateObject.Highlighter = building.gameObject.AddComponent<HighlightingSystem.Highlighter>();
        templateObject.Highlighter.UpdateObjectRenderers();
        templateObject.BuildingCollider.TemplateObject = templateObject;
        templateObject.BuildingCollider.SetHighlighterColors(true);
        
        return templateObject;
    }

    /// <summary>
    /// Matches data.Id against SmallInteractives and returns null when none matches. Only the
    /// prefab is instantiated: no data, registration or transform is applied here.
    /// </summary>
    public InteractiveObjectBase SpawnSmallInteractive(ObjectBaseData data)
    {
        SmallInteractiveEditorObject obj = SmallInteractives.Find(x => x.Id == data.Id);
        if (obj != null)
        {
            InteractiveObjectBase instance = Instantiate(obj.InteractivePrefab);
            instance.name = obj.InteractivePrefab.name;
            return instance;
        }

        return null;
    }

    public Building SpawnBuilding(BuildingBaseData buildingData, bool addComponents = true, bool initInteractionPanel = true,
        bool addToBuildingsBuilt = true, bool shouldBeSavedInGameTable = true)
    {
        if (UiManager.Instance != null && shouldBeSavedInGameTable && addToBuildingsBuilt && buildingData.AddGameSummaryNoteAfterBuild 
            && !StaticTagFinder.TodoManager.BuildingsBuilt.Contains(buildingData.Id))
        {
            EndGameNoteData noteData = new EndGameNoteData()
            {
                ImageName = buildingData.SummaryImageName,
                TextTag = buildingData.SummaryText
            };
            UiManager.Instance.UiEndGame.AddEndGameNote(noteData);
        }

        GameObject instance = new GameObject();
        // The instance id suffix keeps several buildings of one type apart by name.
        instance.name = buildingData.Name + " " + instance.GetInstanceID();
        Building b = instance.AddComponent<Building>();
        b.BuildingId = buildingData.Id;
        b.BuildingTime = buildingData.BuildingTime;
        b.ModelPath = buildingData.ModelPath;
        // Both initialization calls read the id, build time and model path set just above, and the
        // model is built before it is registered.
        b.InitBuildingModel(addComponents, initInteractionPanel, addToBuildingsBuilt);
        b.RegisterAndInitBuildingModel();

        // Rows are created only in play mode, so spawning outside play mode never touches the save
        // system.
        if (shouldBeSavedInGameTable && Application.isPlaying)
        {
            BuildingObjectSaveGameRow row = new BuildingObjectSaveGameRow(b);
            b.RequestSave(row);
            StaticTagFinder.SaveGameSystem.AddRow(SaveObjectType.BuildingObject, row);
        }

        return b;
    }

    /// <summary>
    /// The first model whose Path equals modelPath is instantiated and gets its workshop icon; an
    /// unknown path logs an error and returns null.
    /// </summary>
    public BuildingModel GetBuildingModelInstance(string modelPath, Transform parent, string workshopIconPath ="")
    {
        for (int i = 0; i < BuildingModels.Count; i++)
        {
            if (BuildingModels[i].Path.Equals(modelPath))
            {
                BuildingModel model = Instantiate(BuildingModels[i], parent);
                model.WorkshopIcon = GetIconForPath(model.IconPath);
                return model;
            }
        }

        Debug.LogErrorFormat("Can't find model: {0}", modelPath);
        return null;
    }

    /// <summary>
    /// Empty or unknown paths return NoIconSprite, or null when returnNullIfNotFound is set.
    /// </summary>
    public Sprite GetIconForPath(string iconPath, bool returnNullIfNotFound = false)
    {
        if (string.IsNullOrEmpty(iconPath))
        {
            return returnNullIfNotFound ? null : NoIconSprite;
        }
        
        TryInitIconsDict();
        if (_iconPaths.ContainsKey(iconPath))
        {
            return _iconPaths[iconPath].Icon;
        }

        return returnNullIfNotFound ? null : NoIconSprite;
    }

    public TextEventButtonData GetTextEventButtonImageData(TextEventButtonType type)
    {
        return TextEventButtonImages.Find(x => x.TextEventButtonType == type);
    }

    /// <summary>
    /// Random.Range with ints excludes its upper bound, so every entry can be picked; an empty
    /// texture dictionary makes ElementAt throw.
    /// </summary>
    public string GetRandomTexturePath()
    {
        TryInitTexturesDict();
        KeyValuePair<string, TexturePath> result = _texturePaths.ElementAt(UnityEngine.Random.Range(0, _texturePaths.Count));
        return result.Value.Path;
    }

    /// <summary>
    /// Empty or unknown paths fall back to NoTextureFound.
    /// </summary>
    public Texture GetTextureForPath(string texturePath)
    {
        if (string.IsNullOrEmpty(texturePath))
        {
            return NoTextureFound;
        }
        
        TryInitTexturesDict();
        if (_texturePaths.ContainsKey(texturePath))
        {
            return _texturePaths[texturePath].Texture;
        }

        return NoTextureFound;
    }

    /// <summary>
    /// Unlike GetBuildingModelInstance, a missing model logs only a warning and returns
    /// NoIconSprite.
    /// </summary>
    public Sprite GetModelIconForPath(string modelPath)
    {
        for (int i = 0; i < BuildingModels.Count; i++)
        {
            if (BuildingModels[i].Path == modelPath)
            {
                return GetIconForPath(BuildingModels[i].IconPath);
            }
        }

        Debug.LogWarning("Can't find icon for building: " + modelPath);
        return NoIconSprite;
    }

    /// <summary>
    /// Unlike InstantiateEnviPrefab, an unknown name throws KeyNotFoundException instead of
    /// returning null.
    /// </summary>
    public EnviLoader GetEnviPrefabWithName(string name)
    {
        TryInitEnviPrefabsDict();
        return _enviPrefabs[name];
    }

    /// <summary>
    /// Scans ProjectIcons directly instead of the icon dictionary, so icons added by AddIconPath
    /// are found here at once.
    /// </summary>
    public string GetHighlightedIconPath(string defaultPath)
    {
        string highlightedPath = string.Format("{0}{1}", defaultPath, IconHighlightedSuffix);

        for (int i = 0; i < ProjectIcons.Count; i++)
        {
            if (ProjectIcons[i].Path == highlightedPath)
            {
                return highlightedPath;
            }
        }

        return defaultPath;
    }

    /// <summary>
    /// Example: for "X" it tries "X_Pressed", then "X_Highlighted", and otherwise returns "X".
    /// </summary>
    public string GetPressedIconPath(string defaultPath)
    {
        string pressedPath = string.Format("{0}{1}", defaultPath, IconPressedSuffix);

        for (int i = 0; i < ProjectIcons.Count; i++)
        {
            if (ProjectIcons[i].Path == pressedPath)
            {
                return pressedPath;
            }
        }

        return GetHighlightedIconPath(defaultPath);
    }

    /// <summary>
    /// Keys are prefab asset names; a second prefab with the same name makes Dictionary.Add throw.
    /// </summary>
    private void TryInitEnviPrefabsDict()
    {
        if (!_enviPrefabDictInitialized)
        {
            _enviPrefabs.Clear();
            for (int i = 0; i < EnviPrefabs.Count; i++)
            {
                EnviLoader prefab = EnviPrefabs[i];
                if (prefab != null)
                {
                    _enviPrefabs.Add(prefab.name, prefab);
                }
            }

            _enviPrefabDictInitialized = true;
        }
    }

    /// <summary>
    /// Also rebuilds when the dictionary is empty, so a lookup made before ProjectIcons was filled
    /// is retried on the next call. For duplicate paths the first icon is kept.
    /// </summary>
    private void TryInitIconsDict()
    {
        
        if (!_iconsDictInitialized || _iconPaths.Count == 0)
        {
            _iconPaths.Clear();
            
            for (int i = 0; i < ProjectIcons.Count; i++)
            {
                IconPath iconPath = ProjectIcons[i];
                if (!_iconPaths.ContainsKey(iconPath.Path))
                {
                    _iconPaths.Add(iconPath.Path, iconPath);
                }
            }

            _iconsDictInitialized = true;
        }
    }

    /// <summary>
    /// Unlike icons, a duplicate texture path throws here, and an empty result is not rebuilt until
    /// the flag is cleared.
    /// </summary>
    private void TryInitTexturesDict()
    {
        if (!_texturesDictInitialized)
        {
            _texturePaths.Clear();
            for (int i = 0; i < ProjectTextures.Count; i++)
            {
                _texturePaths.Add(ProjectTextures[i].Path, ProjectTextures[i]);
            }

            _texturesDictInitialized = true;
        }
    }

    /// <summary>
    /// Clears every lazy flag, the building one included, so the lookups are rebuilt on next use
    /// and InitInteractiveBuildings can spawn again.
    /// </summary>
    public void SetInitFlagsToFalse()
    {
        _texturesDictInitialized = false;
        _iconsDictInitialized = false;
        _enviPrefabDictInitialized = false;
        _buildingsInitialized = false;
    }

    /// <summary>
    /// Returns the lowest ObjectID not used by any row in the small interactive table. Example:
    /// rows holding 0, 1 and 3 give 2. If every value from 0 to 32767 is taken, it throws.
    /// </summary>
    public int GetFreeSmallInteractiveObjectIdBasedOnSaveTable()
    {
        ISaveGameTable saveGameTable = StaticTagFinder.SaveGameSystem.GetSaveGameTableOfType(SaveObjectType.SmallInteractiveObject);
        List<InteractiveBaseDataSaveGameRow> smallInteractiveObjectRows = saveGameTable.Rows.Cast<InteractiveBaseDataSaveGameRow>().ToList();

        int newId = 0;

        do
        {
            if (smallInteractiveObjectRows.Exists(x=> x.ObjectID == newId))
            {
                newId++;
            }
            else
            {
                return newId;
            }

        } while (newId <= Int16.MaxValue);

        throw new StackOverflowException("[IODatabase] Error while generating new ID for small interactive. Is count of interactives greater than 32767?");
    }

    /// <summary>
    /// Calls InitInteractiveBuildings first; on a loaded game that spawns nothing, and the
    /// buildings come from the save table below.
    /// </summary>
    public void LoadBuildingObjects(ISaveGameTable buildingSaveTable)
    {
        InitInteractiveBuildings(StaticTagFinder.LoadingManager.CurrentModData, false, true);

        if (StaticTagFinder.SaveGameSystem.IsItLoadedGame)
        {
            GameObject parent = new GameObject("Loaded Buildings");
            
            foreach (ISaveGameRow row in buildingSaveTable.Rows)
            {
                BuildingObjectSaveGameRow bRow = row as BuildingObjectSaveGameRow;
                // Rows without a TemplateObject are rebuilt as buildings; rows with one are
                // rebuilt as templates in the else branch.
                if (bRow.TemplateObject == null)
                {

                    // Spawned without counting as built and without a new save row, because the
                    // existing row is reattached with RequestSave below.
                    Building building = SpawnBuildingWithId(bRow.Id, true, true, false, false);
                    InteractiveBaseData buildInteractiveData = new InteractiveBaseData(bRow.InteractiveBaseData);
                    // The row stores whether a node hides buttons and model, so the start flags
                    // take the negated values.
                    buildInteractiveData.ShowButtonAtStart = !bRow.AreButtonsHiddenByNode;
                    buildInteractiveData.ShowModelAtStart = !bRow.IsModelHiddenByNode;

                    if (PetsManager.IsPtakiOrSsaki && buildInteractiveData.Id == PetsManager.WoodpeckerId)
                    {
                        SetDemoTrebuchetObject(building);
                    }

                    building.SetBaseInteractiveData(buildInteractiveData);

                    building.RestorePosRotScale();
                    building.transform.SetParent(parent.transform);

                    // Each saved component row restores the building's first interactive object of
                    // the matching type. The dismantle check stands apart from the else-if chain,
                    // so each row is tested against it as well as against the chain.
                    foreach (SaveGameRow obj in bRow.InteractiveObjects)
                    {
                        if (obj is DismantleObjectSaveGameRow)
                        {
                            DismantleObject dismantleObject = building.InteractiveObjects.First(x => x is DismantleObject) as DismantleObject;
                            dismantleObject.RestoreValues(obj as DismantleObjectSaveGameRow);
                        }

                        if (obj is CraftingObjectSaveGameRow)
                        {
                            CraftingObject craftingObject = building.InteractiveObjects.First(x => x is CraftingObject) as CraftingObject;
                            craftingObject.RestoreValues(obj as CraftingObjectSaveGameRow);
                        }
                        else if (obj is AnimalBuildingObjectSaveGameRow)
                        {
                            AnimalBuildingObject animalBuilding = building.InteractiveObjects.First(x => x is AnimalBuildingObject) as AnimalBuildingObject;
                            animalBuilding.RestoreValues(obj as AnimalBuildingObjectSaveGameRow);
                        }
                        else if (obj is PassiveCraftingObjectSaveGameRow)
                        {
                            PassiveCraftingObject passiveCraftingObject = building.InteractiveObjects.First(x => x is PassiveCraftingObject) as PassiveCraftingObject;
                            passiveCraftingObject.RestoreValues(obj as PassiveCraftingObjectSaveGameRow);
                        }
                        else if (obj is DormitoryObjectSaveGameRow)
                        {
                            DormitoryObject dormitoryObject = building.InteractiveObjects.First(x => x is DormitoryObject) as DormitoryObject;
                            dormitoryObject.RestoreValues(obj as DormitoryObjectSaveGameRow);
                        }
                        else if (obj is RummageObjectSaveGameRow)
                        {
                            RummageObject rummageObject = building.InteractiveObjects.First(x => x is RummageObject) as RummageObject;
                            rummageObject.RestoreValues(obj as RummageObjectSaveGameRow);
                        }
                        else if (obj is RepairComponentDataSaveGameRow)
                        {
                            RepairObject repairObject = building.InteractiveObjects.First(x => x is RepairObject) as RepairObject;
                            repairObject.RestoreValues(obj as RepairComponentDataSaveGameRow);
                        }
                        else if (obj is RatTrapComponentDataSaveGameRow)
                        {
                            RatTrapObject ratTrapObject = building.InteractiveObjects.First(x => x is RatTrapObject) as RatTrapObject;
                            ratTrapObject.RestoreValues(obj as RatTrapComponentDataSaveGameRow);
                        }
                        else if (obj is TrebuchetObjectSaveGameRow)
                        {
                            TrebuchetObject trebuchetObject = building.InteractiveObjects.First(x => x is TrebuchetObject) as TrebuchetObject;
                            trebuchetObject.RestoreValues(obj as TrebuchetObjectSaveGameRow);
                        }
                        else if (obj is WaterObjectSaveGameRow)
                        {
                            WaterObject waterObject = building.InteractiveObjects.First(x => x is WaterObject) as WaterObject;
                            waterObject.RestoreValues(obj as WaterObjectSaveGameRow);
                        }
                    }

                    if (building != null)
                    {
                        building.TriggerPostLoadingAction();
                    }

                    // Reattaching the existing row keeps the building saved under its original
                    // entry instead of adding a new one.
                    building.RequestSave(bRow);

                    Debug.LogFormat("Restored values for Building with id#{0} from savetable.", building.BuildingId);
                }
                else
                {
                    // Templates are spawned without a save row, take their restored values and the
                    // existing row, then have their audio stopped and SetHighlighterColors called
                    // with false.
                    TemplateObject templateObject = SpawnTemplateObject(bRow.TemplateObject.Id, bRow.TemplateObject.BuildTime, false);
                    templateObject.RestoreValues(bRow.TemplateObject);
                    templateObject.Building.RequestSave(bRow);
                    templateObject.AudioSource.Stop();
                    templateObject.BuildingCollider.SetHighlighterColors(false);
                    
                    Debug.LogFormat("Restored values for Building with id#{0} from savetable.", templateObject.Building.BuildingId);
                }
            }
        }
    }

    /// <summary>
    /// Indices 0 to 4 return the first object of that layer's list; any other index returns null.
    /// </summary>
    public GameObject GetEnviroLayerGameObject(int layerIndex)
    {
        switch (layerIndex)
        {
            case 0:
                return Layer0Objects[0];
            case 1:
                return Layer1Objects[0];
            case 2:
                return Layer2Objects[0];
            case 3:
                return Layer3Objects[0];
            case 4:
                return Layer4Objects[0];
        }

        return null;
    }

    /// <summary>
    /// Example: layer index 3 becomes mask 8, which selects only Layer3Objects.
    /// </summary>
    public List<GameObject> InitEnviroObjectsForLayerIndex(int layerIndex)
    {
        return InitEnviroObjectsForLayerMask(1 << layerIndex);
    }

    /// <summary>
    /// Expects NationsData to hold an entry for the nation; each of its scene objects is
    /// instantiated with no parent.
    /// </summary>
    public List<GameObject> InitEnviroObjectsForNation(NationType nation)
    {
        List<GameObject> objects = NationsData.Find(x => x.NationType == nation).SceneObjects;
        List<GameObject> outList = new List<GameObject>();
        for (int i = 0; i < objects.Count; i++)
        {
            outList.Add(Instantiate(objects[i]));
        }

        return outList;
    }

    /// <summary>
    /// Each of bits 0 to 4 selects one layer list, and the lists are instantiated in bit order.
    /// Example: mask 5 (binary 101) instantiates Layer0Objects, then Layer2Objects. Higher bits are
    /// ignored.
    /// </summary>
    public List<GameObject> InitEnviroObjectsForLayerMask(int layerMask)
    {
        List<GameObject> outList = new List<GameObject>();

        if ((layerMask & 1) != 0)
        {
            for (int i = 0; i < Layer0Objects.Count; i++)
            {
                outList.Add(Instantiate(Layer0Objects[i]));
            }
        }
        
        if ((layerMask & 2) != 0)
        {
            for (int i = 0; i < Layer1Objects.Count; i++)
            {
                outList.Add(Instantiate(Layer1Objects[i]));
            }
        }
        
        if ((layerMask & 4) != 0)
        {
            for (int i = 0; i < Layer2Objects.Count; i++)
            {
                outList.Add(Instantiate(Layer2Objects[i]));
            }
        }
        
        if ((layerMask & 8) != 0)
        {
            for (int i = 0; i < Layer3Objects.Count; i++)
            {
                outList.Add(Instantiate(Layer3Objects[i]));
            }
        }
        
        if ((layerMask & 16) != 0)
        {
            for (int i = 0; i < Layer4Objects.Count; i++)
            {
                outList.Add(Instantiate(Layer4Objects[i]));
            }
        }

        return outList;
    }

    /// <summary>
    /// Makes the same InitInteractiveBuildings call as LoadBuildingObjects; whichever loader runs
    /// first does the mod-data pass.
    /// </summary>
    public void LoadSmallInteractiveObjects(ISaveGameTable interactiveObjectsTable)
    {
        ModData data = StaticTagFinder.LoadingManager.CurrentModData;
        InitInteractiveBuildings(data, false, true);

        if (StaticTagFinder.SaveGameSystem.IsItLoadedGame)
        {
            GameObject parent = new GameObject("Loaded SmallInteractivities");
            CorpseType type = CorpseType.None;
            foreach (ISaveGameRow saveGameRow in interactiveObjectsTable.Rows)
            {
                InteractiveBaseDataSaveGameRow smallInteractiveRow = saveGameRow as InteractiveBaseDataSaveGameRow;
                if (!smallInteractiveRow.IsDestroyed && LoadingManager.IsOnSelectedLayer(smallInteractiveRow.LayerMask))
                {
                    // Rows are matched to placed mod data by ObjectID. On a miss, a row whose
                    // model id maps to a corpse type is treated as a runtime-spawned corpse, and
                    // its data is rebuilt from the row.
                    InteractiveBaseData objData = data.InteractivesModule.PlacedSmallInteractivesData.Find(x => x.ObjectID == smallInteractiveRow.ObjectID);
                    if (objData == null)
                    {
                        type = GetCorpseTypeBasedOnModelId(smallInteractiveRow.ObjectBaseData.Id);
                        if (type != CorpseType.None)
                        {
                            objData = new InteractiveBaseData(smallInteractiveRow);
                        }
                    }

                    if (objData != null)
                    {
                        SmallInteractiveEditorObject obj = SmallInteractives.Find(x => x.Id == objData.Id);
                        // Aurochs projectile and hangman corpses are not found in
                        // SmallInteractives, so their prefab comes from the dedicated ToLoad
                        // objects.
                        if (obj == null)
                        {
                            if (type == CorpseType.AurochsProjectile)
                            {
                                obj = AurochsProjectileToLoadObject;
                            }
                            else if (type == CorpseType.Hangman)
                            {
                                obj = HangmanCorpseToLoadObject;
                            }
                        }

                        if (obj != null)
                        {
                            InteractiveObjectBase instanceObject = Instantiate(obj.InteractivePrefab);
                            // Row values are copied into objData before it is assigned; for placed
                            // objects that is the mod data entry itself, since Find returns the
                            // stored reference.
                            SetSpecialSmallInteractive(instanceObject, objData, obj.ButtonIconPaths, smallInteractiveRow);
                            instanceObject.InteractiveData = objData;
                            instanceObject.RegisterObject();
                            instanceObject.ChangeMapMarkActivity(objData.ShowMapMark);
                            instanceObject.RegisterMapMark();
                            instanceObject.SetActivityFromRow(smallInteractiveRow);
                            instanceObject.gameObject.transform.position = objData.Position.ToVector3();
                            instanceObject.gameObject.transform.localScale = objData.Scale.ToVector3();
                            instanceObject.gameObject.transform.rotation = objData.Rotation.ToQuaternion();
                            instanceObject.transform.SetParent(parent.transform);
                            // Hooking the data's SaveRequested to the row lets later saves write
                            // this object's data back into the same row.
                            smallInteractiveRow.OnSaveRequested += instanceObject.InteractiveData.SaveRequested;
                        }
                        else
                        {
                            Debug.LogErrorFormat("Prefab with id {0} is not exist in database. SmallInteractiveObject with id {1} will skipped",
                                objData.Id, smallInteractiveRow.ObjectID);
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat("SmallInteractive with id {0} is not exist in PlacedSmallInteractivesData nor in Corpse objects and will skipped",
                            smallInteractiveRow.ObjectID);
                    }
                }
                else
                {
                    Debug.LogFormat("SmallInteractive object with id {0} has been destroyed earlier and will not spawned", smallInteractiveRow.ObjectID);
                }
            }
        }
    }
}
