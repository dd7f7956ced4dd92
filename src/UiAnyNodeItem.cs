/*
 * Draws an Any node in the text event graph at the UI position stored in its NodeData, with a
 * fixed "Any Node" label and marks for requirements, consequences, music and sound. Clicks and
 * inset presses go to the controller's NodeConnectionsController. In connection mode they finish a
 * connection to this node; otherwise they select the node or start a new connection. Dragging with
 * the left button writes the new position back into NodeData.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiAnyNodeItem : UiNodeItemBase
{
    private NodeState _nodeState;

    public NodeData NodeData { get; private set; }

    public void Init(UiTextEventEdit controller, NodeData nodeData)
    {
        _uiTextEventEdit = controller;
        NodeData = nodeData;

        RefreshText();
        RefreshMarks();

        transform.localPosition = new Vector3(nodeData.UiPosX, nodeData.UiPosY, 0);
    }

    public override void RefreshText()
    {
        base.RefreshText();
        DescriptionText.text = "Any Node";
    }

    public override void RefreshMarks()
    {
        base.RefreshMarks();

        RequirementsMark.SetActive(this.NodeData.NodeRequirements.Count > 0);
        ConsequencesMark.SetActive(this.NodeData.NodeConsequences.Count > 0);

        // An id of -1 means no music or sound is set, so the mark stays hidden.
        MusicMark.SetActive(this.NodeData.BackgroundMusicId != -1);
        SoundMark.SetActive(this.NodeData.SoundId != -1);
    }

    public override NodeData Copy()
    {
        return null;
    }

    public override void Delete()
    {
       
    }

    public override void StartConnectAction(NodeInsetType insetType)
    {
        // In connection mode, a press on an inset completes the pending connection to this node
        // instead of starting another one.
        if (_uiTextEventEdit.NodeConnectionsController.IsConnectionModeOn)
        {
            _uiTextEventEdit.NodeConnectionsController.ConnectNodeToSelected(this);
        }
        else
        {
            base.StartConnectAction(insetType);
            _uiTextEventEdit.NodeConnectionsController.StartNewConnection(insetType, this);
        }


    }

    public override void SelectNode()
    {
        base.SelectNode();

        if (_uiTextEventEdit.NodeConnectionsController.IsConnectionModeOn)
        {
            _uiTextEventEdit.NodeConnectionsController.ConnectNodeToSelected(this);
        }
        else
        {
            _uiTextEventEdit.SelectNode(this);
        }
    }

    public override void TryConnectToThisNode(NodeInsetType insetType, UiNodeItemBase toNode)
    {
        base.TryConnectToThisNode(insetType, toNode);

        // A press on the input inset makes this node the target, so the other node is passed
        // first; TryConnectNodes takes the source and then the target.
        if (insetType == NodeInsetType.Input)
        {
            _uiTextEventEdit.TryConnectNodes(toNode, this);
        }
        else
        {
            _uiTextEventEdit.TryConnectNodes(this, toNode);
        }

        // Runs after every connect attempt, whatever its outcome.
        _uiTextEventEdit.RefreshOnConnectionChanged();
    }


    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            UpdatePositionData(transform.localPosition);
        }
    }

    public void SetState(NodeState nodeState)
    {
        if (_nodeState != nodeState)
        {
            _nodeState = nodeState;
        }
    }

    public override void SetInsetColor()
    {
        // With no next nodes, the output inset takes EndInsetColor.
        if (NodeData.NextNodeIds.Count == 0)
        {
            UiOutputNodeInset.Background.color = EndInsetColor;
        }
        else
        {
            UiOutputNodeInset.Background.color = BaseInsetColor;
        }

    }

    public override void UpdatePositionData(Vector2 newPosition)
    {
        NodeData.UiPosX = newPosition.x;
        NodeData.UiPosY = newPosition.y;
    }
}
