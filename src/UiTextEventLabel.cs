/*
 * Builds the property label for selected text-event speakers. Init records the label type, casts
 * the speakers, and sets the grid cell size. For the TextEvent type it creates the
 * trigger-properties panel once under ContentHolder and re-initializes it, expanded, on every
 * later call. RefreshOnDistrictChanged forwards to that panel only after it has been created.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiTextEventLabel : UiPropertyLabel {

    public Transform ContentHolder;
    public UiTextEventTriggerProperties UiTextEventPropertiesPrefab;

    private List<TextEventSpeaker> _selectedSpeakers;
    private UiTextEventTriggerProperties _uiProperties;

    public void Init(List<ObjectSpeaker> speakers, PropertyLabelType labelType) {
        LabelType = labelType;
        // Cast throws if any ObjectSpeaker in the list is not a TextEventSpeaker, so every speaker
        // passed here must be one.
        _selectedSpeakers = speakers.Cast<TextEventSpeaker>().ToList();
        // SetGridLayoutX switches on LabelType, so LabelType has to be assigned before this call.
        SetGridLayoutX();
        switch(labelType) {
            case PropertyLabelType.TextEvent:
                InitTextEventContent();
                break;
        }
    }

    public void RefreshOnDistrictChanged() {
        if(_uiProperties != null) {
            _uiProperties.TryRefreshDistrictNameText();
        }
    }

    private void InitTextEventContent() {
        LabelText.text = "Text event to launch";
        if(_uiProperties == null) {
            _uiProperties = Instantiate(UiTextEventPropertiesPrefab, ContentHolder);
        }
        _uiProperties.Init(_selectedSpeakers, true);
    }

    private void SetGridLayoutX() {
        switch (LabelType) {
            case PropertyLabelType.TextEvent:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(335, 580);
                break;
        }
    }
}
