// Prefabs of the gameplay: the night enemies (EnemyDB.json names them) and the patrol waypoints and search points
// (EnemyController's prefabs).
using UnityEngine;
using UnityEngine.AI;

namespace Start
{
    public static partial class GamePrefabs
    {
        /// <summary>The guard prefabs by PrefabId (Enemies.xml).</summary>
        public const int GuardPrefabs = 3;

        static void RegisterEnemies()
        {
            for (int id = 0; id < GuardPrefabs; id++)
            {
                int prefabId = id;
                Register("Gameplay/Enemies/Guard" + prefabId, () => MainScene.Prefab("Guard" + prefabId, go => Guard(go, prefabId)));
            }
        }

        public static EnemyWaypoint EnemyWaypoint()
        {
            return MainScene.Prefab("EnemyWaypoint", go => go.AddComponent<EnemyWaypoint>()).GetComponent<EnemyWaypoint>();
        }

        public static EnemySearchpoint EnemySearchpoint()
        {
            return MainScene.Prefab("EnemySearchpoint", go => go.AddComponent<EnemySearchpoint>()).GetComponent<EnemySearchpoint>();
        }

        /// <summary>A patrolling guard: its agent, state machine, sight, hit points, look and click colliders.</summary>
        static void Guard(GameObject go, int prefabId)
        {
            EnemyPatrolFight guard = go.AddComponent<EnemyPatrolFight>();
            guard.PrefabId = prefabId;
            guard.NavMeshAgent = go.AddComponent<NavMeshAgent>();
            guard.NavMeshAgent.speed = 4f;
            guard.CapsuleClickCollider = go.AddComponent<CapsuleCollider>();
            guard.MecanimController = go.AddComponent<MecanimController>();
            guard.AiStateMachine = go.AddComponent<AiStateMachine>();
            guard.AiCharacterSearchHelper = go.AddComponent<AiStandartCharacterSearchHelper>();
            guard.AiSpeech = go.AddComponent<AiSpeech>();
            guard.ThisEnemyHitPoints = go.AddComponent<EnemyDie>();
            guard.Highlighter = go.AddComponent<HighlightingSystem.Highlighter>();
            guard.Equipment = go.AddComponent<CharacterEquipment>();
            guard.Equipment.Animator = go.AddComponent<Animator>();
            guard.Equipment.Animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animations/Guard");
            guard.MecanimController.Animator = guard.Equipment.Animator;
            guard.MecanimController.IsItEnemy = true;
            CharacterLook(guard.Equipment);
            guard.FoV = Make.Child<EnemyFOV>(go.transform, "FoV");
            MainScene.WirePrefab(go, 2);
        }
    }
}
