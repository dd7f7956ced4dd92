// Prefabs of the gameplay: the character (CharactersManager.CharacterPrefab) and what a character leaves or carries.
using UnityEngine;
using UnityEngine.AI;

namespace Start
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// What the movement clips do: they carry a body forward at the speeds the game's constants name
        /// (ControllerConstants, units a second) for the animator's "Motion" blend (1 walk, 2 run, 3 sprint).
        /// </summary>
        static void RegisterAnimations()
        {
            // Root motion for every animator is its forward direction scaled by the speed that
            // MotionSpeed reads off the animator's current "Motion" float.
            EngineHost.SetRootMotion(animator => animator.transform.forward * MotionSpeed(animator.GetFloat("Motion")));
        }

        static float MotionSpeed(float motion)
        {
            float[] speeds = { 0f, ControllerConstants.WalkSpeedInUnits, ControllerConstants.RunSpeedInUnits, ControllerConstants.SprintSpeedInUnits };
            // Motion is clamped to 0–3 first, so a negative value gives speed 0 and anything above
            // 3 gives sprint speed.
            motion = Mathf.Clamp(motion, 0f, 3f);
            // Limiting the step to 2 keeps step + 1 within the four speeds. At motion 3, step is 2
            // and the blend fraction is 1, which yields exactly the sprint speed instead of
            // reading past the array.
            int step = Mathf.Min(2, (int)motion);
            // This is a linear blend between neighbouring speeds: motion 1.5 gives step 1 and
            // halfway between walk and run, and motion 0.5 gives half the walk speed.
            return Mathf.Lerp(speeds[step], speeds[step + 1], motion - step);
        }

        /// <summary>
        /// The playable character: the body with its navigation agent and collider, the action state machine and
        /// animation, statistics, backpack and visible equipment, speech, the fight and death parts, the fog-of-war
        /// sight and the selection ring.
        /// </summary>
        public static GameObject Character()
        {
            return MainScene.Prefab("Character", go =>
            {
                go.tag = "Character";
                Character character = go.AddComponent<Character>();
                CharacterAction action = go.AddComponent<CharacterAction>();
                character.Action = action;
                // Character and CharacterAction hold references to each other, and both are set
                // here.
                action.Character = character;
                action.NavMeshAgent = go.AddComponent<NavMeshAgent>();
                action.NavMeshAgent.speed = 6f;
                action.NavMeshAgent.stoppingDistance = 0.5f;
                action.CapsuleCollider = go.AddComponent<CapsuleCollider>();
                action.InteractionAudioSource = go.AddComponent<AudioSource>();
                action.SelectionIndicator = Make.Child(go.transform, "SelectionIndicator");
                action.SelectionIndicator.SetActive(false);
                // The fog-of-war collider is the same capsule as the navigation body, not a
                // separate one.
                character.FovCollider = action.CapsuleCollider;
                // A separate child capsule is used for clicks, tagged like the root and on layer
                // 25. With height 2 centred at y 1, it spans from the feet (0) to 2 units up.
                GameObject click = Make.Child(go.transform, "ClickCollider", typeof(CapsuleCollider));
                click.tag = "Character";
                click.layer = 25;
                click.GetComponent<CapsuleCollider>().height = 2f;
                click.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
                character.Statistics = go.AddComponent<CharacterStatistics>();
                character.Equipment = go.AddComponent<CharacterEquipmentOld>();
                // The backpack is an Inventory on the same object, marked as the Backpack place;
                // the action shares this one equipment object.
                character.Equipment.Backpack = go.AddComponent<Inventory>();
                character.Equipment.Backpack.ItemPlace = ItemContainer.Backpack;
                action.Equipment = character.Equipment;
                character.VisibileEquipment = go.AddComponent<CharacterEquipment>();
                character.VisibileEquipment.Animator = go.AddComponent<Animator>();
                character.VisibileEquipment.Animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animations/Character");
                CharacterLook(character.VisibileEquipment);
                character.Speech = go.AddComponent<CharacterSpeech>();
                character.CharacterDie = go.AddComponent<CharacterDie>();
                character.Noise = go.AddComponent<CharacterNoise>();
                character.CharacterSightRange = go.AddComponent<CharacterSightRange>();
                // This uses GetComponent rather than AddComponent, so the field holds a FowTarget
                // only if one is already on the object at this point; otherwise it is null.
                character.FowTarget = go.GetComponent<FowTarget>();
                character.HighlighterReference = go.AddComponent<HighlightingSystem.Highlighter>();
                character.MecanimControllerPrefab = go.AddComponent<MecanimController>();
                // One animator is shared: the visible equipment and the mecanim controller drive
                // the same component that got the "Animations/Character" controller.
                character.MecanimControllerPrefab.Animator = character.VisibileEquipment.Animator;
                action.MecanimController = character.MecanimControllerPrefab;
                character.ProgressBarHolder = Make.Child(go.transform, "ProgressBarHolder").transform;
                // The progress bar holder sits 2.2 units up, just above the top of the 2-unit
                // click capsule.
                character.ProgressBarHolder.localPosition = new Vector3(0f, 2.2f, 0f);
                action.ProgressBar = go.AddComponent<CharacterProgressBar>();
                action.SleepOnGround = go.AddComponent<SleepingObject>();
                action.SleepOnGround.SleepInPlace = true;
                action.FightingObject = go.AddComponent<FightingObject>();
                action.EatingObject = go.AddComponent<EatingObject>();
                CharacterAtNight(go);
                // WirePrefab runs last, after every component above is on the object.
                MainScene.WirePrefab(go, 2);
            });
        }
    }
}
