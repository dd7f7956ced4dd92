/// <summary>
/// Five feeding stages valued 0 to 4 in declaration order, with Full first.
/// </summary>
public enum AnimalFeedLevel
{
	Full,
	Hungry,
	VeryHungry,
	Starving,
	Dead
}
