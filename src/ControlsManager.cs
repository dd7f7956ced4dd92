/*
 * Keeps an editable working copy of the key bindings and samples the mouse buttons and scroll
 * wheel each frame, calling any actions subscribed to a button state that is active. Start must
 * run before mouse actions can be registered or called, because it builds one SafeAction per
 * SiegeMouse value. Key edits from SetKey change only the working copy. SaveKeys pushes that copy
 * to SiegeInput's live table, and RevertKeys discards it by copying the live table back. The
 * options UI is told about each change through UiOptionsKeybindsManager.
 */
using BitStrap;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ControlsManager : DontDestroyOnLoadStaticTagFinderObject
{
    /// <summary>
    /// Working copy of the bindings, one pair of primary and secondary keys per action. Its pairs
    /// are new objects, so editing them never touches SiegeInput's live pairs until SaveKeys.
    /// </summary>
    private Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> _tempKeys = new Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>>();

    private Dictionary<SiegeMouse, SafeAction> _mouseActions = new Dictionary<SiegeMouse, SafeAction>();
    /// <summary>
    /// CallMouseActions looks up every SiegeMouse value here, so each value needs an entry. Down
    /// and Up are true only on the frame of the change; Held is true every frame the button is
    /// pressed.
    /// </summary>
    private Dictionary<SiegeMouse, bool> _mouseState = new Dictionary<SiegeMouse, bool>
    {
        {SiegeMouse.LeftMouseDown, false },
        {SiegeMouse.LeftMouseUp, false },
        {SiegeMouse.LeftMouseHeld, false },
        {SiegeMouse.RightMouseDown, false },
        {SiegeMouse.RightMouseUp, false },
        {SiegeMouse.RightMouseHeld, false }
    };
    /// <summary>
    /// Filled from Enum.GetValues in Start; it stays null until then, which ClearMouseActions
    /// checks for.
    /// </summary>
    private SiegeMouse[] _mouseClickTypes;
    private bool _mouseActionsDicInitialized;

    private int _loadBalancerId;

    /// <summary>
    /// Holds its last value while the console is running, because SetMouseInput skips sampling
    /// then.
    /// </summary>
    private float _mouseScrollAxis;
    /// <summary>
    /// True as soon as any live binding differs from the working copy in either slot. Every live
    /// action needs an entry in _tempKeys, or the indexer throws.
    /// </summary>
    public bool DidControllsChanged
    {
        get
        {
            foreach (var pair in SiegeInput.DicGetKeys())
            {
                if (_tempKeys[pair.Key].First != pair.Value.First || _tempKeys[pair.Key].Second != pair.Value.Second)
                {
                    return true;
                }
            }

            return false;
        }
    }

    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType => DontDestroyOnLoadStaticTagFinderObjectType.ControlsManager;

    protected void Start()
    {
        InitTempKeys();
        InitMouseSafeActions();
    }

    public void InitControlsManager()
    {
    }

    public void ClearManager()
    {

        ClearMouseActions();

    }

    private void Update()
    {
        SetMouseInput();

        // Actions are only called once Start has built the action table.
        if (_mouseActionsDicInitialized)
        {
            CallMouseActions();
        }
    }

    /// <summary>
    /// Only valid after Start has filled _mouseActions; before that the dictionary lookup throws.
    /// </summary>
    public void RegisterMouseAction(SiegeMouse mouseCode, Action action) { _mouseActions[mouseCode].Register(action); }
    public void UnregisterMouseAction(SiegeMouse mouseCode, Action action) { _mouseActions[mouseCode].Unregister(action); }
    public void UnregisterAllMouseActions(SiegeMouse mouseCode, Action action) { _mouseActions[mouseCode].UnregisterAll(); }
    public bool GetMouseState(SiegeMouse mouseCode){
        // Re-samples input so the answer is current even when read before this object's own Update
        // this frame; subscribed actions are left to Update.
        SetMouseInput();

        return _mouseState[mouseCode];
    }
    public float GetMouseAxis() { return _mouseScrollAxis; }

    //--------
    //keyCodes

    public void SaveKeys() { SiegeInput.SaveAllKeys(_tempKeys); }

    /// <summary>
    /// Drops the edits in the working copy and takes the live bindings again.
    /// </summary>
    public void RevertKeys() { _tempKeys.Clear(); InitTempKeys(); }

    public Pair<KeyCode, KeyCode> GetKeyCode(SiegeKeyCode siegeKeyCode) { return _tempKeys[siegeKeyCode]; }

    /// <summary>
    /// Only an action that already exists gets the collision pass below; a new entry is stored with
    /// the other slot set to None. With the default bindings, SetKey(Map, KeyCode.I, true) sets
    /// Map's primary to I, finds Inventory's primary I, clears it to None and reports (Inventory,
    /// None, true) before reporting (Map, I, true).
    /// </summary>
    public void SetKey(SiegeKeyCode siegeInput, KeyCode input, bool main)
    {
        if (!_tempKeys.ContainsKey(siegeInput)){
            _tempKeys.Add(siegeInput, new Pair<KeyCode, KeyCode>(main ? input : KeyCode.None, main ? KeyCode.None : input));
            Debug.Log("Adding new key.");
        }
        else{
            if (main) _tempKeys[siegeInput].First = input;
            else _tempKeys[siegeInput].Second = input;

            // The search stops at the first other action holding the key. When that action has it
            // in both slots, only the primary is cleared.
            SiegeKeyCode colidingKey = SiegeKeyCode.None;
            foreach( var keyPair in _tempKeys){
                if (keyPair.Value.First == input || keyPair.Value.Second == input){
                    if (keyPair.Key != siegeInput){
                     colidingKey = keyPair.Key;
                     break;
                    }
                }
            }
            if (colidingKey != SiegeKeyCode.None){
                if(_tempKeys[colidingKey].First == input){
                    _tempKeys[colidingKey].First = KeyCode.None;
                    FindObjectOfType<UiOptionsKeybindsManager>().KeyChanged(colidingKey, KeyCode.None, true);
                }
                else{
                    _tempKeys[colidingKey].Second = KeyCode.None;
                    FindObjectOfType<UiOptionsKeybindsManager>().KeyChanged(colidingKey, KeyCode.None, false);
                }
            }
            Debug.Log(string.Format("Key {0} set as {1}", input, siegeInput));
        }
        
        FindObjectOfType<UiOptionsKeybindsManager>().KeyChanged(siegeInput, input, main);
    }

    public bool IsKeySet(KeyCode keyCode)
    {
        if (keyCode == KeyCode.None) return false;

        foreach (KeyValuePair<SiegeKeyCode, Pair<KeyCode, KeyCode>> entry in _tempKeys)
        {
            if (entry.Value.First == keyCode || entry.Value.Second == keyCode)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The default table gives SpeedUp and CameraZoomIn the same KeypadPlus key, so the result is
    /// whichever match the enumeration yields first. Returns None when no action uses the key.
    /// </summary>
    public SiegeKeyCode GetSiegeKeyCodeByKeyCode(KeyCode keyCode)
    {
        foreach (KeyValuePair<SiegeKeyCode, Pair<KeyCode, KeyCode>> entry in _tempKeys)
        {
            if (entry.Value.First == keyCode || entry.Value.Second == keyCode)
            {
                return entry.Key;
            }
        }
        return SiegeKeyCode.None;
    }

    /// <summary>
    /// Replaces the working copy with fresh default pairs; the live bindings stay unchanged until
    /// SaveKeys.
    /// </summary>
    public void RestoreDefaults()
    {
        _tempKeys = new Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>>();
        foreach (var pair in SiegeInput.DicGetDefaultKeys())
        {
            _tempKeys.Add(pair.Key, new Pair<KeyCode, KeyCode>(pair.Value.First, pair.Value.Second));
        }
    }

    //---------
    //Privates
    private void InitTempKeys()
    {
        // Fills only an empty dictionary, which is why RevertKeys clears it first.
        if (_tempKeys.Count == 0)
        {
            foreach (var keypair in SiegeInput.DicGetKeys())
            {
                _tempKeys.Add(keypair.Key, new Pair<KeyCode, KeyCode>(keypair.Value.First, keypair.Value.Second));
            }
        }
    }

    private void InitMouseSafeActions()
    {
        _mouseClickTypes = (SiegeMouse[])Enum.GetValues(typeof(SiegeMouse));
        for (int i = 0; i < _mouseClickTypes.Length; i++)
        {
            _mouseActions.Add(_mouseClickTypes[i], new SafeAction());
        }
        _mouseActionsDicInitialized = true;
    }

    private void CallMouseActions()
    {
        for (int i = 0; i < _mouseClickTypes.Length; i++)
        {
            SiegeMouse clickType = _mouseClickTypes[i];
            // Every subscriber of an active state runs in the same frame, so a held button fires
            // its Held actions once per frame.
            if (_mouseState[clickType])
            {
                _mouseActions[clickType].Call();
            }
        }
    }

    private void ClearMouseActions()
    {
        if (_mouseClickTypes != null)
        {
            for (int i = 0; i < _mouseClickTypes.Length; i++)
            {
                SiegeMouse clickType = _mouseClickTypes[i];
                // Every button loses its subscribers, whether or not it is active this frame.
                _mouseActions[clickType].UnregisterAll();
            }
        }
    }

    private void SetMouseInput()
    {
        _mouseState[SiegeMouse.LeftMouseDown] = Input.GetMouseButtonDown(0);
        _mouseState[SiegeMouse.RightMouseDown] = Input.GetMouseButtonDown(1);

        _mouseState[SiegeMouse.LeftMouseUp] = Input.GetMouseButtonUp(0);
        _mouseState[SiegeMouse.RightMouseUp] = Input.GetMouseButtonUp(1);

        _mouseState[SiegeMouse.LeftMouseHeld] = Input.GetMouseButton(0);
        _mouseState[SiegeMouse.RightMouseHeld] = Input.GetMouseButton(1);

        // While the console is running, the scroll axis is not read; button states are still
        // sampled.
        if (!SiegeInput.IsConsoleRunning)
        {
            _mouseScrollAxis = Input.GetAxis("Mouse ScrollWheel");
        }
    }

}
