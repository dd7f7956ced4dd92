/// <summary>
/// Four detail tabs valued 0 to 3, with Defenders first.
/// </summary>
public enum BastionDetailsTab
{
	Defenders,
	Fortifications,
	Armament,
	Victualling
}
