/*
 * Drives the building component editor. It shows a Main tab for BuildingType.None, one tab button
 * per component of the building and an add button, alongside the matching edit tab. Every
 * selection goes through SelectComponent, which stores the selected type, opens that type's tab
 * and closes the rest, rebuilds all tab buttons, and refreshes the preview button and the disabled
 * toggle. The selected component is not cached; it is looked up by type on every read. Rebuilding
 * the buttons also recounts the rows of the button grid and resizes six scroll areas by a fixed
 * step whenever the row count crosses two.
 */
using System.Collections.Generic;
using static EditorSTF;
using UnityEngine;
using UnityEngine.UI;

public class UiBuildingComponentEditWindow : MonoBehaviour
{
    /// <summary>
    /// The add button is hidden once the building has 11 components.
    /// </summary>
    private byte _maxComponentCount = 11;
    /// <summary>
    /// This is the row count from the last layout and starts at 1. It is compared on each rebuild
    /// to detect a crossing.
    /// </summary>
    private byte _lastButtonRowsCount = 1;
    private byte _rowsToTriggerAction = 2;
    private byte _columnsConstraintCount = 3;

    /// <summary>
    /// Pixel step added to or taken from each of the six scroll rects per crossing.
    /// </summary>
    private float _expandShrinkPxValue = 43;

    private List<UiBuildingComponentTabButton> _uiTabButtons = new List<UiBuildingComponentTabButton>();

    public UiInteractionButton UiInteractionButtonPrefab;
    public Transform ButtonPreviewHolder;
    private UiInteractionButton _uiButtonPreview;

    public UiNewComponentContextMenu ContextMenuPrefab;
    private UiNewComponentContextMenu _uiContextMenu;

    public UiBuildingComponentTabButton UiButtonPrefab;
    public Transform BehindButtonsHolder;

    public Transform FrontButtonsHolder;

    //Scroll view expanding objects
    public RectTransform UiCraftingEditTabRect;
    public RectTransform UiCraftingComponentViewportRect;
    public RectTransform UiPassiveEditTabRect;
    public RectTransform UiPassiveComponentViewportRect;
    public RectTransform UiWorkshopEditTabRect;
    public RectTransform UiWorkshopComponentViewportRect;

    public Button UiAddBuildingComponentButtonPrefab;
    private Button _addBuildingComponentButton;

    private BuildingBaseData _buildingData;
    private BuildingType _selectedType;
    private BuildingComponentDataBase _selectedComponent
    {
        // The component is looked up on every access, so it always follows the current building
        // and selected type.
        get
        {
            _buildingData.HasComponent(_selectedType, out var componentData);
            return componentData;
        }
    }

    public UiEditTab[] ComponentTabs;

    public GameObject CommonOptionsPanel;

    public UiCharacterPropToggle IsDisabled;

    public void Init(BuildingBaseData buildingData)
    {
        // On a re-Init, the previously selected tab stays selected if the new building also has
        // that component type; otherwise Main is selected. The first Init always selects Main.
        if (_buildingData != null)
        {
            var previousType = _selectedType;
            Debug.Log($"previousType: {previousType}");
            if (buildingData.HasComponent(previousType))
            {
                _buildingData = buildingData;
                SelectComponent(previousType);
            }
            else
            {
                _buildingData = buildingData;
                SelectMain();
            }
        }
        else
        {
            _buildingData = buildingData;
            SelectMain();
        }
    }

    private void SelectMain()
    {
        SelectComponent(BuildingType.None);
    }

    private void SetIcons()
    {
        // Main shows no preview. The preview button is instantiated once and then reused.
        if (_selectedType != BuildingType.None)
        {
            if (_uiButtonPreview == null)
            {
                _uiButtonPreview = Instantiate(UiInteractionButtonPrefab, ButtonPreviewHolder);
            }

            _uiButtonPreview.InitComponentDataForButton(_selectedComponent);

            // Binds the disabled toggle to SetDisable and gives it the component's current flag.
            IsDisabled.SetAction(SetDisable, _selectedComponent.IsDisabled);
        }
    }

