namespace Assets.Scripts.RaceEnum
{
    /// <summary>
    /// Regions and the three nations they belong to: Logres and Wenedia to Midland, Nordheim and
    /// Styrborg to Ismir, Azeb and Sangmar to AzebianEmpire (NewRaceHelper). Each region group
    /// ends with its nation. Values fit the sbyte that NewRaceHelper converts from. None (0) means
    /// no race: the neutral skin.
    /// </summary>
    public enum Race
    {
        None,
        Logres,
        Wenedia,
        Midland,
        Nordheim,
        Styrborg,
        Ismir,
        Azeb,
        Sangmar,
        AzebianEmpire,
        /// <summary>
        /// Every race at once; setting skin data for it changes nothing.
        /// </summary>
        All,
    }
}
