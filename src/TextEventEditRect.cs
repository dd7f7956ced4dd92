/*
 * Handles mouse input on the text-event editing canvas. Right-button drags pan it through
 * RightMouseScrollRect, left-button drags draw a rectangular selection box, and clicks without a
 * drag open the empty-space context menu or clear the selection. Ctrl with the wheel zooms through
 * UiTextEventEdit, and Shift with the wheel scrolls sideways. UiTextEventEdit must be assigned
 * before pointer events arrive, since most handlers use it without a null check.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextEventEditRect : RightMouseScrollRect, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform SelectionBox;

    public UiTextEventEdit UiTextEventEdit { get; set; }

    /// <summary>
    /// Set from begin-drag to end-drag; OnPointerUp reads it to tell a click from the end of a
    /// drag.
    /// </summary>
    private bool _itWasDragging;

    private float _yScrollDelta;
    private Vector2 _mouseScrollDelta;

    private Vector2 _origin;
    private Vector2 _currentMousePosition;
    private Vector2 _difference;
    private Vector2 _startPoint;

    protected override void Start()
    {
        base.Start();
    }

    private void SetSelectionModeState(bool state)
    {
        SelectionBox.gameObject.SetActive(state);
        // Entering selection mode clears the current selection, so the box starts from nothing
        // selected.
        UiTextEventEdit.IsSelectionBoxOn = state;

        if (state)
        {
            UiTextEventEdit.UnselectAllNodes();
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        _itWasDragging = true;

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            UiTextEventEdit.CloseContextMenu();
            EditorSTF.CursorEditorController.SetMovingCursor();
            // Goes through RightMouseScrollRect, which rewrites the button to left so ScrollRect
            // starts the pan.
            base.OnBeginDrag(eventData);
        }
        else if (eventData.button == PointerEventData.InputButton.Left)
        {
            SetSelectionModeState(true);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            base.OnDrag(eventData);
        }
        else if (eventData.button == PointerEventData.InputButton.Left)
        {
            // The box spans from the screen position stored in OnPointerDown to the current mouse
            // position.
            _currentMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            _difference = _currentMousePosition - _origin;

            _startPoint = _origin;

            // Normalizes the box to a positive size from its minimum corner. Origin (100,200) and
            // mouse (60,250) give a difference of (-40,50), so the start becomes (60,200) and the
            // size (40,50).
            if (_difference.x < 0)
            {
                _startPoint.x = _currentMousePosition.x;
                _difference.x = -_difference.x;
            }
            if (_difference.y < 0)
            {
                _startPoint.y = _currentMousePosition.y;
                _difference.y = -_difference.y;
            }
            
            SelectionBox.anchoredPosition = _startPoint;
            SelectionBox.sizeDelta = _difference;
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        _itWasDragging = false;

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            EditorSTF.CursorEditorController.SetDefaultCursor();
            base.OnEndDrag(eventData);
        }
        else if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Nodes are selected before the box is hidden and the selection flag is cleared.
            UiTextEventEdit.SelectNodesInSelectionBox();
            SetSelectionModeState(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            UiTextEventEdit.CloseContextMenu();
            // Stored in screen pixels, the same space OnDrag measures in.
            _origin = Input.mousePosition;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Unity's input module sends pointer-up before end-drag, so after a drag the flag is still
        // true here and neither click action runs.
        if (!_itWasDragging)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                UiTextEventEdit.InitContextMenu(null, TextEventContextMenuType.EmptySpace);
            }
            else if (eventData.button == PointerEventData.InputButton.Left)
            {
                UiTextEventEdit.UnselectAllNodes();
                UiTextEventEdit.CloseContextMenu();
            }
        }
    }

    public override void OnScroll(PointerEventData eventData)
    {
        // With Ctrl held, the wheel only zooms and base scrolling is skipped; a zero vertical
        // delta does nothing.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            if (UiTextEventEdit != null)
            {
                _yScrollDelta = eventData.scrollDelta.y;

                if (_yScrollDelta > 0.0f)
                {
                    UiTextEventEdit.ZoomInClick();
                }
                else if (_yScrollDelta < 0.0f)
                {
                    UiTextEventEdit.ZoomOutClick();
                }
            }
        }
        else
        {
            if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                _mouseScrollDelta = eventData.scrollDelta;
                // Swaps the axes so a vertical wheel step scrolls sideways: (0,1) becomes (1,0).
                eventData.scrollDelta = new Vector2(_mouseScrollDelta.y, _mouseScrollDelta.x);
            }
            base.OnScroll(eventData);
        }
    }
}
