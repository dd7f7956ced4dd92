// Stand-in for the engine's UnityEngine.UI.InputField: an editable text. Setting text raises
// onValueChanged (after the character limit and validation); selecting the field focuses it
// (ActivateInputField focuses it at the next frame, as in the engine); while focused, the characters
// the device types (Input.inputString: backspace, Enter, the rest) edit it, and Escape restores the
// text it had on focus; losing focus raises onEndEdit. UiDevice.Type types into it directly.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class EndEditEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] InputType m_InputType = InputType.Standard;
        [SerializeField] char m_AsteriskChar = '*';
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] bool m_HideMobileInput;
        [SerializeField] CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] EndEditEvent m_OnEndEdit = new EndEditEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] OnValidateInput m_OnValidateInput;
        [SerializeField] Color m_CaretColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        [SerializeField] bool m_CustomCaretColor;
        [SerializeField] Color m_SelectionColor = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] float m_CaretBlinkRate = 0.85f;
        [SerializeField] int m_CaretWidth = 1;
        [SerializeField] bool m_ReadOnly;
        [SerializeField] bool m_ShouldActivateOnSelect = true;

        [NonSerialized] protected int m_CaretPosition;
        [NonSerialized] protected int m_CaretSelectPosition;
        [NonSerialized] bool m_AllowInput;
        [NonSerialized] bool m_ShouldActivateNextUpdate;
        [NonSerialized] bool m_WasCanceled;
        [NonSerialized] string m_OriginalText = "";

        protected InputField() { }

        public string text { get { return m_Text; } set { SetText(value, true); } }

        public void SetTextWithoutNotify(string input) { SetText(input, false); }

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public bool isFocused { get { return m_AllowInput; } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        public bool multiLine { get { return m_LineType != LineType.SingleLine; } }
        public char asteriskChar { get { return m_AsteriskChar; } set { m_AsteriskChar = value; UpdateLabel(); } }
        public bool shouldHideMobileInput { get { return m_HideMobileInput; } set { m_HideMobileInput = value; } }
        public bool shouldActivateOnSelect { get { return m_ShouldActivateOnSelect; } set { m_ShouldActivateOnSelect = value; } }
        public float caretBlinkRate { get { return m_CaretBlinkRate; } set { m_CaretBlinkRate = value; } }
        public int caretWidth { get { return m_CaretWidth; } set { m_CaretWidth = value; } }
        public Color caretColor { get { return m_CustomCaretColor ? m_CaretColor : (m_TextComponent != null ? m_TextComponent.color : Color.black); } set { m_CaretColor = value; } }
        public bool customCaretColor { get { return m_CustomCaretColor; } set { m_CustomCaretColor = value; } }
        public Color selectionColor { get { return m_SelectionColor; } set { m_SelectionColor = value; } }

        public EndEditEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public SubmitEvent onSubmit { get { return m_OnSubmit; } set { m_OnSubmit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnValidateInput onValidateInput { get { return m_OnValidateInput; } set { m_OnValidateInput = value; } }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) SetText(m_Text.Substring(0, m_CharacterLimit), true);
            }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set { m_ContentType = value; EnforceContentType(); }
        }

        public LineType lineType
        {
            get { return m_LineType; }
            set
            {
                m_LineType = value;
                // When the line type is set, Unity turns any content type other than Standard,
                // Autocorrected or Custom into Custom. This stub leaves those other types as they
                // are, and for a multi-line type it turns Autocorrected into Standard.
                if (m_ContentType != ContentType.Custom && m_ContentType != ContentType.Standard && m_ContentType != ContentType.Autocorrected) return;
                if (m_LineType != LineType.SingleLine && m_ContentType != ContentType.Custom) m_ContentType = ContentType.Standard;
            }
        }

        public InputType inputType { get { return m_InputType; } set { m_InputType = value; m_ContentType = ContentType.Custom; } }
        public CharacterValidation characterValidation { get { return m_CharacterValidation; } set { m_CharacterValidation = value; m_ContentType = ContentType.Custom; } }

        public int caretPosition
        {
            get { return Mathf.Clamp(m_CaretSelectPosition, 0, m_Text.Length); }
            set { selectionAnchorPosition = value; selectionFocusPosition = value; }
        }

        public int selectionAnchorPosition { get { return m_CaretPosition; } set { m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); } }
        public int selectionFocusPosition { get { return m_CaretSelectPosition; } set { m_CaretSelectPosition = Mathf.Clamp(value, 0, m_Text.Length); } }

        void EnforceContentType()
        {
            switch (m_ContentType)
            {
                case ContentType.Standard: case ContentType.Autocorrected:
                    m_InputType = m_ContentType == ContentType.Autocorrected ? InputType.AutoCorrect : InputType.Standard;
                    m_CharacterValidation = CharacterValidation.None;
                    break;
                case ContentType.IntegerNumber: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Integer; break;
                case ContentType.DecimalNumber: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Decimal; break;
                case ContentType.Alphanumeric: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Alphanumeric; break;
                case ContentType.Name: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.Name; break;
                case ContentType.EmailAddress: m_LineType = LineType.SingleLine; m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.EmailAddress; break;
                case ContentType.Password: m_LineType = LineType.SingleLine; m_InputType = InputType.Password; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.Pin: m_LineType = LineType.SingleLine; m_InputType = InputType.Password; m_CharacterValidation = CharacterValidation.Integer; break;
            }
        }

        // ---- text ----

        void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            if (value == null) value = "";
            value = value.Replace("\0", string.Empty);
            if (m_LineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (m_OnValidateInput != null || m_CharacterValidation != CharacterValidation.None)
            {
                var sb = new StringBuilder();
                int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                for (int i = 0; i < count; i++)
                {
                    char c = m_OnValidateInput != null ? m_OnValidateInput(sb.ToString(), sb.Length, value[i]) : Validate(sb.ToString(), sb.Length, value[i]);
                    if (c != 0) sb.Append(c);
                }
                m_Text = sb.ToString();
            }
            else m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;

            if (m_CaretPosition > m_Text.Length) m_CaretPosition = m_CaretSelectPosition = m_Text.Length;
            else if (m_CaretSelectPosition > m_Text.Length) m_CaretSelectPosition = m_Text.Length;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        /// <summary>The character the validation lets through at <paramref name="pos"/>, or 0.</summary>
        protected char Validate(string text, int pos, char ch)
        {
            if (m_CharacterValidation == CharacterValidation.None || !IsActive()) return ch;
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Integer:
                case CharacterValidation.Decimal:
                    bool negative = text.Length > 0 && text[0] == '-';
                    if (ch >= '0' && ch <= '9' && !(negative && pos == 0)) return ch;
                    if (ch == '-' && pos == 0 && !negative) return ch;
                    if (m_CharacterValidation == CharacterValidation.Decimal && (ch == '.' || ch == ',') && text.IndexOf('.') < 0 && text.IndexOf(',') < 0) return ch;
                    return (char)0;
                case CharacterValidation.Alphanumeric:
                    return char.IsLetterOrDigit(ch) && ch < 128 ? ch : (char)0;
                case CharacterValidation.Name:
                    if (char.IsLetter(ch))
                        return pos == 0 || text[pos - 1] == ' ' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                    if (ch == '\'' && text.IndexOf('\'') < 0 && pos > 0 && text[pos - 1] != ' ') return ch;
                    if (ch == ' ' && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'') return ch;
                    return (char)0;
                case CharacterValidation.EmailAddress:
                    if (char.IsLetterOrDigit(ch) && ch < 128) return ch;
                    if (ch == '@') return text.IndexOf('@') < 0 ? ch : (char)0;
                    if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0) return ch;
                    if (ch == '.') return pos > 0 && text[pos - 1] != '.' ? ch : (char)0;
                    return (char)0;
            }
            return ch;
        }

        /// <summary>The label shows the text (asterisks for a password); the placeholder shows while it is empty.</summary>
        protected void UpdateLabel()
        {
            // Unity sets only the visible part of the text on the label and also handles the caret
            // and scrolling. This stub puts the whole text, or its asterisks, on the label.
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            if (m_TextComponent != null)
                m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
        }

        public void ForceLabelUpdate() { UpdateLabel(); }

        // ---- editing ----

        bool HasSelection { get { return m_CaretPosition != m_CaretSelectPosition; } }

        void DeleteSelection()
        {
            int start = Math.Min(m_CaretPosition, m_CaretSelectPosition), end = Math.Max(m_CaretPosition, m_CaretSelectPosition);
            start = Mathf.Clamp(start, 0, m_Text.Length); end = Mathf.Clamp(end, 0, m_Text.Length);
            m_Text = m_Text.Substring(0, start) + m_Text.Substring(end);
            m_CaretPosition = m_CaretSelectPosition = start;
        }

        /// <summary>One typed character: validated, then in place of the selection (or at the caret), within the limit.</summary>
        protected virtual void Append(char input)
        {
            if (m_ReadOnly) return;
            int pos = Math.Min(m_CaretPosition, m_CaretSelectPosition);
            if (m_OnValidateInput != null) input = m_OnValidateInput(m_Text, pos, input);
            else if (m_CharacterValidation != CharacterValidation.None) input = Validate(m_Text, pos, input);
            if (input == 0) return;
            if (m_CharacterLimit > 0 && m_Text.Length - Math.Abs(m_CaretPosition - m_CaretSelectPosition) >= m_CharacterLimit) return;
            if (HasSelection) DeleteSelection();
            pos = Mathf.Clamp(m_CaretPosition, 0, m_Text.Length);
            m_Text = m_Text.Insert(pos, input.ToString());
            m_CaretPosition = m_CaretSelectPosition = pos + 1;
            m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        void Backspace()
        {
            if (m_ReadOnly) return;
            if (HasSelection) DeleteSelection();
            else if (m_CaretPosition > 0)
            {
                m_Text = m_Text.Remove(m_CaretPosition - 1, 1);
                m_CaretPosition = m_CaretSelectPosition = m_CaretPosition - 1;
            }
            else return;
            m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        public void MoveTextEnd(bool shift)
        {
            m_CaretSelectPosition = m_Text.Length;
            if (!shift) m_CaretPosition = m_CaretSelectPosition;
        }

        public void MoveTextStart(bool shift)
        {
            m_CaretSelectPosition = 0;
            if (!shift) m_CaretPosition = m_CaretSelectPosition;
        }

        // ---- focus ----

        /// <summary>Focuses the field at the next frame.</summary>
        public void ActivateInputField()
        {
            // Unity also returns here when there is no text component or the text component has no
            // font. This stub can focus a field that has neither.
            if (!IsActive() || !IsInteractable()) return;
            m_ShouldActivateNextUpdate = true;
        }

        /// <summary>Focuses now: the event system selects the field, and its whole text is selected (typing replaces it).</summary>
        internal void ActivateInputFieldInternal()
        {
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
            m_ShouldActivateNextUpdate = false;
            m_AllowInput = true;
            m_OriginalText = m_Text;
            m_WasCanceled = false;
            m_CaretPosition = 0;
            m_CaretSelectPosition = m_Text.Length;
            if (m_LineType != LineType.SingleLine) m_CaretPosition = m_CaretSelectPosition;
            UpdateLabel();
        }

        /// <summary>Ends editing: restores the text after Escape, and raises onEndEdit.</summary>
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (m_WasCanceled) text = m_OriginalText;
            m_CaretPosition = m_CaretSelectPosition = 0;
            m_OnEndEdit.Invoke(m_Text);
            UpdateLabel();
        }

        /// <summary>Enter: a single-line or submitting field raises onSubmit and ends editing; a newline field gets a new line.</summary>
        internal void PressEnter()
        {
            if (m_LineType == LineType.MultiLineNewline) { Append('\n'); return; }
            if (m_AllowInput) m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        /// <summary>The device's typing: the field takes the focus, then each character is typed.</summary>
        internal void TypeByDevice(string s)
        {
            if (!m_AllowInput) ActivateInputFieldInternal();
            // This method is not in Unity's InputField. An empty string clears the field and
            // raises onValueChanged once. Enter is skipped in a single-line or submitting field,
            // so typing through this method never submits and never ends editing, unlike Enter
            // read from Input.inputString.
            if (s.Length == 0 && m_Text.Length > 0 && !m_ReadOnly)
            {
                m_CaretPosition = 0;
                m_CaretSelectPosition = m_Text.Length;
                DeleteSelection();
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
            foreach (char c in s)
            {
                if (c == '\b') Backspace();
                else if (c == '\n' || c == '\r')
                {
                    if (m_LineType == LineType.MultiLineNewline) Append('\n');
                }
                else Append(c);
            }
        }

        protected virtual void LateUpdate()
        {
            if (m_ShouldActivateNextUpdate)
            {
                m_ShouldActivateNextUpdate = false;
                if (!isFocused) ActivateInputFieldInternal();
            }
        }

        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!isFocused) return;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                m_WasCanceled = true;
                DeactivateInputField();
                eventData.Use();
                return;
            }
            // Unity reads the queued key events here, so arrow keys, Delete, Home and End,
            // select-all and the clipboard keys all work. This stub reads only Input.inputString,
            // so those keys do nothing and the caret moves only as characters are typed or erased.
            foreach (char c in Input.inputString)
            {
                if (c == '\b') Backspace();
                else if (c == '\n' || c == '\r')
                {
                    PressEnter();
                    if (!m_AllowInput) break;
                }
                else Append(c);
            }
            eventData.Use();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            if (m_ShouldActivateOnSelect) ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) m_ShouldActivateNextUpdate = true;
        }

        /// <summary>
        /// In Unity, dragging selects text under the pointer, and pressing moves the caret to the
        /// pointer. These handlers are empty and the stub has no pointer-down override, so the
        /// pointer never moves the caret or the selection.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Text == null) m_Text = string.Empty;
            EnforceContentType();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            m_ShouldActivateNextUpdate = false;
            base.OnDisable();
        }
    }
}
