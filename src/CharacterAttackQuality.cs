/// <summary>
/// Attack quality grades, with NONE at 0 as the default value.
/// </summary>
public enum CharacterAttackQuality
{
	NONE,
	GoodAttack,
	BadAttack,
	NoAttack
}
