// Prefabs of the gameplay at night: the weapons the guards draw (EnemyPatrolFight equips them by name).
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static partial class GamePrefabs
    {
        static readonly (string Name, GV.EquipmentType Type, GV.EquipmentSpecyficType Kind)[] GuardWeaponPieces =
        {
            ("prefab_BeardedAxe", GV.EquipmentType.OneHanded, GV.EquipmentSpecyficType.Axe),
            ("prefab_reflective_bow", GV.EquipmentType.Short, GV.EquipmentSpecyficType.Bow),
        };

        static void RegisterNight()
        {
            foreach (var piece in GuardWeaponPieces)
            {
                var p = piece;
                Register(p.Name, () => MainScene.Prefab(p.Name, go => EquipmentPiece(go, Slot.Weapon, p.Type, p.Kind, true)));
            }
        }

        /// <summary>
        /// What a character carries for the night: its body on the people's layer (16), which the guards' view cones see, its
        /// fighting part as the one its animation's attack clip hits for and its death part as the target its animation
        /// keeps the fighting distance for, and
        /// the holder of the cones that show the guards in hearing range (PlayerInHearingRangeManager, found in the
        /// character's children), with the prefab of such a cone.
        /// </summary>
        static void CharacterAtNight(GameObject go)
        {
            go.layer = 16;
            MecanimController animation = go.GetComponent<MecanimController>();
            animation.CombatParticipant = go.GetComponent<FightingObject>();
            animation.FightTarget = go.GetComponent<CharacterDie>();
            go.AddComponent<AttackClipEvent>();
            PlayerInHearingRangeManager hearing = Make.Child(go.transform, "HearingRanges").AddComponent<PlayerInHearingRangeManager>();
            hearing.PrefabRef = MainScene.Prefab("PlayerInHearingRange", p =>
            {
                PlayerInHearingRangePositioner positioner = p.AddComponent<PlayerInHearingRangePositioner>();
                positioner.Cone = Make.Child(p.transform, "Cone", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<PlayerInHearingRange>();
                positioner.Cone.GetComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("PlayerInHearingRangeMaterial");
                positioner.Cone.transform.localScale = new Vector3(4f, 1f, 4f);
                positioner.Cone.RayCastUpdateDelay = 0.1f;
                positioner.Cone.ObstacleMask = (1 << 14) | (1 << 15);
                positioner.Cone.PlayerLayer = 16;
            }).GetComponent<PlayerInHearingRangePositioner>();
        }

        /// <summary>
        /// The event of the attack clips, as the engine's animation would send it: the swing's hit ("Shake") reaches the
        /// animation's controller a fifth of a second after the release clip starts (the animator's "Armed" parameter is 4
        /// while the release plays).
        /// </summary>
        public sealed class AttackClipEvent : MonoBehaviour
        {
            const float HitTime = 0.2f;
            MecanimController _controller;
            float _releaseStart = -1f;
            bool _hit;

            void Awake() { _controller = GetComponent<MecanimController>(); }

            void Update()
            {
                if (_controller.Animator.GetInteger("Armed") != 4) { _releaseStart = -1f; return; }
                if (_releaseStart < 0f) { _releaseStart = Time.time; _hit = false; }
                if (!_hit && Time.time - _releaseStart >= HitTime)
                {
                    _hit = true;
                    _controller.Shake();
                }
            }
        }

        /// <summary>Where the town's hiding spots stand (barrels and carts a scavenger crouches in): beside the way from the
        /// southern scavenge point to the market, and by the guards' round.</summary>
        public static readonly Vector3[] HidingSpotPositions = { new Vector3(145f, MainScene.GroundHeight, -42f), new Vector3(128f, MainScene.GroundHeight, -8f) };

        /// <summary>The hiding spots of the environment's layer: each a HideObject with its model, the spot where the
        /// character crouches and its button's anchor.</summary>
        static void HidingSpots(GameObject layer)
        {
            for (int i = 0; i < HidingSpotPositions.Length; i++)
            {
                GameObject spot = Make.Child(layer.transform, "HidingSpot" + (i + 1));
                spot.transform.localPosition = HidingSpotPositions[i];
                HideObject hide = SmallInteractive<HideObject>(spot);
                hide.Workplace = hide.WorkPoint;
                hide.SceneModel = Make.Child(spot.transform, "Model", typeof(MeshRenderer));
            }
        }

        /// <summary>The shelter's roof ("keeps the rain off"): the weather's check for rain looks up from a character and
        /// finds it (SickFromRainAvoider on its collider).</summary>
        static void ShelterRoof(GameObject building)
        {
            GameObject roof = Make.Child(building.transform, "Roof", typeof(BoxCollider));
            roof.transform.localPosition = new Vector3(0f, 4f, 0f);
            BoxCollider box = roof.GetComponent<BoxCollider>();
            box.size = new Vector3(8f, 0.5f, 8f);
            box.isTrigger = true;
            roof.AddComponent<SickFromRainAvoider>();
        }

        /// <summary>The guards' weapons, for the equipment cache.</summary>
        public static List<GameObject> GuardWeapons()
        {
            var list = new List<GameObject>();
            foreach (var piece in GuardWeaponPieces) list.Add(Resources.Load<GameObject>(piece.Name));
            return list;
        }
    }
}
