/*
 * An editor window for one item's base data: its icon, name, description, four numeric fields and
 * list of components. OpenWindow stores the selected data, then sets up the component toggles,
 * rebuilds the component rows and binds the value fields. Each value editor is created on first
 * use and rebound to the new data later; every edit calls UpdateModelData, which sends the
 * selected data to the item database. The first component in the list is treated as the main one,
 * and SetComponentAsMain changes it by reordering the list.
 */
using System.Collections.Generic;
using Elvivia.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UiEditorItemPropertiesWindow : MonoBehaviour
{
    public bool IsOpen => gameObject.activeSelf;

    public GameObject DefaulItemsPanel;

    public Image Icon;

    public Transform NameInputHolder;
    public Transform DescriptionInputHolder;
    public Transform InputFieldEditorItemsHolder;

    public UiAvailableComponentToggle UiComponentTogglePrefab;
    public UiSingleComponent UiSingleComponentPrefab;
    public Transform ComponentsHolder;
    public Transform NewComponentsHolder;

    /// <summary>
    /// Rows currently on screen; RefreshComponents destroys and clears them before building new
    /// ones.
    /// </summary>
    public List<UiSingleComponent> _uiSingleComponents;

    public const int MAX_POSSIBLE_VALUE = 999;

    private UiValueEditorEdit _uiItemName;
    private UiValueEditorEdit _uiItemDescription;
    private UiValueEditorEdit _uiMaxStack;
    private UiValueEditorEdit _uiOrderPriority;
    private UiValueEditorEdit _uiBuyValue;
    private UiValueEditorEdit _uiSellValue;

    private ItemPropertiesBaseData _selectedItemData;

    private bool _togglesInitialized;
    private List<UiAvailableComponentToggle> _uiNewComponentToggles = new List<UiAvailableComponentToggle>();

    /// <summary>
    /// Evaluated on each access, so it always reads the current StaticTagFinder.ItemDatabase.
    /// </summary>
    private ItemDatabase _itemDb => StaticTagFinder.ItemDatabase;

    private void Start()
    {
        InitInputFields();
    }

    private void InitInputFields()
    {
        // Each field is created once and rebound on later calls, which avoids duplicate editors
        // under the holders; before any item is selected it binds to a fresh empty
        // ItemPropertiesBaseData.
        if (_uiItemName == null)
        {
            _uiItemName = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(
                _selectedItemData == null ? new ItemPropertiesBaseData() : _selectedItemData, "Name", NameInputHolder,
                UpdateModelData, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(
                _selectedItemData == null ? new ItemPropertiesBaseData() : _selectedItemData, "Name", _uiItemName);
        }

        if (_uiItemDescription == null)
        {
            _uiItemDescription = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(
                _selectedItemData == null ? new ItemPropertiesBaseData() : _selectedItemData, "Description",
                DescriptionInputHolder,
                UpdateModelData, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(
                _selectedItemData == null ? new ItemPropertiesBaseData() : _selectedItemData, "Description",
                _uiItemDescription);
        }
    }

    private void UpdateModelData()
    {
        // Passed as the change callback to every generated field.
        _itemDb.UpdateModelData(_selectedItemData);
    }

    public void UpdateSelectedItemModelData()
    {
        _itemDb.UpdateModelData(_selectedItemData);
    }

    public void OpenWindow(ItemPropertiesBaseData itemData)
    {
        DefaulItemsPanel.SetActive(true);
        // Closes the amount popup so it cannot act while another item is shown.
        EditorSTF.UiEditorManager.UiItemManage.Hide();

        // Must be set before the toggles and rows are built, because both read _selectedItemData.
        _selectedItemData = itemData;
        Icon.sprite = _itemDb.GetSpriteForItem(itemData.Id);

        InitNewComponentsToggles();
        RefreshComponents();

        SetInputFields();
    }

    public void RefreshComponents()
    {
        for (var i = 0; i < _uiSingleComponents.Count; i++)
        {
            Destroy(_uiSingleComponents[i].gameObject);
        }

        _uiSingleComponents.Clear();

        InitComponents();
    }

    private void InitNewComponentsToggles()
    {
        if (!_togglesInitialized)
        {
            // Every ItemComponentType except None gets one toggle; the toggles are created only
            // once, and the loop below rebinds them to each newly opened item.
            List<ItemComponentType> allComponentTypes = ((ItemComponentType[])System.Enum.GetValues(typeof(ItemComponentType))).ToList();

            allComponentTypes.Remove(ItemComponentType.None);

            for (var i = 0; i < allComponentTypes.Count; i++)
            {
                UiAvailableComponentToggle uiToggle = Instantiate(UiComponentTogglePrefab, NewComponentsHolder);

                uiToggle.Init(allComponentTypes[i], _selectedItemData);
                // The initial state shows whether the first opened item already has this
                // component.
                uiToggle.SetAction(uiToggle.AddOrRemoveComponent, allComponentTypes[i].ToString(),
                    _selectedItemData.HasComponent(allComponentTypes[i]));

                _uiNewComponentToggles.Add(uiToggle);
            }

            _togglesInitialized = true;
        }

        for (var i = 0; i < _uiNewComponentToggles.Count; i++)
        {
            UiAvailableComponentToggle toggle = _uiNewComponentToggles[i];

            toggle.SetItemData(_selectedItemData);
            toggle.SetToggle(_selectedItemData.HasComponent(toggle.GetItemComponentType));
        }
    }

    private void InitComponents()
    {
        for (var i = 0; i < _selectedItemData.Components.Count; i++)
        {
            UiSingleComponent component = Instantiate(UiSingleComponentPrefab, ComponentsHolder);
            // Only the row at index 0 is flagged as main.
            component.Init(this, _selectedItemData.Components[i], i == 0);
            _uiSingleComponents.Add(component);
        }
    }

    /// <summary>
    /// Moves the first component of the given type to the front and keeps the order of the others,
    /// e.g. [A, B, C] with C gives [C, A, B]; if the type is absent, only the order is copied. The
    /// category is then recomputed and the rows rebuilt.
    /// </summary>
    public void SetComponentAsMain(ItemComponentType type)
    {
        List<ItemComponentBase> newList = new List<ItemComponentBase>();

        for (var i = 0; i < _selectedItemData.Components.Count; i++)
        {
            var item = _selectedItemData.Components[i];
            if (item.ComponentType == type)
            {
                newList.Add(item);
                // Removing during the loop is fine because break leaves it at once.
                _selectedItemData.Components.RemoveAt(i);
                break;
            }
        }

        for (var i = 0; i < _selectedItemData.Components.Count; i++)
        {
            newList.Add(_selectedItemData.Components[i]);
        }

        _selectedItemData.Components = newList;
        _selectedItemData.SetCategory();
        RefreshComponents();
    }

    public void SetCategoryForSelectedItem()
    {
        _selectedItemData.SetCategory();
    }

    public void ChangeIconClick()
    {
        EditorSTF.EditorItemsController.TryChangeIcon();
    }

    public void CreateNewItemClick()
    {
        EditorSTF.EditorItemsController.TryToAddNewItem();
    }

    public void DeleteItemClick()
    {
        // Asks for confirmation first; after a successful delete it opens
        // ModData.ItemPropertiesData[0], so at least one item must remain or that index throws.
        StaticTagFinder.UiWindowDecision.Init(() =>
                {
                    if (EditorSTF.EditorItemsController.TryDeleteItem(_selectedItemData))
                    {
                        EditorSTF.EditorItemsController.TryToEdit(EditorSTF.ModData.ItemPropertiesData[0].Id);
                    }
                    else
                    {
                        Debug.LogWarning("Can't delete item: " + _selectedItemData.Id);
                    }
                },
                "Are you sure you want to delete this item? (It cannot be undone)",
                null, null, true, false, false);
    }

    private void SetInputFields()
    {
        // Name and Description come first, then the four numeric fields follow the same
        // create-or-rebind pattern.
        InitInputFields();

        if (_uiMaxStack == null)
        {
            _uiMaxStack = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(
                _selectedItemData, "MaxStack", InputFieldEditorItemsHolder,
                UpdateModelData, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_selectedItemData, "MaxStack",
                _uiMaxStack);
        }

        if (_uiOrderPriority == null)
        {
            _uiOrderPriority = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(
                _selectedItemData, "OrderPriority", InputFieldEditorItemsHolder,
                UpdateModelData, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_selectedItemData,
                "OrderPriority", _uiOrderPriority);
        }

        if (_uiBuyValue == null)
        {
            _uiBuyValue = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(
                _selectedItemData, "BuyValue", InputFieldEditorItemsHolder,
                UpdateModelData, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_selectedItemData, "BuyValue",
                _uiBuyValue);
        }

        if (_uiSellValue == null)
        {
            _uiSellValue = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(
                _selectedItemData, "SellValue", InputFieldEditorItemsHolder,
                UpdateModelData, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_selectedItemData, "SellValue",
                _uiSellValue);
        }
    }

    public void CloseWindow()
    {
        gameObject.SetActive(false);
    }

    public void SelectInputField()
    {
        // Tells the hotkey controller that an input field has focus.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
