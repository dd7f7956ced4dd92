/*
 * Runs the night-choices window, where every playable character gets a night job and at most one
 * is picked to scavenge. Opening the window gathers the characters, picks a default scavenger,
 * reuses or builds one panel per character and pre-clicks a job toggle on each. The panels call
 * back into SelectCharacter and DeselectScavenger, which change _scavengeCharacter and refresh the
 * start button. GoClick either ends the night through a fade, or switches to a second view showing
 * the scavenger's backpack and the map. StartScavengeClick then sends everyone to their jobs and
 * fades into Scavenge mode, which the action registered in Start is tied to.
 */
using System.Collections.Generic;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiWindowNightChoices : UiBaseWindow
{
    public UiNightTaskCharacterPanel UiCharacterButtonPrefab;
    public Transform CharacterButtonsHolder;

    public GameObject ScavengerPanel;
    public GameObject CharactersSelectPanel;
    public GameObject MapPanel;
    
    public TextMeshProUGUI StartScavengeButtonText;
    public TextMeshProUGUI BackButtonText;
    public Button StartNightButton;
    public TextMeshProUGUI StartNightButtonText;
    public TextMeshProUGUI HeaderScavengeText;
    public TextMeshProUGUI InventoryHeaderText;
    public Transform MapHolder;
    public UiScouting UiScouting;
    
    /// <summary>
    /// Panels are kept between openings and matched to _characters by index, so a surviving panel
    /// can be rebound to a different character.
    /// </summary>
    private List<UiNightTaskCharacterPanel> _characterPanels = new List<UiNightTaskCharacterPanel>();
    private List<Character> _characters;
    /// <summary>
    /// Null means nobody scavenges tonight; GoClick, DisableBackpack and
    /// StartExploringWithSelectedCharacter all branch on this.
    /// </summary>
    private Character _scavengeCharacter;
    
    private NightChoicesManager _nightChoicesManager => StaticTagFinder.NightChoicesManager;
    private ScavengeSpawner _selectedSpawner;
    /// <summary>
    /// False while OpenThisWindow pre-clicks toggles, so any select or deselect callback raised
    /// during setup leaves the chosen default scavenger untouched.
    /// </summary>
    private bool _deselectOrSelectScavengerAllowed;
    public bool IsScavengerPanelOn { get; private set; }

    public Image CharacterPortrait;
    public Transform PlayerBackpackSlotsHolder;
    private List<InventorySlot> _backpackInventorySlots = new List<InventorySlot>();
    public GameObject BastionIssuesPanel;
    public TextMeshProUGUI BastionIssuesText; 
    public Transform BastionissuesHolder;
    private List<UiBastionIssue> _uiBastionIssues = new List<UiBastionIssue>();
    /// <summary>
    /// The bastion issue rows are built once on first need and then only shown or hidden.
    /// </summary>
    private bool _issuesInitialized;

    private void Start()
    {
        // Ties StartExploringWithSelectedCharacter to the Scavenge game mode, which both fade-end
        // handlers below switch to.
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, true, StartExploringWithSelectedCharacter, GameMode.NightChoices);
        HeaderScavengeText.text = LanguageManager.Translate("NightJobSelectScavengePointHeader");
        StartScavengeButtonText.text = LanguageManager.Translate("NightJobStartScavengingButton");
        InventoryHeaderText.text = LanguageManager.Translate("GuiBackpackHeaderText");
        BackButtonText.text = LanguageManager.Translate("GuiBack");
        BastionIssuesText.text = LanguageManager.Translate("BastionIssuesHeader");
    }

    /// <summary>
    /// With a scavenger it starts the scavenge, telling it whether the game came straight from
    /// NightChoices; without one it sets the clock and starts a new day instead.
    /// </summary>
    private void StartExploringWithSelectedCharacter()
    {
        if (_scavengeCharacter != null)
        {
            StaticTagFinder.ScavengeManager.StartScavenge(_scavengeCharacter, StaticTagFinder.GameModeManager.PreviousMode == GameMode.NightChoices);
        }
        else
        {
            StaticTagFinder.ScavengeManager.SetClockAndStartNewDay(false);
        }
    }

    public void GoClick()
    {
        if (_scavengeCharacter == null) //fade to end all night choices
        {
            // Jobs are committed before the window closes; the Scavenge mode change then happens
            // in OnStayInCastleFadeEnds once the fade reports back.
            _nightChoicesManager.SendCharactersToNightJob(_characters);
            StaticTagFinder.FadeController.InitFade(StaticTagFinder.FadeController.StayInCastleFade, null, OnStayInCastleFadeEnds);
            CloseWindow(null, true);
            ScavengerPanel.SetActive(false);
            CharactersSelectPanel.SetActive(true);
            IsScavengerPanelOn = false;
        }
        else // just select and active inventory for future scavenger
        {
            // This branch has a non-null scavenger, which SetCharacterPanel and SetInventorySlots
            // both dereference.
            SetPanelState(false);
            SetCharacterPanel();
            SetInventorySlots();
            StaticTagFinder.CommonInventory.OpenCommonInventory(false, true);
            IsScavengerPanelOn = true;   
        }
        
        // Both branches change IsScavengerPanelOn, so the alert display is refreshed after either.
        StaticTagFinder.AlertManager.UiAlertLevel.RefreshActivity();
        StaticTagFinder.AlertManager.UiAlertLevel.RefreshArrowsAndGlow();
    }

    public void StartScavengeClick()
    {
        _nightChoicesManager.SendCharactersToNightJob(_characters);

        // Needs a spawner selected on the map; it is kept so GetSelectedScavengeSpawnPoint can
        // report its position later.
        _selectedSpawner = UiManager.Instance.UiMap.GetSelectedScavengeSpawner();
        StaticTagFinder.CameraSystem.SetCameraYRotation(_selectedSpawner.InteractiveData);
        
        FadeParams fade = StaticTagFinder.FadeController.StayInCastleFade;

        StaticTagFinder.CommonInventory.CloseCommonInventory(false, false, true);
        
        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[0]);
        CloseWindow(null, true);
        // The Scavenge mode change happens in OnStayInCastleFadeInEnds, while unblocking the
        // camera and starting time happen in OnGoScavengeFadeOutEnds.
        StaticTagFinder.FadeController.InitFade(fade, OnGoScavengeFadeOutEnds, OnStayInCastleFadeInEnds);
        DisableBackpack();
    }

    /// <summary>
    /// Returns to the character-select view while keeping the chosen scavenger and their backpack
    /// contents.
    /// </summary>
    public void BackClick()
    {
        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[1]);
        StaticTagFinder.CommonInventory.CloseCommonInventory(false, false, true);
        SetPanelState(true);

        IsScavengerPanelOn = false;
        StaticTagFinder.AlertManager.UiAlertLevel.RefreshActivity();
        
        DisableBackpack();
    }

    private void DisableBackpack()
    {
        if (_scavengeCharacter != null)
        {
            _scavengeCharacter.Equipment.Backpack.ActiveInventory = false;    
        }
    }

    /// <summary>
    /// One flag switches between the two views, so the select panel and the scavenger panel plus
    /// map are never shown together.
    /// </summary>
    void SetPanelState(bool isItCharactersSelect)
    {
        UiManager.Instance.SetTimeWheelVisbility(!isItCharactersSelect);
        ScavengerPanel.SetActive(!isItCharactersSelect);
        
        CharactersSelectPanel.SetActive(isItCharactersSelect);
        MapPanel.SetActive(!isItCharactersSelect);

        if (!isItCharactersSelect)
        {
            StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.ScavengePreparation, false);
        }
    }

    /// <summary>
    /// Reached only from GoClick's no-scavenger path, so the Scavenge mode change here leads to a
    /// new day rather than a scavenge.
    /// </summary>
    private void OnStayInCastleFadeEnds()
    {
        //skip scavenge and delay next scavange start
        StaticTagFinder.GameModeManager.ChangeGameMode(GameMode.Scavenge);
        // The pause state is re-evaluated only after the mode has changed.
        TimeController.UpdatePauseState();
        ActivateCharacterPanel();
    }

    private void OnStayInCastleFadeInEnds()
    {
        //enter to scavenge mode
        StaticTagFinder.GameModeManager.ChangeGameMode(GameMode.Scavenge);
        TimeController.UpdatePauseState();
        ActivateCharacterPanel();
    }

    private void ActivateCharacterPanel()
    {
        // The parent of the cards holder is enabled, not the holder itself.
        UiManager.Instance.CharacterCardsHolder.parent.gameObject.SetActive(true);
        UiManager.Instance.UiCharacterInventory.gameObject.SetActive(true);
    }

    private void OnGoScavengeFadeOutEnds()
    {
        ActivateCharacterPanel();
        CameraSystem.UnblockCamera();
        TimeController.StartTime();
    }

    protected override void CloseThisWindow(Character character)
    {
        WantToBeActive = false;
        ChangeActivity();
    }

    /// <summary>
    /// The order matters: _characters must be loaded before GetDefaultCharacterForScavenge, and the
    /// default scavenger must exist before InitCharacterButtons, which compares every character's
    /// Id with it.
    /// </summary>
    protected override void OpenThisWindow(Character Character)
    {
        WantToBeActive = true;
        StaticTagFinder.GlobalEventController.UiWeather.ChangeSunMoonToDayOrNight(false);
        ChangeActivity();
        RefreshBastionIssues();
        
        _deselectOrSelectScavengerAllowed = false;
        _characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        SetPanelState(true);

        UiManager.Instance.SetTimeWheelVisbility(false);
        MoveMap();
        
        _scavengeCharacter = GetDefaultCharacterForScavenge();

        // Kept disabled until UpdateButtonAndCharacterStatuses checks that every panel has a job.
        StartNightButton.interactable = false;

        InitCharacterButtons();
        UpdateButtonAndCharacterStatuses();

        UiManager.Instance.UiMap.OpenScavengeSelectMap(_scavengeCharacter);
        
        // Player clicks on the panels count only from here on.
        _deselectOrSelectScavengerAllowed = true;
        
        UpdateAllSleepInBedAndScoutingButtons();

        // The map image is shared, so it is reparented under this window's MapHolder and centred
        // each time the window opens.
        void MoveMap()
        {
            RectTransform mapImage = UiManager.Instance.UiMap.MapImageHolder;
            mapImage.SetParent(MapHolder);
            mapImage.anchoredPosition = Vector2.zero;
        }
    }

    private void InitCharacterButtons()
    {
        _nightChoicesManager.Init();
        
        // Dead characters' panels are collected first and removed in a second loop, so
        // _characterPanels is not modified while it is being iterated.
        List<UiNightTaskCharacterPanel> panelsToDestroy = new List<UiNightTaskCharacterPanel>();
        for(int i = 0; i < _characterPanels.Count; i++) //turn off and destroy dead character buttons
        {
            _characterPanels[i].gameObject.SetActive(false);
            if (_characterPanels[i].Character.IsAlive == false)
            {
                panelsToDestroy.Add(_characterPanels[i]);
            }
        }
        
        for (int i = 0; i < panelsToDestroy.Count; i++)
        {
            _characterPanels.Remove(panelsToDestroy[i]);
            Destroy(panelsToDestroy[i].gameObject);
        }
        
        for(int i = 0; i < _characters.Count; i++) //update or create alive character buttons
        {
            // Example: 3 stored panels, one dead and removed, leaves 2; with 3 living characters,
            // panels 0 and 1 are rebound to characters 0 and 1 and a new panel is made for
            // character 2.
            if (_characterPanels.Count <= i)
            {
                CreateCharacterButton(_characters[i]);
            }
            else
            {
                UpdateCharacterButton(_characterPanels[i], _characters[i]);
            }
        }
        List<UiNightTaskCharacterPanel> uiPanelsSortedByCriticalLevelsAndHealingState = GetCharacterPanelsSortedByCriticalLevelsAndHealingState();
        // Beds are the dormitory's sleeping spots; with no dormitory every character skips the bed
        // branch.
        int beds;
        if (StaticTagFinder.DormitoryObject != null)
        {
            beds = StaticTagFinder.DormitoryObject.BedSleepingManager.SleepingSpots.Count;    
        }
        else
        {
            beds = 0;
        }
                
        // Jobs are pre-assigned in sorted order: the scavenger gets Scavenge, then beds go out
        // until none are left, then ground sleeping, then scouting, if enabled. Example: four
        // characters, two beds and the scavenger sorted second gives beds to the first and third,
        // and the fourth sleeps on the ground. If neither fallback is enabled the fourth keeps no
        // job, and the start button stays disabled.
        for (int i = 0; i < uiPanelsSortedByCriticalLevelsAndHealingState.Count; i++)
        {
            UiNightTaskCharacterPanel panel = uiPanelsSortedByCriticalLevelsAndHealingState[i];
            Character character = uiPanelsSortedByCriticalLevelsAndHealingState[i].Character;

            if (character.Id == _scavengeCharacter.Id)
            {
                UiNightChoiceToggle toggle = panel.UiNightChoiceToggles.Find(x => x.NightJob == NightJob.Scavenge);
                toggle.ClickToggleExternally();
            }
            else if(beds > 0)
            {
                UiNightChoiceToggle toggle = panel.UiNightChoiceToggles.Find(x => x.NightJob == NightJob.SleepInBed);
                toggle.ClickToggleExternally();
                beds--;
            }
            else if (NightChoicesManager.EnabledSleepingOnGround)
            {
                UiNightChoiceToggle toggle = panel.UiNightChoiceToggles.Find(x => x.NightJob == NightJob.SleepOnGround);
                toggle.ClickToggleExternally();
            }
            else if(NightChoicesManager.EnabledScouting)
            {
                UiNightChoiceToggle toggle = panel.UiNightChoiceToggles.Find(x => x.NightJob == NightJob.Scout);
                toggle.ClickToggleExternally();
            }
        }
    }

    /// <summary>
    /// Orders panels so that characters with a healing item applied come first, then those with
    /// fatigue, health or hit points at a critical level, then everyone else. Each group keeps
    /// _characterPanels order and each panel appears once, so the neediest get beds first.
    /// </summary>
    private List<UiNightTaskCharacterPanel> GetCharacterPanelsSortedByCriticalLevelsAndHealingState()
    {
        List<UiNightTaskCharacterPanel> sortedPanels = new List<UiNightTaskCharacterPanel>();
        
        for (int i = 0; i < _characterPanels.Count; i++)
        {
            UiNightTaskCharacterPanel panel = _characterPanels[i];
            if (panel.Character.Statistics.HasHealingSicnknessItemApplied || panel.Character.Statistics.HasHealingWoundsItemApplied)
            {
                sortedPanels.Add(panel);
            }
        }
        
        for (int i = 0; i < _characterPanels.Count; i++)
        {
            // Characters already placed in the healing group are skipped so they are not added
            // twice.
            if (sortedPanels.Contains(_characterPanels[i]))
            {
                continue;
            }
            
            if (!_characterPanels[i].Character.Statistics.IsStatisticNotOnCriticalLevel(BaseStats.Fatigue) ||
                !_characterPanels[i].Character.Statistics.IsStatisticNotOnCriticalLevel(BaseStats.Health) ||
                !_characterPanels[i].Character.Statistics.IsStatisticNotOnCriticalLevel(BaseStats.HitPoints))
            {
                sortedPanels.Add(_characterPanels[i]);
            }
        }

        for (int i = 0; i < _characterPanels.Count; i++)
        {
            if (!sortedPanels.Contains(_characterPanels[i]))
            {
                sortedPanels.Add(_characterPanels[i]);    
            }
        }

        return sortedPanels;
    }

    private void UpdateCharacterButton(UiNightTaskCharacterPanel uiCharacterButton, Character character)
    {
        // Callbacks capture this character, so a rebound panel reports its new character.
        uiCharacterButton.Init(character, () => SelectCharacter(character), () => DeselectScavenger(character));
    }

    private void CreateCharacterButton(Character character)
    {
        UiNightTaskCharacterPanel uiCharacter =
            Instantiate(UiCharacterButtonPrefab, CharacterButtonsHolder);
        // Appended to keep panel index i aligned with _characters[i] for the next opening.
        _characterPanels.Add(uiCharacter);
        uiCharacter.Init(character, () => SelectCharacter(character), () => DeselectScavenger(character));
    }

    private void SelectCharacter(Character character)
    {
        // Ignored during window setup; otherwise the clicked character replaces any current
        // scavenger.
        if (_deselectOrSelectScavengerAllowed)
        {
            _scavengeCharacter = character;
            UpdateButtonAndCharacterStatuses();
        }
    }

    private int GetIndexOfSelectedCharacter()
    {
        for(int i = 0; i < _characterPanels.Count; i++)
        {
            if (_characterPanels[i].Character == _scavengeCharacter)
                return i;
        }
        // Zero is returned both when the scavenger is on the first panel and when no panel
        // matches.
        return 0;
    }

    private void DeselectScavenger(Character character)
    {
        if (_deselectOrSelectScavengerAllowed)
        {
            // Only the current scavenger is cleared, and their backpack is emptied into the common
            // inventory first; statuses are refreshed either way.
            if (_scavengeCharacter == character)
            {
                StaticTagFinder.CommonInventory.TakeAllItemsFromBackpack(character.Equipment);
                _scavengeCharacter = null;
            }
            
            UpdateButtonAndCharacterStatuses();
        }
    }

    public void UpdateButtonAndCharacterStatuses()
    {
        for(int i =0; i< _characterPanels.Count;i++)
        {
            _characterPanels[i].RefreshStatuses();
        }
        
        // Enabled only when no panel is left at NightJob.None; with no panels at all Exists is
        // false, so the button is enabled.
        StartNightButton.interactable = !_characterPanels.Exists(x => x.GetSelectedNightJob() == NightJob.None);
        
        // The label asks for more choices, says a character will be sent, or begins the night, in
        // that priority.
        if (!StartNightButton.interactable)
        {
            StartNightButtonText.text = LanguageManager.Translate("NightJobChooseNightActionsButton");
        }
        else if (_scavengeCharacter != null)
        {
            StartNightButtonText.text = LanguageManager.Translate("NightJobSendCharacterButton");    
        }
        else
        {
            StartNightButtonText.text = LanguageManager.Translate("NightJobBeginNightButton");    
        }
        
        UpdateAllSleepInBedAndScoutingButtons();
        
        UiScouting.Refresh();
    }

    /// <summary>
    /// Searches every panel for Scavenge before any for Scout, then falls back to the first panel,
    /// so at least one panel must exist.
    /// </summary>
    public Character GetFirstScavengeOrScoutCharacter()
    {
        for (int i = 0; i < _characterPanels.Count; i++)
        {
            NightJob nightJob = _characterPanels[i].GetSelectedNightJob();
            if (nightJob == NightJob.Scavenge)
            {
                return _characterPanels[i].Character;
            }
        }
        
        for (int i = 0; i < _characterPanels.Count; i++)
        {
            NightJob nightJob = _characterPanels[i].GetSelectedNightJob();
            if (nightJob == NightJob.Scout)
            {
                return _characterPanels[i].Character;
            }
        }

        return _characterPanels[0].Character;
    }
    
    public NightJob GetSelectedNightJobForCharacter(Character character)
    {
        for(int i = 0; i < _characterPanels.Count; i++)
        {
            // Matches by Id rather than by reference; a character with no panel gets
            // NightJob.None.
            if (_characterPanels[i].Character.Id == character.Id)
            {
                var characterPanel = _characterPanels[i];
                return characterPanel.GetSelectedNightJob();
            }
        }
        return NightJob.None;
    }

    bool IsAnyCharacterSelectedForNightJob(NightJob nightJob)
    {
        for (int i = 0; i < _characterPanels.Count; i++)
        {
            if (_characterPanels[i].GetSelectedNightJob() == nightJob)
            { return true; }
        }
        return false;
    }

    public int GetSelectedNightJobsCount(NightJob nightJob)
    {
        int number = 0;
        for (int i = 0; i < _characterPanels.Count; i++)
        {
            if (_characterPanels[i].GetSelectedNightJob() == nightJob)
            {
                number++;
            }
        }
        return number;
    }

    /// <summary>
    /// Shuffling first means characters with equal backpack slots end up in random order after the
    /// descending sort by slots.
    /// </summary>
    Character GetDefaultCharacterForScavenge()
    {
        List<Character> characters = new List<Character>(_characters);

        characters.Shuffle();
        characters.Sort((x,y) => y.Equipment.Backpack.Slots.CompareTo(x.Equipment.Backpack.Slots));

        int yellowConditionLevel = 2;

        // First choice: the largest backpack whose five statistic states are all below
        // yellowConditionLevel and who has no healing item applied. Example: B with 12 slots and
        // hunger at the level, A with 8 slots and all fine; sorted B, A, B fails, so A is picked.
        Character goodCharacter = characters.Find(x =>
            StatisticsManager.GetStateFromSituationEnum(x.Statistics.GetFatigueStatistics()) < yellowConditionLevel &&
            StatisticsManager.GetStateFromSituationEnum(x.Statistics.GetHitPointsStatistics()) < yellowConditionLevel &&
            StatisticsManager.GetStateFromSituationEnum(x.Statistics.GetHealthStatistics()) < yellowConditionLevel &&
            StatisticsManager.GetStateFromSituationEnum(x.Statistics.GetThirstStatistics()) < yellowConditionLevel &&
            StatisticsManager.GetStateFromSituationEnum(x.Statistics.GetHungerStatistics()) < yellowConditionLevel && 
            x.Statistics.HasHealingSicnknessItemApplied == false && x.Statistics.HasHealingWoundsItemApplied == false);

        if (goodCharacter == null)
        {
            // Second choice: anyone with thirst or hunger exactly at that level, other statistics
            // unchecked.
            goodCharacter = characters.Find(x =>
                StatisticsManager.GetStateFromSituationEnum(x.Statistics.GetThirstStatistics()) ==
                yellowConditionLevel ||
                StatisticsManager.GetStateFromSituationEnum(x.Statistics.GetHungerStatistics()) ==
                yellowConditionLevel);
        }

        if (goodCharacter == null)
        {
            // Third choice: anyone with no statistic at a critical level.
            goodCharacter = characters.Find(x => x.Statistics.IsAnyStatisticOnCriticalLevel(true) == false);
        }
        
        // Last fallback is the largest backpack, so the character list must not be empty.
        return goodCharacter ?? characters[0];
    }

    /// <summary>
    /// Checks Scavenge on every panel before Scout and returns null when neither job is chosen.
    /// </summary>
    public Inventory GetFirstScavengeOrGuardProperInventory(Item item = null)
    {
        for (int i = 0; i < _characterPanels.Count; i++)
        {
            NightJob nightJob = _characterPanels[i].GetSelectedNightJob();
            if (nightJob == NightJob.Scavenge)
            {
                return _characterPanels[i].Character.Equipment.Backpack;
            }
        }
        
        for (int i = 0; i < _characterPanels.Count; i++)
        {
            NightJob nightJob = _characterPanels[i].GetSelectedNightJob();
            if (nightJob == NightJob.Scout)
            {
                return _characterPanels[i].Character.Equipment.Backpack;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Valid only while a scavenger is selected.
    /// </summary>
    public Inventory GetActualCharacterInventory()
    {
        return _scavengeCharacter.Equipment.Backpack;
    }

    public void UpdateAllSleepInBedAndScoutingButtons()
    {
        // Counts characters currently set to SleepInBed; the total is then written into every
        // SleepInBed and Scout toggle's label.
        short number = 0;

        for (int i = 0; i < _characterPanels.Count; i++)
        {
            var panel = _characterPanels[i];

            if (panel.GetSelectedNightJob() == NightJob.SleepInBed)
            {
                number++;
            }
        }
        
        for (int i = 0; i < _characterPanels.Count; i++)
        {
            var panel = _characterPanels[i];
            var toggles = panel.UiNightChoiceToggles.FindAll(x => x.NightJob == NightJob.SleepInBed || x.NightJob == NightJob.Scout );

            for (int j = 0; j < toggles.Count; j++)
            {
                // Example: two characters choosing the bed gives every matching toggle the count 2
                // with the same label key.
                toggles[j].ChangeLabel("NightJobSleepInBed", number);
            } 
        }
    }

    public Character GetSelectedScavenger()
    {
        return _scavengeCharacter;
    }

    protected override void RefreshThisWindow()
    {
       
    }

    /// <summary>
    /// Valid only after StartScavengeClick has stored a spawner.
    /// </summary>
    public Vector3 GetSelectedScavengeSpawnPoint()
    {
       return _selectedSpawner.transform.position;
    }

    void SetCharacterPanel()
    {
        CharacterPortrait.sprite = _scavengeCharacter.Avatar;
    }

    void SetInventorySlots()
    {
        // Old slot objects are destroyed before new ones are made, so slots do not pile up across
        // scavenger changes.
        for (int i = 0; i < _backpackInventorySlots.Count; i++)
        {
            Destroy(_backpackInventorySlots[i].gameObject);
        }
        _backpackInventorySlots.Clear();

        _backpackInventorySlots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(
            InteractiveConstants.MaxCharacterInventorySlots, _scavengeCharacter.Equipment.Backpack,
            PlayerBackpackSlotsHolder);

        // The backpack is activated and given its slots before it is asked to show items in them.
        _scavengeCharacter.Equipment.Backpack.ActiveInventory = true;
        _scavengeCharacter.Equipment.Backpack.AssignInventorySlots(_backpackInventorySlots);
        _scavengeCharacter.Equipment.Backpack.ShowItemsInInventorySlots(true);
    }
    
    private void RefreshBastionIssues()
    {
        List<BastionIssue> issues = BastionStatusChecker.GetBastionIssues(StaticTagFinder.BastionManager.CurrentData);
        // The panel appears only after the bastion button has stopped flashing at first appearance
        // and when at least one issue exists.
        bool hasTutorialWindowOpenedAtLeastOnce = !StaticTagFinder.BastionManager.UiWindow.UiBastionButton.FlashAtFirstAppearance;
        bool hasIssues = issues.Count > 0;
        BastionIssuesPanel.SetActive(hasTutorialWindowOpenedAtLeastOnce && hasIssues);

        if (hasTutorialWindowOpenedAtLeastOnce == false || hasIssues == false)
        {
            return;
        }

        if (_issuesInitialized == false)
        {
            // One row per BastionIssue value, created once and reused on later openings.
            BastionIssue[] values = (BastionIssue[])System.Enum.GetValues(typeof(BastionIssue));

            for (int i = 0; i < values.Length; i++)
            {
                UiBastionIssue uiIssue = Instantiate(StaticTagFinder.BastionManager.UiWindow.UiBastionIssuePrefab, BastionissuesHolder);
                uiIssue.Init(values[i]);
                _uiBastionIssues.Add(uiIssue);
            }
            
            _issuesInitialized = true;
        }

        int activeIssuesCounter = 0;
        // At most five rows are shown, in enum order. Example: seven current issues shows the
        // first five and hides the rest; rows whose issue is absent are hidden without using up
        // the limit.
        int maxActiveIssues = 5;
        
        for (int i = 0; i < _uiBastionIssues.Count; i++)
        {
            UiBastionIssue issue = _uiBastionIssues[i];
            if (activeIssuesCounter < maxActiveIssues)
            {
                issue.SetActiveState(issues.Contains(issue.BastionIssue));
                if (issue.IsActive)
                {
                    activeIssuesCounter++;
                }
            }
            else
            {
                _uiBastionIssues[i].SetActiveState(false);
            }
        }
    }
}
