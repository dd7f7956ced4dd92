/*
 * ScriptableObject database of Speech entries looked up by numeric id, created from the
 * DBs/SpeechDB asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New SpeechDB", menuName = "DBs/SpeechDB")]
public class SpeechDB : ScriptableObject
{
    [SerializeField]
    public List<Speech> Speeches = new List<Speech>();

    public CharactersDatabase CharactersDatabase;
    public EnemyController EnemyController;

    [Header("Add speech")]
    public string newPrefabName;
    public int newId;
    public string newEnumName;
    public int newEnumId;
    public GameObject SpeechPrefab;

    /// <summary>
    /// Tries the fast path first: when the entry at index id exists and carries that same id, it is
    /// returned directly; otherwise the whole list is scanned.
    /// </summary>
    public Speech ReturnSpeechById(int id)
    {
        if (Speeches.Count > id)
        {
            if (Speeches[id] != null &&
                 Speeches[id].Id == id)
            {
                return Speeches[id];
            }
            else
                return FindSpeech(id);
        }
        else
            return FindSpeech(id);
    }

    private Speech FindSpeech(int id)
    {
        for (int i = 0; i < Speeches.Count; i++)
        {
            if (Speeches[i].Id == id)
            {
                return Speeches[i];
            }
        }
        // No entry has this id, so callers get null.
        return null;
    }
}
