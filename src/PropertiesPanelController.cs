/*
 * Forwards object-selection changes from EditorSTF.ObjectSelector to the properties panel UI,
 * storing the latest selected speakers and re-initializing the panel with them. The subscription
 * is added in Start and removed in OnDestroy, and the public add/remove methods can toggle it in
 * between.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropertiesPanelController : MonoBehaviour 
{
    /// <summary>
    /// Resolved through EditorSTF on each access, not cached.
    /// </summary>
    private UiPropertiesPanel _ui { get { return EditorSTF.UiEditorManager.UiPropertiesPanel; } }

    private List<ObjectSpeaker> _selectedSpeakers;

    /// <summary>
    /// Tracks the subscription so repeated add or remove calls neither attach RefreshUi twice nor
    /// detach it when it isn't attached.
    /// </summary>
    private bool _listenerAdded;

    // ------- MONO BEHAVIOUR METHODS -------

    private void Start()
    {
        AddRefreshUiListener();
    }

    private void OnDestroy()
    {
        RemoveRefreshUiListener();
    }

    // ------- METHODS -------

    public void SetActive(bool state)
    {
        _ui.gameObject.SetActive(state);
    }

    public void RemoveRefreshUiListener()
    {
        if (_listenerAdded)
        {
            EditorSTF.ObjectSelector.OnSelectedObjectsChangedState -= RefreshUi;
            _listenerAdded = false;
        }
    }

    public void AddRefreshUiListener()
    {
        if (!_listenerAdded)
        {
            EditorSTF.ObjectSelector.OnSelectedObjectsChangedState += RefreshUi;
            _listenerAdded = true;
        }
    }

    /// <summary>
    /// Matches the selection event, which passes only the list, and skips the hierarchy refresh. A
    /// direct one-argument call also binds here, so callers that want the hierarchy refreshed must
    /// pass true explicitly.
    /// </summary>
    public void RefreshUi(List<ObjectSpeaker> selectedSpeakers)
    {
        RefreshUi(selectedSpeakers, false);
    }

    public void RefreshUi(List<ObjectSpeaker> selectedSpeakers, bool refreshHierarchyContent = true)
    {
        _selectedSpeakers = selectedSpeakers;
        _ui.Init(_selectedSpeakers, refreshHierarchyContent);
    }

    public void OnSpeakerRemoved(ObjectSpeaker speaker)
    {
        _ui.OnSpeakerRemoved(speaker);
    }

    public void OnSpeakerDataChangedForRefreshingLabel(ObjectSpeaker speaker)
    {
        _ui.RefreshLabelWithSpeaker(speaker);
    }
}
