// Stand-in for TextMesh Pro's TMPro.TMP_InputField: an editable TMP text field. The text is kept and
// a change raises onValueChanged. Typing (from the device) goes through the content type and the
// character limit a key at a time, then ends the edit as the Enter key would: onSubmit, onEndEdit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            IntegerNumber,
            DecimalNumber,
        }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();

        /// <summary>The field's text; a new value (cut to the character limit) raises onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
                if (value == m_Text) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>The most characters the field takes; 0 for no limit.</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set { m_ContentType = value; }
        }

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public SubmitEvent onSubmit { get { return m_OnSubmit; } set { m_OnSubmit = value; } }

        /// <summary>
        /// The device's typing: the field's text is selected and <paramref name="typed"/> typed over it a key at
        /// a time (keys the content type refuses, or past the limit, are dropped), then Enter is pressed.
        /// </summary>
        internal void TypeOver(string typed)
        {
            text = "";
            foreach (char c in typed ?? "")
                if (Accepts(c)) text = m_Text + c;
            m_OnSubmit.Invoke(m_Text);
            m_OnEndEdit.Invoke(m_Text);
        }

        /// <summary>Whether a typed character may follow the current text.</summary>
        bool Accepts(char c)
        {
            if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) return false;
            switch (m_ContentType)
            {
                case ContentType.IntegerNumber:
                    return char.IsDigit(c) || c == '-' && m_Text.Length == 0;
                case ContentType.DecimalNumber:
                    if (char.IsDigit(c) || c == '-' && m_Text.Length == 0) return true;
                    return (c == '.' || c == ',') && m_Text.IndexOf('.') < 0 && m_Text.IndexOf(',') < 0;
                default:
                    return c != '\n' && c != '\r';
            }
        }
    }
}
