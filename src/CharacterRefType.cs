/// <summary>
/// Character groups a lookup covers; values are sequential, not bit flags.
/// </summary>
public enum CharacterRefType
{
    Playable,
    Actor,
    Dead,
    PlayableAndActor,
	AllNotDead,
    All
}
