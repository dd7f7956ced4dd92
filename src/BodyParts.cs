/// <summary>
/// Twenty-one body-part slots valued 0 to 20, with Arms first and Cape last.
/// </summary>
public enum BodyParts
{
	Arms,
	ArmsUp,
	Beard,
	Ears,
	Foots,
	Hands,
	Head,
	Hairs,
	Legs,
	Torso,
	UpAss,
	UpLegs,
	Breasts,
	Helmet,
	Shoulders,
	Armor,
	Gloves,
	Pants,
	Boots,
	Belt,
	Cape
}
