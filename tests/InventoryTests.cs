using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Items (the storage, piles, the context menu) and piles, vegetable patches, rummaging and burning bodies as a player does them.</summary>
public class InventoryTests
{
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";
    const string Storage = "UiTabRowPrefab(Clone)/SlotsHolder/";

    /// <summary>The items and amounts that the show of <paramref name="path"/> (its n-th, from 0) lists under a slots holder, in
    /// order; empty slots ("Slot3") are left out, an item that does not stack shows no amount and counts one.</summary>
    static List<KeyValuePair<string, int>> Slots(string output, string path, int nth = 0)
    {
        string shown = Regex.Split(output, "\n> show " + Regex.Escape(path) + "\n")[nth + 1].Split("\n> ")[0];
        return Regex.Matches(shown, "SlotsHolder/([^/\n]+)/Amount: TextMeshProUGUI \"(\\d*)\"").Cast<Match>()
            .Where(m => !Regex.IsMatch(m.Groups[1].Value, "^Slot\\d+$"))
            .Select(m => new KeyValuePair<string, int>(m.Groups[1].Value, m.Groups[2].Value.Length == 0 ? 1 : int.Parse(m.Groups[2].Value))).ToList();
    }

    static int Amount(string output, string path, string item, int nth = 0)
    {
        return Slots(output, path, nth).Where(s => s.Key == item).Sum(s => s.Value);
    }

    [Fact]
    public void APlayerSplitsAPilesLootAndMovesItToTheStorageByClicksADragAndTakeAllThenEatsFromTheStorage()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + "key I\nshow Window/TabsHolder\nkey I\n"
                + "click Pile2/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 15\nshow UiPile/SlotsHolder\n"
                + "rclick UiPile/SlotsHolder/Stone\nshow UiItemContextMenu/ButtonsHolder\nclick UiItemContextMenu/ButtonsHolder/Split/Button\n"
                + "type UiWindowItemManage/SliderHolder/Slider 1\nshow UiWindowItemManage/AmountText\nclick UiWindowItemManage/AcceptButton\nshow UiPile/SlotsHolder\n"
                + "click UiPile/SlotsHolder/Stone\nclick UiPile/SlotsHolder/Stone\nwait 1\nclick UiPile/SlotsHolder/Wood\nwait 1\nshow UiPile/SlotsHolder\n"
                + "drag UiPile/SlotsHolder/Stone " + Storage + "Wood\nshow UiPile/SlotsHolder\nshow Window/TabsHolder\n"
                + "click UiPile/TakeAllSlot/TakeAllCustomPrefab(Clone)/Button\nwait 1\nshow Loaded Piles\n"
                + "click UiButtonHolder/UiCommonInventoryButtonPrefab(Clone)/Button\nshow Window/TabsHolder\n"
                + "rclick " + Storage + "Bread\nshow UiItemContextMenu/ButtonsHolder\nclick UiItemContextMenu/ButtonsHolder/Use/Button\nwait 20\n"
                + "key I\nshow Window/TabsHolder\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.DoesNotContain("Catched exception", output);
            int stone = Amount(output, "UiPile/SlotsHolder", "Stone"), wood = Amount(output, "UiPile/SlotsHolder", "Wood");
            int storedStone = Amount(output, "Window/TabsHolder", "Stone"), storedWood = Amount(output, "Window/TabsHolder", "Wood");

            // The context menu of a pile's item offers to take, split or drop it; the split leaves one stone apart.
            Assert.Contains("ButtonsHolder/Take/Button: Button\n", output);
            Assert.Contains("ButtonsHolder/Drop/Button: Button\n", output);
            Assert.Contains("AmountText: TextMeshProUGUI \"1\"", output);
            Assert.Equal(new[] { stone - 1, wood, 1 }, Slots(output, "UiPile/SlotsHolder", 1).Select(s => s.Value));
            // A double click moves the stack into the storage, a single click one piece, a drag the rest of the stones.
            Assert.Equal(new[] { "Wood", "Stone" }, Slots(output, "UiPile/SlotsHolder", 2).Select(s => s.Key));
            Assert.Equal(wood - 1, Amount(output, "UiPile/SlotsHolder", "Wood", 2));
            Assert.Equal(new[] { wood - 1 }, Slots(output, "UiPile/SlotsHolder", 3).Select(s => s.Value));
            Assert.Equal(storedStone + stone, Amount(output, "Window/TabsHolder", "Stone", 1));
            Assert.Equal(storedWood + 1, Amount(output, "Window/TabsHolder", "Wood", 1));
            // Take all empties the pile, which goes; the storage holds all its wood.
            Assert.DoesNotContain("child: Pile2", output.Substring(output.IndexOf("> show Loaded Piles")));
            Assert.Equal(storedWood + wood, Amount(output, "Window/TabsHolder", "Wood", 2));

