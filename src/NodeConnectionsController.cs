/*
 * Draws the lines between an editor's node widgets and runs a connection mode in which a line
 * stretches from one node's input or output inset to the mouse. StartNewConnection turns the mode
 * on and blocks clicks for three frames. LateUpdate keeps a helper transform at the mouse and,
 * once clicks are unblocked, any left or right click starts StopCurrentConnectionRoutine. That
 * routine hides the mouse line at once and clears the mode three frames later.
 * RefreshConnectionLines destroys every stored line and rebuilds one per outgoing id, and it needs
 * the node list that InitForTextEvent sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NodeConnectionsController : MonoBehaviour
{
    public UiTextEventEdit UiTextEventEdit;
    public Transform LinesHolder;
    public UiLine UiLinePrefab;

    private UiLine uiMouseLine_;
    private Transform mouseTransform_;
    private UiNodeItemBase _selectedNode;
    private NodeInsetType _insetType;
    private List<UiNodeItemBase> _uiNodes;
    private TextEventBaseData _currentTextEvent;
    private bool _clicksBlocked;

    private readonly List<UiLine> _uiLines = new List<UiLine>();

    /// <summary>
    /// Created on first use under LinesHolder, then reused for every later connection and only
    /// shown or hidden.
    /// </summary>
    private UiLine _uiMouseLine
    {
        get { return uiMouseLine_ ?? (uiMouseLine_ = Instantiate(UiLinePrefab, LinesHolder)); }
    }

    private Transform _mouseTransform
    {
        // An empty GameObject is created once and serves as the mouse-side end of the mouse line.
        get { return mouseTransform_ ?? (mouseTransform_ = new GameObject().transform); }
    }

    public bool IsConnectionModeOn { get; private set; }

    private void LateUpdate()
    {
        if (IsConnectionModeOn)
        {
            // The position is updated even while clicks are blocked, so the line follows the mouse
            // from the first frame.
            _mouseTransform.position = Input.mousePosition;

            if (_clicksBlocked)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                Debug.Log("stop click");
                StopCurrentNewConnectionThreeFramesLater();
            }
        }
    }

    public void InitForTextEvent(TextEventBaseData textEventData, List<UiNodeItemBase> uiNodes)
    {
        _currentTextEvent = textEventData;
        _uiNodes = uiNodes;
        RefreshConnectionLines();
    }

    public void StartNewConnection(NodeInsetType insetType, UiNodeItemBase uiNodeItem)
    {
        this.IsConnectionModeOn = true;
        this._selectedNode = uiNodeItem;
        this._insetType = insetType;

        var transformToFollow = insetType == NodeInsetType.Input ? uiNodeItem.UiInputNodeInset.transform : uiNodeItem.UiOutputNodeInset.transform;
        this._uiMouseLine.Set(transformToFollow, _mouseTransform, true);
        this._uiMouseLine.Show();
        //we need to block clicks directly after starting connection to prevent canceling it at the very beginning
        StartCoroutine(BlockClicksForThreeFrames());
    }

    public void ConnectNodeToSelected(UiNodeItemBase uiNodeItem)
    {
        // The call is handed to the node chosen in StartNewConnection, along with the inset type
        // stored there.
        this._selectedNode.TryConnectToThisNode(_insetType, uiNodeItem);
    }

    public void StopCurrentNewConnectionThreeFramesLater()
    {
        StartCoroutine(StopCurrentConnectionRoutine());
    }

    private IEnumerator StopCurrentConnectionRoutine()
    {
        // The line is hidden right away, but mode and selection stay for three more frames, so a
        // click that lands on a node in those frames can still use _selectedNode.
        this._uiMouseLine.Hide();
        for (var i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        this.IsConnectionModeOn = false;
        this._selectedNode = null;
    }

    private IEnumerator BlockClicksForThreeFrames()
    {
        _clicksBlocked = true;
        for (var i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        _clicksBlocked = false;
    }

    public void RefreshConnectionLines()
    {
        // Every line drawn by the last refresh is destroyed, so lines are never duplicated.
        for (var i = 0; i < _uiLines.Count; i++)
        {
            Destroy(_uiLines[i].gameObject);
        }
        _uiLines.Clear();
        // Root nodes take their targets from the event's FirstNodeIds and the other two kinds from
        // NextNodeIds. Any other UiNodeItemBase subclass gets no outgoing lines.
        _uiNodes.ForEach(n =>
        {
            if (n is UiNodeItem)
            {
                var uiNode = (UiNodeItem) n;
                for (var i = 0; i < uiNode.NodeData.NextNodeIds.Count; i++)
                {

                    var id = uiNode.NodeData.NextNodeIds[i];
                    InitUiNode(id, uiNode);
                }
            }
            else if (n is UiRootNodeItem)
            {
                var uiNode = (UiRootNodeItem)n;
                for (var i = 0; i < uiNode.TextEventData.FirstNodeIds.Count; i++)
                {
                    var id = uiNode.TextEventData.FirstNodeIds[i];
                    InitUiNode(id, uiNode);
                }
            }
            else if (n is UiAnyNodeItem)
            {
                var uiNode = (UiAnyNodeItem)n;
                for (var i = 0; i < uiNode.NodeData.NextNodeIds.Count; i++)
                {
                    var id = uiNode.NodeData.NextNodeIds[i];
                    InitUiNode(id, uiNode);
                }
            }
        });
    }

    private void InitUiNode(int id, UiNodeItemBase uiNode)
    {
        var uiNodeToConnect = UiTextEventEdit.GetUiNodeWithId(id);
        // An id with no matching node, or a target whose incoming connections are hidden, produces
        // no line.
        if (uiNodeToConnect != null && !uiNodeToConnect.NodeData.IsIncomingConnectionsHidden)
        {
            var line = Instantiate(UiLinePrefab, LinesHolder);
            // Each line runs from the source's output inset to the target's input inset.
            line.Set(uiNode.UiOutputNodeInset.transform, uiNodeToConnect.UiInputNodeInset.transform, true);
            _uiLines.Add(line);
        }
    }
}
