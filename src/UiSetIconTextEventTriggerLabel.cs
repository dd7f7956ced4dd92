/*
 * Shows one numbered icon entry of a text event trigger and passes edits to the controller from
 * Init. Picking a new icon opens the shared icon-select window. The chosen paths are written back
 * at this row's index. Delete hands the row's paths to the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiSetIconTextEventTriggerLabel : MonoBehaviour
{
    public UiInteractionButton UiButtonPreview;
    public TextMeshProUGUI IndexText;
    public Button DeleteButton;
    private int _index;
    private UiTextEventTriggerProperties _controller;
    private InteractiveButtonIconPaths _paths;

    public void Init(UiTextEventTriggerProperties controller, InteractiveButtonIconPaths paths, int index)
    {
        _controller = controller;
        _paths = paths;
        _index = index;
        IndexText.text = string.Format("({0})", _index);
        // Index 0 never shows a delete button, so the first entry can be replaced but not removed
        // from here.
        DeleteButton.gameObject.SetActive(_index != 0);
        UiButtonPreview.SetButtonSprites(paths, null, null);
    }
    
    public void ChangeIconClick()
    {
        EditorSTF.UiEditorManager.UiInteractionIconSelectWindow.OpenWindow(OnIconSelected, _paths);
    }
    
    public void DeleteClick()
    {
        _controller.DeletePaths(_paths);
    }

    private void OnIconSelected(InteractiveButtonIconPaths paths)
    {
        _controller.SetIconPaths(paths, _index);
        // The trigger editor is redrawn only while it is open, so a closed window is left alone.
        if (EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.gameObject.activeSelf)
        {
            EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.RefreshWindow();
        }
    }
}
