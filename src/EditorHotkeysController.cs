/*
 * Polls two editor toggles each frame and holds static flags that other editor code reads. The
 * camera, for example, stops moving while IsInputFieldActive is set and skips zoom while
 * IsScrolling is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EditorHotkeysController : MonoBehaviour
{
    public KeyCode HideUiHotkey;

    private static bool _isInputFieldActive;

    public static bool IsInputFieldActive 
    {
        get => _isInputFieldActive;
        set
        {
            _isInputFieldActive = value;
        }
    }

    public static bool IsScrolling
    {
        get;
        set;
    }

    private void Start()
    {
        // Static state outlives this component, so a new instance clears any leftover input-field
        // flag.
        IsInputFieldActive = false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(HideUiHotkey))
        {
            EditorSTF.UiEditorManager.gameObject.SetActive(!EditorSTF.UiEditorManager.gameObject.activeSelf);
        }

        if (Input.GetKeyDown(KeyCode.F11))
        {
            EditorSTF.SiegeEditorOptions.IsHeaderModeReadOnly = !EditorSTF.SiegeEditorOptions.IsHeaderModeReadOnly;
        }
    }
}
