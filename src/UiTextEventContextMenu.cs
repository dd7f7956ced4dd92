/*
 * Shows a context menu for the text event node editor. Init records the controller, the node under
 * the cursor and the menu type, sets which node buttons can be clicked, and then shows the option
 * group that matches the type. Most click handlers pass straight through to the controller, which
 * works on its own current selection. Copying and deleting a root node act directly on the stored
 * node instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTextEventContextMenu : MonoBehaviour
{
    public GameObject EmptySpaceOptionsHolder;
    public GameObject NodeOptionsHolder;
    public GameObject RootNodeOptionsHolder;
    public GameObject MultipleNodesHolder;

    public Button UnlinkButton;
    public Button HideLinksButton;
    public Button ShowLinksButton;
    public Button DeleteMultipleButton;

    public Transform OptionsHolder;

    private UiTextEventEdit _controller;
    /// <summary>
    /// Can be null, depending on what the caller passed to Init.
    /// </summary>
    private UiNodeItemBase _selectedNode;
    private TextEventContextMenuType _menuType;


    public void Init(UiTextEventEdit controller, UiNodeItemBase nodeItem, TextEventContextMenuType menuType)
    {
        _selectedNode = nodeItem;
        _controller = controller;
        _menuType = menuType;
        SetNodeButtonInteractable();
        SetActiveMenuType();
    }

    public void CreateNodeClick()
    {
        _controller.CreateNewNode();
    }

    public void CreateTradeNodeClick()
    {
        _controller.CreateNewTradeNode();
    }

    public void ResetIdsClick()
    {
        _controller.ResetIds();
    }

    public void DeleteNodeClick()
    {
        _controller.DeleteSelectedNodesWithConfirmation();
    }

    public void CopyNodeClick()
    {
        if (_selectedNode != null)
        {
            _selectedNode.Copy();
        }
    }

    public void UnlinkNodeClick()
    {
        // The as-cast gives null when the node is not a UiNodeItem, and that null is passed on to
        // the controller.
        _controller.UnlinkNode(_selectedNode as UiNodeItem);
    }

    public void HideLinksNodeClick()
    {
        _controller.HideNodeLinks(_selectedNode as UiNodeItem);
    }

    public void ShowLinksNodeClick()
    {
        _controller.ShowNodeLinks(_selectedNode as UiNodeItem);
    }

    public void DeleteMultipleClick()
    {
        // Makes the same call as DeleteNodeClick, because deletion works on the controller's
        // selection rather than on _selectedNode.
        _controller.DeleteSelectedNodesWithConfirmation();
    }

    public void CopyMultipleClick()
    {
        _controller.CopySelectedNodes();
    }

    public void UnlinkMultipleClick()
    {
        _controller.UnlinkSelectedNodes();
    }

    public void HideIncomingMultipleClick()
    {
        _controller.HideSelectedNodesLinks();
    }

    public void ShowIncomingMultipleClick()
    {
        _controller.ShowSelectedNodesLinks();
    }

    public void DeleteRootNodeClick()
    {
        if (_selectedNode != null)
        {
            // A root node deletes itself directly rather than through the controller.
            _selectedNode.Delete();
        }
    }

    public void CopyRootNodeClick()
    {
        if (_selectedNode != null)
        {
            _selectedNode.Copy();
        }
    }

    public void LaunchTestClick()
    {
        _controller.LaunchTest();
    }

    public void UpdateTranslationTagsClick()
    {
    }

    public void CloseContextMenu()
    {
        // Stops any connection currently being drawn through the controller before the menu is
        // hidden.
        _controller.NodeConnectionsController.StopCurrentNewConnectionThreeFramesLater();
        gameObject.SetActive(false);
    }

    void SetActiveMenuType()
    {
        // At most one group is shown, and a menu type other than these four hides all of them.
        EmptySpaceOptionsHolder.SetActive(_menuType == TextEventContextMenuType.EmptySpace);
        NodeOptionsHolder.SetActive(_menuType == TextEventContextMenuType.Node);
        RootNodeOptionsHolder.SetActive(_menuType == TextEventContextMenuType.RootNode);
        MultipleNodesHolder.SetActive(_menuType == TextEventContextMenuType.MultipleNodes);
    }

    void SetNodeButtonInteractable()
    {
        // Only the Node and MultipleNodes types change button states; other types leave the
        // buttons as they were last set.
        switch (_menuType)
        {
            case TextEventContextMenuType.MultipleNodes:
                // Delete is enabled only when the controller reports at least one selected node it
                // counts as valid.
                DeleteMultipleButton.interactable = _controller.GetCorrectSelectedNodesCount() > 0;
                break;
            case TextEventContextMenuType.Node:
                var nodeItem = _selectedNode as UiNodeItem;
                // For a node that is not a UiNodeItem, the node buttons keep their previous
                // states.
                if (nodeItem != null)
                {
                    // Unlink is enabled when the node has any incoming or outgoing link.
                    UnlinkButton.interactable = _controller.SelectedTextEvent.IsNodeConnectedFromAnything(nodeItem.NodeData.Id) ||
                                                nodeItem.NodeData.NextNodeIds.Count > 0;
                    // Hide requires incoming links that are not already hidden, while Show
                    // requires them to be hidden, so Hide and Show are never enabled together.
                    HideLinksButton.interactable = _controller.SelectedTextEvent.IsNodeConnectedFromAnything(nodeItem.NodeData.Id) &&
                                                   !nodeItem.NodeData.IsIncomingConnectionsHidden;
                    ShowLinksButton.interactable = nodeItem.NodeData.IsIncomingConnectionsHidden;
                }
                break;
        }

    }
}
