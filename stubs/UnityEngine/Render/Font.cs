// Stand-in for the engine's UnityEngine.Font and FontStyle: a named font asset; no glyphs are kept.
namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public sealed class Font : Object { }
}
