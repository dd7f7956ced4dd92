/// <summary>
/// LayerMasks holds bit masks for physics queries, and Layers holds raw layer indices. A mask is
/// built by shifting 1 left by an index.
/// </summary>
public static class LayerMasks
{
    /// <summary>
    /// Shifting by the terrain index 14 gives the single-bit mask 16384.
    /// </summary>
    public static readonly int Terrain = 1 << Layers.Terrain;
    public static readonly int IndestructableModels = 1 << 15;
    /// <summary>
    /// The bitwise OR lets one raycast or overlap test hit both terrain and indestructible models.
    /// </summary>
    public static readonly int TerrainAndIndestructableModels = Terrain | IndestructableModels;
    /// <summary>
    /// The binary string is parsed in base 2 and sets only bit 12, the same bit as
    /// Layers.EnemyAndAnimals.
    /// </summary>
    public static readonly int OnlyEnemyLayerMasc = System.Convert.ToInt32("0000000000000000001000000000000", 2);
    public static readonly int ProjectileCollisions = 69632 | TerrainAndIndestructableModels;
}

/// <summary>
/// These are layer indices in the 0–31 range, not masks, so they must be shifted before being
/// passed as a layer mask.
/// </summary>
public static class Layers
{
    public static readonly int TransparentFX = 1;
    public static readonly int IgnoreRaycast = 2;
    public static readonly int Water = 4;
    public static readonly int Navcube = 1<<3;
    public static readonly int EnemyAndAnimals = 12;
    public static readonly int Terrain = 14;
    public static readonly int EditorObject = 20;
    public static readonly int NavmeshValidationEditor = 21;
    public static readonly int TemplateBuilding = 26;
    public static readonly int Projectile = 27;
}
