/// <summary>
/// Health bands from Healthy to Dead in worsening order, with None as zero.
/// </summary>
public enum HealthLevels
{
    None,
    Healthy,
    Grazed,
    Wounded,
    Bloodied,
    NearDeath,
    Dead
}
