/// <summary>
/// Activates an effect type at an index and registers or unregisters the object.
/// </summary>
public interface ITriggerActivator
{
    void Activate(TriggerEffectType effectType, int index);
    void RegisterObject();
    void UnregisterObject();
}
