/*
 * Serializable pair of a character id and a speech id, set together by the constructor.
 */
using System;
using UnityEngine;

[Serializable]
public struct CustomSpeech
{    
    public int CharacterId;
    public int SpeechId;

    public CustomSpeech(int characterId, int speechId)
    {
        CharacterId = characterId;
        SpeechId = speechId;
    }
}
