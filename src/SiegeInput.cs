/*
 * Holds the live key bindings as a static table and answers per-frame queries on them, reading
 * mouse state and scroll through the ControlsManager found by StaticTagFinder. The static
 * constructor loads the saved bindings from KeyBindsData and then adds default pairs for any
 * action missing from them. All writes to the live table go through InitKeysDic, which empties it
 * and refills it with new pair objects. Key queries return false while the console is running or
 * the loading screen is shown. Each action has up to two keys, and a slot holding KeyCode.None is
 * never tested.
 */
using System.Collections.Generic;
using UnityEngine;

public class SiegeInput
{
    /// <summary>
    /// Read by the key queries below and by ControlsManager before it samples the scroll wheel;
    /// mouse button state is not gated by it.
    /// </summary>
    public static bool IsConsoleRunning { get; private set; }
    public static void ChangeConsoleRunningStatusTo(bool status)
    {
        IsConsoleRunning = status;
    }

    /// <summary>
    /// Each call re-samples the mouse through ControlsManager.GetMouseState, so reading several
    /// states in one frame gives consistent values.
    /// </summary>
    public static bool GetMouseState(SiegeMouse mouseCode)
    {
        return StaticTagFinder.ControlsManager.GetMouseState(mouseCode);
    }
    public static float MouseScrollAxis
    {
        get { return StaticTagFinder.ControlsManager.GetMouseAxis(); }
    }

    //keycodes

    public static bool GetKey(SiegeKeyCode keyCode)
    {
        // Both gates are checked before the table lookup, so blocked queries never reach Input.
        if (IsConsoleRunning || StaticTagFinder.LoadingScreen.IsOnScreen) return false;
        Pair<KeyCode, KeyCode> pairKey = _keys[keyCode];
        // Either slot can trigger the action; for CameraUp with defaults, holding UpArrow or W
        // both return true.
        return (pairKey.First != KeyCode.None && Input.GetKey(pairKey.First)) || (pairKey.Second != KeyCode.None && Input.GetKey(pairKey.Second));
    }

    public static bool GetKeyUp(SiegeKeyCode keyCode)
    {
        if (IsConsoleRunning || StaticTagFinder.LoadingScreen.IsOnScreen) return false;
        Pair<KeyCode, KeyCode> pairKey = _keys[keyCode];
        return (pairKey.First != KeyCode.None && Input.GetKeyUp(pairKey.First)) || (pairKey.Second != KeyCode.None && Input.GetKeyUp(pairKey.Second));
    }

    public static bool GetKeyDown(SiegeKeyCode keyCode)
    {
        if (IsConsoleRunning || StaticTagFinder.LoadingScreen.IsOnScreen) return false;
        Pair<KeyCode, KeyCode> pairKey = _keys[keyCode];
        return (pairKey.First != KeyCode.None && Input.GetKeyDown(pairKey.First)) || (pairKey.Second != KeyCode.None && Input.GetKeyDown(pairKey.Second));
    }

    /// <summary>
    /// Reads the string from the default table, so saved rebinds never change it. An action without
    /// a default entry logs and returns an empty string.
    /// </summary>
    public static string GetName(SiegeKeyCode keyCode)
    {
        if (_defaultKeys.ContainsKey(keyCode))
        {
            return _defaultKeys[keyCode].Third;
        }
        else
        {
            Debug.Log("Can't find key.");
            return string.Empty;
        }
    }

    /// <summary>
    /// Persists first and then rebuilds the live table from the given dictionary. Because
    /// InitKeysDic copies each pair, later edits to the caller's dictionary do not reach the live
    /// bindings.
    /// </summary>
    public static void SaveAllKeys(Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> keys)
    {
        KeyBindsData.Save(keys);
        InitKeysDic(keys);
    }

    /// <summary>
    /// Resets the live table to the defaults without saving them through KeyBindsData.
    /// </summary>
    public static void SetDefaultKeys()
    {
        InitKeysDic();
    }


    /// <summary>
    /// Returns the live dictionary itself rather than a copy, so changes made through it alter the
    /// active bindings.
    /// </summary>
    public static Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> DicGetKeys() { return _keys; }
    /// <summary>
    /// Builds new pairs on every call, so callers can edit the result without affecting the default
    /// table.
    /// </summary>
    public static Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> DicGetDefaultKeys()
    {
        Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> returnDictionary = new Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>>();
        foreach (var VARIABLE in _defaultKeys)
        {
            returnDictionary.Add(
                VARIABLE.Key,
                new Pair<KeyCode, KeyCode>(VARIABLE.Value.First, VARIABLE.Value.Second));
        }
        return returnDictionary;
    }

