/*
 * Plays the game scene through scripted commands after NewGame.Start has written the first game
 * into the run's DataDir under Saves/Game1. Most tests start with Continue to load that game, then
 * read positions, window states and log lines from the printed output. One test reads the save
 * file through SaveGameSystem directly inside EngineHost and clears the engine and the game's
 * static registers afterwards. The menu test runs several scripts on one DataDir so options and
 * saves carry over from run to run.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The gameplay scene and what a player does in it, and the rules they rest on.</summary>
public class GameplayTests
{
    /// <summary>
    /// The wait of 6 comes before any command that needs the loaded game scene.
    /// </summary>
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";

    /// <summary>
    /// The folder the first new game of a run writes its day saves to.
    /// </summary>
    static string Saves(StartRun run) { return Path.Combine(run.DataDir, "Saves", "Game1"); }

    /// <summary>The position that show prints for a world object.</summary>
    static Vector3 Position(string output, string path)
    {
        // Takes the last matching show line, so after a move the final position is the one
        // returned; Last throws if the path was never shown active. Example: "(-1.00, 500.00,
        // -5.00)" gives (-1, 500, -5).
        Match m = Regex.Matches(output, Regex.Escape(path) + @" \(active\) at \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)").Cast<Match>().Last();
        // InvariantCulture reads "." as the decimal point whatever the machine's locale.
        float F(int i) { return float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture); }
        return new Vector3(F(1), F(2), F(3));
    }

    [Fact]
    public void NewGameBuildsTheCastleHidesTheLoadingScreenAndWritesTheFirstSave()
    {
        using (var run = new StartRun())
        {
            // The extra arguments are paths that are shown once the new game is up.
            string output = NewGame.Start(run.DataDir, "Characters", "ObjectButtonsHolder", "LoadingScreen/Holder");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("child: Character(Clone)_CharacterName1", output);
            Assert.Contains("ObjectButtonsHolder/BuildingWell/FrontButtonHolder", output);
            Assert.Contains("LoadingScreen/Holder (inactive)", output);
            Assert.True(File.Exists(Path.Combine(Saves(run), "1.siege")));
            Assert.True(File.Exists(Path.Combine(Saves(run), "Mod", "Main.xml")));
        }
    }

    [Fact]
    public void TheNewGamesSaveReadsBackThroughTheSaveSystemWithItsDayAndCharacters()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string path = Path.Combine(Saves(run), "1.siege");
            // The engine is reset before the save system is built, and menu prefabs are registered
            // after that reset.
            EngineHost.Reset();
            Start.MenuPrefabs.Register();
            try
            {
                SaveGameSystem saves = null;
                // saves is assigned inside the Build callback, so it is only set once Build has
                // run it.
                EngineHost.Build(() => saves = new GameObject("SaveGameSystem").AddComponent<SaveGameSystem>());
                saves.InitDictionary();

                // The header is read first because its GameVersion is passed on to LoadGameData.
                ConsistentDataSaveGameRow header = saves.GetConsistantData(path);
                Assert.True(saves.LoadGameData(path, header.GameVersion, false));

                Assert.Equal(1, header.Day);
                Assert.Equal(1, header.GameNumber);
                // Names are sorted so the order of the saved rows does not matter.
                Assert.Equal(new[] { "CharacterName1", "CharacterName2", "CharacterName3" }, header.CharacterData.Select(c => c.Name).OrderBy(n => n));
                var rows = saves.GetSaveGameTableOfType(SaveObjectType.Character).Rows.Cast<CharacterSaveGameRow>().ToList();
                CharacterSaveGameRow mira = rows.Single(r => r.Name == "CharacterName2");
                // The saved position of CharacterName2 is the one the selection test sees printed
                // before it moves.
                Assert.Equal(new[] { -1f, 500f, -5f }, mira.Position);
                Assert.NotEmpty(saves.GetSaveGameTableOfType(SaveObjectType.BuildingObject).Rows);
            }
            finally
            {
                // The objects made here go with the reset; the game's own registers of them are emptied too, so later
                // tests start as a fresh process would.
                EngineHost.Reset();
                StaticTagFinder.NullAllReferences();
                GameData.ForgetPersistentObjects();
            }
        }
    }

    [Fact]
    public void APlayerSelectsCharactersByKeyPortraitAndClickAndSendsOneAcrossTheYard()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + "key Alpha2\nwait 1\nshow UiCharacterPanel/CharacterNameText\n"
                + "click Characters/Character(Clone)_CharacterName3\nwait 1\nshow UiCharacterPanel/CharacterNameText\n"
                + "click Mira/CharacterButton\nwait 1\nshow UiCharacterPanel/CharacterNameText\n"
                + "show Characters/Character(Clone)_CharacterName2\nclick MainTerrain/Ground\nwait 5\nshow Characters/Character(Clone)_CharacterName2\n"
                + "click Pile2/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 1\nclick UiCharacterPortrait/WorkButton/WorkIcon\nwait 15\nshow UiPile\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            string[] names = Regex.Matches(output, "CharacterNameText: TextMeshProUGUI \"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            // The three shows come in script order: after key Alpha2, after clicking
            // CharacterName3's object, and after the portrait button.
            Assert.Equal(new[] { "Mira", "Otto", "Mira" }, names);
            Assert.Contains("Characters/Character(Clone)_CharacterName2 (active) at (-1.00, 500.00, -5.00)", output);
            Vector3 after = Position(output, "Characters/Character(Clone)_CharacterName2");
            // The message carries the final position so a failure shows where the character
            // stopped.
            Assert.True(Vector3.Distance(after, new Vector3(0f, 500f, -0.5f)) < 1.5f, "Mira stands at " + after);
            // Sent to a pile, she stops on the portrait's work icon and never searches it.
            Assert.Contains("_UiWindowsManager/UiPile (inactive)", output.Substring(output.LastIndexOf("> show UiPile")));
        }
    }

    [Fact]
    public void ACharacterSentToAPileWalksThereSearchesItAndOpensItsLoot()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + "show Loaded Piles/Pile2\nclick Pile2/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 3\nshow UiPile\n"
                + "wait 15\nshow Characters/Character(Clone)_CharacterName1\nshow UiPile\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            // The log line proves the walk ended in an interaction with Pile2.
            Assert.Contains("CharacterName1 started interaction with Pile2", output);
            Assert.Contains("_UiWindowsManager/UiPile (inactive)", output);
            // Both positions are taken from their last show lines.
            Assert.True(Vector3.Distance(Position(output, "Characters/Character(Clone)_CharacterName1"), Position(output, "Loaded Piles/Pile2")) < 4f);
            // Contains checks the whole output, so the inactive and active states are each
            // required but their order is not checked.
            Assert.Contains("_UiWindowsManager/UiPile (active)", output);
            Assert.Matches("SlotsHolder/\\w+/Amount: TextMeshProUGUI \"\\d+\"", output);
        }
    }

    [Fact]
    public void TheClockRunsTheDayToNightfallAndSpeedingUpGetsThereSooner()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            // Two separate runs from the same first save: the normal clock is checked at 200 and
            // 250 seconds, the sped-up one at 130.
            string normal = run.Run(Continue + "wait 200\nshow TextEvent/Window\nwait 50\nshow TextEvent/Window\nquit\n");
            string faster = run.Run(Continue + "click UiWeather/SpeedUpButton\nwait 130\nshow TextEvent/Window\nquit\n");
            Assert.DoesNotContain("[Exception]", normal + faster);
            string[] windows = Regex.Matches(normal + faster, @"TextEvent/Window \((\w+)\)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            // Combined output puts the normal run's two shows before the faster run's one.
            Assert.Equal(new[] { "inactive", "active", "active" }, windows);
            Assert.Contains("Paragraph1: TextMeshProUGUI", faster);
        }
    }

    /// <summary>The developer console (the -debugConsole launch argument) sets the clock to the minute before dawn: the next day starts and is saved.</summary>
    const string ToDawn = "key BackQuote\ntype UiConsole/Panel/InputField ch_time hour 5 59\nkey Return\nkey BackQuote\nwait 2\n";

    [Fact]
    public void TheGameMenuKeepsChangedOptionsLeadsBackToAWorkingMenuAndLoadsAnEarlierDayWhichPlaysOnInABranch()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            // The game menu's options: a volume applied, then a key bind; closing the options goes back to the game menu.
            string output = run.Run(Continue + "key Escape\nclick UiWindowGameMenu/OptionsButton\ntype Options/Sound/Master 4\nclick Options/Apply\nclick Decision/Yes\n"
                + "click UiWindowGameMenu/OptionsButton\nclick Options/Keybinds\nclick Keybinds/List/Map/Primary\nkey K\nclick Keybinds/Apply\nclick Decision/Yes\n"
                + "click Options/Cancel\nclick UiWindowGameMenu/MainMenuButton\nclick Decision/Yes\nwait 3\nclick MainMenu/Buttons/Options\n"
                + "show Options/Graphics/Preset\nclick Options/Cancel\nclick MainMenu/Buttons/Continue\nwait 6\n" + ToDawn + "quit\n", "-debugConsole");
            // The console's jump to dawn ends day 1, so day 2 is written beside 1.siege.
            Assert.Contains("Game SAVED: " + Path.Combine(Saves(run), "2.siege"), output);
            // After a restart the game menu's options show both kept; Continue takes the latest day; the game menu's load
            // window offers the earlier one.
            output += run.Run(Continue + "key Escape\nclick UiWindowGameMenu/OptionsButton\nshow Options/Sound/Master\nclick Options/Keybinds\n"
                + "show Keybinds/List/Map/Primary\nclick Keybinds/Cancel\nclick Options/Cancel\n"
                + "click UiWindowGameMenu/LoadButton\ntype Game1/Save/Day Day 1\nclick Game1/Save/Load\nwait 6\n" + ToDawn + "quit\n", "-debugConsole");
            Assert.DoesNotContain("[Exception]", output);
            Assert.DoesNotContain("! the click changed nothing", output);
            Assert.Contains("Master: Slider value=4 [0..10]", output);
            Assert.Contains("Primary/Key: TextMeshProUGUI \"K\"", output);
            Assert.Matches("Options/Graphics/Preset.*\\(active\\)", output);
            // The first load is of day 2 from Continue; the later one is of day 1 from the load
            // window.
            Assert.Matches("GameData LOADED: .*2\\.siege(.|\\n)*GameData LOADED: .*1\\.siege", output);
            // Day 2 saved again, from the loaded day 1, starts branch 2 of the game: a copy of day 1 and the new day 2.
            Assert.True(File.Exists(Path.Combine(run.DataDir, "Saves", "Game1_2", "1.siege")));
            Assert.Contains("Game SAVED: " + Path.Combine(run.DataDir, "Saves", "Game1_2", "2.siege"), output);
            // A fresh run from the main menu's Load screen shows the branch, then removes it after
            // confirmation.
            output = run.Run("click MainMenu/Buttons/Load\nshow LoadGame/Saves/Game1_2\nclick Game1_2/Save/Remove\nclick Decision/Yes\nquit\n");
            Assert.Contains("Game1_2/Save/Header: TextMeshProUGUI \"Game 1.2 - Base game", output);
            // The branch's dropdown lists its newest day first.
            Assert.Contains("Game1_2/Save/Day: TMP_Dropdown value=0 caption=\"Day 2\" options=[Day 2, Day 1]", output);
            Assert.False(Directory.Exists(Path.Combine(run.DataDir, "Saves", "Game1_2")));
        }
    }
}
