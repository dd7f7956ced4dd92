/*
 * Edits the general fields of one building: name, description, tier, special type, the
 * summary-note flag and its two model images. Init is called again for each building shown, so the
 * value editors and special-type options are built once and afterwards only rebound or reset. Name
 * edits reach the workshops tab. Deleting a building also removes upgrade links, workshop entries
 * and scene speakers that refer to its Id.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class UiMainEditTab : UiEditTab
{
    public TextMeshProUGUI IdText;
    public Image MainModelImage;
    public Image BuildModelImage;
    public UiBuildingModelSelectWindow UiBuildingModelSelectWindowPrefab;
    public GameObject UiEditorBlockPrefab;
    public Transform NameInputHolder;
    public Transform DescriptionInputHolder;
    public Transform BlockInDemoToggleHolder;
    public Transform AddSummaryToggleHolder;
    public Button SummaryOptionsButton;
    public TMP_Dropdown TierDropdown;
    public TMP_Dropdown UiSpecialBuildingDropdown;
    public UiConsequenceEditWindow UiConsequenceEditWindowPrefab;
    private UiValueEditorEdit _uiNameInputInfo;
    private UiValueEditorEdit _uiDescriptionInfo;
    private UiValueEditorEdit _uiBlockInDemoToggle;
    private UiValueEditorEdit _uiBlockInPreviewToggle;
    private UiValueEditorEdit _uiAddSummaryToggle;
    private bool _dropdownInitialized;
    private GameObject _uiEditorBlock;
    private UiBuildingModelSelectWindow _uiBuildingModelSelectWindow;
    private UiConsequenceEditWindow _uiConsequenceEditWindow;

    public override void Init(BuildingBaseData buildingBaseData)
    {
        // The helpers below all read _buildingBaseData, so the base initialisation runs first.
        base.Init(buildingBaseData);
        InitSpecialTypeDropdown();
        InitTierDropdown();
        UpdateModelPreview();
        IdText.text = $"ID: {buildingBaseData.Id}";
        InitValuesEdits();
        SetSummaryOptionsButtonActivity();
    }
    
    private void InitValuesEdits()
    {
        if (_uiNameInputInfo == null)
        {
            // OnEdit runs after a name edit, so the workshops tab relabels this building when it
            // is the current tab.
            _uiNameInputInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_buildingBaseData, nameof(BuildingBaseData.Name), NameInputHolder, OnEdit);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_buildingBaseData, nameof(BuildingBaseData.Name), _uiNameInputInfo);
        }
        
        if (_uiDescriptionInfo == null)
        {
            _uiDescriptionInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_buildingBaseData, nameof(BuildingBaseData.Description), DescriptionInputHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_buildingBaseData, nameof(BuildingBaseData.Description), _uiDescriptionInfo);
        }
        
        // The demo-block holder is shown only when running inside the Unity editor.
        BlockInDemoToggleHolder.gameObject.SetActive(Application.isEditor);
        
        if (_uiAddSummaryToggle == null)
        {
            // Passing SetSummaryOptionsButtonActivity as the edit callback shows or hides the
            // summary options button each time the flag is toggled.
            _uiAddSummaryToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_buildingBaseData, nameof(BuildingBaseData.AddGameSummaryNoteAfterBuild),
                AddSummaryToggleHolder, SetSummaryOptionsButtonActivity, null, ValueEditorEditType.Bastion);
            
           (_uiAddSummaryToggle.transform as RectTransform).SetWidth(400);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_buildingBaseData, nameof(BuildingBaseData.AddGameSummaryNoteAfterBuild), _uiAddSummaryToggle);
        }
    }

    public void SummaryOptionsClick()
    {
        // The consequence window is created once under the editor manager and re-inited each time
        // for the current building.
        if (_uiConsequenceEditWindow == null)
        {
            _uiConsequenceEditWindow = Instantiate(UiConsequenceEditWindowPrefab,EditorSTF.UiEditorManager.transform);
        }
        
        _uiConsequenceEditWindow.InitForBuildingBaseData(_buildingBaseData);
    }

    private void SetSummaryOptionsButtonActivity()
    {
        SummaryOptionsButton.gameObject.SetActive(_buildingBaseData.AddGameSummaryNoteAfterBuild);
    }

    private void InitTierDropdown()
    {
        var tmpDropdownOptions = new System.Collections.Generic.List<TMP_Dropdown.OptionData>();
        // Options follow the enum's declared order, and the mapping below treats index i as tier
        // value i + 1, so the values must start at 1 with no gaps.
        var values = (BuildingTier[])BuildingTier.GetValues(typeof(BuildingTier));

        var todoElements = EditorSTF.ModData.TodoSystemData.ToDoElements;
        for (var index = 0; index < values.Length; index++)
        {
            var value = values[index];
            var data = new TMP_Dropdown.OptionData { text = value.ToString() };
            tmpDropdownOptions.Add(data);
        }

        TierDropdown.ClearOptions();
        TierDropdown.AddOptions(tmpDropdownOptions);
        var tierNumber = (int) _buildingBaseData.Tier;
        // Example: a building with tier value 3 shows option index 2, and picking index 0 stores
        // tier value 1 in SelectTier.
        TierDropdown.value = tierNumber - 1;
        TierDropdown.onValueChanged.RemoveAllListeners();
        TierDropdown.onValueChanged.AddListener(x => { SelectTier(x); });
    }

    private void SelectTier(int index)
    {
        _buildingBaseData.Tier = (BuildingTier) (index + 1);
        // Reassigning the current name runs OnEdit, which refreshes the workshops tab entry after
        // the tier change.
        UpdateNameField(_buildingBaseData.Name);
    }

    private void OnEdit()
    {
        // Acts only when the economy editor's current tab is a UiCraftingWorkshopsTab; the as-cast
        // yields null for any other tab.
        var currentTab = EditorSTF.UiEditorManager._UiEconomyEditor.GetCurrentTab();

        var workshopTab = currentTab as UiCraftingWorkshopsTab;

        if (workshopTab != null)
        {
            workshopTab.UpdateNameOfBuildingWithId(_buildingBaseData.Id);
        }
    }

    private void UpdateNameField(string input)
    {
        _buildingBaseData.Name = input;
        OnEdit();
    }

    private void UpdateDescriptionField(string input)
    {
        _buildingBaseData.Description = input;
    }

    private void BlockInDemoClick(bool state)
    {
        _buildingBaseData.BlockInDemo = state;
    }

    public void SelectModelClick(bool isMainModel)
    {
        InitSelectModelWindow(isMainModel);
    }

    public void DeleteBuildingClick()
    {
        // The last remaining building is not deleted; the click does nothing.
        if (EditorSTF.ModData.BuildingsData.Count == 1)
        {
            return;
        }

        var buildingToDeleteId = _buildingBaseData.Id;
        
        EditorSTF.ModData.BuildingsData.Remove(_buildingBaseData);
        var buildingList = EditorSTF.ModData.BuildingsData;
        // A building whose upgrade points at the deleted Id loses its upgrade component, and a
        // workshop that lists the Id drops that entry.
        for (int i = 0; i < buildingList.Count; i++)
        {
            var building = buildingList[i];
            if (building.HasComponent(global::BuildingType.Upgrade, out var component))
            {
                var upgradeData = (UpgradeComponentData) component;
                
                if (upgradeData.NextBuildingId == buildingToDeleteId)
                {
                    building.RemoveComponent(global::BuildingType.Upgrade);
                }
            }
            
            if (building.HasComponent(global::BuildingType.Workshop, out var workshopComponentData))
            {
                var workshopData = (WorkshopComponentData) workshopComponentData;
                var buildingDataForDelete = workshopData.Buildings.Find(x => x.Id == buildingToDeleteId);

                if (buildingDataForDelete != null)
                {
                    workshopData.Buildings.Remove(buildingDataForDelete);
                }
            }
        }

        var interactiveSpeakers = EditorSTF.MainController.ObjectsEditorController.GetBuildingInteractiveSpeakers();

        // Walks from the end: with three speakers, i takes 2, 1 and 0, so lower indexes stay valid
        // even if Delete shrinks the list.
        for (var i = interactiveSpeakers.Count; i-- > 0;)
        {
            if (interactiveSpeakers[i].InteractiveBaseData.Id == buildingToDeleteId)
            {
                interactiveSpeakers[i].Delete();
            }
        }
        
        // Finally, the workshops tab removes this building's UI entry.
        EditorSTF.UiEditorManager._UiEconomyEditor.WorkshopsTab.DeleteUiBuilding(_buildingBaseData);
    }
    
    

    public void CloseModelSelectWindow()
    {
        // Destroys both the blocking overlay and the picker that InitSelectModelWindow creates
        // together.
        Destroy(_uiEditorBlock);
        _uiEditorBlock = null;
        Destroy(_uiBuildingModelSelectWindow.gameObject);
        _uiBuildingModelSelectWindow = null;
    }

    public void SelectModel(string modelPath, bool isMainModel)
    {
        Debug.Log("SelectModel");
        // The flag chooses between the main model path and the build model path.
        if (isMainModel)
        {
            _buildingBaseData.ModelPath = modelPath;
        }
        else
        {
            _buildingBaseData.BuildModelPath = modelPath;
        }

        UpdateModelPreview();
        
        EditorSTF.UiEditorManager._UiEconomyEditor.WorkshopsTab.LoadWorkshops(true);
    }

    private void UpdateModelPreview()
    {
        MainModelImage.sprite = StaticTagFinder.IODatabase.GetModelIconForPath(_buildingBaseData.ModelPath);
        BuildModelImage.sprite = StaticTagFinder.IODatabase.GetModelIconForPath(_buildingBaseData.BuildModelPath);
    }

    private void InitSelectModelWindow(bool isMainModel)
    {
        // A blocking overlay is created along with the picker under the editor manager;
        // CloseModelSelectWindow destroys both.
        _uiEditorBlock = Instantiate(UiEditorBlockPrefab,EditorSTF.UiEditorManager.transform);
        _uiBuildingModelSelectWindow = Instantiate(UiBuildingModelSelectWindowPrefab, EditorSTF.UiEditorManager.transform);
        _uiBuildingModelSelectWindow.Init(_buildingBaseData, this, isMainModel);
    }

    private void InitSpecialTypeDropdown()
    {
        // Options and the listener are built once per widget; each Init only sets the selected
        // value.
        if (!_dropdownInitialized)
        {
            var tmpDropdownOptions = new System.Collections.Generic.List<TMP_Dropdown.OptionData>();
            var values = (SpecialBuilding[])SpecialBuilding.GetValues(typeof(SpecialBuilding));
            for (var index = 0; index < values.Length; index++)
            {
                var value = values[index];
                var data = new TMP_Dropdown.OptionData { text = value.ToString() };
                tmpDropdownOptions.Add(data);
            }

            UiSpecialBuildingDropdown.ClearOptions();
            UiSpecialBuildingDropdown.AddOptions(tmpDropdownOptions);
            UiSpecialBuildingDropdown.onValueChanged.RemoveAllListeners();
            UiSpecialBuildingDropdown.onValueChanged.AddListener(x => { SetSpecialBuildingType(x); });
            _dropdownInitialized = true;
        }
        
        // The dropdown index is the enum's integer value, and SetSpecialBuildingType casts it
        // straight back, so option order must match enum values starting at 0.
        UiSpecialBuildingDropdown.value = (int)_buildingBaseData.SpecialBuildingType;
    }

    private void SetSpecialBuildingType(int index)
    {
        _buildingBaseData.SpecialBuildingType = (SpecialBuilding)index;
    }
}
