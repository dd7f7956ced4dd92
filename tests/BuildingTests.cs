using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Building or upgrading a building, repairing buildings, and dismantling buildings and demolishing obstacles, as a
/// player does them in the castle, and the rules they rest on.
/// </summary>
public class BuildingTests
{
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";
    const string Workbench = "click ObjectButtonsHolder/BuildingWorkbench/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 8\n";
    const string Template = "BuildingForge - template";
    const string Upgrade = "click BuildingForge/RightButtonsHolder/UiItemsButtonPrefabSmall(Clone)/Button\nwait 5\nshow UiWindowUpgrade\n";
    /// <summary>The selected character searches the pile in the yard; its loot (3 or 4 stones, some wood) goes to the storage.</summary>
    const string TakeThePilesStone = "click Pile2/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 20\nclick UiPile/TakeAllSlot/TakeAllCustomPrefab(Clone)/Button\nwait 2\n";
    const string ShowStorage = "key I\nshow Window/TabsHolder\nkey I\n";

    /// <summary>The text that follows the typed line <paramref name="command"/> up to the next typed line.</summary>
    static string After(string output, string command, int occurrence = 0)
    {
        string[] parts = Regex.Split(output, "^> ", RegexOptions.Multiline);
        return parts.Where(p => p.StartsWith(command + "\n")).ElementAt(occurrence);
    }

    static string[] Amounts(string shown)
    {
        return Regex.Matches(shown, @"AmountText: TextMeshProUGUI ""(\d+/\d+)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    /// <summary>The stone a shown storage or pile holds.</summary>
    static int Stone(string shown)
    {
        return int.Parse(Regex.Match(shown, "SlotsHolder/Stone/Amount: TextMeshProUGUI \"(\\d+)\"").Groups[1].Value);
    }

    [Fact]
    public void AForgeIsPlacedWhereItFitsTurnedBuiltOverTimeAndUpgradedInPlace()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + Workbench + "show UiWindowWorkstation/IngredientsHolder\n"
                + "click SlotsHolder/BuildingForge/EnabledButton\nclick Mira/CharacterButton\nclick UiWindowWorkstation/BuildButton\n"
                + "point MainTerrain/Ground\nclick MainTerrain/Ground\nshow " + Template + "\n"
                + "point ScavengeSpawner(Clone)\nscroll 0.9\nshow " + Template + "\nclick ScavengeSpawner(Clone)\n"
                + "wait 10\nshow " + Template + "\nclick Bran/CharacterButton\nwait 50\nshow ObjectButtonsHolder/BuildingForge\n"
                + Upgrade + "key Escape\n" + TakeThePilesStone + Upgrade
                + "click UiWindowUpgrade/UpgradeButton\nwait 5\nshow \"" + Template + "\"\nwait 40\nshow ObjectButtonsHolder/BuildingForge\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Equal(new[] { "10/4", "6/4" }, Amounts(After(output, "show UiWindowWorkstation/IngredientsHolder")));

            // The ghost follows the pointer; over the fireplace the click is refused and the ghost stays to be placed.
            string refused = After(output, "show " + Template);
            Assert.Contains(Template + " (active) at (0.00, 500.00, -0.50)\n", refused);
            Assert.DoesNotContain("PlacingBuilding to Castle", After(output, "click MainTerrain/Ground"));
            Assert.Contains(Template + " (active) at (0.00, 500.00, -40.01) turned 90", After(output, "show " + Template, 1));
            Assert.Contains("PlacingBuilding to Castle", After(output, "click ScavengeSpawner(Clone)"));

            // Bran, who opened the workbench, builds it over time though Mira was picked meanwhile; then the forge stands
            // there with its upgrade button.
            Assert.Contains("CharacterName1 started interaction with " + Template, After(output, "wait 10"));
            Assert.Contains(Template + " (active)", After(output, "show " + Template, 2));
            Assert.Contains("setting building with id: 4  NAME: BuildingForge", output);
            Assert.Contains("BuildingForge/RightButtonsHolder/UiItemsButtonPrefabSmall(Clone)/Button: Button", After(output, "show ObjectButtonsHolder/BuildingForge"));

            // Its stone went into the forge: the upgrade waits for the pile's, then the next tier is built in its place.
            string shortOfStone = After(output, "show UiWindowUpgrade"), enough = After(output, "show UiWindowUpgrade", 1);
            Assert.Equal(new[] { "2/4", "2/2" }, Amounts(shortOfStone));
            Assert.Contains("UpgradeButton: Button (not interactable)", shortOfStone);
            Assert.Matches("^[56]/4$", Amounts(enough)[0]);
            Assert.Equal("2/2", Amounts(enough)[1]);
            Assert.Contains("UpgradeButton: Button\n", enough);
            // A path with spaces may be quoted.
            Assert.Contains(Template + " (active) at (0.00, 500.00, -40.01) turned 90", After(output, "show \"" + Template + "\""));
            Assert.Contains("setting building with id: 5  NAME: BuildingForge", output);
            string upgraded = After(output, "show ObjectButtonsHolder/BuildingForge", 1);
            Assert.Contains("BuildingForge (active)", upgraded);
            Assert.DoesNotContain("UiItemsButtonPrefabSmall", upgraded);
        }
    }

