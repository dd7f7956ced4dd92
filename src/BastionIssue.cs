/// <summary>
/// Thirteen bastion problem kinds, valued 0 to 12 in declaration order.
/// </summary>
public enum BastionIssue
{
	Morale,
	Food,
	Water,
	FoodRecovering,
	WaterRecovering,
	Wounded,
	Sick,
	Scouting,
	Armour,
	NoArrows,
	LackOfArrows,
	Weapon,
	Fortifications
}
