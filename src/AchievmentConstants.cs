/// <summary>
/// Holds named compile-time constants for achievement checks: IDs for items, nodes, buildings and a
/// workshop, plus count and point values. Seven of them are uint character unlock IDs and the rest
/// are int, so callers must compare them against values of the matching type.
/// </summary>
public class AchievmentConstants
{
    public const int BattleBigSuccessId = 1;
    public const int BastionPoints = 38;

    public const int ValuablesId = 510;

    public const int ValuablesCount = 5;

    public const int WorkshopIdToCheckBuildings = 19;
    public const uint UnlockCharacterRenaId = 5;
    public const uint UnlockCharacterGerardId = 13;
    public const uint UnlockCharacterDemetriusId = 6;
    public const uint UnlockCharacterMikelId = 7;
    public const uint UnlockCharacterJacobId = 3;
    public const uint UnlockCharacterKimbraId = 8;
    public const uint UnlockCharacterRoseId = 11;
    public const int CraftingSwordItemId = 407;
    public const int CraftingHeavyArmorItemId = 504;

    public const int GalvikReturnsRootNodeId = 2006;
    public const int GalvikReturnsButtonNodeId = 11;
    public const int BigVictoryRootNodeId = 2007;
    public const int BigVictoryNarrationNodeId = 2;
    public const int BuildingArmoury2Id = 4;

}
