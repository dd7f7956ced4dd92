/// <summary>
/// Item categories, with None as zero.
/// </summary>
public enum ItemCategory
{
	None,
	Resource,
	WoodResources,
	BuildingMaterials,
	TextilesAndGreens,
	Water,
	Food,
	Medicine,
	Armament,
	Other
}
