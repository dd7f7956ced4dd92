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

        /// <summary>A spot a searching guard walks to: its collider on the search points' layer (24), which guards look for around the scavenger.</summary>
        public static EnemySearchpoint EnemySearchpoint()
        {
            return MainScene.Prefab("EnemySearchpoint", go =>
            {
                go.layer = 24;
                go.AddComponent<SphereCollider>().isTrigger = true;
                go.AddComponent<EnemySearchpoint>();
            }).GetComponent<EnemySearchpoint>();
        }

        /// <summary>
        /// A patrolling guard (prefab 0 walks a patrol, 1 and 2 are guards): its agent, state machine, sight, hit points and
        /// the pile its body leaves, its animation (whose attack clip hits at the swing), its look on a child of its own (the
        /// look asks for its holder) with the rig whose bone 30 carries the health bar, the view cone (the cone's mesh, its
        /// radius half the cone's scale, rays that stop at the ground, walls and people, and see the scavenger's body on the
        /// people's layer), the torch it carries, the noise circle that shows it walking unseen, the point its head turns to,
        /// and the click colliders.
        /// </summary>
        static void Guard(GameObject go, int prefabId)
        {
            go.layer = Layers.EnemyAndAnimals;
            EnemyPatrolFight guard = go.AddComponent<EnemyPatrolFight>();
            guard.PrefabId = prefabId;
            guard.EnemyType = prefabId == 0 ? EnemyType.PatrolFight : EnemyType.Guard;
            guard.EditorIcon = Resources.Load<Sprite>("GUI_Icon_Enemy" + prefabId);
            guard.NavMeshAgent = go.AddComponent<NavMeshAgent>();
            guard.NavMeshAgent.speed = 4f;
            guard.NavMeshAgent.stoppingDistance = 1f;
            guard.CapsuleClickCollider = go.AddComponent<CapsuleCollider>();
            guard.CapsuleClickCollider.center = new Vector3(0f, 1f, 0f);
            guard.SphereClickCollider = go.AddComponent<SphereCollider>();
            guard.SphereClickCollider.enabled = false;
            guard.MecanimController = go.AddComponent<MecanimController>();
            guard.AiStateMachine = go.AddComponent<AiStateMachine>();
            guard.AiCharacterSearchHelper = go.AddComponent<AiStandartCharacterSearchHelper>();
            guard.AiSpeech = go.AddComponent<AiSpeech>();
            EnemyDie die = go.AddComponent<EnemyDie>();
            guard.ThisEnemyHitPoints = die;
            die.Enemy = guard;
            die.MecanimControllerPrefab = guard.MecanimController;
            die.PileObjectPrefab = Resources.Load<PileObject>("Gameplay/Piles/Pile9");
            die.CollidersToBeDisabledOnDead = new System.Collections.Generic.List<Collider> { guard.CapsuleClickCollider };
            guard.Highlighter = go.AddComponent<HighlightingSystem.Highlighter>();
            guard.MecanimController.Animator = go.AddComponent<Animator>();
            guard.MecanimController.Animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animations/Guard");
            guard.MecanimController.IsItEnemy = true;
            guard.MecanimController.CombatParticipant = guard;
            go.AddComponent<AttackClipEvent>();
            guard.Equipment = Make.Child(go.transform, "Model").AddComponent<CharacterEquipment>();
            guard.Equipment.Animator = guard.MecanimController.Animator;
            guard.MecanimController.VisibleEquipment = guard.Equipment;
            CharacterLook(guard.Equipment);
            var bones = new System.Collections.Generic.List<Transform>(guard.Equipment.PlayerRigBones);
            Transform rig = bones[0].parent;
            while (bones.Count < 32) bones.Add(Make.Child(rig, "Bone_" + (100 + bones.Count)).transform);
            bones[30].localPosition = new Vector3(0f, 2f, 0f);
            guard.Equipment.PlayerRigBones = bones.ToArray();

            guard.FoV = Make.Child(go.transform, "FoV", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<EnemyFOV>();
            guard.FoV.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            guard.FoV.transform.localScale = new Vector3(2f * 80f, 1f, 2f * 80f);
            guard.FoV.GetComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("EnemyFovMaterial");
            guard.FoV.Resolution = 0.5f;
            guard.FoV.RayCastUpdateDelay = 0.1f;
            guard.FoV.ObstacleMask = (1 << 14) | (1 << 15) | (1 << 16);
            guard.FoV.PlayerLayer = 16;

            guard.PointToLookAtHolder = Make.Child<PartCircleRotate>(go.transform, "PointToLookAtHolder");
            guard.PointToLookAtHolder.RotatingPoint = Make.Child(guard.PointToLookAtHolder.transform, "RotatingPoint");
            guard.PointToLookAtHolder.RotatingPoint.transform.localPosition = new Vector3(0f, 1.7f, 5f);
            guard.LookAtIK = go.AddComponent<RootMotion.FinalIK.LookAtIK>();

            AiTorch torch = go.AddComponent<AiTorch>();
            torch.Eq = guard.Equipment;
            torch.Light = Make.Child(go.transform, "TorchLight", typeof(Light)).GetComponent<Light>();
            torch.Light.gameObject.AddComponent<AiTorchForwarder>();
            die.Torch = torch;
            NoiseCircle noise = Make.Child(go.transform, "NoiseCircle", typeof(ParticleSystem)).AddComponent<NoiseCircle>();
            noise.ParticleSystem = noise.GetComponent<ParticleSystem>();
            noise.EnemyDie = die;
            MainScene.WirePrefab(go, 2);
        }
    }
}
