/// <summary>
/// Inventory click sound whose open condition is the character backpack window being open at click
/// time.
/// </summary>
public class BackpackInventoryButtonClickSound : InventoryButtonClickBase
{
    protected override ConditionSound _playOpenSoundCondition
    {
        get
        {
            return () => StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.IsWindowOpen();
        }
    }
}
