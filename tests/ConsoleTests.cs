using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The developer console and its hotkeys, the debug overlays a running game reaches, and achievements
/// and analytics during play, as a tester does them with the -debugConsole launch argument.
/// </summary>
public class ConsoleTests
{
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";
    const string Field = "UiConsole/Panel/InputField";

    static string Command(string text) { return "type " + Field + " " + text + "\nkey Return\n"; }

    /// <summary>The amounts the common inventory's first slot shows, one for each show of it.</summary>
    static string[] FirstSlotAmounts(string output)
    {
        return Regex.Matches(output, @"> show UiWindowCommonInventory/Window/TabsHolder\n(?:.*\n)*?.*SlotsHolder/[^/\n]+/Amount: TextMeshProUGUI ""(\d+)""")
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
            string show = "show UiWindowCommonInventory/Window/TabsHolder\n";
            string output = run.Run(Continue + show + "key BackQuote\nwait 1\nshow UiConsole/Panel\n"
                + Command("additem 1 7") + show + Command("rmitem 1 2") + show + Command("additem 99") + Command("additem 510 5")
                + Command("items") + Command("buildings") + Command("sp_b 9") + Command("c_god true") + Command("c_god")
                + Command("ch_stat 30") + Command("ch_stat Thirst -20 CharacterName1") + Command("ch_stat Thirst -20 Bran")
                + Command("ch_alert 5") + Command("ch_alert 4") + Command("ch_time day 3") + "show UiWeather/DayText\n"
                + Command("timescale 0") + Command("ch_time hour 21 45") + "wait 10\nshow TextEvent/Window\n"
                + Command("timescale") + "wait 10\nshow TextEvent/Window\n"
                + "type " + Field + " sp\nkey Tab\nkey UpArrow\nkey UpArrow\nkey DownArrow\nshow " + Field + "\n"
                + Command("help") + Command("c_god false") + "show UiConsole/Panel/OldMessages\nkey BackQuote\nshow UiConsole/Panel\nquit\n",
                "-debugConsole");
            Assert.Equal(new[] { "active", "inactive" }, WindowStates(output, "MainCanvas/UiConsole/Panel"));
            Assert.Equal(new[] { "10", "17", "15" }, FirstSlotAmounts(output));
            Assert.Contains("additem 99 : Argument error: item with ID <99> doesn't exist in database.", output);
            Assert.Contains("AddAchievment: ACH_ITEMS_OWNED_VALUABLES", output);
            Assert.Contains("Iron: 5;", output);
            Assert.Contains("Well : 9;", output);
            Assert.Contains("setting building with id: 9", output);
            Assert.Contains("c_god : current state is <True>.", output);
            Assert.Contains("Applied Statistic \"Thirst\" for CharacterName3. Before/After: 100/30.", output);
            // A name is the character's name term; the NPC at the gate has none and is passed over.
            Assert.Contains("Applied Statistic \"Thirst\" for CharacterName1. Before/After: 30/10.", output);
            Assert.Contains("ch_stat Thirst -20 Bran : Argument error: there is no character with name: <Bran>.", output);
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

            // Without the launch argument neither the back-quote key nor a hotkey reaches the console.
            string plain = run.Run(Continue + "key BackQuote\nwait 1\nkey G\nshow UiConsole/Panel\nquit\n");
            Assert.Contains("MainCanvas/UiConsole/Panel (inactive)", plain);
            Assert.DoesNotContain("Command console", plain);

            // A character wounded to death leaves a body (shown after its dying); the day that starts later is saved all the same.
            string death = run.Run(Continue + "key BackQuote\n" + Command("ch_stat HitPoints -200") + Command("ch_stat HitPoints -200")
                + "key BackQuote\nwait 4\nkey BackQuote\n" + Command("ch_time hour 5 59") + "key BackQuote\nwait 3\nquit\n", "-debugConsole");
            Assert.Contains("CharacterName1 was killed", death);
            Assert.Matches(@"Game SAVED: .*Game1[/\\]2\.siege", death);
            Assert.DoesNotContain("[Exception]", death);
        }
    }

    [Fact]
    public void CommandsRefuseWrongArgumentsBeforeTouchingTheGame()
    {
        UnityEngine.EngineHost.Reset();
        var console = new ConsoleController();
        Assert.Equal("Unknown command", console.ForwardCommand("teleport"));
        Assert.Equal("Format error", console.ForwardCommand("additem"));
        Assert.Equal("Parse error: wrong <ID> value.", console.ForwardCommand("rmitem iron"));
        Assert.Equal("Argument error: can't change hour to <25>, because it's greater than hours in day.", console.ForwardCommand("CH_TIME hour 25"));
        Assert.Equal("<day> value should be positive.", console.ForwardCommand("ch_time day 0"));
        Assert.Equal("Argument error: <week> not found. Try <day|hour> instead.", console.ForwardCommand("ch_time week 1"));
        Assert.Equal("Argument error: can't set all statistics to <101>.", console.ForwardCommand("ch_stat 101"));
        Assert.Equal("Parse error: try <true|false> instead.", console.ForwardCommand("c_god yes"));
        Assert.Equal("Format error", console.ForwardCommand("timescale fast"));
        Assert.Equal("Nothing found.", console.GetAvailableCommands("zz"));
        Assert.Equal(33, console.GetAvailableCommands("").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Length);
    }
}
