/*
 * Holds the AI's current state, which is serialized for the inspector and replaced through
 * SetAction.
 */
using UnityEngine;

public class AiStateMachine : MonoBehaviour {
    [SerializeField]
    protected AiState _action;

    public AiState Action {
        get { return _action; }
        private set { _action = value; }
    }

    public void SetAction(AiState action) {
        // Writes the backing field directly, with no transition logic or callbacks.
        _action = action;
    }
}