    /// <summary>
    /// Each entry holds the primary key, the secondary key (None where there is no default) and a
    /// string read by GetName.
    /// </summary>
    static readonly Dictionary<SiegeKeyCode, Troika<KeyCode, KeyCode, string>> _defaultKeys = new Dictionary<SiegeKeyCode, Troika<KeyCode, KeyCode, string>>
    {
        {SiegeKeyCode.SpeedUp, new Troika<KeyCode, KeyCode, string>(KeyCode.KeypadPlus, KeyCode.Equals, "GuiOptionsKeybindsGameSpeedUp")},
        {SiegeKeyCode.SpeedDown, new Troika<KeyCode, KeyCode, string>(KeyCode.KeypadMinus, KeyCode.Minus, "GuiOptionsKeybindsGameSpeedDown")},

        {SiegeKeyCode.CameraUp, new Troika<KeyCode, KeyCode, string>(KeyCode.UpArrow, KeyCode.W, "GuiOptionsKeybindsCameraForward")},
        {SiegeKeyCode.CameraDown, new Troika<KeyCode, KeyCode, string>(KeyCode.DownArrow, KeyCode.S, "GuiOptionsKeybindsCameraBackward")},
        {SiegeKeyCode.CameraRight, new Troika<KeyCode, KeyCode, string>(KeyCode.RightArrow, KeyCode.D, "GuiOptionsKeybindsCameraRight")},
        {SiegeKeyCode.CameraLeft, new Troika<KeyCode, KeyCode, string>(KeyCode.LeftArrow, KeyCode.A, "GuiOptionsKeybindsCameraLeft")},
        {SiegeKeyCode.CameraRotateRight, new Troika<KeyCode, KeyCode, string>(KeyCode.E, KeyCode.PageUp, "GuiOptionsKeybindsCameraRotateRight")},
        {SiegeKeyCode.CameraRotateLeft, new Troika<KeyCode, KeyCode, string>(KeyCode.Q, KeyCode.PageDown, "GuiOptionsKeybindsCameraRotateLeft")},
        {SiegeKeyCode.CameraNextZoom, new Troika<KeyCode, KeyCode, string>(KeyCode.CapsLock, KeyCode.Return, "GuiOptionsKeybindsCameraSwitch")},
        {SiegeKeyCode.CameraZoomIn, new Troika<KeyCode, KeyCode, string>(KeyCode.KeypadPlus, KeyCode.Z, "GuiOptionsKeybindsCameraZoomIn")},
        {SiegeKeyCode.CameraZoomOut, new Troika<KeyCode, KeyCode, string>(KeyCode.KeypadMinus, KeyCode.X, "GuiOptionsKeybindsCameraZoomOut")},
        {SiegeKeyCode.CameraHoldToMove, new Troika<KeyCode, KeyCode, string>(KeyCode.LeftAlt, KeyCode.RightAlt, "GuiOptionsKeybindsCameraHoldToMove")},


        {SiegeKeyCode.NextCharacter, new Troika<KeyCode, KeyCode, string>(KeyCode.Tab, KeyCode.None, "GuiOptionsKeybindsCharacterSwitch")},
        {SiegeKeyCode.CentreCamera, new Troika<KeyCode, KeyCode, string>(KeyCode.Space, KeyCode.None, "GuiOptionsKeybindsCharacterCentre")},
        {SiegeKeyCode.Select1stCharacter, new Troika<KeyCode, KeyCode, string>(KeyCode.Alpha1, KeyCode.None, "GuiOptionsKeybindsCharacter1")},
        {SiegeKeyCode.Select2ndCharacter, new Troika<KeyCode, KeyCode, string>(KeyCode.Alpha2, KeyCode.None, "GuiOptionsKeybindsCharacter2")},
        {SiegeKeyCode.Select3rdCharacter, new Troika<KeyCode, KeyCode, string>(KeyCode.Alpha3, KeyCode.None, "GuiOptionsKeybindsCharacter3")},
        {SiegeKeyCode.Select4thCharacter, new Troika<KeyCode, KeyCode, string>(KeyCode.Alpha4, KeyCode.None, "GuiOptionsKeybindsCharacter4")},
        {SiegeKeyCode.CancelAction, new Troika<KeyCode, KeyCode, string>(KeyCode.Backspace, KeyCode.None, "GuiOptionsKeybindsCancelAction")},

        {SiegeKeyCode.Pause, new Troika<KeyCode, KeyCode, string>(KeyCode.Escape, KeyCode.None, "GuiOptionsKeybindsOpenMenu")},
        {SiegeKeyCode.Map, new Troika<KeyCode, KeyCode, string>(KeyCode.M, KeyCode.None, "GuiOptionsKeybindsOpenMap")},
        {SiegeKeyCode.Inventory, new Troika<KeyCode, KeyCode, string>(KeyCode.I, KeyCode.None, "GuiOptionsKeybindsOpenInventory")},
        {SiegeKeyCode.Sleep, new Troika<KeyCode, KeyCode, string>(KeyCode.L, KeyCode.None, "GuiOptionsKeybindsSleep")},
        {SiegeKeyCode.Storehouse, new Troika<KeyCode, KeyCode, string>(KeyCode.C, KeyCode.None, "GuiOptionsKeybindsStorehouse")},
        {SiegeKeyCode.Bastion, new Troika<KeyCode, KeyCode, string>(KeyCode.B, KeyCode.None, "TooltipBastionButton")},
        {SiegeKeyCode.EconomySummary, new Troika<KeyCode, KeyCode, string>(KeyCode.N, KeyCode.None, "GuiEconomyHeader")},


        {SiegeKeyCode.Pigstry, new Troika<KeyCode, KeyCode, string>(KeyCode.P, KeyCode.None, "GuiOptionsKeybindsPigsty")},
        {SiegeKeyCode.Henhouse, new Troika<KeyCode, KeyCode, string>(KeyCode.O, KeyCode.None, "GuiOptionsKeybindsHenhouse")},
        {SiegeKeyCode.Fireplace, new Troika<KeyCode, KeyCode, string>(KeyCode.F, KeyCode.None, "GuiOptionsKeybindsFireplace")},

        {SiegeKeyCode.Stump, new Troika<KeyCode, KeyCode, string>(KeyCode.F1, KeyCode.None, "GuiOptionsKeybindsStump")},
        {SiegeKeyCode.Workbench, new Troika<KeyCode, KeyCode, string>(KeyCode.F2, KeyCode.None, "GuiOptionsKeybindsWorkbench")},
        {SiegeKeyCode.RepairWorkshop, new Troika<KeyCode, KeyCode, string>(KeyCode.F3, KeyCode.None, "GuiOptionsKeybindsRepair")},
        {SiegeKeyCode.ButcherTable, new Troika<KeyCode, KeyCode, string>(KeyCode.F4, KeyCode.None, "GuiOptionsKeybindsButcher")},
        {SiegeKeyCode.HerbalWorkshop, new Troika<KeyCode, KeyCode, string>(KeyCode.F5, KeyCode.None, "GuiOptionsKeybindsHerbal")},
        {SiegeKeyCode.Dryer, new Troika<KeyCode, KeyCode, string>(KeyCode.F6, KeyCode.None, "GuiOptionsKeybindsDryer")},
        {SiegeKeyCode.Composter, new Troika<KeyCode, KeyCode, string>(KeyCode.F7, KeyCode.None, "GuiOptionsKeybindsComposter")},
        {SiegeKeyCode.Furnace, new Troika<KeyCode, KeyCode, string>(KeyCode.F8, KeyCode.None, "GuiOptionsKeybindsFurnace")},
        {SiegeKeyCode.WaterCollector, new Troika<KeyCode, KeyCode, string>(KeyCode.F9, KeyCode.None, "GuiOptionsKeybindsWaterCollector")},
        {SiegeKeyCode.Forge, new Troika<KeyCode, KeyCode, string>(KeyCode.F10, KeyCode.None, "GuiOptionsKeybindsForge")},
        {SiegeKeyCode.Garden, new Troika<KeyCode, KeyCode, string>(KeyCode.F11, KeyCode.None, "GuiOptionsKeybindsGarden")},
        {SiegeKeyCode.RatTrap, new Troika<KeyCode, KeyCode, string>(KeyCode.F12, KeyCode.None, "GuiOptionsKeybindsRatTrap")},

        {SiegeKeyCode.Rummage, new Troika<KeyCode, KeyCode, string>(KeyCode.R, KeyCode.None, "TooltipRummage")},

        {SiegeKeyCode.Eating, new Troika<KeyCode, KeyCode, string>(KeyCode.Alpha0, KeyCode.None, "GuiOptionsKeybindsEat")},
        {SiegeKeyCode.Drinking, new Troika<KeyCode, KeyCode, string>(KeyCode.Alpha9, KeyCode.None, "GuiOptionsKeybindsDrink")},
    };

