/*
 * Editor view of one ordinary node in a text event graph. It mirrors a NodeData record (title,
 * description, marks, position) and forwards copy, delete, select and connect actions to the
 * UiTextEventEdit controller passed to Init. Init must run before any other member, since almost
 * every method reads NodeData or the controller. Edits made here, such as node type changes and
 * drag positions, are written straight into the NodeData object, and the controller is then asked
 * to refresh where needed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiNodeItem : UiNodeItemBase
{
    /// <summary>
    /// Chooses how RefreshText fills the description; it changes only through SetState and starts
    /// at the enum's default value.
    /// </summary>
    private NodeState _nodeState;
    /// <summary>
    /// Image path that SetAsNarration assigns when the node has none.
    /// </summary>
    private string _defaultBackgroundImage = "GUI_Sketch_expedition_mainsketch";
    public NodeData NodeData { get; private set; }

    /// <summary> Node initialization </summary>
    public void Init(UiTextEventEdit controller, NodeData nodeData)
    {
        // Controller and data are stored before the refresh calls, because both refreshes read
        // them.
        _uiTextEventEdit = controller;
        NodeData = nodeData;
        RefreshText();
        RefreshMarks();

        // The saved UI coordinates become the local position, so the node reappears where
        // UpdatePositionData last recorded it.
        transform.localPosition = new Vector3(nodeData.UiPosX, nodeData.UiPosY, 0);
    }

    public override void RefreshText()
    {
        base.RefreshText();

        TitleText.text = string.Format("ID: {0}", NodeData.Id);
        // In Trade state the description shows the trader found by NodeData.TraderId instead of
        // the translated node description.
        if (_nodeState == NodeState.Trade)
            UpdateTraderDescriptionText();
        else
            DescriptionText.text = LanguageManager.Translate(NodeData.Description);
    }

    public override void RefreshMarks()
    {
        base.RefreshMarks();

        RequirementsMark.SetActive(NodeData.NodeRequirements.Count > 0);
        ConsequencesMark.SetActive(NodeData.NodeConsequences.Count > 0);
        // A SoundId or BackgroundMusicId of -1 means none is assigned, so the mark is hidden.
        SoundMark.SetActive(NodeData.SoundId != -1);
        MusicMark.SetActive(NodeData.BackgroundMusicId != -1);
    }

    /// <summary> Creates node copy </summary>
    public override NodeData Copy() => 
        _uiTextEventEdit.TryCopyNode(this, NodeData);

    /// <summary> Removes node from event </summary>
    public override void Delete()
    {
        _uiTextEventEdit.TryDeleteNode(this, NodeData, true);
        // Other nodes' connections may have pointed at the deleted node, so connection-dependent
        // views are refreshed after removal.
        _uiTextEventEdit.RefreshOnConnectionChanged();
    }

    /// <summary> Starts process of connecting this node with another </summary>
    public override void StartConnectAction(NodeInsetType insetType)
    {
        // While a connection is in progress, clicking an inset completes it onto this node instead
        // of starting a new one.
        if (_uiTextEventEdit.NodeConnectionsController.IsConnectionModeOn)
            _uiTextEventEdit.NodeConnectionsController.ConnectNodeToSelected(this);
        else
        {
            base.StartConnectAction(insetType);
            _uiTextEventEdit.NodeConnectionsController.StartNewConnection(insetType, this);
        }
    }

    /// <summary> Set node as selected </summary>
    public override void SelectNode()
    {
        base.SelectNode();

        if (_uiTextEventEdit.NodeConnectionsController.IsConnectionModeOn)
            _uiTextEventEdit.NodeConnectionsController.ConnectNodeToSelected(this);
        else
            _uiTextEventEdit.SelectNode(this);
    }

    /// <summary> Connect this node with other node </summary>
    public override void TryConnectToThisNode(NodeInsetType insetType, UiNodeItemBase toNode)
    {
        base.TryConnectToThisNode(insetType, toNode);

        // Direction rule: a drop on this node's input inset makes toNode the source and this node
        // the target; any other inset makes this node the source.
        if (insetType == NodeInsetType.Input)
            _uiTextEventEdit.TryConnectNodes(toNode, this);
        else
            _uiTextEventEdit.TryConnectNodes(this, toNode);

        _uiTextEventEdit.RefreshOnConnectionChanged();
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        // Only left-button drags move nodes (the base OnDrag moves the selection by the pointer
        // delta), so only then is the new local position saved.
        if (eventData.button == PointerEventData.InputButton.Left)
            UpdatePositionData(transform.localPosition);
    }

    public void SetState(NodeState nodeState)
    {
        // Only stores the state; the shown description changes at the next RefreshText call.
        if (_nodeState != nodeState)
            _nodeState = nodeState;
    }

    public void SetAsNarration()
    {
        NodeData.NodeType = TextEventNodeType.Narration;
        // Narration nodes get a background image; an existing path is kept and only a null or
        // empty one receives the default.
        if(string.IsNullOrEmpty(NodeData.ImagePath))
            NodeData.ImagePath = _defaultBackgroundImage;
        _uiTextEventEdit.RefreshNodes();
    }

    public void SetEmpty()
    {
        NodeData.NodeType = TextEventNodeType.Empty;
    }

    public void SetAsButton()
    {
        NodeData.NodeType = TextEventNodeType.Button;
        _uiTextEventEdit.RefreshNodes();
    }

    public override void SetInsetColor()
    {
        // An output inset with no next node ids is colored as an end point of the event.
        if (NodeData.NextNodeIds.Count == 0)
            UiOutputNodeInset.Background.color = EndInsetColor;
        else
            UiOutputNodeInset.Background.color = BaseInsetColor;

        UiInputNodeInset.Background.color = NodeData.IsIncomingConnectionsHidden ? HiddenConnectionsInsetColor : BaseInsetColor;
    }

    /// <summary> Update NodeData when node was moved </summary>
    public override void UpdatePositionData(Vector2 newPosition)
    {
        NodeData.UiPosX = newPosition.x;
        NodeData.UiPosY = newPosition.y;
    }

    private void UpdateTraderDescriptionText()
    {
        var trader = EditorSTF.ModData.Traders.Find(x => x.Id == NodeData.TraderId);
        // A missing trader yields a message naming the requested id instead of a null reference.
        DescriptionText.text = trader != null ? string.Format("[{0}] {1}", trader.Id, LanguageManager.Translate(trader.Name)) : string.Format("Trader with ID = {0} does not exist", NodeData.TraderId);
    }
}
