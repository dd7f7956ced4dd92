/*
 * A header row above a group of palette items that shows or hides the whole group when clicked.
 * The hidden flag is not stored on the header itself. It lives in the palette, keyed by speaker
 * type or interactive category, so it survives the palette destroying and re-creating headers.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UiEditorObjectPaletteHeader : MonoBehaviour
{
    public TextMeshProUGUI LabelText;
    public SpeakerType SpeakerType;
    public SmallInteractivePaletteType InteractivePaletteType;
    private List<UiEditorObjectPaletteItem> _associatedPrefabs = new List<UiEditorObjectPaletteItem>();

    /// <summary>
    /// Read from the palette on every access, so it always reflects the shared stored state.
    /// </summary>
    private bool _isLabelHidden
    {
        get
        {
            return EditorSTF.UiEditorManager.UiEditorObjectsPalette.GetHiddenLabelState(SpeakerType, InteractivePaletteType);
        }
    }

    public void Init(string name, SpeakerType speakerType, SmallInteractivePaletteType interactivePaletteType)
    {
        SpeakerType = speakerType;
        InteractivePaletteType = interactivePaletteType;
        LabelText.text = name;
    }

    public void SetAssociatedPrefabs(List<UiEditorObjectPaletteItem> uiObjects)
    {
        _associatedPrefabs = uiObjects;
        UpdateLabelHiddenState();
    }

    public void HideOrShowLabelClick()
    {
        EditorSTF.UiEditorManager.UiEditorObjectsPalette.UpdateHiddenLabelState(!_isLabelHidden, SpeakerType, InteractivePaletteType);
        UpdateLabelHiddenState();
    }

    public void UpdateLabelHiddenState()
    {
        for (int i = 0; i < _associatedPrefabs.Count; i++)
        {
            // Each associated item is active exactly when its group is not hidden.
            _associatedPrefabs[i].gameObject.SetActive(!_isLabelHidden);
        }
    }
}
