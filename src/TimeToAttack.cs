/// <summary>
/// Stores an hour and minute, given directly or split from a minute total by division and remainder
/// with Castle.MinutesInHour.
/// </summary>
internal class TimeToAttack
{
    public TimeToAttack(int hour, int minute)
    {
        Hour = hour;
        Minute = minute;
    }

    public TimeToAttack(int minutes)
    {
        Hour = minutes / Castle.MinutesInHour;
        Minute = minutes % Castle.MinutesInHour;
    }

    public int Hour { get; private set; }

    public int Minute { get; private set; }
}
