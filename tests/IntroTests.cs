/*
 * Each test plays the game from a text script of clicks, key presses, waits and show commands,
 * then checks the printed output and the files under the run's data directory. The first two
 * follow New Game through the trailer into the intro story. The third calls the consequence
 * resolver directly, with the static IntroController.IsIntro flag set around the call, and checks
 * that the results land in the controller's GameData and ItemsToRemoveOnStart.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>The trailer and the intro story after New Game, and the rules they rest on.</summary>
public class IntroTests
{
    /// <summary>
    /// These two clicks leave the main menu for the Basic scenario's story, and both runs in the
    /// first test start with them.
    /// </summary>
    const string NewGame = "click MainMenu/Buttons/NewGame\nclick Scenarios/Basic/Story\n";

    [Fact]
    public void NewGamePlaysTheTrailerThenTheStoryAndTheChoiceShapesTheGame()
    {
        using (var run = new StartRun())
        {
            // Trace: the script waits out the trailer, sends the scout (Option2), continues
            // (Option1) and clicks through four tutorial panels. It then returns to the main menu
            // through the game menu and starts a second new game, stopping six seconds in.
            string output = run.Run(NewGame + "wait 40\nkey Escape\nshow TextEvent/Window\nclick TextEvent/Window/Options/Option2\nwait 5\n"
                + "show TextEvent/Window\nclick TextEvent/Window/Options/Option1\nwait 10\nshow Characters\n"
                + string.Concat(Enumerable.Repeat("click UiTutorial/Panel/ContinueButton\n", 4))
                + "key Escape\nclick UiWindowGameMenu/MainMenuButton\nclick Decision/Yes\nwait 3\n" + NewGame + "wait 6\nshow Trailer/Skip\nquit\n");
            // The check covers both new games, since the output holds the whole script.
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("Video finished", output);
            Assert.Contains("Paragraph1: TextMeshProUGUI \"The enemy army has surrounded the city.", output);
            Assert.Contains("Option2/Text: TextMeshProUGUI \"Send someone out to look for survivors.\"", output);
            Assert.Contains("Paragraph1: TextMeshProUGUI \"Ilka, a hunter, slips in", output);
            Assert.Contains("Option1/Text: TextMeshProUGUI \"Continue\"", output);
            // A second new game in the session plays the trailer once.
            Assert.Equal(2, Regex.Matches(output, "Video is playing").Count);
            // Six seconds into the second game's trailer, the skip control is already shown.
            Assert.Contains("Canvas/Trailer/Skip (active)", output);

            // The story's three survivors are in the castle, and the hunter the scout brought joins them.
            string characters = output.Substring(output.IndexOf("> show Characters"));
            // The trailing newline keeps CharacterName1 from matching any longer name that begins
            // with it.
            foreach (string name in new[] { "CharacterName1", "CharacterName2", "CharacterName3", "CharacterName4" })
                Assert.Contains("child: Character(Clone)_" + name + "\n", characters);
            // The main scene starts from the intro's data, and the first save keeps a copy of it.
            string mod = Path.Combine(run.DataDir, "Saves", "Game1", "Mod");
            // This is the same item id that the third test adds through an AddItems consequence.
            Assert.Contains(XDocument.Load(Path.Combine(mod, "StartItems.xml")).Descendants("RandomValue"), i => (int)i.Element("Id") == 402);
        }
    }

    /// <summary>
    /// The button is held for 1.2 seconds, longer than the one second in the test's name. The
    /// trailer must then end by the player's action and not by finishing, and the story window must
    /// show four seconds later.
    /// </summary>
    [Fact]
    public void HoldingTheRightMouseButtonForASecondSkipsTheTrailer()
    {
        using (var run = new StartRun())
        {
            string output = run.Run(NewGame + "wait 6\nshow Trailer/Skip\nhold Mouse1 1.2\nwait 4\nshow TextEvent/Window\nquit\n");
            Assert.Contains("Canvas/Trailer/Skip (active)", output);
            Assert.Contains("Player turned off video", output);
            Assert.DoesNotContain("Video finished", output);
            Assert.Contains("Paragraph1: TextMeshProUGUI \"The enemy army has surrounded the city.", output);
        }
    }

    /// <summary>
    /// No script runs here; the controller and its data are built by hand, so the check covers only
    /// what the resolver writes.
    /// </summary>
    [Fact]
    public void IntroConsequencesChangeTheNewGameDataNotALiveGame()
    {
        EngineHost.Reset();
        new GameObject("SceneLoader").AddComponent<SceneLoader>();
        new GameObject("IntroController").AddComponent<IntroController>();
        IntroController intro = StaticTagFinder.IntroController;
        // Fatigue starts at 50 so that the -10 change below gives the 40 checked at the end.
        var hunter = new CharacterBaseData { Id = 2, Fatigue = 50 };
        intro.GameData = new ModData { CharactersData = new List<CharacterBaseData> { hunter } };
        // AddItems needs a CommonInventory container to land in; it starts empty.
        intro.GameData.ItemsData = new List<ItemsModData> { new ItemsModData { ContainerTag = ItemContainerTag.CommonInventory } };
        // Character 9 is not in CharactersData, so its fatigue change must pass without error and
        // change nothing.
        var consequences = new List<NodeConsequence>
        {
            new NodeConsequence(NodeConsequenceType.AddItems) { Items = { new ItemInfo { Id = 402, Amount = 3 } } },
            new NodeConsequence(NodeConsequenceType.RemoveItems) { Items = { new ItemInfo { Id = 101, Amount = 1 } } },
            new NodeConsequence(NodeConsequenceType.ModifyStatistics)
            {
                StatisticsChange =
                {
                    new CharacterStatisticChange { CharacterId = 2, ActiveCharacter = false, StatisticsToChange = { new Statistic { Name = BaseStats.Fatigue, Quantity = -10 } } },
                    new CharacterStatisticChange { CharacterId = 9, ActiveCharacter = false, StatisticsToChange = { new Statistic { Name = BaseStats.Fatigue, Quantity = -10 } } }
                }
            }
        };

        // The finally block clears the static flag even if the resolver throws, so later tests do
        // not run with it set.
        IntroController.IsIntro = true;
        try
        {
            TextEventConsequencesResolver.ResolveConsequences(null, new RootNode(), consequences);
        }
        finally
        {
            IntroController.IsIntro = false;
        }

        // The added item is kept as a RandomValue; Min and Max are both 3, so the amount is fixed.
        RandomValue added = intro.GameData.GetItemsContainerWithTag(ItemContainerTag.CommonInventory).Items.Find(x => x.Id == 402);
        Assert.Equal(3, added.Min);
        Assert.Equal(3, added.Max);
        // A removal does not change the container; it is queued for the start of the game.
        Assert.Contains(intro.ItemsToRemoveOnStart, x => x.Id == 101 && x.Amount == 1);
        // 50 - 10 = 40 for the hunter.
        Assert.Equal(40, hunter.Fatigue);
    }
}
