/*
 * Represents one selectable item cell. Init keeps the real item as ActualItem, spawns a display
 * item from the database with the same id, amount and rot time, and shows that in the slot. A
 * pointer press reports the cell to the callback given to Init. IsSelected toggles the selection
 * background, and Hide, SetInactive and SetEmpty change how the slot looks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiSelectableItem : MonoBehaviour, IPointerDownHandler
{
    public GameObject SelectedBackground;
    public InventorySlot ItemSlot;

    private bool _isSelected;
    public bool IsSelected
    {
        get { return _isSelected; }
        // Every assignment, even of the same value, refreshes the background.
        set { _isSelected = value; SetFrame(); }
    }
    public Item VisualItem { get; set; }
    public Item ActualItem { get; set; }
    private event System.Action<UiSelectableItem> _onItemSelected;

    public void Init(Item item, System.Action<UiSelectableItem> onItemSelected)
    {
        _onItemSelected = onItemSelected;

        // The slot shows VisualItem; ActualItem is the item passed in.
        VisualItem = StaticTagFinder.ItemDatabase.SpawnItemOfID(item.Id, item.Amount, item.RotTime);
        ActualItem = item;
        ItemSlot.Amount.enabled = true;
        ItemSlot.Image.gameObject.SetActive(true);

        ItemSlot.SetAndShowItem(VisualItem, true);
    }

    public void RefreshVisualItem()
    {
        if (VisualItem != null)
        {
            ItemSlot.SetAndShowItem(VisualItem);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press is reported only while both items are set. SetEmpty clears them, so an emptied
        // cell ignores presses.
        if (VisualItem != null && ActualItem != null)
        {
            if (_onItemSelected != null)
            {
                _onItemSelected(this);
            }
        }
    }

    private void SetFrame()
    {
        SelectedBackground.SetActive( _isSelected );
    }

    public void Hide()
    {
        ItemSlot.RotImage.gameObject.SetActive( false );
        ItemSlot.Amount.enabled = false;
        ItemSlot.Image.gameObject.SetActive( false );
        ItemSlot.BackgroundImage.gameObject.SetActive(false);
    }

    public void SetInactive()
    {
        ItemSlot.ShowInactiveSlot();
    }

    public void SetEmpty()
    {
        ItemSlot.Amount.enabled = false;
        ItemSlot.Image.gameObject.SetActive(false);
        ItemSlot.BackgroundImage.sprite = ItemSlot.DefaultBackground;
        // Also blocks the slot tooltip for the emptied cell.
        ItemSlot.BlockTooltip = true;
        VisualItem = null;
        ActualItem = null;
    }
}
