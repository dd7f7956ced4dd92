using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// J44 (the developer console and its hotkeys), J45 (the debug overlays a running game reaches) and J33 (achievements
/// and analytics during play) as a tester does them with the -debugConsole launch argument.
/// </summary>
public class ConsoleTests
{
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";
    const string Field = "UiConsole/Panel/InputField";

    static string Command(string text) { return "type " + Field + " " + text + "\nkey Return\n"; }

    /// <summary>The amounts the common inventory's first slot shows, one for each show of it.</summary>
    static string[] FirstSlotAmounts(string output)
    {
        return Regex.Matches(output, @"> show UiWindowCommonInventory/TabsHolder\n(?:.*\n)*?.*SlotPrefab\(Clone\)/Amount: TextMeshProUGUI ""(\d+)""")
            .Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    static string[] WindowStates(string output, string path)
    {
        return Regex.Matches(output, Regex.Escape(path) + @" \((\w+)\)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void TypedCommandsChangeItemsBuildingsCharactersAndTheClock()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string show = "show UiWindowCommonInventory/TabsHolder\n";
            string output = run.Run(Continue + show + "key BackQuote\nwait 1\nshow UiConsole/Panel\n"
                + Command("additem 5 7") + show + Command("rmitem 5 2") + show + Command("additem 99") + Command("additem 510 5")
                + Command("items") + Command("buildings") + Command("sp_b 9") + Command("c_god true") + Command("c_god")
                + Command("ch_stat 30") + Command("ch_alert 5") + Command("ch_alert 4") + Command("ch_time day 3") + "show UiWeather/DayText\n"
                + Command("timescale 0") + Command("ch_time hour 21 45") + "wait 10\nshow TextEvent/Window\n"
                + Command("timescale") + "wait 10\nshow TextEvent/Window\n"
                + "type " + Field + " sp\nkey Tab\nkey UpArrow\nkey UpArrow\nkey DownArrow\nshow " + Field + "\n"
                + Command("help") + Command("c_god false") + "show UiConsole/Panel/OldMessages\nkey BackQuote\nshow UiConsole/Panel\nquit\n",
                "-debugConsole");
            Assert.Equal(new[] { "active", "inactive" }, WindowStates(output, "MainCanvas/UiConsole/Panel"));
            Assert.Equal(new[] { "2", "9", "7" }, FirstSlotAmounts(output));
            Assert.Contains("additem 99 : Argument error: item with ID <99> doesn't exist in database.", output);
            Assert.Contains("AddAchievment: ACH_ITEMS_OWNED_VALUABLES", output);
            Assert.Contains("Iron: 5;", output);
            Assert.Contains("Well : 9;", output);
            Assert.Contains("setting building with id: 9", output);
            Assert.Contains("c_god : current state is <True>.", output);
            Assert.Contains("Applied Statistic \"Thirst\" for CharacterName3. Before/After: 100/30.", output);
            Assert.Contains("ch_alert 5 : Value is outside requested borders", output);
            Assert.Contains("ch_alert 4 : success.", output);
            Assert.Contains("DayText: TextMeshProUGUI \"Day 3\"", output);
            // The clock stands while the time scale is 0 and reaches nightfall 15 game minutes after 21:45 once it runs.
            Assert.Equal(new[] { "inactive", "active" }, WindowStates(output, "MainCanvas/TextEvent/Window"));
            Assert.Contains("sp_b sp_en camspeed \\n", output);
            Assert.Contains("InputField: InputField text=\"timescale\"", output);
            // help starts the document's web address as a program: there is none, so the process start fails and
            // nothing reaches the network; the console goes on taking commands.
            Assert.Contains("An error occurred trying to start process 'https://", output);
            Assert.Contains("c_god false : success.", output);
            Assert.Equal(1, Regex.Matches(output, @"\[Exception\]").Count);
        }
    }

    [Fact]
    public void AfterEnabledebugsTheHotkeysRunTheirCommandsAndTheOverlaysShow()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + "key G\nkey BackQuote\nwait 1\n" + Command("enabledebugs") + Command("shownavmesh")
                + "key BackQuote\nkey G\nkey K\nkey P\nkey F\nkey B\nwait 1\nkey N\nshow DebugCanvas\nshow navmesh\n"
                + "type UiDebug/FrameCap 60\nshow UiDebug/Text2\nkey BackQuote\nwait 1\n" + Command("c_god") + "key Escape\nshow UiConsole/Panel\nquit\n",
                "-debugConsole");
            Assert.DoesNotContain("[Exception]", output);
            // Hotkeys wait for enabledebugs outside the engine's editor: the first G does nothing.
            Assert.Equal(1, Regex.Matches(output, "Command console: c_god true\\.").Count);
            Assert.Contains("c_god : current state is <True>.", output);
            Assert.Contains("Command console: c_tp.", output);
            Assert.Contains("Command console: Fow disabled.", output);
            Assert.Contains("Command console: debugai.", output);
            Assert.Contains("Command console: ch_time hour 21 45.", output);
            // B follows each character with its path's label; shownavmesh builds the navmesh view.
            Assert.Contains("DebugCanvas/Text Label: Text \"Status: ", output);
            Assert.Contains("navmesh (active)", output);
            Assert.Contains("Text2: Text \"cap: 60\"", output);
            Assert.Contains("MainCanvas/UiConsole/Panel (inactive)", output);
        }
    }
}
