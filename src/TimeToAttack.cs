internal class TimeToAttack
{
    public TimeToAttack(int hour, int minute)
    {
        Hour = hour;
        Minute = minute;
    }

    /// <summary>
    /// Splits a minute count; 135 gives 2:15. Hours are not wrapped at 24.
    /// </summary>
    public TimeToAttack(int minutes)
    {
        Hour = minutes / 60;
        Minute = minutes % 60;
    }

    public int Hour { get; private set; }

    public int Minute { get; private set; }
}
