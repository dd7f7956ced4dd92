// Stand-in for the engine's UnityEngine.UI.MaskableGraphic: a Graphic that masks can clip (the flag is kept).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;

        protected MaskableGraphic() { }

        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }
}
