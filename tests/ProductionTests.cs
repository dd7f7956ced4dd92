using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// Crafting at a workshop, drying unattended and the tar kiln, and the well, the rat trap, the pantry and the pigsty,
/// as a player does them. The scrap that a bow's binding may take instead of cloth and the pigs' rotten meat are added, and
/// the night skipped, with the developer console (-debugConsole).
/// </summary>
public class ProductionTests
{
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";
    const string Tutorial = "click UiTutorial/Panel/ContinueButton\nclick UiTutorial/Panel/ContinueButton\n";
    const string TakeAll = "click UiPile/TakeAllSlot/TakeAllCustomPrefab(Clone)/Button\n";
    const string Stock = "show UiWindowCommonInventory/Window/TabsHolder\n";

    static string Console(string command)
    {
        return "key BackQuote\ntype UiConsole/Panel/InputField " + command + "\nkey Return\nkey BackQuote\n";
    }

    static string Use(string building, string button = "FrontButtonHolder/UiButtonPrefab(Clone)") { return "click ObjectButtonsHolder/" + building + "/" + button + "/Button\n"; }

    static string Craft(string recipe) { return "click UiWindowCraftingObject/RecipesHolder/" + recipe + "/EnabledButton\n"; }

    /// <summary>The amounts that the slots of an item under <paramref name="holder"/> show (a slot is named after its
    /// item), in the order of the output; an item that does not stack shows "".</summary>
    static string[] Amounts(string output, string holder, string item)
    {
        return Regex.Matches(output, Regex.Escape(holder + "/" + item) + @"/Amount: TextMeshProUGUI ""(\d*)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    static string Last(string[] amounts) { return amounts.Length == 0 ? null : amounts[amounts.Length - 1]; }

    [Fact]
    public void AWorkbenchCraftsWithAChosenAlternativeTheDryerDriesOrIsStoppedAndTheKilnMakesTar()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string bench = Use("BuildingWorkbench", "RightButtonsHolder/UiButtonPrefabSmall(Clone)") + "wait 15\n";
            string dryer = Use("BuildingDryer") + "wait 5\n";
            string output = run.Run(Continue + Console("additem 3 2")
                + Use("BuildingWorkbench") + "wait 8\n" + Tutorial + "click SlotsHolder/BuildingDryer/EnabledButton\nclick UiWindowWorkstation/BuildButton\n"
                + "point ScavengeSpawner(Clone)\nclick ScavengeSpawner(Clone)\nwait 40\n"
                + bench + Tutorial + Craft("Bow") + "show UiWindowCraftingObject/IngredientSlotsHolder\n"
                + "click IngredientSlotsHolder/Cloth/ExpandButton\nclick Cloth/UiIngredientSelector/IngredientsHolder/Scrap/EnabledButton\n"
                + "show UiWindowCraftingObject/IngredientSlotsHolder\nclick UiWindowCraftingObject/CraftButton\nshow Decision\nclick Decision/Yes\nwait 30\n"
                + bench + Craft("Bow") + "click UiWindowCraftingObject/CraftButton\nwait 1\nkey Backspace\n"
                + Use("TarKiln") + "wait 30\n" + bench + "wait 10\n"
                + dryer + Tutorial + Craft("Dried meat") + "click UiWorkshopOutput/AddButton\nclick UiWindowCraftingObject/CraftButton\nwait 5\n"
                + dryer + "show UiWindowBreakPassiveCrafting/InfoText\nclick UiWindowBreakPassiveCrafting/StopButton\nwait 5\nshow UiPile\n" + TakeAll
                + dryer + Craft("Dried meat") + "click UiWindowCraftingObject/CraftButton\nwait 80\n" + dryer + "show UiPile\n" + TakeAll
                + Use("BuildingPantry") + "wait 15\n" + Stock + "key Escape\n"
                + Console("additem 3 2") + Console("additem 1 2") + bench + Craft("Bow") + "click IngredientSlotsHolder/Cloth/ExpandButton\n"
                + "click Cloth/UiIngredientSelector/IngredientsHolder/Scrap/EnabledButton\nclick UiWindowCraftingObject/CraftButton\nclick Decision/Yes\nwait 1\nkey Backspace\n"
                + Console("ch_time hour 5 58") + "wait 10\nquit\n", "-debugConsole");
            Assert.DoesNotContain("[Exception]", output);

            // The dryer, built at the workbench, took three wood and a cloth. A bow's binding takes cloth, the first alternative
            // in stock; scrap, picked instead, is asked about and used.
            Assert.Contains("IngredientSlotsHolder/Wood/AmountText: TextMeshProUGUI \"7/3\"", output);
            Assert.Contains("IngredientSlotsHolder/Cloth/AmountText: TextMeshProUGUI \"2/1\"", output);
            Assert.Contains("IngredientSlotsHolder/Scrap/AmountText: TextMeshProUGUI \"2/2\"", output);
            Assert.Contains("Decision/Text: TextMeshProUGUI \"This material is worse than the usual one. Craft with it anyway?\"", output);
            Assert.Contains("InfoText: TextMeshProUGUI \"In progress: Dried meat (2)\"", output);
            Assert.Equal(new[] { "2" }, Amounts(output, "UiPile/SlotsHolder", "Raw meat"));
            Assert.Equal(new[] { "1" }, Amounts(output, "UiPile/SlotsHolder", "Dried meat"));

            // Two bows (one bound with scrap, one with cloth) from six of the seven wood left, the second cancelled midway
            // (the character went to turn one resin into tar) and resumed with what it had taken. (The food is left aside: the
            // characters eat by themselves as the day goes by.)
            Assert.Contains("Set work paused True on BuildingWorkbench", output);
            Assert.Contains("Set work paused False on BuildingWorkbench", output);
            const string slots = "UiTabRowPrefab(Clone)/SlotsHolder";
            Assert.Equal(2, Amounts(output, slots, "Bow").Length);
            Assert.Empty(Amounts(output, slots, "Scrap"));
            Assert.Equal(new[] { "1", "1", "1", "1" }, new[] { "Wood", "Cloth", "Tar", "Resin" }.Select(i => Last(Amounts(output, slots, i))));

            // The crafting log, written with the next day's save.
            XElement[] buildings = XDocument.Load(Path.Combine(run.DataDir, "Saves", "Game1", "Crafting.xml")).Root.Element("Buildings").Elements("Building").ToArray();
            XElement workbench = buildings.Single(b => (string)b.Element("Id") == "19"), dryerLog = buildings.Single(b => (string)b.Element("Id") == "6");
            Assert.Equal("3", (string)workbench.Element("StartedUsings"));
            Assert.Equal(new[] { "402:2" }, workbench.Descendants("ItemInfo").Select(i => i.Element("Id").Value + ":" + i.Element("Amount").Value));
            Assert.Equal("2", (string)dryerLog.Element("StartedUsings"));
            Assert.Equal(new[] { "106:1" }, dryerLog.Descendants("ItemInfo").Select(i => i.Element("Id").Value + ":" + i.Element("Amount").Value));

            // A third bow, bound with scrap, is broken off before the day's save; continued from it, the bow is finished
            // with the scrap that the workbench holds.
            string continued = run.Run(Continue + bench + "quit\n");
            Assert.DoesNotContain("[Exception]", continued);
            Assert.Contains("Set work paused False on BuildingWorkbench", continued);
            Assert.Contains("Removing stack of 2 Scrap", continued);
        }
    }

