namespace SiegeLog
{
    /// <summary>
    /// Kind of log kept in a game's save folder; SaveLog maps each kind to its file name.
    /// </summary>
    public enum SaveLogType
    {
        Bastion,
        Crafting,
        Autobalancer,
    }
}
