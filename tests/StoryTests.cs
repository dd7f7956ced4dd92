using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Story text events, trade, tasks, tutorials and onboarding, and HUD feedback as a player
/// meets them, and the rules they rest on.
/// </summary>
public class StoryTests
{
    const string Continue = "click MainMenu/Buttons/Continue\nwait 6\n";

    /// <summary>A new story up to the castle, with the intro's "Stay together" (the choice that brings the trader).</summary>
    const string StayTogether = "click MainMenu/Buttons/NewGame\nclick Scenarios/Basic/Story\nwait 40\n"
        + "click TextEvent/Window/Options/Option1\nwait 3\nclick TextEvent/Window/Options/Option1\nwait 15\n";

    const string Bran = "Characters/Character(Clone)_CharacterName1";

    const string PageOn = "click UiTutorial/Panel/ContinueButton\n";

    static string Button(string followed) { return "ObjectButtonsHolder/" + followed + "/FrontButtonHolder/UiButtonPrefab(Clone)/Button"; }

    /// <summary>What the typed line <paramref name="command"/> (its n-th, from 0) printed, up to the next typed line.</summary>
    static string After(string output, string command, int nth = 0)
    {
        return Regex.Split(output, "^> ", RegexOptions.Multiline).Where(p => p.StartsWith(command + "\n")).ElementAt(nth);
    }

    [Fact]
    public void ANewStoryTeachesItsStartShowsTheTasksAndPlaysTheAbandonedHouse()
    {
        using (var run = new StartRun())
        {
            string output = run.Run(StayTogether + "show UiTutorial\n" + PageOn + "show UiTutorial\nclick UiTutorial/Panel/BackButton\nshow UiTutorial\n"
                + PageOn + PageOn + "show UiTutorial\n" + PageOn + PageOn + "show UiTutorial\nshow UiTodoWindow\n"
                + "point " + Button("TextEvent2001") + "\nwait 1\nshow TooltipManager/TooltipsHolder\n"
                + "click " + Button("TextEvent2001") + "\nwait 40\nshow " + Bran + "\nshow TextEvent/Window\nclick TextEvent/Window/Options/Option2\n"
                + "click TextEvent/Window/Options/Option1\nwait 3\nshow TextEvent/Window\nclick TextEvent/Window/Options/Option1\nwait 8\n"
                + "show TextEvent/Window\nshow " + Bran + "\nshow UiPile/SlotsHolder\nclick UiPile/TakeAllSlot/TakeAllCustomPrefab(Clone)/Button\nwait 1\nshow ObjectButtonsHolder\n"
                + "key Escape\nclick UiWindowGameMenu/DoneTutorials\nclick UiWindowDoneTutorials/ButtonsHolder/TutorialButton(Clone)/Button\nshow UiTutorial\nquit\n");
            Assert.DoesNotContain("[Exception]", output);

            // The start tutorial pops up as the castle appears; its pages turn both ways; the second-character one follows.
            Assert.Contains("Panel/Header: TextMeshProUGUI \"The siege begins\"", After(output, "show UiTutorial"));
            Assert.Contains("Panel/Header: TextMeshProUGUI \"Tasks\"", After(output, "show UiTutorial", 1));
            Assert.Contains("Panel/Header: TextMeshProUGUI \"The siege begins\"", After(output, "show UiTutorial", 2));
            Assert.Contains("Panel/Header: TextMeshProUGUI \"More hands\"", After(output, "show UiTutorial", 3));
            Assert.Contains("child: Panel (inactive)", After(output, "show UiTutorial", 4));
            // The first task is on the list; the house's button names what it does.
            Assert.Contains("TasksHolder/UiTodoElementPrefab(Clone)/Text: TextMeshProUGUI \"Build a forge at the workbench.\"", output);
            Assert.Contains("LabelTooltip(Clone)/MainTextComponent: TextMeshProUGUI \"Investigate\"", output);

            // The house: forcing the door needs a melee weapon, which no one carries; searching finds cloth and grain.
            string house = After(output, "show TextEvent/Window");
            Assert.Contains("Paragraph1: TextMeshProUGUI \"The door of the house hangs open.", house);
            Assert.Contains("Window/Options/Option2: Button (not interactable)", house);
            Assert.Contains("Option2/Text: TextMeshProUGUI \"Force the locked cellar door.\"", house);
            Assert.DoesNotContain("ExpeditionHouseForceDoorResult", output);
            Assert.Contains("Paragraph1: TextMeshProUGUI \"You find some cloth and a sack of grain.\"", After(output, "show TextEvent/Window", 1));
            Assert.Contains("Option1/Text: TextMeshProUGUI \"Continue\"", After(output, "show TextEvent/Window", 1));
            // The search sent Bran out to the house in the town; its story brings him back to the castle gate with the find.
            Assert.Matches("_CharacterName1 \\(active\\) at \\(1[12]\\d\\.", After(output, "show " + Bran));
            Assert.Contains("_CharacterName1 (active) at (6.00, 500.00, -46.00)", After(output, "show " + Bran, 1));
            // Continue closes the story; what was found waits to be taken; the house's button is gone (its trigger ends with the event).
            Assert.Contains("MainCanvas/TextEvent/Window (inactive)", After(output, "show TextEvent/Window", 2));
            Assert.Contains("SlotsHolder/Cloth/Amount: TextMeshProUGUI \"2\"", output);
            Assert.Contains("SlotsHolder/Grain/Amount: TextMeshProUGUI \"2\"", output);
            string buttons = After(output, "show ObjectButtonsHolder");
            Assert.DoesNotContain("child: TextEvent2001\n", buttons);
            Assert.Contains("child: TextEvent2003\n", buttons);

            // A finished tutorial opens again from the game menu's list.
            Assert.Contains("Panel/Header: TextMeshProUGUI \"The siege begins\"", After(output, "show UiTutorial", 5));
        }
    }