    private void SelectFirstComponent()
    {
        if (_buildingData.Components.Count == 0)
        {
            Debug.LogWarningFormat("Building: {0} doesn't have any component!", _buildingData.Name);
            ClearButtons();
        }
        else
        {
            SelectComponent(_buildingData.Components[0].BuildingType);
        }
    }

    private void GenerateButtons()
    {
        ClearButtons();
        // The Main button always comes first, followed by one button per component in list order.
        var firstButton = Instantiate(UiButtonPrefab, BehindButtonsHolder);
        firstButton.Init(BuildingType.None, this);
        firstButton.SetSelectedColor(_selectedType == BuildingType.None);
        _uiTabButtons.Add(firstButton);
        for (int i = 0; i < _buildingData.Components.Count; i++)
        {
            var type = _buildingData.Components[i].BuildingType;
            Debug.Log($"Init button: {type}");
            var button = Instantiate(UiButtonPrefab, BehindButtonsHolder);
            button.Init(type, this);
            button.SetSelectedColor(_selectedType == type);

            _uiTabButtons.Add(button);
        }

        // The add button is created once and kept out of _uiTabButtons, so ClearButtons does not
        // destroy it. It is moved to the end of the row on each rebuild.
        if (_addBuildingComponentButton == null)
        {
            _addBuildingComponentButton = Instantiate(UiAddBuildingComponentButtonPrefab, BehindButtonsHolder);
            _addBuildingComponentButton.onClick.AddListener(AddNewComponentClick);
        }

        _addBuildingComponentButton.transform.SetAsLastSibling();
        UpdateAddComponentButtonVisibility();

        CheckRowsCountChangedAndSetHeightScrolls();
    }

    private void UpdateAddComponentButtonVisibility()
    {
        if (_addBuildingComponentButton != null)
        {
            _addBuildingComponentButton.gameObject.SetActive(_buildingData.Components.Count < _maxComponentCount);
        }
    }

    private void CheckRowsCountChangedAndSetHeightScrolls()
    {
        // Buttons are Main plus the components plus the add button when it is visible. For
        // example, 5 components with the add button visible give 7 buttons, and with 3 columns
        // that is Ceil(7 / 3) = 3 rows. A float is used so the division is not integer division.
        float count = _buildingData.Components.Count + 1 + (_addBuildingComponentButton.IsActive() ? 1 : 0);

        int rows = (int)Mathf.Ceil(count / _columnsConstraintCount);

        if (rows != _lastButtonRowsCount)
        {
            if (rows > _lastButtonRowsCount)
            {
                // Growing past 2 rows shrinks the scroll areas and viewports; dropping back to 2
                // or fewer grows them again. Each crossing is one step of 43 px, so one call is made
                // per crossing no matter how many rows it spans.
                if (rows > _rowsToTriggerAction && _lastButtonRowsCount <= _rowsToTriggerAction)
                    ExpandOrShrinkScrollsAndViewports(false);
            }
            else
            {
                // Dropping back to two rows or fewer from above two undoes the earlier shrink by
                // one step.
                if (rows <= _rowsToTriggerAction && _lastButtonRowsCount > _rowsToTriggerAction)
                    ExpandOrShrinkScrollsAndViewports();
            }

            _lastButtonRowsCount = (byte)rows;
        }
    }

