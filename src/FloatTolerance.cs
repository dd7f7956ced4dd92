/// <summary>
/// Groups named float thresholds as compile-time constants so that comparisons elsewhere share one
/// tolerance per purpose, ranging from 0.0001 up to 1.0.
/// </summary>
public class FloatTolerance
{
    public const float Default = 0.0001f;
    public const float AnimatorSync = 0.01f;
    public const float SmoothMobsPosition = 0.3f;
    public const float SmoothMobsRotation = 0.05f;
    public const float TerrainProgress = 0.01f;
    public const float Half = 0.5f;
    public const float OneTolerance = 1.0f;
    public const float OneFromTen = 0.1f;
    public const float OneFromTwenty = 0.05f;
}
