/*
 * Editor widget that binds a NodeObjectTriggerData to two dropdowns: one picks a text event and
 * stores its id in RootNodeId, the other optionally picks a node of that event and stores its id
 * in NodeId. Init must run first; it fills the event dropdown, then the node dropdown for the
 * chosen event, and shows the delete button only when a removal callback is supplied. Each user
 * change writes into the trigger data and then invokes the optional data-changed callback. NodeId
 * -1 means no required node.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Select node id
/// </summary>
public class UiNodeSelect : MonoBehaviour
{
    public Transform NodeDropdownButtonHolder;
    public Button RequireNodeButton;
    public TMP_Dropdown TextEventDropdown;
    public TMP_Dropdown NodeDropdown;
    public Button DeleteNodeButton;
    public Button DeleteEventWithNodesButton;

    /// <summary>
    /// Edited in place, so the caller's object reflects every change.
    /// </summary>
    private NodeObjectTriggerData _nodeTriggerData;

    public void Init(NodeObjectTriggerData nodeTriggerData, UnityAction onDataChanged = null, UnityAction<NodeObjectTriggerData> onRemoved = null)
    {
        _onRemoved = onRemoved;
        _onDataChanged = onDataChanged;
        _nodeTriggerData = nodeTriggerData;
        // The event dropdown is set up first because it may replace RootNodeId, which the node
        // dropdown reads.
        SetDropdownAndNodeRootNodeToggles();
        SetNodeDropdown();
        DeleteEventWithNodesButton.gameObject.SetActive(_onRemoved != null);
    }

    /// <summary> Sets TextEvent dropdown for script to be triggered from </summary>
    private void SetDropdownAndNodeRootNodeToggles()
    {
        // Every trigger set up here is marked as a root node trigger, whatever it held before.
        _nodeTriggerData.IsRootNodeTrigger = true;

        var events = EditorSTF.ModData.TextEventsData;
        var options = new List<TMP_Dropdown.OptionData>();

        // Dropdown display value is a dropdown option index, NOT id
        int initialDropdownValue = -1;

        // Check if event with this id already selected and is exist
        if (events.Exists(x => x.Id == _nodeTriggerData.RootNodeId))
        {
            var eventData = events.Find(x => x.Id == _nodeTriggerData.RootNodeId);
            // Valid because the options are built from the same list in the same order, so list
            // index equals option index.
            initialDropdownValue = events.IndexOf(eventData);
        }
        else
        {
            // Set to first event by default
            _nodeTriggerData.RootNodeId = EditorSTF.ModData.TextEventsData[0].Id;
            // Option 0 matches the first event, whose id was just stored; this path requires at
            // least one text event to exist.
            initialDropdownValue = 0;
        }

        // Create dropdown options
        for (int i = 0; i < events.Count; i++)
        {
            var option = new TMP_Dropdown.OptionData()
            {
                text = events[i].Name
            };
            options.Add(option);
        }

        // Set options
        TextEventDropdown.ClearOptions();
        TextEventDropdown.AddOptions(options);
        // Listeners are cleared and re-added so repeated Init calls leave one SetTextEvent
        // handler; the value is set before the new handler is attached.
        TextEventDropdown.value = initialDropdownValue;
        TextEventDropdown.onValueChanged.RemoveAllListeners();
        TextEventDropdown.onValueChanged.AddListener((x) => SetTextEvent(x));
    }

    private void SetNodeDropdown()
    {
        var options = new List<TMP_Dropdown.OptionData>();

        // Get chosen TextEvent
        var textEvent = EditorSTF.ModData.TextEventsData.Find(x => x.Id == _nodeTriggerData.RootNodeId);
        if (textEvent == null)
        {
            // Falls back to the first event for display only, without writing its id into the
            // trigger.
            textEvent = EditorSTF.ModData.TextEventsData[0];
        }

        // Create options with nodes inside selected TextEvent
        for (int i = 0; i < textEvent.Nodes.Count; i++)
        {
            // Labels take the form "[id]description" with the untranslated description.
            var option = new TMP_Dropdown.OptionData()
            {
                text = string.Format("[{0}]{1}", textEvent.Nodes[i].Id, textEvent.Nodes[i].Description)
            };
            options.Add(option);
        }

        // Set options
        NodeDropdown.ClearOptions();
        NodeDropdown.AddOptions(options);

        // Set dropdown value
        var node = textEvent.Nodes.Find(x => x.Id == _nodeTriggerData.NodeId);
        // If NodeId is -1 or not in this event, the dropdown value is left unchanged.
        if (node != null)
        {
            NodeDropdown.value = textEvent.Nodes.IndexOf(node);
        }

        // Set dropdown callback
        NodeDropdown.onValueChanged.RemoveAllListeners();
        NodeDropdown.onValueChanged.AddListener((x) => SetNode(x));

        // Set is node trigger actions
        if (_nodeTriggerData.IsNodeTrigger)
        {
            // With IsNodeTrigger the node picker is visible and the require button hidden;
            // otherwise the reverse.
            NodeDropdownButtonHolder.gameObject.SetActive(true);
            RequireNodeButton.gameObject.SetActive(false);
        }
        else
        {
            NodeDropdownButtonHolder.gameObject.SetActive(false);
            RequireNodeButton.gameObject.SetActive(true);
        }
    }

    private void SetIsNodeTrigger(bool state)
    {
        _nodeTriggerData.IsNodeTrigger = state;

        // Display node selection
        NodeDropdownButtonHolder.gameObject.SetActive(state);

        // Turning the requirement on with no node chosen picks the event's first node; for an
        // event with no nodes NodeId stays -1.
        if (state && _nodeTriggerData.NodeId == -1)
        {
            var textEvent = EditorSTF.ModData.TextEventsData.Find(x => x.Id == _nodeTriggerData.RootNodeId);
            if (textEvent.Nodes.Count > 0)
            {
                _nodeTriggerData.NodeId = textEvent.Nodes[0].Id;
            }
        }

        // Remove node id
        if (!state)
        {
            _nodeTriggerData.NodeId = -1;
        }
        CallOnDataChanged();
    }

    private void SetNode(int dropdownIndex)
    {
        var textEvent = EditorSTF.ModData.TextEventsData.Find(x => x.Id == _nodeTriggerData.RootNodeId);
        // The dropdown index maps straight to the node list index, matching how SetNodeDropdown
        // built the options.
        _nodeTriggerData.NodeId = textEvent.Nodes[dropdownIndex].Id;
        CallOnDataChanged();
    }

    private void SetTextEvent(int x)
    {
        // Changing the event moves a required step to the new event's first step, or -1 if none.
        _nodeTriggerData.RootNodeId = EditorSTF.ModData.TextEventsData[x].Id;
        var textEvent = EditorSTF.ModData.TextEventsData[x];
        _nodeTriggerData.NodeId = _nodeTriggerData.IsNodeTrigger && textEvent.Nodes.Count > 0 ? textEvent.Nodes[0].Id : -1;
        // Rebuilds the node options for the new event so dropdown indexes match its nodes.
        SetNodeDropdown();
        CallOnDataChanged();
    }

    private event UnityAction _onDataChanged;
    private event UnityAction<NodeObjectTriggerData> _onRemoved;

    private void CallOnDataChanged()
    {
        if (_onDataChanged != null)
        {
            _onDataChanged();
        }
    }

    public void DeleteClick()
    {
        if (_onRemoved != null)
        {
            _onRemoved(_nodeTriggerData);
        }
        // The data-changed callback also fires after removal, even when no removal callback was
        // given.
        CallOnDataChanged();
    }

    public void RequireNodeButtonClick()
    {
        // Hidden here; SetIsNodeTrigger then shows the node picker in its place.
        RequireNodeButton.gameObject.SetActive(false);
        SetIsNodeTrigger(true);
    }

    public void DeleteNodeButtonClick()
    {
        SetIsNodeTrigger(false);
        RequireNodeButton.gameObject.SetActive(true);
    }
}
