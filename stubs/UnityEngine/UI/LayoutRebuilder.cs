// Stand-in for the engine's UnityEngine.UI.LayoutRebuilder: nothing is laid out, so a rebuild has no work.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