    [Fact]
    public void TheTraderOutsideTheGateMeetsTheScavengerAtNightRefusesAnEmptyOfferAndTradesBreadForCloth()
    {
        using (var run = new StartRun())
        {
            // The first night: the scavenger carries the storage's three cloths (a double click) out of the gate to the trader.
            string output = run.Run(StayTogether + PageOn + PageOn + PageOn + PageOn
                + "click UiWeather/SpeedUpButton\nwait 130\nclick TextEvent/Window/Options/Option1\nwait 3\nclick TextEvent/Window/Options/Option1\nwait 3\n"
                + PageOn + PageOn + PageOn + PageOn + "click UiWindowNightChoices/StartNightButton\nwait 1\n" + PageOn + PageOn
                + "click UiTabRowPrefab(Clone)/SlotsHolder/Cloth\nclick UiTabRowPrefab(Clone)/SlotsHolder/Cloth\nclick ScavengerPanel/StartScavenge\nwait 5\n" + PageOn + PageOn
                + "click " + Button("TextEvent2003") + "\nwait 30\nshow TextEvent/Window\nclick TextEvent/Window/Options/Option1\nwait 1\nshow UiWindowTrade\n"
                + "click UiWindowTrade/TraderStackSlotsHolder/Bread\nwait 1\nshow UiWindowTrade\n"
                + "click UiWindowTrade/PlayerBackpackSlotsHolder/Cloth\nwait 1\nclick UiWindowTrade/PlayerBackpackSlotsHolder/Cloth\nwait 1\nshow UiWindowTrade\n"
                + "click UiWindowTrade/DealButton\nwait 1\nkey I\nshow UiWindowCharacterBackpack/SlotsHolder\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("Paragraph1: TextMeshProUGUI \"A trader knocks at the gate", After(output, "show TextEvent/Window"));

            // The barter window: the trader's stock (his second stack, with the sword, came with the story), the scavenger's
            // backpack, nothing offered yet.
            string open = After(output, "show UiWindowTrade");
            Assert.Contains("TraderNameText: TextMeshProUGUI \"Wandering trader\"", open);
            Assert.Contains("CharacterNameText: TextMeshProUGUI \"Otto\"", open);
            Assert.Contains("PlayerBackpackSlotsHolder/Cloth/Amount: TextMeshProUGUI \"3\"", open);
            Assert.Contains("TraderStackSlotsHolder/Sword/", open);
            Assert.Contains("TraderStackSlotsHolder/Bread/", open);
            Assert.Contains("DealButton: Button (not interactable)", open);

            // Asking for a bread and offering nothing: the trader refuses and Deal stays off.
            string asked = After(output, "show UiWindowTrade", 1);
            Assert.Contains("TraderOfferSlotsHolder/Bread/Amount: TextMeshProUGUI \"1\"", asked);
            Assert.Contains("ReactionText: TextMeshProUGUI \"That's not even close.\"", asked);
            Assert.Contains("DealButton: Button (not interactable)", asked);

            // Two cloths for the bread: a fair deal.
            string offered = After(output, "show UiWindowTrade", 2);
            Assert.Contains("PlayerOfferSlotsHolder/Cloth/Amount: TextMeshProUGUI \"2\"", offered);
            Assert.Contains("ReactionText: TextMeshProUGUI \"Deal.\"", offered);
            Assert.Contains("DealButton: Button\n", offered);
            // Deal: the cloth goes to the trader's stock, the bread into the backpack.
            Assert.Contains("item ItemCloth  inv: TraderStack", After(output, "click UiWindowTrade/DealButton"));
            string backpack = After(output, "show UiWindowCharacterBackpack/SlotsHolder");
            Assert.Contains("SlotsHolder/Cloth/Amount: TextMeshProUGUI \"1\"", backpack);
            Assert.Contains("SlotsHolder/Bread/Amount: TextMeshProUGUI \"1\"", backpack);
        }
    }

