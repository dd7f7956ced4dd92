using System;

[Serializable]
public class BastionStatusHistory
{
    /// <summary>
    /// Days are matched against Castle.Day when the requirement history is searched.
    /// </summary>
    public int Day; // day when it happened

    public int AllDefendersCount;
    public int HealthyDefendersCount;
    public int WoundedDefendersCount;
    public int DeadDefendersCount;

    public float Strength;
    public float FortificationsPoints;
    public float MaxFortificationsPoints;
    public float ArmamentPoints;
    public float MaxArmamentPoints;
    public float FoodPoints;
    public float MaxFoodPoints;
    public float WaterPoints;
    public float MaxWaterPoints;

    // also status in the same day is possible when morale is not counted
    public int Morale;
}
