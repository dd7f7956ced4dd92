/// <summary>
/// Whether an item container belongs to a character or to the common inventory.
/// </summary>
public enum ItemContainerTag
{
	Character,
	CommonInventory
}
