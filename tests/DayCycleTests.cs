using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The day's end, the night's plan, the scavenger's hand and backpack, the characters' needs and deaths and the game's end.</summary>
public class DayCycleTests
{
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";

    /// <summary>The end of day one: the clock run sped up to nightfall, the end-of-day story closed, its tutorials read.</summary>
    const string ToTheFirstNight = Continue + "click UiWeather/SpeedUpButton\nwait 130\nshow TextEvent/Window\nclick TextEvent/Window/Options/Option1\nwait 3\n"
        + "click TextEvent/Window/Options/Option1\nwait 3\n" + ReadTutorial + ReadTutorial;

    /// <summary>A tutorial's two pages, read.</summary>
    const string ReadTutorial = "click UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\n";

    static string Saves(StartRun run) { return Path.Combine(run.DataDir, "Saves", "Game1"); }

    [Fact]
    public void CharactersDrinkEatBuildABedReadTheirBiographyAndTheirNeedsChangeByTheNextMorning()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + "click BuildingPantry/EatingButtons/Holder1/ItemWater/Button\nwait 20\nclick Mira/CharacterButton\n"
                + "click BuildingFireplace/EatingButtons/Holder1/ItemBread/Button\nwait 20\nclick Bran/CharacterButton\nkey Alpha0\nwait 20\nclick Otto/CharacterButton\n"
                + "click BuildingDormitory/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 15\n" + ReadTutorial + "click UiWindowDormitory/CraftButton\nwait 30\n"
                + "show BuildingDormitory/LeftButtonsHolder\nclick UiCharacterPanel/BioNewEntry\nshow UiWindowCharacterBio\nkey Escape\n"
                + ToTheFirstNight.Substring(Continue.Length) + "click CharacterButtonsHolder/Otto/Scavenge\nclick CharacterButtonsHolder/Otto/SleepOnGround\n"
                + "show CharacterButtonsHolder/Bran/SleepInBed\nclick UiWindowNightChoices/StartNightButton\nwait 5\nclick TextEvent/Window/Options/Option1\nwait 3\n"
                + "click TextEvent/Window/Options/Option1\nwait 3\nclick UiWindowDaySummary/StartNewDayButton\nwait 1\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("CharacterName1 started interaction with BuildingPantry", output);
            Assert.Contains("Removing stack of 1 Water", output);
            Assert.Contains("CharacterName2 started interaction with BuildingFireplace", output);
            Assert.Contains("Removing stack of 1 Bread", output);
            // Key 0 sends the selected character to the fireplace to eat a meal from the storage.
            Assert.Contains("CharacterName1 started interaction with BuildingFireplace", output);
            Assert.Contains("Removing stack of 1 Meal", output);
            Assert.Contains("LeftButtonsHolder/UiInteractionCountButtonPrefabSmall(Clone)/CountText: TextMeshProUGUI \"0/1\"", output);
            Assert.Contains("UiWindowCharacterBio/Name: TextMeshProUGUI \"Otto\"", output);
            Assert.Contains("UiCharacterNotePrefab(Clone)/Text: TextMeshProUGUI \"A merchant who knows the price of everything.\"", output);
            Assert.Contains("Bran/SleepInBed (active)\nSleepInBed: Toggle isOn=True", output);

