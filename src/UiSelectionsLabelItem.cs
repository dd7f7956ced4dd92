/*
 * A label for one selected environment speaker. Its buttons select only that speaker, deselect it,
 * or ask UiEnviLabel to remove it from the selection.
 */
using TMPro;
using UnityEngine;

public class UiSelectionsLabelItem : UiLabelItem
{
    private EnviSpeaker _speaker;
    private UiEnviLabel _controller;

    public void Init(EnviSpeaker enviSpeaker, UiEnviLabel controller)
    {
        _controller = controller;
        _labelSpeaker = enviSpeaker;
        _speaker = enviSpeaker;

        Name.text = enviSpeaker.Data.GetNameToDisplay();
    }
    
    public void DeleteSpeakerClick()
    {
        _controller.RemoveFromSelected(_speaker);
    }

    public void SelectSpeakerClick()
    {
        // Every other speaker is deselected first, so the properties panel then shows only this
        // one.
        EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();
        _speaker.IsSelected = true;
        EditorSTF.PropertiesPanelController.RefreshUi(EditorSTF.ObjectSelector.SelectedSpeakers);
    }

    public void RemoveFromSelectedClick()
    {
        // Only this speaker is deselected, and the panel refreshes with whatever remains selected.
        _speaker.IsSelected = false;
        EditorSTF.PropertiesPanelController.RefreshUi(EditorSTF.ObjectSelector.SelectedSpeakers);
    }
}
