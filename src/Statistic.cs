/*
 * Pairs a BaseStats name with a RelationshipOfOrder and a quantity, converts stat names from
 * strings, and builds a standard set of five statistics.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Statistic
{
    public BaseStats Name;
    public RelationshipOfOrder RelationshipOfOrder;
    public float Quantity;

    public Statistic()
    {
    }

    public Statistic(Statistic modelData)
    {
        Name = modelData.Name;
        RelationshipOfOrder = modelData.RelationshipOfOrder;
        Quantity = modelData.Quantity;
    }

    /// <summary>
    /// Parameters shadow the fields, hence the this. prefix; RelationshipOfOrder keeps its enum
    /// default.
    /// </summary>
    public Statistic(BaseStats Name, float Quantity)
    {
        this.Name = Name;
        this.Quantity = Quantity;
    }

    public Statistic(StatisticSaveGameRow row)
    {
        Name = row.Name;
        RelationshipOfOrder = row.RelationshipOfOrder;
        Quantity = row.Quantity;
    }

    /// <summary>
    /// Enum.IsDefined matches names case-sensitively, so "Hunger" yields BaseStats.Hunger while
    /// "hunger" or a numeric string such as "3" yields BaseStats.None.
    /// </summary>
    public static BaseStats ReturnStatisticFromString(string statisticName)
    {
        if (Enum.IsDefined(typeof(BaseStats), statisticName))
        {
            return (BaseStats)Enum.Parse(typeof(BaseStats), statisticName);
        }
        return BaseStats.None;
    }

    /// <summary>
    /// Returns five new statistics sharing one quantity, e.g. amount 50 gives Hunger, HitPoints,
    /// Fatigue, Thirst and Health each at 50.
    /// </summary>
    public static List<Statistic> GetListStatisticsInAmount(float amount = 100f)
    {
        return new List<Statistic>
        {
            new Statistic(BaseStats.Hunger, amount),
            new Statistic(BaseStats.HitPoints, amount),
            new Statistic(BaseStats.Fatigue, amount),
            new Statistic(BaseStats.Thirst, amount),
            new Statistic(BaseStats.Health, amount)
        };
    }
}
