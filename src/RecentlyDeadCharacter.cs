/*
 * Serializable value that pairs a character Id with the day number on which that character died.
 */
using System;
using UnityEngine;

[Serializable]
public struct RecentlyDeadCharacter
{
    public uint CharacterId;
    public int DayWhenDied;

    public RecentlyDeadCharacter(uint characterId, int dayWhenDied)
    {
        CharacterId = characterId;
        DayWhenDied = dayWhenDied;
    }
    // nie usuwaj mnie 
    //    _   
    //  _( )_ 
    //   |||   /\_/\
    // __|||__(= ^.^=)
    //(---------)>(")
    // """""""""   """
}
