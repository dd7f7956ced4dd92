using UnityEngine;

/// <summary>
/// Log lines with a category prefix, coloured with rich-text tags.
/// </summary>
public static class ColorDebug
{
    /// <summary>
    /// Logs "[category] message" in the given colour; the alpha of the colour is ignored.
    /// </summary>
    public static void Log(string message, Color color, string category)
    {
        Debug.Log(string.Format("<color=#{0:X2}{1:X2}{2:X2}>[{3}] {4}</color>",
            ToByte(color.r), ToByte(color.g), ToByte(color.b), category, message));
    }

    private static int ToByte(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
    }
}
