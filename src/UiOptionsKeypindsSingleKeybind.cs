/*
 * Shows one function's primary and secondary keys as readable labels and starts a rebind through
 * the manager. Setup subscribes the row to the manager's three events. Each row hides its waiting
 * markers on every event, but only the row whose MyCode matches changes a binding. GetTranslation
 * tries a KeyCodeToKeySymbol symbol first, then keypad, mouse and joystick patterns, then a
 * GuiOptionsKeyName-prefixed translation tag, and finally the bare key name.
 */
using TMPro;
using UnityEngine;

public class UiOptionsKeypindsSingleKeybind : MonoBehaviour
{

    public TextMeshProUGUI FunctionName;
    public TextMeshProUGUI MainBind;
    public TextMeshProUGUI SecondaryBind;
    public GameObject NewPrimaryKeybindToggle;
    public GameObject NewSecondaryKeybindToggle;
    public SiegeKeyCode MyCode { get; private set; }

    UiOptionsKeybindsManager _manager;
    KeyCode _mainBind;
    KeyCode _secondaryBind;
    /// <summary>
    /// GetTranslation prefixes every key name with this tag, so the Contains checks match the
    /// prefix plus the start of the name, e.g. "GuiOptionsKeyName" + "Keypad5".
    /// </summary>
    string GuiOptionsKeyName = "GuiOptionsKeyName";
    string GuiOptionsKeyNameKeypad = "GuiOptionsKeyNameKeypad";
    string GuiOptionsKeyNameNum = "GuiOptionsKeyNameNum";
    string GuiOptionsKeyNameMouse = "GuiOptionsKeyNameMouse";
    string GuiOptionsKeyNameMouse0 = "GuiOptionsKeyNameMouse0";
    string GuiOptionsKeyNameJoystick = "GuiOptionsKeyNameJoystick";
    string GuiOptionsKeyNameJoystickButton0 = "GuiOptionsKeyNameJoystickButton0";
    string GuiOptionsKeyNameJoystick1Button0 = "GuiOptionsKeyNameJoystick1Button0";
    string Period = "Period";
    string Divide = "Divide";
    string Multiply = "Multiply";
    string Minus = "Minus";
    string Plus = "Plus";
    string Enter = "GuiOptionsKeyNameReturn";
    string EqualsTag = "Equals";
    string Button = "Button";
    string[] ControllerSplit = new string[] { "Button" };

    public void Setup(UiOptionsKeybindsManager manager, SiegeKeyCode siegeCode, Pair<KeyCode, KeyCode> values)
    {
        FunctionName.text = LanguageManager.Translate(SiegeInput.GetName(siegeCode));

        _manager = manager;
        MyCode = siegeCode;
        SetKeys(values.First, values.Second);
        _manager.OnEditCanceled += EditCanceled;
        _manager.OnUnbindRequested += UnbinRequested;
        _manager.OnKeyChanged += OnChangeAccepted;
    }

    public void SetKeys(KeyCode main, KeyCode secondary)
    {
        _mainBind = main;
        _secondaryBind = secondary;
        // KeyCode.None shows as empty text, and "Alpha" is removed so Alpha1 shows as "1".
        MainBind.text = _mainBind == KeyCode.None ? string.Empty : _mainBind.ToString().Replace("Alpha", string.Empty);
        MainBind.text = GetTranslation(MainBind.text);
        SecondaryBind.text = _secondaryBind == KeyCode.None ? string.Empty : _secondaryBind.ToString().Replace("Alpha", string.Empty);
        SecondaryBind.text = GetTranslation(SecondaryBind.text);
    }

