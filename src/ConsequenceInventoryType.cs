/// <summary>
/// Which inventory a consequence applies to, from current inventory to bastion storage.
/// </summary>
public enum ConsequenceInventoryType
{
    CurrentInventory,
    CommonInventory,
    Backpack,
    BastionPanelInventory,
    BastionBoxInventory
}
