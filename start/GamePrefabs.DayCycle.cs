// Prefabs of the gameplay: what a character leaves when it dies (the body that rots until it is burnt, and the pile its
// backpack becomes).
using UnityEngine;

namespace Start
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// Gives the character prefab its body: a hidden child with the rotting corpse (burnt from its own button) and the
        /// pile that holds the backpack's items, both shown when the character dies.
        /// </summary>
        public static void CharacterBody(Character character)
        {
            EngineHost.MakePrefab(() =>
            {
                GameObject body = Make.Child(character.transform, "Body");
                Corpse(body);
                PileObject pile = body.AddComponent<PileObject>();
                pile.Data = body.AddComponent<PileDataContainer>();
                pile.Data.PrefabName = body.name;
                pile.PileType = PileType.PlayerBody;
                pile.Inventory = character.Equipment.Backpack;
                pile.CharacterEquipment = character.Equipment;
                pile.RottingCorpse = body.GetComponent<RottingCorpse>();
                pile.Model = pile.RottingCorpse.Model;
                pile.WorkPoint = body.GetComponent<BurnCorpseObject>().WorkPoint;
                pile.ButtonPlace = body.GetComponent<BurnCorpseObject>().ButtonPlace;
                pile.enabled = false;
                character.RottingCorpsePrefab = pile.RottingCorpse;
                character.PileObjectPrefab = pile;
                MainScene.FillSerializedDefaults(body, true);
                body.SetActive(false);
                return character.gameObject;
            });
        }
    }
}
