/// <summary>
/// Three character kinds, without the combined groups that CharacterRefType has.
/// </summary>
public enum CharacterType
{
    Playable,
    Actor,
    Dead
}
