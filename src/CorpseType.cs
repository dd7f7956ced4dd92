/// <summary>
/// Kinds of corpse, with None as zero meaning no corpse.
/// </summary>
public enum CorpseType
{
    None,
    CitizenSingle,
    CitizenMultiple,
    Hangman,
    AurochsProjectile
}
