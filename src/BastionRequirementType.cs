/// <summary>
/// Six requirement kinds valued 0 to 5, with Strength first.
/// </summary>
public enum BastionRequirementType
{
	Strength,
	Soldiers,
	Defence,
	Armament,
	Approvisation,
	Morale
}
