using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The night's scavenge, the weather, sun, fog and fog of war, and the map as a player plays them, and the
/// rules they rest on.
/// </summary>
public class NightTests
{
    const string CloseTutorial = "click UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\n";

    static string[] States(string output, string path)
    {
        return Regex.Matches(output, Regex.Escape(path) + @" \((\w+)\)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void AScavengerHidesFromThePatrolAssassinatesAGuardAndTheDistrictsAlertBringsMoreGuardsTheNextNight()
    {
        using (var run = new StartRun())
        {
            string output = Night.Play(run.DataDir, "night CharacterName2 2\nwait 4\n" + CloseTutorial
                + "show Guard0(Clone) - Id: 0\nshow Guard1(Clone) - Id: 1\nclick HidingSpot1/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 5\n"
                + "until guard within 40\nclick $guard\nwait 20\n" + CloseTutorial + "until day 2\n"
                + "wait 2\nclick TextEvent/Window/Options/Option1\nwait 2\nclick TextEvent/Window/Options/Option1\nwait 2\n"
                + "night CharacterName1 2\nwait 2\nshow Guard2(Clone) - Id: 2\nquit\n");
            string night = output.Substring(output.IndexOf("> night"));
            Assert.DoesNotContain("[Exception]", night);
            Assert.DoesNotContain("Catched exception", night);
            // Guards 0 and 1 patrol the market from alert level 0; guard 2 comes out from level 2 only.
            string first = night.Substring(0, night.IndexOf("> night CharacterName1"));
            Assert.Contains("Guard0(Clone) - Id: 0 (active)", first);
            Assert.Contains("Guard1(Clone) - Id: 1 (active)", first);
            Assert.DoesNotContain("Id: 2", first);
            // Hidden, the scavenger is neither seen nor heard: the patrol passes by and the alarm stays quiet until the attack.
            Assert.Contains("CharacterName2 started interaction with HidingSpot1", first);
            Assert.DoesNotContain("[Scavenge aggro] ON", first.Substring(0, first.IndexOf("> click Guard")));
            // The first blow from hiding is an assassination (30 of the guard's 100), then the fight goes on and the
            // market's alert rises; the night ends with the guard dead or the scavenger.
            Assert.Contains("Changed AI HP into 70 , the change was 30", first);
            Assert.Contains("[Scavenge aggro] ON", first);
            Assert.Contains("[AlertLevel] Alert level raised in Marketplace.", first);
            Assert.Contains("Changing from day 1 to day 2", first);
            // The next night the market is on alert: the third guard patrols it too.
            Assert.Contains("Guard2(Clone) - Id: 2 (active)", night);
        }
    }

    [Fact]
    public void AScavengerLootsAPileByTheCastleGateAndReturnsThroughItWithTheLootForTheNextDay()
    {
        using (var run = new StartRun())
        {
            string output = Night.Play(run.DataDir, "key I\nshow Window/TabsHolder\nkey I\nnight CharacterName2 0\nwait 4\n" + CloseTutorial
                + "click Pile2/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 15\n" + CloseTutorial + "show UiPile/SlotsHolder\n"
                + "click UiPile/TakeAllSlot/TakeAllCustomPrefab(Clone)/Button\nclick ScavengeBackButton\nwait 10\nshow Decision\nclick Decision/Yes\nwait 5\n"
                + "show UiWeather/DayText\nwait 2\nclick TextEvent/Window/Options/Option1\nwait 2\nclick TextEvent/Window/Options/Option1\nwait 2\n"
                + "key I\nshow Window/TabsHolder\nquit\n");
            string night = output.Substring(output.IndexOf("> night"));
            Assert.DoesNotContain("[Exception]", night);
            Assert.DoesNotContain("Catched exception", night);
            Assert.Contains("CharacterName2 started interaction with Pile2", night);
            int stone = InventoryAmount(output, "UiPile/SlotsHolder", "Stone"), wood = InventoryAmount(output, "UiPile/SlotsHolder", "Wood");
            Assert.True(stone > 0 && wood > 0);
            // The back button sends the scavenger to the nearest scavenge point, which asks before the night ends.
            Assert.Contains("Decision/Text: TextMeshProUGUI \"Return to the castle and end the night?\"", night);
            Assert.Contains("Return character: CharacterName2, time: 6:0", night);
            Assert.Contains("DayText: TextMeshProUGUI \"Day 2\"", night);
            // What the scavenger carried is in the storage the next morning.
            Assert.Equal(InventoryAmount(output, "Window/TabsHolder", "Stone") + stone, InventoryAmount(output, "Window/TabsHolder", "Stone", 1));
            Assert.Equal(InventoryAmount(output, "Window/TabsHolder", "Wood") + wood, InventoryAmount(output, "Window/TabsHolder", "Wood", 1));
        }
    }

    [Fact]
    public void TheMapOpensOnlyAtNightWithItsMarksZoomsOutToTheDistrictsAndTheirLootAndTurnsWithTheCamera()
    {
        using (var run = new StartRun())
        {
            string output = Night.Play(run.DataDir, "key M\nshow UiMap/MapHolder\nshow UiMap/UiMapButton\nnight CharacterName2 2\nwait 4\n" + CloseTutorial
                + "show UiMap/UiMapButton\nclick UiMap/UiMapButton/Button\nshow UiMap/MapHolder\nclick UiMap/MapHolder/ZoomButton\nshow UiMap/MapHolder\n"
                + "click MapDistrictsController/Marketplace\nshow DistrictTooltipHolder/DistrictTooltip(Clone)\nclick MapDistrictsController/Marketplace\n"
                + "show UiMap/MapHolder\nclick UiMap/MapHolder/CompassRoseButton\nshow UiMap/MapHolder\nkey M\nshow UiMap/MapHolder\nkey M\nshow UiMap/MapHolder\n"
                + "click UiMap/MapHolder/CloseButton\nshow UiMap/MapHolder\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            string day = output.Substring(0, output.IndexOf("> night"));
            // By day the map key does nothing and the map's HUD button is hidden.
            Assert.Contains("UiMap/MapHolder (inactive)", day);
            Assert.Contains("UiMap/UiMapButton (inactive)", day);
            string[] maps = Regex.Matches(output.Substring(day.Length), @"MapHolder: parchment .*").Cast<Match>().Select(m => m.Value).ToArray();
            // The HUD button opens the map zoomed in on the scavenger (the player's mark on the southern gate) with the
            // three gates and the text event's spot; zoomed out it shows the districts instead of the small marks.
            Assert.Contains("UiMap/UiMapButton (active)", output);
            Assert.Contains("marks: ScavengeSpawner0 at (119, -151), ScavengeSpawner1 at (252, -64), ScavengeSpawner2 at (252, -168), TextEventButton at (230, -85), Player at (252, -168)", maps[0]);
            Assert.StartsWith("MapHolder: parchment Layer0, 3072 wide, turned 0", maps[0]);
            Assert.Equal("MapHolder: parchment Layer0, 1408 wide, turned 0; marks: Player at (115, -77)", maps[1]);
            Assert.Contains("MapDistrictsController/Marketplace/DistrictName: TextMeshProUGUI \"Marketplace\"", output);
            // A district tells what its piles hold and how alert it is.
            Assert.Contains("DistrictTooltip(Clone)/HeaderText: TextMeshProUGUI \"Marketplace\"", output);
            Assert.Matches("DistrictTooltip\\(Clone\\)/(Plenty|Average|Few)Text: TextMeshProUGUI \"<color=#\\w+>(Plenty|Average|Few):</color> [A-Z]", output);
            Assert.DoesNotContain("GuiCategory", output);
            // A double click zooms in again; the compass rose turns the map with the camera (yaw 0, north at 120 degrees).
            Assert.StartsWith("MapHolder: parchment Layer0, 3072 wide, turned 0", maps[2]);
            Assert.StartsWith("MapHolder: parchment Layer0, 3072 wide, turned 240", maps[3]);
            // The map key closes and opens it; the close button closes it.
            Assert.Equal(new[] { "inactive", "active", "active", "active", "active", "inactive", "active", "inactive" }, States(output, "UiMap/MapHolder"));
        }
    }

    [Fact]
    public void TheSunCrossesTheSkyItsLightGoesOutAtNightCloudsDimTheDayAndTheFogOfWarHidesTheTownBeyondTheScavengersSight()
    {
        using (var run = new StartRun())
        {
            string output = Night.Play(run.DataDir, "show Sun\nshow TimeController\nshow UiWeather/WeatherGrahpicsHolder\nshow FowManager\nclick UiWeather/SpeedUpButton\n"
                + "wait 50\nshow Sun\nwait 50\nshow Sun\nwait 30\nnight CharacterName2 2\nwait 4\n" + CloseTutorial + "wait 5\nshow Sun\nshow TimeController\n"
                + "show UiWeather/WeatherGrahpicsHolder\nshow FowManager\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            var sun = Regex.Matches(output, @"Sun: sun (-?\d+) degrees above the horizon, light (\w+)").Cast<Match>()
                .Select(m => new KeyValuePair<int, string>(int.Parse(m.Groups[1].Value), m.Groups[2].Value)).ToArray();
            // The sun rises at six, stands high at noon, its light goes out at seven in the evening and it is down at night.
            Assert.Equal(4, sun.Length);
            Assert.True(sun[0].Key >= 0 && sun[0].Key < 10 && sun[0].Value == "on", sun[0].ToString());
            Assert.True(sun[1].Key > 30 && sun[1].Value == "on", sun[1].ToString());
            Assert.Equal("off", sun[2].Value);
            Assert.True(sun[3].Key < 0 && sun[3].Value == "off", sun[3].ToString());
            // The weather is drawn again every 320 minutes of the day; clouds dim the day's light to two thirds; the
            // scavenge's night is clear.
            Assert.Matches(@"\[Weather\] Setting random weather \w+ at 11:20", output);
            Assert.Matches(@"\[Weather\] Setting random weather \w+ at 16:40", output);
            string[] light = Regex.Matches(output, @"TimeController: weather (\w+), daylight ([\d.]+)").Cast<Match>().Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
            Assert.Contains(light[0], new[] { "Cloudy 0.67", "Sunny 1.00" });
            Assert.Equal("ClearSky 1.00", light[1]);
            Assert.Contains("[WEATHER] Changing to clear sky weather on scavenge started", output);
            // The clock shows the weather's icon only.
            string[] icons = Regex.Split(output, "\n> show UiWeather/WeatherGrahpicsHolder\n").Skip(1)
                .Select(x => string.Join(" ", Regex.Matches(x.Split("\n> ")[0], @"(?m)^  child: (\w+)$").Cast<Match>().Select(m => m.Groups[1].Value))).ToArray();
            Assert.Equal(light.Select(l => l.Split(' ')[0]), icons);
            // At night only the scavenger sees: the fog of war covers far more of the map than by day.
            int[] seen = Regex.Matches(output, @"FowManager: fog of war colour .*?, (\d+) of 16384 cells seen").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            Assert.Equal(2, seen.Length);
            Assert.True(seen[1] < seen[0], string.Join(" / ", seen));
        }
    }

    [Fact]
    public void RainMakesACharacterSickUnlessAShelterRoofsThem()
    {
        using (var run = new StartRun())
        {
            string output = Night.Play(run.DataDir, "call RainSickness\nquit\n");
            Assert.Contains("dry: healthy; rain under the shelter: healthy; rain in the open: sick", output);
        }
    }

    /// <summary>
    /// In the running game: one character who can still fall sick, an hourly check of the weather with a roll that makes
    /// someone sick (3 in 100) when it rains; dry, then raining under a built shelter, then raining in the open.
    /// </summary>
    static string RainSickness()
    {
        WeatherManager weather = StaticTagFinder.WeatherManager;
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        Character character = characters[0];
        foreach (Character other in characters.Skip(1)) other.NewDisease = true;
        GameObject shelter = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Buildings/BuildingShelter"), character.transform.position, Quaternion.identity);
        MethodInfo hourly = typeof(WeatherManager).GetMethod("SearchAndGiveSicknessToCharacters", BindingFlags.Instance | BindingFlags.NonPublic);
        int seed = 0;
        do UnityEngine.Random.InitState(++seed); while (UnityEngine.Random.Range(0, 100) >= 3);
        var said = new List<string>();
        foreach (string step in new[] { "dry", "rain under the shelter", "rain in the open" })
        {
            weather.ChangeWeather(step == "dry" ? WeatherState.Sunny : WeatherState.Rain);
            if (step == "rain in the open") UnityEngine.Object.DestroyImmediate(shelter);
            UnityEngine.Random.InitState(seed);
            hourly.Invoke(weather, null);
            said.Add(step + ": " + (character.NewDisease ? "sick" : "healthy"));
        }
        return string.Join("; ", said);
    }

    [Fact]
    public void AlertRisesByTwoOnceANightOnAggroCarriesToTheNextNightAndFallsByOneAfterAQuietNight()
    {
        var zone = new AlertZone();
        zone.Init(District.Marketplace, new List<District>(), 0);
        zone.OnEnemyAggroed();
        zone.OnEnemyAggroed();
        Assert.Equal(AlertLevel.SecondLevel, zone.NextDayAlertLevel);
        zone.OnNightEnded();
        Assert.Equal(AlertLevel.SecondLevel, zone.CurrentAlertLevel);
        zone.OnNightEnded();
        Assert.Equal(AlertLevel.FirstLevel, zone.CurrentAlertLevel);
        // A scavenger's death sets the next night back to the starting level.
        zone.OnEnemyAggroed();
        zone.OnScavengerDied();
        zone.OnNightEnded();
        Assert.Equal(AlertLevel.ZeroLevel, zone.CurrentAlertLevel);
    }

    /// <summary>How many of <paramref name="item"/> the n-th show of <paramref name="path"/> lists in its slots (named after their items).</summary>
    static int InventoryAmount(string output, string path, string item, int nth = 0)
    {
        string shown = Regex.Split(output, "\n> show " + Regex.Escape(path) + "\n")[nth + 1].Split("\n> ")[0];
        return Regex.Matches(shown, "SlotsHolder/" + item + "/Amount: TextMeshProUGUI \"(\\d*)\"").Cast<Match>()
            .Sum(m => m.Groups[1].Value.Length == 0 ? 1 : int.Parse(m.Groups[1].Value));
    }

    /// <summary>
    /// A game from New Game (the trailer, the intro's story and its choices, as a player clicks them), then the script:
    /// typed lines that the start executes, and "night &lt;character&gt; &lt;gate&gt;", which ends the day and starts the night
    /// as the night-choices window does (UiWindowNightChoices: the scavenger chosen, the scavenge point picked on the
    /// map, Start; the window itself belongs to the day's end), "until guard within N" that lets the game run until a
    /// guard comes that near the scavenger, as a player waits watching the street, "until day 2" that lets the night run
    /// out, "call X", which runs NightTests.X in the running game (a check of the rules there) and prints what it returns,
    /// and "$guard" in a line, which stands for the guard nearest to the scavenger. It
    /// runs in an assembly context of its own, so the game's statics stay apart from the other tests; it returns what
    /// the game logged and what the lines printed.
    /// </summary>
    static class Night
    {
        public static string Play(string dataDir, string script)
        {
            return (string)FreshCopies.Run(dataDir, typeof(Night), nameof(PlayHere), script);
        }

        static void Execute(string line, StringWriter output)
        {
            output.WriteLine("> " + line);
            try { global::Start.Program.Execute(line); }
            catch (Exception e) { output.WriteLine("! " + e.Message); }
        }

        static string PlayHere(string script)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            EngineHost.SetLogSink((type, text) => output.WriteLine("[" + type + "] " + text));
            global::Start.Scenes.Register();
            SceneManager.LoadScene(global::Start.Scenes.First);
            EngineHost.RunFrames(3);
            foreach (string line in new[] { "click MainMenu/Buttons/NewGame", "click Scenarios/Basic/Story", "wait 40", "click TextEvent/Window/Options/Option2", "wait 5", "click TextEvent/Window/Options/Option1" })
                Execute(line, output);
            EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<LoadingManager>() != null && !StaticTagFinder.LoadingScreen.IsOnScreen, 3000);
            Execute("wait 3", output);
            // The start tutorials pause the game until the player pages through them.
            for (int i = 0; i < 8 && StaticTagFinder.WindowsManager.UiTutorial.IsTutorialActive(); i++) Execute("click UiTutorial/Panel/ContinueButton", output);
            foreach (string typed in script.Split('\n'))
            {
                string line = typed.Trim();
                if (line.Length == 0) continue;
                if (line.StartsWith("night "))
                {
                    output.WriteLine("> " + line);
                    string[] words = line.Split(' ');
                    StartNight(words[1], int.Parse(words[2]));
                    continue;
                }
                if (line.StartsWith("call "))
                {
                    output.WriteLine("> " + line);
                    output.WriteLine((string)typeof(NightTests).GetMethod(line.Substring(5), BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
                    continue;
                }
                if (line == "until day 2")
                {
                    output.WriteLine("> " + line);
                    EngineHost.RunUntil(() => Castle.Day >= 2 && !StaticTagFinder.ScavengeManager.IsScavengeModeOn, 20000);
                    continue;
                }
                Character character = StaticTagFinder.ScavengeManager.ScavengerCharacter;
                Func<EnemyPatrolFight, float> distance = g => Vector3.Distance(g.transform.position, character.transform.position);
                if (line.StartsWith("until guard within "))
                {
                    float near = float.Parse(line.Substring("until guard within ".Length), System.Globalization.CultureInfo.InvariantCulture);
                    output.WriteLine("> " + line);
                    EngineHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<EnemyPatrolFight>().Any(g => distance(g) < near), 3000);
                    continue;
                }
                if (line.Contains("$guard"))
                    line = line.Replace("$guard", UnityEngine.Object.FindObjectsOfType<EnemyPatrolFight>().OrderBy(distance).First().name);
                Execute(line, output);
                if (EngineHost.HasQuit) break;
            }
            if (!EngineHost.HasQuit) EngineHost.Quit();
            return output.ToString();
        }

        /// <summary>
        /// What the night's start does once the day is over: the clock at nightfall, the night choices (game mode, the
        /// alert's night flags), the scavenger and the scavenge point chosen on the map (UiMap's scavenge-select mode in
        /// the window's map holder; gate is the point's ObjectID), the night's hour length, then Start: the game mode
        /// Scavenge, which starts the scavenge as UiWindowNightChoices.StartExploringWithSelectedCharacter does, the
        /// camera free and the clock running.
        /// </summary>
        static void StartNight(string name, int gate)
        {
            Castle.ChangeHour(OtherConstants.NightStartHour);
            Castle.ChangeMinute(0);
            GameModeManager modes = StaticTagFinder.GameModeManager;
            modes.ChangeGameMode(GameMode.NightChoices);
            StaticTagFinder.CoreLoop.DayStarted = false;
            TimeController.StopTime();
            StaticTagFinder.AlertManager.OnNightStarted();
            UiManager.Instance.UiMap.MapDistrictsController.ReloadItemsSummary();

            Character character = StaticTagFinder.CharactersRefManager.GetPlayableCharacters().First(c => c.NameTag == name);
            UiWindowNightChoices window = StaticTagFinder.WindowsManager.UiWindowNightChoices;
            const BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(UiWindowNightChoices).GetField("_scavengeCharacter", own).SetValue(window, character);
            UiMap map = UiManager.Instance.UiMap;
            map.MapImageHolder.SetParent(window.MapHolder);
            map.OpenScavengeSelectMap(character);
            var marks = (List<UiScavengeMapMark>)typeof(UiMapBase).GetField("_uiScavengeMapMarks", own).GetValue(map);
            map.SelectScavengeSpawn(marks.First(m => m.ScavengeSpawner.InteractiveData.ObjectID == gate));
            ScavengeSpawner spawner = map.GetSelectedScavengeSpawner();
            typeof(UiWindowNightChoices).GetField("_selectedSpawner", own).SetValue(window, spawner);
            map.StartScavengeClick();
            CoreLoop.Instance.ChangeHourLength(OtherConstants.NightGameHourInSeconds);

            bool started = false;
            modes.RegisterGameModeChangedAction(GameMode.Scavenge, true, () =>
            {
                if (started) return;
                started = true;
                StaticTagFinder.ScavengeManager.StartScavenge(character, modes.PreviousMode == GameMode.NightChoices);
            }, GameMode.NightChoices);
            modes.ChangeGameMode(GameMode.Scavenge);
            CameraSystem.UnblockCamera();
            TimeController.StartTime();
        }
    }
}
