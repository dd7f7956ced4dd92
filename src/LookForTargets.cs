/// <summary>
/// What an entity looks for as a target: nothing, a character or a torch.
/// </summary>
public enum LookForTargets
{
    None,
    Character,
    Torch
}
