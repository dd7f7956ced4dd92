/*
 * Shows the item that follows the mouse during a drag. SetItem activates the object and places it
 * at the cursor with the item's icon and amount. Hide clears the item, moves the object to a far
 * off-screen position and deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiItemDragged : UiBaseObject
{
    public Image Image;
    public Text Amount;
    private Coroutine _flashEqSlotsOnItemDraggedCoroutine = null;
    protected Vector3 _outOfViewPosition = new Vector3( 5000, 5000, 0 );

    public Item Item { get; private set; } = null;

    private void Start()
    {
        // The dragged image is enlarged to 1.25 times its layout size once, at Start.
        RectTransform rectTransform = (RectTransform) transform;
        rectTransform.SetWidth( rectTransform.GetWidth() * 1.25f );
        rectTransform.SetHeight( rectTransform.GetHeight() * 1.25f );
        Type = UiSelectableType;
        SubscribeToDisabler();
    }

    private void OnDestroy() => UnubsribeFromDisabler();

    public void SetItem(Item item, bool setAsLastSibling = false) 
    {
        WantToBeActive = true;
        ChangeActivity();

        Item = item;
        if (item != null) 
        {
            Image.sprite = item.Icon;
            if (Amount != null) 
            {
                Amount.text = item.Amount.ToString();
            }
            // The image is moved to the cursor only when an item is given; a null item keeps the
            // previous position and sprite.
            transform.position = Input.mousePosition;
        }
        if (setAsLastSibling)
        {
           transform.SetAsLastSibling();
        }
    }

    public void Hide()
    {
        if (_flashEqSlotsOnItemDraggedCoroutine != null)
        {
            StopCoroutine(_flashEqSlotsOnItemDraggedCoroutine);
            _flashEqSlotsOnItemDraggedCoroutine = null;
        }

        Item = null;
        // The object is parked at (5000, 5000) before it is deactivated.
        transform.position = _outOfViewPosition;
        
        WantToBeActive = false;
        ChangeActivity();
    }
}
