/// <summary>
/// Kinds of inventory slot, from default to the water skin.
/// </summary>
public enum InventorySlotType
{
	Default,
	Hand,
	Ammo,
	CommonInventory,
	WaterSkin
}
