/// <summary>
/// Keys of values kept in GlobalDataSave.
/// </summary>
public static class PrefKeys
{
    /// <summary>
    /// 1 once any game has been started (LoadingManager sets it when a game has loaded).
    /// </summary>
    public const string IsFirstGameEverStarted = "IsFirstGameEverStarted";
}