    [Fact]
    public void TheWellFillsInTheRainAndEachMorningTheTrapCatchesOvernightAndThePigsAreFedSlaughteredOrStarveOvernight()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string well = Use("BuildingWell") + "wait 15\n" + Tutorial + "show UiWindowWaterSource\n" + Stock + "click UiWindowWaterSource/TakeAllButton\n" + Stock + "wait 2\n";
            string pen = Use("BuildingPigsty") + "wait 15\n" + Tutorial + "show UiAnimalBuilding/_panel/_animalInfosHolder\n";
            string output = run.Run(Continue + well + Console("ch_w 4") + "wait 45\n" + well
                + Use("BuildingRatTrap") + "wait 15\n" + Tutorial + "drag UiTabRowPrefab(Clone)/SlotsHolder/Grain UiWindowRatTrap/SlotsHolder/Slot0\n"
                + "show UiWindowRatTrap\nclick UiWindowRatTrap/MainButton\nwait 10\n"
                + Console("additem 103 2") + pen + "drag \"UiTabRowPrefab(Clone)/SlotsHolder/Rotten meat\" _slotsParent/Slot0\nclick UiAnimalBuilding/_panel/_feedButton\nwait 10\n"
                + pen + "click _animalInfosHolder/Boris/KillButton\nshow Decision\nclick Decision/Yes\nwait 15\n"
                + Use("DeadPig") + "wait 15\nshow UiPile\n" + TakeAll
                + Console("ch_time hour 5 58") + "wait 10\nclick TextEvent/Window/Options/Option1\nwait 2\nclick TextEvent/Window/Options/Option1\nwait 2\n"
                + "click UiWindowDaySummary/StartNewDayButton\nwait 2\n" + Tutorial
                + Use("DeadPig") + "wait 15\nshow UiPile\n" + TakeAll + "show ObjectButtonsHolder/BuildingPigsty\n"
                + Use("BuildingRatTrap") + "wait 15\nshow UiPile\n" + TakeAll + well + Use("BuildingPantry") + "wait 15\n" + Stock + "quit\n", "-debugConsole");
            Assert.DoesNotContain("[Exception]", output);

