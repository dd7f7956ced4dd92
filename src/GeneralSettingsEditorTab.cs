/// <summary>
/// Byte-sized tabs of the general settings editor, numbered 0 to 3.
/// </summary>
public enum GeneralSettingsEditorTab : byte
{
	Main = 0,
    Areas = 1,
    Characters = 2,
    Animals = 3
}
