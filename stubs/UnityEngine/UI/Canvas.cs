// Stand-in for the engine's UnityEngine.Canvas and RenderMode: the root of a UI tree. Its settings are
// kept; nothing is drawn, so ForceUpdateCanvases has no work to do.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        float m_ScaleFactor = 1f;
        float m_ReferencePixelsPerUnit = 100f;
        float m_PlaneDistance = 100f;
        int m_SortingOrder;
        int m_SortingLayerID;
        string m_SortingLayerName = "Default";
        bool m_OverrideSorting;
        bool m_PixelPerfect;
        Camera m_WorldCamera;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public bool pixelPerfect { get { return m_PixelPerfect; } set { m_PixelPerfect = value; } }
        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }

        /// <summary>A canvas with no enabled canvas above it.</summary>
        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) return false;
                }
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) root = c;
                }
                return root;
            }
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, where it makes every canvas run its pending layout and
        /// graphic updates at once. Nothing is drawn here, so there is nothing to update.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}
