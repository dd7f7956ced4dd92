/// <summary>
/// Actions offered on an item button: split, take, drop or use.
/// </summary>
public enum ItemButtonOption
{
	Split,
	Take,
	Drop,
	Use
}
