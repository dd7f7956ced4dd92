/*
 * One row in a node editor's list of outgoing links: it shows a linked node's id and translated
 * description and lets the user reorder that id inside the selected node's list. Each Init
 * overload stores a different owning editor; after a move, the stored editor's RefreshLinks is
 * called. The reordered list is NextNodeIds for UiNodeItem and UiAnyNodeItem, or the event's
 * FirstNodeIds for UiRootNodeItem, and it is changed in place.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A linked node - a node id that is stored inside of another
/// </summary>
public class UiNodeLink : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public Button UiMoveUpButton;
    public Button UiMoveDownButton;

    private UiNodeEdit _controller;
    private UiAnyNodeEdit _anyNodeController;
    private UiRootNodeEdit _rootNodeController;
    private UiNodeItem _linkedNode;
    private UiNodeItemBase _selectedNode;
    /// <summary>
    /// Position of the linked id in the selected node's list; both move methods shift the item at
    /// this index.
    /// </summary>
    private int _index;

    /// Init from UiNodeEdit (for normal nodes)
    public void Init(UiNodeEdit controller, UiNodeItemBase selectedNode, UiNodeItem linkedNode, int index)
    {
        _index = index;
        _selectedNode = selectedNode;
        _linkedNode = linkedNode;
        _controller = controller;
        // Button visibility depends on _index, _selectedNode and _linkedNode, so it runs after all
        // three are stored.
        SetMoveButtonsInteractableState();
        Text.text = string.Format("[{0}] {1}", linkedNode.NodeData.Id, LanguageManager.Translate(linkedNode.NodeData.Description));
    }

    /// Init from UiAnyNodeEdit (for any nodes)
    public void Init(UiAnyNodeEdit controller, UiNodeItemBase selectedNode, UiNodeItem linkedNode, int index)
    {
        _index = index;
        _selectedNode = selectedNode;
        _linkedNode = linkedNode;
        _anyNodeController = controller;
        SetMoveButtonsInteractableState();
        Text.text = string.Format("[{0}] {1}", linkedNode.NodeData.Id, LanguageManager.Translate(linkedNode.NodeData.Description));
    }

    /// Init from UiRootNodeEdit (for FirstNodes)
    public void Init(UiRootNodeEdit controller, UiNodeItemBase selectedNode, UiNodeItem linkedNode, int index)
    {
        _index = index;
        _selectedNode = selectedNode;
        _linkedNode = linkedNode;
        _rootNodeController = controller;
        SetMoveButtonsInteractableState();
        Text.text = string.Format("[{0}] {1}", linkedNode.NodeData.Id, LanguageManager.Translate(linkedNode.NodeData.Description));
    }

    public void MoveUpClick()
    {
        // The first row cannot move up; at index 2 the id is removed and reinserted at 1, swapping
        // it with its predecessor.
        if (_index > 0)
        {
            var nodes = GetLinkedNodes();
            var node = nodes[_index];
            nodes.RemoveAt(_index);
            nodes.Insert(_index - 1, node);
            RefreshController();
        }
    }

    public void MoveDownClick()
    {
        // Reached through the down button, which is hidden for the last id; for the last index,
        // inserting at _index + 1 would be past the end of the shortened list.
        var nodes = GetLinkedNodes();
        var node = nodes[_index];
        nodes.RemoveAt(_index);
        nodes.Insert(_index + 1, node);
        RefreshController();
    }

    private void RefreshController()
    {
        // The checks run in a fixed order and the first stored editor found is refreshed.
        if (_controller != null)
        {
            _controller.RefreshLinks();
        }
        else if (_rootNodeController != null)
        {
            _rootNodeController.RefreshLinks();
        }
        else if(_anyNodeController)
        {
            _anyNodeController.RefreshLinks();
        }
    }

    /// <summary> Move buttons should be active if it's possible to move node up or down </summary>
    private void SetMoveButtonsInteractableState()
    {
        // Up
        UiMoveUpButton.gameObject.SetActive(_index != 0);

        // Down
        if (_selectedNode is UiNodeItem)
        {
            var nodeItem = (UiNodeItem)_selectedNode;
            // Down is shown only when the linked id is not the last entry: for [4, 7, 9], id 7 has
            // index 1, below 2, so it shows; for 9 it does not. IndexOf uses the id's first
            // occurrence.
            UiMoveDownButton.gameObject.SetActive(nodeItem.NodeData.NextNodeIds.IndexOf(_linkedNode.NodeData.Id) < nodeItem.NodeData.NextNodeIds.Count - 1);
        }
        else if (_selectedNode is UiAnyNodeItem)
        {
            var nodeItem = (UiAnyNodeItem)_selectedNode;
            UiMoveDownButton.gameObject.SetActive(nodeItem.NodeData.NextNodeIds.IndexOf(_linkedNode.NodeData.Id) < nodeItem.NodeData.NextNodeIds.Count - 1);
        }
        else if (_selectedNode is UiRootNodeItem)
        {
            var nodeItem = (UiRootNodeItem)_selectedNode;
            // Root nodes keep their links as the event's FirstNodeIds rather than in NodeData.
            UiMoveDownButton.gameObject.SetActive(nodeItem.TextEventData.FirstNodeIds.IndexOf(_linkedNode.NodeData.Id) < nodeItem.TextEventData.FirstNodeIds.Count - 1);
        }
    }

    private List<int> GetLinkedNodes()
    {
        if (_selectedNode is UiNodeItem)
        {
            var nodeItem = (UiNodeItem)_selectedNode;
            return nodeItem.NodeData.NextNodeIds;
        }
        else if (_selectedNode is UiAnyNodeItem)
        {
            var nodeItem = (UiAnyNodeItem)_selectedNode;
            return nodeItem.NodeData.NextNodeIds;
        }
        else if (_selectedNode is UiRootNodeItem)
        {
            var nodeItem = (UiRootNodeItem)_selectedNode;
            return nodeItem.TextEventData.FirstNodeIds;
        }
        // Any other node type gets a fresh list that belongs to no node.
        return new List<int>();
    }
}
