/*
 * Side panel for a selected Any node. It shows the node type and one link row for each id in
 * NextNodeIds, rebuilt from scratch on Init and on RefreshLinks.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UiAnyNodeEdit : MonoBehaviour
{
    public TextMeshProUGUI NodeTypeText;
    public UiNodeLink UiNodeLinkPrefab;
    public UiTextEventEdit UiTextEventEdit;

    public Transform LinksContentHolder;

    private UiAnyNodeItem _uiNode;
    private List<UiNodeLink> _uiNodeLinks = new List<UiNodeLink>();

    public void Init(
        UiAnyNodeItem uiNodeItem)
    {
        _uiNode = uiNodeItem;

        gameObject.SetActive(true);

        NodeTypeText.text = _uiNode.NodeData.NodeType.ToString();
        InitLinks();
    }

    public void RefreshLinks()
    {
        InitLinks();
    }

    private void InitLinks()
    {
        // Old rows are destroyed first so that the row count matches NextNodeIds.
        for (int i = 0; i < _uiNodeLinks.Count; i++)
        {
            Destroy(_uiNodeLinks[i].gameObject);
        }

        _uiNodeLinks.Clear();

        for (int i = 0; i < _uiNode.NodeData.NextNodeIds.Count; i++)
        {
            var nextNodeId = _uiNode.NodeData.NextNodeIds[i];
            var nextNode = UiTextEventEdit.GetUiNodeWithId(nextNodeId);

            var link = Instantiate(UiNodeLinkPrefab, LinksContentHolder);
            // The index tells the link which entry of NextNodeIds it stands for.
            link.Init(this, _uiNode, nextNode, i);

            _uiNodeLinks.Add(link);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
