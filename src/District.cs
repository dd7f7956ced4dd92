/// <summary>
/// Districts with fixed values 0 to 11, so reordering lines never changes any stored number.
/// </summary>
public enum District
{
	None = 0,
	Castle = 1,
	Marketplace = 2,
	Cheapside = 3,
	TheCraftsDistrict = 4,
	TheHarbour = 5,
	TheFilthies = 6,
	TheGoldenCorner = 7,
	TheTempleOfTheForefather = 8,
	TheHighCity = 9,
	TheLowTown = 10,
	TarSmokersIsle = 11
}
