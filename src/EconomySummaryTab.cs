/// <summary>
/// Tabs of the economy summary: warehouses, items and recipes.
/// </summary>
public enum EconomySummaryTab
{
	Warehouses,
	Items,
	Recipes
}
