/// <summary>
/// Struct used only as a holder for one compile-time animal constant, a cap of 200.
/// </summary>
public struct AnimalsConsts
{
	public const int BuildingNutritionalValueCap = 200;
}
