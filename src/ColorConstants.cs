/// <summary>
/// Unity rich-text opening tag that colours the text after it white.
/// </summary>
public static class ColorConstants
{
	public const string White = "<color=white>";
}
