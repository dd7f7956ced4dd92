/// <summary>
/// Three animal kinds valued 0 to 2, with Chicken as the default.
/// </summary>
public enum AnimalType
{
	Chicken,
	Pig,
	Rat
}
