/// <summary>
/// Whether an editor interaction button shows an icon or text.
/// </summary>
public enum EditorInteractionButtonType
{
	Icon,
	Text
}