            // Bread from the storage is eaten at the fireplace.
            Assert.Contains("ButtonsHolder/Use/Button: Button\n", output.Substring(output.IndexOf("> rclick " + Storage + "Bread")));
            Assert.Contains("started interaction with BuildingFireplace", output);
            Assert.Equal(Amount(output, "Window/TabsHolder", "Bread", 2) - 1, Amount(output, "Window/TabsHolder", "Bread", 3));
        }
    }

    [Fact]
    public void TheStorageStacksMeatByFreshnessAndMeatLeftThreeNightsTurnsRotten()
    {
        EngineHost.Reset();
        ModData data = SiegeModSaver.LoadBaseGameData(true);
        Item Meat(int amount, int nights)
        {
            var item = new Item(data.ItemPropertiesData.Find(x => x.Id == 102)) { Amount = amount };
            for (int i = 0; i < nights; i++) item.AddRotTime(-960f);
            return item;
        }
        Item fresh = Meat(2, 0), older = Meat(1, 1), old = Meat(4, 2);

        List<Item> stacks = new GameObject("InventoryManager").AddComponent<InventoryManager>().ForceStackItems(new List<Item> { fresh, old, older });
        // Meat rots 960 a night: fresh and a night old stack together, two nights old apart.
        Assert.Equal(new[] { 3, 4 }, stacks.Select(x => x.Amount).OrderBy(a => a));
        // The third night turns meat rotten (ItemRottenMeat), the first does not.
        Assert.True(old.AddRotTime(-960f));
        Assert.False(fresh.AddRotTime(-960f));
        Assert.Equal(103, old.ItemIdAfterChange);
        EngineHost.Reset();
    }

    [Fact]
    public void APlayerPicksAVegetablePatchRummagesAndBurnsABodyWithATorchFromTheStorage()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + "key I\nshow Window/TabsHolder\nkey I\n"
                + "click Vegetables/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 12\nshow UiWindowVegetables/SlotsHolder\n"
                + "click UiWindowVegetables/TakeAllSlot/TakeAllCustomPrefab(Clone)/Button\nwait 1\nshow UiWindowVegetables\nshow Loaded SmallInteractivities\n"
                + "click BuildingRummage/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 30\nshow UiPile/SlotsHolder\n"
                + "key Return\nkey Escape\nshow UiPile\n"
                + "click CorpseSingle/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 30\nshow Loaded SmallInteractivities\n"
                + "key I\nshow Window/TabsHolder\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.DoesNotContain("Catched exception", output);
            List<KeyValuePair<string, int>> before = Slots(output, "Window/TabsHolder"), after = Slots(output, "Window/TabsHolder", 1);

            // The patch gives its grain to the storage and goes.
            int grain = Amount(output, "UiWindowVegetables/SlotsHolder", "Grain");
            Assert.True(grain > 0);
            Assert.Contains("UiWindowVegetables (inactive)", output);
            Assert.DoesNotContain("child: Vegetables(Clone)", output.Substring(output.IndexOf("> show Loaded SmallInteractivities")));
            Assert.Equal(Amount(output, "Window/TabsHolder", "Grain") + grain, Amount(output, "Window/TabsHolder", "Grain", 1));
            // The first dig of the day finds one thing; Enter takes it to the storage too, Escape closes the window.
            KeyValuePair<string, int> found = Slots(output, "UiPile/SlotsHolder").Single();
            Assert.Equal(before.Where(s => s.Key == found.Key).Sum(s => s.Value) + found.Value, after.Where(s => s.Key == found.Key).Sum(s => s.Value));
            Assert.Contains("UiPile (inactive)", output);
            // The body burns with the storage's torch and is gone.
            Assert.Contains("CharacterName1 started interaction with CorpseSingle(Clone)", output);
            Assert.Contains("child: CorpseSingle(Clone)", output.Substring(0, output.IndexOf("> click CorpseSingle")));
            Assert.DoesNotContain("child: CorpseSingle(Clone)", output.Substring(output.LastIndexOf("> show Loaded SmallInteractivities")));
            Assert.Contains(before, s => s.Key == "Torch");
            Assert.DoesNotContain(after, s => s.Key == "Torch");
        }
    }
}
