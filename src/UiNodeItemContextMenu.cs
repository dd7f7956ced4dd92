/*
 * Builds the context menu for the text event node editor. Init stores the editor controller, the
 * clicked node and the menu type, builds every button once from four label-to-action tables, then
 * shows only the group matching the type. For a single node or a multiple selection, the Unlink,
 * Hide and Show link buttons are further narrowed by link state. Each button runs its action and
 * then CloseContextMenu, and the actions forward to the controller or to the selected node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiNodeItemContextMenu : MonoBehaviour
{
    public Transform ButtonsHolder;            //Holder for instantiating buttons
    public UiItemContextMenuButton UiItemContextMenuButtonPrefab;

    /// <summary>
    /// Editor that holds the selection and performs the node operations; it is set by Init before
    /// any button can be clicked.
    /// </summary>
    private UiTextEventEdit _controller;
    private UiNodeItemBase _selectedNode;
    private TextEventContextMenuType _menuType;

    private UiItemContextMenuButton _unlinkSingleButton;
    private UiItemContextMenuButton _hideLinksSingleButton;
    private UiItemContextMenuButton _showLinksSingleButton;
    private UiItemContextMenuButton _unlinkMultipleButton;
    private UiItemContextMenuButton _hideLinksMultipleButton;
    private UiItemContextMenuButton _showLinksMultipleButton;

    /// <summary>
    /// Label-to-action tables, one per menu type. Each key becomes the button label and, for the
    /// link buttons, the text used to find them again.
    /// </summary>
    private Dictionary<string, UnityAction> _emptyButtonsInfo;
    private Dictionary<string, UnityAction> _rootButtonsInfo;
    private Dictionary<string, UnityAction> _singleButtonsInfo;
    private Dictionary<string, UnityAction> _multipleButtonsInfo;

    private bool _isDictionariesInited;

    private List<UiItemContextMenuButton> _allButtons;
    private List<UiItemContextMenuButton> _emptyButtons;
    private List<UiItemContextMenuButton> _rootButtons;
    private List<UiItemContextMenuButton> _singleNodeButtons;
    private List<UiItemContextMenuButton> _multipleNodesButtons;
    private bool _isButtonsInited;

    /// <summary>
    /// Can be called on every opening: buttons are built only the first time, while visibility is
    /// recomputed on each call.
    /// </summary>
    public void Init(UiTextEventEdit controller, UiNodeItemBase selectedNode, TextEventContextMenuType menuType)
    {
        _controller = controller;
        _selectedNode = selectedNode;
        _menuType = menuType;
        InitButtonsIfNeeded();
        ActivateButtonsBasedOnType();
    }

    private void InitDictionariesIfNeeded()
    {
        if (!_isDictionariesInited)
        {
            _emptyButtonsInfo = new Dictionary<string, UnityAction>
            {
                {"Create node", CreateNode},
                {"Create trade node", CreateTradeNode}
            };

            _rootButtonsInfo = new Dictionary<string, UnityAction>
            {
                {"Delete event", DeleteRootNode},
                {"Copy event", CopyRootNode},
                {"Launch test", LaunchTest}
            };

            _singleButtonsInfo = new Dictionary<string, UnityAction>
            {
                {"Delete", DeleteSingleNode},
                {"Copy", CopySingleNode},
                {"Unlink", UnlinkSingleNode},
                {"Hide incoming links", HideLinksSingleNode},
                {"Show incoming links", ShowLinksSingleNode}
            };

            _multipleButtonsInfo = new Dictionary<string, UnityAction>
            {
                {"Delete nodes", DeleteMultipleNodes},
                {"Copy nodes", CopyMultipleNodes},
                {"Unlink nodes", UnlinkMultipleNodes},
                {"Hide incoming links", HideIncomingMultipleNodes},
                {"Show incoming links", ShowIncomingMultipleNodes}
            };

            _isDictionariesInited = true;
        }
    }

    /// <summary>
    /// _allButtons must exist before InitButtonsBasedOnDictionary runs, because that method appends
    /// each new button to it.
    /// </summary>
    private void InitButtonsIfNeeded()
    {
        if (!_isButtonsInited)
        {
            InitDictionariesIfNeeded();

            _allButtons = new List<UiItemContextMenuButton>();
            _emptyButtons = InitButtonsBasedOnDictionary(_emptyButtonsInfo);
            _rootButtons = InitButtonsBasedOnDictionary(_rootButtonsInfo);
            _singleNodeButtons = InitButtonsBasedOnDictionary(_singleButtonsInfo);
            _multipleNodesButtons = InitButtonsBasedOnDictionary(_multipleButtonsInfo);

            // The link buttons are found by their shown text, so these searches depend on the
            // label text equalling the dictionary key. Each search runs only in its own list,
            // which keeps the two Hide incoming links buttons apart.
            _unlinkSingleButton = _singleNodeButtons.Find(x => x.Text.text == "Unlink");
            _hideLinksSingleButton = _singleNodeButtons.Find(x => x.Text.text == "Hide incoming links");
            _showLinksSingleButton = _singleNodeButtons.Find(x => x.Text.text == "Show incoming links");
            _unlinkMultipleButton = _multipleNodesButtons.Find(x => x.Text.text == "Unlink nodes");
            _hideLinksMultipleButton = _multipleNodesButtons.Find(x => x.Text.text == "Hide incoming links");
            _showLinksMultipleButton = _multipleNodesButtons.Find(x => x.Text.text == "Show incoming links");

            _isButtonsInited = true;
        }
    }

    /// <summary>
    /// Creates one button per table entry in enumeration order. Every button runs the entry's
    /// action and then CloseContextMenu, because the params Init clears old listeners and adds
    /// both.
    /// </summary>
    private List<UiItemContextMenuButton> InitButtonsBasedOnDictionary(Dictionary<string, UnityAction> buttonsInfo)
    {
        var buttons = new List<UiItemContextMenuButton>();
        foreach (var info in buttonsInfo)
        {
            var button = Instantiate(UiItemContextMenuButtonPrefab, ButtonsHolder);
            button.Init(info.Key, info.Value, CloseContextMenu);
            buttons.Add(button);
            _allButtons.Add(button);
        }

        return buttons;
    }

    private void DeactivateAllButtons()
    {
        SetButtonsStateInListTo(_allButtons, false);
    }

    private void SetButtonsStateInListTo(List<UiItemContextMenuButton> buttons, bool state)
    {
        foreach (var button in buttons)
        {
            button.SetActive(state);
        }
    }

    private void ActivateButtonsInList(List<UiItemContextMenuButton> buttonsList)
    {
        SetButtonsStateInListTo(buttonsList, true);
    }

    /// <summary>
    /// Every button is hidden first, so groups from a previous opening do not stay visible; then
    /// the group for _menuType is enabled.
    /// </summary>
    private void ActivateButtonsBasedOnType()
    {
        DeactivateAllButtons();

        switch (_menuType)
        {
            case TextEventContextMenuType.EmptySpace:
                ActivateButtonsInList(_emptyButtons);
                break;

            case TextEventContextMenuType.RootNode:
                ActivateButtonsInList(_rootButtons);
                break;

            // All single-node buttons are shown first, then the link buttons are narrowed. If the
            // node is null or not a UiNodeItem, the whole group stays visible.
            case TextEventContextMenuType.Node:
                ActivateButtonsInList(_singleNodeButtons);

                if (_selectedNode != null)
                {
                    var node = _selectedNode as UiNodeItem;
                    if (node != null)
                    {
                        // Unlink needs an incoming or an outgoing link. For example, a node with
                        // no incoming links but two NextNodeIds shows Unlink, hides Hide, and
                        // shows Show only if its incoming links are flagged hidden.
                        var isShowUnlink = _controller.SelectedTextEvent.IsNodeConnectedFromAnything(node.NodeData.Id)
                                           || node.NodeData.NextNodeIds.Count > 0;
                        _unlinkSingleButton.SetActive(isShowUnlink);
                        if (isShowUnlink)
                        {
                            _hideLinksSingleButton.SetActive(
                                _controller.SelectedTextEvent.IsNodeConnectedFromAnything(node.NodeData.Id)
                                && !node.NodeData.IsIncomingConnectionsHidden);
                            _showLinksSingleButton.SetActive(node.NodeData.IsIncomingConnectionsHidden);
                        }
                        else
                        {
                            _hideLinksSingleButton.SetActive(false);
                            _showLinksSingleButton.SetActive(false);
                        }
                    }
                }

                break;

            // The controller decides for the whole selection. When Unlink applies, exactly one of
            // Hide and Show is shown; otherwise both are hidden.
            case TextEventContextMenuType.MultipleNodes:
                ActivateButtonsInList(_multipleNodesButtons);
                var isShowUnlinkMultiple = _controller.IsUnlinkButtonNeedToShow();
                _unlinkMultipleButton.SetActive(isShowUnlinkMultiple);
                if (isShowUnlinkMultiple)
                {
                    var isShowHide = _controller.IsHideButtonNeedToShow();
                    _hideLinksMultipleButton.SetActive(isShowHide);
                    _showLinksMultipleButton.SetActive(!isShowHide);
                }
                else
                {
                    _hideLinksMultipleButton.SetActive(false);
                    _showLinksMultipleButton.SetActive(false);
                }

                break;

            // An unknown type logs an error and leaves all buttons hidden.
            default:
                Debug.LogError("Unknown TextEvenctContextMenuType! Please code it in UiNodeItemContextMenu.cs");
                break;
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    /// <summary>
    /// Runs after each button's action: it stops any connection being drawn, through the connection
    /// controller, and then hides the menu.
    /// </summary>
    private void CloseContextMenu()
    {
        _controller.NodeConnectionsController.StopCurrentNewConnectionThreeFramesLater();
        gameObject.SetActive(false);
    }

    private void CreateNode()
    {
        _controller.CreateNewNode();
    }

    private void CreateTradeNode()
    {
        _controller.CreateNewTradeNode();
    }

    /// <summary>
    /// The root delete and copy do nothing when Init received no node.
    /// </summary>
    public void DeleteRootNode()
    {
        if (_selectedNode != null)
        {
            _selectedNode.Delete();
        }
    }

    public void CopyRootNode()
    {
        if (_selectedNode != null)
        {
            _selectedNode.Copy();
        }
    }

    public void LaunchTest()
    {
        _controller.LaunchTest();
    }

    /// <summary>
    /// Deletes the controller's current selection with confirmation rather than _selectedNode
    /// itself; the multiple-node delete makes the same call.
    /// </summary>
    public void DeleteSingleNode()
    {
        _controller.DeleteSelectedNodesWithConfirmation();
    }

    public void CopySingleNode()
    {
        if (_selectedNode != null)
        {
            _selectedNode.Copy();
        }
    }

    //Unlinks a single node from all other nodes
    public void UnlinkSingleNode()
    {
        // The as cast yields null when the selected node is not a UiNodeItem, and that null is
        // passed on to the controller.
        _controller.UnlinkNode(_selectedNode as UiNodeItem);
    }

    //Hides the links of the single node. Single node have to be connected.
    public void HideLinksSingleNode()
    {
        _controller.HideNodeLinks(_selectedNode as UiNodeItem);
    }

    //Shows the links of the single node. Single node have to be connected.
    public void ShowLinksSingleNode()
    {
        _controller.ShowNodeLinks(_selectedNode as UiNodeItem);
    }

    public void DeleteMultipleNodes()
    {
        _controller.DeleteSelectedNodesWithConfirmation();
    }

    public void CopyMultipleNodes()
    {
        _controller.CopySelectedNodes();
    }

    //Unlinks all the selected nodes from all the other nodes
    public void UnlinkMultipleNodes()
    {
        _controller.UnlinkSelectedNodes();
    }

    //Hides the links between the connected nodes
    public void HideIncomingMultipleNodes()
    {
        _controller.HideSelectedNodesLinks();
    }

    //Shows the links between the connected nodes
    public void ShowIncomingMultipleNodes()
    {
        _controller.ShowSelectedNodesLinks();
    }
}
