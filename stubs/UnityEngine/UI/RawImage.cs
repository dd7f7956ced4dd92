// Stand-in for the engine's UnityEngine.UI.RawImage: a drawn texture; the texture and its UV
// rectangle are kept, nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        protected RawImage() { }

        public Texture texture { get { return m_Texture; } set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); } }

        public override Texture mainTexture { get { return m_Texture != null ? m_Texture : base.mainTexture; } }

        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }
}
