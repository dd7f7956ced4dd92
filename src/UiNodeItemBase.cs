/*
 * Shared behavior for node widgets on the text event editor canvas. It turns Unity pointer, drag
 * and scroll events into node selection, context menus, highlighting and group dragging, and
 * offers virtual hooks that subclasses fill in. It relies on the protected _uiTextEventEdit
 * controller, which subclasses assign; most handlers and the clamp bounds dereference it. Sizes
 * and clamp bounds are computed lazily from the RectTransform and the controller's content size,
 * then cached with -1 as the not-yet-computed marker.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base class for node that appear in TextEventEditor
/// </summary>
public abstract class UiNodeItemBase : MonoBehaviour,
    IPointerDownHandler,
    IPointerUpHandler,
    IPointerEnterHandler,
    IPointerExitHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IScrollHandler
{
    public GameObject RequirementsMark;
    public GameObject ConsequencesMark;
    public GameObject MusicMark;
    public GameObject SoundMark;
    public GameObject SelectedFrame;
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI DescriptionText;
    public Image BackgroundImage;
    public Sprite DefaultSprite;
    public Sprite HighlitedSprite;

    public Color BaseInsetColor;
    public Color HiddenConnectionsInsetColor;
    public Color EndInsetColor;

    public UiNodeInset UiInputNodeInset;
    public UiNodeInset UiOutputNodeInset;

    /// <summary> Style of Node when it selected </summary> 
    public bool IsSelected
    {
        get
        {
            return isSelected_;
        }
        set
        {
            // Moving to the last sibling draws the node above its siblings; this happens on both
            // selecting and deselecting.
            transform.SetAsLastSibling();
            SelectedFrame.SetActive(value);
            isSelected_ = value;
        }
    }

    public RectTransform GetRectTransform
    {
        get
        {
            // The cast is done once and cached; it gives null if the transform is not a
            // RectTransform.
            if (rectTransform_ == null)
            {
                rectTransform_ = transform as RectTransform;
            }
            return rectTransform_;
        }
    }

    public float GetWidth
    {
        get
        {
            // Read once on first access; later changes to the rect size are not picked up by this
            // cached value.
            if (width_ == -1)
            {
                width_ = GetRectTransform.rect.width;
            }
            return width_;
        }
    }

    public float GetHeight
    {
        get
        {
            if (height_ == -1)
            {
                height_ = GetRectTransform.rect.height;
            }
            return height_;
        }
    }

    public float GetHalfWidth
    {
        get
        {
            if (halfWidth_ == -1)
            {
                // Half sizes come from the cached full sizes, e.g. a width of 200 gives 100.
                halfWidth_ = GetWidth / 2f;
            }
            return halfWidth_;
        }
    }

    public float GetHalfHeight
    {
        get
        {
            if (halfHeight_ == -1)
            {
                halfHeight_ = GetHeight / 2f;
            }
            return halfHeight_;
        }
    }
    public float GetXMinClamped
    {
        get
        {
            if (xMinCl_ == -1)
            {
                // Lowest x for the node's center that keeps the whole node inside the content:
                // half content width 1000 and half node width 100 give -900, and GetXMaxClamped
                // gives 900 for the same numbers.
                xMinCl_ = -_uiTextEventEdit.GetHalfContentWidth + GetHalfWidth;
            }
            return xMinCl_;
        }
    }
    public float GetXMaxClamped
    {
        get
        {
            if (xMaxCl_ == -1)
            {
                xMaxCl_ = _uiTextEventEdit.GetHalfContentWidth - GetHalfWidth;
            }
            return xMaxCl_;
        }
    }
    public float GetYMinClamped
    {
        get
        {
            if (yMinCl_ == -1)
            {
                // Same scheme on the vertical axis: half content height 500 and half node height
                // 40 give a range of -460 to 460.
                yMinCl_ = -_uiTextEventEdit.GetHalfContentHeight + GetHalfHeight;
            }
            return yMinCl_;
        }
    }
    public float GetYMaxClamped
    {
        get
        {
            if (yMaxCl_ == -1)
            {
                yMaxCl_ = _uiTextEventEdit.GetHalfContentHeight - GetHalfHeight;
            }
            return yMaxCl_;
        }
    }
    public bool IsDragged { get; private set; }
    protected bool IsMousePointerOverNode { get; private set; }

    /// <summary>
    /// Backing field for IsSelected; only the property setter also updates the frame and sibling
    /// order.
    /// </summary>
    private bool isSelected_;
    private RectTransform rectTransform_;
    protected UiTextEventEdit _uiTextEventEdit;
    /// <summary>
    /// Every cached measurement starts at -1, meaning not yet computed; a value that really equals
    /// -1 would be recomputed on each access.
    /// </summary>
    private float width_ = -1;
    private float height_ = -1;
    private float halfWidth_ = -1;
    private float halfHeight_ = -1;
    private float xMinCl_ = -1;
    private float xMaxCl_ = -1;
    private float yMinCl_ = -1;
    private float yMaxCl_ = -1;

    private void Update()
    {
        // While a selection box is drawn, each frame the background shows whether this node lies
        // inside it; outside that mode the pointer enter and exit handlers set the sprite.
        if(_uiTextEventEdit.IsSelectionBoxOn)
        {
            if(_uiTextEventEdit.IsNodeInSelectionBoxRect(this))
            {
                SetBackgroundSpriteAsHighlighted();
            }
            else 
            {
                SetBackgroundSpriteAsDefault();
            }
        }
    }

    /// <summary> Set Left button click process </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        // if mouse click, then select this node
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // A left press selects an unselected node, completes a pending connection in
            // connection mode, or calls SelectNode whenever LeftControl is held; a plain press on
            // an already selected node does nothing here, so the selected group stays intact for
            // dragging.
            if(!IsSelected || _uiTextEventEdit.NodeConnectionsController.IsConnectionModeOn || Input.GetKey(KeyCode.LeftControl))
            {
                SelectNode();

                _uiTextEventEdit.CloseContextMenu();
            }
        }
    }

    /// <summary> Set Right button click process </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        // if Left button: 1) not dragged, 2) CTRL not pressed, then select node
        // (Select mode deselection applies on left-mouse click release over a node)
        if (eventData.button == PointerEventData.InputButton.Left && !IsDragged && !Input.GetKey(KeyCode.LeftControl))
        {
            // Reached after a left click without a drag and without LeftControl, so a plain click
            // on an already selected node is handled on release; an unselected node clicked this
            // way gets SelectNode on both press and release.
            SelectNode();
            _uiTextEventEdit.CloseContextMenu();
        }
        else if (eventData.button == PointerEventData.InputButton.Right && !IsDragged)
        {
            // A right click on an unselected node selects it first, so the menu acts on the node
            // under the pointer.
            if (!IsSelected)
                SelectNode();

            // Display other menu if event had more than 1 selected node
            if (_uiTextEventEdit.SelectedNodesCount > 1)
            {
                _uiTextEventEdit.InitContextMenu(this, TextEventContextMenuType.MultipleNodes);
            }
            // Otherwise put single-actor menu
            else
            {
                // The menu type follows the concrete subclass; any other subclass gets no menu
                // when it is the only selected node.
                if (this is UiNodeItem)
                {
                    _uiTextEventEdit.InitContextMenu(this, TextEventContextMenuType.Node);
                }
                else if (this is UiRootNodeItem)
                {
                    _uiTextEventEdit.InitContextMenu(this, TextEventContextMenuType.RootNode);
                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData pointerEventData)
    {
        IsMousePointerOverNode = true;
        // The flag is set before the hook, so overrides and SetBackgroundSpriteDependOnPointer see
        // the current state.
        PointerEnterHandler(pointerEventData);
    }

    public void OnPointerExit(PointerEventData pointerEventData)
    {
        IsMousePointerOverNode = false;
        PointerExitHandler(pointerEventData);
    }

    public void OnBeginDrag(PointerEventData pointerEventData)
    {
        // OnPointerUp reads this flag to skip click handling when the release ends a drag.
        IsDragged = true;
        _uiTextEventEdit.CloseContextMenu();

        BeginDragHandler(pointerEventData);
    }

    public void OnEndDrag(PointerEventData pointerEventData)
    {
        IsDragged = false;

        EndDragHandler(pointerEventData);
    }

    public void SetBackgroundSpriteDependOnPointer()
    {
        // Restores the sprite that matches the last enter or exit event after something else
        // changed it.
        if (IsMousePointerOverNode)
            SetBackgroundSpriteAsHighlighted();
        else
            SetBackgroundSpriteAsDefault();
    }

    public void SetBackgroundSpriteAsHighlighted()
    {
        BackgroundImage.sprite = HighlitedSprite;
    }

    public void SetBackgroundSpriteAsDefault()
    {
        BackgroundImage.sprite = DefaultSprite;
    }

    /// <summary> Moves content so that center will be in the center of screen </summary>
    public void CenterOnNode()
    {
        // Get window width
        TextEventEditRect eventEditRect = _uiTextEventEdit.TextEventEditRect;
        float eventEditRectWidth = ((RectTransform)eventEditRect.transform).GetWidth();
        // The new anchored position is the content's position minus the node's position, both in
        // the edit rect's local space, which moves the node to that space's origin; half the
        // rect's width is then added and half its height subtracted.
        float eventEditRectHeight = ((RectTransform)eventEditRect.transform).GetHeight();

        // Force Canvas update to get correct measurement
        Canvas.ForceUpdateCanvases();

        // Get x,y position of window center, relative to content
        _uiTextEventEdit.ContentHolder.anchoredPosition =
                    (Vector2)eventEditRect.transform.InverseTransformPoint(_uiTextEventEdit.ContentHolder.position)
                    - (Vector2)eventEditRect.transform.InverseTransformPoint(transform.position)

                    // Offset from node so it displayed not behind the text edit 'window'
                    + new Vector2(eventEditRectWidth / 2, -eventEditRectHeight / 2);
    }

    /// <summary>
    /// Empty defaults let subclasses override only the hooks they need; Copy returns null unless
    /// overridden.
    /// </summary>
    public virtual void Delete() { }
    public virtual void RefreshText() { }
    public virtual void RefreshMarks() { }
    public virtual NodeData Copy() => null;
    public virtual void StartConnectAction(NodeInsetType insetType) { }
    public virtual void SelectNode() { }
    public virtual void TryConnectToThisNode(NodeInsetType insertType, UiNodeItemBase fromNode) { }
    public virtual void SetInsetColor() { }
    public virtual void BeginDragHandler(PointerEventData pointerEventData) { }

    public virtual void OnDrag(PointerEventData eventData)
    {
        // Left-button drags move every selected node by the pointer delta through the controller,
        // not just this one.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            _uiTextEventEdit.HandleDragSelectedNodes(eventData.delta);
        }
    }

    public virtual void EndDragHandler(PointerEventData pointerEventData) { }
    /// <summary>
    /// Scroll input over a node is passed to the edit area so it still reaches it while the pointer
    /// is over a node.
    /// </summary>
    public virtual void OnScroll(PointerEventData eventData) => _uiTextEventEdit.TextEventEditRect.OnScroll(eventData);

    public virtual void PointerEnterHandler(PointerEventData pointerEventData)
    {
        // During a selection box the Update loop owns the sprite, so hovering does not change it.
        if(!_uiTextEventEdit.IsSelectionBoxOn)
            SetBackgroundSpriteAsHighlighted();
    }

    public virtual void PointerExitHandler(PointerEventData pointerEventData)
    {
        if(!_uiTextEventEdit.IsSelectionBoxOn)
            SetBackgroundSpriteAsDefault();
    }

    public virtual void UpdatePositionData(Vector2 newPosition) { }
}
