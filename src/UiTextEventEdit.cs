/*
 * Runs a node-graph editor for one text event. It builds a UI item for the root node, one for the
 * "any" node and one for each NodeData, keeps track of which items are selected, and turns clicks,
 * drags, the selection box and keys into edits of the underlying data. Create, copy and delete
 * edits change SelectedTextEvent and then call Init, which destroys and rebuilds every item and
 * reinitialises the connection lines, so item references held across that call go stale. Link
 * edits that keep the same items call RefreshOnConnectionChanged instead. Selection lives in
 * _selectedNodes and is mirrored into each item's IsSelected flag; RefreshNodeEdit picks the open
 * edit panel from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Owns the item list, the selection, the zoom level and the one context menu. The node items call
/// back into it for selection, dragging, linking, copying and deleting.
/// </summary>
public class UiTextEventEdit : MonoBehaviour
{
    #region inspector-fields
        public Button ZoomInButton;
        public Button ZoomOutButton;
        public NodeConnectionsController NodeConnectionsController;
        public UiEditorTextEvents UiEditorTextEvents;
        public UiNodeEdit UiNodeEdit;
        public UiAnyNodeEdit UiAnyNodeEdit;
        public UiRootNodeEdit UiRootNodeEdit;

        public TextEventEditRect TextEventEditRect;
        /// <summary>
        /// Parent transform under which InstantiateNodes creates every node item.
        /// </summary>
        public RectTransform NodesRectHolder;
        /// <summary>
        /// Target of the zoom scale. Its rect is also the space into which mouse positions are
        /// converted for new nodes and for pivot placement.
        /// </summary>
        public RectTransform ContentHolder;
        public RectTransform Pivot;

        // ctx menu
        public UiNodeItemContextMenu UiNodeItemContextMenuPrefab;

        // prefabs
        public UiNodeItem UiNodeButtonPrefab;
        public UiNodeItem UiNodeNarrationPrefab;
        public UiNodeItem UiNodeTradePrefab;
        public UiNodeItem UiNodeEmptyPrefab;
        public UiRootNodeItem UiRootNodePrefab;
        public UiAnyNodeItem UiAnyNodePrefab;
        #endregion inspector-fields

    #region properties
        public bool IsSelectionBoxOn { get; set; }
        public TextEventBaseData SelectedTextEvent { get; private set; }

        /// <summary>
        /// Counts root and any items too, unlike GetCorrectSelectedNodesCount, which leaves them
        /// out.
        /// </summary>
        public int SelectedNodesCount => _selectedNodes.Count;
        /// <summary>
        /// Read from TextEventEditRect on first access and cached after that. TextEventEditRect
        /// must therefore be assigned before the box is first used.
        /// </summary>
        public RectTransform SelectionBoxRect
        {
            get
            {
                if (selectionBoxRect_ == null)
                {
                    selectionBoxRect_ = TextEventEditRect.SelectionBox;
                }
                return selectionBoxRect_;
            }
        }

        /// <summary>
        /// -1 marks "not read yet", so the width is read from ContentHolder once and reused. Later
        /// changes to the rect are not picked up. rect is in local units, so the zoom scale does
        /// not affect it.
        /// </summary>
        public float GetContentWidth
        {
            get
            {
                if (contentWidth_ == -1) { contentWidth_ = ContentHolder.rect.width; }
                return contentWidth_;
            }
        }

        public float GetContentHeight
        {
            get
            {
                if ( contentHeight_ == -1) { contentHeight_ = ContentHolder.rect.height; }
                return contentHeight_;
            }
        }

        /// <summary>
        /// Half of the cached width, itself cached on first read, for example 2000 gives 1000.
        /// </summary>
        public float GetHalfContentWidth
        {
            get
            {
                if (halfContentWidth_ == -1) { halfContentWidth_ = GetContentWidth / 2; }
                return halfContentWidth_;
            }
        }

        public float GetHalfContentHeight
        {
            get
            {
                if (halfContentHeight_ == -1) { halfContentHeight_ = GetContentHeight / 2; }
                return halfContentHeight_;
            }
        }
    #endregion properties

    #region private-fields

    private RectTransform selectionBoxRect_;
    private List<UiNodeItemBase> _uiNodes = new List<UiNodeItemBase>();
    private List<UiNodeItemBase> _selectedNodes = new List<UiNodeItemBase>();
    private UiNodeItemContextMenu _uiContextMenu;
    /// <summary>
    /// Index into _zoomValues. The start value 1 selects scale 1f.
    /// </summary>
    private int _currentZoomLevel = 1;
    /// <summary>
    /// Last valid index of the five-entry _zoomValues list.
    /// </summary>
    private int _maxZoomLevel = 4;
    /// <summary>
    /// Ordered from largest to smallest scale, so a lower index means more zoomed in.
    /// </summary>
    private List<float> _zoomValues = new List<float> { 1.3f, 1f, 0.8f, 0.6f, 0.4f };
    /// <summary>
    /// Toggled with the Z key in Update. While true, a zoom click first moves the content pivot
    /// under the mouse.
    /// </summary>
    private bool _isZoomModeByCtrlActivated = true;
    /// <summary>
    /// Set only when a click really moves the level, so clicks at a limit refresh the buttons
    /// without rescaling.
    /// </summary>
    private bool _wasZoomLevelChanged = false;

    /// <summary>
    /// -1 is the "not yet read" marker used by the lazy content-size properties.
    /// </summary>
    private float contentWidth_ = -1f;
    private float contentHeight_ = -1f;
    private float halfContentWidth_ = -1f;
    private float halfContentHeight_ = -1f;

    /// <summary>
    /// Scratch values shared by the selection-box and drag methods. They carry no meaning between
    /// calls.
    /// </summary>
    private Vector2 _uL, _bR;
    private Vector2 _nodePos;
    private Vector2 _anchPos;
    private Vector2 _clampedPos;
    #endregion private-fields

    #region methods
    /// <summary>
    /// Creates the menu once, as a child of this object at the mouse, and reuses it after that.
    /// Each call reactivates it and re-Inits it with this editor, the clicked item and the menu
    /// type.
    /// </summary>
    public void InitContextMenu(UiNodeItemBase nodeItem, TextEventContextMenuType menuType)
    {
        if (_uiContextMenu == null)
        {
            _uiContextMenu = Instantiate(
                UiNodeItemContextMenuPrefab,
                Input.mousePosition,
                Quaternion.identity,
                this.transform);
        }
        else
        {
            // When the menu is reused it is placed 5 units right of and 5 below the mouse. On
            // first creation it appears exactly at the mouse.
            _uiContextMenu.transform.position = Input.mousePosition + new Vector3(5, -5, 0);
        }

        _uiContextMenu.gameObject.SetActive(true);
        _uiContextMenu.Init(
            this,
            nodeItem,
            menuType);
    }

    /// <summary>
    /// Does nothing if no menu has ever been created.
    /// </summary>
    public void CloseContextMenu()
    {
        if (_uiContextMenu != null)
        {
            _uiContextMenu.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the first root item. InstantiateNodes adds it at index 0, so it is normally found at
    /// once. Before the first Init the list is empty and the result is null.
    /// </summary>
    public UiRootNodeItem GetUiRootNode()
    {
        for (int i = 0; i < _uiNodes.Count; i++)
        {
            if (_uiNodes[i] is UiRootNodeItem)
            {
                return (UiRootNodeItem)_uiNodes[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Searches only regular node items, not the root or any item. Returns the first match by
    /// NodeData.Id, or null if none has that id.
    /// </summary>
    public UiNodeItem GetUiNodeWithId(int id)
    {
        for (int i = 0; i < _uiNodes.Count; i++)
        {
            if (_uiNodes[i] is UiNodeItem)
            {
                UiNodeItem node = (UiNodeItem)_uiNodes[i];
                if (node.NodeData.Id == id)
                {
                    return node;
                }
            }
        }
        return null;
    }

        #region Zoom
            /// <summary>
            /// Lowering the index raises the scale. From level 1 (1f) one click goes to level 0
            /// (1.3f). At level 0 nothing changes, but the buttons are still refreshed.
            /// </summary>
            public void ZoomInClick()
            {
                // Cleared first so a click at the limit does not trigger a rescale in
                // SetZoomAndButtons.
                _wasZoomLevelChanged = false;
                // 1,3
                // 1
                // 0.8
                // 0.6
                // 0.4
                if (_currentZoomLevel > 0)
                {
                    _currentZoomLevel--;
                    _wasZoomLevelChanged = true;
                }
                SetZoomAndButtons();
            }

            /// <summary>
            /// Raises the index toward _maxZoomLevel. From level 3 (0.6f) one click reaches level 4
            /// (0.4f), after which the button is disabled.
            /// </summary>
            public void ZoomOutClick()
            {
                _wasZoomLevelChanged = false;
                if (_currentZoomLevel < _maxZoomLevel)
                {
                    _currentZoomLevel++;
                    _wasZoomLevelChanged = true;
                }
                SetZoomAndButtons();
            }

            /// <summary>
            /// Button states are updated on every call. Scale and pivot change only when
            /// _wasZoomLevelChanged is set.
            /// </summary>
            private void SetZoomAndButtons()
            {
                float newZoom = _zoomValues[_currentZoomLevel];
                ZoomInButton.interactable = (_currentZoomLevel > 0);
                ZoomOutButton.interactable = (_currentZoomLevel < _maxZoomLevel);

                if (_wasZoomLevelChanged)
                {
                    if (_isZoomModeByCtrlActivated)
                    {
                        // The pivot has to be placed before the new scale is applied, because the
                        // pivot method resets both scales to one.
                        SetContentHolderPivotBasedOnMousePosition();
                    }

                    SetZoomScale(newZoom);
                }
            }

            /// <summary>
            /// Gives the line holder the reciprocal of the content scale. For example, zoom 0.8
            /// gives it 1.25 and zoom 1.3 gives it about 0.77.
            /// </summary>
            private void SetZoomScale(float zoom)
            {
                ContentHolder.localScale = new Vector3(zoom, zoom, 1);
                NodeConnectionsController.LinesHolder.localScale = new Vector3(1f / zoom, 1f / zoom, 1);
            }

            /// <summary>
            /// Resets both scales to one so the mouse is converted in unscaled space. It then
            /// normalises that local point times the current zoom value and uses the result as the
            /// new pivot. Callers change _currentZoomLevel first, so the multiplier is the new
            /// level's value.
            /// </summary>
            private void SetContentHolderPivotBasedOnMousePosition()
            {
                ContentHolder.localScale = Vector3.one;
                NodeConnectionsController.LinesHolder.localScale = Vector3.one;
                

                Vector2 oldValue = ContentHolder.pivot;
                Vector2 pivot;

                // Converts the screen mouse position into ContentHolder's local space, relative to
                // its current pivot, using the editor canvas camera.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(ContentHolder, Input.mousePosition, EditorSTF.UiEditorManager.Canvas.worldCamera, out pivot);
                // Rect.PointToNormalized clamps each axis to 0..1, so the pivot never leaves the
                // content rect.
                Vector2 normP = Rect.PointToNormalized(ContentHolder.rect, pivot * _zoomValues[_currentZoomLevel]);

           
                ContentHolder.SetPivot(normP);

                print($"ContentHolder.pivot changed from {oldValue} to {ContentHolder.pivot}.");
            }
    #endregion

    #endregion methods

    #region others-methods
    /// <summary>
    /// Order matters. The selection is cleared before the items it points at are rebuilt, the new
    /// items exist before NodeConnectionsController receives the list, and the edit panels and
    /// lines are refreshed last. Every create, copy and delete path ends here.
    /// </summary>
    public void Init(TextEventBaseData selectedTextEvent)
    {
        UnselectAllNodes();
        SelectedTextEvent = selectedTextEvent;
        // Gives the edit rect a back-reference to this editor.
        TextEventEditRect.UiTextEventEdit = this;


        InstantiateNodes();
        NodeConnectionsController.InitForTextEvent(SelectedTextEvent, _uiNodes);
        RefreshNodeEdit();
        RefreshOnConnectionChanged();
    }

    /// <summary>
    /// Passes the event currently being edited to UiEditorTextEvents for a test run.
    /// </summary>
    public void LaunchTest()
    {
        UiEditorTextEvents.TryLaunchTest(SelectedTextEvent);
    }

    #region node-selection
        /// <summary>
        /// Ignored while the item is being dragged. With left Ctrl held, a click on a selected item
        /// removes it and a click on an unselected item adds it. A right-button press on an already
        /// selected item keeps the selection. Any other click replaces the selection with this
        /// item.
        /// </summary>
        public void SelectNode(UiNodeItemBase uiNode)
        {
            if (uiNode.IsDragged)
            {
                return;
            }

            // if left ctrl is held, we want to remove or add this new node to list of selected nodes
            // otherwise, unselect all previously selected nodes, and then add this new one

            if (Input.GetKey(KeyCode.LeftControl))
            {
                // add or remove node
                if (_selectedNodes.Contains(uiNode))
                {
                    // Ctrl-click on an item already in the selection toggles it off, and nothing
                    // more happens.
                    UnselectNode(uiNode);
                    return;
                }
            }
            else if (uiNode.IsSelected && Input.GetMouseButton(1))
            {
                // do not unselect nodes, when user open context menu, 
                // but he may have clicked on one, which is already selected
            }
            else
            {
                // A plain click drops the previous selection before this item is added.
                UnselectAllNodes();
            }

            // Ctrl-click and right-click can both reach here with the item already listed, so this
            // check stops it being added twice.
            if (_selectedNodes.Contains(uiNode) == false)
            {
                _selectedNodes.Add(uiNode);
            }
            uiNode.IsSelected = true;

            RefreshNodeEdit();
        }

        /// <summary>
        /// Refreshes the edit panel and node states even when the item was not selected.
        /// </summary>
        public void UnselectNode(UiNodeItemBase uiNode)
        {
            if (_selectedNodes.Contains(uiNode))
            {
                _selectedNodes.Remove(uiNode);
                uiNode.IsSelected = false;
            }

            RefreshNodeEdit();
        }

        /// <summary>
        /// Clears every item's flag before emptying the list, so no item stays marked as selected.
        /// </summary>
        public void UnselectAllNodes()
        {
            for (int i = 0; i < _selectedNodes.Count; i++)
            {
                _selectedNodes[i].IsSelected = false;
            }
            _selectedNodes.Clear();

            RefreshNodeEdit();
        }

        /// <summary>
        /// Root and any items become null through the "as" cast and are skipped, so their links are
        /// kept.
        /// </summary>
        public void UnlinkSelectedNodes()
        {
            foreach (UiNodeItemBase selectedUiNode in _selectedNodes)
            {
                TryToUnlinkSingleNode(selectedUiNode as UiNodeItem);
            }

            // edit
            RefreshOnConnectionChanged();
        }

        public void UnlinkNode(UiNodeItem uiNode)
        {
            TryToUnlinkSingleNode(uiNode);

            // edit
            RefreshOnConnectionChanged();
        }

        /// <summary>
        /// True as soon as one selected regular item has any incoming link or any outgoing link.
        /// Root and any items are ignored. An empty selection gives false.
        /// </summary>
        public bool IsUnlinkButtonNeedToShow()
        {
            foreach (UiNodeItemBase selectedUiNode in _selectedNodes)
            {
                UiNodeItem uiNode;
                if ((uiNode = selectedUiNode as UiNodeItem) != null)
                {
                    if (SelectedTextEvent.IsNodeConnectedFromAnything(uiNode.NodeData.Id) || (uiNode.NodeData.NextNodeIds.Count > 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every link touching the node. Its own outgoing list is cleared, and its id is
        /// removed from the root's first-node list and from every regular and any item's next-node
        /// list. Null input, meaning a non-regular item, does nothing.
        /// </summary>
        private void TryToUnlinkSingleNode(UiNodeItem uiNode)
        {
            if (uiNode == null)
                return;

            // Clears the outgoing side first. The loop below handles the incoming side.
            uiNode.NodeData.NextNodeIds.Clear();

            
            for (int j = 0; j < _uiNodes.Count; j++)
            {
                if (_uiNodes[j] is UiRootNodeItem)
                {
                    UiRootNodeItem uiRootNode = (UiRootNodeItem)_uiNodes[j];
                    uiRootNode.TextEventData.RemoveFirstNodeId(uiNode.NodeData.Id);
                }
                else if (_uiNodes[j] is UiNodeItem)
                {
                    UiNodeItem uiNode2 = (UiNodeItem)_uiNodes[j];
                    uiNode2.NodeData.RemoveNextNode(uiNode.NodeData.Id);
                }
                else if (_uiNodes[j] is UiAnyNodeItem)
                {
                    UiAnyNodeItem uiAnyNode2 = (UiAnyNodeItem)_uiNodes[j];
                    uiAnyNode2.NodeData.RemoveNextNode(uiNode.NodeData.Id);
                }
            }

            uiNode.NodeData.IsIncomingConnectionsHidden = false; // in general when you unlink node, you must make his incoming connections visible again! (if they were hiden)
        }

        /// <summary>
        /// Only sets the hidden flag. The data links stay, and the lines are redrawn to reflect the
        /// flag.
        /// </summary>
        public void HideSelectedNodesLinks()
        {
            foreach (UiNodeItemBase selectedUiNode in _selectedNodes)
            {
                TryToHideSingleNodeLinks(selectedUiNode as UiNodeItem);
            }

            // edit
            RefreshOnConnectionChanged();
        }

        public void HideNodeLinks(UiNodeItem uiNode)
        {
            TryToHideSingleNodeLinks(uiNode);

            // edit
            RefreshOnConnectionChanged();
        }

        /// <summary>
        /// True if some selected regular item has an incoming link that is not already hidden. Root
        /// and any items, and nodes with no incoming link, never count.
        /// </summary>
        public bool IsHideButtonNeedToShow()
        {
            foreach (UiNodeItemBase selectedUiNode in _selectedNodes)
            {
                UiNodeItem uiNode;
                if ((uiNode = selectedUiNode as UiNodeItem) != null)
                {
                    if (SelectedTextEvent.IsNodeConnectedFromAnything(uiNode.NodeData.Id))
                    {
                        if (!uiNode.NodeData.IsIncomingConnectionsHidden)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Null, meaning a non-regular item in the selection, is ignored.
        /// </summary>
        private void TryToHideSingleNodeLinks(UiNodeItem uiNode)
        {
            if (uiNode != null)
            {
                uiNode.NodeData.IsIncomingConnectionsHidden = true;
            }
        }
        
        /// <summary>
        /// Clears the hidden flag on each selected regular item, then redraws lines and refreshes
        /// panels.
        /// </summary>
        public void ShowSelectedNodesLinks()
        {
            foreach (UiNodeItemBase selectedUiNode in _selectedNodes)
            {
                TryToShowSingleNodeLinks(selectedUiNode as UiNodeItem);
            }

            // edit
            RefreshOnConnectionChanged();
        }

        public void ShowNodeLinks(UiNodeItem uiNode)
        {
            TryToShowSingleNodeLinks(uiNode);

            // edit
            RefreshOnConnectionChanged();
        }

        private void TryToShowSingleNodeLinks(UiNodeItem uiNode)
        {
            if (uiNode != null)
            {
                uiNode.NodeData.IsIncomingConnectionsHidden = false;
            }
        }

        /// <summary>
        /// Asks each selected item other than the root for a NodeData through Copy and keeps the
        /// non-null results. The selection is then replaced with whatever current regular items
        /// hold exactly those NodeData objects, matched by reference.
        /// </summary>
        public void CopySelectedNodes()
        {
            // copying re-initializes the nodes, so iterate over a snapshot of the selection
            List<UiNodeItemBase> nodesToCopy = new List<UiNodeItemBase>(_selectedNodes);
            // Collects the NodeData objects that the new selection is matched against after
            // copying.
            List<NodeData> oldSelectedNodes = new List<NodeData>();
            foreach (UiNodeItemBase selectedUiNode in nodesToCopy)
            {
                // no RootNode Item:
                if (selectedUiNode != null && !(selectedUiNode is UiRootNodeItem))
                {
                    NodeData 
                        nodeData = selectedUiNode.Copy();
                        if (nodeData != null)
                        {
                            oldSelectedNodes.Add(nodeData);
                        }
                }

            }

            // Clears the old selection before the new one is built from the returned data.
            UnselectAllNodes();

            foreach (NodeData oldNodeData in oldSelectedNodes)
            {
                for (int j = 0; j < _uiNodes.Count; j++)
                {
                    // no RootNode Item:                
                    UiNodeItem uiNode = _uiNodes[j] as UiNodeItem;
                    // Reference comparison, not Id comparison. An item is selected only if it
                    // holds the very object that Copy returned.
                    if (uiNode != null && uiNode.NodeData == oldNodeData)
                    {
                        _selectedNodes.Add(uiNode);
                        uiNode.IsSelected = true;
                    }
                }
            }


            RefreshNodeEdit();
        }

        /// <summary>
        /// Compares uiNode's own NodeData.Id with every other regular and any item. Returns true on
        /// the first item, other than uiNode itself, that has the same id.
        /// </summary>
        public bool AnotherNodeWithIdExists(UiNodeItem uiNode, int id)
        {
            for (int i = 0; i < _uiNodes.Count; i++)
            {
                if (_uiNodes[i] is UiNodeItem)
                {
                    UiNodeItem tempUiNode = (UiNodeItem)_uiNodes[i];
                    if (uiNode != tempUiNode && uiNode.NodeData.Id == tempUiNode.NodeData.Id)
                    {
                        return true;
                    }
                }
                else if (_uiNodes[i] is UiAnyNodeItem)
                {
                    UiAnyNodeItem tempUiNode = (UiAnyNodeItem)_uiNodes[i];
                    if (uiNode != tempUiNode && uiNode.NodeData.Id == tempUiNode.NodeData.Id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion node-selection

        #region Node Modification Methods= Create, Copy, Delete

        /// <summary>
        /// Replaces startId with desiredId in every regular item's and any item's next-node list
        /// and in the root's first-node list. Only the first occurrence in each list is replaced.
        /// For example, NextNodeIds [3, 7] with startId 7 and desiredId 12 becomes [3, 12]. Node
        /// Ids themselves are not changed.
        /// </summary>
        public void ChangeAllComingNodesNextIds(int startId, int desiredId)
        {
            for (int i = 0; i < _uiNodes.Count; i++)
            {
                if (_uiNodes[i] is UiNodeItem)
                {
                    UiNodeItem uiNode = (UiNodeItem)_uiNodes[i];
                    if (uiNode.NodeData.NextNodeIds.Contains(startId))
                    {
                        int index = uiNode.NodeData.NextNodeIds.IndexOf(startId);
                        uiNode.NodeData.NextNodeIds[index] = desiredId;
                    }
                }
                else if (_uiNodes[i] is UiRootNodeItem)
                {
                    UiRootNodeItem uiRootNode = (UiRootNodeItem)_uiNodes[i];
                    if (uiRootNode.TextEventData.FirstNodeIds.Contains(startId))
                    {
                        int index = uiRootNode.TextEventData.FirstNodeIds.IndexOf(startId);
                        uiRootNode.TextEventData.FirstNodeIds[index] = desiredId;
                    }
                }
                else if (_uiNodes[i] is UiAnyNodeItem)
                {
                    UiAnyNodeItem uiAnyNode = (UiAnyNodeItem)_uiNodes[i];
                    if (uiAnyNode.NodeData.NextNodeIds.Contains(startId))
                    {
                        int index = uiAnyNode.NodeData.NextNodeIds.IndexOf(startId);
                        uiAnyNode.NodeData.NextNodeIds[index] = desiredId;
                    }
                }
            }
        }
            /// <summary>
            /// Adds a NodeData at the mouse position, in ContentHolder local space, with the next
            /// unique id from UiEditorTextEvents, then rebuilds all items through Init so the new
            /// data gets a UI item.
            /// </summary>
            public void CreateNewNode()
            {
                if (SelectedTextEvent != null)
                {
                    // pozycja to tam gdzie mysz naciska na nodach tam powinna sie pojawiac
                    Vector2 localPoint;
                    Camera cam = EditorSTF.UiEditorManager.Canvas.worldCamera;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(ContentHolder, Input.mousePosition, cam, out localPoint);

                    NodeData newNodeData = new NodeData
                    {
                        UiPosX = localPoint.x,
                        UiPosY = localPoint.y,
                        Id = UiEditorTextEvents.GetNextUniqueIdForNode(SelectedTextEvent)
                    };

                    SelectedTextEvent.Nodes.Add(newNodeData);
                }

                Init(SelectedTextEvent);
            }

            /// <summary>
            /// Like CreateNewNode, but the node is a Trade node and takes the first trader's Id
            /// when at least one trader exists. It then hides the context menu before rebuilding.
            /// </summary>
            public void CreateNewTradeNode()
            {
                if (SelectedTextEvent != null)
                {
                    // pozycja to tam gdzie mysz naciska na nodach tam powinna sie pojawiac
                    Vector2 localPoint;
                    Camera cam = EditorSTF.UiEditorManager.Canvas.worldCamera;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(ContentHolder, Input.mousePosition, cam, out localPoint);

                    NodeData newNodeData = new NodeData
                    {
                        UiPosX = localPoint.x,
                        UiPosY = localPoint.y,
                        Id = UiEditorTextEvents.GetNextUniqueIdForNode(SelectedTextEvent),
                        NodeType = TextEventNodeType.Trade
                    };
                    
                    // Set to first trader (if existing)
                    var traders = EditorSTF.ModData.Traders;
                    if (traders != null && traders.Count > 0)
                    {
                        newNodeData.TraderId = traders[0].Id;
                    }

                    SelectedTextEvent.Nodes.Add(newNodeData);
                }

                // _uiContextMenu is dereferenced without a null check, so the menu must already
                // have been created.
                _uiContextMenu.gameObject.SetActive(false);
                Init(SelectedTextEvent);
            }

            public void ResetIds()
            {
                Debug.Log("reset ids not implemented yet");
                _uiContextMenu.gameObject.SetActive(false);
            }

            /// <summary>
            /// Adds a copy of nodeData with a fresh id, shifted 200 right and 100 down, so a source
            /// at (50, 30) gives a copy at (250, -70). Every item that links into the source item
            /// also links into the copy. Returns the copy, or null when no event is selected.
            /// </summary>
            public NodeData TryCopyNode(UiNodeItem uiNodeItem, NodeData nodeData)
            {
                NodeData copyData = null; //return this variable
                if (SelectedTextEvent != null)
                {

                    copyData = new NodeData(nodeData);
                    copyData.Id = UiEditorTextEvents.GetNextUniqueIdForNode(SelectedTextEvent);
                    copyData.UiPosX += 200f;  // was 120, but since AnyBox needs more space I increased it to 200
                    copyData.UiPosY -= 100f;
                    SelectedTextEvent.Nodes.Add(copyData);

                    // Runs over the items from before the rebuild, so IsNodeConnectedToNode checks
                    // links into the original item.
                    for (int j = 0; j < _uiNodes.Count; j++)
                    {
                        if (IsNodeConnectedToNode(_uiNodes[j], uiNodeItem))
                        {
                            // connect this _uiNode with 'copyData'
                            if (_uiNodes[j] is UiNodeItem)
                            {
                                ((UiNodeItem)_uiNodes[j]).NodeData.AddNextNode(copyData.Id);
                            }
                            else if (_uiNodes[j] is UiRootNodeItem)
                            {
                                ((UiRootNodeItem)_uiNodes[j]).TextEventData.AddFirstNodeId(copyData.Id);
                            }
                            else if (_uiNodes[j] is UiAnyNodeItem)
                            {
                                ((UiAnyNodeItem)_uiNodes[j]).NodeData.AddNextNode(copyData.Id);
                            }
                        }
                    }
                }

                // Rebuilds every item. The uiNodeItem passed in is destroyed here, and callers
                // must not use it afterwards.
                Init(SelectedTextEvent);

                return copyData;
            }

        /// <summary>
        /// Destroys the old items and builds new ones. The root item goes at index 0, the any item
        /// at index 1, then one item per NodeData in list order. GetUiRootNode relies on that
        /// order.
        /// </summary>
        private void InstantiateNodes()
        {
            // Clears the selection first so _selectedNodes holds no references to the items about
            // to be destroyed.
            UnselectAllNodes();
            for (int i = 0; i < _uiNodes.Count; i++)
            {
                // Unity's Destroy is deferred to the end of the frame. The old objects briefly
                // remain in the scene, but they are already out of _uiNodes.
                Destroy(_uiNodes[i].gameObject);
            }
            _uiNodes.Clear();


            //RootNode:
            UiRootNodeItem randomUiRootNode;
            randomUiRootNode = Instantiate(UiRootNodePrefab, NodesRectHolder);
            randomUiRootNode.Init(this, SelectedTextEvent);
            _uiNodes.Add(randomUiRootNode);

            // AnyNode:
            UiAnyNodeItem anyNodeData;
            anyNodeData = Instantiate(UiAnyNodePrefab, NodesRectHolder);
            anyNodeData.Init(this, SelectedTextEvent.AnyNodeData);
            _uiNodes.Add(anyNodeData);

            // Nodes:
            for (int i = 0; i < SelectedTextEvent.Nodes.Count; i++)
            {
                UiNodeItem randomUiNode;
                // The prefab is chosen from the node's type.
                randomUiNode = Instantiate(GetPrefabForNode(SelectedTextEvent.Nodes[i]), NodesRectHolder);
                randomUiNode.Init(this, SelectedTextEvent.Nodes[i]);
                _uiNodes.Add(randomUiNode);                
            }

            RefreshNodesStateAndColor();
        }

        /// <summary>
        /// Any type not listed falls back to the button prefab.
        /// </summary>
        private UiNodeItem GetPrefabForNode(NodeData nodeData)
        {
            switch (nodeData.NodeType)
            {
                case TextEventNodeType.Button:
                    return UiNodeButtonPrefab;
                case TextEventNodeType.Narration:
                    return UiNodeNarrationPrefab;
                case TextEventNodeType.Trade:
                    return UiNodeTradePrefab;
                case TextEventNodeType.Empty:
                    return UiNodeEmptyPrefab;
                default:
                    return UiNodeButtonPrefab;
            }
        }

        /// <summary>
        /// Rebuilds the items without reinitialising connections or refreshing the panels.
        /// </summary>
        public void RefreshNodes()
        {
            InstantiateNodes();
        }


        // event-node-delete    
            public void TryDeleteNode(UiNodeItem uiNodeItem, NodeData nodeData, bool refreshUi = true) // delete all connections to him by calling this method
            {
                // Skips all data changes when no event is selected. The rebuild below still runs
                // when refreshUi is true.
                if (SelectedTextEvent != null)
                {
                    // Snapshot taken before RemoveNode, because the node's own next-id list is
                    // still needed afterwards.
                    List<int> idsThisNodeConnectsTo = new List<int>(nodeData.NextNodeIds);
                    UnselectNode(uiNodeItem);
                    SelectedTextEvent.RemoveNode(nodeData);
                    Destroy(uiNodeItem.gameObject);
                    _uiNodes.Remove(uiNodeItem);

                    // Same rule as unlinking. A former target that is no longer reached by
                    // anything gets IsIncomingConnectionsHidden cleared.
                    for (int i = 0; i < idsThisNodeConnectsTo.Count; i++)
                    {
                        if (!SelectedTextEvent.IsNodeConnectedFromAnything(idsThisNodeConnectsTo[i]))
                        {
                            UiNodeItem uiNodeThisNodeConnectsTo = GetUiNodeWithId(idsThisNodeConnectsTo[i]);
                            uiNodeThisNodeConnectsTo.NodeData.IsIncomingConnectionsHidden = false;
                        }
                    }
                }

                // Batch deletion passes false so the items are rebuilt only once, at the end.
                if (refreshUi)
                {
                    Init(SelectedTextEvent);
                }
            }

            /// <summary>
            /// Walks the selection backwards because each TryDeleteNode removes the item from
            /// _selectedNodes. With 3 selected, the indices visited are 2, 1 and 0. Root and any
            /// items are skipped and are cleared by the final Init.
            /// </summary>
            public void TryDeleteSelectedNodes()
            {
                int index = _selectedNodes.Count;
                while (index-- > 0)
                {
                    UiNodeItem uiNode = _selectedNodes[index] as UiNodeItem;
                    if (uiNode != null)
                    {
                        TryDeleteNode(uiNode, uiNode.NodeData, false);
                    }
                }

                Init(SelectedTextEvent);
            }

        /// <summary>
        /// Deleting the root item deletes the whole text event through UiEditorTextEvents.
        /// </summary>
        public void TryDeleteRootNode(UiRootNodeItem uiRootNodeItem, TextEventBaseData textEventData)
        {
            UnselectNode(uiRootNodeItem);
            UiEditorTextEvents.DeleteTextEvent(textEventData);
        }

        /// <summary>
        /// Copying the root item copies the whole text event through UiEditorTextEvents.
        /// </summary>
        public void TryCopyRootNode(UiRootNodeItem uiRootNodeItem, TextEventBaseData textEventData)
        {
            UiEditorTextEvents.CopyTextEvent(textEventData);
        }
            #endregion node-modification-methods

        #region frequently-called

        /// <summary>
        /// Treats the box's position as its lower-left corner and sizeDelta as its extent. For
        /// example, position (100, 200) with size (50, 40) gives upper-left (100, 240) and
        /// bottom-right (150, 200). An item whose position is (120, 220) is then selected. The
        /// comparisons are strict, so a point exactly on an edge is excluded. Root and any items
        /// can be selected this way.
        /// </summary>
        public void SelectNodesInSelectionBox()
        {
            UnselectAllNodes();

            _uL = new Vector2(SelectionBoxRect.transform.position.x, SelectionBoxRect.transform.position.y + SelectionBoxRect.sizeDelta.y);
            _bR = new Vector2(SelectionBoxRect.transform.position.x + SelectionBoxRect.sizeDelta.x, SelectionBoxRect.transform.position.y);

            foreach (UiNodeItemBase uiNode in _uiNodes)
            {
                _nodePos = uiNode.GetRectTransform.transform.position; // Screen pos

                if (_nodePos.x > _uL.x && _nodePos.x < _bR.x && _nodePos.y < _uL.y && _nodePos.y > _bR.y)
                {
                    _selectedNodes.Add(uiNode);
                    uiNode.IsSelected = true;
                }
                // Runs for every item, selected or not, so each background is refreshed after the
                // box changes.
                uiNode.SetBackgroundSpriteDependOnPointer();
            }

            RefreshNodeEdit();
        }

        /// <summary>
        /// Same corner test as SelectNodesInSelectionBox for a single item. It does not change the
        /// selection.
        /// </summary>
        public bool IsNodeInSelectionBoxRect(UiNodeItemBase uiNodeItemBase)
        {
            _uL = new Vector2(SelectionBoxRect.transform.position.x, SelectionBoxRect.transform.position.y + SelectionBoxRect.sizeDelta.y);
            _bR = new Vector2(SelectionBoxRect.transform.position.x + SelectionBoxRect.sizeDelta.x, SelectionBoxRect.transform.position.y);

            _nodePos = uiNodeItemBase.GetRectTransform.transform.position; // Screen pos

            return (_nodePos.x > _uL.x && _nodePos.x < _bR.x && _nodePos.y < _uL.y && _nodePos.y > _bR.y);
        }

        /// <summary>
        /// Moves each selected item by delta in world space. It then clamps the anchored position
        /// to the item's own bounds and stores the resulting local position in the item's data. For
        /// example, an item at anchored x 480 with GetXMaxClamped 450 is pulled back to 450.
        /// </summary>
        public void HandleDragSelectedNodes(Vector2 delta)
        {                   
            foreach (UiNodeItemBase selectedNode in _selectedNodes)
            {
                _nodePos = selectedNode.GetRectTransform.transform.position;
                // delta is added to the world position, so it must be given in the same units as
                // transform.position.
                _nodePos = _nodePos + delta;

                selectedNode.GetRectTransform.transform.position = _nodePos;



                // need to use ANCHORED position, because comparing with MIN in canvas doesn't work (only negative because of clamp)
                _anchPos = selectedNode.GetRectTransform.anchoredPosition;
                // correct new position:
                _clampedPos = new Vector2(
                    Mathf.Clamp(_anchPos.x, selectedNode.GetXMinClamped, selectedNode.GetXMaxClamped),
                    Mathf.Clamp(_anchPos.y, selectedNode.GetYMinClamped, selectedNode.GetYMaxClamped));
                // Clamping happens after the move, so an item dragged past its bounds stops at the
                // edge while the others keep moving.
                selectedNode.GetRectTransform.anchoredPosition = _clampedPos;

                // Position data is written after clamping, so stored coordinates always fall
                // within the clamp bounds.
                selectedNode.UpdatePositionData(selectedNode.transform.localPosition);
            }   
        }

        /// <summary>
        /// With exactly one selected item, the edit panel for its kind opens and the other two
        /// close. With none or several selected, all three close. Node states and colours are
        /// refreshed in every case.
        /// </summary>
        private void RefreshNodeEdit()
        {
            if (_selectedNodes.Count == 1)
            {
                UiNodeItemBase singelSelectedNode = _selectedNodes[0];

                UiNodeItem uiNode = singelSelectedNode as UiNodeItem;
                UiRootNodeItem uiRootNode = singelSelectedNode as UiRootNodeItem;
                UiAnyNodeItem uiAnyNode = singelSelectedNode as UiAnyNodeItem;

                if (uiNode != null)
                {
                    UiNodeEdit.Init(uiNode);
                    UiRootNodeEdit.Close();
                    UiAnyNodeEdit.Close();
                }
                else if (uiRootNode != null)
                {
                    UiRootNodeEdit.Init(uiRootNode);
                    UiAnyNodeEdit.Close();
                    UiNodeEdit.Close();
                }
                else if (uiAnyNode != null)
                {
                    UiAnyNodeEdit.Init(uiAnyNode);
                    UiRootNodeEdit.Close();
                    UiNodeEdit.Close();
                }
                else
                {
                    UiNodeEdit.Close();
                    UiRootNodeEdit.Close();
                    UiAnyNodeEdit.Close();
                }
            }
            else
            {
                UiNodeEdit.Close();
                UiRootNodeEdit.Close();
                UiAnyNodeEdit.Close();
            }

            RefreshNodesStateAndColor();
        }

        /// <summary>
        /// Only regular items are updated. An Empty node with no incoming link is shown as
        /// NotConnected. Button and Narration nodes get a selected or unselected state. Trade
        /// ignores selection. An Empty node that does have an incoming link matches no branch and
        /// keeps its previous state.
        /// </summary>
        private void RefreshNodesStateAndColor()
        {
            for (int i = 0; i < _uiNodes.Count; i++)
            {
                UiNodeItemBase nodeBase = _uiNodes[i];

                UiNodeItem uiNode = nodeBase as UiNodeItem;

                if (uiNode != null)
                {
                    bool isConnected = SelectedTextEvent.IsNodeConnectedFromAnything(uiNode.NodeData.Id);
                    if (!isConnected && uiNode.NodeData.NodeType == TextEventNodeType.Empty)
                    {
                        uiNode.SetState(NodeState.NotConnected);
                    }
                    else
                    {
                        bool isNodeSelected = _selectedNodes.Contains(uiNode);
                        if (uiNode.NodeData.NodeType == TextEventNodeType.Button)
                        {
                            uiNode.SetState(isNodeSelected? NodeState.ButtonConnectedSelected :NodeState.Button);
                        }
                        else if (uiNode.NodeData.NodeType == TextEventNodeType.Narration)
                        {
                            uiNode.SetState(isNodeSelected ? NodeState.NarrationSelectedConnected : NodeState.Narration);
                        }
                        else if (uiNode.NodeData.NodeType == TextEventNodeType.Trade)
                        {
                            uiNode.SetState(NodeState.Trade);
                        }
                    }
                    // Text is refreshed for every regular item, whatever branch was taken above.
                    uiNode.RefreshText(); // refreshes text from uiNode.NodeData 
                }
            }
        }

        /// <summary>
        /// Used after link edits that keep the same items. It redraws lines, updates the edit panel
        /// and states, then recolours the insets.
        /// </summary>
        public void RefreshOnConnectionChanged()
        {
            NodeConnectionsController.RefreshConnectionLines();
            RefreshNodeEdit();
            SetInsetsColor();
        }

        /// <summary>
        /// Applies to every item, including the root and any items.
        /// </summary>
        private void SetInsetsColor()
        {
            for (int i=0;i< _uiNodes.Count; i++)
            {
                _uiNodes[i].SetInsetColor();
            }
        }
        #endregion

        #region connections
            /// <summary>
            /// Links first to second only in allowed directions: Button to Narration or Trade,
            /// Narration to Button, root to Narration or Trade, and any to Narration. An Empty
            /// target is linked and retyped to fit, as Narration after Button, any or root, or as
            /// Button after Narration. Trade nodes and all other pairs link nothing. Lines are not
            /// redrawn here.
            /// </summary>
            public void TryConnectNodes(UiNodeItemBase first, UiNodeItemBase second)
            {
                if (first == second)
                    return;

                if (first is UiNodeItem) 
                {
                    UiNodeItem firstUiNode = (UiNodeItem)first;

                    if (second is UiNodeItem)
                    {
                        UiNodeItem secondUiNode = (UiNodeItem)second;

                        TextEventNodeType firstType = firstUiNode.NodeData.NodeType;
                        TextEventNodeType secondType = secondUiNode.NodeData.NodeType;

                        if (firstType == TextEventNodeType.Button)
                        {
                            if (secondType == TextEventNodeType.Narration || secondType == TextEventNodeType.Trade)
                            {
                                firstUiNode.NodeData.AddOrRemvoeNextNodeId(secondUiNode.NodeData.Id);
                            }
                            else if (secondType == TextEventNodeType.Empty)
                            {
                                firstUiNode.NodeData.AddOrRemvoeNextNodeId(secondUiNode.NodeData.Id);
                                // The Empty target becomes Narration because a Button must lead to
                                // a Narration.
                                secondUiNode.SetAsNarration();
                            }
                        }
                        else if (firstType == TextEventNodeType.Narration)
                        {
                            if (secondType == TextEventNodeType.Button)
                            {
                                firstUiNode.NodeData.AddOrRemvoeNextNodeId(secondUiNode.NodeData.Id);
                            }
                            else if (secondType == TextEventNodeType.Empty)
                            {
                                firstUiNode.NodeData.AddOrRemvoeNextNodeId(secondUiNode.NodeData.Id);
                                // After a Narration the Empty target becomes a Button, so Button
                                // and Narration keep alternating along a chain.
                                secondUiNode.SetAsButton();
                            }
                        }
                    }
                }
                else if (first is UiAnyNodeItem)
                {
                    UiAnyNodeItem firstUiNode = (UiAnyNodeItem)first;
                    if (second is UiNodeItem)
                    {
                        UiNodeItem secondUiNode = (UiNodeItem)second;

                        TextEventNodeType firstType = firstUiNode.NodeData.NodeType;
                        TextEventNodeType secondType = secondUiNode.NodeData.NodeType;

                       if (secondType == TextEventNodeType.Narration)
                        {
                            firstUiNode.NodeData.AddOrRemvoeNextNodeId(secondUiNode.NodeData.Id);
                        }
                        else if (secondType == TextEventNodeType.Empty)
                        {
                            firstUiNode.NodeData.AddOrRemvoeNextNodeId(secondUiNode.NodeData.Id);
                            secondUiNode.SetAsNarration();
                        }
                    }
                }
                else if (first is UiRootNodeItem)
                {
                    UiRootNodeItem firstUiNode = (UiRootNodeItem)first;
                
                    if (second is UiNodeItem)
                    {
                        UiNodeItem secondUiNode = (UiNodeItem)second;

                        TextEventNodeType secondType = secondUiNode.NodeData.NodeType;

                        if (secondType == TextEventNodeType.Narration || secondType == TextEventNodeType.Trade)
                        {
                            firstUiNode.TextEventData.AddOrRemoveFirstNodeId(secondUiNode.NodeData.Id);
                        }
                        else if (secondType == TextEventNodeType.Empty)
                        {
                            firstUiNode.TextEventData.AddOrRemoveFirstNodeId(secondUiNode.NodeData.Id);
                            secondUiNode.SetAsNarration();
                        }
                    }
                }
            }

            /// <summary>
            /// Direction matters: this asks whether first links to second. The same item, any pair
            /// involving a root or any item as the target, and pairs not handled below all give
            /// false.
            /// </summary>
            public bool IsNodeConnectedToNode(UiNodeItemBase first, UiNodeItemBase second)
            {
                if (first == second)
                    return false;

                if (first is UiRootNodeItem)
                {
                    UiRootNodeItem firstUiNode = (UiRootNodeItem)first;

                    if (second is UiRootNodeItem || second is UiAnyNodeItem)
                    {
                        return false;
                    }

                    if (second is UiNodeItem)
                    {
                        UiNodeItem secondUiNode = (UiNodeItem)second;
                        return (firstUiNode.TextEventData.FirstNodeIds.Contains(secondUiNode.NodeData.Id));
                    }
                }
                else if (first is UiNodeItem)
                {
                    UiNodeItem firstUiNode = (UiNodeItem)first;

                    if (second is UiRootNodeItem || second is UiAnyNodeItem)
                    {
                        return false;
                    }

                    if (second is UiNodeItem)
                    {
                        UiNodeItem secondUiNode = (UiNodeItem)second;
                        // Looks for second's Id in first's outgoing list. A link from second back
                        // to first does not count.
                        return (firstUiNode.NodeData.NextNodeIds.Contains(secondUiNode.NodeData.Id));
                    }
                }
                else if (first is UiAnyNodeItem)
                {
                    UiAnyNodeItem firstUiNode = (UiAnyNodeItem)first;

                    if (second is UiRootNodeItem)
                    {
                        return false;
                    }

                    if (second is UiNodeItem)
                    {
                        UiNodeItem secondUiNode = (UiNodeItem)second;
                        return (firstUiNode.NodeData.NextNodeIds.Contains(secondUiNode.NodeData.Id));
                    }
                }
                
                return false;
            }
        #endregion

        #region delete-nodes-with-Confirmation
        /// <summary>
        /// Counts only deletable items. More than one shows a message with the count, one shows a
        /// singular message, and zero shows no dialog. TryDeleteSelectedNodes runs only if the user
        /// confirms in UiWindowDecision.
        /// </summary>
        public void DeleteSelectedNodesWithConfirmation()
        {
            int totalDeleteNodesCount = GetCorrectSelectedNodesCount();
            if (totalDeleteNodesCount > 1)
            {
                int count = GetCorrectSelectedNodesCount();
                string s = (count > 1) ? "s" : string.Empty;

                string windowTitle = $"Are you sure you want to delete {count} node{s}? (It cannot be undone)";
                StaticTagFinder.UiWindowDecision.Init(new UnityAction(TryDeleteSelectedNodes), windowTitle, null, null, true, false, false);
            }
            else if (totalDeleteNodesCount == 1)
            {
                StaticTagFinder.UiWindowDecision.Init(new UnityAction(TryDeleteSelectedNodes), "Are you sure you want to delete this node? (It cannot be undone)", null, null, true, false, false);
            }
        }

        /// <summary>
        /// Selected count minus root and any items, which cannot be deleted. For example, root plus
        /// two regular nodes gives 3 - 1 = 2.
        /// </summary>
        public int GetCorrectSelectedNodesCount()
        {
            int totalDeleteNodesCount = _selectedNodes.Count;

            // we may not dalete uiRootNode, so do not take him into account
            foreach (UiNodeItemBase uiNode in _selectedNodes)
            {
                if (uiNode is UiRootNodeItem || uiNode is UiAnyNodeItem)
                {
                    totalDeleteNodesCount--;
                }
            }

            return totalDeleteNodesCount;
        }
        #endregion delete-nodes-with-Confirmation

        #endregion others-methods

        /// <summary>
        /// Polls keys each frame. Delete asks for confirmation only when no input field is focused
        /// and no node-edit window is open. Z toggles mouse-anchored zooming. X re-anchors the
        /// pivot at the mouse at the current zoom.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                // Without this check, pressing Delete while typing in a text field would also ask
                // to delete nodes.
                if (!EditorHotkeysController.IsInputFieldActive)
                {
                    if (!UiNodeEdit.IsAnyAssociatedWindowOpen())
                    {
                        DeleteSelectedNodesWithConfirmation();
                    }
                }
            }

            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ContentHolder, Input.mousePosition,
                EditorSTF.UiEditorManager.Canvas.worldCamera, out localPoint);
            Vector2 normP = Rect.PointToNormalized(ContentHolder.rect, localPoint);

            if (Input.GetKeyDown(KeyCode.Z))
            {
                // Affects only later zoom button clicks. The X key always re-anchors.
                _isZoomModeByCtrlActivated = !_isZoomModeByCtrlActivated;
                print("Is zoom mode by Ctrl active: " + (_isZoomModeByCtrlActivated));
            }

            if (Input.GetKeyDown(KeyCode.X))
            {
                // Moving the pivot resets scale to one, so the current zoom value has to be
                // reapplied on the next line.
                SetContentHolderPivotBasedOnMousePosition();
                SetZoomScale(_zoomValues[_currentZoomLevel]);
            }
        }
    }
