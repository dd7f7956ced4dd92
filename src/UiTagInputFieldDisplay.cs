/*
 * Binds one string field of an object, reached through reflection, to a text input, and shows a
 * translated copy of the value in a separate read-only label. Init reads the current value and any
 * custom size from the base class, then hands SetValue to Init_old as the change callback, so
 * edits are written back into the reflected field. Other editors can call Init_old directly with
 * their own callback instead. OnEdit refreshes the translated label, then calls the stored
 * callback and the base edit callback, in that order. A header-mode flag from
 * EditorSTF.SiegeEditorOptions switches between the editable input and the read-only label, and
 * the subscription to its change event is removed in OnDestroy.
 */
using System.Reflection;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiTagInputFieldDisplay : UiValueEditorEdit
{
    public TMP_InputField InputField;
    public Scrollbar InputFieldScrollbar;
    public ScrollRect ScrollRectLabel;
    public TextMeshProUGUI DisplayedText;
    public Scrollbar DisplayedFieldScrollBar;

    private UnityAction<string> _onValueChanged;

    public override void Init(object obj, FieldInfo field, System.Action onEdit, System.Func<string, bool> condition = null, bool setAttributesAndNames = true)
    {
        base.Init(obj, field, onEdit, condition, setAttributesAndNames);
        // A zero width or height means no override, because Init_old only resizes when a value is
        // above zero.
        var height = _customHeightAttribute != null ? _customHeightAttribute.Height : 0f;
        var width = _customWidthAttribute != null ? _customWidthAttribute.Width : 0f;

        // The cast requires the reflected field to hold a string.
        Init_old((string) _field.GetValue(_obj), SetValue, height, width);
    }

    public void SetValue(string value)
    {
        _field.SetValue(_obj, value);
        // Whether the scrollbar is shown depends on the current text, so it is checked again after
        // every write.
        SetScrollbarVisibility();
    }

    public void Init_old(string input, UnityAction<string> onValueChanged, float customHeight = 0f, float customWidth = 0f)
    {
        // OnEdit calls this stored callback, so Init_old must run before any edit arrives.
        _onValueChanged = onValueChanged;
        InputField.text = input;
        // The input keeps the raw tag, while the label shows its translated form.
        DisplayedText.text = LanguageManager.Translate(input);
        SetScrollbarVisibility();

        if (customHeight > 0f)
        {
            if (InputFieldScrollbar != null)
            {
                (InputFieldScrollbar.transform as RectTransform).SetHeight(customHeight);
            }

            if (DisplayedFieldScrollBar != null)
            {
                (DisplayedFieldScrollBar.transform as RectTransform).SetHeight(customHeight);
            }

            (InputField.transform as RectTransform).SetHeight(customHeight);

            if (ScrollRectLabel != null)
            {
                (ScrollRectLabel.transform as RectTransform).SetHeight(customHeight);
            }

            // The total height is the label height plus the custom height; for example, a 30-unit
            // label with a custom height of 120 gives 150.
            float baseHeight = FieldText.rectTransform.rect.height;
            (transform as RectTransform).SetHeight(baseHeight + customHeight);
            // In TextMeshPro a character limit of 0 means no limit, so enlarged fields are not
            // capped.
            InputField.characterLimit = 0;
        }

        if (customWidth > 0f)
        {
            (transform as RectTransform).SetWidth(customWidth);
        }

        SetHeaderInteractivity(EditorSTF.SiegeEditorOptions.IsHeaderModeReadOnly);
        // Removing the handler before adding it keeps exactly one subscription when Init_old runs
        // more than once on the same instance.
        EditorSTF.SiegeEditorOptions.OnHeaderModeStateChanged -= SetHeaderInteractivity;
        EditorSTF.SiegeEditorOptions.OnHeaderModeStateChanged += SetHeaderInteractivity;
    }

    void OnDestroy()
    {
        if (EditorSTF.SiegeEditorOptions != null)
        {
            EditorSTF.SiegeEditorOptions.OnHeaderModeStateChanged -= SetHeaderInteractivity;
        }
    }

    public virtual void OnEdit(string input)
    {
        DisplayedText.text = LanguageManager.Translate(input);
        // The callback is invoked with the raw input, not the translated text.
        _onValueChanged.Invoke(input);
        _onEdit?.Invoke();
    }

    public void SetDisplayedText(string text)
    {
        DisplayedText.text = text;
    }

    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    private void SetHeaderInteractivity(bool state)
    {
        // A true state is read-only header mode: the input is hidden and the translated label is
        // shown.
        InputField.gameObject.SetActive(!state);

        // The scroll parts are swapped only when all three exist; otherwise only the input and the
        // label are swapped.
        if (InputFieldScrollbar != null && ScrollRectLabel != null && DisplayedFieldScrollBar != null)
        {
            InputFieldScrollbar.gameObject.SetActive(!state);
            ScrollRectLabel.gameObject.SetActive(state);
            DisplayedFieldScrollBar.gameObject.SetActive(state);
        }

        DisplayedText.gameObject.SetActive(state);
    }

    public void SetScrollbarVisibility()
    {
        if (InputFieldScrollbar == null)
        {
            return;
        }

        // A scrollbar size of 1 means the text fits its viewport, so the handle graphic is hidden,
        // and it is also hidden when the text is empty.
        if (InputFieldScrollbar.size == 1 || InputField.text == string.Empty)
        {
            InputFieldScrollbar.targetGraphic.gameObject.SetActive(false);
        }
        else
        {
            InputFieldScrollbar.targetGraphic.gameObject.SetActive(true);
        }
    }
}
