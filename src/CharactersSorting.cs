/*
 * Four comparers that order CharacterStatistics ascending by a single stat: HitPoints, Health,
 * Thirst and Hunger. Each returns 0 when equal, 1 when x is larger and -1 when smaller, so
 * List.Sort puts the lowest value first. For example, HitPoints 30, 10, 20 sort to 10, 20, 30.
 */
using System.Collections.Generic;
using UnityEngine;

// IT HAS TO BE LEFT SHARPONLY!!! DAS IST ANWESEND

public class CharacterWoundComparer : IComparer<CharacterStatistics>
{
    /// <summary>
    /// Ties return 0, so the sort decides the order of equal stats.
    /// </summary>
    public int Compare(CharacterStatistics x, CharacterStatistics y)
    {
        if (x.HitPoints == y.HitPoints)
            return 0;
        else if (x.HitPoints > y.HitPoints)
            return 1;
        else if (x.HitPoints < y.HitPoints)
            return -1;
        else
            return 0;
    }
}

public class CharacterSicknessComparer : IComparer<CharacterStatistics>
{
    public int Compare(CharacterStatistics x, CharacterStatistics y)
    {
        if (x.Health == y.Health)
            return 0;
        else if (x.Health > y.Health)
            return 1;
        else if (x.Health < y.Health)
            return -1;
        else
            return 0;
    }
}

public class CharacterThirstComparer : IComparer<CharacterStatistics>
{
    public int Compare(CharacterStatistics x, CharacterStatistics y)
    {
        if (x.Thirst == y.Thirst)
            return 0;
        else if (x.Thirst > y.Thirst)
            return 1;
        else if (x.Thirst < y.Thirst)
            return -1;
        else
            return 0;
    }
}


public class CharacterHungerComparer : IComparer<CharacterStatistics>
{
    public int Compare(CharacterStatistics x, CharacterStatistics y)
    {
        if (x.Hunger == y.Hunger)
            return 0;
        else if (x.Hunger > y.Hunger)
            return 1;
        else if (x.Hunger < y.Hunger)
            return -1;
        else
            return 0;
    }
}
    // nie usuwaj mnie 
    //    _   
    //  _( )_ 
    //   |||   /\_/\
    // __|||__(= ^.^=)
    //(---------)>(")
    // """""""""   """
