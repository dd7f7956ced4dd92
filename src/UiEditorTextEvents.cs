/*
 * Drives the text-event editor. LoadMod takes a mod's event list, builds one label per event and
 * hides the edit panel until an event is selected. Creating, copying, sorting and deleting events
 * edit that shared list, then rebuild the labels and reselect by id, because the rebuild destroys
 * the old labels. New event and node ids are the first gap in the sorted ids. A search box filters
 * labels by substring, Update mirrors the test audio, and one coroutine field serializes scroll
 * fixes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class UiEditorTextEvents : MonoBehaviour
{
    public static bool IsTestModeOn;

    public RootNodeManager RootNodeManager;
    public ScrollRect UiTextEventsListScrollRect;
    public UiTextEventsManager UiTextEventForTest;
    public UiRootNodeLabelItem UiRootNodeLabelItemPrefab;
    public Transform UiRootNodeItemsHolder;
    public UiTextEventEdit UiTextEventEdit;

    public GameObject MusicPanel;
    public GameObject SoundPanel;
    public TextMeshProUGUI MusicNameText;
    public TextMeshProUGUI SoundNameText;

    private TextEventBaseData _selectedTextEvent;
    private List<TextEventBaseData> _allTextEvents;
    private ModData _modData;
    private List<UiRootNodeLabelItem> _uiRootNodesLabels = new List<UiRootNodeLabelItem>();

    private Coroutine _scrollerCoroutine;

    /// <summary>
    /// Defaults for the death narration node and its closing button, which CreateNewTextEvent gives
    /// each new event.
    /// </summary>
    private string _defaultDeathNodeTag = "AnyEventDeath";
    private string _defaultDeathNodeImagePath = "GUI_Sketch_expedition_huntersshelter_2_1_fail";
    private string _deafaultButtonNodeDescriptionConnectedToDeathNode = "[End]";

    /// <summary>
    /// SetPanelsActiveState shows the edit panel only while this is true.
    /// </summary>
    public bool IsRootNodeSelected => _selectedTextEvent != null;

    /// <summary>
    /// Polled every frame, so the panels and clip names follow the audio controller's current
    /// state.
    /// </summary>
    private void Update()
    {
        var isSoundPlaying = StaticTagFinder.AudioController.IsTextEventOneShotSoundPlaying;
        var isMusicPlaying = StaticTagFinder.AudioController.IsTextEventMusicPlaying;

        MusicPanel.SetActive(isMusicPlaying);
        SoundPanel.SetActive(isSoundPlaying);

        if (isMusicPlaying)
        {
            MusicNameText.text = StaticTagFinder.AudioController.TextEventMusicSoundSource.clip.name;
        }

        if (isSoundPlaying)
        {
            SoundNameText.text = StaticTagFinder.AudioController.TextEventOneShotSoundSource.clip.name;
        }
    }

    public void StopSoundClick()
    {
        StaticTagFinder.AudioController.TextEventOneShotSoundSource.Stop();
    }

    public void StopMusicClick()
    {
        StaticTagFinder.AudioController.TextEventMusicSoundSource.Stop();
    }

    public void LoadMod(ModData data)
    {
        _modData = data;
        _allTextEvents = data.TextEventsData;

        SetRootNodeList();
        SetPanelsActiveState();

        UiTextEventEdit.UiNodeEdit.Close();
        UiTextEventEdit.UiRootNodeEdit.Close();
    }

    public void SelectTextEvent(TextEventBaseData textEventData, UiRootNodeLabelItem uiLabel)
    {
        _selectedTextEvent = textEventData;
        UiTextEventEdit.Init(_selectedTextEvent);

        SetUiRootNodeLabelActive(uiLabel);
        SetPanelsActiveState();

        SnapScrollRectToRootNode();
    }

    private void SnapScrollRectToRootNode()
    {
        var trans = UiTextEventEdit.TextEventEditRect;
        var width = ((RectTransform)trans.transform).GetWidth();
        var height = ((RectTransform)trans.transform).GetHeight();

        // Forces a layout pass first so the positions read below reflect the freshly initialised
        // nodes.
        Canvas.ForceUpdateCanvases();

        var pos = UiTextEventEdit.GetUiRootNode();

        Vector2 localLeft = trans.transform.InverseTransformPoint(UiTextEventEdit.ContentHolder.transform.position);
        Vector2 localRight = trans.transform.InverseTransformPoint(pos.transform.position);

        // Offsets the content by the gap between its origin and the root node, plus half the view
        // width and minus a sixth of its height; a 1200x600 view adds (600, -100).
        UiTextEventEdit.ContentHolder.anchoredPosition = localLeft - localRight + new Vector2(width / 2f, -height / 6);
    }

    public void SortEventsByID()
    {
        // Sorts ascending by Id in place; this is the same list LoadMod stored in _allTextEvents.
        _modData.TextEventsData.Sort((TextEventBaseData x, TextEventBaseData y) =>
        {
            return x.Id - y.Id;
        });

        // Captures the scroll position now and reapplies it at frame end, after the labels below
        // are rebuilt.
        TryToRestoreSingleScrollRectPosition(UiTextEventsListScrollRect);
        SetRootNodeList();

        if(_selectedTextEvent != null)
        {
            // Looks up the new label by Id because SetRootNodeList destroyed the old one.
            SelectTextEvent(_selectedTextEvent, _uiRootNodesLabels.Find(x => x.TextEventData.Id == _selectedTextEvent.Id));
        }
    }

    public void CreateNewTextEvent()
    {
        TextEventBaseData newEvent = new TextEventBaseData();
        // The id is taken before the event is added, since the id search scans the current list.
        newEvent.Id = GetNextUniqueIdForRootNode();
        newEvent.Name = string.Empty;

        // The any-node sits 300 units right of the root node; each following node sits 200 units
        // below the previous one.
        NodeData anyNode = new NodeData { NodeType = TextEventNodeType.AnyNode, UiPosX = newEvent.UiRootNodePosX + 300f, UiPosY = newEvent.UiRootNodePosY };
        newEvent.AnyNodeData = anyNode;

        // Node ids are computed before each node joins Nodes, so the narration node and the button
        // differ; from an empty list they get 0 and 1.
        NodeData newNode = new NodeData { UiPosX = anyNode.UiPosX, UiPosY = anyNode.UiPosY  - 200f, Id = GetNextUniqueIdForNode(newEvent), NodeType = TextEventNodeType.Narration, Description = _defaultDeathNodeTag, ImagePath = _defaultDeathNodeImagePath };
        newNode.TryAddNewRequirement(NodeRequirementType.CharacterDeath);
        newNode.SpecialExpression = "0";
        newEvent.Nodes.Add(newNode);
        // Links the narration node after the any-node; the button is linked after the narration
        // node below.
        anyNode.AddNextNode(newNode.Id);

        NodeData lastButton = new NodeData { UiPosX = newNode.UiPosX, UiPosY = newNode.UiPosY  - 200f, Id = GetNextUniqueIdForNode(newEvent), NodeType = TextEventNodeType.Button, Description = _deafaultButtonNodeDescriptionConnectedToDeathNode };
        newNode.AddNextNode(lastButton.Id);
        newEvent.Nodes.Add(lastButton);

        _allTextEvents.Add(newEvent);

        SetRootNodeList();
        SelectTextEvent(newEvent, _uiRootNodesLabels.Find(x => x.TextEventData.Id == newEvent.Id));
        // The new label is last because the event was appended after the id sort, so the list
        // scrolls to the bottom.
        TryToScrollToBottomScrollRect(UiTextEventsListScrollRect);
    }

    public void CopyTextEvent(TextEventBaseData textEventData)
    {
        // Copies through the TextEventBaseData constructor, then gives the copy a fresh id and a "
        // - copy" suffix.
        TextEventBaseData newEvent = new TextEventBaseData(textEventData);
        newEvent.Id = GetNextUniqueIdForRootNode();
        newEvent.Name = $"{textEventData.Name} - copy";

        _allTextEvents.Add(newEvent);

        SetRootNodeList();
        SelectTextEvent(newEvent, _uiRootNodesLabels.Find(x => x.TextEventData.Id == newEvent.Id));
    }

    public void DeleteTextEvent(TextEventBaseData textEventData)
    {
        _allTextEvents.Remove(textEventData);
        _selectedTextEvent = null;
        // Reloading rebuilds every label, hides the edit panel and closes both node editors.
        LoadMod(_modData);
        TryToRestoreSingleScrollRectPosition(UiTextEventsListScrollRect);
    }

    public void RefreshLabelNames()
    {
        for(int i = 0; i < _uiRootNodesLabels.Count; i++)
        {
            _uiRootNodesLabels[i].RefreshName();
        }
    }

    /// <summary>
    /// Destroys all labels and creates one per event in list order, so label references held
    /// elsewhere go stale.
    /// </summary>
    private void SetRootNodeList()
    {
        for(int i = 0; i < _uiRootNodesLabels.Count; i++)
        {
            Destroy(_uiRootNodesLabels[i].gameObject);
        }

        _uiRootNodesLabels.Clear();

        for(int i = 0; i < _allTextEvents.Count; i++)
        {
            UiRootNodeLabelItem instance = Instantiate(UiRootNodeLabelItemPrefab, UiRootNodeItemsHolder);
            instance.Init(_allTextEvents[i], this);
            _uiRootNodesLabels.Add(instance);
        }
    }

    private void SetPanelsActiveState()
    {
        UiTextEventEdit.gameObject.SetActive(IsRootNodeSelected);
    }

    private void SetUiRootNodeLabelActive(UiRootNodeLabelItem uiLabel)
    {
        for(int i = 0; i < _uiRootNodesLabels.Count; i++)
        {
            _uiRootNodesLabels[i].SetSelectedColor(false);
        }

        uiLabel.SetSelectedColor(true);
    }

    /// <summary>
    /// Sorts events by Id in place and returns the first gap: ids 0,1,3 give 2, ids 0,1,2 give 3,
    /// and with a duplicate, ids 0,0,2 give 3.
    /// </summary>
    private int GetNextUniqueIdForRootNode()
    {
        _allTextEvents.Sort((TextEventBaseData x, TextEventBaseData y) => { return x.Id - y.Id; });

        for(int i = 0; i < _allTextEvents.Count; i++)
        {
            if(_allTextEvents[i].Id > i)
            {
                return i;
            }
        }

        return _allTextEvents.Count;
    }

    public void TryLaunchTest(TextEventBaseData selectedTextEvent)
    {
        StaticTagFinder.AudioController.CurrentMusicSoundSource.Stop();
        StaticTagFinder.AudioController.InterfaceSoundSource.Stop();

        RootNodeManager.RootNodes.Clear();
        // Root nodes are rebuilt from EditorSTF.ModData, and the one whose Id matches the given
        // event is started as a test.
        RootNodeManager.InitData(EditorSTF.ModData.TextEventsData);
        RootNode rootNodeToStart = RootNodeManager.RootNodes.Find(x => x.Id == selectedTextEvent.Id);
        rootNodeToStart.InitTestEvent();
    }

    /// <summary>
    /// Uses the same first-gap rule on the event's node list, which it sorts in place; null gives
    /// 0.
    /// </summary>
    public int GetNextUniqueIdForNode(TextEventBaseData textEventBaseData)
    {
        if (textEventBaseData != null)
        {
            textEventBaseData.Nodes.Sort((NodeData x, NodeData y) => { return x.Id - y.Id; });
            for (int i = 0; i < textEventBaseData.Nodes.Count; i++)
            {
                if (textEventBaseData.Nodes[i].Id > i)
                {
                    return i;
                }
            }

            return textEventBaseData.Nodes.Count;
        }

        return 0;
    }

    public void LaunchLastTextEvent()
    {
        TryLaunchTest(_selectedTextEvent);
    }

    /// <summary>
    /// Case-insensitive substring filter with Polish letters normalised; blank input shows every
    /// label.
    /// </summary>
    public void UpdateOnInputValueChanged(string input)
    {
        if (input.IsNullOrWhiteSpace() || input == string.Empty)
        {
            for (int i = 0; i < _uiRootNodesLabels.Count; i++)
            {
                _uiRootNodesLabels[i].gameObject.SetActive(true);
            }
        }
        else
        {
            input = input.ToLower().NormalizePolishCharacters();
            for (int i = 0; i < _uiRootNodesLabels.Count; i++)
            {
                var label = _uiRootNodesLabels[i];
                // A query longer than the name can never match.
                if (input.Length > label.Name.Length)
                {
                    label.gameObject.SetActive(false);
                }
                else
                {
                    var shouldBeActive = false;

                    for (int j = 0; j < label.Name.Length; j++)
                    {
                        var labelLetter = label.Name[j].ToString().ToLower().NormalizePolishCharacters();

                        // Only positions whose letter equals the query's first letter are compared
                        // in full; the query "ar" against "Farm" is checked at index 1 and
                        // matches.
                        if (labelLetter.Equals(input[0].ToString()))
                        {
                            // Keeps Substring within the name's bounds.
                            if (j + input.Length <= label.Name.Length)
                            {
                                var labelPartToCheck = label.Name
                                    .Substring(j, input.Length).ToLower()
                                    .NormalizePolishCharacters();

                                if (labelPartToCheck.Equals(input))
                                {
                                    shouldBeActive = true;
                                }
                            }
                        }
                    }


                    label.gameObject.SetActive(shouldBeActive);
                }

            }
        }
    }

    public void SelectBrowserInputField()
    {
        // Sets the static hotkey flag while the search field is focused; DeselectBrowserInputField
        // clears it.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectBrowserInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    /// <summary>
    /// Dropped while another scroll coroutine is pending or the rect is inactive.
    /// </summary>
    public void TryToRestoreSingleScrollRectPosition(ScrollRect scrollRect)
    {
        if (_scrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy)
        {
            _scrollerCoroutine = StartCoroutine(ForceScrollToPos(scrollRect));
        }
    }

    public void TryToScrollToBottomScrollRect(ScrollRect scrollRect)
    {
        if (_scrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy)
        {
            _scrollerCoroutine = StartCoroutine(ForceScrollToBottom(scrollRect));
        }
    }

    IEnumerator ForceScrollToPos(ScrollRect rectToRestore)
    {
        var pos = rectToRestore.normalizedPosition;

        yield return new WaitForEndOfFrame();

        if (rectToRestore.gameObject.activeInHierarchy)
        {
            rectToRestore.normalizedPosition = pos;
        }

        _scrollerCoroutine = null;
    }

    IEnumerator ForceScrollToBottom(ScrollRect scrollRect)
    {
        yield return new WaitForEndOfFrame();

        if (scrollRect.gameObject.activeInHierarchy)
        {
            // Normalized (0,0) is bottom-left, so a vertical list shows its last items.
            scrollRect.normalizedPosition = new Vector2(0f, 0f);
        }

        _scrollerCoroutine = null;
    }
}
