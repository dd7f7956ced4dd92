// Stand-in for the engine's UnityEngine.UI.Graphic: the base of the drawn UI elements (colour,
// raycast target, the canvas it sits on). Nothing is drawn; the dirty calls are kept as no-ops and a
// cross-fade sets the renderer tint at once instead of over time.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;

        /// <summary>The canvas renderer's tint (what CrossFadeColor / CrossFadeAlpha change); white by default.</summary>
        [System.NonSerialized] internal Color m_RendererColor = Color.white;

        protected Graphic() { }

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The nearest enabled Canvas up the hierarchy.</summary>
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }

        public int depth { get { return -1; } }

        /// <summary>The material set on the graphic, else the default UI material (none here: null).</summary>
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; SetMaterialDirty(); } }
        public virtual Material defaultMaterial { get { return null; } }
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return material != null ? material.mainTexture : null; } }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        public virtual void SetNativeSize() { }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            Color c = m_RendererColor;
            if (useRGB) { c.r = targetColor.r; c.g = targetColor.g; c.b = targetColor.b; }
            if (useAlpha) c.a = targetColor.a;
            m_RendererColor = c;
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = m_RendererColor;
            c.a = alpha;
            m_RendererColor = c;
        }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
    }
}
