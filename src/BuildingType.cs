/// <summary>
/// Building kinds valued 0 to 22, with None first and distinct from Default at 1.
/// </summary>
public enum BuildingType
{
	None,
	Default,
	Shelter,
	ActiveCrafting,
	PassiveCrafting,
	Expedition,
	RainCollector,
	RatTrap,
	Drinking,
	Warehouse,
	Workshop,
	Upgrade,
	Repair,
	Dormitory,
	EatingPlace,
	AnimalRoom,
	Water,
	Rummage,
	Demolish,
	Ballista,
	Pantry,
	Trebuchet,
	Dismantle
}
