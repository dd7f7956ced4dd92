/*
 * Drives the scenario editor through scripted player commands run by StartRun, then checks the
 * printed output and the XML parts saved under the run's DataDir in Mods/<scenario>. The static
 * helpers build script pieces (NewScenario, Save) and read results back (Part, Count, Base,
 * EditorExceptions), so each test is one script string followed by assertions. Saved counts are
 * measured against the base game's files, so a test expecting one added element compares with Base
 * plus one. Two Run calls on one StartRun share its DataDir, so a later script sees what an
 * earlier one saved. The last test works on ModData directly and needs no run.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The scenario editor as a player uses it, and the rules it rests on.</summary>
public class EditorTests
{
    /// <summary>Main menu, Editor, Create: a new scenario from the given template (Basic story unless named), then the editor scene.</summary>
    static string NewScenario(string name, string template = "Basic story")
    {
        // Every command ends in a newline, so further commands can be appended directly. The
        // author typed here is the one the saved Main.xml is later checked for, and the closing
        // wait 2 comes before any command addressed to the editor.
        return "click MainMenu/Buttons/Editor\nclick ModSelector/Create\ntype NewScenario/Name " + name + "\ntype NewScenario/Author Ann\n"
            + "type NewScenario/TemplateType " + template + "\nclick NewScenario/Create\nwait 2\n";
    }

    /// <summary>
    /// The header menu must be open before its Save button can be clicked, which is why both clicks
    /// go together; the trailing newline lets it sit between other commands.
    /// </summary>
    const string Save = "click Editor/Header/Menu\nclick Editor/Menu/Save\n";

    static string Part(StartRun run, string scenario, string file) { return File.ReadAllText(Path.Combine(run.DataDir, "Mods", scenario, file)); }

    /// <summary>
    /// Counts only opening tags written exactly as &lt;element&gt;, so tags carrying attributes or
    /// self-closing forms are skipped. For example, Count("&lt;a&gt;&lt;a/&gt;", "a") is 1. The
    /// element name is not escaped, so it must hold no regex characters.
    /// </summary>
    static int Count(string text, string element) { return Regex.Matches(text, "<" + element + ">").Count; }

    /// <summary>The exceptions in the output.</summary>
    static string[] EditorExceptions(string output)
    {
        // Each match is a line starting with [Exception] plus every directly following line that
        // starts with three spaces and "at ", which is its stack trace. For "[Exception] X\n   at
        // A.B()\nnext" the result is one string, "[Exception] X\n   at A.B()". An empty array
        // means the output held no exception.
        return Regex.Matches(output, @"\[Exception\][^\n]*(\n   at [^\n]*)*").Cast<Match>().Select(m => m.Value).ToArray();
    }

    /// <summary>
    /// Creates a scenario, saves it, then in a second run reopens it from the local list,
    /// test-plays it, returns to the editor and exits.
    /// </summary>
    [Fact]
    public void NewScenarioOpensSavesItsPartsAndOpensAgainFromTheList()
    {
        using (var run = new StartRun())
        {
            // Save leaves the header menu open, so the following show of Editor/Menu lists its
            // children, among them the inactive Publish entry.
            string output = run.Run(NewScenario("Keep") + "show Editor/Header/ScenarioName\n" + Save + "show Editor/Menu\nquit\n");
            Assert.Empty(EditorExceptions(output));
            Assert.Contains("ScenarioName: InputField text=\"Keep\"", output);
            Assert.Contains("child: Publish (inactive)", output);
            string folder = Path.Combine(run.DataDir, "Mods", "Keep");
            // GetFiles without a SearchOption looks only in the scenario folder itself, so files
            // in subfolders such as the custom portraits folder are not part of the 20.
            Assert.Equal(20, Directory.GetFiles(folder, "*.xml").Length);
            ModData saved;
            // The saved parts must load back through the same saver into a ModData whose author
            // matches and whose task list is empty.
            Assert.True(SiegeModSaver.TryToLoadModWithPath(folder, out saved));
            Assert.Equal("Ann", saved.MainModule.ModAuthor);
            Assert.Empty(saved.TodoSystemData.ToDoElements);

            // Opened again with a picture in its Custom Portraits (the last portrait, shown at the picture's size, then
            // the first character's own portrait again), test-played (the intro, then the castle with the button back to the editor) and left.
            File.WriteAllBytes(Path.Combine(folder, SiegeModSaver.CUSTOM_PORTRAITS_FOLDER_NAME, "face.png"), new UnityEngine.Texture2D(37, 23).EncodeToPNG());
            // This run uses the same DataDir, so Keep is already in the local list and its
            // portraits folder holds the picture just written.
            output = run.Run("click MainMenu/Buttons/Editor\nclick ModSelector/Local/List/Keep/Open\nwait 2\nshow Editor/Header/ScenarioName\n"
                + "type Editor/Header/Tabs Characters\nclick Editor/MainUi/Characters/PlayerCharacters/Portrait/Previous\nshow Editor/MainUi/Characters/PlayerCharacters/Portrait/Image\n"
                + "click Editor/MainUi/Characters/PlayerCharacters/Portrait/Next\n"
                + "click Editor/Header/Menu\nclick Editor/Menu/Test\nwait 6\nhold Mouse1 1.2\nwait 4\nclick TextEvent/Window/Options/Option2\nwait 5\n"
                + "click TextEvent/Window/Options/Option1\nwait 10\nshow UiWeather/DayText\nclick MainCanvas/BackToEditorButtonPrefab(Clone)\nwait 2\n"
                + "type Editor/Header/Tabs Items and crafting\nclick Editor/MainUi/EconomyTabs/Traders\nshow \"Editor/MainUi/Economy/Traders/TradersSelectableHolder/[1] Wandering trader/Button\"\n"
                + "show Editor/Header/ScenarioName\nclick Editor/Header/Menu\nclick Editor/Menu/Exit\nclick Decision/Yes\nwait 2\nshow MainMenu/Buttons/Editor\nquit\n");
            // The way back: the game empties StaticTagFinder's caches before it loads the editor, so OnDestroy handlers of the
            // play look anew for managers that go with the same unload and fail (the game's own faults). Nothing else may fail.
            int back = output.IndexOf("> click MainCanvas/BackToEditorButtonPrefab(Clone)"), backEnd = output.IndexOf("> wait 2", back);
            // The span from the echoed back-to-editor click up to the next "> wait 2" is cut out
            // and checked on its own. For example, back = 100 and backEnd = 160 remove characters
            // 100 to 159. If either echo were absent, IndexOf would give -1 and Remove or
            // Substring would throw.
            Assert.Empty(EditorExceptions(output.Remove(back, backEnd - back)));
            // Within that span every exception's text must name an OnDestroy frame.
            Assert.DoesNotContain(EditorExceptions(output.Substring(back, backEnd - back)), e => !e.Contains(".OnDestroy()"));
            // Both shows of the name in this run count: one after opening and one after coming
            // back from the test play.
            Assert.Equal(2, Regex.Matches(output, "ScenarioName: InputField text=\"Keep\"").Count);
            // The 37x23 is the size of the Texture2D written to face.png before the run.
            Assert.Contains("Image: Image sprite=\"face.png\" 37x23", output);
            // The day text is read during the test play, before the button back to the editor is
            // clicked.
            Assert.Contains("DayText: TextMeshProUGUI \"Day 1\"", output);
            // After Exit and its confirmation, the main menu's Editor button is shown active
            // again.
            Assert.Contains("MainMenu/Buttons/Editor (active)", output);
            // The prefabs the start made for the editor scene before the play hold what it gave them once (a trader's row one listener).
            Assert.Single(Regex.Matches(Regex.Match(output, @"Wandering trader/Button \(active\)\n((?!>).*\n)*").Value, "PersistentCall"));
        }
    }

    /// <summary>
    /// The first run stops at the overwrite question and checks that nothing was written; the
    /// second confirms it, then quits the editor.
    /// </summary>
    [Fact]
    public void SaveAsOverAnExistingScenarioWaitsForTheConfirmation()
    {
        using (var run = new StartRun())
        {
            // Old exists on disk before the editor opens, so Save As under that name meets an
            // existing scenario.
            GameData.WriteScenario(run.DataDir, "Old");
            string output = run.Run(NewScenario("New") + "click Editor/Header/Menu\nclick Editor/Menu/SaveAs\ntype Editor/SaveAs/Name Old\n"
                + "click Editor/SaveAs/Save\nshow Decision\nquit\n");
            Assert.Contains("Decision (active)", output);
            Assert.DoesNotContain("<ModAuthor>Ann</ModAuthor>", Part(run, "Old", "Main.xml"));
            // Without the confirmation the new scenario is not written under its own name either.
            Assert.False(Directory.Exists(Path.Combine(run.DataDir, "Mods", "New")));

            // NewScenario runs again in this second script, on the same DataDir that still holds
            // Old and no New folder.
            output = run.Run(NewScenario("New") + "click Editor/Header/Menu\nclick Editor/Menu/SaveAs\ntype Editor/SaveAs/Name Old\n"
                + "click Editor/SaveAs/Save\nclick Decision/Yes\nclick Editor/Header/Menu\nclick Editor/Menu/Quit\nclick Decision/Yes\nquit\n");
            // Exceptions are checked only up to the echoed Quit click; what follows that click is
            // not examined.
            Assert.Empty(EditorExceptions(output.Substring(0, output.IndexOf("> click Editor/Menu/Quit"))));
            Assert.Contains("<ModAuthor>Ann</ModAuthor>", Part(run, "Old", "Main.xml"));
            // The script's own final quit is never echoed, so the confirmed editor Quit ends the
            // run before that command is reached.
            Assert.DoesNotContain("> quit", output);
        }
    }

    [Fact]
    public void ObjectsArePlacedFromThePaletteAndABuildingIsMovedAndAnotherDeleted()
    {
        using (var run = new StartRun())
        {
            // The whole base game: its piles are listed; a pile is set down in the castle, a guard and a waypoint in the
            // marketplace (enemies may not stand in the castle; the palette's waypoint lines are turned off); a pile's
            // triggers wait for a day of play; a guard of the base game no longer comes at alert level 0.
            const string buildings = "Editor/Properties/Labels/Buildings/Items/", palette = "Editor/Palette/Objects/";
            // Uses the Full content template, so the saved parts start from the base game's data
            // that Base reads.
            string output = run.Run(NewScenario("Scene", "Full content") + "click Editor/PaletteNavigation/Piles\nshow Editor/Properties/Labels/Piles\n"
                + "click " + palette + "Pile1/Button\npoint Ground/Castle\nclick Ground/Castle\n"
                + "click Editor/Properties/Labels/Piles/Items/[5] [K]/Select\nclick Editor/Properties/ObjectProperties/BaseOptions/UiBaseEditorObjectsOptions(Clone)/NodeTrigger\n"
                + "click Editor/UiNodeTriggerEditorWindow/AddActivationRequirementButton\nclick Editor/UiNodeTriggerEditorWindow/Requirements/Day of gameplay\n"
                + "click Editor/PaletteNavigation/Enemies\nclick \"Editor/Palette/Waypoint lines/Button\"\nclick " + palette + "Guard1/Button\npoint Ground/Marketplace\nclick Ground/Marketplace\n"
                + "click " + palette + "Waypoint/Button\nclick Ground/Marketplace\n"
                + "click Editor/Properties/Labels/Enemies/Items/[1] Guard    0  1  2  3  4  /Select\n"
                + "click Editor/Properties/ObjectProperties/Content/UiEnemyLabelPrefab(Clone)/InputsHolder/UiEnemyAlertLevelPrefab(Clone)/AlertLevelButtonsHolder/UiButtonPrefab(Clone)/Button\n"
                + "click Editor/PaletteNavigation/CastleObjects\nclick " + buildings + "[1] Fireplace/Select\n"
                + "type Editor/Properties/ObjectProperties/BaseOptions/UiBaseEditorObjectsOptions(Clone)/XPos 5\n"
                + "click " + buildings + "[13] Rubble/Select\nkey Delete\nclick Decision/Yes\nshow Editor/Properties/Labels/Buildings\n"
                + "click Editor/PaletteNavigation/ScavengeObjects\nclick \"Editor/Properties/Labels/Corpses/Items/[9] CorpseSingle/Select\"\n"
                + "type CorpsePilePanel/UiBurningTimeInputField 72.5\n" + Save + "quit\n");
            Assert.Empty(EditorExceptions(output));
            // No output line may start with "! ", the prefix of runner messages such as "! the
            // click changed nothing".
            Assert.DoesNotContain("\n! ", output);
            // Every pile of the base game must appear as one "Piles/Items/[n].../Select: Button"
            // line in the shown pile list.
            Assert.Equal(Count(Base("Piles.xml"), "PileBaseData"), Regex.Matches(output, @"Piles/Items/\[\d+\][^/]*/Select: Button").Count);
            string piles = Part(run, "Scene", "Piles.xml");
            // Exactly one pile is added; the rest of the base piles are saved unchanged in number.
            Assert.Equal(Count(Base("Piles.xml"), "PileBaseData") + 1, Count(piles, "PileBaseData"));
            Assert.Contains("<TodoRequirementType>DayOfGameplay</TodoRequirementType>", piles);
            string enemies = Part(run, "Scene", "Enemies.xml");
            Assert.Equal(Count(Base("Enemies.xml"), "EnemyBaseData") + 1, Count(enemies, "EnemyBaseData"));
            // The new guard, saved with Id 3, must have an x of three digits starting 14 or 15.
            // For example, 147.3 matches, while 16 or 15 alone do not.
            Assert.Matches(@"<EnemyType>Guard</EnemyType>\s*<Id>3</Id>\s*<Position>\s*<x>1[45]\d", enemies);
            Assert.Equal(Count(Base("Enemies.xml"), "WaypointBaseData") + 1, Count(enemies, "WaypointBaseData"));
            // The lazy .*? stops at the first AlertLevels after the Guard with Id 1, and its first
            // boolean is the level-0 entry that the button turned off.
            Assert.Matches(@"(?s)<EnemyType>Guard</EnemyType>\s*<Id>1</Id>.*?<AlertLevels>\s*<boolean>false</boolean>", enemies);
            // Only output after the echoed show of the building list is searched, so earlier
            // listings that still held Rubble do not count.
            Assert.DoesNotContain("[13] Rubble", output.Substring(output.IndexOf("> show Editor/Properties/Labels/Buildings")));
            string placed = Part(run, "Scene", "Interactives.xml");
            // The deleted building's Id 13 appears nowhere in the saved interactives.
            Assert.DoesNotContain("<Id>13</Id>", placed);
            // Carriage returns are removed so the match holds whatever line endings the saver
            // writes. The fireplace with Id 1 must have the x typed into its XPos field.
            Assert.Contains("<Id>1</Id>\n      <Position>\n        <x>5</x>", placed.Replace("\r", ""));
            // The corpse pile's burning time, typed in its section of the object's properties.
            Assert.Contains("<BurningTime>72.5</BurningTime>", placed);
        }
    }

    /// <summary>
    /// Adds a text event, test-plays it inside the editor, adds a consequence to a node, copies the
    /// event and sets the battle it follows.
    /// </summary>
    [Fact]
    public void TextEventIsAddedTestPlayedInPlaceAndCopied()
    {
        using (var run = new StartRun())
        {
            string output = run.Run(NewScenario("Events") + "type Editor/Header/Tabs Text events\nclick Editor/MainUi/TextEvents/New\n"
                + "click Editor/MainUi/TextEvents/List/Event1/Select\nclick Editor/MainUi/TextEvents/Edit/Test\nshow Editor/TestPlay\n"
                + "click Editor/TestPlay/BackToEditor\nclick Editor/MainUi/TextEvents/Edit/Graph/Content/Nodes/Node3\n"
                + "click NodeEdit/AddNewConsequenceButton\nclick \"NodeEdit/AddConsequence/Add items\"\n"
                + "rclick Editor/MainUi/TextEvents/Edit/Graph/Content/Nodes/Node1\n"
                + "click Editor/MainUi/TextEvents/Edit/UiNodeItemContextMenu(Clone)/Buttons/Copy event/Button\n"
                + "click Editor/MainUi/TextEvents/Edit/Graph/Content/Nodes/Node1\ntype Editor/MainUi/TextEvents/Edit/RootNodeEdit/AutoActivateBattleDropdown Attack #2\n" + Save + "quit\n");
            // The test play window is printed with its first option's text while the editor stays
            // open.
            Assert.Contains("TestPlay/Window/Options/Option1/Text", output);
            Assert.Contains("TestPlay/BackToEditor: Button", output);
            Assert.Empty(EditorExceptions(output));
            string events = Part(run, "Events", "TextEvents.xml");
            // Two events are added: the new one and the copy made from the context menu.
            Assert.Equal(Count(Base("TextEvents.xml"), "TextEventBaseData") + 2, Count(events, "TextEventBaseData"));
            // The AddItems consequence must sit in the same NodeData as the IntroNarration1
            // description, with no </NodeData> between them.
            Assert.Matches(@"(?s)<Description>IntroNarration1</Description>((?!</NodeData>).)*<NodeConsequenceType>AddItems</NodeConsequenceType>", events);
            // The attack chosen to start the event after its battle is stored by its id.
            Assert.Contains("<AutoactivateAfterBattle>2</AutoactivateAfterBattle>", events);
        }
    }

    /// <summary>
    /// Edits an item, a lootpack and two buildings in the Items and crafting tab, saves, and checks
    /// each in its own saved part.
    /// </summary>
    [Fact]
    public void ItemLootpackAndBuildingsAreEditedAndSaved()
    {
        using (var run = new StartRun())
        {
            // The new item gets the Demolish component; a lootpack's list gets 7 wood from the amount window; the
            // fireplace gets a workshop that builds the shelter, and the upgraded forge (further down the list) a recipe's new
            // time and iron (and the recipe moves up) and a new repair time.
            const string components = "Editor/MainUi/Economy/Workshops/UiBuildingComponentEditWindow/", wood = "click Editor/MainUi/Economy/ItemsPalette/Palette(Clone)/Items/Item1\n";
            string output = run.Run(NewScenario("Items") + "type Editor/Header/Tabs Items and crafting\nclick Editor/MainUi/EconomyTabs/Items\n"
                + wood + "click Editor/MainUi/Economy/Items/Properties/CreateNewItem\n"
                + "type Editor/MainUi/Economy/Items/Properties/Name/Name/Input ItemSword\nclick Editor/MainUi/Economy/Items/Properties/NewComponents/Demolish/Off\n"
                + "click Editor/MainUi/Economy/Items/Properties/CreateNewItem\nclick Editor/MainUi/Economy/Items/Properties/Delete\nclick Decision/Yes\n"
                + "click Editor/MainUi/EconomyTabs/Lootpacks\nclick Editor/MainUi/Economy/Lootpacks/TabsHolder/LootpackMaterials/Button\n"
                + "click Editor/MainUi/Economy/Lootpacks/ListsHolder/#2-1\n" + wood + wood
                + "type Editor/UiItemManage/Slider 7\nclick Editor/UiItemManage/Accept\n"
                + "click Editor/MainUi/EconomyTabs/Workshops\nclick " + components + "BehindButtonsHolder/UiAddBuildingComponentButtonPrefab(Clone)\n"
                + "click " + components + "FrontButtonsHolder/ContextMenuPrefab(Clone)/ButtonsHolder/Component2/Button\n"
                + "click " + components + "Workshop/ContentHolder/AddNew/AddNewBuildingButton\n"
                + "type " + components + "Workshop/ContentHolder/UiAddNewConstructionPrefab(Clone)/AvailableBuildingsDropdown [12] Shelter\n"
                + "click Editor/MainUi/Economy/Workshops/BuildingsHolder/Forge II/Select\nclick " + components + "BehindButtonsHolder/ActiveCrafting/Button\n"
                + "type " + components + "Recipes/RecipesHolder/Recipe2/UiProductionTimeActiveCraftingInputField 77\n"
                + "type " + components + "Recipes/RecipesHolder/Recipe2/IngredientsHolder/Iron/UiInputField 9\n"
                + "click " + components + "Recipes/RecipesHolder/Recipe2/MoveUpButton\n"
                + "click " + components + "BehindButtonsHolder/Repair/Button\ntype " + components + "Repair/UiRepairTimeInputField 25\n" + Save + "quit\n");
            Assert.Empty(EditorExceptions(output));
            // The Demolish component must be stored inside the ItemSword item, before that item's
            // closing tag.
            Assert.Matches("(?s)<Name>ItemSword</Name>((?!</ItemPropertiesBaseData>).)*\"ItemComponentDemolish\"", Part(run, "Items", "ItemDatabase.xml"));
            // A second new item, deleted, is not saved.
            Assert.Equal(Count(Base("ItemDatabase.xml"), "ItemPropertiesBaseData") + 1, Count(Part(run, "Items", "ItemDatabase.xml"), "ItemPropertiesBaseData"));
            // The 7 set in the amount window is stored as both Min and Max of the entry with Id 1
            // in the materials lootpack.
            Assert.Matches(@"(?s)<Name>LootpackMaterials</Name>((?!</LootpackList>).)*<Id>1</Id>\s*<Min>7</Min>\s*<Max>7</Max>", Part(run, "Items", "Lootpacks.xml"));
            string buildings = Part(run, "Items", "BuildingsDatabase.xml");
            const string workshop = "xsi:type=\"WorkshopComponentData\"";
            // Only opening tags typed as WorkshopComponentData are counted, and there must be one
            // more than in the base game.
            Assert.Equal(Regex.Matches(Base("BuildingsDatabase.xml"), workshop).Count + 1, Regex.Matches(buildings, workshop).Count);
            // The typed production time of 77 must appear within the building with Id 5.
            Assert.Matches("(?s)<Id>5</Id>((?!</BuildingBaseData>).)*<ProductionTime>77</ProductionTime>", buildings);
            // The recipe moved up is the forge's first.
            Assert.Matches(@"(?s)<Id>5</Id>\s*<Description>((?!</BuildingBaseData>).)*?<Recipes>\s*<RecipeData>((?!</RecipeData>).)*<ProductionTime>77</ProductionTime>", buildings);
            // The shelter, chosen as "[12] Shelter" in the dropdown, is stored by its Id 12 in the
            // workshop of the building with Id 1.
            Assert.Matches(@"(?s)<Id>1</Id>\s*<Description>((?!</BuildingBaseData>).)*<WorkshopBuildingData>\s*<Id>12</Id>", buildings);
            // The 9 typed into the Iron row is stored as an ingredient with Id 5 and Amount 9, and
            // the typed repair time follows within the same building.
            Assert.Matches(@"(?s)<Id>5</Id>\s*<Description>((?!</BuildingBaseData>).)*<Id>5</Id>\s*<Amount>9</Amount>((?!</BuildingBaseData>).)*<RepairTime>25</RepairTime>", buildings);
        }
    }

    /// <summary>
    /// Adds one task with two activation requirements, each set in its requirement window.
    /// </summary>
    [Fact]
    public void TaskIsAddedAndSaved()
    {
        using (var run = new StartRun())
        {
            string output = run.Run(NewScenario("Tasks") + "type Editor/Header/Tabs Tasks\nclick Editor/MainUi/Tasks/List/AddTask/Add\n"
                + "click Editor/MainUi/Tasks/List/Task1/Select\nshow Editor/MainUi/Tasks/Task/IdDelayInputFieldHolder\n"
                + "click Editor/MainUi/Tasks/Task/AddActivationRequirement\nclick Editor/MainUi/Tasks/Requirements/Day of gameplay\n"
                + "click Editor/MainUi/Tasks/Task/Activation/Requirement1/EditButton\ntype Editor/TaskRequirementWindow(Clone)/DayOfGameplayPanel/DayOfGameplayInputField 7\n"
                + "click Editor/TaskRequirementWindow(Clone)/DayOfGameplayPanel/DayOfGameplayRelationshipToggles/Exactly\nclick Editor/TaskRequirementWindow(Clone)/Close\n"
                + "click Editor/MainUi/Tasks/Task/AddActivationRequirement\nclick Editor/MainUi/Tasks/Requirements/Battle finished\n"
                + "click Editor/MainUi/Tasks/Task/Activation/Requirement2/EditButton\ntype Editor/TaskRequirementWindow(Clone)/BattleFinishedPanel/BastionBattleDropdown Attack #2\n"
                + "click Editor/TaskRequirementWindow(Clone)/Close\n" + Save + "quit\n");
            Assert.Empty(EditorExceptions(output));
            string tasks = Part(run, "Tasks", "TaskList.xml");
            Assert.Equal(1, Count(tasks, "TodoElement"));
            Assert.Contains("<TodoRequirementType>DayOfGameplay</TodoRequirementType>", tasks);
            // The requirement window sets the day and its relation.
            Assert.Matches(@"<RelationshipOfOrder>Exactly</RelationshipOfOrder>((?!</TodoRequirement>)[\s\S])*<Day>7</Day>", tasks);
            // The battle is stored by its attack's id.
            Assert.Matches(@"<TodoRequirementType>BattleFinished</TodoRequirementType>((?!</TodoRequirement>)[\s\S])*<BattleId>2</BattleId>", tasks);
        }
    }

    /// <summary>
    /// Adds a bastion attack and changes a bombardment type on the battle settings.
    /// </summary>
    [Fact]
    public void BastionAttackIsAddedAndSaved()
    {
        using (var run = new StartRun())
        {
            string output = run.Run(NewScenario("Bastion") + "type Editor/Header/Tabs Bastion\nclick Editor/MainUi/BastionHeader/Attacks\n"
                + "click Editor/MainUi/Bastion/Attacks/AddAttack\nshow Editor/MainUi/Bastion/Attacks/AttackList\n"
                + "click Editor/MainUi/BastionHeader/BattleSettings\ntype BombardmentLabelsHolder/UiBastionBombardmentLabelPrefab(Clone)/TypeDropdown Arrows\n" + Save + "quit\n");
            Assert.Empty(EditorExceptions(output));
            // The attack list shows a third entry after AddAttack.
            Assert.Contains("AttackList/Attack3", output);
            // The saved part holds three BastionAttack elements.
            Assert.Equal(3, Count(Part(run, "Bastion", "Bastion.xml"), "BastionAttack"));
            // The daily use per defender is kept as the tab allows it (-100..0), so opening the tab leaves it as it was.
            Assert.Contains("<DailyPointsConsumptionPerDefender>-1</DailyPointsConsumptionPerDefender>", Part(run, "Bastion", "Bastion.xml"));
            // The stone bombardment, turned to arrows on the battle settings, is saved as the second one is: arrows.
            Assert.Equal(2, Regex.Matches(Part(run, "Bastion", "Bastion.xml"), "<BombardmentType>Arrows</BombardmentType>").Count);
        }
    }

    /// <summary>
    /// Adds a character, toggles its gender, changes its weapon look and saves.
    /// </summary>
    [Fact]
    public void NewCharacterIsAddedAndItsLookSaved()
    {
        using (var run = new StartRun())
        {
            // Female turns Male off (one group); back to Male, the weapon slot's next part is the shovel.
            const string tab = "Editor/MainUi/Characters/PlayerCharacters/";
            string output = run.Run(NewScenario("People") + "type Editor/Header/Tabs Characters\nclick " + tab + "New\n"
                + "click " + tab + "Female\nshow " + tab + "Male\nclick " + tab + "Male\n"
                + "click " + tab + "EditLook\nclick Editor/LookEdit/Slots/Weapon/Next\nclick Editor/LookEdit/Save\n"
                + "show " + tab + "CharacterNameText\n" + Save + "quit\n");
            Assert.Empty(EditorExceptions(output));
            // The show after clicking Female prints the Male toggle as off.
            Assert.Contains("\nMale: Toggle isOn=False", output);
            // The new character's name text reads "new name" with ID 0.
            Assert.Contains("\"new name (ID: 0)\"", output);
            string characters = Part(run, "People", "CharactersDB.xml");
            Assert.Equal(CharacterCount + 1, Count(characters, "CharacterBaseData"));
            // The regex ends at the new character's Name and allows no other CharacterBaseData
            // opening between, so the match is that character's own data and must hold the shovel
            // prefab.
            Assert.Contains("<string>prefab_shovel</string>", Regex.Match(characters, "(?s)<CharacterBaseData>((?!<CharacterBaseData>).)*<Name>new name</Name>").Value);
        }
    }

    /// <summary>
    /// Reads and counts the base file each time it is used.
    /// </summary>
    static int CharacterCount { get { return Count(Base("CharactersDB.xml"), "CharacterBaseData"); } }

    /// <summary>A part of the base game (the Full content template).</summary>
    static string Base(string file) { return File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "BaseGame", file)); }

    /// <summary>
    /// Edits one time setting and one layer setting, then checks that untouched settings keep their
    /// values.
    /// </summary>
    [Fact]
    public void GeneralSettingIsEditedAndSaved()
    {
        using (var run = new StartRun())
        {
            string output = run.Run(NewScenario("Settings") + "type Editor/Header/Tabs General settings\n"
                + "type \"Editor/MainUi/GeneralSettings/Main/TimeVarsHolder/Daytime hour realtime length (s)/Input\" 20\n"
                + "type Editor/MainUi/GeneralSettings/Main/LayerSettingsHolder/Layer1/SpawnPointIdInputField 42\n" + Save + "quit\n");
            Assert.Empty(EditorExceptions(output));
            string settings = Part(run, "Settings", "ModGeneralSettings.xml");
            // The value typed into the daytime hour length field is stored in seconds.
            Assert.Contains("<DayGameHourInSeconds>20</DayGameHourInSeconds>", settings);
            // The first layer's row sets the spawn point the layer starts with.
            Assert.Contains("<InitialSpawnPointId>42</InitialSpawnPointId>", settings);
            // The hour sliders the tab shows keep the hours they show.
            Assert.Contains("<DayStartHour>6</DayStartHour>", settings);
            Assert.Contains("<NightStartHour>22</NightStartHour>", settings);
        }
    }

    /// <summary>
    /// Changes a value type field, a list and a nested struct field in the copy, then checks that
    /// the original keeps each.
    /// </summary>
    [Fact]
    public void CopyOfModDataSharesNothingWithTheOriginal()
    {
        // The base game data is loaded directly, without any StartRun.
        ModData original = SiegeModSaver.LoadBaseGameData(true);
        ModData copy = SiegeModSaver.GetCopyOfModData(original);

        copy.ItemPropertiesData[0].Id += 1000;
        copy.CharactersData.Clear();
        copy.InteractivesModule.PlacedSmallInteractivesData[0].Position.x += 5f;

        Assert.NotEqual(copy.ItemPropertiesData[0].Id, original.ItemPropertiesData[0].Id);
        Assert.NotEmpty(original.CharactersData);
        Assert.NotEqual(copy.InteractivesModule.PlacedSmallInteractivesData[0].Position.x, original.InteractivesModule.PlacedSmallInteractivesData[0].Position.x);
        // The placed small interactives keep their order and runtime types in the copy, so derived
        // types are not flattened to a base type.
        Assert.Equal(original.InteractivesModule.PlacedSmallInteractivesData.ConvertAll(x => x.GetType()), copy.InteractivesModule.PlacedSmallInteractivesData.ConvertAll(x => x.GetType()));
    }
}
