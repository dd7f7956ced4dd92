/// <summary>
/// Four status selectors valued 0 to 3: AnySingle, AnyMultiple, then Pig and Chicken.
/// </summary>
public enum AnimalStatusType
{
	AnySingle,
	AnyMultiple,
	Pig,
	Chicken
}