    [Fact]
    public void BuildingTheForgeFinishesTheFirstTaskTheSecondFollowsAndATraderComesToTheGateToBarterAtNight()
    {
        using (var run = new StartRun())
        {
            string output = run.Run(StayTogether + PageOn + PageOn + PageOn + PageOn + "show UiTodoWindow\nshow ObjectButtonsHolder\nclick " + Button("BuildingWorkbench") + "\nwait 8\n"
                + PageOn + PageOn + "click SlotsHolder/BuildingForge/EnabledButton\nclick UiWindowWorkstation/BuildButton\n"
                + "point ScavengeSpawner(Clone)\nclick ScavengeSpawner(Clone)\nwait 60\nshow UiTodoWindow\nshow ObjectButtonsHolder\n"
                + "click UiWeather/SpeedUpButton\nwait 130\nclick TextEvent/Window/Options/Option1\nwait 3\nclick TextEvent/Window/Options/Option1\nwait 3\n"
                + PageOn + PageOn + PageOn + PageOn + "click UiWindowNightChoices/StartNightButton\nwait 1\n" + PageOn + PageOn
                + "click UiTabRowPrefab(Clone)/SlotsHolder/Cloth\nclick UiTabRowPrefab(Clone)/SlotsHolder/Cloth\nclick ScavengerPanel/StartScavenge\nwait 5\n" + PageOn + PageOn
                + "click " + Button("TextEvent2006") + "\nwait 20\nclick TextEvent/Window/Options/Option1\nwait 1\nshow UiWindowTrade\n"
                + "click UiWindowTrade/PlayerBackpackSlotsHolder/Cloth\nwait 1\nclick UiWindowTrade/TraderStackSlotsHolder/Water\nwait 1\n"
                + "click UiWindowTrade/TraderStackSlotsHolder/Arrows\nwait 1\nshow UiWindowTrade\nclick UiWindowTrade/DealButton\nwait 1\n"
                + "key I\nshow UiWindowCharacterBackpack/SlotsHolder\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            Assert.Contains("TasksHolder/UiTodoElementPrefab(Clone)/Text: TextMeshProUGUI \"Build a forge at the workbench.\"", After(output, "show UiTodoWindow"));
            Assert.DoesNotContain("child: TextEvent2006", After(output, "show ObjectButtonsHolder"));

            // The forge stands: the first task is done and leaves the list; the second (store 10 water) follows it, shown
            // until the storage holds ten (the start's random supplies may hold them already).
            string built = output.Substring(output.IndexOf("setting building with id: 4", StringComparison.Ordinal));
            Assert.Contains("Activating task: 2", built);
            string after = After(output, "show UiTodoWindow", 1);
            Assert.DoesNotContain("Build a forge", after);
            Assert.True(after.Contains("Text: TextMeshProUGUI \"Store 10 water.\"") || built.Contains("Instant deactivating task after activating: 2"), after);
            // The finished task fires its world trigger: the trader's spot by the gate comes into the world.
            Assert.Contains("[TRIGGER SYSTEM] Try activate trigger. Effect: Activate, expression: 0, expression met: True", built);
            Assert.Contains("child: TextEvent2006\n", After(output, "show ObjectButtonsHolder", 1));

            // At night the scavenger carries the storage's three cloths (a double click) to the trader by the gate: one cloth
            // for a water and an arrow is a fair deal.
            string open = After(output, "show UiWindowTrade");
            Assert.Contains("CharacterNameText: TextMeshProUGUI \"Otto\"", open);
            Assert.Contains("PlayerBackpackSlotsHolder/Cloth/Amount: TextMeshProUGUI \"3\"", open);
            string offered = After(output, "show UiWindowTrade", 1);
            Assert.Contains("PlayerOfferSlotsHolder/Cloth/Amount: TextMeshProUGUI \"1\"", offered);
            Assert.Contains("TraderOfferSlotsHolder/Water/Amount: TextMeshProUGUI \"1\"", offered);
            Assert.Contains("TraderOfferSlotsHolder/Arrows/Amount: TextMeshProUGUI \"1\"", offered);
            Assert.Contains("ReactionText: TextMeshProUGUI \"Deal.\"", offered);
            Assert.Contains("DealButton: Button\n", offered);
            // Deal: the cloth goes to the trader's stock, the water and the arrow into the backpack.
            Assert.Contains("item ItemCloth  inv: TraderStack", After(output, "click UiWindowTrade/DealButton"));
            string backpack = After(output, "show UiWindowCharacterBackpack/SlotsHolder");
            Assert.Contains("SlotsHolder/Cloth/Amount: TextMeshProUGUI \"2\"", backpack);
            Assert.Contains("SlotsHolder/Water/Amount: TextMeshProUGUI \"1\"", backpack);
            Assert.Contains("SlotsHolder/Arrows/Amount: TextMeshProUGUI \"1\"", backpack);
        }
    }

