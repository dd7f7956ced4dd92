// Stand-in for TextMesh Pro's TMPro.FontStyles: the style flags of a TMP text.
using System;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
    }
}
