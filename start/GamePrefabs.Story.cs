// Prefabs loaded from Resources by path: the characters' speeches, which the speech database (src/Resources/SpeechDB.json)
// lists by these paths and the characters' data (CharactersDB.xml, Speeches) name by id.
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static partial class GamePrefabs
    {
        static void RegisterSpeeches()
        {
            Register("Speeches/StartCollectPile", () => Speech(1, Situation.StartCollectPile, "SpeechStartCollectPile1", "SpeechStartCollectPile2"));
        }

        /// <summary>A speech: the lines (translation terms) a character says, one picked at random, in one situation.</summary>
        static GameObject Speech(int id, Situation situation, params string[] texts)
        {
            return MainScene.Prefab("Speech" + situation, go =>
            {
                Speech speech = go.AddComponent<Speech>();
                speech.Id = id;
                speech.Situation = situation;
                speech.Texts = new List<string>(texts);
            });
        }
    }
}
