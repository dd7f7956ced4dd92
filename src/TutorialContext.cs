/// <summary>
/// Situation a tutorial belongs to. TutorialsManager stores one finished-bit per value in 32-bit
/// slots indexed by the int value, so values must stay as they are; None (0) means no tutorial.
/// The order after None is the order of the finished-tutorials list.
/// </summary>
public enum TutorialContext
{
    None,
    GameStart,
    Pile,
    Building,
    Crafting,
    Dormitory,
    AnimaRoom,
    RatTrap,
    WaterCollector,
    SecondCharacter,
    EconomySummary,
    ScavengePreparation,
    Scavenge,
    ScavengeGuards,
    ScavengeOnSeen,
    ScavengeBackToCastle,
    Bastion,
    BastionWalls,
    BastionFood,
    BastionFirstBattle,
    SecondBattle,
    Scouting,
    AdvancedScouting,
    Trebuchet,
    TrebuchetBattle,
}
