/// <summary>
/// Inventory click sound whose open condition is the common inventory window being open at click
/// time.
/// </summary>
public class CommonInventoryButtonClickSound : InventoryButtonClickBase
{
    protected override ConditionSound _playOpenSoundCondition
    {
        get
        {
            return () => StaticTagFinder.WindowsManager.UiWindowCommonInventory.IsWindowOpen();
        }
    }
}