    private string GetTranslation(string keyCode)
    {
        var keySymbol = KeyCodeToKeySymbol.GetKeySymbolFromKeyCode(keyCode);
        // A differing result means a symbol was found, e.g. "Hash" gives "#".
        if (keySymbol != keyCode)
        {
            return keySymbol;
        }
        var tmp = string.Format("{0}{1}", GuiOptionsKeyName, keyCode);
        // Keypad5 leaves "5" and shows the Num label plus "5". KeypadPlus shows it plus "+", and
        // other names follow the label unchanged.
        if (tmp.Contains(GuiOptionsKeyNameKeypad))
        {
            var currrentText = tmp.Replace(GuiOptionsKeyNameKeypad, string.Empty);
            if (ExtensionMethods.TryIntParse(currrentText, out int keypadDigit, int.MinValue, int.MaxValue))
                return string.Format("{0} {1}", LanguageManager.Translate(GuiOptionsKeyNameNum), currrentText);
            else if (currrentText == Period)
                currrentText = ".";
            else if (currrentText == Divide)
                currrentText = "/";
            else if (currrentText == Multiply)
                currrentText = "*";
            else if (currrentText == Minus)
                currrentText = "-";
            else if (currrentText == Plus)
                currrentText = "+";
            else if (currrentText == Enter)
                currrentText = LanguageManager.Translate(Enter);
            else if (currrentText == EqualsTag)
                currrentText = "=";
            return string.Format("{0} {1}", LanguageManager.Translate(GuiOptionsKeyNameNum), currrentText);
        }
        // Mouse0 leaves "0", which replaces '#' in the translated mouse label.
        if (tmp.Contains(GuiOptionsKeyNameMouse))
        {
            var currrentText = tmp.Replace(GuiOptionsKeyNameMouse, string.Empty);
            if (ExtensionMethods.TryIntParse(currrentText, out int mouseButton, int.MinValue, int.MaxValue))
                return LanguageManager.Translate(GuiOptionsKeyNameMouse).Replace("#", mouseButton.ToString());
            else
                LanguageManager.Translate(GuiOptionsKeyNameMouse0);
        }
        if (tmp.Contains(GuiOptionsKeyNameJoystick))
        {
            var currrentText = tmp.Replace(GuiOptionsKeyNameJoystick, string.Empty);
            // JoystickButton5 leaves "Button5", so "5" fills '#' in the translated label.
            // Joystick2Button3 leaves "2Button3", which splits into "2" and "3".
            if (currrentText[0] == 'B')
            {
                currrentText = currrentText.Replace(Button, string.Empty);
                if (ExtensionMethods.TryIntParse(currrentText, out int joystickButton, int.MinValue, int.MaxValue))
                    return LanguageManager.Translate(GuiOptionsKeyNameJoystickButton0).Replace("#", joystickButton.ToString());
                else
                    return LanguageManager.Translate(GuiOptionsKeyNameJoystickButton0);
            }
            else
            {
                var split = currrentText.Split(ControllerSplit, System.StringSplitOptions.None);
                if (split.Length == 2 && ExtensionMethods.TryIntParse(split[0], out int joystickNumber, int.MinValue, int.MaxValue) && ExtensionMethods.TryIntParse(split[1], out int joystickButton, int.MinValue, int.MaxValue))
                    return LanguageManager.Translate(GuiOptionsKeyNameJoystick1Button0).Replace("##", joystickButton.ToString()).Replace("#", joystickNumber.ToString());
                else
                    return LanguageManager.Translate(GuiOptionsKeyNameJoystickButton0);
            }

        }
        // Other keys use their tag's translation when one exists, or else the bare name, e.g.
        // "Space".
        if (LanguageManager.HasTranslation(tmp))
            return LanguageManager.Translate(tmp);
        else
            return tmp.Replace(GuiOptionsKeyName, string.Empty);
    }

    void UnbinRequested(SiegeKeyCode siegeCode, bool primary)
    {
        OnChangeAccepted(siegeCode, KeyCode.None, primary);
    }

    void EditCanceled()
    {
        // With SiegeKeyCode.None, rows only hide their markers unless a row's MyCode is itself
        // None.
        OnChangeAccepted(SiegeKeyCode.None, KeyCode.None, false);
    }

    void OnChangeAccepted(SiegeKeyCode siegeCode, KeyCode keyCode, bool primary)
    {
        NewPrimaryKeybindToggle.SetActive(false);
        NewSecondaryKeybindToggle.SetActive(false);
        if (siegeCode == MyCode)
        {
            // A primary change replaces the main key and keeps the secondary, and the reverse for
            // secondary. For example, secondary Q gives (_mainBind, Q).
            SetKeys(primary ? keyCode : _mainBind, primary ? _secondaryBind : keyCode);
        }
    }

    public void RequestKeyChange(bool primary)
    {
        if (primary)
            NewPrimaryKeybindToggle.SetActive(true);
        else
            NewSecondaryKeybindToggle.SetActive(true);
        _manager.KeyCodeChangeRequested(MyCode, primary);
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the manager's events from reaching a destroyed row.
        _manager.OnEditCanceled -= EditCanceled;
        _manager.OnUnbindRequested -= UnbinRequested;
        _manager.OnKeyChanged -= OnChangeAccepted;
    }
}
