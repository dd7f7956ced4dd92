/*
 * Builds the editor's scene from ModData and keeps a registry of the "speaker" components attached
 * to every placed object. Init creates one root holder GameObject per category and spawns piles,
 * enemies, waypoints, search points, characters, NPCs and text events, attaching a speaker to each
 * through the Add/Init helpers. The AddNew methods do the same for objects placed later and append
 * their data to EditorSTF.ModData, some only when asked to. Each speaker is kept in the flat list
 * and in ObjectspeakersDict under its SpeakerType; piles, buildings, small interactives and text
 * events are also kept in InteractivesObjectSpeakersDict under a palette category. Remove methods
 * undo those registrations, destroy the object and drop its data from ModData. Holder fields are
 * set only by Init, so AddNew methods that parent to a holder expect Init to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class ObjectsEditorController : MonoBehaviour
{
    /// <summary>
    /// Hidden from the inspector because Init assigns each holder to a freshly created root
    /// GameObject rather than to a scene reference.
    /// </summary>
    [HideInInspector]
    public Transform PilesHolder;
    [HideInInspector]
    public Transform EnemiesHolder;
    [HideInInspector]
    public Transform WaypointsHolder;
    [HideInInspector]
    public Transform SearchPointsHolder;
    [HideInInspector]
    public Transform CharactersHolder;
    [HideInInspector]
    public Transform NPCsHolder;
    [HideInInspector]
    public Transform TextEventsHolder;
    
    public EditorMoveBuildingController MoveBuildingController;
    public UiPileEditorButton UiDefaultEditorButton;
    public List<ExpeditionTrigger> Triggers;
    /// <summary>
    /// Flat list of every registered speaker of any type. GetAllObjectSpeakers hands out this same
    /// list, so edits by a caller change the registry itself.
    /// </summary>
    private List<ObjectSpeaker> _objectSpeakers;
    /// <summary>
    /// One list per SpeakerType. The constructor fills every key, so the indexers below find a list
    /// for each type they use instead of throwing KeyNotFoundException.
    /// </summary>
    public Dictionary<SpeakerType, List<ObjectSpeaker>> ObjectspeakersDict;
    /// <summary>
    /// One list per palette category. It is filled only for piles, interactive buildings, small
    /// interactives, vegetables and text events; enemies, waypoints, search points, characters and
    /// NPCs never appear here.
    /// </summary>
    public Dictionary<SmallInteractivePaletteType, List<ObjectSpeaker>> InteractivesObjectSpeakersDict;

    /// <summary>
    /// Reads the flag from the main editor controller on every access, so it always matches the
    /// current remove mode and holds no copy of its own.
    /// </summary>
    private bool _isRemoveModeOn
    {
        get { return EditorSTF.MainController.IsRemovingModeOn; }
    }

    /// <summary>
    /// GetKeyDown and GetKeyUp each fire only in the frame of the transition. Pressing Left Shift
    /// shows previews for the selected piles once, and releasing it hides them all once.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            PilesPreviewSetActive(true);
        }
        else if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            PilesPreviewSetActive(false);
        }
    }

    /// <summary>
    /// Allocates the registries when the component instance is created, so they exist before Init
    /// or any Add method runs. Any SpeakerType or palette category used as a key later must be
    /// listed here, or the dictionary indexer throws.
    /// </summary>
    public ObjectsEditorController()
    {
        _objectSpeakers = new List<ObjectSpeaker>();

        ObjectspeakersDict = new Dictionary<SpeakerType, List<ObjectSpeaker>>
        {
            {SpeakerType.Building, new List<ObjectSpeaker>()},
            {SpeakerType.Pile, new List<ObjectSpeaker>()},
            {SpeakerType.Vegetable, new List<ObjectSpeaker>()},
            {SpeakerType.Enemy, new List<ObjectSpeaker>()},
            {SpeakerType.Waypoint, new List<ObjectSpeaker>()},
            {SpeakerType.Envi, new List<ObjectSpeaker>()},
            {SpeakerType.InteractiveBuilding, new List<ObjectSpeaker>()},
            {SpeakerType.SmallInteractive, new List<ObjectSpeaker>()},
            {SpeakerType.SearchPoint, new List<ObjectSpeaker>()},
            {SpeakerType.Character, new List<ObjectSpeaker>()},
            {SpeakerType.NPC, new List<ObjectSpeaker>()},
            {SpeakerType.TextEvent, new List<ObjectSpeaker>()},

        };
        
        InteractivesObjectSpeakersDict = new Dictionary<SmallInteractivePaletteType, List<ObjectSpeaker>>
        {
            {SmallInteractivePaletteType.Piles, new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.Hideouts, new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.Lightsource, new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.Buildings, new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.CastleInteractives, new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.TextEvents , new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.TextEventTriggers , new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.Obstacles , new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.Bastion , new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.Vegetables , new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.Map , new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.CastleHide , new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.ItemChange , new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.CrowSpawner , new List<ObjectSpeaker>()},
            {SmallInteractivePaletteType.Corpse , new List<ObjectSpeaker>()},

        };
    }
    
    /// <summary>
    /// Each typed getter casts one registry list. Cast throws InvalidCastException if that list
    /// holds a speaker of another class, and ToList returns a new list, so sorting or editing the
    /// result leaves the registry untouched.
    /// </summary>
    public List<PileObjectSpeaker> GetPileSpeakers()
    {
        return ObjectspeakersDict[SpeakerType.Pile].Cast<PileObjectSpeaker>().ToList();
    }
    
    public List<InteractiveSpeaker> GetVegetableSpeakers()
    {
        return ObjectspeakersDict[SpeakerType.Vegetable].Cast<InteractiveSpeaker>().ToList();
    }

    public List<EnemyObjectSpeaker> GetEnemySpeakers()
    {
        return ObjectspeakersDict[SpeakerType.Enemy].Cast<EnemyObjectSpeaker>().ToList();
    }

    public List<WaypointSpeaker> GetWaypointSpeakers()
    {
        return ObjectspeakersDict[SpeakerType.Waypoint].Cast<WaypointSpeaker>().ToList();
    }

    public List<CharacterSpeaker> GetCharacterSpeakers()
    {
        return ObjectspeakersDict[SpeakerType.Character].Cast<CharacterSpeaker>().ToList();
    }
    
    public List<CharacterSpeaker> GetNPCSpeakers()
    {
        return ObjectspeakersDict[SpeakerType.NPC].Cast<CharacterSpeaker>().ToList();
    }

    public List<InteractiveSpeaker> GetBuildingInteractiveSpeakers()
    {
        return ObjectspeakersDict[SpeakerType.InteractiveBuilding].Cast<InteractiveSpeaker>().ToList();
    }
    
    public List<InteractiveSpeaker> GetSmallInteractivesSpeakers()
    {
        return ObjectspeakersDict[SpeakerType.SmallInteractive].Cast<InteractiveSpeaker>().ToList();
    }
    
    /// <summary>
    /// Reads from the palette registry rather than the TextEvent list. The new list holds the
    /// trigger entries first and the plain text events after them.
    /// </summary>
    public List<TextEventSpeaker> GetTextEventSpeakers()
    {
        var textEventTriggers = InteractivesObjectSpeakersDict[SmallInteractivePaletteType.TextEventTriggers].Cast<TextEventSpeaker>().ToList();
        var textEvents = InteractivesObjectSpeakersDict[SmallInteractivePaletteType.TextEvents].Cast<TextEventSpeaker>().ToList();
        textEventTriggers.AddRange(textEvents);
        return textEventTriggers;
    }
    
    /// <summary>
    /// Returns the live registry list, not a copy.
    /// </summary>
    public List<ObjectSpeaker> GetAllObjectSpeakers()
    {
        return _objectSpeakers;
    }

    /// <summary>
    /// Find returns the first speaker whose Data.Id matches. When there is none, it logs a warning
    /// and returns null, so callers must check the result.
    /// </summary>
    public CharacterSpeaker GetCharacterSpeaker(uint id)
    {
        var characters = GetCharacterSpeakers();
        var result = characters.Find(x => x.Data.Id == id);
        if (result != null) return result;
        Debug.LogWarning("Can't find character speaker with id: " + id);
        return null;
    }

    /// <summary>
    /// Linear search of a fresh copy of the waypoint list. It returns the first id match, or null
    /// after a warning.
    /// </summary>
    public WaypointSpeaker GetWaypointObjectSpeaker(int id)
    {
        var waypoints = GetWaypointSpeakers();
        for (var i = 0; i < waypoints.Count; i++)
        {
            if (waypoints[i].WaypointBaseData.Id == id) return waypoints[i];
        }
        Debug.LogWarning("Can't find waypoint speaker with id: " + id);
        return null;
    }

    /// <summary>
    /// Scans the flat list and considers only entries that are PileObjectSpeaker instances. It
    /// gives the same answer as GetPileSpeaker as long as both registries hold the same piles.
    /// </summary>
    public PileObjectSpeaker GetPileObjectSpeakerWithId(int id)
    {
        for (int i = 0; i < _objectSpeakers.Count; i++)
        {
            if (_objectSpeakers[i] is PileObjectSpeaker)
            {
                var speaker = (PileObjectSpeaker)_objectSpeakers[i];
                {
                    if (speaker.PileBaseData.Id == id) return speaker;
                }
            }
        }
        Debug.LogWarning("Can't find pile object speaker with id: " + id);
        return null;
    }

    public PileObjectSpeaker GetPileSpeaker(int id)
    {
        var piles = ObjectspeakersDict[SpeakerType.Pile].Cast<PileObjectSpeaker>().ToList();
        for (int i = 0; i < piles.Count; i++)
        {
            if (piles[i].PileBaseData.Id == id) return piles[i];
        }
        Debug.LogWarning("Can't find pile speaker with id: " + id);
        return null;
    }

    /// <summary>
    /// Acts only when the requested state equals the pile-view option. With IsPileViewOn true, a
    /// call with true activates every pile button and a call with false does nothing. Piles without
    /// a button are skipped.
    /// </summary>
    public void SetPilesButtonVisiblity(bool state)
    {
        if (state != EditorSTF.SiegeEditorOptions.IsPileViewOn) return;
        var pileSpeakers = ObjectspeakersDict[SpeakerType.Pile];
        for (int i = 0; i < pileSpeakers.Count; i++)
        {
            if (pileSpeakers[i].Button == null) continue;
            pileSpeakers[i].Button.gameObject.SetActive(state);
        }
    }



    /// <summary>
    /// Runs only while the Piles palette is open and object buttons are visible. Each pile button
    /// is expected to be a UiPileEditorButton.
    /// </summary>
    public void PilesPreviewSetActive(bool state)
    {
        var curPalette = EditorSTF.UiEditorManager.UiEditorObjectsPalette.CurrentPalette;
        if (curPalette != PaletteObjectType.Piles || !EditorSTF.SiegeEditorOptions.IsObjectsButtonVisibilityOn) return;
        var pileSpeakers = ObjectspeakersDict[SpeakerType.Pile];
        UiPileEditorButton pileBtn = null;
        for (int i = 0; i < pileSpeakers.Count; i++)
        {
            pileBtn = (UiPileEditorButton)pileSpeakers[i].Button;
            // Only selected piles get a preview when showing. Every other pile, and every pile
            // when hiding, gets its preview offset moved to (0, 100) and its item preview hidden.
            if (state && pileSpeakers[i].IsSelected)
            {
                pileBtn.PreviewOffset.anchoredPosition = new Vector2(0, 0); 
                pileBtn.ShowPreview();
            }
            else
            {
                pileBtn.PreviewOffset.anchoredPosition = new Vector2(0, 100);
                pileBtn.UiItemsPreview.Hide();
            }
        }
    }

    /// <summary>
    /// Removes the speaker from both registries and its data from ModData, then destroys the
    /// object. Unity's Destroy takes effect at the end of the frame, so the speaker can still be
    /// read in the log line that follows.
    /// </summary>
    public void RemoveSearchPoint(SearchPointSpeaker speaker)
    {
        ObjectspeakersDict[SpeakerType.SearchPoint].Remove(speaker);
        _objectSpeakers.Remove(speaker);
        EditorSTF.ModData.EnemiesModule.SearchPointsData.Remove(speaker.SearchPointData);
        Destroy(speaker.gameObject);
        Debug.Log("search point removed");
    }

    public void RemoveWaypoint(WaypointSpeaker waypointSpeaker)
    {
        //Delete all references to this waypoint from all enemies and waypoints

        var waypointsSpeakers = GetWaypointSpeakers();
        var enemySpeakers = GetEnemySpeakers();

        // References are cleared from every waypoint's next list and every enemy's first waypoint
        // before this waypoint is unregistered. Without this, saved data could still point at an
        // id that no longer exists.
        for (int i = 0; i < waypointsSpeakers.Count; i++)
        {
            waypointsSpeakers[i].WaypointBaseData.RemoveNextWaypoint(waypointSpeaker.WaypointBaseData.Id);
        }

        for (int i = 0; i < enemySpeakers.Count; i++)
        {
            enemySpeakers[i].RemoveFirstWaypoint(waypointSpeaker.WaypointBaseData.Id);
        }

        ObjectspeakersDict[SpeakerType.Waypoint].Remove(waypointSpeaker);
        _objectSpeakers.Remove(waypointSpeaker);
        // The speaker lives on the same GameObject as the EnemyWaypoint (see InitWaypointSpeaker),
        // so this destroys the speaker too. The id is still readable on the following lines
        // because destruction is deferred. A freed id becomes available to the gap search in
        // AddNewWaypoint.
        Destroy(waypointSpeaker.EnemyWaypoint.gameObject);
        EditorSTF.ModData.RemoveWaypointWithId(waypointSpeaker.WaypointBaseData.Id);
        Debug.Log("remove waypoint speaker: " + waypointSpeaker.WaypointBaseData.Id);

    }

    /// <summary>
    /// Removing an enemy frees its id, which AddNewEnemy hands out again to the next enemy created.
    /// </summary>
    public void RemoveEnemy(EnemyObjectSpeaker enemySpeaker)
    {
        ObjectspeakersDict[SpeakerType.Enemy].Remove(enemySpeaker);
        _objectSpeakers.Remove(enemySpeaker);
        Destroy(enemySpeaker.gameObject);
        EditorSTF.ModData.RemoveEnemyDataWithId(enemySpeaker.EnemyBaseData.Id);
        Debug.Log("remove enemy speaker: " + enemySpeaker.EnemyBaseData.Id);
    }

    /// <summary>
    /// Nav cube speakers sit on child objects of the environment object, so destroying the parent
    /// also removes them.
    /// </summary>
    public void RemoveEnvi(EnviSpeaker enviSpeaker)
    {
        ObjectspeakersDict[SpeakerType.Envi].Remove(enviSpeaker);
        _objectSpeakers.Remove(enviSpeaker);
        Destroy(enviSpeaker.gameObject);
        EditorSTF.ModData.EnvironmentData.Remove(enviSpeaker.Data);
    }

    public void RemoveTextEvent(TextEventSpeaker textEventSpeaker)
    {
        // The palette list is chosen from the ExpeditionTrigger component's IsTrigger, whereas
        // InitTextEventSpeaker chose it from data.IsTrigger. Both must agree, because List.Remove
        // on the wrong list returns false silently and leaves the speaker registered.
        if (textEventSpeaker.GetComponent<ExpeditionTrigger>().IsTrigger)
        {
            InteractivesObjectSpeakersDict[SmallInteractivePaletteType.TextEventTriggers].Remove(textEventSpeaker);
        }
        else
        {
            InteractivesObjectSpeakersDict[SmallInteractivePaletteType.TextEvents].Remove(textEventSpeaker);
        }
        
        
        ObjectspeakersDict[SpeakerType.TextEvent].Remove(textEventSpeaker);
        _objectSpeakers.Remove(textEventSpeaker);
        Destroy(textEventSpeaker.gameObject);
        EditorSTF.ModData.TextEventTriggers.Remove(textEventSpeaker.TextEventTriggerData);
    }
    
    public void RemoveInteractiveBuilding(InteractiveSpeaker speaker)
    {
        // The ModData list is chosen by speaker type. Vegetables are stored with the small
        // interactives, and any other type is unregistered and destroyed with no change to
        // ModData.
        if (speaker.Type == SpeakerType.InteractiveBuilding)
        {
            EditorSTF.ModData.InteractivesModule.PlacedInteractivesData.Remove(speaker.InteractiveBaseData);
        }
        else if (speaker.Type == SpeakerType.SmallInteractive || speaker.Type == SpeakerType.Vegetable)
        {
            EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData.Remove(speaker.InteractiveBaseData);
        }
        
        ObjectspeakersDict[speaker.Type].Remove(speaker);
        // Uses the palette category stored on the speaker, which must be a key in the palette
        // registry.
        InteractivesObjectSpeakersDict[speaker.SmallInteractivePalleteType].Remove(speaker);
        _objectSpeakers.Remove(speaker);
        Destroy(speaker.gameObject);

        
    }
    
    public void RemoveCharacterSpeaker(CharacterSpeaker speaker)
    {
        ObjectspeakersDict[SpeakerType.Character].Remove(speaker);
        _objectSpeakers.Remove(speaker);
        Destroy(speaker.gameObject);
        EditorSTF.ModData.CharactersData.Remove(speaker.Data);
    }
    
    /// <summary>
    /// Accepts null, and does nothing for characters whose data is not marked as NPC. Those
    /// characters stay registered.
    /// </summary>
    public void RemoveNPCSpeaker(CharacterSpeaker speaker)
    {
        if (speaker == null) return;
        if (speaker.Data.IsNPC)
        {
            ObjectspeakersDict[SpeakerType.NPC].Remove(speaker);
            _objectSpeakers.Remove(speaker);
            Destroy(speaker.gameObject);
            EditorSTF.ModData.InteractivesModule.PlacedNPCsData.Remove(speaker.Data);
        }
    }
    
    /// <summary>
    /// Each section creates its own root holder and then spawns that category's saved entries. Data
    /// is already in ModData here, so the helpers are used without adding it again.
    /// </summary>
    public void Init(ModData data)
    {
        var piles = new GameObject();
        piles.name = "Piles";
        PilesHolder = piles.transform;

        for (int i = 0; i < data.PilesData.Count; i++)
        {
            var pile = EditorSTF.IODatabase.InstantiatePile(data.PilesData[i], PilesHolder, false, PileType.EditorPile);
            // Disabling the pile and its inventory stops their Unity update callbacks while the
            // pile is being edited.
            pile.enabled = false;
            pile.Inventory.enabled = false;
            AddPile(pile, data.PilesData[i]);
        }

        var enemies = new GameObject();
        enemies.name = "Enemies";
        EnemiesHolder = enemies.transform;
        for (int i = 0; i < data.EnemiesModule.EnemiesData.Count; i++)
        {
            GameObject instantiatedEnemy;
            // The spawner returns the created object through the out parameter. The object is
            // named "<EnemyType> [<Id>]", for example id 3 gives a name ending in " [3]". It is
            // registered only if it carries an EnemyAi, so other objects stay in the holder
            // without a speaker.
            StaticTagFinder.EnemyDB.InstantiateEnemySpawner(data.EnemiesModule.EnemiesData[i], EnemiesHolder, out instantiatedEnemy, true, true);

            var enemy = instantiatedEnemy.GetComponent<EnemyAi>();
            instantiatedEnemy.name = string.Format("{0} [{1}]", data.EnemiesModule.EnemiesData[i].EnemyType,
                data.EnemiesModule.EnemiesData[i].Id);
            if (enemy != null)
                AddEnemy(enemy, data.EnemiesModule.EnemiesData[i]);
        }

        var waypoints = new GameObject();
        waypoints.name = "Waypoints";
        WaypointsHolder = waypoints.transform;

        for (int i = 0; i < data.EnemiesModule.WaypointsData.Count; i++)
        {
            var waypoint = EditorSTF.WaypointsEditorController.InstantiateWaypoint(data.EnemiesModule.WaypointsData[i],
                WaypointsHolder);
            // Entries that fail to spawn are skipped and get no speaker, but their data stays in
            // ModData.
            if (waypoint != null)
            {
                AddWaypoint(waypoint, data.EnemiesModule.WaypointsData[i]);
            }
        }

        var searchPoints = new GameObject() {name = "SearchPoints"};
        SearchPointsHolder = searchPoints.transform;

        for (int i = 0; i < data.EnemiesModule.SearchPointsData.Count; i++)
        {
            var searchPoint = EditorSTF.WaypointsEditorController.InstantiateSearchPoint(data.EnemiesModule.SearchPointsData[i], SearchPointsHolder);
            if (searchPoint != null)
                InitSearchPointSpeaker(searchPoint, data.EnemiesModule.SearchPointsData[i]);
        }

        
        StaticTagFinder.CharactersRefManager.Init();
        
        var characters = new GameObject {name = "Characters" };
        CharactersHolder = characters.transform;
        
        for (int i = 0; i < data.CharactersData.Count; i++)
        {
            var characterData = data.CharactersData[i];
            var charData = new CharacterData(characterData, StaticTagFinder.CharactersDatabase);
            // A created character is not in CharactersHolder yet; InitCharacterSpeaker reparents
            // it.
            var character = StaticTagFinder.CharactersManager.CreateCharacter(charData, true);
            if (character != null)
                InitCharacterSpeaker(character, characterData);
        }
        
        var npcs = new GameObject {name = "NPCs" };
        NPCsHolder = npcs.transform;
        
        for (int i = 0; i < data.InteractivesModule.PlacedNPCsData.Count; i++)
        {
           var charData = data.InteractivesModule.PlacedNPCsData[i];
           var charCreationData = new CharacterData(charData, StaticTagFinder.CharactersDatabase);
           // Entries whose CharacterData reports IsNPC go through AddNewNpc with addToModData
           // false, because they are already in PlacedNPCsData. Other entries are only created and
           // get no speaker, so the Remove methods cannot reach them. AddNewNpc parents to
           // CharactersHolder, not to NPCsHolder.
           if (charCreationData.IsNPC)
           {
               AddNewNpc(charData, false);
               continue;
           }
           StaticTagFinder.CharactersManager.CreateCharacter(charCreationData, true);
        }
        
        var textEventTriggers = new GameObject {name = "Text events" };
        TextEventsHolder = textEventTriggers.transform;
        
        for (int i = 0; i < data.TextEventTriggers.Count; i++)
        {
            var textEventTriggerData = data.TextEventTriggers[i];
            var trigger = StaticTagFinder.IODatabase.InstantiateTextEventTriggerOrInteractive(textEventTriggerData, TextEventsHolder);
            // A null result is skipped. Otherwise InitTextEventSpeaker files the speaker by the
            // data's IsTrigger flag.
            if (trigger != null)
                InitTextEventSpeaker(trigger.gameObject, textEventTriggerData);
        }
        
        

    }

    /// <summary>
    /// Registers a waypoint whose data is already in ModData. It neither assigns an id nor adds
    /// data.
    /// </summary>
    public WaypointSpeaker AddWaypoint(EnemyWaypoint waypoint, WaypointBaseData waypointBaseData)
    {
        var waypointSpeaker = InitWaypointSpeaker(waypoint, waypointBaseData);
        return waypointSpeaker;
    }

    /// <summary>
    /// CastleObjectsController registers the pile and returns scene data whose GO receives the
    /// speaker. Nothing is added to ModData here, so AddPile suits piles whose data is already
    /// stored.
    /// </summary>
    public ObjectSpeaker AddPile(PileObject pile, PileBaseData data)
    {
        var sceneData = StaticTagFinder.CastleObjectsController.AddPile(pile);
        var speaker = InitPileObjectSpeaker(sceneData, data, pile);

        // Child NavMeshObstacles are disabled so placed piles stop affecting NavMesh agents while
        // in the editor.
        var obs = pile.GetComponentsInChildren<NavMeshObstacle>();
        for (int i = 0; i < obs.Length; i++)
        {
            obs[i].enabled = false;
        }
        return speaker;
    }
    
    /// <summary>
    /// Registers an enemy whose data already exists. Unlike AddNewEnemy, it neither assigns an id
    /// nor touches ModData.
    /// </summary>
    public EnemyObjectSpeaker AddEnemy(EnemyAi enemyObj, EnemyBaseData data)
    {
        var enemySpeaker = InitEnemyObjectSpeaker(enemyObj, data);
        return enemySpeaker;
    }

    /// <summary>
    /// Copies the model data, spawns it under EnemiesHolder and gives it the lowest free id. The
    /// ModData enemy list is sorted by id in place before the new data is appended at its end.
    /// </summary>
    public EnemyObjectSpeaker AddNewEnemy(EnemyBaseData modelData)
    {
        EnemyObjectSpeaker enemySpeaker;
        var data = new EnemyBaseData(modelData);
        GameObject instantiatedEnemyObj;
        StaticTagFinder.EnemyDB.InstantiateEnemySpawner(data, EnemiesHolder, out instantiatedEnemyObj, true, true);

        var enemy = instantiatedEnemyObj.GetComponent<EnemyAi>();

        var enemies = GetEnemySpeakers();
        // The default id is the speaker count, which is right when the ids have no gap. For ids
        // 0,1,2 the new id is 3. The loop below looks for a gap and assumes the ids are unique and
        // non-negative.
        data.Id = enemies.Count;
        enemies.Sort((x, y) => x.EnemyBaseData.Id - y.EnemyBaseData.Id);
        EditorSTF.ModData.EnemiesModule.EnemiesData.Sort((x, y) => x.Id - y.Id);


        for (int i = 0; i < enemies.Count; i++)
        {
            // In a sorted gap-free list, the entry at index i has id i. The first entry whose id
            // is larger marks a gap: with ids 0,1,3, index 2 holds 3, so the new id is 2.
            if (enemies[i].EnemyBaseData.Id > i)
            {
                data.Id = i;
                break;
            }
        }

        EditorSTF.ModData.EnemiesModule.EnemiesData.Add(data);

        enemySpeaker = InitEnemyObjectSpeaker(enemy, data);
        // The name is set only after the id is final, so it matches the "<EnemyType> [<Id>]"
        // format used by Init.
        enemy.gameObject.name = string.Format("{0} [{1}]", enemySpeaker.EnemyBaseData.EnemyType,
            enemySpeaker.EnemyBaseData.Id);

        return enemySpeaker;
    }

    private void OnEnemySpawned(GameObject spawnedEnemy, EnemyBaseData modelData)
    {
    }

    /// <summary>
    /// Returns null and logs an error when the prefab fails to spawn. The object is first spawned
    /// under the controller's transform, then moved to CastleObjectsHolder and named after its
    /// ModelPath.
    /// </summary>
    public EnviSpeaker AddNewEnvi(EnviBaseData enviData, bool addToModData = true)
    {
        var parentTransform = StaticTagFinder.CastleObjectsController.transform;
        var envi = StaticTagFinder.IODatabase.InstantiateEnviPrefab(enviData, parentTransform);
        if (envi == null)
        {
            Debug.LogErrorFormat("Can't spawn {0} ", enviData.ModelPath);
            return null; 
        }
        var go = envi.gameObject;
        go.transform.parent = StaticTagFinder.CastleObjectsController.CastleObjectsHolder;
        var speaker = go.AddComponent<EnviSpeaker>();
        speaker.Init(enviData, go);
        speaker.Type = SpeakerType.Envi;
        go.name = enviData.ModelPath;
        ObjectspeakersDict[SpeakerType.Envi].Add(speaker);
        _objectSpeakers.Add(speaker);
        if (addToModData) EditorSTF.ModData.EnvironmentData.Add(enviData);
        // Collects the children and then keeps only those on layer 8. These are matched by index
        // to the NavCubes entries in enviData.
        var childs = SiegeModSaver.GetAllChilds(go.transform, null, false);
        
        // Iterates backwards so that removing an element does not shift the indices still to be
        // visited.
        for (int i = childs.Count - 1; i >= 0; i--)
        {
            var child = childs[i];
            if (child.gameObject.layer != 8)
            {
                childs.Remove(child);
                continue;
            }
        }

        // Nav cube speakers are attached only when the counts match exactly. On a mismatch the
        // environment gets none. The pairing relies on the child order matching the order of
        // NavCubes.
        if (childs.Count == enviData.NavCubes.Count)
        {
            for (int i = 0; i < childs.Count; i++)
            {
                var cube = childs[i];
                var cubeObj = cube.gameObject;
                var navCubesSpeaker = cubeObj.AddComponent<NavcubeSpeaker>();
                navCubesSpeaker.Init(enviData.NavCubes[i], cubeObj, enviData);
                speaker.NavCubeSpeakers.Add(navCubesSpeaker);
            }
        }
        return speaker;
    }

    /// <summary>
    /// Copies the model data and spawns it under SearchPointsHolder, so Init must have run. No id
    /// is assigned, unlike waypoints and enemies.
    /// </summary>
    public SearchPointSpeaker AddNewSearchPoint(SearchPointData modelData)
    {
        var data = new SearchPointData(modelData);
        var searchPoint = EditorSTF.WaypointsEditorController.InstantiateSearchPoint(data, SearchPointsHolder);
        var speaker = InitSearchPointSpeaker(searchPoint, data);
        EditorSTF.ModData.EnemiesModule.SearchPointsData.Add(data);
        return speaker;
    }

    public WaypointSpeaker AddNewWaypoint(WaypointBaseData modelData)
    {
        var data = new WaypointBaseData(modelData);
        var waypoint = EditorSTF.WaypointsEditorController.InstantiateWaypoint(data, WaypointsHolder);
        var waypoints = GetWaypointSpeakers();
        // Uses the same lowest-free-id search as AddNewEnemy, based on the waypoint speakers. For
        // ids 0,2 the new id is 1; for ids 0,1 it is 2. The ModData waypoint list is sorted by id
        // before the new data is appended to it.
        data.Id = waypoints.Count;
        EditorSTF.ModData.EnemiesModule.WaypointsData.Sort((x, y) => x.Id - y.Id);

        waypoints.Sort((x, y) => x.WaypointBaseData.Id - y.WaypointBaseData.Id);
        for (int i = 0; i < waypoints.Count; i++)
        {
            if (waypoints[i].WaypointBaseData.Id > i)
            {
                data.Id = i;
                break;
            }
        }

        EditorSTF.ModData.EnemiesModule.WaypointsData.Add(data);

        return InitWaypointSpeaker(waypoint, data);
    }

    /// <summary>
    /// Spawns the building by its id and disables its NavMeshObstacles. When no interactive data is
    /// passed, it builds data from the spawned transform: WaterSourceBaseData if the building has a
    /// Water component, plain InteractiveBaseData otherwise.
    /// </summary>
    public InteractiveSpeaker AddNewBuilding(BuildingBaseData buildingData, bool addToModData = true, InteractiveBaseData interactiveData = null)
    {
        var buildingObj = StaticTagFinder.IODatabase.SpawnBuildingWithId(buildingData.Id, false, false, false, false);
        var obs = buildingObj.GetComponentsInChildren<NavMeshObstacle>();
        for (int i = 0; i < obs.Length; i++)
        {
            obs[i].enabled = false;
        }

        if (interactiveData == null)
        {
            if (buildingData.HasComponent(BuildingType.Water))
            {
                // The Id copied here is the building's id from BuildingBaseData, so two placed
                // copies of one building share the same Id.
                interactiveData = new WaterSourceBaseData
                {
                    Id = buildingData.Id,
                    Position = buildingObj.transform.position.ToSiegeVector3(),
                    Rotation = buildingObj.transform.rotation.ToSiegeQuatenion(),
                    Scale = buildingObj.transform.localScale.ToSiegeVector3()
                };
            }
            else
            {
                interactiveData = new InteractiveBaseData
                {
                    Id = buildingData.Id,
                    Position = buildingObj.transform.position.ToSiegeVector3(),
                    Rotation = buildingObj.transform.rotation.ToSiegeQuatenion(),
                    Scale = buildingObj.transform.localScale.ToSiegeVector3()
                };

            }
            
        }

        // Trigger effects are initialised on the data whether it was passed in or built here,
        // before the data is stored and before the speaker is created.
        interactiveData.TryInitTriggerEffects();
        
        if (addToModData)
        {
            EditorSTF.ModData.InteractivesModule.PlacedInteractivesData.Add(interactiveData);
        }


        var speaker = buildingObj.gameObject.AddComponent<InteractiveSpeaker>();
        buildingObj.SetBaseInteractiveData(interactiveData, true);
        speaker.Type = SpeakerType.InteractiveBuilding;
        speaker.SmallInteractivePalleteType = SmallInteractivePaletteType.Buildings;
        speaker.Init(interactiveData);
        speaker.InitButton(UiDefaultEditorButton);
        ObjectspeakersDict[SpeakerType.InteractiveBuilding].Add(speaker);
        InteractivesObjectSpeakersDict[SmallInteractivePaletteType.Buildings].Add(speaker);
        _objectSpeakers.Add(speaker);
        return speaker;
    }
    
    /// <summary>
    /// Creates the character and attaches a speaker parented under CharactersHolder. The speaker is
    /// registered under NPC and in the flat list only, never in the palette registry.
    /// </summary>
    public CharacterSpeaker AddNewNpc(CharacterBaseData npcData, bool addToModData = true)
    {
        var characterData = new CharacterData(npcData, StaticTagFinder.CharactersDatabase);
        var character = StaticTagFinder.CharactersManager.CreateCharacter(characterData, false);
        var speaker = character.gameObject.AddComponent<CharacterSpeaker>();
        speaker.Init(npcData);
        speaker.Type = SpeakerType.NPC;
        speaker.SetDefaultHighlight();
        speaker.Data.TryInitTriggerEffects();
        speaker.transform.parent = CharactersHolder;
        _objectSpeakers.Add(speaker);
        ObjectspeakersDict[SpeakerType.NPC].Add(speaker);
        npcData.TryInitTriggerEffects();
        
        // Only newly placed NPCs take the currently selected editor layer as their LayerMask.
        // Entries loaded by Init with addToModData false keep their stored value.
        if (addToModData)
        {
            npcData.LayerMask = EditorSTF.LayerEditorController.SelectedLayer;
            EditorSTF.ModData.InteractivesModule.PlacedNPCsData.Add(npcData);
        }

        return speaker;
    }
    
    /// <summary>
    /// Spawns under TextEventsHolder, so Init must have run. InitTextEventSpeaker has already filed
    /// the speaker in a palette list by data.IsTrigger before the button is set up again here.
    /// </summary>
    public TextEventSpeaker AddNewTextEvent(TextEventTriggerData textEventData, bool addToModData = true)
    {
        var trigger = StaticTagFinder.IODatabase.InstantiateTextEventTriggerOrInteractive(textEventData, TextEventsHolder);
        var speaker = InitTextEventSpeaker(trigger.gameObject, textEventData);
        speaker.InitButton(UiDefaultEditorButton);
        return speaker;
    }

    /// <summary>
    /// The speaker type starts as SmallInteractive and becomes Vegetable for VegetableData.
    /// ScavengeSpawnerData gets default map marks, and every non-pile interactive receives the data
    /// and registers its map mark.
    /// </summary>
    public InteractiveSpeaker AddNewSmallInteractive(InteractiveBaseData interactiveData, bool addToModData = true)
    {
        var interactive = StaticTagFinder.IODatabase.SpawnSmallInteractive(interactiveData);
        var speaker = interactive.gameObject.AddComponent<InteractiveSpeaker>();
        speaker.Init(interactiveData);

        if (addToModData)
        {
            EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData.Add(interactiveData);
        }
        
        interactiveData.TryInitTriggerEffects();
        
        speaker.Type = SpeakerType.SmallInteractive;
        
        var scData = interactiveData as ScavengeSpawnerData;
        var veData = interactiveData as VegetableData;

        if (scData != null)
        {
            scData.InitDefaultMapMarks();
        }

        if (veData != null)
        {
            speaker.Type = SpeakerType.Vegetable;
            speaker.SmallInteractivePalleteType = SmallInteractivePaletteType.Vegetables;
        }
        if (!(interactive is PileObject))
        {
            interactive.InteractiveData = interactiveData;
            interactive.RegisterMapMark();
        }
        
        // Looks up the catalog entry by the id the speaker now holds. If one is found, the speaker
        // gets the default button, and the entry's Category replaces any palette set above,
        // including Vegetables. If none is found, there is no button and the palette stays as set
        // above.
        var interactiveEditorData = StaticTagFinder.IODatabase.SmallInteractives.Find(x => x.Id == speaker.InteractiveBaseData.Id);

        if (interactiveEditorData != null)
        {
            speaker.InitButton(UiDefaultEditorButton);
            speaker.SmallInteractivePalleteType = interactiveEditorData.Category;
        }
        
        if (veData != null)
        {
            ObjectspeakersDict[SpeakerType.Vegetable].Add(speaker);
        }
        else
        {
            ObjectspeakersDict[SpeakerType.SmallInteractive].Add(speaker);
        }
        // Whatever palette category was chosen must be a key in the palette registry, or this line
        // throws.
        InteractivesObjectSpeakersDict[speaker.SmallInteractivePalleteType].Add(speaker);
        _objectSpeakers.Add(speaker);
        return speaker;
    }
    
    private ObjectSpeaker InitObjectSpeaker(ObjectsSceneData objSceneData)
    {
        var speaker = objSceneData.GO.AddComponent<ObjectSpeaker>();
        if (objSceneData != null)
        {
            speaker.Type = SpeakerType.Building;
            speaker.Init(objSceneData, GetObjectBaseData(objSceneData.Id));
        }
        ObjectspeakersDict[SpeakerType.Building].Add(speaker);
        _objectSpeakers.Add(speaker);
        return speaker;
    }
    
    /// <summary>
    /// The speaker goes on the GameObject from the scene data. If pileBaseData is null, the speaker
    /// is still registered but is never initialised, gets no button and its Type is never set to
    /// Pile.
    /// </summary>
    private PileObjectSpeaker InitPileObjectSpeaker(ObjectsSceneData objSceneData, PileBaseData pileBaseData, PileObject pile)
    {
        var speaker = objSceneData.GO.AddComponent<PileObjectSpeaker>();
        if (pileBaseData != null)
        {
            speaker.Init(pileBaseData, pile);
            speaker.InitButton(UiDefaultEditorButton);
            speaker.Type = SpeakerType.Pile;
            pileBaseData.TryInitTriggerEffects();
        }

        ObjectspeakersDict[SpeakerType.Pile].Add(speaker);
        InteractivesObjectSpeakersDict[SmallInteractivePaletteType.Piles].Add(speaker);
        _objectSpeakers.Add(speaker);
        return speaker;
    }

    
    /// <summary>
    /// GetComponentInChildren returns only the first EnemyFOV found, so only that one object is
    /// hidden in the editor. NavMeshObstacles are disabled as for piles and buildings.
    /// </summary>
    private EnemyObjectSpeaker InitEnemyObjectSpeaker(EnemyAi enemyObj, EnemyBaseData data)
    {
        var speaker = enemyObj.gameObject.AddComponent<EnemyObjectSpeaker>();

        var fowObj = enemyObj.GetComponentInChildren<EnemyFOV>();
        if (fowObj != null)
        {
            fowObj.gameObject.SetActive(false);
        }

        speaker.Type = SpeakerType.Enemy;
        speaker.Init(data, enemyObj);

        var obs = enemyObj.GetComponentsInChildren<NavMeshObstacle>();
        for (int i = 0; i < obs.Length; i++)
        {
            obs[i].enabled = false;
        }
        _objectSpeakers.Add(speaker);
        ObjectspeakersDict[SpeakerType.Enemy].Add(speaker);
        return speaker;
    }

    /// <summary>
    /// Registers under Waypoint after Init, giving it the default highlight. Neither ModData nor
    /// the id is touched, since AddNewWaypoint and Init handle data.
    /// </summary>
    private WaypointSpeaker InitWaypointSpeaker(EnemyWaypoint obj, WaypointBaseData data)
    {
        var speaker = obj.gameObject.AddComponent<WaypointSpeaker>();
        speaker.Init(data, obj);
        speaker.Type = SpeakerType.Waypoint;
        speaker.SetDefaultHighlight();
        _objectSpeakers.Add(speaker);
        ObjectspeakersDict[SpeakerType.Waypoint].Add(speaker);
        return speaker;
    }

    private SearchPointSpeaker InitSearchPointSpeaker(GameObject obj, SearchPointData data)
    {
        var speaker = obj.AddComponent<SearchPointSpeaker>();
        speaker.Init(data);
        speaker.Type = SpeakerType.SearchPoint;
        speaker.SetDefaultHighlight();
        _objectSpeakers.Add(speaker);
        ObjectspeakersDict[SpeakerType.SearchPoint].Add(speaker);
        return speaker;
    }
    
    
    /// <summary>
    /// Each text event goes into the TextEvent list and into exactly one palette list, chosen by
    /// data.IsTrigger. RemoveTextEvent must pick the same list when it removes the speaker.
    /// </summary>
    private TextEventSpeaker InitTextEventSpeaker(GameObject obj, TextEventTriggerData data)
    {
        var speaker = obj.AddComponent<TextEventSpeaker>();
        speaker.Init(data);
        speaker.Type = SpeakerType.TextEvent;
        speaker.InitButton(UiDefaultEditorButton);
        speaker.SetDefaultHighlight();
        speaker.TextEventTriggerData.TryInitTriggerEffects();
        _objectSpeakers.Add(speaker);
        ObjectspeakersDict[SpeakerType.TextEvent].Add(speaker);
        
        if (data.IsTrigger)
        {
            InteractivesObjectSpeakersDict[SmallInteractivePaletteType.TextEventTriggers].Add(speaker);
        }
        else
        {
            InteractivesObjectSpeakersDict[SmallInteractivePaletteType.TextEvents].Add(speaker);
        }
        
        return speaker;
    }

    /// <summary>
    /// Public, so a character created elsewhere can be registered. It is moved under
    /// CharactersHolder and stored under SpeakerType.Character, not NPC.
    /// </summary>
    public CharacterSpeaker InitCharacterSpeaker(Character character, CharacterBaseData charBaseData)
    {
        var speaker = character.gameObject.AddComponent<CharacterSpeaker>();
        speaker.Init(charBaseData);
        speaker.Type = SpeakerType.Character;
        speaker.SetDefaultHighlight();
        speaker.Data.TryInitTriggerEffects();
        speaker.transform.parent = CharactersHolder;
        _objectSpeakers.Add(speaker);
        ObjectspeakersDict[SpeakerType.Character].Add(speaker);
        charBaseData.TryInitTriggerEffects();
        return speaker;
    }

    /// <summary>
    /// Linear search of EditorSTF.ModData.ObjectsData, not of the data passed to Init. It returns
    /// the first id match, or null after a warning.
    /// </summary>
    private ObjectBaseData GetObjectBaseData(int id)
    {
        for (int i = 0; i < EditorSTF.ModData.ObjectsData.Count; i++)
        {
            var data = EditorSTF.ModData.ObjectsData[i];
            if (data.Id == id)
            {
                return data;
            }
        }
        Debug.LogWarning("Can't find object base data with id " + id);
        return null;
    }
}
