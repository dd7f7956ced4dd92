/*
 * Drives the new-game-plus menu: an initial window of preset scenario buttons, and a main window
 * of setting sliders, an iron mode toggle and a character grid. ApplyScenarioSettings builds
 * settings from a ScenarioData and starts a new game at once; the scenario buttons are given this
 * component when they are created. The custom path goes through Apply, which builds settings from
 * the controls and hands them to UiNGPlusSelectMap; that window sets the layer and calls back
 * StartGameWithSelectedSettings. A snapshot taken when the main window first opens lets
 * ShowNewGameTypeChooseWindow detect changes, ask for confirmation and restore the controls.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiNewGamePlus : MonoBehaviour
{
    public GameObject Panel;
    public GameObject InitWindow;
    public GameObject MainWindow;
    public List<UiNewGamePlusSingleOption> Sliders;
    public Toggle Ironmode;
    public UiNewGamePlusSingleCharacters CharactersGrid;
    public List<ScenarioData> BasicScenarios = new List<ScenarioData>();
    public List<ScenarioData> ChallangeScenarios = new List<ScenarioData>();
    public List<ScenarioData> CustomScenarios = new List<ScenarioData>();
    public uint SurvivalistCharacterId = 13;
    public Transform BasicButtonsHolder;
    public Transform ChallangesButtonsHolder;
    public Transform CustomButtonsHolder;
    public UiScenarioButton UiScenarioButtonPrefab;
    public UiScenarioHeader UiScenarioHeaderPrefab;
    public Button StartGame;

    /// <summary>
    /// _startingGameSettings is the snapshot of the controls taken when the main window first
    /// opens, stored as raw slider indices; _selectedSettings is what Apply built for the map
    /// window and the game start.
    /// </summary>
    private StartingGameSettings _startingGameSettings;
    private StartingGameSettings _selectedSettings;
    private ModData _modData;

    /// <summary>
    /// Keeps InitButtons from creating headers and buttons a second time.
    /// </summary>
    bool _buttonsInitialized = false;

    public event Action OnWindowClosed;

    void Start()
    {
        // For players with saves older than the given version who never finished onboarding, marks
        // onboarding as finished and unlocks a fixed set of five character ids.
        if (StaticTagFinder.SaveGameSystem.HasOldSaves(ConsistentDataSaveGameRow.MinimalFakeOnboardingVersion) &&
            !StaticTagFinder.OnboardingManager.EverFinishedOnboarding)
        {
            StaticTagFinder.OnboardingManager.FinishOnboarding();
            List<uint> startingCharactersToUnlock = new List<uint>() { 0, 4, 12, 9, 2 };
            for (int i = 0; i < startingCharactersToUnlock.Count; i++)
            {
                StaticTagFinder.CharactersDatabase.CharacterUnlocked(startingCharactersToUnlock[i], true);
            }
        }

        // Works on a copy of the base game data; the same copy is passed to the map window in
        // Apply.
        _modData = SiegeModSaver.GetCopyOfModData(LoadingManager.BaseGameData);

        List<CharacterBaseData> ngPlusCharacters = new List<CharacterBaseData>(_modData.CharactersData);
        // The grid offers only characters flagged for new game plus, and the unlocked ids are
        // passed to it separately.
        ngPlusCharacters.RemoveAll(x => !x.IsNgPlusCharacter);

        CharactersGrid.CreateCharactersGrid(ngPlusCharacters, StaticTagFinder.CharactersDatabase.GetUnlockedCharacters(),
            OnCharacterSelected, OnCharacterDeselected);

        for (int i = 0; i < Sliders.Count; i++)
        {
            Sliders[i].Init();
        }

        UiTextTooltip tt = StartGame.GetComponent<UiTextTooltip>();
        // Just before the start button's tooltip shows, the tag is chosen: it asks the player to
        // select a character only while the button is disabled, and an enabled button gets an
        // empty tag.
        tt.OnTooltipPreshow += () => { tt.TooltipTranslationTag = StartGame.interactable ? string.Empty : "GuiSelectAnyCharacter"; };

        InitButtons();
    }

    void InitButtons()
    {
        if (!_buttonsInitialized)
        {
            InitHeader("GuiNewGameBasicScenariosHeader", BasicButtonsHolder);
            InitHeader("GuiNewGameChallengesHeader", ChallangesButtonsHolder);
            InitHeader("GuiNewGameCustomScenariosHeader", CustomButtonsHolder);

            ModData mdd = new ModData();
            string path = ModEditorConstants.BaseGamePathInResources;
            // Every scenario button receives the character list loaded from the base game's
            // CharactersDB.xml asset.
            List<CharacterBaseData> _originalCharacters = SiegeModSaver.LoadDataFromAsset<List<CharacterBaseData>>(path + "CharactersDB.xml", mdd.CharactersData); for (int i = 0; i < BasicScenarios.Count; i++)
            {
                UiScenarioButton scenario = Instantiate(UiScenarioButtonPrefab, BasicButtonsHolder);
                scenario.Init(BasicScenarios[i], this, _originalCharacters);
            }
            for (int i = 0; i < ChallangeScenarios.Count; i++)
            {
                UiScenarioButton scenario = Instantiate(UiScenarioButtonPrefab, ChallangesButtonsHolder);
                scenario.Init(ChallangeScenarios[i], this, _originalCharacters);
            }

            for (int i = 0; i < CustomScenarios.Count; i++)
            {
                UiScenarioButton scenario = Instantiate(UiScenarioButtonPrefab, CustomButtonsHolder);
                scenario.Init(CustomScenarios[i], this, _originalCharacters);
            }

            _buttonsInitialized = true;
        }
    }

    void InitHeader(string tag, Transform holder)
    {
        UiScenarioHeader header = Instantiate(UiScenarioHeaderPrefab, holder);
        header.Init(tag);
    }

    public void ApplyScenarioSettings(ScenarioData data)
    {
        // Builds fresh settings instead of editing shared ones, so nothing picked in the sliders
        // or the grid carries over.
        StartingGameSettings settings = new StartingGameSettings();
        settings.SetScenarioType(data.Type);
        settings.SetLayer(data.Layer);
        // The SetSetting calls below raise the new-game-plus flag again, so it ends up true either
        // way.
        settings.SetNGPlusMode(true);
        settings.SetIronmode(data.IronMode);
        settings.SetSetting(StartingGameSettingsSettingType.BattlesDifficulty, data.BattlesDifficulty);
        settings.SetSetting(StartingGameSettingsSettingType.ScavangeDifficulty, data.ScavengeDifficulty);
        settings.SetSetting(StartingGameSettingsSettingType.NumberOfBattles, data.BattlesNumber);
        settings.SetSetting(StartingGameSettingsSettingType.BattlesFrequency, data.BattlesFrequency);
        settings.SetSetting(StartingGameSettingsSettingType.StartingResources, data.StartingResources);
        settings.SetSetting(StartingGameSettingsSettingType.MapResources, data.ScavengeResources);
        settings.SetSetting(StartingGameSettingsSettingType.Weather, data.Weather);
        settings.SetSetting(StartingGameSettingsSettingType.Animals, data.Animals);
        // Replaces the list and copies each id, so the ScenarioData's list is not shared with the
        // game settings.
        settings.StartingCharacters = new List<uint>();
        for (int i = 0; i < data.StartCharacters.Count; i++)
        {
            settings.StartingCharacters.Add(data.StartCharacters[i]);
        }

        StaticTagFinder.StartingGameSettingsManager.SetStartingGameSettings(settings);
        // Starts the game directly, without the map selection window that Apply uses.
        StaticTagFinder.MainMenu.NewGameClick();
    }

    public void Apply()
    {
        StartingGameSettings settingsHolder = new StartingGameSettings();
        // Uses the mapped scales from each slider's Scale list, not raw indices.
        GetSettings(settingsHolder);
        _selectedSettings = settingsHolder;

        CloseWindow();
        // Passes the same settings object, so the layer the map window sets is the one
        // StartGameWithSelectedSettings hands over.
        StaticTagFinder.MainMenu.UiNGPlusSelectMap.InitWindow(_modData, _selectedSettings);

        Debug.Log(settingsHolder.ToString());
    }

    public void StartGameWithSelectedSettings()
    {
        StaticTagFinder.StartingGameSettingsManager.SetStartingGameSettings(_selectedSettings);
        StaticTagFinder.MainMenu.NewGameClick();
    }

    void RevertSettingsToDefault()
    {
        // Without a snapshot, because the main window was never opened, there is nothing to
        // restore.
        if (_startingGameSettings != null)
        {
            for (int i = 0; i < Sliders.Count; i++)
            {
                // The snapshot holds raw slider indices cast to the enum, so casting back to int
                // restores each slider's position.
                Sliders[i].Slider.value = (int)_startingGameSettings.GetSettingValue(Sliders[i].SettingType);
            }
            Ironmode.isOn = _startingGameSettings.Ironmode;
            CharactersGrid.DisableAll();
        }
    }

    void GetSettings(StartingGameSettings settingsHolder, bool flatScale = false)
    {
        for (int i = 0; i < Sliders.Count; i++)
        {
            // With flatScale the raw slider index is cast to StartingGameSettingsScale; otherwise
            // CurrentScale maps it through the slider's Scale list, so index 1 picks Scale[1].
            settingsHolder.SetSetting(Sliders[i].SettingType,
                flatScale ? (StartingGameSettingsScale)Sliders[i].Slider.value : Sliders[i].CurrentScale);
        }
        // Assigned directly, so unlike SetIronmode this does not touch the new-game-plus flag; the
        // slider loop above has already raised it.
        settingsHolder.Ironmode = Ironmode.isOn;
        settingsHolder.SetScenarioType(ScenarioType.NewGamePlus);
        // Assigns the list the grid returns; no separate copy is made here.
        settingsHolder.StartingCharacters = CharactersGrid.GetSelectedCharacters();
    }

    void Update()
    {
        // Escape closes the whole panel and fires the close callbacks.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseWindow();
        }
    }

    public void ShowWindow(Action onCloseAction)
    {
        Panel.SetActive(true);
        InitWindow.SetActive(true);
        MainWindow.SetActive(false);
        // Each call adds another subscriber, and CloseWindow invokes every one added so far.
        OnWindowClosed += onCloseAction;
    }

    public void ShowNewGameTypeChooseWindow()
    {
        StartingGameSettings settingsHolder = new StartingGameSettings();
        GetSettings(settingsHolder, true);

        // Compares raw slider indices, iron mode and selected characters against the snapshot, and
        // asks for confirmation on any difference; a null snapshot makes Equals return false, so
        // it also asks.
        if (!settingsHolder.Equals(_startingGameSettings))
        {
            StaticTagFinder.UiWindowDecision.Init(FinalizeShowNewGameTypeChooseWindow, LanguageManager.Translate("GuiOptionsCancelConfirmation"));
        }
        else
        {
            FinalizeShowNewGameTypeChooseWindow();
        }
    }

    private void FinalizeShowNewGameTypeChooseWindow()
    {
        // Restores the controls to the snapshot before closing, so the next visit starts from it.
        RevertSettingsToDefault();
        CloseWindow();
        StaticTagFinder.MainMenu.ShowNewGamePlusWindow();
    }

    public void ShowMainWindow()
    {
        InitWindow.SetActive(false);
        MainWindow.SetActive(true);
        if (_startingGameSettings == null)
        {
            // The first opening fixes the snapshot in raw slider indices; later openings keep it.
            _startingGameSettings = new StartingGameSettings();
            GetSettings(_startingGameSettings, true);
        }
    }

    public void ShowCustomScenarioButtonClick()
    {
        InitWindow.SetActive(false);
        StaticTagFinder.MainMenu.UiModSelector.InitWindowAs(false);
    }

    public void CloseWindow()
    {
        Panel.SetActive(false);

        if (OnWindowClosed != null)
        {
            OnWindowClosed();
        }
    }

    public void StartNormalGame()
    {
        StaticTagFinder.MainMenu.NewGameClick();
    }

    private void OnCharacterSelected()
    {
        // The start button stays enabled up to the maximum count, and at exactly the maximum every
        // unticked field stops accepting selection.
        StartGame.interactable = CharactersGrid.GetSelectedCharacters().Count <= CharacterConstants.MaxCharactersCount;
        if (CharactersGrid.GetSelectedCharacters().Count == CharacterConstants.MaxCharactersCount)
        {
            CharactersGrid.SetTogleInteractable(false);
        }
    }

    private void OnCharacterDeselected()
    {
        // Starting needs at least one character; after any deselection all fields accept selection
        // again, since the count is now below the maximum.
        StartGame.interactable = CharactersGrid.GetSelectedCharacters().Count > 0;
        CharactersGrid.SetTogleInteractable(true);
    }
}
