using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The day's end (J26), the night's plan (J20), the characters' needs and deaths (J18) and the game's end (J32).</summary>
public class DayCycleTests
{
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";

    [Fact]
    public void WhenTheLastCharacterFallsAnIronmanGameIsLostItsSaveGoesAndTheSummaryLeadsBackToAWorkingMenu()
    {
        using (var run = new StartRun())
        {
            string output = Session.Run(run.DataDir, "click MainMenu/Buttons/NewGame\nclick Scenarios/Basic/Story\nironman\nwait 40\n"
                + "click TextEvent/Window/Options/Option1\nwait 5\nclick TextEvent/Window/Options/Option1\nwait 10\nsaves\nwound all\nwait 5\nsaves\n"
                + "show UiEndGame/MainPanel\nclick GameEndOptionsPanel/Continue\nwait 1\nshow UiGameSummaryPanel/CastleLabelsHolder\n"
                + "click UiGameSummaryPanel/BackToMenuButton\nwait 5\nclick MainMenu/Buttons/Options\nshow Options/Graphics/Preset\n");
            string menu = output.Substring(output.IndexOf("> click UiGameSummaryPanel/BackToMenuButton"));
            Assert.DoesNotContain("[Exception]", output.Substring(0, output.Length - menu.Length));
            Assert.Matches("> saves\\nGame1: 1.siege\\n(.|\\n)*> saves\\n> show", output);
            Assert.Contains("MainPanel/DescriptionText: TextMeshProUGUI \"The game is lost: all your people are dead.\"", output);
            Assert.Matches("LabelText: TextMeshProUGUI \"Survivors lost\"\\n.*ThisGameText: TextMeshProUGUI \"3/3\"", output);
            Assert.DoesNotContain("at UiDropdown", menu);
            Assert.Matches("Options/Graphics/Preset.*\\(active\\)", menu);
        }
    }

    /// <summary>
    /// A session played in this process (in an assembly context of its own, as NewGame's), for what a player cannot do
    /// in a short run: "ironman" plays the chosen game in ironman mode (the custom game's settings that offer it start on
    /// another map), "wound all" deals every playable character two blows that take all their hit points (the game's
    /// rules then decide what follows), "saves" lists the game folders and their days; the other lines are the start's
    /// commands.
    /// </summary>
    static class Session
    {
        public static string Run(string dataDir, string script)
        {
            string dir = AppContext.BaseDirectory;
            var context = new OwnCopies(dir);
            Assembly tests = context.LoadFromAssemblyPath(Path.Combine(dir, Path.GetFileName(typeof(Session).Assembly.Location)));
            MethodInfo run = tests.GetType(typeof(Session).FullName).GetMethod(nameof(RunHere), BindingFlags.NonPublic | BindingFlags.Static);
            string old = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            try { return (string)run.Invoke(null, new object[] { script }); }
            finally { Environment.SetEnvironmentVariable("GAME_DATA_DIR", old); }
        }

        sealed class OwnCopies : AssemblyLoadContext
        {
            static readonly string[] Own = { "Game", "Stubs", "Start", "Game.Tests" };
            readonly string _dir;

            public OwnCopies(string dir) : base("session") { _dir = dir; }

            protected override Assembly Load(AssemblyName name)
            {
                return Array.IndexOf(Own, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(_dir, name.Name + ".dll")) : null;
            }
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
                else if (line == "ironman")
                    StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SetIronmode(true);
                else if (line.StartsWith("show "))
                    log.Append(global::Start.Device.Describe(global::Start.Device.FindObject(line.Substring(5))));
                else
                    global::Start.Program.Execute(line);
        }
    }
}
