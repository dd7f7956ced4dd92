/*
 * Manages enemies. On load it creates waypoints and search points from mod data filtered by layer,
 * prunes waypoint links, creates a spawner for each living saved enemy and then raises
 * OnEnemiesInited. Patrolling enemies register here, get increasing ids, and their list can be
 * queried for AI states. Waypoints are picked by id or by weighted chance. It also widens the
 * shared guard sight ranges while the scavenger has a light item equipped and resets them when the
 * item is unequipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class EnemyController : MonoBehaviour
{
    public EnemyWaypoint EnemyWaypointPrefab;
    public EnemySearchpoint EnemySearchPointPrefab;
    public Transform EnemiesHolder;
    public Transform WaypointsHolder;
    public Transform SearchPointsHolder;
    public Transform UiHolder;
    public EnemyPatrolFight EnemyPatrolFightPrefab;
    public List<EnemyPatrolFight> AllPatrollingEnemies = new List<EnemyPatrolFight>();
    public int MaxDistanceOfFriends = 300;
    public List<SleepPoint> SleepPoints;
    public static Action OnEnemiesInited;

    /// <summary>
    /// The six sight ranges are shared by all guards; TryChangeSightRange raises them by the
    /// equipped light's guard values, and SetDefaultSightValues puts these starting values back.
    /// </summary>
    public float FarFrontSight = 80;
    public float FarSidesSight = EnemyConstants.FarSidesSight;
    public float FarBackSight = EnemyConstants.FarBackSight;
    public float CloseFrontSight = 37;
    public float CloseSidesSight = EnemyConstants.CloseSidesSight;
    public float CloseBackSight = EnemyConstants.CloseBackSight;

    private List<Spawner> _spawners = new List<Spawner>();

    /// <summary>
    /// Ids start at 1 and only grow.
    /// </summary>
    private int _lastGivenId = 1;
    private List<EnemyWaypoint> _waypoints = new List<EnemyWaypoint>();

    /// <summary>
    /// Reset to false at the start of each new day by the action that InitEnemy registers.
    /// </summary>
    public bool ReplacedMissingTorchThisNight = false;

    private NavMeshPath _path;

    private SpeechDB _speechDB { get { return StaticTagFinder.SpeechDB; } }
    private UiSpeechBubbleManager _uiSpeechBubbleManager { get { return StaticTagFinder.UiSpeechBubbleManager; } }

    private void Start()
    {
        CharacterEquipmentOld.OnTorchEquipped += TryChangeSightRange;
        _path = new NavMeshPath();
    }

    private void OnDestroy()
    {
        CharacterEquipmentOld.OnTorchEquipped -= TryChangeSightRange;
    }

    /// <summary>
    /// The lookup uses the exact runtime type, so only an enemy whose type is exactly
    /// EnemyPatrolFight gets an id; a subclass would not match. Each call registers another new-day
    /// action, one for each initialised enemy.
    /// </summary>
    public void InitEnemy(EnemyAi enemy)
    {
        var typeMatcher = new Dictionary<Type, Action>
        {
            { typeof(EnemyPatrolFight), () =>
            {
                var enemyFight = enemy as EnemyPatrolFight;
                enemyFight.Init(_lastGivenId++);
            } },
        };

        var type = enemy.GetType();
        if (typeMatcher.ContainsKey(type))
        {
            typeMatcher[type]();
        }

        CoreLoop.Instance.RegisterNewDayAction(SafeActionPiorities.Normal, () =>
        {
            ReplacedMissingTorchThisNight = false;
        });
    }

    public List<Spawner> GetEnemySpawners()
    {
        return _spawners;
    }

    /// <summary>
    /// Null entries, such as destroyed enemies, are skipped and never count as a match.
    /// </summary>
    public bool HaveAnyPatrollingEnemyGivenState(AiState aiState)
    {
        for (int i = 0; i < AllPatrollingEnemies.Count; i++)
        {
            EnemyPatrolFight enemy = AllPatrollingEnemies[i];
            if (enemy != null && enemy.AiStateMachine.Action == aiState)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removal from the evening speech list is skipped when there is no AiSpeechManager.
    /// </summary>
    public void UnregisterPatrollingEnemy(EnemyPatrolFight enemy)
    {
        AllPatrollingEnemies.Remove(enemy);

        if (StaticTagFinder.AiSpeechManager != null)
        {
            StaticTagFinder.AiSpeechManager.EveningPatrollingEnemys.Remove(enemy.AiSpeech);
        }
    }

    /// <summary>
    /// Register enemy for daily patrolling and fighting
    /// </summary>
    /// <param name="enemy"></param>
    public void RegisterPatrollingEnemy(EnemyPatrolFight enemy)
    {
        InitEnemy(enemy);
        AllPatrollingEnemies.Add(enemy);
    }

    /// <summary>
    /// The result follows the order of ids; ids with no loaded waypoint are left out, so the list
    /// can be shorter than ids.
    /// </summary>
    public List<EnemyWaypoint> GetEnemyWaypoints(List<int> ids)
    {
        List<EnemyWaypoint> waypoints = new List<EnemyWaypoint>();
        for (int i = 0; i < ids.Count; i++)
        {
            EnemyWaypoint enemyWaypoint = _waypoints.Find(x => x.Id == ids[i]);
            if (enemyWaypoint != null)
            {
                waypoints.Add(enemyWaypoint);
            }
        }

        return waypoints;
    }

    /// <summary>
    /// Get random waypoint based on chance to select
    /// </summary>
    /// <param name="chanceWaypoints">Chance a waypoint will be selected</param>
    /// <returns>return EnemyWaypoint</returns>
    public EnemyWaypoint GetEnemyRandomWaypoint(List<ChanceWaypoint> chanceWaypoints)
    {
        if (chanceWaypoints == null || chanceWaypoints.Count == 0)
        {
            return null;
        }

        // Weighted pick: draws a number between 0 and the sum of all chances, then returns the
        // first entry whose running sum reaches it. With chances 1 and 3 the draw lies between 0
        // and 4; 0.7 picks the first entry and 2.5 the second. If every chance is 0, the draw is 0
        // and the first entry matches.
        float chanceSum = 0f;

        for (int i = 0; i < chanceWaypoints.Count; i++)
        {
            chanceSum += chanceWaypoints[i].Chance;
        }

        float random = UnityEngine.Random.Range(0, chanceSum);

        chanceSum = 0f;

        for (int i = 0; i < chanceWaypoints.Count; i++)
        {
            chanceSum += chanceWaypoints[i].Chance;
            if (random <= chanceSum)
            {
                return GetEnemyWaypoint(chanceWaypoints[i].Id);
            }
        }

        // Reached only if no running sum reaches the draw; it falls back to the first entry's id.
        return StaticTagFinder.EnemyController.GetEnemyWaypoint(chanceWaypoints[0].Id);
    }

    private EnemyWaypoint GetEnemyWaypoint(int id)
    {
        for (int i = 0; i < _waypoints.Count; i++)
        {
            if (_waypoints[i].Id == id)
            {
                return _waypoints[i];
            }
        }
        return null;
    }

    public void LoadEnemiesFromSaveGameTable(ISaveGameTable enemiesGameTable)
    {
        // Loads against the current mod data.
        var enemies = enemiesGameTable.Rows.Cast<EnemySaveGameRow>().ToList();

        LoadEnemiesWaypointsAndSearchPoints(StaticTagFinder.LoadingManager.CurrentModData, enemies);
    }

    public void LoadEnemiesWaypointsAndSearchPoints(BaseData data, List<EnemySaveGameRow> enemies)
    {
        // Only entries on the selected layer are created.
        for (int i = 0; i < data.EnemiesModule.WaypointsData.Count; i++)
        {
            if (!LoadingManager.IsOnSelectedLayer(data.EnemiesModule.WaypointsData[i].LayerMask))
                continue;

            EnemyWaypoint enemyWaypoint = Instantiate<EnemyWaypoint>(EnemyWaypointPrefab, WaypointsHolder);
            enemyWaypoint.InitData(data.EnemiesModule.WaypointsData[i]);
            _waypoints.Add(enemyWaypoint);
        }

        for (int i = 0; i < data.EnemiesModule.SearchPointsData.Count; i++)
        {
            if (!LoadingManager.IsOnSelectedLayer(data.EnemiesModule.SearchPointsData[i].LayerMask))
                continue;

            EnemySearchpoint point = Instantiate<EnemySearchpoint>(EnemySearchPointPrefab, SearchPointsHolder);
            // Search points are only placed under SearchPointsHolder; this class keeps no list of
            // them.
            point.transform.position = data.EnemiesModule.SearchPointsData[i].Position.ToVector3();
        }

        // Links are pruned in a separate loop, after every waypoint has been created, so
        // ClearNextWaypointsThatDontExist checks against the full set.
        for (int i = 0; i < _waypoints.Count; i++)
        {
            _waypoints[i].ClearNextWaypointsThatDontExist();
        }

        var enemyDB = StaticTagFinder.EnemyDB;

        int count = 0;
        // Dead rows, rows whose id has no enemy data (logged as an error) and enemies off the
        // selected layer get no spawner. Each spawner that is created subscribes to its row's
        // OnSaveRequested.
        foreach (var enemyRowItem in enemies)
        {
            if (enemyRowItem.IsDead)
                continue;

            var enemyData = data.EnemiesModule.EnemiesData.Find(x => x.Id == enemyRowItem.Id);
            if (enemyData == null)
            {
                Debug.LogErrorFormat("Error loading enemy with Id = {0} in EnemyController.LoadSingleSystem. Wrong Id", enemyRowItem.Id);
                continue;
            }

            if (!LoadingManager.IsOnSelectedLayer(enemyData.LayerMask))
                continue;

            Spawner spawner = enemyDB.InstantiateEenemySpawner(enemyData, EnemiesHolder, false, false);

            enemyRowItem.OnSaveRequested += spawner.SaveRequested;
            _spawners.Add(spawner);

            count++;
        }

        Debug.LogFormat("Loading enemies has been completed. Total spawned: {0}.", count);

        // Raised after loading finishes, even when no enemy was spawned.
        OnEnemiesInited?.Invoke();
    }

    /// <summary>
    /// Only the scavenger character changes the ranges. Equipping an item without a light
    /// component, or one whose Id is int.MaxValue, leaves the current ranges as they are. A light
    /// with GuardFarFront 20 gives FarFrontSight 80 + 20 = 100; each range is computed from its
    /// base value, so equipping again does not stack.
    /// </summary>
    private void TryChangeSightRange(Character character, bool state)
    {
        if (character == StaticTagFinder.ScavengeManager.ScavengerCharacter)
        {
            if (state)
            {
                if (character.Equipment.CurrentEquippedItem != null && character.Equipment.CurrentEquippedItem.Id != int.MaxValue)
                {
                    ItemComponentLight itemComponentLight = character.Equipment.CurrentEquippedItem.GetComponentOfType(ItemComponentType.Light) as ItemComponentLight;

                    if (itemComponentLight != null)
                    {
                        float farFrontMeters = itemComponentLight.GuardFarFront;
                        float farSidesMeters = itemComponentLight.GuardFarSide;
                        float farBackMeters = itemComponentLight.GuardFarBack;

                        float closeFrontMeters = itemComponentLight.GuardCloseFront;
                        float closeSidesMeters = itemComponentLight.GuardCloseSide;
                        float closeBackMeters = itemComponentLight.GuardCloseBack;

                        FarFrontSight = 80 + farFrontMeters;
                        FarSidesSight = EnemyConstants.FarSidesSight + farSidesMeters;
                        FarBackSight = EnemyConstants.FarBackSight + farBackMeters;
                        CloseFrontSight = 37 + closeFrontMeters;
                        CloseSidesSight = EnemyConstants.CloseSidesSight + closeSidesMeters;
                        CloseBackSight = EnemyConstants.CloseBackSight + closeBackMeters;
                    }
                }
            }
            else
            {
                SetDefaultSightValues();
            }
        }
    }

    private void SetDefaultSightValues()
    {
        FarFrontSight = 80;
        FarSidesSight = EnemyConstants.FarSidesSight;
        FarBackSight = EnemyConstants.FarBackSight;
        CloseFrontSight = 37;
        CloseSidesSight = EnemyConstants.CloseSidesSight;
        CloseBackSight = EnemyConstants.CloseBackSight;
    }
}
