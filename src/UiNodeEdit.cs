/*
 * Drives the side panel that edits one text event node. Init binds a UiNodeItem and fills every
 * widget from its NodeData, and the change handlers write user edits back into that NodeData and
 * then ask the node item to redraw its text or marks. Which sections show depends on the node
 * type: narration nodes get a background image, trade nodes get a trader dropdown instead of
 * description and links, and button nodes get an icon dropdown and hide/grey-out checkboxes.
 * Requirement rows, consequence rows and link rows are rebuilt by destroying the old row objects
 * and instantiating new ones, and adding or removing an entry rebuilds the whole panel through
 * Init. Init must run before most other members, since they read the stored node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static EditorSTF;

public class UiNodeEdit : MonoBehaviour
{
    public TextMeshProUGUI NodeTypeText;
    public TextMeshProUGUI IdText;
    public TextMeshProUGUI RequirementsHeaderText;
    public TextMeshProUGUI ConsequencesHeaderText;
    public UiTextEventEdit UiTextEventEdit;
    public Transform DescriptionHolder;
    public Transform RequirementsContentHolder;
    public Transform ConsequencesContentHolder;
    public Transform NodeLinksPanel;
    public Transform LinksContentHolder;
    public Transform TraderDropdownHolder;
    public Transform HideGrayOutCheckboxesHolder;
    public InputField UiIdInputField;
    public InputField UiSpecialExpressionInputField;
    public UiTextTooltip UiRequirementsExpressionTextTooltip;
    public Sprite InputFieldDefaultBorderSprite;
    public Sprite InputFieldErrorBorderSprite;
    public Button AddNewConsequenceButton;
    public Button AddNewRequirementButton;
    public UiAddNodeConsequenceContextMenu UiAddNodeConsequenceContextMenu;
    public GameObject ImagesHolder;
    public GameObject ButtonAndNarrationNodesHolder;
    public Image BackgroundImage;
    public UiRequirementEditWindow UiRequirementEditWindowPrefab;
    public UiConsequenceEditWindow UiConsequenceEditWindowPrefab;
    private UiRequirementEditWindow _uiRequirementEditWindow;
    private UiConsequenceEditWindow _uiConsequenceEditWindow;
    
    public UiRequirementLabelItem UiRequirementLabelItemPrefab;
    public UIConsequenceLabelItem UIConsequenceLabelItemPrefab;
    public UiNodeLink UiNodeLinkPrefab;

    public TMP_Dropdown TraderSelectDropdown;

    /// <summary>
    /// Looked up from the shared editor manager on each access rather than held in a field.
    /// </summary>
    private UiTextEventSketchSelectWindow _uiTextEventSketchSelectWindow => EditorSTF.UiEditorManager.UiTextEventSketchSelectWindow;

    /// <summary>
    /// NonSerialized keeps Unity from saving or restoring this list, so the entries written here
    /// are what every instance starts with.
    /// </summary>
    [NonSerialized]
    public List<NodeConsequenceType> EditableConsequences = new List<NodeConsequenceType>()
    {
        NodeConsequenceType.AddItems,
        NodeConsequenceType.AddTimeDelay,
        NodeConsequenceType.ModifyStatistics,
        NodeConsequenceType.RemoveItems,
        NodeConsequenceType.AddTraderStack,
        NodeConsequenceType.BastionSoldiersCount,
        NodeConsequenceType.MoveToDestination,
        NodeConsequenceType.MoveItemsToBastion,
        NodeConsequenceType.ChangeReconnaissanceLevel,
        NodeConsequenceType.ChangeAlertLevel,
        NodeConsequenceType.UnlockNGPlusCharacter,
        NodeConsequenceType.ChangeBastionMorale,
        NodeConsequenceType.AddGameSummaryNote,
        NodeConsequenceType.ChangeBastionStatus,
        NodeConsequenceType.ChangeNightActionsStatus,
    };
    /// <summary>
    /// The node being edited; set by Init and read by nearly every other method.
    /// </summary>
    private UiNodeItem _uiNode;
    /// <summary>
    /// Description editor, created on the first non-trade Init and afterwards reused by reloading
    /// its value in place.
    /// </summary>
    private UiValueEditorEdit _uiDescriptionInfo;
    public TMP_Dropdown MusicDropdown;
    public TMP_Dropdown SoundDropdown;
    public Button PlayMusicButton;
    public Button PlaySoundButton;

    public ColorBlock MusicSelectedDropdownColors;
    public ColorBlock MusicNotSelectedDropdownColors;

    public GameObject ButtonIconHolder;
    public Image ButtonImage;
    public TMP_Dropdown BUttonImageChangeDropdown;
    /// <summary>
    /// Both checkboxes are generated for the same IsHiddenIfRequirementsNotMet field and are always
    /// toggled to opposite states.
    /// </summary>
    private UiCheckboxEditorEdit _uiHideCheckbox;
    private UiCheckboxEditorEdit _uiGreyOutCheckbox;

    private List<UIConsequenceLabelItem> _uiConsequences = new List<UIConsequenceLabelItem>();
    private List<UiRequirementLabelItem> _uiRequirements = new List<UiRequirementLabelItem>();
    private List<UiNodeLink> _uiNodeLinks = new List<UiNodeLink>();

    /// <summary>
    /// Text of dropdown option 0, which stands for no clip (id -1).
    /// </summary>
    private string _selectMusicLabel = "Music: NONE";
    private string _selectSoundLabel = "Sound: NONE";

    private string _musicPrefix = "Music: ";
    private string _soundPrefix = "Sound: ";
    
    public void Init(UiAnyNodeItem uiAnyNodeItem)
    {
    }
    /// <summary>
    /// The add/remove handlers re-run this on an already open panel, so repeated calls must work:
    /// row lists are destroyed and rebuilt, while the description editor and checkboxes are reused.
    /// </summary>
    public void Init(UiNodeItem uiNodeItem)
    {
        _uiNode = uiNodeItem;
        gameObject.SetActive(true);
        UiSpecialExpressionInputField.text = _uiNode.NodeData.SpecialExpression;
        IdText.text = $"ID: {_uiNode.NodeData.Id}"; 
        // Each section holder's visibility is set on every call, so switching to another node
        // hides sections left over from the previous one.
        ImagesHolder.SetActive(_uiNode.NodeData.NodeType == TextEventNodeType.Narration);
        TraderDropdownHolder.gameObject.SetActive(_uiNode.NodeData.NodeType == TextEventNodeType.Trade);
        
        ButtonIconHolder.gameObject.SetActive(_uiNode.NodeData.NodeType == TextEventNodeType.Button);
        // The icon dropdown is only filled when its holder is visible.
        if (_uiNode.NodeData.NodeType == TextEventNodeType.Button)
        {
            InitButtonImageDropdown();
        }
        
        InitRequirements();
        InitConsequences();
        RefreshSoundsAndMusicUi();
        // Trade nodes skip description, image and link editing and show the trader choice instead.
        if (_uiNode.NodeData.NodeType != TextEventNodeType.Trade)
        {
            ButtonAndNarrationNodesHolder.SetActive(true);
            // The first call creates the description editor under DescriptionHolder with
            // OnDescriptionChanged as its callback; later calls only reload its value from the
            // current node.
            if (_uiDescriptionInfo == null)
            {
                _uiDescriptionInfo =
                    EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_uiNode.NodeData, "Description",
                        DescriptionHolder, OnDescriptionChanged);
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_uiNode.NodeData, "Description",
                    _uiDescriptionInfo);
            }
            LoadImages();
            InitLinks();
        }
        else
        {
            ButtonAndNarrationNodesHolder.SetActive(false);
            SetTradeDropdown(TraderSelectDropdown);
        }

        SetNodeTypeHeader();
        
        // Closes any add menu left open from a previous node.
        UiAddNodeConsequenceContextMenu.Close();
        SetSpecialExpressionInputFiledsColor();
    }

    /// <summary>
    /// When CheckExpression fails, the input gets the error border and the returned message becomes
    /// the tooltip; an empty message disables the tooltip.
    /// </summary>
    private void SetSpecialExpressionInputFiledsColor()
    {
        string tooltipTranslationTag;
        bool doesPass = CheckExpression(_uiNode.NodeData.SpecialExpression, _uiNode.NodeData.NodeRequirements, out tooltipTranslationTag);
        UiRequirementsExpressionTextTooltip.TooltipTranslationTag = tooltipTranslationTag;
        UiRequirementsExpressionTextTooltip.enabled = !string.IsNullOrEmpty(tooltipTranslationTag);
        UiSpecialExpressionInputField.image.sprite = doesPass ? InputFieldDefaultBorderSprite : InputFieldErrorBorderSprite;
    }

    /// <summary>
    /// With no requirements the expression must be empty; with requirements it must be non-blank
    /// and pass RpnEvaluate's validation against the requirement count. For example, two
    /// requirements and an empty expression fail with the "can't be empty" message, while two
    /// requirements and a non-blank expression go to SimpleValidateExpression with a count of 2.
    /// The count includes Layer requirements even though InitRequirements hides them.
    /// </summary>
    private bool CheckExpression(string expression, List<NodeRequirement> requirements, out string errorText)
    {
        if (requirements.Count == 0)
        {   
            errorText = string.Empty;
            if (!string.IsNullOrEmpty(expression))
            {
                errorText = "Special expression wouldn't work if there is no arguments below";
                return false;
            }
            
            return true;
        }
        
        bool isExpressionValid = expression.IsNullOrWhiteSpace() || string.IsNullOrEmpty(expression);
        if (!isExpressionValid)
        {
            // Here the error text comes from the validator.
            return RpnEvaluate.SimpleValidateExpression(expression, requirements.Count, out errorText);
        }
        
        errorText = "Special expression can't be empty if you have arguments below";
        return false;
    }

    /// <summary>
    /// With refreshOnlyButtons true, the dropdown options are left as they are and only the colors
    /// and play buttons update; the value-changed handlers pass true, so the dropdown that raised
    /// the event is not rebuilt.
    /// </summary>
    private void RefreshSoundsAndMusicUi(bool refreshOnlyButtons = false)
    {
        if (!refreshOnlyButtons)
        {
            SetMusicDropdown();
            SetSoundDropdown();
        }

        // -1 is the "none" id, matching dropdown option 0.
        bool doesMusicExist = _uiNode.NodeData.BackgroundMusicId != -1;
        bool doesSoundExist = _uiNode.NodeData.SoundId != -1;
        MusicDropdown.colors = doesMusicExist ? MusicSelectedDropdownColors : MusicNotSelectedDropdownColors;
        SoundDropdown.colors = doesSoundExist ? MusicSelectedDropdownColors : MusicNotSelectedDropdownColors;
        PlayMusicButton.interactable = doesMusicExist;
        PlaySoundButton.interactable = doesSoundExist;

    }
    private void SetNodeTypeHeader()
    {
        NodeTypeText.text = _uiNode.NodeData.NodeType.ToString();
    }

    /// <summary>
    /// These public entry points let other editors redraw a single section without a full Init.
    /// </summary>
    public void RefreshLinks()
    {
        InitLinks();
    }    
    
    public void RefreshRequirements()
    {
        InitRequirements();
        // A change in requirements can make the special expression valid or invalid, so the border
        // is rechecked.
        SetSpecialExpressionInputFiledsColor();
    } 
    
    public void RefreshConsequences()
    {
        InitConsequences();
    }
    
    private void UpdateDescription(string input)
    {
        _uiNode.NodeData.Description = input;
        _uiNode.RefreshText();
    }
    
    /// <summary>
    /// Callback for the description editor; it only redraws the node item's text.
    /// </summary>
    private void OnDescriptionChanged()
    {
        _uiNode.RefreshText();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The new id is accepted only if it parses, is not negative and no other node uses it.
    /// Incoming links are redirected from the old id to the new one before the id changes, so they
    /// keep pointing at this node. Either way the input field is reset to the stored id, which
    /// undoes a rejected entry: typing an id another node already has shows the old id again.
    /// </summary>
    public void UpdateId(string input)
    {
        if (input.TryPositiveIntParse(out int newId) && newId >= 0 &&
            !UiTextEventEdit.AnotherNodeWithIdExists(_uiNode, newId))
        {
            UiTextEventEdit.ChangeAllComingNodesNextIds(_uiNode.NodeData.Id, newId);
            _uiNode.NodeData.Id = newId;
            UiTextEventEdit.RefreshOnConnectionChanged();
        }
        UiIdInputField.text = _uiNode.NodeData.Id.ToString();
        _uiNode.RefreshText();
    }
    
    /// <summary>
    /// The text is stored even when invalid; only the border and tooltip report the problem.
    /// </summary>
    public void UpdateSpecialExpression(string input)
    {
        _uiNode.NodeData.SpecialExpression = input;
        SetSpecialExpressionInputFiledsColor();
    }
    
    public void ChangeBackgroundImageClick()
    {
        // When the sketch window calls back, the picked path is stored and the preview reloaded.
        _uiTextEventSketchSelectWindow.OpenWindow(s =>
        {
            _uiNode.NodeData.ImagePath = s;
            LoadImages();
        });
    }

    /// <summary>
    /// The whole panel is rebuilt through Init, so counts, rows and add-button order all reflect
    /// the change; then the node's marks are redrawn.
    /// </summary>
    public void AddConsequence(NodeConsequenceType consequenceType)
    {
        _uiNode.NodeData.TryAddNewConsequence(consequenceType);
        Init(_uiNode);
        _uiNode.RefreshMarks();
    }    
    
    public void RemoveConsequence(NodeConsequence nodeConsequence)
    {
        _uiNode.NodeData.TryRemoveConsequence(nodeConsequence);
        Init(_uiNode);
        _uiNode.RefreshMarks();
    }    
    
    public void AddRequirement(NodeRequirementType requirementType)
    {
        _uiNode.NodeData.TryAddNewRequirement(requirementType);
        Init(_uiNode);
        _uiNode.RefreshMarks();
    }    
    
    public void RemoveRequirement(NodeRequirement nodeRequirement)
    {
        _uiNode.NodeData.TryRemoveRequirement(nodeRequirement);
        Init(_uiNode);
        _uiNode.RefreshMarks();
    }

    /// <summary>
    /// The edit window is instantiated under the editor manager on first use and reused for later
    /// edits.
    /// </summary>
    public void EditRequirement(NodeRequirement nodeRequirement)
    {
        if (_uiRequirementEditWindow == null)
        {
            _uiRequirementEditWindow = Instantiate(UiRequirementEditWindowPrefab, EditorSTF.UiEditorManager.transform);
        }
        _uiRequirementEditWindow.Init(this, _uiNode, nodeRequirement);
    }    
    
    public void EditConsequence(NodeConsequence nodeConsequence)
    {
        if (_uiConsequenceEditWindow == null)
        {
            _uiConsequenceEditWindow = Instantiate(UiConsequenceEditWindowPrefab, EditorSTF.UiEditorManager.transform);
        }
        _uiConsequenceEditWindow.Init(this, nodeConsequence);
    }

    public void OpenNodeConsequencesContextMenu()
    {
        UiAddNodeConsequenceContextMenu.Init(this, _uiNode);
    }
    
    public void OpenNodeRequirementContextMenu()
    {
        // The same context menu serves requirements when its last argument is true.
        UiAddNodeConsequenceContextMenu.Init(this, _uiNode, true);
    }

    private void LoadImages()
    {
        // The sprite is looked up from the node's stored image path.
        BackgroundImage.sprite = StaticTagFinder.IODatabase.GetIconForPath(_uiNode.NodeData.ImagePath);
    }

    /// <summary>
    /// Option 0 is the "none" label and option i+1 is clip i, so the dropdown index is the music id
    /// plus one: id -1 selects option 0 and id 2 selects option 3. The listener subtracts one to
    /// map back.
    /// </summary>
    private void SetMusicDropdown()
    {
        AudioClip[] backgroundMusics = StaticTagFinder.GlobalSoundList.TextEventsBackgroundMusic;
        var optionsList = new List<TMP_Dropdown.OptionData>();

        var selectSoundOption = new TMP_Dropdown.OptionData() { text = _selectMusicLabel };
        optionsList.Add(selectSoundOption);

        for (int i = 0; i < backgroundMusics.Length; i++)
        {
            AudioClip clip = backgroundMusics[i];
            var option = new TMP_Dropdown.OptionData() { text = _musicPrefix + clip.name };
            optionsList.Add(option);
        }

        MusicDropdown.ClearOptions();
        MusicDropdown.AddOptions(optionsList);
        MusicDropdown.value = _uiNode.NodeData.BackgroundMusicId + 1;
        // Old listeners are removed so repeated calls leave a single handler.
        MusicDropdown.onValueChanged.RemoveAllListeners();
        MusicDropdown.onValueChanged.AddListener(
            (x) =>
            {
                SetMusicBackground(x - 1);
            });
    }
    
    /// <summary>
    /// Uses the same index mapping as the music dropdown: dropdown index = SoundId + 1.
    /// </summary>
    private void SetSoundDropdown()
    {
        AudioClip[] sounds = StaticTagFinder.GlobalSoundList.TextEventsSounds;
        var optionsList = new List<TMP_Dropdown.OptionData>();

        var selectSoundOption = new TMP_Dropdown.OptionData() { text = _selectSoundLabel };
        optionsList.Add(selectSoundOption);

        for (int i = 0; i < sounds.Length; i++)
        {
            AudioClip clip = sounds[i];
            var option = new TMP_Dropdown.OptionData() { text = _soundPrefix + clip.name };
            optionsList.Add(option);
        }

        SoundDropdown.ClearOptions();
        SoundDropdown.AddOptions(optionsList);
        SoundDropdown.value = _uiNode.NodeData.SoundId + 1;
        SoundDropdown.onValueChanged.RemoveAllListeners();
        SoundDropdown.onValueChanged.AddListener(
            (x) =>
            {
                SetSound(x - 1);
            });
    }
    
    /// <summary>
    /// Receives the id already shifted back by one, so -1 means no music.
    /// </summary>
    private void SetMusicBackground(int value)
    {
        _uiNode.NodeData.BackgroundMusicId = value;
        RefreshSoundsAndMusicUi(true);
        _uiNode.RefreshMarks();
    }
    
    private void SetSound(int value)
    {
        _uiNode.NodeData.SoundId = value;
        RefreshSoundsAndMusicUi(true);
        _uiNode.RefreshMarks();
    }

    /// <summary>
    /// Does nothing when no music is selected; otherwise the id indexes the global music list
    /// directly.
    /// </summary>
    public void PlayMusicClick()
    {
        if (_uiNode.NodeData.BackgroundMusicId != -1)
        {
            AudioClip sound =
                StaticTagFinder.GlobalSoundList.TextEventsBackgroundMusic[_uiNode.NodeData.BackgroundMusicId];
            StaticTagFinder.AudioController.PlayTextEventBackgroundMusic(sound);
        }
    }
    
    /// <summary>
    /// A fixed interface sound from the additional sound list plays on every click, followed by the
    /// node's own sound if one is set.
    /// </summary>
    public void PlaySoundClick()
    {
        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[2]);
        
        if (_uiNode.NodeData.SoundId != -1)
        {
            AudioClip sound = StaticTagFinder.GlobalSoundList.TextEventsSounds[_uiNode.NodeData.SoundId];
            StaticTagFinder.AudioController.PlayTextEventSound(sound);
        }
    }    
    
    /// <summary>
    /// Requirements of type Layer are left out of both the header count and the rows. For example,
    /// three requirements of which one is Layer show "Requirements (2)" and two rows.
    /// </summary>
    private void InitRequirements()
    {
        int requiriementsCount = _uiNode.NodeData.NodeRequirements.Count;
        int invisibleRequiriementsCount = 0;
        for (int i = 0; i < requiriementsCount; i++)
        {
            if (_uiNode.NodeData.NodeRequirements[i].RequirementType == NodeRequirementType.Layer)
            {
                invisibleRequiriementsCount++;
            }
        }

        requiriementsCount -= invisibleRequiriementsCount;
        RequirementsHeaderText.text = $"Requirements ({requiriementsCount})";

        // Hide/grey-out options are shown only for button nodes.
        bool shouldHideOptionsAvaliable = _uiNode.NodeData.NodeType == TextEventNodeType.Button;
        HideGrayOutCheckboxesHolder.gameObject.SetActive(shouldHideOptionsAvaliable);
        
        // Old rows are destroyed before rebuilding so rows from a previous node or an earlier Init
        // don't remain.
        for (int i = 0; i < _uiRequirements.Count; i++)
        {
            Destroy(_uiRequirements[i].gameObject);
        }
        _uiRequirements.Clear();

        for (int i = 0; i < _uiNode.NodeData.NodeRequirements.Count; i++)
        {
            if (_uiNode.NodeData.NodeRequirements[i].RequirementType == NodeRequirementType.Layer) continue;

            var newRequirementLabelItem = Instantiate(UiRequirementLabelItemPrefab, RequirementsContentHolder);
            newRequirementLabelItem.Init(this, _uiNode, _uiNode.NodeData.NodeRequirements[i]);
            _uiRequirements.Add(newRequirementLabelItem);
            // Keeps the add button's container at the end of the list after each new row.
            AddNewRequirementButton.transform.parent.SetAsLastSibling();
        }

        // The two checkboxes are created once and then refreshed. Their labels are set after
        // generation, and the toggles are forced to opposite states from
        // IsHiddenIfRequirementsNotMet.
        if (shouldHideOptionsAvaliable)
        {
            if (_uiHideCheckbox == null)
            {
                _uiHideCheckbox = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_uiNode.NodeData, "IsHiddenIfRequirementsNotMet",
                    HideGrayOutCheckboxesHolder, OnHideCheckboxSet) as UiCheckboxEditorEdit;
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_uiNode.NodeData, "IsHiddenIfRequirementsNotMet", _uiHideCheckbox);
            }

            _uiHideCheckbox.FieldText.text = "Hide if not met";
            
            if (_uiGreyOutCheckbox == null)
            {
                _uiGreyOutCheckbox = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_uiNode.NodeData, "IsHiddenIfRequirementsNotMet",
                    HideGrayOutCheckboxesHolder, OnGreyOutCheckboxSet) as UiCheckboxEditorEdit;
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_uiNode.NodeData, "IsHiddenIfRequirementsNotMet", _uiGreyOutCheckbox);
            }

            _uiGreyOutCheckbox.FieldText.text = "Grey out if not met";
            _uiHideCheckbox.SetToggle(_uiNode.NodeData.IsHiddenIfRequirementsNotMet);
            _uiGreyOutCheckbox.SetToggle(!_uiNode.NodeData.IsHiddenIfRequirementsNotMet);
        }
    }
    
    /// <summary>
    /// Lists every button type except the last two enum values and uses the dropdown index directly
    /// as the enum's integer value, so option i selects (TextEventButtonType)i.
    /// </summary>
    private void InitButtonImageDropdown()
    {
        var buttonTypes = (TextEventButtonType[])Enum.GetValues(typeof(TextEventButtonType));
        var optionsList = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < buttonTypes.Length - 2; i++)
        {
            var option = new TMP_Dropdown.OptionData() { text = buttonTypes[i].ToString().ToProperCase() };
            optionsList.Add(option);
        }
        BUttonImageChangeDropdown.ClearOptions();
        BUttonImageChangeDropdown.AddOptions(optionsList);
        BUttonImageChangeDropdown.value = (int)_uiNode.NodeData.TextEventButtonType;
        BUttonImageChangeDropdown.onValueChanged.RemoveAllListeners();
        BUttonImageChangeDropdown.onValueChanged.AddListener(
            (x) =>
            {
                SetImageType(x);
            });
        RefreshButtonImage();
    }
    
    private void SetImageType(int value)
    {
        _uiNode.NodeData.TextEventButtonType = (TextEventButtonType)value;
        RefreshButtonImage();
    }

    /// <summary>
    /// Shows the default sprite for the selected button type.
    /// </summary>
    private void RefreshButtonImage()
    {
        ButtonImage.sprite = StaticTagFinder.IODatabase.GetTextEventButtonImageData(_uiNode.NodeData.TextEventButtonType).Default;
    }

    /// <summary>
    /// Re-applies both toggle states from the stored flag without changing it.
    /// </summary>
    private void OnHideCheckboxSet()
    {
        _uiHideCheckbox.SetToggle(_uiNode.NodeData.IsHiddenIfRequirementsNotMet);
        _uiGreyOutCheckbox.SetToggle(!_uiNode.NodeData.IsHiddenIfRequirementsNotMet);
    }
    
    /// <summary>
    /// Flips the stored flag and syncs both toggles so exactly one of them is on.
    /// </summary>
    private void OnGreyOutCheckboxSet()
    {
        _uiNode.NodeData.IsHiddenIfRequirementsNotMet = !_uiNode.NodeData.IsHiddenIfRequirementsNotMet;
        _uiHideCheckbox.SetToggle(_uiNode.NodeData.IsHiddenIfRequirementsNotMet);
        _uiGreyOutCheckbox.SetToggle(!_uiNode.NodeData.IsHiddenIfRequirementsNotMet);
    }
    
    /// <summary>
    /// Consequences of type UnlockNGPlusCharacter are left out of both the header count and the
    /// rows, the same way InitRequirements treats Layer.
    /// </summary>
    private void InitConsequences()
    {
        int consequencesCount = _uiNode.NodeData.NodeConsequences.Count;
        int invisibleConsequencesCount = 0;
        for (int i = 0; i < consequencesCount; i++)
        {
            if (_uiNode.NodeData.NodeConsequences[i].NodeConsequenceType == NodeConsequenceType.UnlockNGPlusCharacter)
            {
                invisibleConsequencesCount++;
            }
        }

        consequencesCount -= invisibleConsequencesCount; 
        ConsequencesHeaderText.text = $"Consequences ({consequencesCount})";
        
        for (int i = 0; i < _uiConsequences.Count; i++)
        {
            Destroy(_uiConsequences[i].gameObject);
        }
        _uiConsequences.Clear();

        for (int i = 0; i < _uiNode.NodeData.NodeConsequences.Count; i++)
        {
            if (_uiNode.NodeData.NodeConsequences[i].NodeConsequenceType == NodeConsequenceType.UnlockNGPlusCharacter) continue;
            
            var newConsequenceLabelItem = Instantiate(UIConsequenceLabelItemPrefab, ConsequencesContentHolder);
            newConsequenceLabelItem.Init(this, _uiNode, _uiNode.NodeData.NodeConsequences[i]);
            _uiConsequences.Add(newConsequenceLabelItem);
            AddNewConsequenceButton.transform.parent.SetAsLastSibling();
        }
    }
    
    /// <summary>
    /// Builds one link row per entry in NextNodeIds, each given its index in that list; the panel
    /// is hidden when the node has no outgoing links.
    /// </summary>
    private void InitLinks()
    {
        for (int i = 0; i < _uiNodeLinks.Count; i++)
        {
            Destroy(_uiNodeLinks[i].gameObject);
        }
        _uiNodeLinks.Clear();
        
        for (int i = 0; i < _uiNode.NodeData.NextNodeIds.Count; i++)
        {
            int nodeId = _uiNode.NodeData.NextNodeIds[i];
            // Looks up the target node item for the row by its id.
            var uiNode = UiTextEventEdit.GetUiNodeWithId(nodeId);
            UiNodeLink uiNodeLink = Instantiate(UiNodeLinkPrefab, LinksContentHolder);
            uiNodeLink.Init(this, _uiNode, uiNode, i);
            _uiNodeLinks.Add(uiNodeLink);
        }
        
        NodeLinksPanel.gameObject.SetActive(_uiNode.NodeData.NextNodeIds.Count > 0);
    }

    /// <summary>
    /// Options are built in the same order as ModData.Traders, so a dropdown index is also a list
    /// index, which SetTrader relies on.
    /// </summary>
    private void SetTradeDropdown(TMP_Dropdown dropdown)
    {
        List<TraderData> traders = EditorSTF.ModData.Traders;

        // With no traders the dropdown is hidden and the node's TraderId is left untouched.
        if (traders == null || traders.Count == 0)
        {
            dropdown.gameObject.SetActive(false);
            return;
        }
        
        dropdown.gameObject.SetActive(true);
        NodeData data = _uiNode.NodeData;
        
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < traders.Count; i++)
        {
            TMP_Dropdown.OptionData newData = new TMP_Dropdown.OptionData
            {
                text = $"[{traders[i].Id}] {traders[i].Name}"
            };
            options.Add(newData);
        }
        
        dropdown.ClearOptions();
        dropdown.AddOptions(options);
        
        // A TraderId that matches no trader is replaced with the first trader's id, so once shown
        // the node stores an existing trader; for example, an unmatched stored id becomes
        // traders[0].Id.
        TraderData trader = traders.Find(x => x.Id == data.TraderId);
        if (trader == null)
        {
            trader = traders[0];
            data.TraderId = trader.Id;
        }
        
        dropdown.value = traders.IndexOf(trader);
        dropdown.onValueChanged.RemoveAllListeners();
        dropdown.onValueChanged.AddListener((x) =>
        {
            SetTrader(x);
        });
    }

    /// <summary>
    /// True if the consequence window, the requirement window or the sketch select window is
    /// active; the two edit windows only count once they have been created.
    /// </summary>
    public bool IsAnyAssociatedWindowOpen()
    {
        if (_uiConsequenceEditWindow != null && _uiConsequenceEditWindow.gameObject.activeSelf) return true;
        if (_uiRequirementEditWindow != null && _uiRequirementEditWindow.gameObject.activeSelf) return true;
        if (_uiTextEventSketchSelectWindow.gameObject.activeSelf) return true;

        return false;
    }

    /// <summary>
    /// Maps the dropdown index back to a trader id through the same list order used to build the
    /// options.
    /// </summary>
    private void SetTrader(int index)
    {
        _uiNode.NodeData.TraderId = EditorSTF.ModData.Traders[index].Id;
        _uiNode.RefreshText();
    }
}