    [Fact]
    public void RepairingTheDamagedTrebuchetSpendsStoneForEachTenthUntilItRunsOut()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            const string Repair = "click BuildingTrebuchet/FrontButtonHolder/UiItemsButtonPrefab(Clone)/Button\nwait 20\n";
            // The first stage is broken off about halfway (Backspace) and the character resumes it.
            const string Progress = "show BuildingTrebuchet/UiHealthBar/ProgressBar\n";
            const string Paused = "click BuildingTrebuchet/FrontButtonHolder/UiItemsButtonPrefab(Clone)/Button\nwait 1.4\nkey Backspace\nwait 0.5\n" + Progress
                + "click BuildingTrebuchet/FrontButtonHolder/UiItemsButtonPrefab(Clone)/Button\nwait 0.5\n" + Progress;
            string output = run.Run(Continue + "show BuildingTrebuchet/UiHealthBar\n" + ShowStorage + Paused + Repair + "show BuildingTrebuchet/UiHealthBar\n"
                + ShowStorage + Repair + TakeThePilesStone + Repair + "show ObjectButtonsHolder/BuildingTrebuchet\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            string[] bars = Regex.Matches(output, @"BuildingTrebuchet/UiHealthBar \((\w+)\)\n(?:.*\n)*?UiHealthBar/Bar: Image fillAmount=([\d.]+)")
                .Cast<Match>().Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
            // Above half health each tenth costs two stones: the six in store take it from 60% to 90%, and none are left.
            Assert.Equal(new[] { "active 0.6", "active 0.9" }, bars);
            Assert.Contains("SlotsHolder/Stone/Amount: TextMeshProUGUI \"6\"", After(output, "show Window/TabsHolder"));
            Assert.DoesNotContain("SlotsHolder/Stone/", After(output, "show Window/TabsHolder", 1));
            // The resumed stage goes on from where it was broken off, still short of the next tenth.
            float[] fills = Regex.Matches(output, @"ProgressBar \(active\)\nProgressBar: Image fillAmount=([\d.]+)").Cast<Match>()
                .Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
            Assert.Contains("started interaction with BuildingTrebuchet", After(output, "wait 0.5", 1));
            Assert.True(fills[0] > 0.62f && fills[1] > fills[0] && fills[1] < 0.7f, "the stage was at " + fills[0] + ", resumed at " + fills[1]);
            string[] repairs = Regex.Split(output, "^> click BuildingTrebuchet/", RegexOptions.Multiline).Skip(3).ToArray();
            Assert.DoesNotContain("started interaction with BuildingTrebuchet", repairs[1]);
            Assert.Contains("started interaction with BuildingTrebuchet", repairs[2]);
            // Repaired, the trebuchet shows its own button again in place of the repair button and the health bar.
            string repaired = After(output, "show ObjectButtonsHolder/BuildingTrebuchet");
            Assert.Contains("BuildingTrebuchet/FrontButtonHolder/UiButtonPrefab(Clone)/Button", repaired);
            Assert.DoesNotContain("UiHealthBar", repaired);
        }
    }

    [Fact]
    public void ADismantledBuildingGivesBackMaterialsAndTheRubbleIsClearedWithTheShovel()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + "click BuildingRatTrap/RightButtonsHolder/UiButtonPrefabSmall(Clone)/Button\nwait 10\n"
                + "show UiWindowDismantle/ItemsHolder\nclick UiWindowDismantle/UpgradeButton\nshow MainCanvas/Decision\nclick MainCanvas/Decision/Yes\n"
                + "wait 15\n" + ShowStorage
                + "click BuildingRubble/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 160\nshow Loaded Buildings\nshow UiPile/SlotsHolder\n"
                + "click UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\nkey Escape\nwait 2\nshow UiPile\n"
                + "click ObjectButtonsHolder/Pile7/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 5\nshow UiPile/SlotsHolder\n"
                + "click UiPile/TakeAllSlot/TakeAllCustomPrefab(Clone)/Button\nwait 2\n"
                + "show UiPile\nshow ObjectButtonsHolder/BuildingWorkbench\n" + ShowStorage + Workbench
                + "click SlotsHolder/BuildingDormitory/EnabledButton\nclick UiWindowWorkstation/BuildButton\npoint ScavengeSpawner(Clone)\nclick ScavengeSpawner(Clone)\nwait 70\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.DoesNotContain("Catched exception", output);
            Assert.Contains("ItemsHolder/UiItemPrefab(Clone)/AmountText: TextMeshProUGUI \"1\"", output);
            Assert.Contains("Decision/Text: TextMeshProUGUI \"Are you sure?\"", output);
            // The rat trap is gone and its wood is back in store (10 + 1).
            Assert.Contains("BuildingObject with id \"7\"", After(output, "wait 15"));
            Assert.Contains("SlotsHolder/Wood/Amount: TextMeshProUGUI \"11\"", After(output, "show Window/TabsHolder"));
            // The shovel in store clears the rubble and breaks; the rubble leaves a pile of stone and wood, opened at once.
            string cleared = After(output, "wait 160");
            Assert.Contains("started interaction with BuildingRubble", cleared);
            Assert.Contains("Removing stack of 1 Shovel", cleared);
            Assert.DoesNotContain("child: BuildingRubble", After(output, "show Loaded Buildings"));
            Assert.Contains("UiPile/SlotsHolder (active)", output);
            Assert.Matches("SlotsHolder/Stone/Amount: TextMeshProUGUI \"\\d+\"(.|\n)*SlotsHolder/Wood/Amount: TextMeshProUGUI \"\\d+\"", After(output, "show UiPile/SlotsHolder"));
            // Its loot is rolled once from the rubble's pile items: 2 or 3 stones, 1 or 2 wood.
            string pile = After(output, "show UiPile/SlotsHolder");
            Assert.InRange(Stone(pile), 2, 3);
            Assert.Matches("SlotsHolder/Wood/Amount: TextMeshProUGUI \"[12]\"", pile);
            // The player reads the guards' tutorial that shows over it and closes the window; the pile's button opens it again
            // with the same loot, and the player takes all: the pile's stone joins the storage's, the window closes and the
            // building buttons show again.
            Assert.Contains("UiPile (inactive)", After(output, "show UiPile"));
            Assert.Equal(pile, After(output, "show UiPile/SlotsHolder", 1));
            Assert.Equal(Stone(After(output, "show Window/TabsHolder")) + Stone(pile), Stone(After(output, "show Window/TabsHolder", 1)));
            Assert.Contains("UiPile (inactive)", After(output, "show UiPile", 1));
            Assert.Contains("ObjectButtonsHolder/BuildingWorkbench (active)", After(output, "show ObjectButtonsHolder/BuildingWorkbench"));
            // A second dormitory, built at the workbench once the characters are in the castle, stands.
            Assert.Contains("setting building with id: 8  NAME: BuildingDormitory", After(output, "wait 70"));
        }
    }

    [Fact]
    public void EveryStepOfARepairCostsMaterialsWhateverTheBuildingsHealth()
    {
        // A partial repair charges each step the cost of the first stage whose percent reaches the building's health.
        EngineHost.Reset();
        ModData data = SiegeModSaver.LoadBaseGameData(true);
        var repairs = data.BuildingsData.SelectMany(b => b.Components.OfType<RepairComponentData>().Select(r => new { b.Name, Repair = r })).ToList();
        Assert.NotEmpty(repairs);
        foreach (var r in repairs)
            for (int health = 0; health < 100; health += r.Repair.MinimumRepairSize)
                Assert.True(r.Repair.GetCostForRepairOneStage(health).Count > 0, r.Name + " repairs for nothing at " + health + "%");
    }

    [Fact]
    public void ABurningBuildingIsPutOutByTheCharacterSentToIt()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string[] states = ((string)FreshCopies.Run(run.DataDir, typeof(BuildingTests), nameof(PutOutTheWorkbench))).Split(' ');
            // It burns away a little health each game minute, until a character puts the fire out; then it stays as it is.
            Assert.Equal("True", states[0]);
            Assert.True(float.Parse(states[1], CultureInfo.InvariantCulture) < 100f);
            Assert.Equal("False", states[2]);
            Assert.Equal(states[3], states[4]);
        }
    }

    /// <summary>In a continued game the workbench catches fire, as when a bombardment's arrow hits it; its button
    /// sends the selected character to put the fire out. Returns: burning, health, burning, health, health a while later.</summary>
    static string PutOutTheWorkbench()
    {
        Start.Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(Start.Scenes.First);
        EngineHost.RunFrames(3);
        Start.Program.Execute("click MainMenu/Buttons/Continue");
        EngineHost.RunFor(6f);
        RepairObject workbench = Object.FindObjectsOfType<RepairObject>().First(r => r.Building.BuildingId == 19);
        workbench.SetBuildingDestroyed();
        workbench.TryStartFire();
        EngineHost.RunFor(10f);
        string burning = workbench.IsOnFire + " " + workbench.HealthPercent.ToString(CultureInfo.InvariantCulture);
        Start.Device.Click(workbench.GetInteractionPanel().GetFrontButton().Button.gameObject);
        EngineHost.RunFor(15f);
        string putOut = workbench.IsOnFire + " " + workbench.HealthPercent.ToString(CultureInfo.InvariantCulture);
        EngineHost.RunFor(10f);
        string later = workbench.HealthPercent.ToString(CultureInfo.InvariantCulture);
        EngineHost.Quit();
        return burning + " " + putOut + " " + later;
    }
}
