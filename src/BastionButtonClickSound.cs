/// <summary>
/// Inventory click sound whose open condition is the Bastion window being open at click time.
/// </summary>
public class BastionButtonClickSound : InventoryButtonClickBase
{
    protected override ConditionSound _playOpenSoundCondition
    {
        get
        {
            return () => StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen();
        }
    }
}
