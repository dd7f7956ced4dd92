/*
 * Edits the item packs of one item tab at a time: the current tab picks a pack list from _data,
 * and one pack from that list is selected. The subcategory labels, category name field, icon
 * checkboxes, icon preview and item labels are built from the selected pack. Most handlers write
 * into the selected pack and call Refresh, which re-enters Init, rebuilds every panel, and passes
 * the tab to the editor's item palette. Checkboxes and the name field are created once and then
 * re-synced, while label lists are destroyed and re-created on each pass.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using static EditorSTF;
using TMPro;


public class UiBastionEditorTabBastionItems : UiBastionEditorTab
{
    public List<Button> UiTabButtons;
    public UiEditorSelectableElementBastionItemSubcategory UiSubcategoryLabelPrefab;
    public Transform AddNewSubcategoryButtonHolder;
    public TextMeshProUGUI SubcategoriesHeaderText;
    public Transform SubcategoriesHolder;
    /// <summary>
    /// Looked up through the bastion editor on each access; supplies the tab button colours.
    /// </summary>
    private UiBastionHeader _bastionHeader => EditorSTF._UiBastionEditor.UiBastionHeader;
    private BastionItemsTab _tab;
    private BastionItemPack _selectedPack;
    public Transform CategoryNameInputHolder;
    public GameObject MainPanel;

    public GameObject ChangeIconPanel;
    public Image PreviewIcon;

    private List<UiEditorSelectableElementBastionItemSubcategory> _uiSubcategoryLabels = new List<UiEditorSelectableElementBastionItemSubcategory>();
    private string _subcategoriesText = "subcategories";
    private UiValueEditorEdit _uiCategoryNameInputInfo;
    private string _categoryFieldName = "CategoryName";
    /// <summary>
    /// False until the first Init; that first pass only selects a pack and lets the resulting
    /// Refresh do the building.
    /// </summary>
    private bool _selectedPackForFirstTime;

    public UiCheckboxEditorEdit UiCheckboxEditorEditPrefab;
    public Transform CheckboxesHolder;
    private UiCheckboxEditorEdit _useIconCheckbox;
    private UiCheckboxEditorEdit _useValueAsIconCheckbox;
    private UiCheckboxEditorEdit _pickBestFromPackCheckbox;
    
    private string _iconPrefix = "GUI_Bastion_";
    private string _defaultSuffix = "_Default";
    private string _goodSuffix = "_Good";
    private string _badSuffix = "_Bad";
    public Transform AddNewButtonHolder;
    public UiBastionEditorItemLabel UiBastionEditorItemLabelPrefab;
    public UiBastionEditorItemLabel UiBastionEditorItemLabelVictuallingPrefab;
    public Transform ItemLabelsHolder;
    private List<UiBastionEditorItemLabel> _uiItemLabels = new List<UiBastionEditorItemLabel>();

    /// <summary>
    /// Missing icon paths on the selected pack are filled in before the icon panel or picker reads
    /// them. The first call only selects the first pack; the Refresh from that selection re-enters
    /// Init and builds the tab.
    /// </summary>
    public override void Init(BastionInitData data)
    {
        base.Init(data);

        if (_selectedPack != null)
        {
            if (_selectedPack.BastionPackIconPaths == null)
            {
                _selectedPack.BastionPackIconPaths = new BastionPackIconPaths();
            }
        }
        if (_selectedPackForFirstTime == false)
        {
            _selectedPackForFirstTime = true;
            SelectFirstItemPack();
        }
        else
        {
            SetTabButtons();
            SubcategoriesHeaderText.text = $"{_tab} {_subcategoriesText}";
            InitSubcategories();
            InitCategoryNameInputField();
            InitCheckboxes();
            RefreshChangeIconPanel();
            InitItemLabels();
            EditorSTF._UiBastionEditor.SetItemsPaletteItems(_tab);
        }
    }

    /// <summary>
    /// Skipped when no pack is selected, which leaves any earlier checkboxes as they were. "Use
    /// value as icon" and "Use icon" are opposite views of UseIcon; "Pick best from pack" mirrors
    /// PickBestFromPack alone.
    /// </summary>
    private void InitCheckboxes()
    {
        if (_selectedPack == null)
        {
            return;
        }
        if (_useValueAsIconCheckbox == null)
        {
            _useValueAsIconCheckbox = Instantiate(UiCheckboxEditorEditPrefab, CheckboxesHolder);
            _useValueAsIconCheckbox.SetAction(x => SetUseValueAsIcon(x), "Use value as icon", _selectedPack.UseIcon == false);
        }
        else
        {
            _useValueAsIconCheckbox.SetToggle(_selectedPack.UseIcon == false);
        }
        if (_useIconCheckbox == null)
        {
            _useIconCheckbox = Instantiate(UiCheckboxEditorEditPrefab, CheckboxesHolder);
            _useIconCheckbox.SetAction(x => SetUseIcon(x), "Use icon", _selectedPack.UseIcon);
        }
        else
        {
            _useIconCheckbox.SetToggle(_selectedPack.UseIcon);
        }
        if (_pickBestFromPackCheckbox == null)
        {
            _pickBestFromPackCheckbox = Instantiate(UiCheckboxEditorEditPrefab, CheckboxesHolder);
            _pickBestFromPackCheckbox.SetAction(x => SetPickBestFromPack(x), "Pick best from pack", _selectedPack.PickBestFromPack);
        }
        else
        {
            _pickBestFromPackCheckbox.SetToggle(_selectedPack.PickBestFromPack);
        }
    }

    private void SetUseIcon(bool state)
    {
        _selectedPack.UseIcon = state;
        Refresh();
    }

    /// <summary>
    /// Inverted because this checkbox means the opposite of UseIcon; Refresh then re-syncs "Use
    /// icon" and the icon panel.
    /// </summary>
    private void SetUseValueAsIcon(bool state)
    {
        _selectedPack.UseIcon = !state;
        Refresh();
    }

    private void SetPickBestFromPack(bool state)
    {
        _selectedPack.PickBestFromPack = state;
        Refresh();
    }

    /// <summary>
    /// The panel appears only in icon mode, and its preview shows the pack's Default path.
    /// </summary>
    private void RefreshChangeIconPanel()
    {
        if (_selectedPack != null && _selectedPack.UseIcon)
        {
            ChangeIconPanel.SetActive(true);
            PreviewIcon.sprite = StaticTagFinder.IODatabase.GetIconForPath(_selectedPack.BastionPackIconPaths.Default, false);
        }
        else
        {
            ChangeIconPanel.SetActive(false);
        }
    }

    private void InitCategoryNameInputField()
    {
        // MainPanel is hidden whenever no pack is selected, for example when the current tab has
        // no packs.
        if (_selectedPack != null)
        {
            if (_uiCategoryNameInputInfo == null)
            {
                _uiCategoryNameInputInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_selectedPack, _categoryFieldName, CategoryNameInputHolder, InitSubcategories, null, ValueEditorEditType.Bastion);
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_selectedPack, _categoryFieldName, _uiCategoryNameInputInfo);
            }
            MainPanel.SetActive(true);
        }
        else
        {
            MainPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Labels follow the order of the tab's pack list; a null list leaves only the add button. The
    /// highlight compares packs by reference.
    /// </summary>
    private void InitSubcategories()
    {
        List<BastionItemPack> packs = GetPacks(_tab);
        for (int i = 0; i < _uiSubcategoryLabels.Count; i++)
        {
            Destroy(_uiSubcategoryLabels[i].gameObject);
        }
        _uiSubcategoryLabels.Clear();
        if (packs != null)
        {
            for (int i = 0; i < packs.Count; i++)
            {
                UiEditorSelectableElementBastionItemSubcategory newLabel = Instantiate(UiSubcategoryLabelPrefab, SubcategoriesHolder);
                newLabel.Init(packs[i], _data, this);
                _uiSubcategoryLabels.Add(newLabel);
            }
        }

        for (int i = 0; i < _uiSubcategoryLabels.Count; i++)
        {
            _uiSubcategoryLabels[i].SetSelectedColor(_uiSubcategoryLabels[i].GetPack() == _selectedPack);
        }
        AddNewSubcategoryButtonHolder.SetAsLastSibling();
    }

    private void SetTabButtons()
    {
        // Button i is coloured by enum value i, so UiTabButtons must be ordered like
        // BastionItemsTab and hold at least as many buttons as the enum has values.
        BastionItemsTab[] values = (BastionItemsTab[])System.Enum.GetValues(typeof(BastionItemsTab));
        for (int i = 0; i < values.Length; i++)
        {            
            if (values[i] == _tab)
            {
                UiTabButtons[i].image.color = _bastionHeader.SelectedColor;
            }
            else
            {
                UiTabButtons[i].image.color = _bastionHeader.NotSelectedColor;
            }
        }
    }

    public List<BastionItemPack> GetPacksForCurrentTab()
    {
        return GetPacks(_tab);
    }

    /// <summary>
    /// Tabs without a case give null, which InitSubcategories and SelectFirstItemPack treat as
    /// having no packs.
    /// </summary>
    private List<BastionItemPack> GetPacks(BastionItemsTab tab)
    {
        switch (tab)
        {
            case BastionItemsTab.Armament:
                return _data.ArmamentItemPacks;
            case BastionItemsTab.Fortifications:
                return _data.FortificationItemPacks;
            case BastionItemsTab.Victualling:
                return _data.VictuallingItemPacks;
            default:
                return null;
        }
    }

    /// <summary>
    /// Appends a pack whose icon paths are already set and refreshes; the selection stays on the
    /// current pack.
    /// </summary>
    public void AddNewSubcategoryClick()
    {
        List<BastionItemPack> packs = GetPacks(_tab);
        BastionItemPack pack = new BastionItemPack();
        pack.BastionPackIconPaths = new BastionPackIconPaths();
        packs.Add(pack);
        Refresh();
    }

    /// <summary>
    /// Opens the icon picker with the current paths; the chosen paths come back through
    /// OnIconSelected.
    /// </summary>
    public void ChangeIconClick()
    {
        EditorSTF.UiEditorManager.UiBastionIconSelectWindow.OpenWindow(OnIconSelected, _selectedPack.BastionPackIconPaths);
    }

    /// <summary>
    /// Replaces the paths and redraws only the icon panel, not the whole tab.
    /// </summary>
    private void OnIconSelected(BastionPackIconPaths paths)
    {
        _selectedPack.BastionPackIconPaths = paths;
        RefreshChangeIconPanel();
    }

    public void Refresh()
    {
        Init(_data);
    }

    /// <summary>
    /// tabIndex is cast straight to the enum. Picking the tab already shown does nothing, while a
    /// different tab reselects its first pack and rebuilds.
    /// </summary>
    public void SelectTabClick(int tabIndex)
    {
        BastionItemsTab oldTab = _tab;
        _tab = (BastionItemsTab)tabIndex;
        if (oldTab != _tab)
        {
            SelectFirstItemPack();
        }
    }

    public void SelectFirstItemPack()
    {
        List<BastionItemPack> packs = GetPacks(_tab);
        if (packs != null && packs.Count > 0)
        {
            _selectedPack = packs[0];
        }
        else
        {
            _selectedPack = null;
        }
        Refresh();
    }

    public void SelectItemPack(BastionItemPack pack)
    {
        _selectedPack = pack;
        Refresh();
    }

    /// <summary>
    /// Creates the item list on first use, then refreshes so the new item gets a label.
    /// </summary>
    public void AddNewItem()
    {        
        BastionItem newItem = new BastionItem();
        if (_selectedPack.BastionItems == null)
        {
            _selectedPack.BastionItems = new List<BastionItem>();
        }
        _selectedPack.BastionItems.Add(newItem);
        Refresh();
    }

    /// <summary>
    /// Victualling items use their own label prefab, and other tabs share one. With no pack or no
    /// items, old labels are still cleared, but the add button is not moved.
    /// </summary>
    public void InitItemLabels()
    {
        for (int i = 0; i < _uiItemLabels.Count; i++)
        {
            Destroy(_uiItemLabels[i].gameObject);
        }
        _uiItemLabels.Clear();
        if (_selectedPack == null || _selectedPack.BastionItems == null)
        {
            return;
        }
        for (int i = 0; i < _selectedPack.BastionItems.Count; i++)
        {
            BastionItem item = _selectedPack.BastionItems[i];
            UiBastionEditorItemLabel newLabel = Instantiate(_tab != BastionItemsTab.Victualling ? UiBastionEditorItemLabelPrefab : UiBastionEditorItemLabelVictuallingPrefab, ItemLabelsHolder);
            newLabel.Init(this, item, _selectedPack, _tab, false);
            _uiItemLabels.Add(newLabel);

        }
        AddNewButtonHolder.SetAsLastSibling();
    }
}
