// Stand-in for the engine's UnityEngine.UI.Text: a label. Its text and settings are kept; nothing is
// drawn. preferredWidth / preferredHeight are estimates from the character count and font size
// (half the font size a character, one line height a line, wrapped at the rectangle's width).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity measures glyphs; here fontSize 20 gives 10 per character, so a 100-wide wrapped rect
    /// fits 10 a line, a 25-character line takes 3 lines and preferredHeight is 60 at spacing 1,
    /// tags stripped first.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_AlignByGeometry;
        [SerializeField] bool m_RichText = true;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10;
        [SerializeField] int m_MaxSize = 40;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [SerializeField] float m_LineSpacing = 1f;

        static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        protected Text() { }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text)) return;
                    m_Text = "";
                }
                else if (m_Text != value) m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool alignByGeometry { get { return m_AlignByGeometry; } set { m_AlignByGeometry = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }

        /// <summary>The text without rich-text tags (when rich text is on).</summary>
        internal string PlainText { get { return m_RichText ? s_Tags.Replace(m_Text ?? "", "") : (m_Text ?? ""); } }

        float CharWidth { get { return m_FontSize * 0.5f; } }

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in PlainText.Split('\n')) if (line.Length > longest) longest = line.Length;
                return longest * CharWidth;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int perLine = m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f ? Mathf.Max(1, (int)(width / CharWidth)) : int.MaxValue;
                int lines = 0;
                foreach (string line in PlainText.Split('\n'))
                    lines += line.Length == 0 ? 1 : (line.Length + perLine - 1) / perLine;
                return lines * m_FontSize * m_LineSpacing;
            }
        }

        public virtual float minWidth { get { return 0f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float flexibleHeight { get { return -1f; } }

        public override string ToString() { return m_Text; }
    }
}