            // Name hunger thirst fatigue hit-points health, at the start of day one and of day two.
            int[] Stats(string[] saved, string name) { return saved.Single(c => c.StartsWith(name + " ")).Split(' ').Skip(1).Select(int.Parse).ToArray(); }
            string[] day1 = InProcess.SavedCharacters(run.DataDir, Path.Combine(Saves(run), "1.siege"));
            string[] day2 = InProcess.SavedCharacters(run.DataDir, Path.Combine(Saves(run), "2.siege"));
            int[] bran1 = Stats(day1, "CharacterName1"), mira1 = Stats(day1, "CharacterName2"), otto1 = Stats(day1, "CharacterName3");
            int[] bran2 = Stats(day2, "CharacterName1"), mira2 = Stats(day2, "CharacterName2"), otto2 = Stats(day2, "CharacterName3");
            // Otto, who had nothing, is hungrier and thirstier; the drink, the bread and the meal count; Bran slept in the bed.
            Assert.True(otto2[0] < otto1[0] && otto2[1] < otto1[1], string.Join(" ", day1.Concat(day2)));
            Assert.True(bran2[1] - bran1[1] > mira2[1] - mira1[1], string.Join(" ", day1.Concat(day2)));
            Assert.True(mira2[0] - mira1[0] > otto2[0] - otto1[0], string.Join(" ", day1.Concat(day2)));
            Assert.True(bran2[0] - bran1[0] > otto2[0] - otto1[0], string.Join(" ", day1.Concat(day2)));
            Assert.Equal(100, bran2[2]);
        }
    }

    [Fact]
    public void TheNightEndsInADaySummaryAStartedDayIsSavedAndATimeSkipRunsToTheNextNight()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(ToTheFirstNight + "show UiWindowNightChoices/StartNightButtonText\nclick CharacterButtonsHolder/Otto/Scavenge\n"
                + "click CharacterButtonsHolder/Otto/SleepOnGround\nshow UiWindowNightChoices/StartNightButtonText\nclick UiWindowNightChoices/StartNightButton\nwait 5\n"
                + "click TextEvent/Window/Options/Option1\nwait 3\nclick TextEvent/Window/Options/Option1\nwait 3\nshow UiWindowDaySummary\n"
                + "click UiWindowDaySummary/StartNewDayButton\nwait 1\nshow UiWeather/TimeSkipButton\nwait 55\nshow UiWeather/TimeSkipButton\n"
                + "click UiWeather/TimeSkipButton\nclick Decision/Yes\nwait 10\nshow UiWindowNightChoices\nshow UiWeather/DayText\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("Paragraph1: TextMeshProUGUI \"Night falls.", output);
            Assert.Contains("StartNightButtonText: TextMeshProUGUI \"Send the scavenger\"", output);
            Assert.Contains("StartNightButtonText: TextMeshProUGUI \"Begin the night\"", output);
            Assert.Contains("_UiWindowsManager/UiWindowDaySummary (active)", output);
            // A calm night's summary shows the calm panel's texts only.
            Assert.Contains("UiWindowDaySummary/CalmPanelHolder/CalmSummaryHeaderText: TextMeshProUGUI \"The night was calm\"", output);
            Assert.DoesNotContain("IncomingBattleSummaryHeaderText", output);
            Assert.DoesNotContain("AlertLevelSummaryHeaderText", output);
            Assert.DoesNotContain("BattleLogText", output);
            Assert.Contains("StartNewDayButton/Text: TextMeshProUGUI \"Start new day\"", output);
            Assert.True(File.Exists(Path.Combine(Saves(run), "2.siege")));
            // The day's save holds the player's log, as far as it went, of the session that continued the game from day 1.
            Assert.DoesNotContain("Problem during copying logs", output);
            string copy = File.ReadAllText(Path.Combine(Saves(run), "2 - session 1 - from day 1.txt"));
            Assert.True(copy.Length > 0 && File.ReadAllText(Path.Combine(run.DataDir, "output_log.txt")).StartsWith(copy));
            string[] skip = Regex.Matches(output, @"UiWeather/TimeSkipButton \((\w+)\)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "inactive", "active" }, skip);
            Assert.Contains("init time skip", output);
            Assert.Contains("_UiWindowsManager/UiWindowNightChoices (active)", output);
            Assert.Contains("DayText: TextMeshProUGUI \"Day 2\"", output);
        }
    }

    [Fact]
    public void AtNightEveryoneGetsAJobAndTheChosenScavengerSetsOutFromTheSpawnPointPickedOnTheMap()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(ToTheFirstNight + "show UiWindowNightChoices/CharacterButtonsHolder\nclick CharacterButtonsHolder/Mira/Scavenge\n"
                + "show CharacterButtonsHolder/Otto\nshow UiWindowNightChoices/StartNightButton\nclick CharacterButtonsHolder/Otto/SleepOnGround\n"
                + "click UiWindowNightChoices/StartNightButton\nwait 1\nclick ScavengerPanel/Back\nshow UiWindowNightChoices/ScavengerPanel\n"
                + "click UiWindowNightChoices/StartNightButton\nwait 1\n" + ReadTutorial + "click UiTabRowPrefab(Clone)/SlotsHolder/Wood\n"
                + "click UiTabRowPrefab(Clone)/SlotsHolder/Torch\nclick UiTabRowPrefab(Clone)/SlotsHolder/Club\nwait 1\n"
                + "show UiWindowNightChoices/PlayerBackpackSlotsHolder\nshow UiWindowNightChoices/MapHolder/MapImageHolder/MapImageRotationRect/MapImageRect\n"
                + "click MapImageRect/ScavengeSpawner2\nclick ScavengerPanel/StartScavenge\nwait 5\nshow Characters/Character(Clone)_CharacterName2\n" + ReadTutorial
                + "click EqSlotHolder/EquipmentSlotPrefab(Clone)\nshow UiCharacterInventory/EqItemsSelectHolder\nclick EqItemsSelectHolder/Fist\nwait 1\n"
                + "click EqSlotHolder/EquipmentSlotPrefab(Clone)\nshow UiCharacterInventory/EqItemsSelectHolder\n"
                + "click UiCharacterInventory/UiBackpackButton/Button\nwait 1\nshow UiWindowCharacterBackpack/SlotsHolder\nquit\n");
            Assert.DoesNotContain("[Exception]", output.Substring(0, output.IndexOf("> click ScavengerPanel/StartScavenge")));
            // The biggest backpack goes scavenging, the others sleep on the ground; no one can scout yet (the first attack is
            // known) and there is no bed.
            Assert.Contains("CharacterButtonsHolder/Otto/Scavenge: Toggle isOn=True", output);
            Assert.Contains("CharacterButtonsHolder/Mira/SleepOnGround: Toggle isOn=True", output);
            Assert.Contains("CharacterButtonsHolder/Bran/Scout: Toggle isOn=False (not interactable)", output);
            Assert.Contains("CharacterButtonsHolder/Bran/SleepInBed/_label: TextMeshProUGUI \"Sleep in bed (0/0)\"", output);
            // One scavenger only: choosing Mira leaves Otto without a job, and the night cannot start until he has one.
            Assert.Contains("Otto/Scavenge: Toggle isOn=False", output);
            Assert.Contains("\nStartNightButton: Button (not interactable)", output);
            Assert.Contains("#### INVENTORY ACTIVE: Backpack, owner: CharacterName2", output);
            Assert.Contains("UiWindowNightChoices/ScavengerPanel (inactive)", output);
            // The scavenger's backpack is filled from the storage, a click a piece.
            Assert.Contains("PlayerBackpackSlotsHolder/Wood/Amount: TextMeshProUGUI \"1\"", output);
            Assert.Matches("MapImageRect/ScavengeSpawner0: Button(.|\\n)*MapImageRect/ScavengeSpawner2: Button", output);
            Assert.Contains("Game mode changed from: NightChoices to Scavenge", output);
            Assert.Contains("Sight range changed from 200 to 100. Character: CharacterName2", output);
            Assert.Contains("Characters/Character(Clone)_CharacterName2 (active) at (150.00, 500.00, -60.00)", output);
            // At night the equipment slot lists the backpack's hand items and, while one is in hand, the fist; the fist
            // chosen, the hand is empty and the list offers both items. The HUD's backpack button opens the backpack.
            string[] lists = Regex.Split(output, "\n> show UiCharacterInventory/EqItemsSelectHolder\n").Skip(1).Select(x => x.Split("\n> ")[0]).ToArray();
            Assert.Contains("EqItemsSelectHolder/Fist: Button", lists[0]);
            Assert.Contains("EqItemsSelectHolder/Torch: Button\nEqItemsSelectHolder/Club: Button", lists[1]);
            Assert.DoesNotContain("Fist", lists[1]);
            Assert.Contains("UiWindowCharacterBackpack/SlotsHolder (active)\nSlotsHolder/Wood", output);
        }
    }

    [Fact]
    public void WhenTheLastCharacterFallsAnIronmanGameIsLostItsSaveGoesAndTheSummaryLeadsBackToAWorkingMenu()
    {
        using (var run = new StartRun())
        {
            string output = InProcess.Run(run.DataDir, "click MainMenu/Buttons/NewGame\nclick Scenarios/Basic/Story\nironman\nwait 40\n"
                + "click TextEvent/Window/Options/Option1\nwait 5\nclick TextEvent/Window/Options/Option1\nwait 10\nsaves\nwound all\nwait 5\nsaves\n"
                + "show UiEndGame/MainPanel\nclick GameEndOptionsPanel/Continue\nwait 1\nshow UiGameSummaryPanel/CastleLabelsHolder\n"
                + "click UiGameSummaryPanel/BackToMenuButton\nwait 5\nclick MainMenu/Buttons/Options\nshow Options/Graphics/Preset\n");
            string menu = output.Substring(output.IndexOf("> click UiGameSummaryPanel/BackToMenuButton"));
            Assert.DoesNotContain("[Exception]", output.Substring(0, output.Length - menu.Length));
            Assert.Matches("> saves\\nGame1: 1.siege\\n(.|\\n)*> saves\\n> show", output);
            Assert.Contains("CharacterName3 was killed", output);
            Assert.Contains(" was killed in a fight. added.", output);
            Assert.Contains("MainPanel/DescriptionText: TextMeshProUGUI \"The game is lost: all your people are dead.\"", output);
            Assert.Matches("LabelText: TextMeshProUGUI \"Survivors lost\"\\n.*ThisGameText: TextMeshProUGUI \"3/3\"", output);
            Assert.DoesNotContain("at UiDropdown", menu);
            Assert.Matches("Options/Graphics/Preset.*\\(active\\)", menu);
        }
    }

    [Fact]
    public void TheStoryIsWonOnItsTenthMorningAndTellsItsChronicleADeathIncludedBeforeTheSummary()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            // The console skips to the minute before the tenth morning, whose story ends the siege.
            string output = InProcess.Run(run.DataDir, Continue + "morale\nwound one\nwait 3\nmorale\nconsole ch_time day 9\nconsole ch_time hour 5 59\nwait 3\nshow UiWeather/DayText\n"
                + "show TextEvent/Window\nclick TextEvent/Window/Options/Option1\nwait 5\nshow UiEndGame/MainPanel\nclick EndOptionsHolder/Continue\nwait 1\n"
                + "show UiGameSummaryPanel\nclick UiGameSummaryPanel/CreditsButton\nwait 2\nshow UiCreditsPrefab(Clone)\nwait 15\nshow MainMenu/Buttons\n"
                + "click MainMenu/Buttons/NewGame\nshow Scenarios/Challenges\n");
            Assert.DoesNotContain("[Exception]", output);
            // A friend's death saddens the survivors.
            Assert.Equal(new[] { "CharacterName1 0, CharacterName2 0, CharacterName3 0", "CharacterName2 -2, CharacterName3 -2" },
                Regex.Matches(output, "morale: (.*)").Cast<Match>().Select(m => m.Groups[1].Value));
            // The tenth morning's story: the siege is lifted; its Continue wins the game.
            Assert.Contains("DayText: TextMeshProUGUI \"Day 10\"", output);
            Assert.Contains("Paragraph1: TextMeshProUGUI \"On the tenth morning horns sound from the hills", output);
            Assert.Contains("MainPanel/DescriptionText: TextMeshProUGUI \"The siege is over. You survived.\"", output);
            // The chronicle: Bran's death on day 1, the lifted siege on day 10.
            string chronicle = output.Substring(output.IndexOf("> show UiEndGame/MainPanel"));
            Assert.Matches("DayLabelPrefab\\(Clone\\)/Text: TextMeshProUGUI \"Day 1\"\\n.*NotePrefab\\(Clone\\)/Text: TextMeshProUGUI \"Bran died of wounds.\"\\n"
                + ".*DayLabelPrefab\\(Clone\\)/Text: TextMeshProUGUI \"Day 10\"\\n.*NotePrefab\\(Clone\\)/Text: TextMeshProUGUI \"The siege was lifted.\"", chronicle);
            Assert.Contains("UiGameSummaryPanel/BackToMenuAfterWinButton: Button", output);
            Assert.Contains("UiGameSummaryPanel/CreditsButton: Button", output);
            Assert.Contains("child: LoadGameButton (inactive)", output);
            // The story's end unlocked Ilka for new games.
            Assert.Matches("LabelText: TextMeshProUGUI \"Survivors met\"\\n.*ThisGameText: TextMeshProUGUI \"1/4\"", output);
            // The credits roll over the summary, then the game goes back to the menu, where the unlocked survivor opens the
            // Survivalist challenge (the game passed day 6, which opens the challenges).
            Assert.Contains("UiGameSummaryPanel/RightPanel/UiCreditsPrefab(Clone) (active)", output);
            Assert.Contains("Canvas/MainMenu/Buttons (active)", output);
            Assert.Contains("Challenges/Survivalist: Button\n", output);
        }
    }

    /// <summary>
    /// A game played in this process (in an assembly context of its own, as NewGame's), for what a player cannot do
    /// in a short run: "ironman" plays the chosen game in ironman mode (the custom game's settings that offer it start on
    /// another map), "wound all" and "wound one" deal every playable character, or the first, two blows that take all
    /// their hit points (the game's rules then decide what follows), "console &lt;command&gt;" runs a command of the game's
    /// developer console (which the -debugConsole launch argument opens to a player), "morale" lists the playable characters' morale, "saves" lists the game folders and their days; the other lines are the start's commands.
    /// </summary>
    static class InProcess
    {
        /// <summary>Each character of a saved day, as the save system reads it back: "Name hunger thirst fatigue hit-points health".</summary>
        public static string[] SavedCharacters(string dataDir, string save)
        {
            return ((string)FreshCopies.Run(dataDir, typeof(InProcess), nameof(CharactersHere), save)).Split('\n');
        }

        public static string Run(string dataDir, string script)
        {
            return (string)FreshCopies.Run(dataDir, typeof(InProcess), nameof(RunHere), script);
        }

        static string CharactersHere(string save)
        {
            global::Start.MenuPrefabs.Register();
            SaveGameSystem saves = null;
            EngineHost.Build(() => saves = new GameObject("SaveGameSystem").AddComponent<SaveGameSystem>());
            saves.InitDictionary();
            saves.LoadGameData(save, saves.GetConsistantData(save).GameVersion, false);
            return string.Join("\n", saves.GetSaveGameTableOfType(SaveObjectType.Character).Rows.Cast<CharacterSaveGameRow>().OrderBy(r => r.Name)
                .Select(r => string.Join(" ", r.Name, r.Hunger, r.Thirst, r.Fatigue, r.HitPoints, r.Health)));
        }

        static string RunHere(string script)
        {
            var log = new StringBuilder();
            EngineHost.SetLogSink((type, text) => log.Append('[').Append(type).Append("] ").AppendLine(text));
            global::Start.Scenes.Register();
            SceneManager.LoadScene(global::Start.Scenes.First);
            EngineHost.RunFrames(3);
            foreach (string line in script.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                log.Append("> ").AppendLine(line);
                try { RunLine(line, log); }
                catch (Exception e) { log.Append("! ").AppendLine(e.ToString()); }
            }
            EngineHost.Quit();
            return log.ToString();
        }

        static void RunLine(string line, StringBuilder log)
        {
                if (line == "wound all")
                {
                    // One loss leaves a stat at 1 at the least; the second takes it to 0.
                    for (int blow = 0; blow < 2; blow++)
                        foreach (Character c in StaticTagFinder.CharactersRefManager.GetPlayableCharacters().ToArray())
                            c.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.HitPoints, -200));
                    EngineHost.RunFrames(3);
                }
                else if (line == "saves")
                {
                    string saves = Path.Combine(Application.persistentDataPath, "Saves");
                    foreach (string game in Directory.GetDirectories(saves).OrderBy(d => d))
                        log.Append(Path.GetFileName(game)).Append(": ").AppendLine(string.Join(" ", Directory.GetFiles(game, "*.siege").Select(Path.GetFileName)));
                }
                else if (line == "wound one")
                {
                    Character c = StaticTagFinder.CharactersRefManager.GetPlayableCharacters()[0];
                    c.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.HitPoints, -200));
                    c.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.HitPoints, -200));
                }
                else if (line == "morale")
                    log.Append("morale: ").AppendLine(string.Join(", ", StaticTagFinder.CharactersRefManager.GetPlayableCharacters().OrderBy(c => c.NameTag)
                        .Select(c => c.NameTag + " " + c.Statistics.Morale.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                else if (line.StartsWith("console "))
                    log.Append(new ConsoleController().ForwardCommand(line.Substring(8))).AppendLine();
                else if (line == "ironman")
                    StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SetIronmode(true);
                else if (line.StartsWith("show "))
                    log.Append(global::Start.Device.Describe(global::Start.Device.FindObject(line.Substring(5))));
                else
                    global::Start.Program.Execute(line);
        }
    }
}
