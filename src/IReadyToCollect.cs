/// <summary>
/// Reports whether items are ready to be collected.
/// </summary>
public interface IReadyToCollect
{
    bool ItemsReadyToCollect { get;}
}
