/*
 * Holds fixed tuning numbers for auto balancing: signed points for victories and losses, limits on
 * delay points, a weather pacing threshold, point weights per building type, rat trap modifiers
 * and caps, and bombardment bonuses. Every member is a compile-time constant except
 * BuildingPoints, which is a static dictionary keyed by building type cast to int.
 */
using System.Collections.Generic;

public static class AutoBalancerConstants
{
	/// <summary>
	/// Losses carry positive points and victories negative ones, and the big variant of each is
	/// twice the size of the small one.
	/// </summary>
	public const int BigLossPoints = 2;
	public const int SmallLossPoints = 1;

	public const int SmallVictoryPoints = -1;
	public const int BigVictoryPoints = -2;

	/// <summary>
	/// Delay points span MinDelayPoints -4 up to MaxDelayPoints 1, so the range reaches much
	/// further below zero than above it.
	/// </summary>
	public const int MaxDelayPoints = 1;
	public const int MinDelayPoints = -4;
	public const int MinWeatherPacingNumber = 6;
	public const int WeatherBValueModified = -5;
	/// <summary>
	/// Keys are CityBuildingType values cast to int, so lookups must cast the enum the same way,
	/// and indexing a type that has no entry throws KeyNotFoundException. The field is static but
	/// not readonly, so any code can replace or edit the table at run time.
	/// </summary>
	public static Dictionary<int, int> BuildingPoints = new Dictionary<int, int>()
	{
		{(int)CityBuildingType.FortifiedHouse, 0},
		{(int)CityBuildingType.FortifiedHouseUpgraded, 1},
		{(int)CityBuildingType.Storehouse, 1},
		{(int)CityBuildingType.StorehouseUpgraded, 3},
		{(int)CityBuildingType.MenInn, 1},
		{(int)CityBuildingType.MenInnUpgraded, 3},
		{(int)CityBuildingType.WomenInn, 1},
		{(int)CityBuildingType.WomenInnUpgraded, 3},
		{(int)CityBuildingType.Catapult, 1},
		{(int)CityBuildingType.CatapultUpgraded, 3},
		{(int)CityBuildingType.HospitalBanner, 1},
		{(int)CityBuildingType.HospitalBannerUpgraded, 1},
		{(int)CityBuildingType.HospitalBannerUpgradedAlternative, 3},
		{(int)CityBuildingType.HospitalHat, 0},
		{(int)CityBuildingType.HospitalHatUpgraded, 0},
		{(int)CityBuildingType.CastleAlterBuilding, 2},
		{(int)CityBuildingType.RatTrap, 1},
		{(int)CityBuildingType.RatTrap2, 3},
		{(int)CityBuildingType.RatTrapUpgraded, 1},
		{(int)CityBuildingType.Trebuchet, 1},
		{(int)CityBuildingType.TribalHut, 3},
		{40, 2},
		{(int)CityBuildingType.WatchTower, 1},
		{(int)CityBuildingType.WatchTowerUpgraded, 3},
		{(int)CityBuildingType.WallWithBarbecue, 3}
	};

	/// <summary>
	/// These are floats, so dividing by RatTrapItemsValueDivider or RatTrapCaracassValueDivider
	/// keeps the fractional part instead of truncating.
	/// </summary>
	public const float RatTrapItemsValueModifierBase = 1f;
	public const float RatTrapItemsValueModifier = 1.30f;
	public const float RatTrapItemsValueDivider = 30f;
	public const float RatTrapCaracassValueDivider = 50f;
	public const float RatTrapThirstOrHungryCharacterMultiplier = 2f;
	/// <summary>
	/// Rat trap balancer values are bounded between -1 and 12.
	/// </summary>
	public const int RatTrapMaxBalancerValue = 12;
	public const int RatTrapMinBalancerValue = -1;
	public const int RatTrapRatCaughtBetterCap = 2;
	public const int RatTrapRatCaughtWorseCap = 1;

	public const int BombardmentTrebuchetBonus = 3;
	public const int BombardmentStorehouseLevelTwoBonus = 2;
	public const int BombardmentBastionArmourIssues = 3;
	public const int BombardmentBasitonWaterFoodIssues = 3;
	public const int ArrowsShootingTerrainAndObjects = 20;
}
