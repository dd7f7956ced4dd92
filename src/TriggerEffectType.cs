/// <summary>
/// What a trigger does to the object it is attached to when its requirements are met. Saves keep
/// it as its int value (TriggerElementSaveGameRow) and the mod XML by name, so add new values at
/// the end.
/// </summary>
public enum TriggerEffectType
{
    ShowButton,
    HideButton,
    Activate,
    Deactivate,
    FlashButton,
    /// <summary>
    /// The trigger's Index selects the icon paths entry to use.
    /// </summary>
    SetIcon,
    /// <summary>
    /// The trigger's Index selects the map mark.
    /// </summary>
    ShowMapMark,
    HideMapMark,
    SetAsActor,
    SetAsPlayable,
    Kill,
    Despawn,
    Destroy,
    SetBlocked,
}
