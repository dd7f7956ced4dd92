/*
 * Interaction button that stands for one item Id on an interactive object. Its icons come from the
 * item database. A click sends the selected character to eat when the object is an
 * EatingPlaceObject, and otherwise calls the inherited SendToWork. Hovering shows the tooltip of
 * the common-inventory item with this Id that has the lowest time to rot. Leaving hides that
 * tooltip only if it still shows that item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiItemInteractionButton : UiInteractionButton
{
    private int _itemId;

    private EatingPlaceObject _eatingPlaceObject;

    private Item _refItem;

    /// <summary>
    /// Every item button uses this one background sprite path.
    /// </summary>
    private string _buttonBackgroundPath = "GUI_IconButton_Blue";

    public void InitItemButton(IInteractiveObject interactiveObject, UiInteractionPanel controller, bool isMainButton, int itemId, BuildingComponentDataBase component = null)
    {
        _itemId = itemId;
        _isMainButton = isMainButton;
        _controller = controller;
        InteractiveObject = interactiveObject;

        // All three states use the same item icon, so the icon does not change on hover or press.
        InteractiveButtonIconPaths paths = new InteractiveButtonIconPaths()
        {
            IconDefaultPath = StaticTagFinder.ItemDatabase.GetIconPathForItem(_itemId),
            IconHighlightedPath = StaticTagFinder.ItemDatabase.GetIconPathForItem(_itemId),
            IconPressedPath = StaticTagFinder.ItemDatabase.GetIconPathForItem(_itemId),
            BackgroundPath = _buttonBackgroundPath
        };

        SetButtonSprites(paths);

        // The as-cast gives null for any other object type, and that result decides which click
        // handler is attached.
        _eatingPlaceObject = interactiveObject as EatingPlaceObject;

        // Clears earlier handlers so a re-initialised button never fires both SendToEat and
        // SendToWork.
        Button.onClick.RemoveAllListeners();

        if (_eatingPlaceObject != null)
        {
            Button.onClick.AddListener(SendToEat);
        }
        else
        {
            Button.onClick.AddListener(SendToWork);
        }
    }

    public override void SetButtonSprites(InteractiveButtonIconPaths iconPaths, Sprite disabledButtonSprite = null, Sprite disabledBackgroundSprite = null)
    {
        _iconDefaultSprite = StaticTagFinder.ItemDatabase.GetSpriteForPath(iconPaths.IconDefaultPath);

        _iconSpriteState = new SpriteState()
        {
            highlightedSprite = StaticTagFinder.ItemDatabase.GetSpriteForPath(iconPaths.IconHighlightedPath),
            pressedSprite = StaticTagFinder.ItemDatabase.GetSpriteForPath(iconPaths.IconPressedPath),
            disabledSprite = disabledButtonSprite == null ? StaticTagFinder.ItemDatabase.GetSpriteForPath(iconPaths.IconDefaultPath) : disabledButtonSprite
        };

        SetBackgroundSprites(iconPaths.BackgroundPath, disabledBackgroundSprite);

        RefreshSprites();
    }

    private void SendToEat()
    {
        // Passes the item Id to the eating place and plays a confirmation sound on success or the
        // can't-work sound on failure.
        var wasSent = _eatingPlaceObject.SendSelectedCharacterToWork(_itemId);
        
        if (wasSent)
        {
            StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[2]);
        }
        else
        {
            StaticTagFinder.AudioController.PlayCantWorkSound();
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        // Looked up again on every enter, so the tooltip follows the current inventory; the result
        // is kept for the check on exit.
        _refItem = StaticTagFinder.CommonInventory.Inventory.GetItemWithLowestTimeToRotWithId(_itemId);

        UiManager.Instance.UiItemToolTip.ShowItemTooltip(_refItem);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        Item item = UiManager.Instance.UiItemToolTip.Item;

        // Compares references so that a tooltip opened since by another element is not closed.
        if(item != null && item == _refItem)
        {
            UiManager.Instance.UiItemToolTip.HideItemTooltip();
        }

    }
}
