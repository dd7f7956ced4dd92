/// <summary>
/// Idle animation styles: normal, drunk or minimal.
/// </summary>
public enum IdleAnimationType
{
    Normal,
    Drunk,
    Minimal
}
