/// <summary>
/// Three behaviour types valued 0 to 2, with Tough as the default.
/// </summary>
public enum CharacterBehaviourType
{
	CharacterTypeTough,
	CharacterTypeCoward,
	CharacterTypeEmpathic
}
