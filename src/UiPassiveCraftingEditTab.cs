/// <summary>
/// Edit tab with no members; all behavior comes from UiEditTab.
/// </summary>
public class UiPassiveCraftingEditTab : UiEditTab
{
	
}
