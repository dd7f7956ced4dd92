/// <summary>
/// Which set of game UI is shown. GameUi is 0, the normal game view; BuildingUi is shown while the
/// player places buildings.
/// </summary>
public enum UiGameType
{
	GameUi,
	BuildingUi
}
