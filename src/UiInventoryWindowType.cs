/// <summary>
/// Kind of inventory window. Default is 0; common inventory windows never get the take all and
/// leave all buttons.
/// </summary>
public enum UiInventoryWindowType
{
	Default,
	CommonInventory
}