            // Each visit takes all the well holds into the common inventory: the first day's water, the rain's, the morning's.
            int[] inWell = Amounts(output, "UiWindowWaterSource/SlotsHolder", "Water").Select(int.Parse).ToArray();
            int[] stored = Amounts(output, "UiTabRowPrefab(Clone)/SlotsHolder", "Water").Select(int.Parse).ToArray();
            Assert.Equal(3, inWell.Length);
            Assert.True(inWell[0] >= 1 && inWell[2] >= 1, "the well held " + string.Join(", ", inWell));
            Assert.InRange(inWell[1], 1, 2);
            Assert.Equal(inWell, new[] { stored[1] - stored[0], stored[3] - stored[2], stored[5] - stored[4] });

            // One grain baits the trap. The two pigs, starved when the game is continued (its first save is written before
            // their hunger is set), share the rotten meat they are fed: both starving now. One is slaughtered and leaves rotten
            // meat; the other, a day hungrier next morning, has died of hunger and left the same, and the empty pen's button
            // is disabled.
            Assert.Equal(new[] { "1" }, Amounts(output, "UiWindowRatTrap/SlotsHolder", "Grain"));
            string[] states = Regex.Matches(output, @"_animalInfosHolder/\w+/_animalStatusText: TextMeshProUGUI ""([\w ]+)""").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "Starved", "Starved", "Starving", "Starving" }, states);
            Assert.Contains("Decision/Text: TextMeshProUGUI \"Slaughter this animal?\"", output);
            Assert.Equal(new[] { "3", "3" }, Amounts(output, "UiPile/SlotsHolder", "Rotten meat"));
            Assert.Contains("BuildingPigsty/FrontButtonHolder/UiButtonPrefab(Clone)/Button: Button (not interactable)", output);

            // The next morning the trap holds rats, taken into the stores that the pantry shows.
            Assert.InRange(int.Parse(Amounts(output, "UiPile/SlotsHolder", "Rat").Single()), 1, 3);
            Assert.NotEmpty(Amounts(output.Substring(output.LastIndexOf("> " + Stock.Trim())), "UiTabRowPrefab(Clone)/SlotsHolder", "Rat"));
        }
    }
}