    [Fact]
    public void TheDayEndsWithAStoryAndTheNextBeginsWithAnotherAndANewTask()
    {
        using (var run = new StartRun())
        {
            string output = run.Run(StayTogether + PageOn + PageOn + PageOn + PageOn + "click UiWeather/SpeedUpButton\nwait 130\nshow TextEvent/Window\n"
                + "click TextEvent/Window/Options/Option1\nwait 2\nshow TextEvent/Window\nclick TextEvent/Window/Options/Option1\nwait 2\nshow TextEvent/Window\n"
                + PageOn + PageOn + PageOn + PageOn + "click CharacterButtonsHolder/Otto/SleepOnGround\nclick UiWindowNightChoices/StartNightButton\nwait 60\n"
                + "click UiWindowDaySummary/StartNewDayButton\nwait 5\nshow TextEvent/Window\nshow UiTodoWindow\nclick TextEvent/Window/Options/Option1\nwait 2\n"
                + "show TextEvent/Window\nclick TextEvent/Window/Options/Option1\nwait 2\nshow TextEvent/Window\nquit\n");
            Assert.DoesNotContain("[Exception]", output);

            // Nightfall: the bread story; the choice's result; Continue closes it and the night's plan follows.
            string evening = After(output, "show TextEvent/Window");
            Assert.Contains("Paragraph1: TextMeshProUGUI \"Night falls. The others look at the last loaf of bread.\"", evening);
            Assert.Contains("Option1/Text: TextMeshProUGUI \"Share the bread with the soldiers on the walls.\"", evening);
            Assert.Contains("Option2/Text: TextMeshProUGUI \"Keep it for yourselves.\"", evening);
            Assert.Contains("Paragraph1: TextMeshProUGUI \"The soldiers thank you. Their spirits rise.\"", After(output, "show TextEvent/Window", 1));
            Assert.Contains("MainCanvas/TextEvent/Window (inactive)", After(output, "show TextEvent/Window", 2));

            // The second morning: its story opens, and the task of searching the house joins the list.
            string morning = After(output, "show TextEvent/Window", 3);
            Assert.Contains("Changing from day 1 to day 2", output);
            Assert.Contains("Paragraph1: TextMeshProUGUI \"At dawn a soldier from the walls brings news of the enemy camp.\"", morning);
            Assert.Contains("Option1/Text: TextMeshProUGUI \"Listen.\"", morning);
            Assert.Contains("Text: TextMeshProUGUI \"Search the abandoned house at night.\"", After(output, "show UiTodoWindow"));
            Assert.Contains("Paragraph1: TextMeshProUGUI \"Now you know a little more about the enemy's plans.\"", After(output, "show TextEvent/Window", 4));
            Assert.Contains("MainCanvas/TextEvent/Window (inactive)", After(output, "show TextEvent/Window", 5));
        }
    }

