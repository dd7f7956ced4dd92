/*
 * Base for editor pop-ups that can put a blocking overlay behind themselves. InitScreenBlock
 * creates the overlay once, raises the window above it, can lock the editor camera, and disables
 * the transform gizmo. DestroyScreenBlock undoes each step. CloseWindow, also run by Escape while
 * the window is active, hides the window and calls it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEditorPopUpWindow : MonoBehaviour
{
    public GameObject UiEditorBlockPrefab;
    public bool BlockEditorCamera;

    protected GameObject _uiEditorBlock;

    public virtual void CloseWindow()
    {
        this.gameObject.SetActive(false);
        DestroyScreenBlock();
    }

    protected void DestroyScreenBlock()
    {
        if (_uiEditorBlock != null)
        {
            Destroy(_uiEditorBlock);
            _uiEditorBlock = null;
        }
        if (BlockEditorCamera)
        {
            EditorSTF.EditorCameraGizmoController.UnlockCamera();
        }
        EditorSTF.TransformGizmo.ChangeScriptState(true);
    }

    protected void InitScreenBlock()
    {
        if (_uiEditorBlock == null)
        {
            _uiEditorBlock = Instantiate(UiEditorBlockPrefab, EditorSTF.UiEditorManager.transform);
            this.transform.SetAsLastSibling();
        }
        if (BlockEditorCamera)
        {
            EditorSTF.EditorCameraGizmoController.BlockCamera();
        }
        EditorSTF.TransformGizmo.ChangeScriptState(false);
    }


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseWindow();
        }
    }
}
