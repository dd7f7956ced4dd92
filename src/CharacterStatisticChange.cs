/*
 * Serializable record of statistic changes for one character id, with an active flag. The copy
 * constructor rebuilds the list with a new Statistic per entry, so the copy's list can be changed
 * independently.
 */
using System.Collections.Generic;

[System.Serializable]
public class CharacterStatisticChange
{
    public uint CharacterId;
    public bool ActiveCharacter = true;
    public List<Statistic> StatisticsToChange = new List<Statistic>();

    public CharacterStatisticChange() { }
    public CharacterStatisticChange(CharacterStatisticChange modelData)
    {
        ActiveCharacter = modelData.ActiveCharacter;
        CharacterId = modelData.CharacterId;
        StatisticsToChange = new List<Statistic>();
        for (int i = 0; i < modelData.StatisticsToChange.Count; i++)
        {
            StatisticsToChange.Add(new Statistic(modelData.StatisticsToChange[i]));
        }
        
    }

}
