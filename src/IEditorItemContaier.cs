/// <summary>
/// Editor item container that refreshes, removes items and adds items by id with an amount range,
/// where lootpackId defaults to -1.
/// </summary>
public interface IEditorItemContaier
{
    void RefreshContainer();
    void RemoveItem(Item item);
    void AddItem(int id, int minAmount, int maxAmount, int lootpackId = -1);
}
