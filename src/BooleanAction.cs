/*
 * Runs a stored callback only when the reported boolean equals the stored state. If previous game
 * modes were given, the previous mode must also be one of them; an empty list lets any previous
 * mode pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Action with boolean condition
/// </summary>
public class BooleanAction {
    private bool _state;
    private List<GameMode> _previousGameModesToCheck = new List<GameMode>();

    public event Action _action;

    public BooleanAction(bool state, Action action, GameMode[] previousGameMode) {
        _previousGameModesToCheck = previousGameMode.ToList();
        _action = action;
        _state = state;
    }

    public void TryCallAction(bool state, GameMode previousGameMode) {
        if (_state == state && _action != null) {
            if (_previousGameModesToCheck.Count == 0) {
                _action();
            } else if (_previousGameModesToCheck.Contains(previousGameMode)) {
                    _action();
            }
        }
    }
}
