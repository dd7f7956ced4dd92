/*
 * Builds and rebuilds the editor's properties panel for the selected object speakers, plus a
 * left-hand hierarchy list of labels grouped by speaker type or interactive palette type. Init is
 * the single entry point. It sets the header and the shared base options, destroys the previous
 * property labels, then creates label prefabs that match the common type of the selection, and it
 * can also rebuild the hierarchy. Several public handlers end in Refresh, which calls Init again
 * with ObjectSelector's current selection, so the panel is torn down and rebuilt rather than
 * patched. Waypoint edit modes are flags on WaypointsEditorController, and LabelSetActive keeps
 * three of them mutually exclusive. Per-type hidden flags for hierarchy labels persist across
 * rebuilds.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiPropertiesPanel : MonoBehaviour
{
    /// <summary>
    /// Parent transform for hierarchy labels created by InitHierarchy; property labels go under
    /// UiScrollRectObjectProperties.ContentHolder instead.
    /// </summary>
    public Transform LabelsHolder;
    public UiWaypointLabel UiWaypointLabelPrefab;
    public UiPileLabel UiPileLabelPrefab;
    public UiEnemyLabel UiEnemyLabelPrefab;
    public UiEnviLabel UiEnviLabelPrefab;
    public UiHierarchyLabel UiHierarchyLabelPrefab;
    public UiTextEventLabel UiTextEventLabelPrefab;
    public UiInteractiveObjectLabel UiInteractiveObjectLabelPrefab;
    public UiVegetablesLabel UiVegetablesLabelPrefab;
    public TMP_InputField SearchForObjectInputField;
    /// <summary>
    /// Assigned by the manager's factory on the first InitBaseOptions call, then only reinitialized
    /// with each new selection.
    /// </summary>
    public UiBaseEditorObjectsOptions UiBaseOptions;
    public UiScrollRectObjectProperties UiScrollRectObjectProperties;
    public ScrollRect ObjectListPanelScrollRect;

    /// <summary>
    /// Lets InitBaseOptions create the base options panel once and reuse it afterwards.
    /// </summary>
    private bool _isBaseOptionsInitialized = false;

    /// <summary>
    /// Selection passed to Init; the list reference is stored as given, and Refresh replaces it
    /// with ObjectSelector.SelectedSpeakers.
    /// </summary>
    private List<ObjectSpeaker> _speakers;
    /// <summary>
    /// Property labels made for the current selection; at the start of every Init each entry is
    /// destroyed and the list is cleared.
    /// </summary>
    private List<UiPropertyLabel> _uiPropertyLabels = new List<UiPropertyLabel>();
    /// <summary>
    /// Left-panel labels; they are rebuilt only when Init runs with refreshHierarchyContent true,
    /// otherwise only their selected state is refreshed.
    /// </summary>
    private List<UiHierarchyLabel> _uiHierarchyLabels = new List<UiHierarchyLabel>();

    /// <summary>
    /// Filled once with every enum value set to false and never cleared, so hidden flags survive
    /// panel rebuilds.
    /// </summary>
    private Dictionary<SpeakerType, bool> _hiddenHierarchyLabelsState = new Dictionary<SpeakerType, bool>();
    private Dictionary<SmallInteractivePaletteType, bool> _hiddenHierarchyInteractivesLabelsState = new Dictionary<SmallInteractivePaletteType, bool>();
    /// <summary>
    /// Header and base options are updated even for an empty selection. Property labels are always
    /// destroyed first, so no label from a previous selection lingers.
    /// </summary>
    public void Init(List<ObjectSpeaker> speakers, bool refreshHierarchyContent = true)
    {
        _speakers = speakers;
        
        TryInitHiddenHierarchLabelStateDict();

        InitHeader();
        InitBaseOptions();

        DestroyPropertyLabels();
        // For an empty selection the properties scroll view is hidden and the method returns
        // before InitContent, because AreSpeakersOfSameType reads _speakers[0] and needs at least
        // one speaker.
        if(_speakers.Count == 0)
        {
            UiScrollRectObjectProperties.gameObject.SetActive(false);
            if(refreshHierarchyContent)
                InitHierarchyContent();
            // Selected-state sprites are refreshed on both paths, so hierarchy labels that were
            // not rebuilt still reflect the new selection.
            RefreshHierarchyLabelsSelectedState();
            return;
        }
        else
            UiScrollRectObjectProperties.gameObject.SetActive(true);

        if (refreshHierarchyContent)
            InitHierarchyContent();

        InitContent();
        RefreshHierarchyLabelsSelectedState();
    }

    /// <summary>
    /// Calls RefreshPalette on every current property label; the base version does nothing, so only
    /// overriding labels react.
    /// </summary>
    public void TryRefreshItemPalletes()
    {
        for (int i = 0; i < _uiPropertyLabels.Count; i++)
        {
            _uiPropertyLabels[i].RefreshPalette();
        }
    }

    /// <summary>
    /// Same broadcast as above for RefreshItemsContainer, whose base version is also empty.
    /// </summary>
    public void TryRefreshItemContainers()
    {
        for (int i = 0; i < _uiPropertyLabels.Count; i++)
        {
            _uiPropertyLabels[i].RefreshItemsContainer();
        }
    }

    /// <summary>
    /// Each dictionary is filled only while it is empty, so later Init calls keep the flags written
    /// through UpdateHiddenLabelState.
    /// </summary>
    private void TryInitHiddenHierarchLabelStateDict()
    {
        if(_hiddenHierarchyLabelsState.Count == 0)
        {
            var speakerTypes = (SpeakerType[])Enum.GetValues(typeof(SpeakerType));
            for (int i = 0; i < speakerTypes.Length; i++)
            {
                _hiddenHierarchyLabelsState.Add(speakerTypes[i], false);
            }
        }
        if(_hiddenHierarchyInteractivesLabelsState.Count == 0)
        {
            var speakerTypes = (SmallInteractivePaletteType[])Enum.GetValues(typeof(SmallInteractivePaletteType));
            for (int i = 0; i < speakerTypes.Length; i++)
            {
                _hiddenHierarchyInteractivesLabelsState.Add(speakerTypes[i], false);
            }
        }        
    }

    /// <summary>
    /// Routes a new speaker to the hierarchy label for its group. Non-vegetable interactive
    /// speakers are matched on SmallInteractivePalleteType; every other speaker, vegetable
    /// interactives included, is matched on SpeakerType. If the current hierarchy has no matching
    /// label, nothing happens.
    /// </summary>
    public void OnSpeakerAdded(ObjectSpeaker speaker)
    {
        UiHierarchyLabel uiHierarchyLabel = null;
        InteractiveSpeaker intSpeaker = speaker as InteractiveSpeaker;
        if (intSpeaker != null && !(intSpeaker.InteractiveBaseData is VegetableData))
        {
            uiHierarchyLabel = _uiHierarchyLabels.Find(x => x.InteractivePaletteType == intSpeaker.SmallInteractivePalleteType);
        }
        else
        {
            uiHierarchyLabel = _uiHierarchyLabels.Find(x => x.SpeakerType == speaker.Type);
        }

        if (uiHierarchyLabel != null)
        {
            uiHierarchyLabel.OnSpeakerAdded(speaker);
        }
    }

    /// <summary>
    /// Removal goes to every hierarchy label instead of being looked up by type.
    /// </summary>
    public void OnSpeakerRemoved(ObjectSpeaker speaker)
    {
        for (int i = 0; i < _uiHierarchyLabels.Count; i++)
        {
            _uiHierarchyLabels[i].OnSpeakerRemoved(speaker);
        }
    }

    /// <summary>
    /// Runs after a district change. Only pile labels of type ItemPalette, text event labels and
    /// vegetable labels react, and the as-casts are tested in that order.
    /// </summary>
    public void TryRefreshPileLabelOnDistrictChanged()
    {
        for (int i = 0; i < _uiPropertyLabels.Count; i++)
        {
            UiPropertyLabel propertyLabel = _uiPropertyLabels[i];

            UiPileLabel uiPileLabel        = propertyLabel as UiPileLabel;
            UiTextEventLabel textEventLabel = propertyLabel as UiTextEventLabel;
            UiVegetablesLabel vegetablesLabel = propertyLabel as UiVegetablesLabel;

            if (uiPileLabel != null && uiPileLabel.LabelType == PropertyLabelType.ItemPalette)
                uiPileLabel.TryRefreshDistrictNameText();
            else if (textEventLabel != null)
                textEventLabel.RefreshOnDistrictChanged();
            else if (vegetablesLabel != null)
                vegetablesLabel.TryRefreshDistrictNameText();
        }
    }

    /// <summary>
    /// Passes the speaker to every hierarchy label.
    /// </summary>
    public void RefreshLabelWithSpeaker(ObjectSpeaker speaker)
    {
        for (int i = 0; i < _uiHierarchyLabels.Count; i++)
        {
            _uiHierarchyLabels[i].RefreshLabelWithSpeaker(speaker);
        }
    }

    #region Initializing small windows


    /// <summary>
    /// Property labels are built only when all selected speakers share one type; a mixed selection
    /// keeps just the header and base options. InteractiveBuilding and SmallInteractive both go to
    /// InitInteractiveContent, and a type without a branch adds no labels.
    /// </summary>
    private void InitContent()
    {
        SpeakerType speakerType;

        if (!AreSpeakersOfSameType(out speakerType))
            return;

        if (speakerType == SpeakerType.Waypoint)
            InitWaypointContent();
        else if (speakerType == SpeakerType.Enemy)
            InitEnemyContent();
        else if (speakerType == SpeakerType.Pile)
            InitPileContent();
        else if (speakerType == SpeakerType.Envi)
            InitEnviContent();
        else if(speakerType == SpeakerType.TextEvent)
            InitTextEventContent();
        else if(speakerType == SpeakerType.InteractiveBuilding)
            InitInteractiveContent(speakerType);
        else if (speakerType == SpeakerType.SmallInteractive)
            InitInteractiveContent(speakerType);
         
    }

    /// <summary>
    /// Example: three selected speakers give "Selected objects: 3". A single pile shows its data Id
    /// in brackets followed by its GameObject name, and a single waypoint shows its EnemyWaypoint
    /// Id. Any other single speaker uses GetNameToDisplay. The casts rely on Type matching the
    /// concrete speaker class.
    /// </summary>
    private void InitHeader()
    {
        if (_speakers.Count > 1)
        {
            UiScrollRectObjectProperties.Header.text = string.Format("Selected objects: {0}", _speakers.Count);
        }
        else if(_speakers.Count == 1)
        {
            if (_speakers[0].Type == SpeakerType.Pile)
            {
                PileObjectSpeaker speaker = (PileObjectSpeaker)_speakers[0];
                UiScrollRectObjectProperties.Header.text = string.Format("[{0}] {1}", speaker.PileBaseData.Id, speaker.gameObject.name);
            }
            else if (_speakers[0].Type == SpeakerType.Waypoint)
            {
                WaypointSpeaker speaker = (WaypointSpeaker)_speakers[0];
                UiScrollRectObjectProperties.Header.text = string.Format("Id: {0}", speaker.EnemyWaypoint.Id);
            }
            else
            {
                UiScrollRectObjectProperties.Header.text = _speakers[0].GetNameToDisplay();
            }
        }
        else
            UiScrollRectObjectProperties.Header.text = "No object selected";
    }

    /// <summary>
    /// Precondition: _speakers is non-empty, because the first type is read before the loop. The
    /// out value holds the first speaker's type even when false is returned.
    /// </summary>
    private bool AreSpeakersOfSameType(out SpeakerType speakerType)
    {
        speakerType = _speakers[0].Type;
        for (int i = 0; i < _speakers.Count; i++)
        {
            if (_speakers[i].Type != speakerType)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Created once, parented under BaseOptionsHolder, then reused with each new selection.
    /// </summary>
    private void InitBaseOptions()
    {
        if (!_isBaseOptionsInitialized)
        {
            UiBaseOptions = EditorSTF.UiEditorManager.InitUiEditorBaseOptionsPanel(_speakers, UiScrollRectObjectProperties.BaseOptionsHolder);
            _isBaseOptionsInitialized = true;
        }
        else
        {
            UiBaseOptions.Init(_speakers);
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, but the list is cleared at once so no
    /// later loop reaches labels that are being destroyed.
    /// </summary>
    private void DestroyPropertyLabels()
    {
        for (int i = 0; i < _uiPropertyLabels.Count; i++)
        {
            Destroy(_uiPropertyLabels[i].gameObject);
        }
        _uiPropertyLabels.Clear();
    }

    #endregion

    #region Waypoint settings
    /// <summary>
    /// Adds four labels in this order: AssignedNPC, Stand, MoveTo, MoveFrom. This is also their
    /// order under ContentHolder.
    /// </summary>
    private void InitWaypointContent()
    {
        InitAssignedNPCs();
        InitWaypointOptions();
        InitMoveToLabel();
        InitMoveFromLabel();

        if (_speakers.Count > 1)
            TempDisableButtons();
    }

    /// <summary>
    /// For a multi-selection, hides the InputsHolder of every property label. Waypoints, enemies,
    /// piles and vegetables apply this; envi and interactive content do not.
    /// </summary>
    private void TempDisableButtons()
    {
        for (int i = 0; i < _uiPropertyLabels.Count; i++)
        {
            _uiPropertyLabels[i].InputsHolder.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clicks the button of each property label of the given type, for waypoint and enemy labels
    /// only; other label kinds with that type are skipped.
    /// </summary>
    public void InternalLabelClick(PropertyLabelType labelType)
    {
        for (int i = 0; i < _uiPropertyLabels.Count; i++)
        {
            if(_uiPropertyLabels[i].LabelType == labelType)
            {
                UiWaypointLabel uiWaypointLabel = _uiPropertyLabels[i] as UiWaypointLabel;
                if (uiWaypointLabel != null)
                    uiWaypointLabel.PerformClickButton();
                else
                {
                    UiEnemyLabel uiEnemyLabel = _uiPropertyLabels[i] as UiEnemyLabel;
                    if (uiEnemyLabel != null)
                        uiEnemyLabel.PerformClickButton();
                }
            }
                
        }
    }

    /// <summary>
    /// Rebuilds the whole panel, hierarchy included, from the current selection through Refresh.
    /// </summary>
    public void LabelContentSetActive(PropertyLabelType labelType, bool state)
    {
        Refresh();
    }

    /// <summary>
    /// Same full rebuild as LabelContentSetActive.
    /// </summary>
    public void HierarchyLabelContentSetActive(SpeakerType labelSpeakerType, bool state)
    {
        Refresh();
    }

    /// <summary>
    /// MoveFrom, MoveTo and AssignedNPC are mutually exclusive. Setting any of them first clears
    /// the other two; for example, MoveTo with true turns MoveFrom and AssignedNPC off, then MoveTo
    /// on. EnemyMoveTo sets only its own flag. Pass refresh as false to change several flags before
    /// a single rebuild.
    /// </summary>
    public void LabelSetActive(PropertyLabelType labelType, bool state, bool refresh = true)
    {
        if (labelType == PropertyLabelType.MoveFrom)
        {
            SetWaypointLabelsNotActive(PropertyLabelType.MoveTo, PropertyLabelType.AssignedNPC);
            EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn = state;
        }
        else if (labelType == PropertyLabelType.MoveTo)
        {
            SetWaypointLabelsNotActive(PropertyLabelType.AssignedNPC, PropertyLabelType.MoveFrom);
            EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn = state;
        }
        else if (labelType == PropertyLabelType.AssignedNPC)
        {
            SetWaypointLabelsNotActive(PropertyLabelType.MoveTo, PropertyLabelType.MoveFrom);
            EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn = state;
        }
        else if(labelType == PropertyLabelType.EnemyMoveTo)
        {
            EditorSTF.WaypointsEditorController.IsAssignedWaypointToNPCModeOn = state;
        }

        if(refresh)
            Refresh();
    }

    /// <summary>
    /// Clears the flag of each listed mode; any label type other than MoveTo, MoveFrom and
    /// AssignedNPC is passed over.
    /// </summary>
    private void SetWaypointLabelsNotActive(params PropertyLabelType[] labels)
    {
        for (int i = 0; i < labels.Length; i++)
        {
            if(labels[i] == PropertyLabelType.MoveTo)
                EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn = false;

            if (labels[i] == PropertyLabelType.MoveFrom)
                EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn = false;

            if (labels[i] == PropertyLabelType.AssignedNPC)
                EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn = false;
        }
    }

    /// <summary>
    /// Every Init*Label helper follows one pattern: create the prefab under ContentHolder,
    /// initialize it with the whole selection and a label type, then register it so
    /// DestroyPropertyLabels can remove it.
    /// </summary>
    private void InitAssignedNPCs()
    {
        UiWaypointLabel uiWaypointLabel = Instantiate(UiWaypointLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        uiWaypointLabel.Init(_speakers, PropertyLabelType.AssignedNPC);

        _uiPropertyLabels.Add(uiWaypointLabel);
    }

    private void InitWaypointOptions()
    {
        UiWaypointLabel uiWaypointLabel = Instantiate(UiWaypointLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        uiWaypointLabel.Init(_speakers, PropertyLabelType.Stand);

        _uiPropertyLabels.Add(uiWaypointLabel);
    }

    private void InitMoveFromLabel()
    {
        UiWaypointLabel uiWaypointLabel = Instantiate(UiWaypointLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        uiWaypointLabel.Init(_speakers, PropertyLabelType.MoveFrom);

        _uiPropertyLabels.Add(uiWaypointLabel);
    }

    private void InitMoveToLabel()
    {
        UiWaypointLabel uiWaypointLabel = Instantiate(UiWaypointLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        uiWaypointLabel.Init(_speakers, PropertyLabelType.MoveTo);

        _uiPropertyLabels.Add(uiWaypointLabel);
    }
    #endregion

    #region Enemy settings
    /// <summary>
    /// Creates EnemyProperties, EnemySpawnIf and EnemyMoveTo labels in that order. EnemyMoveTo is
    /// the type LabelSetActive maps to IsAssignedWaypointToNPCModeOn.
    /// </summary>
    private void InitEnemyContent()
    {
        InitEnemyPropertiesLabel();
        InitEnemySpawnIfLabel();
        InitEnemyMoveToLabel();

        if (_speakers.Count > 1)
            TempDisableButtons();
    }

    private void InitEnemyPropertiesLabel()
    {
        UiEnemyLabel uiEnemyLabel = Instantiate(UiEnemyLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        uiEnemyLabel.Init(_speakers, PropertyLabelType.EnemyProperties);

        _uiPropertyLabels.Add(uiEnemyLabel);
    }

    private void InitEnemySpawnIfLabel()
    {
        UiEnemyLabel uiEnemyLabel = Instantiate(UiEnemyLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        uiEnemyLabel.Init(_speakers, PropertyLabelType.EnemySpawnIf);

        _uiPropertyLabels.Add(uiEnemyLabel);
    }

    private void InitEnemyMoveToLabel()
    {
        UiEnemyLabel uiEnemyLabel = Instantiate(UiEnemyLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        uiEnemyLabel.Init(_speakers, PropertyLabelType.EnemyMoveTo);

        _uiPropertyLabels.Add(uiEnemyLabel);
    }
    #endregion

    #region Piles settings
    /// <summary>
    /// Creates ItemPalette, Bin and PileContent labels. Only the ItemPalette pile label is
    /// refreshed on a district change.
    /// </summary>
    private void InitPileContent()
    {
        InitPilePaletteLabel();
        InitPileBinLabel();
        InitPileContentLabel();

        if (_speakers.Count > 1)
            TempDisableButtons();
    }

    private void InitPileBinLabel()
    {
        UiPileLabel label = Instantiate(UiPileLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        label.Init(_speakers, PropertyLabelType.Bin);

        _uiPropertyLabels.Add(label);
    }

    private void InitPilePaletteLabel()
    {
        UiPileLabel label = Instantiate(UiPileLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        label.Init(_speakers, PropertyLabelType.ItemPalette);

        _uiPropertyLabels.Add(label);
    }

    private void InitPileContentLabel()
    {
        UiPileLabel label = Instantiate(UiPileLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        label.Init(_speakers, PropertyLabelType.PileContent);

        _uiPropertyLabels.Add(label);
    }
    #endregion

    #region Vegetable settings
    /// <summary>
    /// Reached from InitInteractiveContent when the first speaker holds VegetableData; it uses the
    /// pile label types with the vegetable prefab.
    /// </summary>
    private void InitVegetableContent()
    {
        InitVegetablePaletteLabel();
        InitVegetableBinLabel();
        InitVegetableContentLabel();

        if (_speakers.Count > 1)
            TempDisableButtons();
    }

    private void InitVegetableBinLabel()
    {
        UiVegetablesLabel label = Instantiate(UiVegetablesLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        label.Init(_speakers, PropertyLabelType.Bin);

        _uiPropertyLabels.Add(label);
    }

    private void InitVegetablePaletteLabel()
    {
        UiVegetablesLabel label = Instantiate(UiVegetablesLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        label.Init(_speakers, PropertyLabelType.ItemPalette);

        _uiPropertyLabels.Add(label);
    }

    private void InitVegetableContentLabel()
    {
        UiVegetablesLabel label = Instantiate(UiVegetablesLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        label.Init(_speakers, PropertyLabelType.PileContent);

        _uiPropertyLabels.Add(label);
    }

    #endregion

    #region Envi settings
    /// <summary>
    /// Envi content gets Selections and Navcube labels, and multi-selections keep their inputs.
    /// </summary>
    private void InitEnviContent()
    {
        InitBaseSelections();
        InitBaseNavcubes();
    }

    private void InitBaseSelections()
    {
        UiEnviLabel label = Instantiate(UiEnviLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        label.Init(_speakers, PropertyLabelType.Selections);
        _uiPropertyLabels.Add(label);
    }

    private void InitBaseNavcubes()
    {
        UiEnviLabel label = Instantiate(UiEnviLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        label.Init(_speakers, PropertyLabelType.Navcube);
        _uiPropertyLabels.Add(label);
    }
    #endregion


    #region Left panel
    /// <summary>
    /// Old labels are destroyed before new ones are built, so the left panel never holds two sets.
    /// </summary>
    private void InitHierarchyContent()
    {
        DestroyHierarchyLabels();
        InitHierarchy();
    }

    private void DestroyHierarchyLabels()
    {
        for (int i = 0; i < _uiHierarchyLabels.Count; i++)
        {
            Destroy(_uiHierarchyLabels[i].gameObject);
        }
        _uiHierarchyLabels.Clear();
    }

    private void RefreshHierarchyLabelsSelectedState()
    {
        for (int i = 0; i < _uiHierarchyLabels.Count; i++)
        {
            _uiHierarchyLabels[i].SetSpriteStateBasedOnSelection();
        }
    }

    /// <summary>
    /// Builds the left panel for the open palette. A palette listed in
    /// DictionaryForMultipleCategories gets one label per SmallInteractivePaletteType, fed from
    /// InteractivesObjectSpeakersDict. Any other palette gets one label per SpeakerType from
    /// GetSpeakerTypesForPalette, fed from ObjectspeakersDict.
    /// </summary>
    private void InitHierarchy()
    {
        PaletteObjectType paletteType = EditorSTF.UiEditorManager.UiEditorObjectsPalette.CurrentPalette;

        List<SpeakerType> speakerTypes = EditorSTF.ObjectSelector.GetSpeakerTypesForPalette(paletteType);

        if (EditorSTF.UiEditorManager.UiEditorObjectsPalette.DictionaryForMultipleCategories.ContainsKey(paletteType))
        {
            List<SmallInteractivePaletteType> interactiveTypes = EditorSTF.UiEditorManager.UiEditorObjectsPalette.DictionaryForMultipleCategories[paletteType];
            for (int i = 0; i < interactiveTypes.Count; i++)
            {
                SmallInteractivePaletteType type = interactiveTypes[i];
                UiHierarchyLabel label = Instantiate(UiHierarchyLabelPrefab, LabelsHolder);

                List<ObjectSpeaker> speakers = EditorSTF.MainController.ObjectsEditorController.InteractivesObjectSpeakersDict[type];
                FilterSpeakers(speakers, EditorSTF.UiEditorManager.UiEditorObjectsPalette.CurrentPalette);
                // For the Piles palette, each interactive type is paired by index with the entry
                // at the same position in speakerTypes. Other multi-category palettes pass
                // SpeakerType.None.
                if (paletteType == PaletteObjectType.Piles)
                    label.Init(speakers, speakerTypes[i], type);
                else
                    label.Init(speakers, SpeakerType.None, type);

                _uiHierarchyLabels.Add(label);
            }
        }
        else
        {
            for (int i = 0; i < speakerTypes.Count; i++)
            {
                SpeakerType type = speakerTypes[i];
                UiHierarchyLabel label = Instantiate(UiHierarchyLabelPrefab, LabelsHolder);


                List<ObjectSpeaker> speakers = EditorSTF.MainController.ObjectsEditorController.ObjectspeakersDict[type];
                FilterSpeakers(speakers, EditorSTF.UiEditorManager.UiEditorObjectsPalette.CurrentPalette);
                label.Init(speakers, type, SmallInteractivePaletteType.None);

                _uiHierarchyLabels.Add(label);
            }
        }



    }

    /// <summary>
    /// A palette type other than None takes precedence over the speaker type. Both dictionaries
    /// hold every enum value after the first Init, so a lookup throws KeyNotFoundException only if
    /// it runs before that.
    /// </summary>
    public bool GetHiddenLabelState(SpeakerType speakerType, SmallInteractivePaletteType interactivePaletteType)
    {
        if(interactivePaletteType != SmallInteractivePaletteType.None)
        {
            return _hiddenHierarchyInteractivesLabelsState[interactivePaletteType];
        }
        else
        {
            return _hiddenHierarchyLabelsState[speakerType];
        }
    }

    /// <summary>
    /// Uses the same selection rule as GetHiddenLabelState; the written flag persists because the
    /// dictionaries are never cleared.
    /// </summary>
    public void UpdateHiddenLabelState(bool state, SpeakerType speakerType, SmallInteractivePaletteType interactivePaletteType)
    {
        if(interactivePaletteType != SmallInteractivePaletteType.None)
        {
            _hiddenHierarchyInteractivesLabelsState[interactivePaletteType] = state;
        }
        else
        {
            _hiddenHierarchyLabelsState[speakerType] = state;
        }
    }

    /// <summary>
    /// Writes ShowSpeaker directly on the speakers in the controller's lists. In the
    /// NavmeshValidation palette all speakers are hidden first, and only those whose GameObject
    /// hash code equals that of an entry in NavMeshValidator.BrokenInteractives are shown again.
    /// Every other palette shows all speakers.
    /// </summary>
    private void FilterSpeakers(List<ObjectSpeaker> speakers, PaletteObjectType type)
    {
        if(type == PaletteObjectType.NavmeshValidation)
        {
            for (int i = 0; i < speakers.Count; i++)
            {
                speakers[i].ShowSpeaker = false;
            }

            for (int i = 0; i < NavMeshValidator.BrokenInteractives.Count; i++)
            {
                int index = speakers.FindIndex(a => a.gameObject.GetHashCode() == NavMeshValidator.BrokenInteractives[i].gameObject.GetHashCode());

                if (index >= 0)
                {
                    speakers[index].ShowSpeaker = true;
                }
            }
        }
        else
        {
            for (int i = 0; i < speakers.Count; i++)
            {
                speakers[i].ShowSpeaker = true;
            }
        }
    }

    private void InitTextEventContent()
    {
        InitTextEventLabel();
    }

    private void InitTextEventLabel()
    {
        UiTextEventLabel textEventLabel = Instantiate(UiTextEventLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        textEventLabel.Init(_speakers, PropertyLabelType.TextEvent);

        _uiPropertyLabels.Add(textEventLabel);
    }

    /// <summary>
    /// Picks one label from the data type of the first selected speaker only. The same-type check
    /// guarantees a shared speaker type, not a shared data type. The is-checks run in order and the
    /// first match wins. Vegetables get the three-label vegetable layout, and an unmatched data
    /// type adds nothing.
    /// </summary>
    private void InitInteractiveContent(SpeakerType type)
    {
        if (type == SpeakerType.InteractiveBuilding || type == SpeakerType.SmallInteractive)
        {
            if (_speakers.Count > 0)
            {
                ObjectSpeaker speaker = _speakers[0];
                InteractiveSpeaker interactiveSpeaker = speaker as InteractiveSpeaker;
                if (interactiveSpeaker != null)
                {
                    if (interactiveSpeaker.InteractiveBaseData is WaterSourceBaseData)
                        InitInteractiveLabel(PropertyLabelType.Water);
                    else if (interactiveSpeaker.InteractiveBaseData is CorpsePileData)
                        InitInteractiveLabel(PropertyLabelType.CorpsePile);
                    else if (interactiveSpeaker.InteractiveBaseData is DemolishBaseData)
                        InitInteractiveLabel(PropertyLabelType.Demolish);
                    else if (interactiveSpeaker.InteractiveBaseData is HangmanData)
                        InitInteractiveLabel(PropertyLabelType.Hangman);
                    else if (interactiveSpeaker.InteractiveBaseData is DestinationObjectData)
                        InitInteractiveLabel(PropertyLabelType.Destination);
                    else if (interactiveSpeaker.InteractiveBaseData is ChangeItemObjectData)
                        InitInteractiveLabel(PropertyLabelType.ChangeItem);
                    else if (interactiveSpeaker.InteractiveBaseData is ScavengeSpawnerData)
                        InitInteractiveLabel(PropertyLabelType.ScavengeSpawner);
                    else if(interactiveSpeaker.InteractiveBaseData is VegetableData)
                        InitVegetableContent();
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other labels, this one is initialized with only the first speaker cast to
    /// InteractiveSpeaker.
    /// </summary>
    private void InitInteractiveLabel(PropertyLabelType labelType)
    {
        UiInteractiveObjectLabel interactiveLabel = Instantiate(UiInteractiveObjectLabelPrefab, UiScrollRectObjectProperties.ContentHolder);
        interactiveLabel.Init(_speakers[0] as InteractiveSpeaker, labelType);

        _uiPropertyLabels.Add(interactiveLabel);
    }
    #endregion

    #region Input
    /// <summary>
    /// Case-insensitive substring match after trimming and NormalizePolishCharacters on both sides;
    /// an empty or whitespace search matches everything. Example: " Gate" against "Old Gate"
    /// becomes "gate" in "old gate", so true. A search longer than the label returns false before
    /// Contains runs.
    /// </summary>
    public bool IsLabelNameMatchingFilter(string labelName)
    {
        string input = SearchForObjectInputField.text.Trim();
        if (input == string.Empty)
            return true;
        input = input.ToLower().NormalizePolishCharacters();
        labelName = labelName.Trim().ToLower().NormalizePolishCharacters();

        if (input.Length > labelName.Length)
            return false;
        return labelName.Contains(input);
    }

    /// <summary>
    /// The argument is not read. Each selection entry of every hierarchy label re-runs
    /// RefreshVisibility, and IsLabelNameMatchingFilter reads the field's current text.
    /// </summary>
    public void UpdateOnInputValueChanged(string input)
    {
        for (int i = 0; i < _uiHierarchyLabels.Count; i++)
        {
            var selections = _uiHierarchyLabels[i].UiSelections;
            for (int j = 0, count = selections.Count; j < count; j++)
            {
                selections[j].RefreshVisibility();
            }
        }
    }

    /// <summary>
    /// Sets the static EditorHotkeysController.IsInputFieldActive flag. DeselctBrowserInputField
    /// clears it, so the two calls must be paired.
    /// </summary>
    public void SelectBrowserInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselctBrowserInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
    #endregion

    /// <summary>
    /// Rebuilds from ObjectSelector.SelectedSpeakers. Pass false to keep the existing hierarchy
    /// labels and refresh only their selected state.
    /// </summary>
    public void Refresh(bool refreshHierarchyContent = true)
    {
        Init(EditorSTF.ObjectSelector.SelectedSpeakers, refreshHierarchyContent);
    }
}
