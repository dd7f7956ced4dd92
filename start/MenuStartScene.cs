// The scene MenuStart, the main menu: its root objects, from the game's own classes.
// What a player clicks (paths for `click`/`type`/`show`):
//   MainMenu/Buttons/{Continue, NewGame, Load, Options, Editor, Credits, Exit}
//   Options/{Apply, Cancel, Defaults, Keybinds, ResetTutorials}; Options/Graphics/{Preset, Resolution, DisplayMode, VSync};
//   Options/Sound/{Master, Music, Sfx} (type a value 0-10); Options/Other/Language (click it, then Language/List/<language>)
//   Keybinds/{Apply, Cancel, Defaults, Unbind}, Keybinds/List/<action>/{Primary, Secondary} then `key <KeyCode>`
//   NewGame/Scenarios/{Basic, Challenges, Custom}/<scenario type>, NewGame/{Close}; NewGame/Settings/{Apply, Back, Ironmode,
//   <slider>, Characters/Character<id>}; SelectMap/{Start, Back, Marks/Spawn<id>}
//   LoadGame/Saves/<game folder>/{Save/Load, Save/Remove, Save/Day, Old/Remove}, LoadGame/Close
//   ModSelector/{Back, Close, Create}, ModSelector/Local/List/<scenario folder>/{Open, Remove}
//   Credits/Back; Decision/{Yes, No} (the shared question window)
using System.Collections.Generic;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class MenuStartScene
    {
        public static void Build()
        {
            // Build makes every root object of the menu scene, one after another. The main menu is
            // created before the windows it opens, so its references to them are filled in at the
            // end, once those windows exist.
            Camera camera = Make.Root<Camera>("Main Camera");
            camera.gameObject.tag = "MainCamera";
            Make.EventSystem();
            Make.Root<SceneLoader>("SceneLoader");
            Instance("ProjectDataHolder");
            Make.Root<SaveGameSystem>("SaveGameSystem");
            Make.Root<ControlsManager>("ControlsManager");
            Make.Root<MenuOptions>("MenuOptions");
            Instance("AudioController");
            // The copy is renamed, so this root is named GlobalSoundList instead of after the
            // Resources path it came from.
            Instance("_SfxManagerGlobalSoundList").name = "GlobalSoundList";
            // IntroController is IntroScene's: a copy here would be a second listener of the intro's load
            // (a later copy destroys itself but its Awake still subscribes).

            Canvas canvas = Make.Canvas("Canvas", "MainCanvas");
            Transform ui = canvas.transform;
            // The flag is set on the windows manager of this scene only. The gameplay scene's
            // options window is built by Options, but this flag is not part of it.
            Make.Child<_UiWindowsManager>(ui, "WindowsManager").IsInMainMenu = true;
            Tooltips(ui, canvas);

            // The main menu gets only the windows that are assigned to it below. Options and
            // NewGame are built without handing their result to it.
            MainMenu menu = MainMenu(ui);
            Options(ui);
            NewGame(ui);
            menu.UiNGPlusSelectMap = SelectMap(ui);
            menu.UiLoadGameWindowHolder = LoadGame(ui);
            menu.UiCredits = Credits(ui);
            // This is the selector prefab, not an object in the scene. The summary of ModSelector
            // describes where it is created.
            menu.UiModSelectorPrefab = ModSelector().GetComponent<UiModSelector>();
        }

        /// <summary>A copy of a prefab registered under a Resources path, named as the prefab.</summary>
        static GameObject Instance(string path)
        {
            // If nothing is registered under the path, Resources.Load returns null and Instantiate
            // throws. A missing prefab stops the whole build at this line.
            GameObject go = Object.Instantiate(Resources.Load<GameObject>(path));
            // Naming the copy after the path drops the "(Clone)" suffix that Instantiate adds.
            go.name = path;
            return go;
        }

        static TextMeshProUGUI Label(Transform parent, string name, string tag) { return MenuPrefabs.Translated(parent, name, tag); }

        static Button Button(Transform parent, string name, string labelTag, UnityEngine.Events.UnityAction onClick)
        {
            Button button = Make.Button(parent, name, onClick);
            // A null tag adds no label. SelectMap passes null and adds its own "Text" child, so
            // passing a tag there would give two children named "Text".
            if (labelTag != null) Label(button.transform, "Text", labelTag);
            return button;
        }

        static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        // ---- the main menu ----

        static MainMenu MainMenu(Transform ui)
        {
            GameObject go = Make.Child(ui, "MainMenu");
            MainMenu menu = go.AddComponent<MainMenu>();
            menu.Logo = Make.Child<Image>(go.transform, "Logo");
            menu.DefaultLogo = Resources.Load<Sprite>("Logo");
            menu.DemoLogo = Resources.Load<Sprite>("LogoDemo");
            GameObject buttons = Make.Child(go.transform, "Buttons");
            menu.LeftMenuHolder = buttons;
            menu.ButtonsHolder = buttons.transform;
            // The options buttons holder starts hidden, and only the Buttons holder shows at
            // start.
            menu.OptionsButtonsHolder = Hidden(Make.Child(go.transform, "OptionsButtons")).transform;
            // Each button is created under Buttons as its entry is built, so the order of this
            // array is also their order among the children of Buttons. Set only sets the blocking
            // flags of Continue, Load and Editor.
            menu.UiMenuStartButtons = new[]
            {
                MenuButton(buttons.transform, "Continue", "GuiMainMenuContinue", menu.ContinueGameClick).Set(b => b.BlockIfImpossibleContinue = true),
                MenuButton(buttons.transform, "NewGame", "GuiMainMenuNewGame", menu.TryToStartNewGameClicked),
                MenuButton(buttons.transform, "Load", "GuiMainMenuLoadGame", menu.LoadGameClick).Set(b => b.BlockWhenNoSaves = true),
                MenuButton(buttons.transform, "Options", "GuiMainMenuOptions", menu.OptionsClick),
                MenuButton(buttons.transform, "Editor", "GuiMainMenuEditor", menu.EditorClick).Set(b => b.BlockInDemo = true),
                MenuButton(buttons.transform, "Credits", "GuiMainMenuCredits", menu.CreditsClick),
                MenuButton(buttons.transform, "Exit", "GuiMainMenuExit", menu.ExitGameClick),
            };
            return menu;
        }

        static UiMenuStartButton MenuButton(Transform parent, string name, string labelTag, UnityEngine.Events.UnityAction onClick)
        {
            Button button = Button(parent, name, labelTag, onClick);
            UiMenuStartButton start = button.gameObject.AddComponent<UiMenuStartButton>();
            start.Button = button;
            start.Text = button.GetComponentInChildren<TextMeshProUGUI>();
            start.InactiveTextColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            return start;
        }

        /// <summary>
        /// Set runs the action on the button and returns that same button, so the flags can be set
        /// inside the array initializer above.
        /// </summary>
        static UiMenuStartButton Set(this UiMenuStartButton button, System.Action<UiMenuStartButton> set)
        {
            set(button);
            return button;
        }

        // ---- tooltips ----

        static void Tooltips(Transform ui, Canvas canvas)
        {
            // Each tooltip model has its own prefab, and the three prefabs share the manager's
            // transform as their holder.
            TooltipManager tooltips = Make.Child<TooltipManager>(ui, "Tooltips");
            tooltips.TooltipsHolder = tooltips.transform;
            tooltips.Canvas = canvas;
            tooltips.TooltipsPrefabs = new[]
            {
                new TooltipDictionary { TooltipModel = TooltipModel.Label, TooltipPrefab = Make.UiPrefab("LabelTooltip", go =>
                {
                    LabelTooltipBehaviour label = go.AddComponent<LabelTooltipBehaviour>();
                    label.MainTextComponent = Make.Child<TextMeshProUGUI>(go.transform, "Text");
                    // The layout element is passed by the field's name, so that name has to match
                    // the member of the tooltip behaviour.
                    MenuPrefabs.SetField(label, "_layoutElement", go.AddComponent<LayoutElement>());
                }).GetComponent<TooltipBehaviourBase>() },
                new TooltipDictionary { TooltipModel = TooltipModel.LabelWithHeader, TooltipPrefab = Make.UiPrefab("LabelWithHeaderTooltip", go =>
                {
                    LabelWithHeaderTooltipBehaviour label = go.AddComponent<LabelWithHeaderTooltipBehaviour>();
                    label.HeaderTextComponent = Make.Child<TextMeshProUGUI>(go.transform, "Header");
                    label.MainTextComponent = Make.Child<TextMeshProUGUI>(go.transform, "Text");
                    MenuPrefabs.SetField(label, "_layoutElement", go.AddComponent<LayoutElement>());
                }).GetComponent<TooltipBehaviourBase>() },
                new TooltipDictionary { TooltipModel = TooltipModel.CharacterNameProfessionPerks, TooltipPrefab = Make.UiPrefab("CharacterTooltip", go =>
                {
                    CharacterProfessionTooltipBehaviour character = go.AddComponent<CharacterProfessionTooltipBehaviour>();
                    character.Header = Make.Child<TextMeshProUGUI>(go.transform, "Header");
                    character.Profession = Make.Child<TextMeshProUGUI>(go.transform, "Profession");
                    character.PerksHolder = (RectTransform)Make.Child(go.transform, "Perks").transform;
                    // The perk prefab is built inside the character tooltip's builder and held by
                    // it.
                    character.UiPerkPrefab = Make.UiPrefab("Perk", p =>
                    {
                        UiPerkHorizontalInfo perk = p.AddComponent<UiPerkHorizontalInfo>();
                        perk.IconImage = Make.Child<Image>(p.transform, "Icon");
                        perk.PerkInfo = Make.Child<TextMeshProUGUI>(p.transform, "Text");
                    }).GetComponent<UiPerkHorizontalInfo>();
                }).GetComponent<TooltipBehaviourBase>() },
            };
        }

        // ---- options ----

        /// <summary>The options window; the gameplay scene's is built by this too.</summary>
        internal static UiOptions Options(Transform ui)
        {
            // The blur, the options holder and the keybinds holder all start hidden.
            UiOptions options = Make.Child<UiOptions>(ui, "UiOptions");
            options.Blur = Hidden(Make.Child(options.transform, "Blur"));
            GameObject holder = Hidden(Make.Child(options.transform, "Options"));
            options.Holder = holder;

            UiGraphicsOptions graphics = Make.Child<UiGraphicsOptions>(holder.transform, "Graphics");
            graphics.Preset = Dropdown(graphics.transform, "Preset");
            graphics.Resolution = Dropdown(graphics.transform, "Resolution");
            graphics.DisplayMode = Dropdown(graphics.transform, "DisplayMode");
            graphics.VSyncToggle = Make.Child<Toggle>(graphics.transform, "VSync");
            options.Graphics = graphics;

            UiSoundOptions sound = Make.Child<UiSoundOptions>(holder.transform, "Sound");
            sound.MasterVolumeSlider = Volume(sound.transform, "Master", out sound.MasterVolumePercent);
            sound.MusicVolumeSlider = Volume(sound.transform, "Music", out sound.MusicVolumePercent);
            sound.SfxVolumeSlider = Volume(sound.transform, "Sfx", out sound.SfxVolumePercent);
            options.Sound = sound;

            UiOtherOptions other = Make.Child<UiOtherOptions>(holder.transform, "Other");
            other.Language = Dropdown(other.transform, "Language");
            options.Other = other;

            Button(holder.transform, "Apply", "GuiApply", options.Apply);
            Button(holder.transform, "Cancel", "GuiCancel", options.Cancel);
            Button(holder.transform, "Defaults", "GuiRestoreButtonsToDefault", options.Revert);
            Button(holder.transform, "Keybinds", "GuiControls", options.OpenKeybinds);
            Button(holder.transform, "ResetTutorials", "GuiOptionsResetTutorials", options.ResetTutorials);

            GameObject keybinds = Hidden(Make.Child(options.transform, "Keybinds"));
            options.KeyBindsHolder = keybinds;
            UiOptionsKeybindsManager manager = keybinds.AddComponent<UiOptionsKeybindsManager>();
            options.UiOptionsKeybindsManager = manager;
            // Rows are held under "List", while the row template is a hidden sibling of that list,
            // under Keybinds itself.
            manager.KeyBindsHodler = Make.Child(keybinds.transform, "List").transform;
            manager.SingleKeybindRef = KeybindRow(keybinds.transform);
            // The Unbind button is hidden when the window is built.
            manager.Unbind = Hidden(Button(keybinds.transform, "Unbind", "GuiOptionsUnbind", manager.UnbindKey).gameObject);
            Button(keybinds.transform, "Apply", "GuiApply", manager.Apply);
            Button(keybinds.transform, "Cancel", "GuiCancel", manager.Cancel);
            Button(keybinds.transform, "Defaults", "GuiRestoreButtonsToDefault", manager.RestoreDefaults);
            return options;
        }

        /// <summary>The game's dropdown: a button that opens the list, the chosen option's label, and the
        /// option template that the dropdown copies for each option.</summary>
        static UiDropdown Dropdown(Transform parent, string name)
        {
            // The open button gets no click action from Make.Button. Its only listener toggles the
            // list, at the next line.
            Button open = Make.Button(parent, name, null);
            UiDropdown dropdown = open.gameObject.AddComponent<UiDropdown>();
            open.onClick.AddListener(dropdown.SetOptionsPanelState);
            dropdown.CurrentlySelectedLabel = Make.Child<TextMeshProUGUI>(open.transform, "Selected");
            // The option list starts hidden and opens only through that listener.
            dropdown.OptionsHolder = Hidden(Make.Child(open.transform, "List"));
            Button template = Make.Button(dropdown.OptionsHolder.transform, "Option", null);
            UiDropdownSingleOption option = template.gameObject.AddComponent<UiDropdownSingleOption>();
            option.Text = Make.Child<TextMeshProUGUI>(template.transform, "Text");
            // A listener added with AddListener is not copied by Instantiate, but a persistent
            // call is stored with the object. Every option copied from this template therefore
            // keeps its selection call.
            PersistentCall.Add(template, "onClick", option, "ThisOptionSelected");
            template.gameObject.AddComponent<ClickName>();
            // The template is hidden only after it is fully set up, and every copy starts with
            // that same hidden state.
            Hidden(template.gameObject);
            dropdown.SingleOptionRef = option;
            return dropdown;
        }

        /// <summary>
        /// The slider takes whole numbers from 0 to GameSettings.MaxAudioVolume. The percent label
        /// is a child named "Value" and is handed back through percent.
        /// </summary>
        static Slider Volume(Transform parent, string name, out TextMeshProUGUI percent)
        {
            Slider slider = Make.Child<Slider>(parent, name);
            slider.minValue = 0;
            slider.maxValue = GameSettings.MaxAudioVolume;
            slider.wholeNumbers = true;
            percent = Make.Child<TextMeshProUGUI>(slider.transform, "Value");
            return slider;
        }

        /// <summary>The key-bind row template: the action's name and a button for each of its two keys.</summary>
        static UiOptionsKeypindsSingleKeybind KeybindRow(Transform parent)
        {
            GameObject go = Hidden(Make.Child(parent, "Row"));
            UiOptionsKeypindsSingleKeybind row = go.AddComponent<UiOptionsKeypindsSingleKeybind>();
            row.FunctionName = Make.Child<TextMeshProUGUI>(go.transform, "Name");
            // The argument strings "true" and "false" choose which key RequestKeyChange rebinds:
            // "true" for Primary, "false" for Secondary.
            Button primary = MenuPrefabs.Button(go.transform, "Primary", null, row, "RequestKeyChange", "true");
            row.MainBind = Make.Child<TextMeshProUGUI>(primary.transform, "Key");
            // Each key's "Waiting" child starts hidden.
            row.NewPrimaryKeybindToggle = Hidden(Make.Child(primary.transform, "Waiting"));
            Button secondary = MenuPrefabs.Button(go.transform, "Secondary", null, row, "RequestKeyChange", "false");
            row.SecondaryBind = Make.Child<TextMeshProUGUI>(secondary.transform, "Key");
            row.NewSecondaryKeybindToggle = Hidden(Make.Child(secondary.transform, "Waiting"));
            go.AddComponent<ClickName>();
            return row;
        }

        // ---- new game ----

        static void NewGame(Transform ui)
        {
            UiNewGamePlus window = Make.Child<UiNewGamePlus>(ui, "UiNewGamePlus");
            // The new-game panel starts hidden. Inside it, Scenarios is visible and Settings is
            // hidden.
            GameObject panel = Hidden(Make.Child(window.transform, "NewGame"));
            window.Panel = panel;
            Button(panel.transform, "Close", "GuiBack", window.CloseWindow);

            GameObject scenarios = Make.Child(panel.transform, "Scenarios");
            window.InitWindow = scenarios;
            window.BasicButtonsHolder = Make.Child(scenarios.transform, "Basic").transform;
            window.ChallangesButtonsHolder = Make.Child(scenarios.transform, "Challenges").transform;
            window.CustomButtonsHolder = Make.Child(scenarios.transform, "Custom").transform;
            window.UiScenarioButtonPrefab = ScenarioButton().GetComponent<UiScenarioButton>();
            window.UiScenarioHeaderPrefab = Make.UiPrefab("Header", go =>
            {
                go.AddComponent<UiScenarioHeader>().Text = Make.Child<TextMeshProUGUI>(go.transform, "Text");
            }).GetComponent<UiScenarioHeader>();
            // The id 4 is also the only start character and the only shown character of the
            // Survivalist scenario below. If that id changes, both places must change together.
            window.SurvivalistCharacterId = 4;
            window.BasicScenarios = new List<ScenarioData>
            {
                Scenario(ScenarioType.Story, "GuiNewGameMainScenario", 0, new uint[0], new uint[] { 1, 2, 3 }),
                Scenario(ScenarioType.Quickstart, "GuiNewGameQuickstart", 0, new uint[] { 1, 2 }, new uint[] { 1, 2 }),
                Scenario(ScenarioType.Explorer, "GuiNewGameExplorer", 1, new uint[] { 1, 3 }, new uint[] { 1, 3 }),
            };
            window.ChallangeScenarios = new List<ScenarioData>
            {
                Scenario(ScenarioType.Scavenger, "GuiNewGameScavenger", 2, new uint[] { 3 }, new uint[] { 3 }),
                Scenario(ScenarioType.Defender, "GuiNewGameDefender", 0, new uint[] { 1, 2 }, new uint[] { 1, 2 }),
                Scenario(ScenarioType.Survivalist, "GuiNewGameSurvivalist", 0, new uint[] { 4 }, new uint[] { 4 }),
            };
            window.CustomScenarios = new List<ScenarioData>
            {
                Scenario(ScenarioType.NewGamePlus, "GuiNewGameMainScenarioPlus", 0, new uint[0], new uint[0]),
                Scenario(ScenarioType.CommunityScenarios, "GuiNewGameCustomScenario", 0, new uint[0], new uint[0]),
            };

            // Settings is both MainWindow and the parent of the sliders, the Ironmode toggle, the
            // character grid and the Apply and Back buttons.
            GameObject settings = Hidden(Make.Child(panel.transform, "Settings"));
            window.MainWindow = settings;
            // Each setting's three scale values run from the low end to the high end. The defaults
            // that Scenario gives are always one of the three values in the matching scale.
            window.Sliders = new List<UiNewGamePlusSingleOption>
            {
                Setting(settings.transform, "Difficulty", StartingGameSettingsSettingType.BattlesDifficulty, StartingGameSettingsScale.Easy, StartingGameSettingsScale.Medium, StartingGameSettingsScale.Hard),
                Setting(settings.transform, "ScavengeDifficulty", StartingGameSettingsSettingType.ScavangeDifficulty, StartingGameSettingsScale.Easy, StartingGameSettingsScale.Medium, StartingGameSettingsScale.Hard),
                Setting(settings.transform, "Battles", StartingGameSettingsSettingType.NumberOfBattles, StartingGameSettingsScale.Few, StartingGameSettingsScale.BattleNumberAverage, StartingGameSettingsScale.Many),
                Setting(settings.transform, "BattleFrequency", StartingGameSettingsSettingType.BattlesFrequency, StartingGameSettingsScale.Rarely, StartingGameSettingsScale.BattleNumberAverage, StartingGameSettingsScale.Often),
                Setting(settings.transform, "StartingResources", StartingGameSettingsSettingType.StartingResources, StartingGameSettingsScale.Few, StartingGameSettingsScale.ResourcesAverage, StartingGameSettingsScale.Plenty),
                Setting(settings.transform, "MapResources", StartingGameSettingsSettingType.MapResources, StartingGameSettingsScale.Few, StartingGameSettingsScale.ResourcesAverage, StartingGameSettingsScale.Plenty),
                Setting(settings.transform, "Weather", StartingGameSettingsSettingType.Weather, StartingGameSettingsScale.Mild, StartingGameSettingsScale.ResourcesAverage, StartingGameSettingsScale.Harsh),
                Setting(settings.transform, "Animals", StartingGameSettingsSettingType.Animals, StartingGameSettingsScale.Few, StartingGameSettingsScale.ResourcesAverage, StartingGameSettingsScale.Plenty),
            };
            window.Ironmode = Make.Child<Toggle>(settings.transform, "Ironmode");
            Label(window.Ironmode.transform, "Text", "GuiNewGameDifficultyIronMode");
            window.CharactersGrid = CharactersGrid(settings.transform);
            window.StartGame = Button(settings.transform, "Apply", "GuiApply", window.Apply);
            // Start game begins as not interactable.
            window.StartGame.interactable = false;
            window.StartGame.gameObject.AddComponent<UiTextTooltip>();
            Button(settings.transform, "Back", "GuiBack", window.ShowNewGameTypeChooseWindow);
        }

        /// <summary>
        /// The scenario type alone decides the default settings. Quickstart and Explorer count as
        /// easy; Scavenger, Defender and Survivalist count as hard; every other type gets the
        /// middle values.
        /// </summary>
        static ScenarioData Scenario(ScenarioType type, string tag, int layer, uint[] startCharacters, uint[] shownCharacters)
        {
            bool easy = type == ScenarioType.Quickstart || type == ScenarioType.Explorer;
            bool hard = type == ScenarioType.Scavenger || type == ScenarioType.Defender || type == ScenarioType.Survivalist;
            return new ScenarioData
            {
                Type = type,
                HeaderTag = tag,
                DescriptionTag = tag + "Description",
                Layer = layer,
                StartCharacters = new List<uint>(startCharacters),
                Characters = new List<uint>(shownCharacters),
                DefaultButtonImage = Resources.Load<Sprite>("Scenario" + type),
                BattlesDifficulty = easy ? StartingGameSettingsScale.Easy : hard ? StartingGameSettingsScale.Hard : StartingGameSettingsScale.Medium,
                ScavengeDifficulty = easy ? StartingGameSettingsScale.Easy : hard ? StartingGameSettingsScale.Hard : StartingGameSettingsScale.Medium,
                BattlesNumber = StartingGameSettingsScale.BattleNumberAverage,
                BattlesFrequency = hard ? StartingGameSettingsScale.Often : StartingGameSettingsScale.BattleNumberAverage,
                StartingResources = easy ? StartingGameSettingsScale.Plenty : hard ? StartingGameSettingsScale.Few : StartingGameSettingsScale.ResourcesAverage,
                ScavengeResources = StartingGameSettingsScale.ResourcesAverage,
                Weather = hard ? StartingGameSettingsScale.Harsh : StartingGameSettingsScale.ResourcesAverage,
                Animals = StartingGameSettingsScale.ResourcesAverage,
            };
        }

        /// <summary>
        /// The button's Image is added first, so the Button can use it as its target graphic.
        /// </summary>
        static GameObject ScenarioButton()
        {
            return Make.UiPrefab("Scenario", go =>
            {
                go.AddComponent<Image>();
                UiScenarioButton scenario = go.AddComponent<UiScenarioButton>();
                scenario.Button = go.AddComponent<Button>();
                scenario.Button.targetGraphic = go.GetComponent<Image>();
                scenario.UiTooltip = go.AddComponent<UiTextTooltip>();
                scenario.HeaderText = Make.Child<TextMeshProUGUI>(go.transform, "Header");
                scenario.DescriptionText = Make.Child<TextMeshProUGUI>(go.transform, "Description");
                scenario.CharacterIconsHolder = Make.Child(go.transform, "Characters").transform;
                scenario.UiScenarioCharacterMiniaturePrefab = Make.UiPrefab("Character", c =>
                {
                    UiScenarioCharacterMiniature miniature = c.AddComponent<UiScenarioCharacterMiniature>();
                    miniature.DiamondBorderImage = Make.Child<Image>(c.transform, "Border");
                    miniature.ForegroundDiamondBorderImage = Make.Child<Image>(c.transform, "ForegroundBorder");
                    miniature.PortraitImage = Make.Child<Image>(c.transform, "Portrait");
                    miniature.GrayedOutMaterial = Resources.Load<Material>("GrayedOut");
                }).GetComponent<UiScenarioCharacterMiniature>();
                scenario.GrayedOutTextColor = new Color(0.5f, 0.5f, 0.5f, 1f);
                // The locked image starts hidden.
                scenario.LockedImage = Hidden(Make.Child(go.transform, "Locked", typeof(Image)));
                go.AddComponent<ClickName>();
            });
        }

        /// <summary>
        /// The scale list is copied from the params array, in the order it was given.
        /// </summary>
        static UiNewGamePlusSingleOption Setting(Transform parent, string name, StartingGameSettingsSettingType type, params StartingGameSettingsScale[] scale)
        {
            Slider slider = Make.Child<Slider>(parent, name);
            return new UiNewGamePlusSingleOption
            {
                Slider = slider,
                SettingType = type,
                Label = Make.Child<TextMeshProUGUI>(slider.transform, "Value"),
                Scale = new List<StartingGameSettingsScale>(scale),
            };
        }

        /// <summary>The character grid: rows of three and of two fields, copied from the templates beside them.</summary>
        static UiNewGamePlusSingleCharacters CharactersGrid(Transform parent)
        {
            UiNewGamePlusSingleCharacters grid = Make.Child<UiNewGamePlusSingleCharacters>(parent, "Characters");
            grid.Layout = grid.gameObject.AddComponent<VerticalLayoutGroup>();
            // Both row templates start hidden under the grid, so the vertical layout holds only
            // the rows that are copied from them.
            grid.TrippleRowModel = CharactersRow(grid.transform, "TripleRow", 3);
            grid.DoubleRowModel = CharactersRow(grid.transform, "DoubleRow", 2);
            return grid;
        }

        static UiNewGamePlusSingleCharactersRow CharactersRow(Transform parent, string name, int count)
        {
            // The row and each of its fields are hidden. Every field is named "Character", so a
            // row's fields share one name.
            GameObject go = Hidden(Make.Child(parent, name));
            UiNewGamePlusSingleCharactersRow row = go.AddComponent<UiNewGamePlusSingleCharactersRow>();
            row.Characters = new UiNewGamePlusSingleCharacterField[count];
            for (int i = 0; i < count; i++)
            {
                GameObject f = Hidden(Make.Child(go.transform, "Character"));
                UiNewGamePlusSingleCharacterField field = f.AddComponent<UiNewGamePlusSingleCharacterField>();
                field.CharacterToggle = f.AddComponent<Toggle>();
                field.Avatar = Make.Child<Image>(f.transform, "Avatar");
                field.ToggleImage = Make.Child<Image>(f.transform, "Selected");
                field.Frame = Make.Child<Image>(f.transform, "Frame");
                field.LockedIcon = Make.Child(f.transform, "Locked");
                field.CharacterLockedTooltip = field.LockedIcon.AddComponent<UiTextTooltip>();
                // The locked icon carries its own tooltip with a fixed tag.
                field.CharacterLockedTooltip.TooltipTranslationTag = "TooltipNotAvailableYet";
                field.FrameDefault = Resources.Load<Sprite>("CharacterFrame");
                field.FrameHighlighted = Resources.Load<Sprite>("CharacterFrameHighlighted");
                f.AddComponent<ClickName>();
                row.Characters[i] = field;
            }
            return row;
        }

        static UiNGPlusSelectMap SelectMap(Transform ui)
        {
            GameObject go = Hidden(Make.Child(ui, "SelectMap"));
            UiNGPlusSelectMap map = go.AddComponent<UiNGPlusSelectMap>();
            map.HeaderText = Make.Child<TextMeshProUGUI>(go.transform, "Header");
            map.ScavengeMapMarksHolder = (RectTransform)Make.Child(go.transform, "Marks").transform;
            // The Back and Start buttons get no translated label. Their "Text" children are kept
            // so the window can write to them itself.
            map.BackButtonText = Make.Child<TextMeshProUGUI>(Button(go.transform, "Back", null, map.BackClick).transform, "Text");
            map.StartGameButtonText = Make.Child<TextMeshProUGUI>(Button(go.transform, "Start", null, map.StartGameClick).transform, "Text");
            map.UiScavengeMapMarkPrefab = Make.UiPrefab("Mark", m =>
            {
                UiScavengeMapMark mark = m.AddComponent<UiScavengeMapMark>();
                mark.RectTransform = (RectTransform)m.transform;
                mark.BackgroundImage = m.AddComponent<Image>();
                Button button = m.AddComponent<Button>();
                button.targetGraphic = mark.BackgroundImage;
                PersistentCall.Add(button, "onClick", mark, "SelectClick");
                mark.IconImage = Make.Child<Image>(m.transform, "Icon");
                mark.UiTextTooltip = m.AddComponent<UiTextTooltip>();
                mark.Highlight = Make.Child(m.transform, "Highlight");
                m.AddComponent<ClickName>();
            }).GetComponent<UiScavengeMapMark>();
            return map;
        }

        // ---- load game ----

        static UiLoadGameWindow LoadGame(Transform ui)
        {
            UiLoadGameWindow load = Make.Child<UiLoadGameWindow>(ui, "UiLoadGameWindow");
            // The window starts hidden.
            GameObject window = Hidden(Make.Child(load.transform, "LoadGame"));
            load.Window = window;
            load.SavesListHeaderText = Label(window.transform, "Header", "GuiMainMenuLoadGame");
            load.SavedGamesHolder = Make.Child(window.transform, "Saves");
            load.Scroll = Make.Child<Scrollbar>(window.transform, "Scroll");
            Button(window.transform, "Close", "GuiBack", load.Close);
            load.UiSingleSavedItemPrefab = SavedGameRow().GetComponent<UiSingleSavedItem>();
            return load;
        }

        /// <summary>One saved game: the current-version view (day list, party, load and remove) and the
        /// view for saves that cannot be loaded as they are (remove, upgrade).</summary>
        internal static GameObject SavedGameRow()
        {
            return Make.UiPrefab("SavedGame", go =>
            {
                UiSingleSavedItem item = go.AddComponent<UiSingleSavedItem>();
                GameObject save = Make.Child(go.transform, "Save");
                item.CorrectVersion = save;
                item.HeaderText = Make.Child<TextMeshProUGUI>(save.transform, "Header");
                item.DaysDropdown = Make.Child<TMP_Dropdown>(save.transform, "Day");
                item.CharactersPanel = Make.Child(save.transform, "Characters").transform;
                item.SingleCharacterPrefab = Make.UiPrefab("Character", c =>
                {
                    UiSingleSavedItemSingleCharacter character = c.AddComponent<UiSingleSavedItemSingleCharacter>();
                    character.Avater = c.AddComponent<Image>();
                    character.Tooltip = c.AddComponent<UiTextTooltip>();
                }).GetComponent<UiSingleSavedItemSingleCharacter>();
                MenuPrefabs.Button(save.transform, "Load", "GuiMainMenuLoadGame", item, "LoadGame");
                // Remove, Upgrade and the old view's Remove get no click action here.
                item.RemoveSave = Make.Button(save.transform, "Remove", null);
                MenuPrefabs.Translated(item.RemoveSave.transform, "Text", "GuiRemove");

                GameObject old = Hidden(Make.Child(go.transform, "Old"));
                item.OldVersion = old;
                item.OldVersionHeaderText = Make.Child<TextMeshProUGUI>(old.transform, "Header");
                item.OldVersionCurrentDayLabel = Make.Child<TextMeshProUGUI>(old.transform, "Day");
                item.OldVersionText = MenuPrefabs.Translated(old.transform, "Text", "GuiSaveNotCompatibleInfo");
                item.OldVersionUpdateButton = Make.Button(old.transform, "Upgrade", null);
                item.OldVersionRemoveSave = Make.Button(old.transform, "Remove", null);
                go.AddComponent<ClickName>();
            });
        }

        // ---- credits ----

        static UiCredits Credits(Transform ui)
        {
            GameObject go = Hidden(Make.Child(ui, "Credits"));
            UiCredits credits = go.AddComponent<UiCredits>();
            credits.MainPanelCanvasGroup = go.AddComponent<CanvasGroup>();
            credits.ScrollViewHolder = (RectTransform)Make.Child(go.transform, "ScrollViewHolder").transform;
            credits.ScrollViewHolderBackgroundImage = credits.ScrollViewHolder.gameObject.AddComponent<Image>();
            GameObject view = Make.Child(credits.ScrollViewHolder, "ScrollView");
            credits.ScrollViewCanvasGroup = view.AddComponent<CanvasGroup>();
            credits.ScrollRect = view.AddComponent<ScrollRect>();
            credits.Content = (RectTransform)Make.Child(view.transform, "Content").transform;
            // The content starts with a height of 250.
            credits.Content.sizeDelta = new Vector2(0f, 250f);
            credits.ScrollRect.content = credits.Content;
            Label(credits.Content, "Text", "GuiCreditsText");
            credits.BackToMenuButtonGO = Button(go.transform, "Back", "GuiBack", credits.BackButtonClick).gameObject;
            // Back and Return call the same handler and show the same label.
            credits.ReturnToMenuButtonGO = Button(go.transform, "Return", "GuiBack", credits.BackButtonClick).gameObject;
            return credits;
        }

        // ---- custom scenarios ----

        /// <summary>The scenario list (created under the main canvas when first shown): local scenarios,
        /// workshop scenarios, and the new-scenario window of the editor mode.</summary>
        static GameObject ModSelector()
        {
            return Make.UiPrefab("ModSelector", go =>
            {
                UiModSelector selector = go.AddComponent<UiModSelector>();
                selector.YourScenariosPanel = (RectTransform)Make.Child(go.transform, "Local").transform;
                selector.YourScenariosContentHolder = (RectTransform)Make.Child(selector.YourScenariosPanel, "List").transform;
                selector.WorkshopScenariosPanel = (RectTransform)Make.Child(go.transform, "Workshop").transform;
                selector.WorkshopScenariosContentHolder = (RectTransform)Make.Child(selector.WorkshopScenariosPanel, "List").transform;
                // The empty-list text is a direct child of the selector, not of either list.
                selector.EmptyDescriptionText = MenuPrefabs.Translated(go.transform, "Empty", "GuiScenarioListEmpty");
                selector.CreateScenarioButton = MenuPrefabs.Button(go.transform, "Create", null, selector, "CreateNewModClick");
                selector.CreateScenarioButtonText = Make.Child<TextMeshProUGUI>(selector.CreateScenarioButton.transform, "Text");
                selector.BackButton = MenuPrefabs.Button(go.transform, "Back", "GuiBack", selector, "BackButtonClick");
                selector.CloseButton = MenuPrefabs.Button(go.transform, "Close", "GuiClose", selector, "CloseButtonClick");
                selector.UiScenarioPresenterPrefab = ModButton().GetComponent<UiModButton>();
                // The new-scenario window is a prefab kept inside the selector's builder.
                selector.UiEditorCreateNewScenarioWindowPrefab = NewScenarioWindow().GetComponent<UiEditorNewScenarioWindow>();
                go.AddComponent<ClickName>();
            });
        }

        static GameObject ModButton()
        {
            return Make.UiPrefab("Scenario", go =>
            {
                UiModButton mod = go.AddComponent<UiModButton>();
                mod.ButtonsParentLayoutGroup = go.AddComponent<HorizontalLayoutGroup>();
                mod.ScenarioTitle = Make.Child<TextMeshProUGUI>(go.transform, "Title");
                mod.FolderName = Make.Child<TextMeshProUGUI>(go.transform, "Folder");
                mod.EditButton = Make.Button(go.transform, "Open", null);
                mod.EditButtonLayoutGroup = mod.EditButton.gameObject.AddComponent<HorizontalLayoutGroup>();
                mod.EditScenarioButtonText = Make.Child<TextMeshProUGUI>(mod.EditButton.transform, "Text");
                mod.RemoveButton = Make.Button(go.transform, "Remove", null);
                mod.RemoveButtonLayoutGroup = mod.RemoveButton.gameObject.AddComponent<HorizontalLayoutGroup>();
                MenuPrefabs.Translated(mod.RemoveButton.transform, "Text", "GuiRemove");
                go.AddComponent<ClickName>();
            });
        }

        static GameObject NewScenarioWindow()
        {
            return Make.UiPrefab("NewScenario", go =>
            {
                UiEditorNewScenarioWindow window = go.AddComponent<UiEditorNewScenarioWindow>();
                window.ScenarioTemplateDropdown = Make.Child<TMP_Dropdown>(go.transform, "Template");
                window.TemplateTypeDropdown = Make.Child<TMP_Dropdown>(go.transform, "TemplateType");
                window.ScenarioVersionDropdown = Make.Child<TMP_Dropdown>(go.transform, "Version");
                window.NameInputField = Make.Child<TMP_InputField>(go.transform, "Name");
                // The name check is a persistent call, so copies of the window keep it.
                PersistentCall.Add(window.NameInputField, "onValueChanged", window, "OnScenarioNameInputValueChanged");
                window.AuthorInputField = Make.Child<TMP_InputField>(go.transform, "Author");
                window.CreateScenarioButton = MenuPrefabs.Button(go.transform, "Create", "GuiScenarioEditor_CreateScenario", window, "CreateScenarioClick");
                window.CantCreateScenarioTooltip = window.CreateScenarioButton.gameObject.AddComponent<UiTextTooltip>();
                window.CantCreateScenarioTooltip.TooltipTranslationTag = "GuiScenarioEditor_InvalidName";
                // The tooltip starts disabled. The tag it shows is the invalid-name message.
                window.CantCreateScenarioTooltip.enabled = false;
                MenuPrefabs.Button(go.transform, "Back", "GuiBack", window, "BackClick");
                MenuPrefabs.Button(go.transform, "Close", "GuiClose", window, "CloseClick");
                go.AddComponent<ClickName>();
                // The window's root is hidden inside the prefab, so every copy starts hidden.
                go.SetActive(false);
            });
        }
    }
}
