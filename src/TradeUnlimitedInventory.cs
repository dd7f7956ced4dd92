/// <summary>
/// Unlimited inventory that is active only while trading. On top of the base behavior it also
/// animates and refreshes the trade window, and it ignores the item passed to RefreshWindow.
/// </summary>
public class TradeUnlimitedInventory : UnlimitedInventory
{
    public override bool IsActive
    {
        get
        {
            return StaticTagFinder.InventoryManager.IsTradeActive;
        }
    }

    protected override void PlayScaleImageAnimationForItem(Item item)
    {
        base.PlayScaleImageAnimationForItem(item);

        StaticTagFinder.WindowsManager.UiWindowTrade.TryPlayScaleImageAnimationForItem(item);
    }

    protected override void RefreshWindow(Item item)
    {
        base.RefreshWindow();
        StaticTagFinder.WindowsManager.UiWindowTrade.RefreshWindow();
    }
}
