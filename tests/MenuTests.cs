/*
 * Each test opens a StartRun, sometimes seeds its data directory with GameData first, runs a
 * script and checks the output text and the files the game wrote, such as settings.ini,
 * Saves/KeyBinds.ini and the save folders. Several tests call Run more than once on the same run.
 * Each later script then starts from the files the earlier one left, which is how restarts,
 * loading and removal are checked.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The main menu as a player uses it, and the rules it rests on.</summary>
public class MenuTests
{
    /// <summary>
    /// Paths are relative to the run's data directory, for example "Saves/KeyBinds.ini".
    /// </summary>
    static string Read(StartRun run, string file) { return File.ReadAllText(Path.Combine(run.DataDir, file)); }

    /// <summary>The part of the output before the first wait, where the menu's own work happens.</summary>
    static string BeforeWait(string output) { int i = output.IndexOf("> wait"); return i < 0 ? output : output.Substring(0, i); }

    [Fact]
    public void BootCreatesTheSharedServicesAndTheirFiles()
    {
        using (var run = new StartRun())
        {
            string output = run.Run("show LongLivingObjectsHolder(Clone)\nshow ProjectDataHolder\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("child: GameManager", output);
            Assert.Contains("child: OnboardingManager", output);
            Assert.Contains("ProjectDataHolder (active)", output);
            Assert.Contains("MasterVolume:10", Read(run, "settings.ini"));
            Assert.Contains("Pause\tEscape\tNone", Read(run, "Saves/KeyBinds.ini"));
            Assert.True(File.Exists(Path.Combine(run.DataDir, "Saves/GlobalData.siege")));
        }
    }

    [Fact]
    public void OptionsApplyWritesTheSettingsAndTheKeyBinds()
    {
        using (var run = new StartRun())
        {
            // The master volume is set to 3, and Map's primary key is rebound to K; each change is
            // applied and confirmed.
            string output = run.Run("click MainMenu/Buttons/Options\ntype Options/Sound/Master 3\nclick Options/Apply\nclick Decision/Yes\n"
                + "click MainMenu/Buttons/Options\nclick Options/Keybinds\nclick Keybinds/List/Map/Primary\nkey K\nclick Keybinds/Apply\nclick Decision/Yes\n"
                + "show MainMenu/Buttons\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("MasterVolume:3", Read(run, "settings.ini"));
            Assert.Contains("Map\tK\tNone", Read(run, "Saves/KeyBinds.ini"));
        }
    }

    [Fact]
    public void OptionsCancelRestoresTheVolumeHeardWhileEditing()
    {
        using (var run = new StartRun())
        {
            string output = run.Run("click MainMenu/Buttons/Options\ntype Options/Sound/Master 5\nclick Options/Cancel\nclick Decision/Yes\n"
                + "click MainMenu/Buttons/Options\nshow Options/Sound/Master\nquit\n");
            // After the cancel, the slider is back at 10 and the file still holds 10.
            Assert.Contains("Master: Slider value=10", output);
            Assert.Contains("MasterVolume:10", Read(run, "settings.ini"));
        }
    }

    [Fact]
    public void AKeyTakenFromAnotherActionLeavesItAndAnUnboundKeyIsSaved()
    {
        using (var run = new StartRun())
        {
            // A goes to CameraUp and is taken from CameraLeft's second key. Sleep's primary slot
            // is then cleared with Unbind.
            string output = run.Run("click MainMenu/Buttons/Options\nclick Options/Keybinds\nclick Keybinds/List/CameraUp/Primary\nkey A\n"
                + "show Keybinds/List/CameraLeft/Secondary/Key\nshow Keybinds/List/CameraLeft/Primary/Key\nclick Keybinds/List/Sleep/Primary\nclick Keybinds/Unbind\n"
                + "click Keybinds/Apply\nclick Decision/Yes\nquit\n");
            // The empty key text is CameraLeft's second slot after A was taken from it.
            Assert.Contains("Key: TextMeshProUGUI \"\"", output);
            // A key with a name of more than one word shows that name.
            Assert.Contains("Key: TextMeshProUGUI \"Left arrow\"", output);
            // Each line holds the action, its primary key and its second key, separated by tabs,
            // with None for no key.
            string binds = Read(run, "Saves/KeyBinds.ini");
            // CameraUp keeps W as its second key.
            Assert.Contains("CameraUp\tA\tW", binds);
            Assert.Contains("CameraLeft\tLeftArrow\tNone", binds);
            // An unbound action is still written out, with None in both slots.
            Assert.Contains("Sleep\tNone\tNone", binds);
        }
    }

    [Fact]
    public void KeyBindsCancelDropsTheEditFromLaterApplies()
    {
        using (var run = new StartRun())
        {
            // Map is rebound to K and cancelled. Sleep is then rebound to J and applied in the
            // same session.
            run.Run("click MainMenu/Buttons/Options\nclick Options/Keybinds\nclick Keybinds/List/Map/Primary\nkey K\nclick Keybinds/Cancel\nclick Decision/Yes\n"
                + "click Options/Keybinds\nclick Keybinds/List/Sleep/Primary\nkey J\nclick Keybinds/Apply\nclick Decision/Yes\nquit\n");
            string binds = Read(run, "Saves/KeyBinds.ini");
            // Map keeps M, so the cancelled K did not reach the later apply.
            Assert.Contains("Map\tM\tNone", binds);
            Assert.Contains("Sleep\tJ\tNone", binds);
        }
    }

    [Fact]
    public void ChosenLanguageTranslatesTheMenuAfterARestart()
    {
        using (var run = new StartRun())
        {
            // Polski is chosen and confirmed, and the options are applied; the same session's menu
            // is then shown.
            string output = run.Run("click MainMenu/Buttons/Options\nclick Options/Other/Language\nclick Language/List/Polski\nshow Decision/Text\nclick Decision/Yes\n"
                + "click Options/Apply\nclick Decision/Yes\nshow MainMenu/Buttons/NewGame\nquit\n");
            Assert.Contains("after the game is restarted", output);
            // In the same session the menu is still in English.
            Assert.Contains("\"New game\"", output);
            // The second Run is the restart; it reads the saved language and shows the Polish
            // menu.
            output = run.Run("show MainMenu/Buttons/NewGame\nquit\n");
            Assert.Contains("\"Nowa gra\"", output);
        }
    }

    [Fact]
    public void NewGameStoryAsksForTheIntroBehindTheLoadingScreen()
    {
        using (var run = new StartRun())
        {
            // The script clicks the Basic scenario's story, shows the loading screen, and after
            // three seconds looks for the main menu and the game manager.
            string output = run.Run("click MainMenu/Buttons/NewGame\nshow Scenarios/Basic\nclick Scenarios/Basic/Story\nshow LoadingScreen/Holder\n"
                + "wait 3\nshow MainMenu\nshow LongLivingObjectsHolder(Clone)/GameManager\nquit\n");
            Assert.DoesNotContain("[Exception]", BeforeWait(output));
            Assert.Contains("Basic/Quickstart: Button (not interactable)", output);
            Assert.Contains("Holder/Hint: TextMeshProUGUI \"At night", output);
            // The harness prints this when a show finds no object, so the menu scene is gone.
            Assert.Contains("! no object at 'MainMenu'", output);
            Assert.Contains("LongLivingObjectsHolder(Clone)/GameManager (active)", output);
        }
    }

    [Fact]
    public void ACustomGameStartsWithTheChosenSurvivorsSettingsAndPlaceAndIsSavedAsSuchAndAChallengeWithTheSurvivorsItNames()
    {
        using (var run = new StartRun())
        {
            // Progress is written before the first Run, so the menu reads it when it starts.
            GameData.WriteProgress(run.DataDir, 1, 4);
            // Apply is tried with no survivor chosen; Character1 and Character4 are then picked,
            // with difficulty 2, Ironmode and Spawn2, before the start.
            string output = run.Run("click MainMenu/Buttons/NewGame\nshow Scenarios/Challenges\nclick Custom/NewGamePlus\nclick NewGame/Settings/Apply\npoint NewGame/Settings/Apply\nwait 1\n"
                + "show Tooltips\npoint Characters/TripleRow(Clone)/Character1\nwait 1\nshow Tooltips\nclick Characters/TripleRow(Clone)/Character1\n"
                + "click Characters/DoubleRow(Clone)/Character4\ntype NewGame/Settings/Difficulty 2\nclick NewGame/Settings/Ironmode\nclick NewGame/Settings/Apply\n"
                + "click SelectMap/Marks/Spawn2\nclick SelectMap/Start\nwait 40\nclick TextEvent/Window/Options/Option1\nwait 5\nclick TextEvent/Window/Options/Option1\nwait 10\n"
                + "show Characters\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("Challenges/Defender: Button\n", output);
            // Apply waits for a survivor and says so; a survivor shows its name, profession and perks.
            Assert.Contains("Tooltips/LabelTooltip(Clone)/Text: TextMeshProUGUI \"Choose at least one survivor.\"", output);
            Assert.Contains("Tooltips/CharacterTooltip(Clone)/Header: TextMeshProUGUI \"Bran\"", output);
            Assert.Contains("Tooltips/CharacterTooltip(Clone)/Profession: TextMeshProUGUI \"Soldier\"", output);
            Assert.Contains(">Fighting <b>+</b>", output);
            // Difficulty 2 shows as Hard.
            Assert.Contains("BattlesDifficulty: Hard", output);
            Assert.Contains("character 0: 1\ncharacter 1: 4\nIronmode: True", output);
            // Spawn2 shows up as game layer 2.
            Assert.Contains("Selected game layer: 2", output);
            Assert.Equal(new[] { "1", "4" }, Survivors(output));
            // The second Run lists the game just played; its header marks it as custom and
            // Ironman.
            output = run.Run("click MainMenu/Buttons/Load\nshow LoadGame/Saves/Game1\nquit\n");
            Assert.Contains("Game1/Save/Header: TextMeshProUGUI \"Game 1 - Base game [Custom game, Ironman]", output);
            // The Defender challenge plays the story's intro in the castle; sending the scout there brings no one, and the
            // challenge starts with the two survivors it names.
            output = run.Run("click MainMenu/Buttons/NewGame\nclick Challenges/Defender\nwait 40\nclick TextEvent/Window/Options/Option2\nwait 5\n"
                + "click TextEvent/Window/Options/Option1\nwait 10\nshow Characters\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Equal(new[] { "1", "2" }, Survivors(output));
        }
    }

    /// <summary>The numbers of the survivors that a shown Characters holder holds.</summary>
    static string[] Survivors(string output)
    {
        // (\d) takes a single digit, so a name such as CharacterName12 would yield "1". The array
        // follows output order, and the callers compare it in that order.
        return Regex.Matches(output, @"child: Character\(Clone\)_CharacterName(\d)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void ContinueAndLoadStartTheSavedGame()
    {
        using (var run = new StartRun())
        {
            // One written game becomes Game1, which Continue loads.
            GameData.WriteSavedGame(run.DataDir);
            string output = run.Run("click MainMenu/Buttons/Continue\nshow LoadingScreen/Holder\nwait 3\nshow MainMenu\nquit\n");
            Assert.DoesNotContain("[Exception]", BeforeWait(output));
            Assert.Contains("GameData LOADED: " + Path.Combine(run.DataDir, "Saves", "Game1", "1.siege"), output);
            Assert.Contains("! no object at 'MainMenu'", output);
            output = run.Run("click MainMenu/Buttons/Load\nshow LoadGame/Saves/Game1\nclick Game1/Save/Load\nwait 3\nshow MainMenu\nquit\n");
            Assert.DoesNotContain("[Exception]", BeforeWait(output));
            // The Load list shows the save's day in a dropdown, Day 1 first.
            Assert.Contains("Game1/Save/Day: TMP_Dropdown value=0 caption=\"Day 1\"", output);
            Assert.Contains("GameData LOADED", output);
            Assert.Contains("! no object at 'MainMenu'", output);
        }
    }

    [Fact]
    public void LoadListShowsTheNewestGameFirstAndClosesWhenTheLastIsRemoved()
    {
        using (var run = new StartRun())
        {
            GameData.WriteSavedGame(run.DataDir);
            // A second write makes Game2, which the list must show above Game1.
            GameData.WriteSavedGame(run.DataDir);
            string output = run.Run("click MainMenu/Buttons/Load\nshow LoadGame/Saves\nclick Game2/Save/Remove\nclick Decision/Yes\nshow UiLoadGameWindow/LoadGame\n"
                + "click Game1/Save/Remove\nclick Decision/Yes\nshow UiLoadGameWindow/LoadGame\nshow MainMenu/Buttons\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.True(output.IndexOf("child: Game2") < output.IndexOf("child: Game1"));
            // After Game2 is removed, the load window stays open for Game1.
            Assert.Contains("Canvas/UiLoadGameWindow/LoadGame (active)", output);
            Assert.Contains("Canvas/UiLoadGameWindow/LoadGame (inactive)", output);
            // With no saves left, the window closes and the Load button is disabled.
            Assert.Contains("Buttons/Load: Button (not interactable)", output);
            Assert.False(Directory.Exists(Path.Combine(run.DataDir, "Saves", "Game1")));
        }
    }

    [Fact]
    public void AnOldFormatSaveIsUpgradedWhenThePlayerAgreesAndThenLoads()
    {
        using (var run = new StartRun())
        {
            // The save is written in the older v13_0 format, so the list offers Upgrade in place
            // of Load.
            GameData.WriteSavedGame(run.DataDir, FormatterVersion.v13_0);
            string output = run.Run("click MainMenu/Buttons/Load\nshow LoadGame/Saves/Game1\nclick Game1/Old/Upgrade\nshow Decision/Text\nclick Decision/Yes\nwait 3\nshow MainMenu\nquit\n");
            Assert.DoesNotContain("[Exception]", BeforeWait(output));
            Assert.Contains("Game1/Old/Day: TextMeshProUGUI \"Day 1\"", output);
            Assert.Contains("GameData LOADED", output);
            Assert.Contains("! no object at 'MainMenu'", output);
            // The save file's first int is its formatter version, v14_0 after the upgrade.
            using (var save = new BinaryReader(File.OpenRead(Path.Combine(run.DataDir, "Saves", "Game1", "1.siege"))))
                Assert.Equal((int)FormatterVersion.v14_0, save.ReadInt32());
            // Continue offers the same upgrade for the newest game, and loads that game once agreed.
            GameData.WriteSavedGame(run.DataDir, FormatterVersion.v13_0);
            output = run.Run("click MainMenu/Buttons/Continue\nshow Decision/Text\nclick Decision/Yes\nwait 3\nshow MainMenu\nquit\n");
            Assert.DoesNotContain("[Exception]", BeforeWait(output));
            Assert.Contains("GameData LOADED: " + Path.Combine(run.DataDir, "Saves", "Game2", "1.siege"), output);
            Assert.Contains("! no object at 'MainMenu'", output);
        }
    }

    [Fact]
    public void CommunityScenariosListTheLocalScenarioWhichPlaysAsAModdedGameAndCanBeRemoved()
    {
        using (var run = new StartRun())
        {
            // The scenario goes into the data directory before the first Run, and the community
            // list reads it from Mods/MyScenario.
            GameData.WriteScenario(run.DataDir, "MyScenario");
            File.WriteAllText(Path.Combine(run.DataDir, "PlayerPrefs.txt"), "IsFirstGameEverStarted\tint\t1\n");
            string output = run.Run("click MainMenu/Buttons/NewGame\nclick Custom/CommunityScenarios\nshow ModSelector\nclick MyScenario/Open\nwait 40\n"
                + "click TextEvent/Window/Options/Option1\nwait 5\nclick TextEvent/Window/Options/Option1\nwait 10\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("ModSelector/Local/List/MyScenario/Title: TextMeshProUGUI \"MyScenario\"", output);
            // The Create entry is listed but inactive.
            Assert.Contains("child: Create (inactive)", output);
            Assert.Contains("Loading mod from: " + Path.Combine(run.DataDir, "Mods", "MyScenario"), output);
            // Playing the scenario through its intro writes the first save as Game1.
            Assert.Contains("Game SAVED: " + Path.Combine(run.DataDir, "Saves", "Game1", "1.siege"), output);
            // The game is the scenario's: its save says so, and the scenario can go once played.
            output = run.Run("click MainMenu/Buttons/Load\nshow LoadGame/Saves/Game1\nclick LoadGame/Close\nclick MainMenu/Buttons/NewGame\n"
                + "click Custom/CommunityScenarios\nclick MyScenario/Remove\nclick Decision/Yes\nshow ModSelector\nquit\n");
            // The header names the scenario and marks the game as modded.
            Assert.Contains("Game1/Save/Header: TextMeshProUGUI \"Game 1 - MyScenario [Mod]", output);
            Assert.Contains("ModSelector/Empty: TextMeshProUGUI \"There are no scenarios yet.\"", output);
            Assert.False(Directory.Exists(Path.Combine(run.DataDir, "Mods", "MyScenario")));
        }
    }

    [Fact]
    public void CreditsReturnToTheMenuAndExitAsksFirst()
    {
        using (var run = new StartRun())
        {
            // The script has no quit, because confirming Exit ends the run before the last show.
            string output = run.Run("click MainMenu/Buttons/Credits\nwait 12\nshow Canvas/Credits\nclick MainMenu/Buttons/Exit\nshow Decision/Text\nclick Decision/No\n"
                + "click MainMenu/Buttons/Exit\nclick Decision/Yes\nshow MainMenu\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("Canvas/Credits (inactive)", output);
            Assert.Contains("Do you really want to quit the game?", output);
            // The last show never ran, because the run ended when Exit was confirmed.
            Assert.DoesNotContain("> show MainMenu", output);
        }
    }
}
