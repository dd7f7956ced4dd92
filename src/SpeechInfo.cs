/*
 * Value type carrying what one speech needs: situation, speech type, an optional character name
 * tag and an optional position.
 */
using UnityEngine;

//informacje potrzebne przy generowaniu speechy
[System.Serializable]
public struct SpeechInfo
{
    public Situation Situation;

    public SpeechType SpeechType;

    public string CharacterNameTag;

    /// <summary>
    /// Excluded from serialization, so a serialized copy comes back with no transform, and the
    /// speech manager then uses the speaker's own transform.
    /// </summary>
    [System.NonSerialized]
    public Transform Transform;

    public SpeechInfo(Situation situation, SpeechType speechType, string characterNameTag, Transform transform)
    {
        Situation = situation;
        SpeechType = speechType;
        CharacterNameTag = characterNameTag;
        Transform = transform;
    }

    /// <summary>
    /// Constructors without a name tag or transform set those fields to null explicitly.
    /// </summary>
    public SpeechInfo(Situation situation, SpeechType speechType, string characterNameTag)
    {
        Situation = situation;
        SpeechType = speechType;
        CharacterNameTag = characterNameTag;
        Transform = null;
    }

    public SpeechInfo(Situation situation, SpeechType speechType, Transform transform)
    {
        Situation = situation;
        SpeechType = speechType;
        Transform = transform;
        CharacterNameTag = null;
    }

    public SpeechInfo(Situation situation, SpeechType speechType)
    {
        Situation = situation;
        SpeechType = speechType;
        CharacterNameTag = null;
        Transform = null;
    }
}
