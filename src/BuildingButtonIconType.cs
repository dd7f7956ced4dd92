/// <summary>
/// Building button icons: None is 0, TakeItems is 1, and Pile is 2.
/// </summary>
public enum BuildingButtonIconType
{
	None,
	TakeItems,
	Pile
}
