/// <summary>
/// End-of-game summary rows, counting collected piles, kills, unlocks, zones visited, buildings,
/// survivors, bastion strength and battles won.
/// </summary>
public enum GameSummaryLabelType
{
    CollectedPiles,
    CollectedTreasurePiles,
    BurnedBodies,
    KilledIsmirs,
    UnlockedTextEvents,
    UnlockedCharacters,
    UnlockedTraders,
    VisitedZones,
    BuildingsBuilt,
    BuildingsUpgraded,
    CharactersSurvived,
    CharactersDied,
    AnimalsSurvived,
    FinalBastionStrength,
    HighestBastionStrength,
    BattlesWon,
}
