/*
 * Lets a text value be entered either as plain text or as a tag that LanguageManager translates.
 * In tag mode the visible field shows the translation and is read-only, while the tag field holds
 * the raw tag. UpdateInputField then decides whether the caller's property gets the tag or the
 * plain text. Both fields report changes to the callback given to Init, and every update raises
 * OnFieldUpdated.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class UiTagInputField : MonoBehaviour
{
    public ColorBlock NotFoundTagColors;
    public TMP_InputField InputField;
    public InputField InputFieldTag;
    public GameObject CheckMark;
    public Text TagCheckboxText;
    public GameObject TagNameHolder;
    public GameObject TooltipHolder;
    public Text TooltipText;
    private ColorBlock _foundTagColors;
    private bool _colorsCached;
    /// <summary>
    /// The last input recognised as a tag, meaning its translation differs from the input.
    /// </summary>
    private string _cachedTag = string.Empty;
    public bool IsTagEditOn { get; private set; }
    private event UnityAction<string> _onValueChanged;
    public event Action OnFieldUpdated;

    public void Init(string input, UnityAction<string> onValueChanged)
    {
        // Listeners added in code are removed first, so re-initialising doesn't call old
        // callbacks.
        InputField.onValueChanged.RemoveAllListeners();
        InputFieldTag.onValueChanged.RemoveAllListeners();

        _onValueChanged = onValueChanged;
        InputField.onValueChanged.AddListener(onValueChanged);
        InputFieldTag.onValueChanged.AddListener(onValueChanged);
        _cachedTag = string.Empty;
        SetTextField(input);
    }

    public void SetTextField(string input)
    {
        // An input whose translation differs from itself counts as a tag. For a tag K that
        // translates to T, tag mode turns on, the tag field shows K and the visible field shows T.
        string translated = LanguageManager.Translate(input);
        if (translated != input)
        {
            _cachedTag = input;
            InputFieldTag.text = input;
            SetTagEditMode(true);
        }
        else
        {
            SetTagEditMode(false);
        }
        InputField.text = translated;
    }
    
    public void UpdateInputField(string input, ref string dataProperty)
    {
        // The visible field's colours are recorded once, on the first update, as the "found"
        // colours.
        TryCacheColors();

        // Outside tag mode the caller's property is left unchanged.
        if (IsTagEditOn)
        {
            if (LanguageManager.Translate(input) != input)
            {
                _cachedTag = input;
                input = LanguageManager.Translate(input);
                InputField.text = LanguageManager.Translate(input);
            }

            // If the cached tag still translates to the current text, the property gets the tag.
            // Otherwise it gets the raw text and the tag field shows the not-found colours.
            if (LanguageManager.Translate(_cachedTag) == input)
            {
                InputFieldTag.colors = _foundTagColors;
                dataProperty = _cachedTag;
            }
            else
            {
                InputFieldTag.colors = NotFoundTagColors;
                dataProperty = input;
            }
        }

        if (OnFieldUpdated != null)
        {
            OnFieldUpdated();
        }
    }

    public void SetTagEditMode(bool state)
    {
        IsTagEditOn = state;
        CheckMark.SetActive(state);
        InputFieldTag.text = _cachedTag;
        TagCheckboxText.text = state ? "Tag: ON" : "Tag: OFF";
        TagNameHolder.SetActive(state);
        // Enabling tag mode with a matching tag sends the cached tag to the change callback, so
        // the data switches to the tag.
        bool isValuesEqual = LanguageManager.Translate(_cachedTag) == LanguageManager.Translate(InputFieldTag.text);
        InputFieldTag.colors = (isValuesEqual) ? _foundTagColors : NotFoundTagColors;
        if (IsTagEditOn && isValuesEqual && _onValueChanged != null)
        {
            _onValueChanged(_cachedTag);
        }
        // The visible field is locked in tag mode, so edits are made through the tag field.
        InputField.interactable = !state;
    }

    public void CheckboxClick()
    {
        SetTagEditMode(!IsTagEditOn);
    }

    public void TooltipSetActive(bool state)
    {
        TooltipHolder.SetActive(state);
    }

    private void TryCacheColors()
    {
        if (!_colorsCached)
        {
            _foundTagColors = InputField.colors;
            _colorsCached = true;
        }
    }
    
    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
