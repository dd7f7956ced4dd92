/*
 * Runs the window for a water source: it shows the source's inventory, offers a take-all action
 * and closes itself once the source runs empty. Init hooks a slot filter on the game-mode
 * inventory and the source's inventory events before opening, and CloseThisWindow removes them.
 * While the window is open, that inventory's slots reject items with the water id.
 */
using UnityEngine;
using UnityEngine.UI;
using Elvivia.Windows;
using TMPro;

public class UiWindowWaterSource : UiInventoryWindow
{
    public Button TakeAllButton;
    public TextMeshProUGUI TakeAllButtonText;

    public TextMeshProUGUI DescriptionText;

    private WaterObject _waterObject;
    private WaterComponentData _waterComopnentData;

    private Inventory _currentInventory;

    private void Start()
    {
        TakeAllButtonText.text = LanguageManager.Translate("GuiTakeAll");
    }

    public override bool OnEnterPressed()
    {
        if (TakeAllButton.interactable)
        {
            TakeAll();
        }
        else
        {
			StaticTagFinder.AudioController.PlayErrorSound();
		}

        return true;
    }

    /// <summary>
    /// Wires the filter, the description and the inventory, sets the take-all state and opens the
    /// window; the empty-check handler is subscribed last, after OpenWindow.
    /// </summary>
    public void Init(WaterObject waterObject, UiInteractionPanel uiPanel, Character character, string objectName)
    {
        _waterComopnentData = (WaterComponentData) waterObject.ComponentData;
        _waterObject = waterObject;

        InitItems();

        if (_waterComopnentData.BuildingDescription != null)
        {
            DescriptionText.text = LanguageManager.Translate(_waterComopnentData.BuildingDescription);
        }

        _waterObject.Inventory.ActiveInventory = true;

        Init(waterObject.Inventory, waterObject);

        InitInteractionButtons(waterObject, uiPanel, BuildingType.Water);

        Header.text = objectName;

        RefreshTakeAllButton(_inventory);
        OpenWindow(character);

        _waterObject.Inventory.OnInventoryStateChanged += CloseWhenEmpty;
    }

    private void InitItems()
    {
        _currentInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        _currentInventory.SlotCondition += CanUseItem;
    }

    /// <summary>
    /// Slot condition that rejects items whose Id is the special water id.
    /// </summary>
    private bool CanUseItem(Item item)
    {
        return item.Id != SpecialItemsIds.Water;
    }

    /// <summary>
    /// Reverses the hooks from Init and OpenThisWindow. The character's work is broken only if it
    /// still targets this water object, and the object's interaction button is refreshed at the
    /// end.
    /// </summary>
    protected override void CloseThisWindow(Character character)
    {
        _currentInventory.SlotCondition -= CanUseItem;
        _inventory.OnInventoryStateChanged -= RefreshTakeAllButton;
        WantToBeActive = false;

        ChangeActivity();
        
        if (character != null && character.Action.TargetInteractive == _waterObject)
        {
            character.Action.BreakWork();
        }

        _waterObject.Inventory.ActiveInventory = false;
        _waterObject.Inventory.OnInventoryStateChanged -= CloseWhenEmpty;
        _waterObject.RefreshInteractionButton();
    }

    /// <summary>
    /// Closes the window as soon as the source inventory holds no items.
    /// </summary>
    protected void CloseWhenEmpty(Inventory inventory)
    {
        if (inventory.Items.Count == 0 && _waterObject != null)
        {
            dgo.Action.BreakWork();
            CloseWindow(dgo);
        }
    }

    protected override void OpenThisWindow(Character Character)
    {
        StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.WaterCollector);
        _inventory.OnInventoryStateChanged += RefreshTakeAllButton;
        WantToBeActive = true;

        ChangeActivity();
    }

    /// <summary>
    /// Take all is interactable only while the inventory holds items.
    /// </summary>
    private void RefreshTakeAllButton(Inventory inv)
    {
        TakeAllButton.interactable = inv.Items.Count > 0;
    }
}
