/*
 * Property label for an interactive object. For the seven listed label types it sets a tall grid
 * cell, adjusts the header and spawns one properties panel bound to the speaker's base data. Other
 * label types get neither the cell size nor the content.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiInteractiveObjectLabel : UiPropertyLabel
{
    public UiInteractiveProperties UiInteractivePropertiesPrefab;

    private UiInteractiveProperties _uiProperties;
    private InteractiveSpeaker _selectedSpeaker;

    /// <summary>
    /// LabelType is stored before SetGridLayoutX, because that method switches on it.
    /// </summary>
    public void Init(InteractiveSpeaker speaker, PropertyLabelType labelType)
    {
        _selectedSpeaker = speaker;
        this.LabelType = labelType;
        SetGridLayoutX();

        switch (labelType)
        {
            case PropertyLabelType.Water:
            case PropertyLabelType.CorpsePile:
            case PropertyLabelType.Demolish:
            case PropertyLabelType.Hangman:
            case PropertyLabelType.Destination:
            case PropertyLabelType.ChangeItem:
            case PropertyLabelType.ScavengeSpawner:
                InitInteractiveContent();
                break;
        }
    }   

    private void SetGridLayoutX()
    {
        switch (LabelType)
        {
            case PropertyLabelType.Water:
            case PropertyLabelType.CorpsePile:
            case PropertyLabelType.Demolish:
            case PropertyLabelType.Hangman:
            case PropertyLabelType.Destination:
            case PropertyLabelType.ChangeItem:
            case PropertyLabelType.ScavengeSpawner:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(310f, 300f);
                break;
        }
    }

    /// <summary>
    /// Only Hangman gets a header text and tooltip. Every other type clears the header and turns
    /// off any tooltip left on it.
    /// </summary>
    private void InitInteractiveContent() {
        if (LabelType == PropertyLabelType.Hangman)
        {
            LabelText.text = "Body spawn day";
            LabelText.gameObject.AddOrSetTextTooltip("Set when corpse fall from the tree and become an obstacle", false);
        }
        else
        {
            LabelText.text = string.Empty;
            LabelText.gameObject.DeactivateTextTooltipIfExist();
        }

        // The panel is created and initialized only on the first call. Later Init calls keep the
        // existing panel and the data it was first given.
        if (_uiProperties == null)
        {
            _uiProperties = Instantiate(UiInteractivePropertiesPrefab, InputsHolder);
            _uiProperties.Init(_selectedSpeaker.InteractiveBaseData);
        }
    }
}
