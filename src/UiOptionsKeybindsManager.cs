/*
 * Drives the key-binding screen. It creates one row per bindable function, remembers which row is
 * waiting for a key, and reads the next press in Update. A mouse click cancels the edit, while a
 * key press goes to ControlsManager.SetKey. Rows follow OnEditCanceled, OnUnbindRequested and
 * OnKeyChanged to refresh their labels. Apply and Cancel ask for confirmation only when
 * ControlsManager reports changes, and RestoreDefaults always asks. All three then reopen the main
 * options window.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

public class UiOptionsKeybindsManager : MonoBehaviour
{
    public UiOptionsKeypindsSingleKeybind SingleKeybindRef;
    public Transform KeyBindsHodler;
    public GameObject Unbind;

    /// <summary>
    /// After an edit ends, Unbind stays active until a frame with no mouse button held, pressed or
    /// released, so a click that cancelled the edit can still be released over it. This is why
    /// UnbindKey uses _lastEditing, since _currentlyEditing is already None by then.
    /// </summary>
    bool _primary, _wasMouseDownLastFrame, _disableUnbind;
    /// <summary>
    /// Every KeyCode value, scanned on each key press to find the key that was hit.
    /// </summary>
    int[] _values;

    SiegeKeyCode _currentlyEditing = SiegeKeyCode.None;
    SiegeKeyCode _lastEditing = SiegeKeyCode.None;

    System.Collections.Generic.Dictionary<SiegeKeyCode, UiOptionsKeypindsSingleKeybind> _singleKeybinds = new System.Collections.Generic.Dictionary<SiegeKeyCode, UiOptionsKeypindsSingleKeybind>();


    public event Action OnEditCanceled;
    public event Action<SiegeKeyCode, UnityEngine.KeyCode, bool> OnKeyChanged;
    public event Action<SiegeKeyCode, bool> OnUnbindRequested;
    public bool IsClickLocked
    {
        get;
        private set;
    }

    private void OnEnable()
    {
        // Rows are built only on the first enable, and later enables just refresh their labels.
        if (_singleKeybinds.Count == 0)
        {
            var dict = SiegeInput.DicGetKeys();
            _values = (int[])Enum.GetValues(typeof(KeyCode));

            foreach (var kvp in dict)
            {
                var kSingle = Instantiate(SingleKeybindRef, KeyBindsHodler);
                kSingle.gameObject.SetActive(true);
                kSingle.Setup(this, kvp.Key, kvp.Value);
                _singleKeybinds.Add(kvp.Key, kSingle);

            }
        }
        else
        {
            SetKeys();
        }
    }

    void SetKeys()
    {
        var dict = SiegeInput.DicGetKeys();
        foreach (var kvp in dict)
        {
            // Every function returned by DicGetKeys must already have a row, or the indexer
            // throws.
            _singleKeybinds[kvp.Key].SetKeys(kvp.Value.First, kvp.Value.Second);
        }
    }

    public void KeyCodeChangeRequested(SiegeKeyCode function, bool primary)
    {
        _currentlyEditing = function;
        _lastEditing = function;
        _primary = primary;
        Unbind.SetActive(true);
    }

    void Update()
    {
        if (_disableUnbind && !_wasMouseDownLastFrame)
        {
            Unbind.SetActive(false);
            _disableUnbind = false;
        }
        _wasMouseDownLastFrame = Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0);
        if (_currentlyEditing != SiegeKeyCode.None)
        {
            // Left and right clicks cancel the edit instead of being bound.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                _currentlyEditing = SiegeKeyCode.None;
                OnEditCanceled?.Invoke();
            }
            else if (Input.anyKeyDown)
            {
                KeyCode code = KeyCode.None;
                // The scan keeps the last held key in ascending enum order. If LeftShift (304) and
                // A (97) are held together, LeftShift is bound.
                for (int i = 0; i < _values.Length; i++)
                {
                    if (Input.GetKey((KeyCode)_values[i]))
                        code = (KeyCode)_values[i];

                }
                if (code != KeyCode.None)
                {
                    StaticTagFinder.ControlsManager.SetKey(_currentlyEditing, code, _primary);
                }
                // The edit ends even if no held key was found.
                _currentlyEditing = SiegeKeyCode.None;
            }

            if (_currentlyEditing == SiegeKeyCode.None)
            {
                _disableUnbind = true;
            }
        }
    }

    public void UnbindKey()
    {
        StaticTagFinder.ControlsManager.SetKey(_lastEditing, KeyCode.None, _primary);
        OnUnbindRequested?.Invoke(_lastEditing, _primary);
    }

    public void KeyChanged(SiegeKeyCode siegeInput, KeyCode input, bool main)
    {
        OnKeyChanged?.Invoke(siegeInput, input, main);
    }

    public void Apply()
    {
        if (StaticTagFinder.ControlsManager.DidControllsChanged)
        {
            StaticTagFinder.UiWindowDecision.Init(() =>
            {
                StaticTagFinder.ControlsManager.SaveKeys();
                // Reopening the options window shows Holder and hides the key-binding panel.
                StaticTagFinder.UiOptions.OpenWindow(null);
            }, "GuiOptionsApplyConfirmation");
        }
        else
        {
            StaticTagFinder.UiOptions.OpenWindow(null);
        }
    }

    public void Cancel()
    {
        if (StaticTagFinder.ControlsManager.DidControllsChanged)
        {
            StaticTagFinder.UiWindowDecision.Init(() =>
            {
                StaticTagFinder.ControlsManager.RevertKeys();
                StaticTagFinder.UiOptions.OpenWindow(null);
            }, "GuiOptionsCancelConfirmation");
        }
        else
        {
            StaticTagFinder.UiOptions.OpenWindow(null);
        }

    }

    public void RestoreDefaults()
    {
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            StaticTagFinder.ControlsManager.RestoreDefaults();

            // Defaults are saved at once, and SetKeys redraws every row from the new bindings.
            StaticTagFinder.ControlsManager.SaveKeys();
            SetKeys();
            StaticTagFinder.UiOptions.OpenWindow(null);
        }, "GuiOptionsResetConfirmation");
    }
}
