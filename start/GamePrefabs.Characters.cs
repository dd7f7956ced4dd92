// Prefabs of the gameplay: the character (CharactersManager.CharacterPrefab) and what a character leaves or carries.
using UnityEngine;
using UnityEngine.AI;

namespace Start
{
    public static partial class GamePrefabs
    {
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
                action.Character = character;
                action.NavMeshAgent = go.AddComponent<NavMeshAgent>();
                action.NavMeshAgent.speed = 6f;
                action.NavMeshAgent.stoppingDistance = 0.5f;
                action.CapsuleCollider = go.AddComponent<CapsuleCollider>();
                action.InteractionAudioSource = go.AddComponent<AudioSource>();
                action.SelectionIndicator = Make.Child(go.transform, "SelectionIndicator");
                action.SelectionIndicator.SetActive(false);
                character.FovCollider = action.CapsuleCollider;
                character.Statistics = go.AddComponent<CharacterStatistics>();
                character.Equipment = go.AddComponent<CharacterEquipmentOld>();
                character.Equipment.Backpack = go.AddComponent<Inventory>();
                character.Equipment.Backpack.ItemPlace = ItemContainer.Backpack;
                action.Equipment = character.Equipment;
                character.VisibileEquipment = go.AddComponent<CharacterEquipment>();
                character.VisibileEquipment.Animator = go.AddComponent<Animator>();
                CharacterLook(character.VisibileEquipment);
                character.Speech = go.AddComponent<CharacterSpeech>();
                character.CharacterDie = go.AddComponent<CharacterDie>();
                character.Noise = go.AddComponent<CharacterNoise>();
                character.CharacterSightRange = go.AddComponent<CharacterSightRange>();
                character.FowTarget = go.GetComponent<FowTarget>();
                character.HighlighterReference = go.AddComponent<HighlightingSystem.Highlighter>();
                character.MecanimControllerPrefab = go.AddComponent<MecanimController>();
                action.MecanimController = character.MecanimControllerPrefab;
                character.ProgressBarHolder = Make.Child(go.transform, "ProgressBarHolder").transform;
                character.ProgressBarHolder.localPosition = new Vector3(0f, 2.2f, 0f);
                action.ProgressBar = go.AddComponent<CharacterProgressBar>();
                action.SleepOnGround = go.AddComponent<SleepingObject>();
                action.SleepOnGround.SleepInPlace = true;
                action.FightingObject = go.AddComponent<FightingObject>();
                action.EatingObject = go.AddComponent<EatingObject>();
                MainScene.WirePrefab(go, 2);
            });
        }
    }
}
