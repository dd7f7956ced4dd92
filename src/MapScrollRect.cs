/*
 * Extends the UI ScrollRect so that dragging keeps the content's anchored position inside a fixed
 * rectangle. It also switches the mouse cursor to a move cursor while a drag lasts and back to the
 * default cursor when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class MapScrollRect : ScrollRect
{
    private float _minX = -500, _maxX = 1440, _minY = -1280, _maxY = 400;

    public Vector2 GetCenterPosition()
    {
        // This is the midpoint of the clamp rectangle: x = (1440 + -500) / 2 = 470 and y = (400 +
        // -1280) / 2 = -440.
        return new Vector2((_maxX + _minX) / 2, (_maxY + _minY) / 2);
    }

    public override void OnBeginDrag( PointerEventData eventData )
    {
        base.OnBeginDrag( eventData );

        if( StaticTagFinder.MouseController != null )
        {
            StaticTagFinder.MouseController.SetMoveCursor();
        }
    }

    public override void OnDrag( PointerEventData eventData )
    {
        base.OnDrag( eventData );
        // The clamp runs after the base drag has moved the content, so each drag step ends inside
        // the bounds.
        ClampPosition();
    }

    public void ClampPosition()
    {
        Vector2 temp = content.anchoredPosition;
        temp.x = Mathf.Clamp(temp.x, _minX, _maxX);
        temp.y = Mathf.Clamp(temp.y, _minY, _maxY);
        content.anchoredPosition = temp;
    }

    public override void OnEndDrag( PointerEventData eventData )
    {
        base.OnEndDrag( eventData );

        if( StaticTagFinder.MouseController != null )
        {
            StaticTagFinder.MouseController.SetDefaultCursor();
        }
    }

}
