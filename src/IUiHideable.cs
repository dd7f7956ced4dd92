/// <summary>
/// UI element with a type that can be allowed or barred from showing, and that subscribes to a
/// disabler.
/// </summary>
public interface IUiHideable
{
	UiType Type { get; set; }
	void ChangeActivityPossibility(bool active);
	void SubscribeToDisabler();
	void UnubsribeFromDisabler();
}
