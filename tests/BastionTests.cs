using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The bastion (supplying it and reading its state, its battles) as a player does them, and the rules they rest on.</summary>
public class BastionTests
{
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";

    /// <summary>The bastion's first open shows its three tutorials (two pages each); the player reads them through.</summary>
    const string ReadTutorials = "click UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\n"
        + "click UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\n";

    /// <summary>What the shown text objects at the end of <paramref name="path"/> read, in the order shown.</summary>
    static string[] Texts(string output, string path)
    {
        return Regex.Matches(output, Regex.Escape(path) + ": TextMeshProUGUI \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    /// <summary>Each "show" of <paramref name="path"/>: whether it was active.</summary>
    static string[] States(string output, string path)
    {
        return Regex.Matches(output, Regex.Escape(path) + @" \((\w+)\)\n").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void APlayerPutsWoodInTheBastionBoxSendsItWithACharacterAndReadsTheStrongerWalls()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + "key B\nwait 2\n" + ReadTutorials + "show UiWindowBastion/UiHolder\n"
                + "drag SlotsHolder/Wood BastionBoxSlotsHolder/Slot0\nshow UiWindowBastion/UiHolder\nclick UiWindowBastion/UiHolder/SendItemsButton\nwait 15\n"
                + "show UiWindowBastion/UiHolder\nclick UiBastionButton/Button\nwait 2\nshow UiWindowBastion/UiHolder\nshow UiGarrisonPrefab(Clone)\nshow OurPointsText\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Equal(new[] { "active", "active", "inactive", "active" }, States(output, "MainCanvas/UiWindowBastion/UiHolder"));
            // The walls: 30 points, 40 in the preview with ten wood in the box, 40 once a character has carried it over.
            Assert.Equal(new[] { "30", "40", "40", "40" }, Texts(output, "_uiDefenseValueBar/ValueText"));
            Assert.Equal(new[] { "10", "10" }, Texts(output, "BastionBoxSlotsHolder/Wood/Amount"));
            Assert.Contains("CharacterName1 started interaction with BastionBox(Clone)", output);
            // Sending is possible once something is in the box, and once a day.
            Assert.Equal(new[] { " (not interactable)", "", "", " (not interactable)" },
                Regex.Matches(output, @"UiHolder/SendItemsButton: Button(.*)\n").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
            Assert.Equal(new[] { "15" }, Texts(output, "UiGarrisonPrefab(Clone)/ReadyToFightCountText"));
            Assert.Equal(new[] { "Medium" }, Texts(output, "UiGarrisonPrefab(Clone)/MoraleText"));
            Assert.Equal(new[] { "93" }, Texts(output, "OurPointsText"));
            // The bastion's problems are named.
            Assert.Contains("BastionIssuesHolder/UiBastionIssuePrefab(Clone)/Text: TextMeshProUGUI \"The soldiers are short of food.\"", output);
        }
    }

    /// <summary>After a battle's summary the day's text event asks twice to go on.</summary>
    const string TextEvent = "wait 2\nclick TextEvent/Window/Options/Option1\nwait 2\nclick TextEvent/Window/Options/Option1\nwait 2\n";
    /// <summary>A story's page read and its first option taken.</summary>
    const string Story = "click TextEvent/Window/Options/Option1\nwait 3\n";

    /// <summary>A typed line of the developer console (the -debugConsole launch argument).</summary>
    static string Typed(string command) { return "type UiConsole/Panel/InputField " + command + "\nkey Return\n"; }

    [Fact]
    public void OnAttackDaysThePlayersTrebuchetFiresStonesAndArrowsFallTheCharactersTakeCoverPutOutAFireAndTheBattlesEndInSummariesAndTheHistory()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            // The damaged trebuchet takes two stones a tenth to repair and three to load: the tester adds eight to the six in store.
            // Then the console sets the day before the attack and the clock to the minute before dawn: the next minute starts day 3.
            // Stones land where they will and wound whom they meet; the tester keeps the characters from dying of it (c_god).
            string output = run.Run(Continue + "key BackQuote\n" + Typed("additem 2 8") + Typed("c_god true") + "key BackQuote\n"
                + "click BuildingTrebuchet/FrontButtonHolder/UiItemsButtonPrefab(Clone)/Button\nwait 30\n"
                + "key BackQuote\n" + Typed("ch_time day 2") + Typed("ch_time hour 5 59") + "key BackQuote\nwait 3\nshow UiWeather/DayText\n"
                + "show UiWindowDaySummary/IncomingBattlePanelHolder\nclick UiWindowDaySummary/StartNewDayButton\nwait 30\n"
                + "click UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\nshow UiBastionBattle/UiHolder\n"
                + "click BuildingTrebuchet/LeftButtonsHolder/UiButtonPrefabSmall(Clone)/Button\nwait 24\n"
                + "click BuildingTrebuchet/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 3\nclick MainCanvas/UiHideCharactersButton\n"
                + "wait 20\nshow UiBastionBattle/UiHolder\nwait 40\n"
                + "show UiWindowDaySummary/BattlePanelHolder\nclick UiWindowDaySummary/StartNewDayButton\n"
                + TextEvent
                // The stone left the workbench in need of repair: the tester adds wood and stone, the player has it repaired.
                + "key BackQuote\n" + Typed("additem 1 20") + Typed("additem 2 20") + "key BackQuote\n"
                + "click ObjectButtonsHolder/BuildingWorkbench/FrontButtonHolder/UiItemsButtonPrefab(Clone)/Button\nwait 40\n"
                + "show ObjectButtonsHolder/BuildingWorkbench\n"
                // The next attack is on day 7: the arrows' day. The days between pass on the console, the characters fed and rested.
                + "key BackQuote\n" + Typed("ch_stat") + Typed("ch_time day 6") + Typed("ch_time hour 5 59") + "key BackQuote\nwait 3\n"
                + "click UiWindowDaySummary/StartNewDayButton\nwait 45\nshow UiTutorial/Panel/Header\nshow UiBastionBattle/UiHolder\nshow MainCanvas/UiHideCharactersButton\n"
                + "click UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\n"
                + "wait 75\nshow UiWindowDaySummary/BattlePanelHolder\nclick UiWindowDaySummary/StartNewDayButton\n" + TextEvent
                // An arrow set the workbench on fire: the player sends a character to put it out.
                + "show BuildingWorkbench/UiHealthBar\nclick ObjectButtonsHolder/BuildingWorkbench/FrontButtonHolder/UiItemsButtonPrefab(Clone)/Button\nwait 20\n"
                + "show BuildingWorkbench/UiHealthBar\nwait 10\nshow BuildingWorkbench/UiHealthBar\n"
                + "key B\nwait 2\n" + ReadTutorials + "click UiWindowBastion/UiHolder/BattleHistoryButton\nshow UiWindowDaySummary/CloseWindowButton\n"
                + "show UiWindowDaySummary/NextBattleButton\nshow UiWindowDaySummary/PreviousBattleButton\n"
                + "click UiWindowDaySummary/CloseWindowButton\nkey B\nkey BackQuote\n" + Typed("ch_time hour 21 59") + "key BackQuote\nwait 3\n" + Story + Story + ReadTutorials + Story + Story
                + ReadTutorials + "click CharacterButtonsHolder/Bran/Scout\nshow CharacterButtonsHolder/Bran/Scout\nclick CharacterButtonsHolder/Otto/SleepOnGround\n"
                + "click UiWindowNightChoices/StartNightButton\nwait 5\nquit\n", "-debugConsole");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("DayText: TextMeshProUGUI \"Day 3\"", output);
            Assert.Contains("UiWindowDaySummary/IncomingBattlePanelHolder (active)", output);
            // The new day: twenty defenders use twenty points of food and twenty of water (the data keeps the use per defender as -1).
            Assert.Matches(@"Victualling food daily change: -20 Changed from \d+ to \d+", output);
            // Two hours before the first tick (10:00) the battle starts: both sides' points show, ours 83 against the enemy's 30.
            string[] ours = Texts(output, "BarAndPointsHolder/OurPointsText"), theirs = Texts(output, "BarAndPointsHolder/EnemyPointsText");
            Assert.Equal(new[] { "83", "30" }, new[] { ours[0], theirs[0] });
            // A character loads the repaired trebuchet for the short range (action 1) and the player fires it: the shot takes
            // one to three points off the enemy.
            Assert.Matches(@"CharacterName1 started interaction with BuildingTrebuchet \d+ action: 1", output);
            Assert.Matches(@"new event: TrebuchetShot(Very|Not)?Effective", output);
            Assert.Matches(@"Enemy points: 2[789] -> ", output);
            // Stones fall: the three characters take cover in the castle's three hideouts, and a stone is thrown.
            Assert.Equal(3, Regex.Matches(output, @"CharacterName\d started interaction with CastleHide\(Clone\)").Count);
            Assert.Contains("[Notifications] new event: TrebuchetStone", output);
            // 53 points ahead is a big victory, though the walls or the soldiers take some damage (and the enemy loses as much);
            // an enemy at 30 (at most 50) flees, which ends the day's battle at its first tick.
            Assert.InRange(int.Parse(ours[1]), 70, 82);
            Assert.InRange(int.Parse(theirs[1]), 14, 29);
            Assert.Contains("[Bastion] Battle result: BigVictory", output);
            Assert.Contains("NotificationsHolder/NotificationText: TextMeshProUGUI \"The enemy fled from the walls.\"", output);
            Assert.Contains("BattleSummaryHeaderText: TextMeshProUGUI \"A great victory\"", output);
            Assert.Single(Regex.Matches(output.Substring(0, output.IndexOf("ch_time day 6")), "Battle tick finished"));
            Assert.Contains("UiWindowDaySummary/BattlePanelHolder (active)", output);
            Assert.Matches(@"BattlePanelHolder/ItemsHolder/UiBastionDetailsItemPrefab\(Clone\)/AmountText: TextMeshProUGUI ""-\d+""", output);
            // The stones reach the ground: one aims at the workbench, the one building of the zone they reach that they can
            // damage, others leave piles of stone; the repaired workbench shows its own button again.
            Assert.Contains("[TrebuchetAttack] Choosen building to hit by stone: BuildingWorkbench", output);
            Assert.Contains("[TASK SYSTEM] Building health changed. Building ID: 19", output);
            Assert.Contains("Ground has been hitted by stone.", output);
            Assert.Contains("[IODatabase] Added TrebuchetStone PileObject", output);
            Assert.Equal(2, Regex.Matches(output, @"CharacterName\d started interaction with BuildingWorkbench \d+ action: 0").Count);
            Assert.Contains("BuildingWorkbench/FrontButtonHolder/UiButtonPrefab(Clone)/Button: Button", output);
            // On day 7 arrows fall; the one aimed at the workbench sets it on fire. Put out, it burns no further.
            Assert.Contains("[TrebuchetAttack] Bombardment type: Arrows", output);
            Assert.Contains("Building arrow hit: BuildingWorkbench", output);
            Assert.Contains("[Notifications] new event: BuildingOnFire", output);
            // The take-cover button and the battle's notice follow each day's own bombardment, stones on day 3, arrows on day 7;
            // with one battle in the history, day 7's brings the second battle's tutorial.
            string[] notices = Texts(output, "NotificationsHolder/NotificationText");
            Assert.Equal(new[] { "The enemy attacks the walls with siege engines.", "The enemy attacks the walls with siege engines." }, new[] { notices[0], notices[2] });
            Assert.Equal(new[] { "active" }, States(output, "MainCanvas/UiHideCharactersButton"));
            Assert.Contains("Header: TextMeshProUGUI \"Another attack\"", output);
            Assert.Equal(2, Regex.Matches(output, "UiWindowDaySummary/BattlePanelHolder \\(active\\)").Count);
            string[] health = Regex.Matches(output, @"\nUiHealthBar/Bar: Image fillAmount=([\d.]+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(3, health.Length);
            Assert.True(float.Parse(health[0], System.Globalization.CultureInfo.InvariantCulture) < 1f, health[0]);
            Assert.Equal(health[1], health[2]);
            // The day's battle is in the history the bastion window opens, after day 3's: each battle once.
            Assert.Contains("UiWindowDaySummary/CloseWindowButton (active)", output);
            Assert.Equal(new[] { "inactive" }, States(output, "UiWindowDaySummary/NextBattleButton"));
            Assert.Equal(new[] { "active" }, States(output, "UiWindowDaySummary/PreviousBattleButton"));
            // With the attack over, the next one is unknown: that night a scout raises the scouting level, which
            // tells the next attack's day.
            Assert.Contains("\nScout: Toggle isOn=True\nScout/_label: TextMeshProUGUI \"Scout (1/2)\"", output);
            Assert.Contains("[Notifications] new event: BastionScoutingSuccess", output);

            // The player continues from day 7's save: its history holds day 3's battle once. Once the battle starts, the loaded
            // trebuchet's attack buttons show.
            output = run.Run(Continue + "key B\nwait 2\nclick UiWindowBastion/UiHolder/BattleHistoryButton\nshow UiWindowDaySummary/BattlePanelHolder\n"
                + "show UiWindowDaySummary/NextBattleButton\nshow UiWindowDaySummary/PreviousBattleButton\nclick UiWindowDaySummary/CloseWindowButton\nkey B\n"
                + "wait 45\nshow BuildingTrebuchet/LeftButtonsHolder\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Equal(new[] { "active" }, States(output, "UiWindowDaySummary/BattlePanelHolder"));
            Assert.Equal(new[] { "inactive", "inactive" }, new[] { States(output, "UiWindowDaySummary/NextBattleButton")[0], States(output, "UiWindowDaySummary/PreviousBattleButton")[0] });
            Assert.Contains("LeftButtonsHolder/UiButtonPrefabSmall(Clone)/Button: Button", output);
        }
    }

    /// <summary>
    /// A battle tick's result is the defence less the attack: 20 or more ahead (BigVictoryThreshold) a big victory, level or
    /// ahead a small one, more than 20 behind (BigLossThreshold) a big loss, otherwise a small loss; the tick takes the
    /// consequences written for that result. The defence here is the healthy defenders alone.
    /// </summary>
    [Theory]
    [InlineData(50, BastionBattleConsequenceType.BigVictory)]
    [InlineData(49, BastionBattleConsequenceType.SmallVictory)]
    [InlineData(30, BastionBattleConsequenceType.SmallVictory)]
    [InlineData(29, BastionBattleConsequenceType.SmallLoss)]
    [InlineData(10, BastionBattleConsequenceType.SmallLoss)]
    [InlineData(9, BastionBattleConsequenceType.BigLoss)]
    public void ABattleTickAgainstAnAttackOf30IsWonOrLostByTheDefenceItMeets(int defenders, BastionBattleConsequenceType result)
    {
        EngineHost.Reset();
        BastionBattleSimulator simulator = new GameObject("BattleSimulator").AddComponent<BastionBattleSimulator>();
        var init = new BastionInitData { BigVictoryThreshold = 20, BigLossThreshold = -20, BattleConsequences = new System.Collections.Generic.List<BastionBattleConsequencesData>() };
        foreach (BastionBattleConsequenceType type in new[] { BastionBattleConsequenceType.BigVictory, BastionBattleConsequenceType.SmallVictory, BastionBattleConsequenceType.SmallLoss, BastionBattleConsequenceType.BigLoss })
            init.BattleConsequences.Add(new BastionBattleConsequencesData { BattleResult = type });
        simulator.SetData(init);
        var bastion = new BastionData
        {
            Defenders = Enumerable.Range(0, defenders).Select(i => new BastionDefender()).ToList(),
            FortificationsItemPacks = new BastionItemPackInGame[0],
            ArmamentItemPacks = new BastionItemPackInGame[0],
            VictuallingItemPacks = new BastionItemPackInGame[0],
        };
        // The day's bastion, as InitTodayBattle hands it to the simulator.
        typeof(BastionBattleSimulator).GetField("_currentData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(simulator, bastion);
        Assert.Equal(result, simulator.StartBattle(bastion, 30f).BattleResult);
        EngineHost.Reset();
    }

    /// <summary>Items sent again count once more for each task active since the first sending; the sender's stacks stay as sent.</summary>
    [Fact]
    public void WoodSentTwiceWhileTwoTasksAreActiveCountsTwentyForEach()
    {
        EngineHost.Reset();
        var todo = new GameObject("TodoManager") { tag = "ToDoManager" }.AddComponent<TodoManager>();
        typeof(TodoManager).GetField("_activeTasks", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(todo, new System.Collections.Generic.List<TodoElement> { new TodoElement { Id = 1 }, new TodoElement { Id = 2 } });
        BastionBattleSimulator simulator = new GameObject("BattleSimulator").AddComponent<BastionBattleSimulator>();
        var wood = new ItemInfo(1, 10);
        simulator.AddItemsSentSinceToAllActivatedTasks(new System.Collections.Generic.List<ItemInfo> { wood });
        simulator.AddItemsSentSinceToAllActivatedTasks(new System.Collections.Generic.List<ItemInfo> { new ItemInfo(1, 10) });
        Assert.Equal(new[] { 20, 20 }, new[] { simulator.GetItemsSinceTaskActivated(1)[0].Amount, simulator.GetItemsSinceTaskActivated(2)[0].Amount });
        Assert.Equal(10, wood.Amount);
        EngineHost.Reset();
    }

    /// <summary>A battle that lost the game for too few soldiers is still a lost game once saved and loaded.</summary>
    [Fact]
    public void ABattleLostForTooFewSoldiersStaysLostThroughTheSave()
    {
        var lost = new BastionBattleResultData { GameLostTooFewSoldiers = true, ItemChanges = new System.Collections.Generic.List<BastionItemChange>() };
        var stream = new System.IO.MemoryStream();
        new BastionBattleResultDataSaveGameRow(lost, new System.Collections.Generic.List<BastionNotificationData>()).Serialize(new System.IO.BinaryWriter(stream));
        stream.Position = 0;
        Assert.True(new BastionBattleResultData(new BastionBattleResultDataSaveGameRow(new System.IO.BinaryReader(stream))).GameLost);
    }
}
