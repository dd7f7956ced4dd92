// The scenario editor's other tabs, each a window under Editor/MainUi with its header of tab buttons:
//   Editor/MainUi/Characters (UiModEditorCharacter)      Header: PlayerCharacters, NPCs, Enemies
//   Editor/MainUi/Tasks (UiTaskListEditor)             a task's requirement rows Task/Activation/Requirement1 ...: EditButton opens
//                 Editor/TaskRequirementWindow(Clone) (its panels: EditorPrefabs.TodoRequirementEditWindow)
//   Editor/MainUi/Bastion (_UiBastionEditor)             Header: Preview, MainProperties, BastionItems, BattleSettings, Attacks
//   Editor/MainUi/GeneralSettings (UiEditorGeneralSettings) Header: Main, Areas, Characters, Animals;
//                 Main/LayerSettingsHolder/Layer1/{SpawnPointIdInputField, TextEventIdInputField}
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class EditorScene
    {
        static readonly Color s_Selected = Color.white;
        static readonly Color s_NotSelected = new Color(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Builds the Characters window and its tabs. The header is made as a sibling of the window
        /// under mainUi, not inside it, so each can be shown or hidden on its own. The window, the
        /// header, every tab and the look editor all end inactive, so nothing of this tab shows
        /// until it is opened.
        /// </summary>
        static void BuildCharacters(UiEditorManager ui, Transform mainUi, SiegeEditorMainController main)
        {
            var characters = Make.Child<UiModEditorCharacter>(mainUi, "Characters");
            ui.UiModEditorCharacter = characters;
            Transform t = characters.transform;
            var header = Make.Child<UiCharactersHeader>(mainUi, "CharactersHeader");
            characters.UiCharactersHeader = header;
            // Both colours are shared with the bastion and general settings headers and the
            // animals tab: white for the selected button, mid grey (0.5, 0.5, 0.5) for the rest.
            header.SelectedColor = s_Selected;
            header.NotSelectedColor = s_NotSelected;
            header.UiPlayerCharactersButton = Make.Button(header.transform, "PlayerCharacters", header.PlayerCharactersClick);
            header.UiNPCsButton = Make.Button(header.transform, "NPCs", header.NPCsClick);
            header.UiEnemiesButton = Make.Button(header.transform, "Enemies", header.EnemiesClick);
            header.gameObject.SetActive(false);

            var players = Make.Child<UiPlayerCharactersEditorTab>(t, "PlayerCharacters");
            players.Tab = CharactersEditorTab.PlayerCharacters;
            Transform p = players.transform;
            players.NextButton = Make.Button(p, "Next", players.NextCharacterClick);
            players.PreviousButton = Make.Button(p, "Previous", players.PreviousCharacterClick);
            Make.Button(p, "New", players.CreateNewCharacterClick);
            Make.Button(p, "Delete", players.DeleteCharacterClick);
            Make.Button(p, "EditLook", players.OpenCharacterLookEdit);
            players.MaleToggle = Make.Child<Toggle>(p, "Male");
            players.FemaleToggle = Make.Child<Toggle>(p, "Female");
            // Both toggles were made under p, so GenderGroup puts the shared ToggleGroup under p
            // as well.
            GenderGroup(players.MaleToggle, players.FemaleToggle);
            var portrait = Make.Child<UiPortraitSelector>(p, "Portrait");
            players.UiPortraitSelector = portrait;
            // The portrait selector gets a back reference to the Characters window, which is
            // separate from its own tab.
            portrait.UiModEditorCharacter = characters;
            portrait.NextButton = Make.Button(portrait.transform, "Next", portrait.NextPortraitClick);
            portrait.PreviousButton = Make.Button(portrait.transform, "Previous", portrait.PreviousPortraitClick);
            portrait.Portrait = Make.Child<Image>(portrait.transform, "Image");
            // Wire runs only after the portrait's buttons and image are assigned above.
            MainScene.Wire(portrait, 2);

            var npcs = Make.Child<UiNPCsEditorTab>(t, "NPCs");
            npcs.Tab = CharactersEditorTab.NPCs;
            Make.Button(npcs.transform, "New", npcs.AddNewNpcClick);
            Make.Button(npcs.transform, "Delete", npcs.DeleteSelectedNpcClick);
            Make.Button(npcs.transform, "EditLook", npcs.EditLookClick);
            npcs.MaleToggle = Make.Child<Toggle>(npcs.transform, "Male");
            npcs.FemaleToggle = Make.Child<Toggle>(npcs.transform, "Female");
            GenderGroup(npcs.MaleToggle, npcs.FemaleToggle);
            // The NPC list is a plain child of the tab. Its NumberedChildren component is given
            // the prefix "NPC" for the rows placed under it.
            npcs.NPCLabelsHolder = Make.Child(npcs.transform, "List").transform;
            npcs.NPCLabelsHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "NPC";
            var enemies = Make.Child<UiEnemiesEditorTab>(t, "Enemies");
            enemies.Tab = CharactersEditorTab.Enemies;
            // The list order is players, NPCs, enemies. The loop then wires each tab and hides it,
            // so every tab starts hidden even though its Tab value is already set.
            characters.UiTabs = new List<UiCharactersEditorTab> { players, npcs, enemies };
            foreach (UiCharactersEditorTab tab in characters.UiTabs)
            {
                MainScene.Wire(tab, 3);
                tab.gameObject.SetActive(false);
            }

            // The 3D look editor: a stage with the dressed model, the equipment pieces laid out beside it, and its window.
            var look = Make.Child<CharacterEditorLookController>(t, "Look");
            main.CharactersLookController = look;
            // The stage is a scene root made with Make.Root, outside the UI hierarchy.
            // Deactivating the Characters window at the end therefore does not deactivate the 3D
            // model or its camera.
            Transform stage = Make.Root("CharacterLookStage").transform;
            stage.position = new Vector3(0f, -500f, 0f);
            look.ShowPlace = Make.Child(stage, "ShowPlace").transform;
            look.PreviewCharTransform = Make.Child(look.ShowPlace, "Model").transform;
            // The CharacterEquipment and the Animator are both added to the preview model itself.
            // The Animator is assigned before GamePrefabsLook dresses the model.
            look.CharacterToBeEdited = look.PreviewCharTransform.gameObject.AddComponent<CharacterEquipment>();
            look.CharacterToBeEdited.Animator = look.PreviewCharTransform.gameObject.AddComponent<Animator>();
            GamePrefabsLook(look.CharacterToBeEdited);
            look.CameraTransform = Make.Child(stage, "Camera").transform;
            look.CameraLookPoint = Make.Child(stage, "CameraLookPoint").transform;
            // These positions are local to the stage. The look point sits 2 up and 6 back from the
            // stage origin.
            look.CameraLookPoint.localPosition = new Vector3(0f, 2f, -6f);
            look.EqPartsTransform = Make.Child(stage, "EqParts").transform;
            // The two equipment holders mirror each other at x = -10 and x = +10, both at z = 5,
            // on either side of the model.
            look.EqPartsTransform.localPosition = new Vector3(-10f, 0f, 5f);
            look.EqPartsTransform2 = Make.Child(stage, "EqParts2").transform;
            look.EqPartsTransform2.localPosition = new Vector3(10f, 0f, 5f);
            var edit = Make.Child<UiCharacterLookEdit>(ui.transform, "LookEdit");
            look.UiEdit = edit;
            edit.Name = EditorPrefabs.Tmp(edit.transform, "Name");
            edit.UiEqSelectItemHolder = Make.Child(edit.transform, "Slots").transform;
            edit.UiEqSelectItemPrefab = EditorPrefabs.EqSelectItem;
            Make.Button(edit.transform, "Save", edit.SaveLookClick);
            Make.Button(edit.transform, "Back", edit.BackToEditClick);
            // One method serves both rotate buttons; false is passed for left and true for right.
            Make.Button(edit.transform, "RotateLeft", () => edit.RotateViaButton(false));
            Make.Button(edit.transform, "RotateRight", () => edit.RotateViaButton(true));
            MainScene.Wire(edit, 3);
            edit.gameObject.SetActive(false);
            characters.gameObject.SetActive(false);
        }

        /// <summary>The Male and Female toggles of a character, in one group (turning one on turns the other off).</summary>
        static void GenderGroup(Toggle male, Toggle female)
        {
            // A single new ToggleGroup named Gender is assigned to both toggles through a chained
            // assignment. It is created under the male toggle's parent, so the two toggles are
            // expected to share that parent.
            male.group = female.group = Make.Child<ToggleGroup>(male.transform.parent, "Gender");
        }

        /// <summary>The body, head and rig a character wears under its equipment, as the gameplay's character prefab has them.</summary>
        static void GamePrefabsLook(CharacterEquipment look)
        {
            // The non-public static CharacterLook method of GamePrefabs is found by name through
            // reflection and invoked with no instance. If that method is renamed or its parameters
            // change, GetMethod returns null or Invoke throws, and this only fails at run time.
            typeof(GamePrefabs).GetMethod("CharacterLook", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { look });
        }

        /// <summary>
        /// Builds the Tasks window: the task list with its search field and Add button, the task
        /// editor, and the add-requirement menu. The window is left inactive.
        /// </summary>
        static void BuildTasks(UiEditorManager ui, Transform mainUi)
        {
            var tasks = Make.Child<UiTaskListEditor>(mainUi, "Tasks");
            ui.UiTodoEditor = tasks;
            Transform t = tasks.transform;
            tasks.TaskSelectScrollRect = Make.Child<ScrollRect>(t, "List");
            tasks.TodoElementItemsHolder = tasks.TaskSelectScrollRect.transform;
            // The scroll rect scrolls its own transform, which also holds the task rows. The cast
            // requires that transform to be a RectTransform.
            tasks.TaskSelectScrollRect.content = (RectTransform)tasks.TodoElementItemsHolder;
            tasks.TodoElementItemsHolder.gameObject.AddComponent<NumberedByType>().Add<UiEditorSelectableElementTaskList>("Task");
            // The Add button sits inside an AddTask child of the row holder, so it lies among the
            // task rows rather than beside the list.
            tasks.UiAddNewTodoElementButton = Make.Button(Make.Child(tasks.TodoElementItemsHolder, "AddTask").transform, "Add", tasks.AddTodoElement);
            tasks.UiEditorTodoElementItemPrefab = EditorPrefabs.TaskListItem;
            // No end-edit listener is given, since Input adds one only when the argument is not
            // null. The search instead reacts on every value change through the listener added
            // next.
            tasks.BrowserInputField = Input(t, "Search", null);
            tasks.BrowserInputField.onValueChanged.AddListener(tasks.UpdateOnInputValueChanged);
            tasks.UiBackToCastleToggle = PropToggle(t, "BackToCastle");
            tasks.UiBastionTasksEditorHolder = Make.Child(t, "BastionSections").transform;
            tasks.UiBastionTasksEditorHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Section";

            var edit = Make.Child<UiTodoElementEdit>(t, "Task");
            tasks.UiTodoElementEdit = edit;
            Transform e = edit.transform;
            // Unlike the search field, both expression fields commit only when editing ends.
            edit.ActivationRequirementsInputField = Input(e, "ActivationExpression", edit.UpdateActivationSpecialExpression);
            edit.DeactivationRequirementsInputField = Input(e, "DeactivationExpression", edit.UpdateDeactivationSpecialExpression);
            edit.AddActivationRequirementButton = Make.Button(e, "AddActivationRequirement", edit.AddActivationTaskRequirementClick);
            edit.AddDeactivationRequirementButton = Make.Button(e, "AddDeactivationRequirement", edit.AddDeactivationTaskRequirementClick);
            edit.AddNewChildTaskButtonHolder = Make.Button(e, "AddChildTask", edit.AddNewChildTask).gameObject;
            edit.ActivationScrollRect = Make.Child<ScrollRect>(e, "Activation");
            edit.ActivationRequirementsHolder = edit.ActivationScrollRect.transform;
            edit.DeactivationScrollRect = Make.Child<ScrollRect>(e, "Deactivation");
            edit.DeactivationRequirementsHolder = edit.DeactivationScrollRect.transform;
            // Both requirement lists number their UiRequirementLabelItem rows with the same
            // prefix, "Requirement". Each list keeps its own numbering.
            edit.ActivationRequirementsHolder.gameObject.AddComponent<NumberedByType>().Add<UiRequirementLabelItem>("Requirement");
            edit.DeactivationRequirementsHolder.gameObject.AddComponent<NumberedByType>().Add<UiRequirementLabelItem>("Requirement");
            MainScene.Wire(edit, 3);
            // A requirement's row (Activation/Requirement1): EditButton opens the requirement window (EditorPrefabs.TodoRequirementEditWindow).
            ui.UiRequirementEditWindowPrefab = EditorPrefabs.TodoRequirementEditWindow;
            // A child task's row (ChildTasksHolder/UiChildTaskSelectPrefab(Clone)): Delete removes it.
            OnceButton(edit.UiChildTaskSelectPrefab, "Delete", "DeleteTaskClick");

            // The add-requirement menu belongs to the Tasks window, as its requirement buttons do,
            // rather than to the task editor.
            var menu = Make.Child<UiAddTaskRequirementContextMenu>(t, "AddRequirement");
            tasks.UiAddTaskRequirementContextMenu = menu;
            // The requirement buttons lie beside the menu (it closes itself at the next mouse release, and its first Init
            // looks the new buttons' texts up among active objects): Editor/MainUi/Tasks/Requirements/<requirement>.
            menu.RequimentButtonsHolder = (RectTransform)Make.Child(t, "Requirements").transform;
            menu.ButtonPrefab = EditorPrefabs.NamedButton;
            // Close hides the menu by deactivating its GameObject directly; no method of the menu
            // is called.
            Make.Button(menu.transform, "Close", () => menu.gameObject.SetActive(false));
            // UiTaskListBastionSectionEditorPrefab, read on the next line, is not assigned in this
            // file and is used only after this Wire call.
            MainScene.Wire(tasks, 3);
            // A supply section's use-in-game checkbox (BastionSections/Section1/UiUseInGameToggle/Toggle).
            OnceButton(tasks.UiTaskListBastionSectionEditorPrefab.UiUseInGameToggle, "Toggle", "ToggleClick");
            tasks.gameObject.SetActive(false);
        }

        /// <summary>A checkbox of the editor (check mark, name, tooltip) whose click toggles it.</summary>
        static UiCharacterPropToggle PropToggle(Transform parent, string name)
        {
            // The checkbox's name serves three roles: the child object's name, the Toggle button's
            // parent, and the visible Name label text.
            var toggle = Make.Child<UiCharacterPropToggle>(parent, name);
            Make.Button(toggle.transform, "Toggle", toggle.ToggleClick);
            // The tooltip shows while the pointer is over the checkbox.
            var hover = toggle.gameObject.AddComponent<ButtonEventListener>();
            hover.OnPointerEnter += () => toggle.TooltipSetActive(true);
            hover.OnPointerExit += () => toggle.TooltipSetActive(false);
            toggle.CheckMark = Make.Child(toggle.transform, "CheckMark", typeof(Image));
            toggle.PropNameText = Make.Label(toggle.transform, "Name", name);
            toggle.ToolTipHolder = Make.Child(toggle.transform, "Tooltip");
            // The tooltip text starts empty, and its holder is hidden until the pointer enters.
            toggle.TooltipText = Make.Label(toggle.ToolTipHolder.transform, "Text", "");
            toggle.ToolTipHolder.SetActive(false);
            return toggle;
        }

        /// <summary>
        /// Builds the Bastion window in the same pattern as Characters: a sibling header, four tabs
        /// wired and hidden, and the icon-select window. Each starts inactive.
        /// </summary>
        static void BuildBastion(UiEditorManager ui, Transform mainUi)
        {
            var bastion = Make.Child<_UiBastionEditor>(mainUi, "Bastion");
            ui._UiBastionEditor = bastion;
            Transform t = bastion.transform;
            var header = Make.Child<UiBastionHeader>(mainUi, "BastionHeader");
            bastion.UiBastionHeader = header;
            header.SelectedColor = s_Selected;
            header.NotSelectedColor = s_NotSelected;
            header.UiInteractionPreviewButton = Make.Child<UiInteractionButton>(header.transform, "PreviewIcon");
            // The header's preview icon is filled by EditorPrefabs before its buttons are added.
            EditorPrefabs.FillInteractionButton(header.UiInteractionPreviewButton);
            header.UiPreviewButton = Make.Button(header.transform, "Preview", header.OnPreviewClick);
            header.UiMainProperitesButton = Make.Button(header.transform, "MainProperties", header.MainPropertiesClick);
            header.UiBastionItemsButton = Make.Button(header.transform, "BastionItems", header.BastionItemsClick);
            header.UiBattleSettingsButton = Make.Button(header.transform, "BattleSettings", header.BattleSettingsClick);
            header.UiAttacksButton = Make.Button(header.transform, "Attacks", header.AttacksClick);
            header.gameObject.SetActive(false);
            bastion.ItemsPaletteHolder = Make.Child(t, "ItemsPalette").transform;
            bastion.UiItemsPalettePrefab = EditorPrefabs.ItemsPalette;

            // The enum member MainProperites is used as spelled.
            var main = BastionTab<UiBastionEditorTabMainProperties>(t, "MainProperties", BastionEditorTab.MainProperites);
            var items = BastionTab<UiBastionEditorTabBastionItems>(t, "BastionItems", BastionEditorTab.BastionItems);
            // The items tab makes one button for each BastionItemsTab value; the battle tab does
            // the same for each BastionBattleConsequenceType value.
            items.UiTabButtons = TabButtons<BastionItemsTab>(items.transform, items.SelectTabClick);
            items.AddNewSubcategoryButtonHolder = Make.Button(items.transform, "AddSubcategory", items.AddNewSubcategoryClick).transform;
            items.AddNewButtonHolder = Make.Button(items.transform, "AddItem", items.AddNewItem).transform;
            Make.Button(items.transform, "ChangeIcon", items.ChangeIconClick);
            // The icon window ChangeIcon opens: Accept takes the chosen icon, Cancel closes it (Editor/UiBastionIconSelectWindow).
            var icons = Make.Child<UiBastionIconSelectWindow>(ui.transform, "UiBastionIconSelectWindow");
            ui.UiBastionIconSelectWindow = icons;
            Make.Button(icons.transform, "Accept", icons.AcceptClick);
            Make.Button(icons.transform, "Cancel", icons.CancelClick);
            MainScene.Wire(icons, 5);
            var battle = BastionTab<UiBastionEditorTabBattleSettings>(t, "BattleSettings", BastionEditorTab.BattleSettings);
            battle.UiTabButtons = TabButtons<BastionBattleConsequenceType>(battle.transform, battle.SelectTabClick);
            // AddLossButtonHolder stores the button's GameObject, while the other add-button
            // holders store its Transform.
            battle.AddLossButtonHolder = Make.Button(battle.transform, "AddLoss", battle.AddLossClick).gameObject;
            battle.AddNewBombardmentButtonHolder = Make.Button(battle.transform, "AddBombardment", battle.AddBombardmentClick).transform;
            var attacks = BastionTab<UiBastionEditorTabAttacks>(t, "Attacks", BastionEditorTab.Attacks);
            attacks.AddNewAttackButtonHolder = Make.Button(attacks.transform, "AddAttack", attacks.AddAttackClick).transform;
            attacks.AddBattleTickButtonHolder = Make.Button(attacks.transform, "AddBattleTick", attacks.AddBattleTick).transform;
            attacks.AttackSelectLabelsHolder = Make.Child(attacks.transform, "AttackList").transform;
            attacks.AttackSelectLabelsHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Attack";
            // The tab list order is main, items, battle, attacks, which is the order of the
            // header's tab buttons after Preview.
            bastion.UiTabs = new List<UiBastionEditorTab> { main, items, battle, attacks };
            foreach (UiBastionEditorTab tab in bastion.UiTabs)
            {
                MainScene.Wire(tab, 3);
                tab.gameObject.SetActive(false);
            }
            bastion.gameObject.SetActive(false);
        }

        static T BastionTab<T>(Transform parent, string name, BastionEditorTab which) where T : UiBastionEditorTab
        {
            T tab = Make.Child<T>(parent, name);
            tab.Tab = which;
            return tab;
        }

        /// <summary>A row of tab buttons, one a value of <typeparamref name="E"/> in its order; the n-th calls <paramref name="select"/>(n).</summary>
        static List<Button> TabButtons<E>(Transform parent, UnityEngine.Events.UnityAction<int> select)
        {
            var buttons = new List<Button>();
            Transform row = Make.Child(parent, "Tabs").transform;
            // Enum.GetValues returns values ordered by their underlying numbers. Each button is
            // named with value.ToString().
            foreach (E value in System.Enum.GetValues(typeof(E)))
            {
                // The index is copied inside the loop so each lambda captures its own value. For
                // three enum values, the buttons call select(0), select(1) and select(2).
                int index = buttons.Count;
                buttons.Add(Make.Button(row, value.ToString(), () => select(index)));
            }
            return buttons;
        }

        /// <summary>
        /// Builds the General Settings window: a sibling header with four buttons, four tabs wired
        /// and hidden, and the layer-row prefab hooks. Everything ends inactive.
        /// </summary>
        static void BuildGeneralSettings(UiEditorManager ui, Transform mainUi)
        {
            var settings = Make.Child<UiEditorGeneralSettings>(mainUi, "GeneralSettings");
            ui.UiEditorGeneralSettings = settings;
            Transform t = settings.transform;
            var header = Make.Child<UiGeneralSettingsHeader>(mainUi, "GeneralSettingsHeader");
            settings.UiHeader = header;
            header.SelectedColor = s_Selected;
            header.NotSelectedColor = s_NotSelected;
            header.UiMainTabButton = Make.Button(header.transform, "Main", header.MainTabButtonClick);
            header.UiAreasButton = Make.Button(header.transform, "Areas", header.AreasTabButtonClick);
            header.UiCharactersButton = Make.Button(header.transform, "Characters", header.CharactersTabButtonClick);
            header.UiAnimalsButton = Make.Button(header.transform, "Animals", header.AnimalsTabButtonClick);
            header.gameObject.SetActive(false);

            var main = SettingsTab<UiGeneralSettingsEditorTabMain>(t, "Main", GeneralSettingsEditorTab.Main);
            var areas = SettingsTab<UiGeneralSettingsEditorAreasTab>(t, "Areas", GeneralSettingsEditorTab.Areas);
            var characters = SettingsTab<UiGeneralSettingsEditorCharactersTab>(t, "Characters", GeneralSettingsEditorTab.Characters);
            var animals = SettingsTab<UiGeneralSettingsEditorAnimalsTab>(t, "Animals", GeneralSettingsEditorTab.Animals);
            // The animals tab keeps its own selected and not-selected colours for its Pigs and
            // Chickens buttons.
            animals.SelectedColor = s_Selected;
            animals.NotSelectedColor = s_NotSelected;
            animals.PigsButton = Make.Button(animals.transform, "Pigs", animals.PigsButtonClick);
            animals.ChickensButton = Make.Button(animals.transform, "Chickens", animals.ChickensButtonClick);
            animals.UiItemsPalettePrefab = EditorPrefabs.ItemsPalette;
            settings.UiTabs = new List<UiGeneralSettingsEditorTab> { main, areas, characters, animals };
            foreach (UiGeneralSettingsEditorTab tab in settings.UiTabs)
            {
                MainScene.Wire(tab, 3);
                tab.gameObject.SetActive(false);
            }
            // A layer's row (Main/LayerSettingsHolder/Layer1): the ids of the spawn point and the text event the layer starts with.
            UiLayerSettings layer = main.UiLayerSettingsPrefab;
            // The layer prefab's fields are hooked by method name through PersistentCall, rather
            // than by AddListener on a live object like the other fields in this file.
            PersistentCall.Add(layer.SpawnPointIdInputField, "onEndEdit", layer, "UpdateSpawnPointId");
            PersistentCall.Add(layer.TextEventIdInputField, "onEndEdit", layer, "UpdateTextEventId");
            main.LayerSettingsHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Layer";
            settings.gameObject.SetActive(false);
        }

        /// <summary>
        /// This is the General Settings counterpart of BastionTab: it makes the tab and sets its
        /// Tab value, constrained to UiGeneralSettingsEditorTab.
        /// </summary>
        static T SettingsTab<T>(Transform parent, string name, GeneralSettingsEditorTab which) where T : UiGeneralSettingsEditorTab
        {
            T tab = Make.Child<T>(parent, name);
            tab.Tab = which;
            return tab;
        }
    }
}
