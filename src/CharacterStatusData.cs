/*
 * Holds a character selector (any character, the active one, or a given id) with a list of
 * statistics, built empty, copied from a model instance, or restored from a save-game row.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CharacterStatusData
{
    public bool AnyCharacter;
    public bool ActiveCharacter;
    public uint CharacterId;
    public List<Statistic> Statistics = new List<Statistic>();

    public CharacterStatusData()
    {
    }

    /// <summary>
    /// Builds a fresh list holding a new Statistic per source entry, so editing a copied statistic
    /// never changes the model's list; each field of Statistic is copied.
    /// </summary>
    public CharacterStatusData(CharacterStatusData modelData)
    {
        Statistics = new List<Statistic>();
        for (int i = 0; i < modelData.Statistics.Count; i++)
        {
            Statistics.Add(new Statistic(modelData.Statistics[i]));
        }
        AnyCharacter = modelData.AnyCharacter;
        ActiveCharacter = modelData.ActiveCharacter;
        CharacterId = modelData.CharacterId;
    }

    public CharacterStatusData(CharacterStatusDataSaveGameRow row)
    {
        Statistics = new List<Statistic>();
        // Each saved statistic row becomes a new Statistic, keeping the saved order.
        foreach (StatisticSaveGameRow stat in row.Statistics)
        {
            Statistics.Add(new Statistic(stat));
        }
        AnyCharacter = row.AnyCharacter;
        ActiveCharacter = row.ActiveCharacter;
        CharacterId = row.CharacterId;
    }
}
