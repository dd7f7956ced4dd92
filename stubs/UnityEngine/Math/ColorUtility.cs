// Stand-in for the engine's UnityEngine.ColorUtility: colours written as HTML hex strings.
namespace UnityEngine
{
	public static class ColorUtility
	{
		/// <summary>"RRGGBBAA" in upper-case hex, without a leading '#'.</summary>
		public static string ToHtmlStringRGBA(Color color)
		{
			Color32 c = color;
			return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
		}
	}
}
