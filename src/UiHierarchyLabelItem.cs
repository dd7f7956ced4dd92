/*
 * A single row of the hierarchy list, bound to one speaker. It shows the speaker's display name
 * and two button sprite sets, one for selected and one for unselected. Clicking it makes that
 * speaker the only selected one and triggers one properties refresh. It shows itself only when its
 * name passes the panel's filter and the speaker is on a selected layer. Refresh re-runs Init so
 * the name, look and visibility are all recomputed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiHierarchyLabelItem : UiLabelItem
{    
    public Button Button;
    public Sprite SelectedSprite;
    public Sprite HighlightedSelectedSprite;
    private UiHierarchyLabel _controller;
    private SpriteState _defaultSpriteState;
    private SpriteState _selectedSpriteState;

    /// <summary>
    /// Both sprite states share the same pressed sprite and differ only in their highlighted
    /// sprite, so hover looks different depending on selection.
    /// </summary>
    private void Awake()
    {
        _defaultSpriteState = new SpriteState();
        _defaultSpriteState.highlightedSprite = HighlightedSprite;
        _defaultSpriteState.pressedSprite = SelectedSprite;

        _selectedSpriteState = new SpriteState();
        _selectedSpriteState.highlightedSprite = HighlightedSelectedSprite;
        _selectedSpriteState.pressedSprite = SelectedSprite;
    }

    public virtual void Init(ObjectSpeaker speaker, UiHierarchyLabel controller)
    {
        _controller = controller;
        _labelSpeaker = speaker;
        // The name is set before RefreshVisibility, because the filter test reads Name.text.
        Name.text = speaker.GetNameToDisplay();
        SetSpriteStateBasedOnSelection();
        RefreshVisibility();
    }

    /// <summary>
    /// Both conditions must hold, so a row whose name matches the filter is still hidden when its
    /// speaker is on no selected layer.
    /// </summary>
    public void RefreshVisibility()
    {
        bool isNameMatchingFilter = EditorSTF.UiEditorManager.UiPropertiesPanel.IsLabelNameMatchingFilter(Name.text);
        gameObject.SetActive(isNameMatchingFilter && _labelSpeaker.IsOnAnySelectedLayer());
    }

    public void SetSpriteStateBasedOnSelection()
    {
        if (_labelSpeaker.IsSelected)
        {
            Button.spriteState = _selectedSpriteState;
            Background.sprite = SelectedSprite;
        }
        else
        {
            Button.spriteState = _defaultSpriteState;
            Background.sprite = DefaultSprite;
        }
    }

    /// <summary>
    /// The refresh listener is detached while the selection changes and reattached before the
    /// single explicit RefreshUi call. Special mode is cancelled only when this speaker was not
    /// already selected, so clicking the already-selected row leaves it running.
    /// </summary>
    public void SelectSpeakerClick()
    {
        EditorSTF.PropertiesPanelController.RemoveRefreshUiListener();
        bool wasAlreadyActive = _labelSpeaker.IsSelected;
        if (!wasAlreadyActive)
        {
            EditorSTF.ObjectSelector.CancelActualSpecialMode();
        }
        // Unselecting everything before setting this speaker gives single selection from the
        // hierarchy list.
        EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();
        _labelSpeaker.IsSelected = true;
        EditorSTF.PropertiesPanelController.AddRefreshUiListener();
        EditorSTF.PropertiesPanelController.RefreshUi(EditorSTF.ObjectSelector.SelectedSpeakers, false);
    }

    /// <summary>
    /// Takes the highlighted sprite from whichever sprite state SetSpriteStateBasedOnSelection last
    /// assigned, so selected rows use HighlightedSelectedSprite.
    /// </summary>
    public override void HighlightOn()
    {
        Button.image.sprite = Button.spriteState.highlightedSprite;
    }

    public override void HighlightOff()
    {
        Button.image.sprite = _labelSpeaker.IsSelected ? SelectedSprite : DefaultSprite;
    }

    public ObjectSpeaker GetSpeaker()
    {
        return _labelSpeaker;
    }

    public void Refresh()
    {
        Init(this._labelSpeaker, _controller);
    }
}