    [Fact]
    public void TheHudSpeaksNotifiesExplainsAndSumsUpTheEconomy()
    {
        using (var run = new StartRun())
        {
            NewGame.Start(run.DataDir);
            string output = run.Run(Continue + PageOn + "point UiWeather/UiSpeedUpButtonTooltip\nwait 1\nshow TooltipManager/TooltipsHolder\n"
                + "click TarKiln/FrontButtonHolder/UiButtonPrefab(Clone)/Button\nwait 30\nshow UiNotificationsManager/NotificationsHolder\n"
                + "point UiNotificationsManager/NotificationsHolder/UiNotificationButtonPrefab(Clone)/UiTooltip\nwait 1\nshow TooltipManager/TooltipsHolder\n"
                + "rclick UiNotificationsManager/NotificationsHolder/UiNotificationButtonPrefab(Clone)\nwait 2\nshow UiNotificationsManager/NotificationsHolder\n"
                + "key N\nshow UiWindowEconomySummary/Window\nclick Window/ItemsTab\nshow UiWindowEconomySummary/Window\nclick Window/RecipesTab\nshow UiWindowEconomySummary/Window\n"
                + "key N\nshow UiWindowEconomySummary\nclick Window/ItemsTab\n"
                + "click " + Button("Pile2") + "\nwait 3\nshow SpeechBubblesHolder\nquit\n");
            Assert.DoesNotContain("[Exception]", output);
            // No tutorial runs in a continued game whose tutorials were read: the tutorial's page, Continue with it, is hidden.
            Assert.Contains("the click changed nothing: 'ContinueButton' is not active", After(output, PageOn.Trim()));
            Assert.Contains("LabelTooltip(Clone)/MainTextComponent: TextMeshProUGUI \"Speed up\"", After(output, "show TooltipManager/TooltipsHolder"));

            // Starting work on a pile, the character says so in a bubble.
            Assert.Matches("SpeechBubblePrefab\\(Clone\\)/Text: TextMeshProUGUI \"(Let's see what's in here\\.|Maybe there is something useful in this\\.)\"",
                After(output, "show SpeechBubblesHolder"));

            // The tar is ready: a notification appears, tells what happened when pointed at, and goes on a right-click.
            Assert.Contains("child: UiNotificationButtonPrefab(Clone)", After(output, "show UiNotificationsManager/NotificationsHolder"));
            Assert.Contains("\"Tar is ready.\"", After(output, "show TooltipManager/TooltipsHolder", 1));
            Assert.DoesNotContain("child: UiNotificationButtonPrefab(Clone)", After(output, "show UiNotificationsManager/NotificationsHolder", 1));

            // N opens the economy summary on its warehouses (what each workshop there can make); the items tab lists the items
            // by category, the recipes tab what can be made; N closes it, and its tabs go with it.
            string summary = After(output, "show UiWindowEconomySummary/Window");
            Assert.Contains("WarehouseName: TextMeshProUGUI \"Workbench I\"", summary);
            Assert.Contains("UiEconomySummaryWarehousesSingleRecipeRef(Clone)/Tier: TextMeshProUGUI \"I\"", summary);
            Assert.Contains("child: ItemsPanel (inactive)", summary);
            string items = After(output, "show UiWindowEconomySummary/Window", 1);
            Assert.Contains("child: ItemsPanel\n", items);
            Assert.Contains("child: WarehousesPanel (inactive)", items);
            Assert.Contains("UiEconomySummarySingleItemsCategoryRef(Clone)/CategoryName: TextMeshProUGUI \"Arms and armour\"", items);
            // Every category has a name: iron stands with the building materials, resin with the wood, tar with the other items.
            Assert.Contains("UiEconomySummarySingleItemsCategoryRef(Clone)/CategoryName: TextMeshProUGUI \"Building materials\"", items);
            Assert.DoesNotContain("CategoryName: TextMeshProUGUI \"\"", items);
            string recipes = After(output, "show UiWindowEconomySummary/Window", 2);
            Assert.Contains("child: RecipesPanel\n", recipes);
            Assert.Contains("UiEconomySummaryCraftingSingleRecipeRef(Clone)/Tier: TextMeshProUGUI \"I\"", recipes);
            Assert.DoesNotContain("CategoryName: TextMeshProUGUI \"\"", recipes);
            Assert.Contains("child: Window (inactive)", After(output, "show UiWindowEconomySummary"));
            Assert.Contains("the click changed nothing", After(output, "click Window/ItemsTab", 1));
        }
    }