    /// <summary>
    /// Each of the six rects reads its current height and sets it 43 px higher when expanding or 43
    /// px lower when shrinking.
    /// </summary>
    private void ExpandOrShrinkScrollsAndViewports(bool expand = true)
    {
        var heightPx = UiCraftingEditTabRect.rect.height;
        UiCraftingEditTabRect.SetHeight(heightPx + (expand ? _expandShrinkPxValue : -_expandShrinkPxValue));
        heightPx = UiCraftingComponentViewportRect.rect.height;
        UiCraftingComponentViewportRect.SetHeight(heightPx + (expand ? _expandShrinkPxValue : -_expandShrinkPxValue));
        heightPx = UiPassiveEditTabRect.rect.height;
        UiPassiveEditTabRect.SetHeight(heightPx + (expand ? _expandShrinkPxValue : -_expandShrinkPxValue));
        heightPx = UiPassiveComponentViewportRect.rect.height;
        UiPassiveComponentViewportRect.SetHeight(heightPx + (expand ? _expandShrinkPxValue : -_expandShrinkPxValue));
        heightPx = UiWorkshopEditTabRect.rect.height;
        UiWorkshopEditTabRect.SetHeight(heightPx + (expand ? _expandShrinkPxValue : -_expandShrinkPxValue));
        heightPx = UiWorkshopComponentViewportRect.rect.height;
        UiWorkshopComponentViewportRect.SetHeight(heightPx + (expand ? _expandShrinkPxValue : -_expandShrinkPxValue));
    }

    public void DeleteComponent(BuildingType buildingType)
    {
        // The selected component's index is taken before the removal so a neighbour can be chosen
        // afterwards.
        var index = _buildingData.GetIndexOfComponent(_selectedType);

        _buildingData.RemoveComponent(buildingType);
        // If a different component was deleted, the same type is reselected only to rebuild the
        // buttons. If the selected component was deleted, the next selection is a neighbour. For
        // example, with 3 components, deleting the selected one at index 2 leaves a count of 2
        // equal to the index, so index 1 is selected. Deleting the one at index 1 selects
        // whichever component slid into index 1.
        if (_selectedType != buildingType)
            SelectComponent(_selectedType);
        else if (_buildingData.Components.Count == 0)
        {
            SelectComponent(BuildingType.None);
        }
        else if (_buildingData.Components.Count == index)
        {
            SelectComponent(_buildingData.Components[index - 1].BuildingType);
        }
        else
        {
            SelectComponent(_buildingData.Components[index].BuildingType);
        }
    }

    private void ClearButtons()
    {
        // Only the tab buttons are destroyed; the add button stays.
        for (int i = 0; i < _uiTabButtons.Count; i++)
        {
            Destroy(_uiTabButtons[i].gameObject);
        }

        _uiTabButtons.Clear();
    }

    public void AddNewComponentClick()
    {
        Debug.Log("AddNewComponentClick");
        // The context menu is created once and reinitialised with this building and window on
        // every click.
        if (_uiContextMenu == null)
        {
            _uiContextMenu = Instantiate(ContextMenuPrefab, FrontButtonsHolder);
        }

        _uiContextMenu.Init(_buildingData, this);
    }

    public void AddNewComponent(BuildingType type)
    {
        // The new component is selected right away, so its tab opens and the buttons are rebuilt
        // to include it.
        _buildingData.AddComponent(type);
        SelectComponent(type);
    }

    public void SelectComponent(BuildingType buildingType)
    {
        _selectedType = buildingType;
        OpenSelectedTab();
        GenerateButtons();
        SetIcons();
    }

    public void ChangeIconClick()
    {
        EditorSTF.UiEditorManager.UiInteractionIconSelectWindow.OpenWindow(this, _selectedComponent, _buildingData);
    }

    private void OpenSelectedTab()
    {
        for (int i = 0; i < ComponentTabs.Length; i++)
        {
            if (ComponentTabs[i].BuildingType == _selectedType)
            {
                ComponentTabs[i].Init(_buildingData);
            }
            else
            {
                ComponentTabs[i].CloseTab();
            }
        }

        // Common options are hidden for Main and for Repair.
        CommonOptionsPanel.SetActive(_selectedType != BuildingType.None && _selectedType != BuildingType.Repair);
    }

    private void SetDisable(bool isDisabled)
    {
        _selectedComponent.IsDisabled = isDisabled;
    }
}