    static Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> _keys;

    /// <summary>
    /// The order matters: the saved bindings go in first, and the defaults only fill actions they
    /// lack. An action added to the default table therefore gets its default pair even with older
    /// saved data.
    /// </summary>
    static SiegeInput()
    {
        _keys = new Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>>();
        InitKeysDic(KeyBindsData.Keys);

        foreach (var VARIABLE in _defaultKeys)
        {
            if (!_keys.ContainsKey(VARIABLE.Key))
            {
                _keys.Add(VARIABLE.Key, new Pair<KeyCode, KeyCode>(VARIABLE.Value.First, VARIABLE.Value.Second));
            }
        }
    }

    private static void InitKeysDic(Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> keys = null)
    {
        // Passing the live table itself would make the Clear below empty the source before it is
        // read, so it is copied first.
        if (keys == _keys) keys = new Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>>(keys);
        _keys.Clear();
        // A null argument, such as from SetDefaultKeys or from KeyBindsData having nothing,
        // refills the table from the defaults.
        if (keys != null)
        {
            foreach (KeyValuePair<SiegeKeyCode, Pair<KeyCode, KeyCode>> key in keys)
            {
                _keys.Add(key.Key, new Pair<KeyCode, KeyCode>(key.Value.First, key.Value.Second));
            }
        }
        else
        {
            foreach (var key in _defaultKeys)
            {
                _keys.Add(key.Key, new Pair<KeyCode, KeyCode>(key.Value.First, key.Value.Second));
            }
        }
    }
}
