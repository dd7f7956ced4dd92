// The scene SiegeMainScene: the game systems (managers found by type or tag).
using UnityEngine;

namespace Start
{
    public static partial class MainScene
    {
        static T Manager<T>(string tag = null) where T : Component
        {
            T c = Place(Make.Root<T>(typeof(T).Name));
            if (tag != null) c.gameObject.tag = tag;
            return c;
        }

        static void Managers()
        {
            Manager<CoreLoop>();
            Manager<GameModeManager>();
            Manager<UnitsManager>();
            Manager<MouseController>();
            Manager<StandaloneInputController>();
            Manager<InventoryManager>();
            Manager<CommonInventory>();
            Manager<BuildingController>();
            Manager<CastleObjectsController>();
            CharactersManager characters = Manager<CharactersManager>();
            characters.CharacterPrefab = GamePrefabs.Character().GetComponent<Character>();
            characters.CharactersHolder = Make.Root("Characters").transform;
            Manager<CharactersRefManager>();
            EnemyController enemies = Manager<EnemyController>();
            enemies.EnemyWaypointPrefab = GamePrefabs.EnemyWaypoint();
            enemies.EnemySearchPointPrefab = GamePrefabs.EnemySearchpoint();
            enemies.EnemiesHolder = Make.Root("Enemies").transform;
            enemies.WaypointsHolder = Make.Root("EnemyWaypoints").transform;
            enemies.SearchPointsHolder = Make.Root("EnemySearchPoints").transform;
            InteractiveObjectManager iom = Manager<InteractiveObjectManager>("InteractiveObjectManager");
            Place(iom.gameObject.AddComponent<InteractiveObjectsVisibilityManager>());
            Manager<TodoManager>("ToDoManager");
            Manager<FowManager>("FowManager");
            Manager<EquipmentCache>("Cache").Prefabs = GamePrefabs.EquipmentCachePrefabs();
            Manager<AlertManager>();
            GlobalEventController gec = Manager<GlobalEventController>();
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
            Manager<SpeechManager>();
            Manager<AiSpeechManager>();
            Manager<NewDaySpeechesGenerator>();
            Manager<TimeController>();
            Manager<TimeSkipController>();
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
