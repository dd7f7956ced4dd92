/// <summary>
/// How a hideable UI object behaves when UiDisabler hides groups of UI. Tooltips are handled by
/// their own objects and are never subscribed to a group.
/// </summary>
public enum UiType
{
	StaticVisible,
	StaticVisibleOnInteraction,
	Dynamic,
	Tooltip
}
