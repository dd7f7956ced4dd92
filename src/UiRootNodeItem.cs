/*
 * The graph node that stands for a text event's root. It keeps the event's root-node canvas
 * position in the event data and shows the event's Id and translated name. Delete, copy, selection
 * and connection requests are passed to the owning UiTextEventEdit. Init must run first, because
 * every member reads TextEventData or the controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiRootNodeItem : UiNodeItemBase
{
    public TextEventBaseData TextEventData { get; private set; }

    public void Init(UiTextEventEdit controller, TextEventBaseData textEventData)
    {
        _uiTextEventEdit = controller;
        TextEventData = textEventData;
        // The node is placed from the position saved in the data, which OnDrag and
        // UpdatePositionData keep up to date.
        transform.localPosition = new Vector3(textEventData.UiRootNodePosX, textEventData.UiRootNodePosY, 0f);
        RefreshText();
    }

    public override void Delete()
    {
        base.Delete();
        _uiTextEventEdit.TryDeleteRootNode(this, TextEventData);
    }

    public override NodeData Copy()
    {
        // Copying is handled entirely by the controller, so this override returns null instead of
        // node data.
        _uiTextEventEdit.TryCopyRootNode(this, TextEventData);
        return null;
    }

    public override void StartConnectAction(NodeInsetType insetType)
    {
        base.StartConnectAction(insetType);
        _uiTextEventEdit.NodeConnectionsController.StartNewConnection(insetType, this);
    }

    public override void SelectNode()
    {
        base.SelectNode();
        // While a connection is being drawn, clicking this node completes the connection instead
        // of selecting it.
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
        // Only a connection from the output inset to a regular UiNodeItem is attempted. The
        // refresh still runs for every other case.
        if (insetType == NodeInsetType.Output && toNode is UiNodeItem)
        {
            _uiTextEventEdit.TryConnectNodes(this, toNode);
        }

        _uiTextEventEdit.RefreshOnConnectionChanged();
    }

    public override void RefreshText()
    {
        TitleText.text = $"ID: {TextEventData.Id}";
        DescriptionText.text = LanguageManager.Translate(TextEventData.Name);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        // Only left-button drags are saved to the data.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            UpdatePositionData(transform.localPosition);
        }
    }

    public override void SetInsetColor()
    {
        // The output inset uses the end colour when the event has no first nodes.
        if (TextEventData.FirstNodeIds.Count == 0)
        {
            UiOutputNodeInset.Background.color = EndInsetColor;
        }
        else
        {
            UiOutputNodeInset.Background.color = BaseInsetColor;
        }

    }

    /// <summary>
    /// Only x and y are stored, because the z of localPosition is dropped when it is passed in as a
    /// Vector2.
    /// </summary>
    public override void UpdatePositionData(Vector2 newPosition)
    {
        TextEventData.UiRootNodePosX = newPosition.x;
        TextEventData.UiRootNodePosY = newPosition.y;
    }
}
