// Replacement for the Unity UI Extensions package's HorizontalScrollSnap: a horizontal row of
// screens (the children of screensContainer) that snaps to one screen at a time. GoToScreen moves
// the row at once (no animation) so that the screen asked for fills this view.
namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(RectTransform))]
    public class HorizontalScrollSnap : MonoBehaviour
    {
        /// <summary>Holds the screens, side by side.</summary>
        public RectTransform screensContainer;

        public void GoToScreen(int screenIndex)
        {
            int screens = screensContainer != null ? screensContainer.childCount : 0;
            if (screenIndex < 0 || screenIndex >= screens) return;
            float width = ((RectTransform)transform).rect.width;
            screensContainer.anchoredPosition = new Vector2(-screenIndex * width, screensContainer.anchoredPosition.y);
        }
    }
}
