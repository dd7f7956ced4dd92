/// <summary>
/// Three item tabs, from Fortifications at 0 through Victualling at 2.
/// </summary>
public enum BastionItemsTab
{
	Fortifications,
	Armament,
	Victualling
}
