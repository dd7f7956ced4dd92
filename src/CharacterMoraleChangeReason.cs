/// <summary>
/// Reasons a character's morale changes, with None as zero.
/// </summary>
public enum CharacterMoraleChangeReason
{
	None,
	DeathOfFriend,
	AfterOldDeath,
	AfterSuicide,
	RunAway,
	EatingWithSomeone,
	Fireplace
}
