/*
 * Shows a passive crafting job in progress and lets the player stop it. Init stores the crafting
 * object and recipe, rebuilds one slot per recipe output, then fills the header, the progress bar
 * and a one-line summary of the outputs. OpenThisWindow keeps the character it receives in dgo,
 * and the close and stop buttons reuse that character. Closing always breaks that character's
 * work, and stopping also hands the character's action to the crafting object.
 */
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiWindowBreakPassiveCrafting : UiBaseWindow
{
    public Transform OutputItemsHolder;
    public Image FillAmount;
    public InventorySlot UiBreakPassiveCraftingSlotPrefab;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI InfoText;
    public TextMeshProUGUI StopButtonText;
    public Button StopButton;

    private PassiveCraftingObject _passiveCraftingObject;
    private RecipeData _actualRecipe;
    private readonly System.Collections.Generic.List<Item> _items = new System.Collections.Generic.List<Item>();
    private readonly System.Collections.Generic.List<InventorySlot> _inventorySlots = new System.Collections.Generic.List<InventorySlot>();

    private void Start()
    {
        StopButtonText.text = LanguageManager.Translate("GuiPassiveCraftingStop");
    }

    /// <summary>
    /// Enter clicks the stop button when it is interactable and plays the error sound otherwise;
    /// true is returned in both cases.
    /// </summary>
    public override bool OnEnterPressed()
    {
        if (StopButton.interactable)
        {
            StopButton.onClick.Invoke();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }

        return true;
    }


    public void Init(PassiveCraftingObject passiveCraftingObj, RecipeData actualRecipe, string buildingName)
    {
        _actualRecipe = actualRecipe;
        _passiveCraftingObject = passiveCraftingObj;
        InitItems();
        HeaderText.text = buildingName;
        // Progress is copied only once here, and RefreshThisWindow is empty, so the bar does not
        // move while the window stays open.
        FillAmount.fillAmount = _passiveCraftingObject.Progress;

        InfoText.text = string.Empty;
        // The summary is built from the items InitItems just created. For example, outputs A×4 and
        // B×10 give "<InProgress>: A (4) + B(10)" with translated names, and a recipe with no
        // outputs leaves the text empty.
        if (_items.Count > 0)
        {
            InfoText.text = string.Format("{0}: {1} ({2})", LanguageManager.Translate("GuiInProgress"), LanguageManager.Translate(_items[0].Name), _items[0].Amount);
        }

        if (_items.Count > 1)
        {
            for (int i = 1; i < _items.Count; i++)
            {
                InfoText.text = string.Format("{0} + {1}({2})", InfoText.text, LanguageManager.Translate(_items[i].Name), _items[i].Amount);
            }
        }
    }

    private void InitItems()
    {
        _items.Clear();

        // first show output to make player aware of what is coming out 
        for (int i = 0; i < _actualRecipe.Output.Count; i++)
        {
            Item item = StaticTagFinder.ItemDatabase.SpawnItemOfID(_actualRecipe.Output[i].Id, _actualRecipe.Output[i].Amount);
            _items.Add(item);
        }

        // Slots from an earlier Init are destroyed before new ones are made, so reopening the
        // window for another job does not stack slots.
        for (int i = 0; i < _inventorySlots.Count; i++)
        {
            Destroy(_inventorySlots[i].gameObject);
        }

        _inventorySlots.Clear();

        for (int i = 0; i < _items.Count; i++)
        {
            InventorySlot uiSlot = Instantiate(UiBreakPassiveCraftingSlotPrefab, OutputItemsHolder);
            _inventorySlots.Add(uiSlot);
            uiSlot.SetAndShowItem(_items[i], false);
        }
    }

    protected override void CloseThisWindow(Character character)
    {
        character.Action.BreakWork();
        gameObject.SetActive(false);
    }


    protected override void OpenThisWindow(Character character)
    {
        gameObject.SetActive(true);
        dgo = character;
    }

    protected override void RefreshThisWindow()
    {
    }

    public void CloseWindowClick()
    {
        CloseWindow(dgo);
    }

    public void StopCraftingClick()
    {
        // we need to work around, because only close window is closing character action ( for now )
        CharacterAction action = dgo.Action;
        CloseWindow(dgo);
        _passiveCraftingObject.BreakPassiveCrafting(action);
    }
}
