/// <summary>
/// Tabs of the economy editor, from workshops to traders.
/// </summary>
public enum EconomyTab
{
	Wokrshops,
	CommonInventory,
	Items,
	Lootpacks,
	Traders
}
