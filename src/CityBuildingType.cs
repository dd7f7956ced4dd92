/// <summary>
/// Buildings of the castle by their building data id (BuildingBaseData.Id); the auto balancer
/// keys its building points by these int values. The ids skip those the code already gives to
/// other buildings: 4 (the second armoury, AchievmentConstants.BuildingArmoury2Id), 19 (the
/// workshop, AchievmentConstants.WorkshopIdToCheckBuildings) and 40 (listed on its own in
/// AutoBalancerConstants.BuildingPoints), and they rise in the order that table lists them.
/// </summary>
public enum CityBuildingType
{
    FortifiedHouse = 5,
    FortifiedHouseUpgraded,
    Storehouse,
    StorehouseUpgraded,
    MenInn,
    MenInnUpgraded,
    WomenInn,
    WomenInnUpgraded,
    Catapult,
    CatapultUpgraded,
    HospitalBanner,
    HospitalBannerUpgraded,
    HospitalBannerUpgradedAlternative,
    HospitalHat,
    HospitalHatUpgraded = 20,
    CastleAlterBuilding,
    RatTrap,
    RatTrap2,
    RatTrapUpgraded,
    Trebuchet,
    TribalHut,
    WatchTower = 41,
    WatchTowerUpgraded,
    WallWithBarbecue,
}
