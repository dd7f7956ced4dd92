// Stand-in for TextMesh Pro's TMPro.TMP_Text: the base of TMP labels. The text, font size, style and
// colour are kept as set; nothing is drawn. The measures (preferredWidth/Height) are plain numbers
// from the visible characters (rich-text tags left out), the lines split on '\n', and the font size.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;

        /// <summary>The width of one character, as a share of the font size.</summary>
        const float CharacterWidth = 0.5f;
        /// <summary>The height of one line, as a share of the font size.</summary>
        const float LineHeight = 1.2f;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public FontStyles fontStyle
        {
            get { return m_fontStyle; }
            set { m_fontStyle = value; }
        }

        /// <summary>The alpha of the text's colour.</summary>
        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        /// <summary>The widest line's character count times the width of a character.</summary>
        public float preferredWidth
        {
            get
            {
                int widest = 0;
                foreach (string line in VisibleLines()) if (line.Length > widest) widest = line.Length;
                return widest * m_fontSize * CharacterWidth;
            }
        }

        /// <summary>The line count times the height of a line; an empty text is 0 high.</summary>
        public float preferredHeight
        {
            get { return m_text.Length == 0 ? 0f : VisibleLines().Length * m_fontSize * LineHeight; }
        }

        /// <summary>The measures are worked out when read, so there is no mesh to bring up to date.</summary>
        public void ForceMeshUpdate() { }

        /// <summary>The text without its rich-text tags, split into lines.</summary>
        string[] VisibleLines()
        {
            var sb = new System.Text.StringBuilder(m_text.Length);
            for (int i = 0; i < m_text.Length; i++)
            {
                char c = m_text[i];
                int end = c == '<' ? TagEnd(i) : -1;
                if (end > i) { i = end; continue; }
                if (c != '\r') sb.Append(c);
            }
            return sb.ToString().Split('\n');
        }

        /// <summary>The index of the '>' that closes a tag opened at <paramref name="start"/>, or -1.</summary>
        int TagEnd(int start)
        {
            int end = m_text.IndexOf('>', start + 1);
            if (end < 0) return -1;
            int nextOpen = m_text.IndexOf('<', start + 1);
            return nextOpen >= 0 && nextOpen < end ? -1 : end;
        }
    }
}
