/*
 * Edits one workshop building entry: it shows the building's name, icons and build time, lists its
 * crafting cost items, and takes new items by drop or by double-click in its own editor inventory.
 * Every change to the cost list calls Init again, which destroys and recreates the cost labels and
 * drop field from WorkshopBuildingData. Ordering, removal, refresh and scroll positions are handed
 * to the owning edit tab.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
///     Ui label with in ui of panel to edit available crafting item
/// </summary>
public class UiWorkshopBuild : MonoBehaviour, IPointerClickHandler
{
    public Sprite DefaultBackground;
    public Sprite SelectedBackground;
    public WorkshopBuildingData WorkshopBuildingData { get; private set; }

    public event Action<UiWorkshopBuild> OnSingleLeftClick;
    public Button MoveUpButton;
    public Button MoveDownButton;

    public TextMeshProUGUI BuildingName;
    public Image BuildingIcon;
    public Image WorkstationIcon;

    public Transform BuildingCostHolder;
    public TMP_InputField ProductionTimeInputField;

    public UiCraftingItem UiCraftingItemPrefab;
    public UiCraftingItemDropField UiCraftingItemDropFieldPrefab;
    public UiBuildingDropField UiBuildingDropFieldPrefab;

    UiCraftingItemDropField _uiItemDropField;

    List<UiCraftingItem> _uiCraftingItems = new List<UiCraftingItem>();

    UiWorkshopEditTab _controller;

    const float _MIN_BUILD_T = 1;
    const float _MAX_BUILD_T = 100;

    private Image _backgroundImage;
    private EditorInventory _workshopInventory;


    public void Init(WorkshopBuildingData workshopBuildingData, UiWorkshopEditTab controller)
    {
        _controller = controller;

        WorkshopBuildingData = workshopBuildingData;

        // A building with the same Id must exist in the mod data, or reading its Name fails
        // because Find returns null.
        BuildingBaseData buildingBaseData = EditorSTF.ModData.BuildingsData.Find(x => x.Id == WorkshopBuildingData.Id);

        BuildingName.text = LanguageManager.Translate(buildingBaseData.Name);
        BuildingIcon.sprite = StaticTagFinder.IODatabase.GetModelIconForPath(buildingBaseData.ModelPath);

        ProductionTimeInputField.text = WorkshopBuildingData.BuildTime.ToString();
        WorkstationIcon.sprite = StaticTagFinder.IODatabase.GetIconForPath(WorkshopBuildingData.IconDefaultPath, false);

        InitCraftingItems();
        InitEditorInventory();
        _controller.TryToRestoreWorkshopScrollBarPositions();
    }

    void InitCraftingItems()
    {
        ClearItems();

        for (int i = 0; i < WorkshopBuildingData.Cost.Count; i++)
        {
            ItemInfo itemData = WorkshopBuildingData.Cost[i];
            var label = Instantiate(UiCraftingItemPrefab, BuildingCostHolder);
            label.Init(itemData, this);
            _uiCraftingItems.Add(label);
        }

        // The drop field is instantiated after the cost labels so it comes last under
        // BuildingCostHolder.
        _uiItemDropField = Instantiate(UiCraftingItemDropFieldPrefab, BuildingCostHolder);
        _uiItemDropField.Init(this);
    }

    public void MoveUpButtonClick()
    {
        _controller.MoveUpItem(WorkshopBuildingData);
    }

    public void MoveDownButtonClick()
    {
        _controller.MoveDownItem(WorkshopBuildingData);
    }


    private void InitEditorInventory()
    {
        // Created and subscribed only once, so repeated Init calls do not attach the double-click
        // handler again and add each item twice.
        if (_workshopInventory == null)
        {
            _workshopInventory = new EditorInventory(true);
            _workshopInventory.OnDoubleClickReceived += HandleDoubleClickReceived;
        }

        SetThisInventoryAsActive();
    }

    void HandleDoubleClickReceived(Item item)
    {
        // A double-clicked item joins the cost at its full stack size; List.Add does not check for
        // an existing entry, so the same Id can appear more than once.
        ItemInfo itemData = new ItemInfo() { Amount = item.MaxStack, Id = item.Id };
        WorkshopBuildingData.Cost.Add(itemData);
        Init(WorkshopBuildingData, _controller);
    }

    void OnDisable()
    {
        EditorInventory.ResetActiveInventory();
    }

    public void SetThisInventoryAsActive()
    {
        EditorInventory.SetActiveInventory(_workshopInventory);
    }

    void ClearItems()
    {
        for (int i = 0; i < _uiCraftingItems.Count; i++)
        {
            Destroy(_uiCraftingItems[i].gameObject);
        }
        _uiCraftingItems.Clear();

        // The field is nulled after Destroy because Unity destroys the object only at frame end,
        // and the next check must already see it gone.
        if (_uiItemDropField != null)
        {
            Destroy(_uiItemDropField.gameObject);
            _uiItemDropField = null;
        }
    }

    public void RemoveItem(ItemInfo itemData)
    {
        // List.Remove drops only the first matching entry and does nothing if none matches.
        WorkshopBuildingData.Cost.Remove(itemData);

        Init(WorkshopBuildingData, _controller);
    }

    public void AddItem(Item draggedItem)
    {
        ItemInfo itemData = new ItemInfo() {Amount = draggedItem.MaxStack, Id = draggedItem.Id};
        WorkshopBuildingData.Cost.Add(itemData);

        Init(WorkshopBuildingData, _controller);
    }

    public void RemoveThisBuilding()
    {
        _controller.RemoveBuilding(WorkshopBuildingData);
    }

    public void UpdateBuildTime(string input)
    {
        float value;
        // Invalid input leaves BuildTime unchanged; parsed values are clamped, so "250" becomes
        // 100 and "0.5" becomes 1. The field is always rewritten from the stored value, undoing
        // rejected or clamped text.
        if (input.TryFloatParse(out value))
        {
            if (value < _MIN_BUILD_T)
            {
                value = _MIN_BUILD_T;
            }

            if (value > _MAX_BUILD_T)
            {
                value = _MAX_BUILD_T;
            }

            WorkshopBuildingData.BuildTime = value;
        }

        ProductionTimeInputField.text = WorkshopBuildingData.BuildTime.ToString();
    }

    public void ChangeIconClick()
    {
        EditorSTF.UiEditorManager.UiInteractionIconSelectWindow.OpenWindow(OnIconSelected);
    }

    private void OnIconSelected(string path)
    {
        WorkshopBuildingData.IconDefaultPath = path;
        // The highlighted and pressed icon paths are derived from the chosen default path so all
        // three stay matched.
        WorkshopBuildingData.IconHighlightedPath = StaticTagFinder.IODatabase.GetHighlightedIconPath(path);
        WorkshopBuildingData.IconPressedPath = StaticTagFinder.IODatabase.GetPressedIconPath(path);
        _controller.Refresh();
    }

    private void Awake()
    {
        // Cached here; SetBackgroundImageAsSelected relies on it, so it must not run before Awake.
        _backgroundImage = this.GetComponent<Image>();
    }

    public void SetBackgroundImageAsSelected(bool state)
    {
        _backgroundImage.sprite = state ? SelectedBackground : DefaultBackground;
    }

    public void SelectInputField()
    {
        // Static flag shared with EditorHotkeysController; Select and Deselect must be paired or
        // the flag stays set.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only left clicks raise OnSingleLeftClick; the null check skips raising it when nothing
        // is subscribed.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (OnSingleLeftClick != null)
                OnSingleLeftClick(this);
        }
    }
}
