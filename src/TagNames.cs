/// <summary>
/// Tags of scene objects, as set on the objects; constants so they can be used as switch cases.
/// </summary>
public static class TagNames
{
    public const string Character = "Character";
    public const string Enemy = "Enemy";
    public const string Building = "Building";
    public const string MainTerrain = "MainTerrain";
    public const string Animal = "Animal";
    public const string UiCharactersProgressBarsHolder = "UiCharactersProgressBarsHolder";
}