    [Fact]
    public void AFinishedTutorialIsRememberedPerContextUntilTheTutorialsAreReset()
    {
        string file = Path.Combine(Path.GetTempPath(), "story-" + Guid.NewGuid().ToString("N") + ".siege");
        string old = GlobalDataSave.PathToFile;
        GlobalDataSave.SetPathToFile(file);
        GlobalDataSave.DeleteAll();
        try
        {
            EngineHost.Reset();
            TutorialsManager tutorials = null;
            EngineHost.Build(() => tutorials = new GameObject("TutorialsManager").AddComponent<TutorialsManager>());
            var done = typeof(TutorialsManager).GetMethod("HasPlayerDoneTutorial", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Func<TutorialContext, bool> isDone = c => (bool)done.Invoke(tutorials, new object[] { c });

            tutorials.TutorialFinished(TutorialContext.GameStart);
            tutorials.TutorialFinished(TutorialContext.TrebuchetBattle);
            Assert.True(isDone(TutorialContext.GameStart));
            Assert.True(isDone(TutorialContext.TrebuchetBattle));
            Assert.False(isDone(TutorialContext.Pile));

            TutorialsManager.ResetTutorial();
            Assert.False(isDone(TutorialContext.GameStart));
            Assert.False(isDone(TutorialContext.TrebuchetBattle));
        }
        finally
        {
            EngineHost.Reset();
            GlobalDataSave.SetPathToFile(old);
            GlobalDataSave.DeleteAll();
            File.Delete(file);
        }
    }

    [Fact]
    public void OnboardingFinishesOnTheSixthDayAndNotBefore()
    {
        string file = Path.Combine(Path.GetTempPath(), "story-" + Guid.NewGuid().ToString("N") + ".siege");
        string old = GlobalDataSave.PathToFile;
        int day = Castle.Day;
        GlobalDataSave.SetPathToFile(file);
        GlobalDataSave.DeleteAll();
        try
        {
            EngineHost.Reset();
            Start.MenuPrefabs.Register();
            OnboardingManager onboarding = null;
            EngineHost.Build(() =>
            {
                new GameObject("SceneLoader").AddComponent<SceneLoader>();
                new GameObject("CoreLoop").AddComponent<CoreLoop>();
                onboarding = new GameObject("OnboardingManager").AddComponent<OnboardingManager>();
            });
            Castle.Day = 5;
            onboarding.TryFinishOnboarding();
            Assert.False(onboarding.EverFinishedOnboarding);
            Castle.Day = 6;
            onboarding.TryFinishOnboarding();
            Assert.True(onboarding.EverFinishedOnboarding);
        }
        finally
        {
            Castle.Day = day;
            // The objects made here go with the reset; the game's register of persistent objects and its cached lookups are
            // emptied too, so later tests start as a fresh process would.
            EngineHost.Reset();
            StaticTagFinder.NullAllReferences();
            GameData.ForgetPersistentObjects();
            GlobalDataSave.SetPathToFile(old);
            GlobalDataSave.DeleteAll();
            File.Delete(file);
        }
    }
}
