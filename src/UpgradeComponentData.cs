/*
 * Holds upgrade settings: a cost list, a time of 20, a next building ID of -1, and a Recipe left
 * out of XML serialization.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


public class UpgradeComponentData : BuildingComponentDataBase
{
	[XmlIgnore] public RecipeData Recipe;

	public List<ItemInfo> UpgradeCost = new List<ItemInfo>();
	public float UpgradeTime = 20;

	public int NextBuildingId = -1;

	public UpgradeComponentData() : base() { }
	public UpgradeComponentData(BuildingType type) : base(type) { }
	/// <summary>
	/// Copies the build-up's item list into a new list and takes its upgrading time; the other
	/// fields keep their defaults.
	/// </summary>
	public UpgradeComponentData(BuildUp buildUp)
	{
		BuildingType = BuildingType.Upgrade;
		UpgradeCost = new List<ItemInfo>(buildUp.ItemsForUpgrade);
		UpgradeTime = buildUp.UpgradingTime;
	}

}
