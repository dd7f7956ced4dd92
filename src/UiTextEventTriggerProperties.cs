/*
 * Edits the text-event trigger data of one selected speaker. Init shows the panel only when it is
 * expanded and exactly one speaker is selected. It then rebuilds the button-icon rows (for
 * non-trigger events only), fills the dropdown with the mod's text events, and writes the district
 * name. Icon rows call back into SetIconPaths or DeletePaths, and the add button calls
 * AddNewButtonIconPathsClick. Each of these changes the speaker's data and then reruns Init, which
 * rebuilds the whole panel. Picking a dropdown entry stores that event's Id in the speaker data
 * and notifies the properties panel controller.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTextEventTriggerProperties : MonoBehaviour {

    public TMP_Dropdown Dropdown;
    public GameObject IconPanel;
    public GameObject ChangeButtonOptionsHolder;
    public TextMeshProUGUI DistrictText;
    public Transform SetIconsHolder;
    public UiSetIconTextEventTriggerLabel UiSetIconTextEventTriggerLabelPrefab;
    public Button AddNewIconButton;

    private bool _isContentExpanded;
    /// <summary>
    /// These fields are set only by an Init that passes the single-speaker check, and every edit
    /// method reads them.
    /// </summary>
    private TextEventSpeaker _textEventSpeaker;
    private TextEventTriggerData _eventData; 

    private List<UiSetIconTextEventTriggerLabel> _uiSetIconsLabels = new List<UiSetIconTextEventTriggerLabel>();
    private List<TextEventSpeaker> _selectedSpeakers;

    public void Init(List<TextEventSpeaker> selectedSpeakers, bool isContentExpanded) {
        _isContentExpanded = isContentExpanded;
        _selectedSpeakers = selectedSpeakers;

        // With several speakers or a collapsed panel the panel is hidden; the speaker, data,
        // icons and dropdown are left untouched.
        gameObject.SetActive(_isContentExpanded && selectedSpeakers.Count == 1);
        if(!_isContentExpanded || selectedSpeakers.Count != 1) { return; }
        _textEventSpeaker = selectedSpeakers[0];
        _eventData = _textEventSpeaker.TextEventTriggerData;

        InitIcons();
        SetDropDown();
        SetDistrictName();
    }

    /// <summary>
    /// Index selects which entry of InteractiveButtonIconPaths is replaced. Only a change to entry
    /// 0 refreshes the speaker's button sprites. The panel is then rebuilt so the rows show the new
    /// paths.
    /// </summary>
    public void SetIconPaths(InteractiveButtonIconPaths paths, int index) {
        _textEventSpeaker.TextEventTriggerData.InteractiveButtonIconPaths[index] = paths;
        if (index == 0) { _textEventSpeaker.RefreshButtonSprites(); }
        Init(_selectedSpeakers, _isContentExpanded);
    }

    public void TryRefreshDistrictNameText() {
        SetDistrictName();
    }

    private void SetDistrictName() {
        // The district comes from the world position of the first selected speaker, and its name
        // is converted to proper case for display.
        DistrictText.text = $"District: {StaticTagFinder.SplatMapManager.GetDistrictForPosition(_selectedSpeakers[0].gameObject.transform.position).ToString().ToProperCase()}";
    }

    private void InitIcons() {
        // The icon options are shown only for non-trigger events. For a trigger event the rows are
        // neither rebuilt nor shown.
        ChangeButtonOptionsHolder.SetActive(!_eventData.IsTrigger);
        if (!_eventData.IsTrigger) {
            // Old rows are destroyed before rebuilding, so each row's index matches its position
            // in InteractiveButtonIconPaths.
            for (int i = 0; i < _uiSetIconsLabels.Count; i++) {
                Destroy(_uiSetIconsLabels[i].gameObject);
            }
            _uiSetIconsLabels.Clear();

            for (int i = 0; i < _textEventSpeaker.TextEventTriggerData.InteractiveButtonIconPaths.Count; i++) {
                var paths = _textEventSpeaker.TextEventTriggerData.InteractiveButtonIconPaths[i];
                var uiItem = Instantiate(UiSetIconTextEventTriggerLabelPrefab, SetIconsHolder);
                uiItem.Init(this, paths, i);
                _uiSetIconsLabels.Add(uiItem);
            }
            // The add button's container is moved to the end so it stays below the newly created
            // rows.
            AddNewIconButton.transform.parent.SetAsLastSibling();
        }
    }

    private void SetDropDown() {
        var listData = new List<TMP_Dropdown.OptionData>();
        var events = EditorSTF.ModData.TextEventsData;
        int setIndex = -1;

        // The selection is the list position of the event with the stored Id. For example, with
        // event Ids 4, 7, 9 and a stored Id of 7, setIndex is 1. An Id that is not found shows
        // entry 0 but leaves the stored Id unchanged until the user picks an entry.
        if(events.Exists(x => x.Id == _eventData.Id)) {
            setIndex = events.IndexOf(events.Find(x => x.Id == _eventData.Id));
        }
        else {
            setIndex = 0;
        }

        // Options are added in TextEventsData order, which lets SetTextEvent map a dropdown index
        // straight back to that list.
        for (int i = 0; i < events.Count; i++) {
            var op = new TMP_Dropdown.OptionData() { text = events[i].Name };
            listData.Add(op);
        }

        Dropdown.ClearOptions();
        Dropdown.AddOptions(listData);
        // Listeners are removed before the value is set, so this assignment never fires SetTextEvent
        // for the restored selection.
        Dropdown.onValueChanged.RemoveAllListeners();
        Dropdown.value = setIndex;
        Dropdown.onValueChanged.AddListener((int x) => {
            SetTextEvent(x);
        });
    }

    private void SetTextEvent(int x) {
        // x is the dropdown index, which matches the TextEventsData index because the options were
        // built in the same order.
        _eventData.Id = EditorSTF.ModData.TextEventsData[x].Id;
        EditorSTF.PropertiesPanelController.OnSpeakerDataChangedForRefreshingLabel(_textEventSpeaker);
    }

    /// <summary>
    /// Adds a new path set and trigger element to the speaker. The node trigger window is refreshed
    /// only if it is open, and then the panel is rebuilt.
    /// </summary>
    public void AddNewButtonIconPathsClick() {
        _textEventSpeaker.AddButtonIconPathsAndSetIconTriggerElement();
        if (EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.gameObject.activeSelf) { EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.RefreshWindow(); }
        Init(_selectedSpeakers, _isContentExpanded);
    }

    /// <summary>
    /// Removes the given path set and its trigger element from the speaker, rebuilds the panel, and
    /// refreshes the node trigger window if it is open.
    /// </summary>
    public void DeletePaths(InteractiveButtonIconPaths paths) {
        _textEventSpeaker.DeletePathsAndTriggerElement(paths);
        Init(_selectedSpeakers, _isContentExpanded);
        if (EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.gameObject.activeSelf) { EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.RefreshWindow(); }
    }

    #region icon stuff

    private void OnIconSelected(InteractiveButtonIconPaths paths) {
        SetIcon();
    }

    private void SetIcon() {
        
    }

    #endregion

}
