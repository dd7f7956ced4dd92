/*
 * Runs a small amount-picking window for item actions: splitting a stack, dropping items, and
 * moving part of a stack into another inventory or into the common inventory. Each Init method
 * marks the item as in use, keeps it in _itemDragged, sets the slider range and the texts, and
 * binds AcceptButton to the matching action. That action reads the slider value, applies it,
 * clears the in-use flag and closes the window. Opening and closing both refresh the item's
 * inventory, and closing clears the in-use flag again.
 */
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiWindowItemManage : UiBaseWindow
{
    public GameObject SliderHolder;
    public TextMeshProUGUI InfoText;
    public TextMeshProUGUI AmountText;
    public Slider Slider;
    public Button AcceptButton;
    public TextMeshProUGUI AcceptButtonText;

    private Item _itemDragged;

    public void InitSplitWindow( Item item )
    {
        // IsInUse stays set while the window is open; each action and CloseThisWindow reset it.
        item.IsInUse = true;
        _itemDragged = item;

        // A stack of 2 splits only one way, so the slider is fixed at 1 and disabled. Otherwise it
        // ranges over 1..Amount-1 and starts near half; for example, Amount 7 gives 1..6 starting
        // at (7+1)/2 = 4.
        if( item.Amount == 2 )
        {
            Slider.minValue = 0;
            Slider.maxValue = 1;
            Slider.value = 1;
            Slider.interactable = false;
        }
        else
        {
            Slider.minValue = 1;
            Slider.maxValue = item.Amount - 1;
            Slider.value = ( item.Amount + 1 ) / 2;
            Slider.interactable = true;
        }

        SetSplitText();
        ShowSlider();
        // The listeners are cleared first because every Init method reuses the same button;
        // otherwise earlier actions would also fire.
        AcceptButton.onClick.RemoveAllListeners();
        // item.InInventory is read when the button is clicked, not when the window opens.
        AcceptButton.onClick.AddListener( () => Split( item.InInventory ) );

        OpenWindow();
    }

    public override bool OnEnterPressed()
    {
        // Pressing Enter acts like clicking Accept, or plays the error sound when the button is
        // disabled; the method always returns true.
        if (AcceptButton.interactable)
        {
            AcceptButton.onClick.Invoke();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }
        return true;
    }
    
    private void SetSplitText()
    {
        string text = LanguageManager.Translate("GuiItemContextMenuSplitItemName");
        AcceptButtonText.text = LanguageManager.Translate("GuiItemContextMenuSplit");
        // The "#" in the translated template is replaced by the translated item name.
        text = text.Replace("#", LanguageManager.Translate( _itemDragged.Name ));
        InfoText.text = text;
    }

    public void InitDropWindow( Item item )
    {
        item.IsInUse = true;
        _itemDragged = item;

        Slider.minValue = 1;
        // A drop ranges over 1..Amount and starts at the full stack.
        Slider.maxValue = item.Amount;
        Slider.value = item.Amount;
        string text = LanguageManager.Translate("GuiItemContextMenuDropItemName");
        AcceptButtonText.text = LanguageManager.Translate("GuiItemContextMenuDrop");
        text = text.Replace("#", LanguageManager.Translate( _itemDragged.Name ));
        InfoText.text = text;
        AcceptButton.onClick.RemoveAllListeners();
        AcceptButton.onClick.AddListener( () => Drop() );

        // The slider appears only for stackable items with more than one unit; otherwise the
        // hidden slider keeps its preset value of Amount.
        if( item.IsStackable && item.Amount > 1 )
        {
            ShowSlider();
        }
        else
        {
            HideSlider();
        }

        OpenWindow();
    }

    public void InitForInventory(Item item, Inventory targetInventory, int targetSlot)
    {
        item.IsInUse = true;
        _itemDragged = item;

        Slider.minValue = 1;
        int sliderMaxValue = item.Amount;
        // The amount moved is capped at MaxStack. For example, Amount 150 with MaxStack 100 gives
        // a range of 1..100 starting at 100.
        if (item.Amount > item.MaxStack)
        {
            sliderMaxValue = item.MaxStack;
        }
        Slider.maxValue = sliderMaxValue;
        Slider.value = sliderMaxValue;

        SetSplitText();
        AcceptButton.onClick.RemoveAllListeners();
        AcceptButton.onClick.AddListener(() => MoveItemFromInventory(item, targetInventory, targetSlot));

        if (item.IsStackable && item.Amount > 1)
        {
            ShowSlider();
        }
        else
        {
            HideSlider();
        }

        OpenWindow();
    }

    public void InitForCommonInventory(Item item, Inventory targetInventory, int targetSlot)
    {
        item.IsInUse = true;
        _itemDragged = item;

        Slider.minValue = 1;
        int sliderMaxValue = item.Amount;
        if (item.Amount > item.MaxStack)
        {
            sliderMaxValue = item.MaxStack;
        }
        Slider.maxValue = sliderMaxValue;
        Slider.value = sliderMaxValue;

        SetSplitText();
        AcceptButton.onClick.RemoveAllListeners();
        AcceptButton.onClick.AddListener(() => MoveItemFromCommonInventory(item, targetInventory, targetSlot));

        if (item.IsStackable && item.Amount > 1)
        {
            ShowSlider();
        }
        else
        {
            HideSlider();
        }
    }


    public override void CloseWindow( Character character = null, bool selectPreviousCharacter = true )
    {
        base.CloseWindow( character, selectPreviousCharacter );
    }

    private void Split( Inventory targetInventory )
    {
        _itemDragged.IsInUse = false;

        // Splits only within the item's own inventory or when no target is given; any other target
        // just closes the window.
        if( targetInventory == null || targetInventory == _itemDragged.InInventory )
        {
            // For a stack of 2 the split size is always 1, whatever the slider shows.
            if( _itemDragged.Amount == 2 )
            {
                _itemDragged.InInventory.SplitItem( _itemDragged, 1 );
            }
            else
            {
                _itemDragged.InInventory.SplitItem( _itemDragged, (int) Slider.value );
            }
            _itemDragged.InInventory.Refresh();
            _itemDragged.InInventory.OnAmountChanged( _itemDragged );
        }

        CloseWindow( null );
    }

    private void MoveItemFromInventory(Item item, Inventory targetInventory, int targetSlot)
    {
        Inventory itemSourceInventory = item.InInventory;
        _itemDragged.IsInUse = false;

        // A new Item built from the source carries the chosen amount to the target. The source is
        // then reduced by the same slider value and removed from its inventory's list once it
        // reaches zero or less.
        Item itemToMove = new Item(item);
        itemToMove.Amount = (int)Slider.value;

        int freeSpace = targetInventory.GetFreePlaceAmountForItem(item);

        StaticTagFinder.InventoryManager.TryMoveItem(itemToMove, targetInventory, targetSlot, true, true);

        item.Amount -= (int)Slider.value;
        if (item.Amount <= 0)
        {
            item.InInventory.Items.Remove(item);
        }
        else
        {
            item.InInventory.InventorySlots[item.Slot].InitAmountAnimation();
        }


        // Both inventories are refreshed and notified so their views and listeners see the new
        // amounts.
        itemSourceInventory.Refresh();
        itemSourceInventory.CallOnInventoryStateChanged();
        targetInventory.Refresh();
        targetInventory.CallOnInventoryStateChanged();


        CloseWindow(null);
    }

    private void MoveItemFromCommonInventory(Item item, Inventory targetInventory, int targetSlot)
    {
        _itemDragged.IsInUse = false;

        Item itemToMove = new Item(item)
        {
            Amount = (int) Slider.value
        };

        int freeSpace = targetInventory.GetFreePlaceAmountForItem(item);

        StaticTagFinder.InventoryManager.TryMoveItem(itemToMove, targetInventory, targetSlot, true, true);

        item.Amount -= (int)Slider.value;
        if (item.Amount <= 0)
        {
           item.InInventory.Items.Remove(item);
        }

        // The common-inventory window is redrawn directly, with no refresh of the source inventory
        // as in MoveItemFromInventory.
        StaticTagFinder.WindowsManager.UiWindowCommonInventory.RefreshWindow(item);

        StaticTagFinder.CommonInventory.Inventory.CallOnInventoryStateChanged();

        CloseWindow(null);
    }

    public void Cancel()
    {
        CloseWindow( null );
    }

    public void ShowAmount( int amount )
    {
        AmountText.text = Slider.value.ToString();
    }

    private void Drop()
    {
        _itemDragged.IsInUse = false;
        Inventory sourceInventory = _itemDragged.InInventory;

        int amount = (int) Slider.value;
        // Computed before ForceDropItem changes the item; when the whole stack is dropped, no
        // amount change is sent afterwards.
        bool removeItem = amount >= _itemDragged.Amount;
        StaticTagFinder.InventoryManager.ForceDropItem( _itemDragged, amount, true );
        // A selected character doing demolishing work stops when its backpack no longer holds any
        // item with the demolish component.
        BreakWorkOnDemolishing();

        CloseWindow( null );
        if( !removeItem )
        {
            sourceInventory.OnAmountChanged( _itemDragged );
        }
    }

    private void BreakWorkOnDemolishing()
    {
        Character character = StaticTagFinder.UnitsManager.SelectedCharacter;
        if( character != null && character.Action.WorkType == WorkType.Demolishing && !character.Equipment.Backpack.HaveAnyItemWithComponent( ItemComponentType.Demolish ) )
        { 
            character.Action.BreakWork();
        }
    }

    private void HideSlider()
    {
        SliderHolder.gameObject.SetActive( false );
    }

    private void ShowSlider()
    {
        SliderHolder.gameObject.SetActive( true );
    }

    protected override void CloseThisWindow( Character character )
    {
        // Refreshes the item's inventory and clears IsInUse, also when the window is cancelled
        // without an action.
        _itemDragged.InInventory.Refresh();

        _itemDragged.IsInUse = false;

        WantToBeActive = false;
        ChangeActivity();
    }

    protected override void OpenThisWindow( Character Character )
    {
        // The item's inventory is refreshed on opening as well, after IsInUse was set by the Init
        // method.
        _itemDragged.InInventory.Refresh();

        WantToBeActive = true;
        ChangeActivity();
    }

    protected override void RefreshThisWindow()
    {
    }

    protected override void PlaySoundOnClose()
    {
    }
}
