// The scene SiegeMainScene: the game systems (managers found by type or tag).
using UnityEngine;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>
        /// Each manager gets its own root object named after its type (Manager&lt;CoreLoop&gt;
        /// makes "CoreLoop") and passed through Place. The tag is set only when one is given, for
        /// the managers found by tag rather than by type.
        /// </summary>
        static T Manager<T>(string tag = null) where T : Component
        {
            T c = Place(Make.Root<T>(typeof(T).Name));
            if (tag != null) c.gameObject.tag = tag;
            return c;
        }

        static void Managers()
        {
            // Later steps find these managers: Inventories sets the InventoryManager's slot
            // prefab, Night adds guard weapons to the EquipmentCache list set below, and
            // ScavengeHud rebuilds the ScavengeManager's back button, so this must run first.
            Manager<CoreLoop>();
            Manager<GameModeManager>();
            Manager<UnitsManager>();
            Manager<MouseController>();
            Manager<StandaloneInputController>();
            Manager<InventoryManager>();
            Manager<CommonInventory>();
            Manager<BuildingController>();
            Manager<CastleObjectsController>();
            // The Character component on the built prefab becomes the template, and a separate
            // "Characters" root holds the spawned characters.
            CharactersManager characters = Manager<CharactersManager>();
            characters.CharacterPrefab = GamePrefabs.Character().GetComponent<Character>();
            characters.CharactersHolder = Make.Root("Characters").transform;
            Manager<CharactersRefManager>();
            EnemyController enemies = Manager<EnemyController>();
            enemies.EnemyWaypointPrefab = GamePrefabs.EnemyWaypoint();
            enemies.EnemySearchPointPrefab = GamePrefabs.EnemySearchpoint();
            // Enemies, waypoints and search points each get their own root as holder.
            enemies.EnemiesHolder = Make.Root("Enemies").transform;
            enemies.WaypointsHolder = Make.Root("EnemyWaypoints").transform;
            enemies.SearchPointsHolder = Make.Root("EnemySearchPoints").transform;
            InteractiveObjectManager iom = Manager<InteractiveObjectManager>("InteractiveObjectManager");
            // The visibility manager shares the InteractiveObjectManager's object rather than
            // getting a root of its own.
            Place(iom.gameObject.AddComponent<InteractiveObjectsVisibilityManager>());
            Manager<TodoManager>("ToDoManager");
            // The fog-of-war grid: 128 cells a side, 31.25 units a cell, over the square from -2000 to 2000.
            FowManager fow = Manager<FowManager>("FowManager");
            fow.FowMaskResolution = 128;
            // 0.00025 is 1/4000, one over the grid's width of 128 × 31.25 = 4000 units; the offset
            // of 2000 below is half that width.
            fow.FowWorldScale = 0.00025f;
            fow.ChunkGlobalSize = 31.25f;
            fow.FowWorldOffset = new Vector2(2000f, 2000f);
            Manager<EquipmentCache>("Cache").Prefabs = GamePrefabs.EquipmentCachePrefabs();
            Manager<AlertManager>();
            GlobalEventController gec = Manager<GlobalEventController>();
            // The rain controller is added to its owner's object and assigned to it, as the battle
            // simulator is below.
            gec.RainController = Place(gec.gameObject.AddComponent<RainController>());
            Manager<WeatherManager>();
            Manager<TradeManager>();
            BastionManager bm = Manager<BastionManager>();
            bm.BattleSimulator = Place(bm.gameObject.AddComponent<BastionBattleSimulator>());
            Manager<NightChoicesManager>();
            Manager<ScavengeManager>();
            Manager<ScavengeAggroController>();
            Manager<CastleExpeditionManager>();
            Manager<GameSummaryManager>();
            Manager<RootNodeManager>();
            SpeechManager speech = Manager<SpeechManager>();
            speech.SpeechCanBeSpoken = speech.gameObject.AddComponent<SpeechCanBeSpoken>();
            Manager<AiSpeechManager>();
            Manager<NewDaySpeechesGenerator>();
            Manager<TimeController>();
            Manager<TimeSkipController>();
            // Resources.Load returns null when no asset of that name and type exists, and the
            // biography database at 170 depends on its asset the same way.
            Manager<TutorialsManager>().TutorialsHolder = Resources.Load<TutorialsHolder>("TutorialsHolder");
            Manager<TrebuchetAttack>();
            Manager<SplatMapManager>();
            Manager<NavmeshController>();
            Manager<CastleCollider>();
            Manager<SpecialBuildingManager>();
            Manager<SpecialSoundsManager>();
            Manager<RatTrapsManager>();
            Manager<CharacterBioManager>().BiographyDatabase = Resources.Load<CharacterBioDatabase>("CharacterBioDatabase");
            Manager<StatisticsManager>();
            Manager<AplicationFocusManager>();
            Manager<OthersObjectPool>();
            Manager<AdditionalObjectsPool>();
        }
    }
}
