// The scenario editor's canvas (Canvas, tagged MainCanvas; UiEditorManager on Canvas/Editor):
//   Editor/Header/ScenarioName, Tabs (the tab list: Scene, Characters, Items and crafting, Text events,
//                 Tasks, Bastion, General settings), Menu, SceneEditMode
//   Editor/PaletteNavigation/Enemies, Characters, TextEvents, Piles, CastleObjects, ScavengeObjects
//   Editor/Palette/Objects/<group>, <object>/Button   the objects to place; Delete, AddWaypoints, AddSearchPoints, BakeNavmesh
//   Editor/Properties/Labels/<group>/Items/<object>/Select   the placed objects; ObjectProperties: the selected one's
//                 position, rotation and scale fields (XPos ...), Delete, Center, Copy, MapMark, NodeTrigger ...;
//                 ObjectProperties/Content: its sections (an enemy's alert levels, a pile's contents, a waypoint's links,
//                 an interactive object's CorpsePilePanel/UiBurningTimeInputField ...)
//   Editor/UiNodeTriggerEditorWindow   the selected object's triggers: AddActivationRequirementButton, then Requirements/<requirement>;
//                 an effect's expression EffectsInputsHolder/UiTriggerEffectInputPrefab(Clone)/InputField, MapMarkLayerHolder/MapMarkLayerInputField
//   Editor/ViewOptions, SceneOptions, MapButton, Map
//   Editor/Menu/Save, SaveAs, Test, Publish (hidden while the platform is signed out), Exit, Quit, Back
//   Editor/SaveAs/Name, Save, Close        Editor/Publish/...
//   the tabs' windows under Editor/MainUi (EditorScene.TextEvents.cs, .Economy.cs, .Tabs.cs)
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static partial class EditorScene
    {
        /// <summary>The tab list's entries, in the order UiEditorManager.ChangeTab numbers them.</summary>
        static readonly string[] s_Tabs = { "Scene", "Characters", "Items and crafting", "Text events", "Tasks", "Bastion", "General settings" };

        /// <summary>
        /// Builds the whole editor UI under a new canvas. The steps run in this order: input, the
        /// manager's colours and prefabs, the header and scene panels, the tab windows, the
        /// overlays, the menu, tooltips, then wiring of the shared windows. Objects created later
        /// become later siblings, and uGUI draws later siblings on top. So the menu sits above
        /// MainUi and the overlays, and the Tooltips object (a direct child of the canvas) sits
        /// above the whole Editor object.
        /// </summary>
        static void BuildCanvas(SiegeEditorMainController main)
        {
            // The event system gets the editor's custom input module instead of taking one from
            // elsewhere, so clicks on this canvas go through CustomStandaloneInputModule.
            Make.EventSystem().gameObject.AddComponent<CustomStandaloneInputModule>();
            // FindObjectOfType returns the first active instance in the loaded scenes. This is the
            // module just added unless another CustomStandaloneInputModule already exists.
            main.InputModule = Object.FindObjectOfType<CustomStandaloneInputModule>();
            Canvas canvas = Make.Canvas("Canvas", "MainCanvas");
            GameObject editor = Make.Child(canvas.transform, "Editor");
            // The UiEditorManager on the Editor object is the hub: every builder below stores its
            // panels into fields of ui.
            var ui = editor.AddComponent<UiEditorManager>();
            ui.Canvas = canvas;
            // These two colours mark the current tab or mode button against the others. The grey
            // is 0.5 on each channel, with alpha defaulting to 1.
            ui.SelectedButtonColor = Color.white;
            ui.DefaultButtonColor = new Color(0.5f, 0.5f, 0.5f);
            Transform t = editor.transform;

            BuildHeader(ui, t);
            // The LayerEditorController is looked up among the children of main's parent.
            // BuildSceneEditing then assigns its UiEditorLayerSelect, so a missing controller ends
            // in a NullReferenceException there.
            BuildSceneEditing(ui, t, main.transform.parent.GetComponentInChildren<LayerEditorController>());
            ui.UiTagInputFieldDisplayPrefab = EditorPrefabs.TagInputFieldDisplay;
            ui.UiTagInputFieldBuildingDisplayPrefab = EditorPrefabs.TagInputFieldBuildingDisplay;
            ui.UiObjectButtonPrefab = EditorPrefabs.ObjectEditorButton;
            // MainUi parents every tab window. The tab builders below run while it is still
            // active, and the whole holder is hidden once afterwards.
            ui.MainUi = Make.Child(t, "MainUi");
            Transform mainUi = ui.MainUi.transform;
            BuildCharacters(ui, mainUi, main);
            BuildEconomy(ui, mainUi);
            BuildTextEvents(ui, mainUi);
            BuildTasks(ui, mainUi);
            BuildBastion(ui, mainUi);
            BuildGeneralSettings(ui, mainUi);
            // Hiding MainUi after all tab windows exist keeps their own active states intact while
            // none of them shows.
            ui.MainUi.SetActive(false);
            // ScreenBlock and ClickMask each carry an Image so they can catch raycasts when shown.
            // Both start inactive, like the terrain edit holder.
            ui.ScreenBlock = Make.Child(t, "ScreenBlock", typeof(Image));
            ui.ScreenBlock.SetActive(false);
            ui.UiClickMask = Make.Child(t, "ClickMask", typeof(Image));
            ui.UiClickMask.SetActive(false);
            ui.UiTerrainEditHolder = Make.Child(t, "TerrainEdit");
            ui.UiTerrainEditHolder.SetActive(false);
            // BuildMenu runs after MainUi and the overlays, so the menu, Save As and Publish
            // windows are later siblings and draw over them.
            BuildMenu(ui, t);
            // Tooltips go under the canvas rather than under Editor, and are created after Editor,
            // so a tooltip renders above every editor panel.
            TooltipManager tooltips = MainScene.Wire(Make.Child<TooltipManager>(canvas.transform, "Tooltips"), 2);
            // Each tooltip model maps to one prefab. A Label tooltip uses LabelTooltip, and a
            // LabelWithHeader tooltip uses LabelWithHeaderTooltip.
            tooltips.TooltipsPrefabs = new[]
            {
                new TooltipDictionary { TooltipModel = TooltipModel.Label, TooltipPrefab = MainScene.UiPrefab<LabelTooltipBehaviour>("LabelTooltip") },
                new TooltipDictionary { TooltipModel = TooltipModel.LabelWithHeader, TooltipPrefab = MainScene.UiPrefab<LabelWithHeaderTooltipBehaviour>("LabelWithHeaderTooltip") },
            };

            // The shared windows and drag images, made as the inspector fields name them; the windows start hidden.
            MainScene.Wire(ui, 6);
            // The amount window: the slider shows its amount, Accept adds it, ChangeMode switches to a random range typed in
            // RandomItemPanel/MinAmountTextField and MaxAmountTextField.
            UiEditorItemManage manage = ui.UiItemManage;
            // Every slider move passes the new float value to SliderSetAmount. Everything from
            // here on reads window fields of ui, so it must stay after the Wire call above.
            manage.Slider.onValueChanged.AddListener(manage.SliderSetAmount);
            // Accept, Decline and ChangeMode are created as children of the amount window, each
            // calling the matching method on it.
            Make.Button(manage.transform, "Accept", manage.Accept);
            Make.Button(manage.transform, "Decline", manage.Decline);
            Make.Button(manage.transform, "ChangeMode", manage.ChangeMode);
            // SetParent with worldPositionStays false keeps the fields' local position, rotation
            // and scale. They therefore sit inside RandomItemPanel as laid out and show or hide
            // with it.
            manage.MinAmountTextField.transform.SetParent(manage.RandomItemPanel.transform, false);
            manage.MaxAmountTextField.transform.SetParent(manage.RandomItemPanel.transform, false);
            // onEndEdit fires when typing ends, not on each keystroke, and passes the typed string
            // to the min and max update methods.
            manage.MinAmountTextField.onEndEdit.AddListener(manage.UpdateInputRandomFieldMinValue);
            manage.MaxAmountTextField.onEndEdit.AddListener(manage.UpdateInputRandomFieldMaxValue);
            // The effect input is a prefab that the trigger window clones per effect. Its binding
            // therefore uses PersistentCall.Add rather than AddListener, because a runtime
            // listener is not serialized and Instantiate would not copy it to clones.
            UiTriggerEffectInput effect = ui.UiNodeTriggerEditorWindow.UiTriggerEffectInputPrefab;
            effect.NameText = EditorPrefabs.Tmp(effect.transform, "Name");
            PersistentCall.Add(effect.InputField, "onEndEdit", effect, "UpdateSpecialExpression");
            UiNodeTriggerEditorWindow trigger = ui.UiNodeTriggerEditorWindow;
            // This click handler opens the requirement adding path; the context menu configured
            // below holds the requirement buttons.
            trigger.AddActivationRequirementButton.onClick.AddListener(trigger.AddActivationTaskRequirementClick);
            // The map marks' layer (shown when the object has marks): MapMarkLayerHolder/MapMarkLayerInputField.
            trigger.MapMarkLayerInputField.transform.SetParent(trigger.MapMarkLayerHolder.transform, false);
            // The typed layer index reaches the window through UpdateLayerIndex when editing ends.
            trigger.MapMarkLayerInputField.onEndEdit.AddListener(trigger.UpdateLayerIndex);
            // The context menu makes its requirement entries from NamedButton and places them
            // under the trigger window's Requirements child.
            trigger.UiAddTaskRequirementContextMenu.ButtonPrefab = EditorPrefabs.NamedButton;
            trigger.UiAddTaskRequirementContextMenu.RequimentButtonsHolder = (RectTransform)Make.Child(trigger.transform, "Requirements").transform;
            // A map mark's row (UiMapMarkEditorWindow/LabelsHolder/UiMapMarkLabelPrefab(Clone)): its text is typed in
            // UiTagInputFieldDisplay/InputField, ChangeIcon opens the icon window, DeleteButton removes the mark.
            UiMapMarkLabel mark = ui.UiMapMarkEditorWindow.UiMapMarkLabelPrefab;
            OnceButton(mark, "ChangeIcon", "ChangeIconClick");
            // The row's text edit is handled by the nested UiTagInputFieldDisplay's OnEdit, not by
            // the mark row itself. The binding goes through PersistentCall.Add since the row is a
            // cloned prefab.
            PersistentCall.Add(mark.UiTagInputFieldDisplay.InputField, "onEndEdit", mark.UiTagInputFieldDisplay, "OnEdit");
            // The icon window (a building component's or a workshop building's icon): a tile, named after its icon
            // (IconsHolder/GUI_Icon_Craft, BackgroundsHolder/GUI_IconButton_Blue), is picked by its SelectIconButton; AcceptButton
            // keeps the choice, CancelButton drops it. The tiles are the kept prefab the other icon windows show too.
            UiInteractionIconSelectWindow icons = ui.UiInteractionIconSelectWindow;
            // Accept and Cancel are plain children of the icon window, so a direct AddListener is
            // enough for them.
            Make.Button(icons.transform, "AcceptButton", icons.AcceptClick);
            Make.Button(icons.transform, "CancelButton", icons.CancelClick);
            OnceButton(icons.UiItemIconSelectPrefab, "SelectIconButton", "SelectIconClick");
            Once<NamedByIconPath>(icons.UiItemIconSelectPrefab);
            // A recipe's description window: UiFirstRecipeToggle/Toggle switches between the item's description and the one
            // typed in TagInputFieldHolder/UiTagInputFieldDisplay(Clone)/Input; AcceptButton closes it.
            UiRecipeDescriptionEditWindow description = ui.UiRecipeDescriptionEditWindow;
            // The Toggle button lives under UiFirstRecipeToggle, and its click goes to that toggle
            // component's ToggleClick, not to the window.
            Make.Button(description.UiFirstRecipeToggle.transform, "Toggle", description.UiFirstRecipeToggle.ToggleClick);
            Make.Button(description.transform, "AcceptButton", description.AcceptClick);
            // The ten shared windows are hidden only after all the wiring above, so every setup
            // step ran on active objects. Hiding a window does not remove its listeners.
            foreach (Component window in new Component[]
            {
                ui.UiInteractionIconSelectWindow, ui.UiRecipeDescriptionEditWindow, ui.UiTextEventSketchSelectWindow, ui.UiBastionIconSelectWindow,
                ui.UiItemIconSelectWindow, ui.UiNodeTriggerEditorWindow, ui.UiMapMarkEditorWindow, ui.UiItemManage, ui.UiWindowBastion, ui.UiBastionBattle,
            })
                window.gameObject.SetActive(false);
        }

        /// <summary>The header: the scenario's name, the list of editor tabs, the menu button and the scene edit mode switch.</summary>
        static void BuildHeader(UiEditorManager ui, Transform t)
        {
            ui.UiHeader = Make.Child(t, "Header");
            Transform h = ui.UiHeader.transform;
            ui.ModName = Make.Child<InputField>(h, "ScenarioName");
            // A legacy InputField shows nothing without a textComponent, so a Text child is made
            // and assigned.
            ui.ModName.textComponent = Make.Child<Text>(ui.ModName.transform, "Text");
            // The scenario name is only displayed in the header; readOnly stops typing into the
            // field.
            ui.ModName.readOnly = true;

            ui.TabDropdown = Make.Child<Dropdown>(h, "Tabs");
            // Options are appended in s_Tabs order, so the index passed to ChangeTab is the
            // position in that array. For example, picking "Text events" passes 3.
            foreach (string tab in s_Tabs) ui.TabDropdown.options.Add(new Dropdown.OptionData(tab));
            // Dropdown fires onValueChanged only when the value changes. With the initial value 0,
            // choosing "Scene" again calls nothing.
            ui.TabDropdown.onValueChanged.AddListener(ui.ChangeTab);

            Make.Button(h, "Menu", ui.OpenMenuOptions);
            Button editMode = Make.Button(h, "SceneEditMode", ui.SceneEditModeButtonClick);
            // The label starts as "Scene edit mode: OFF"; the mode's click handler is the one that
            // can change it.
            ui.SceneEditModeButtonText = Make.Label(editMode.transform, "Text", "Scene edit mode: OFF");
        }
    }
}

namespace Start
{
    public static partial class EditorScene
    {
        /// <summary>The scene editing panels: the object palette and its navigation, the properties panel, the view options, the map and the layer buttons.</summary>
        static void BuildSceneEditing(UiEditorManager ui, Transform t, LayerEditorController layer)
        {
            // These three holders parent the in-scene object buttons and the lines and paths drawn
            // for waypoints.
            ui.GameViewButtonsHolder = Make.Child(t, "GameViewButtons").transform;
            ui.WaypointLinesHolder = Make.Child(t, "WaypointLines").transform;
            ui.WaypointPathsHolder = Make.Child(t, "WaypointPaths").transform;

            var camOptions = Make.Child<UiEditorHeaderOptions>(t, "ViewOptions");
            ui.UiEditorCameraOptions = camOptions;
            Transform c = camOptions.transform;
            // Each button passes its position in the list. Move calls
            // SetTransformMoveTypeClick(0), Rotate calls (1) and Scale calls (2). Likewise Global
            // and Local pass 0 and 1, and Pivot and Center pass 0 and 1.
            camOptions.TransformTypeGroup = ButtonGroup(c, "TransformType", camOptions, "SetTransformMoveTypeClick", "Move", "Rotate", "Scale");
            camOptions.TransformSpaceGroup = ButtonGroup(c, "TransformSpace", camOptions, "SetSpaceOptionClick", "Global", "Local");
            camOptions.TransformPivotGroup = ButtonGroup(c, "TransformPivot", camOptions, "SetPivotOptionClick", "Pivot", "Center");
            // Each of these four buttons uses its name as its text, for example "Navmesh", and
            // calls its own handler on the view options.
            camOptions.ObjectsOutlineButton = HeaderButton(c, "ObjectsOutline", camOptions.ObjectsOutlineButtonClick);
            camOptions.ValidateNavmeshButton = HeaderButton(c, "ValidateNavmesh", camOptions.ValidateNavmeshClick);
            camOptions.NavmeshButton = HeaderButton(c, "Navmesh", camOptions.NavmeshButtonClick);
            camOptions.ObjectButtonsVisibilityButton = HeaderButton(c, "ObjectButtons", camOptions.ObjectsButtonVisibilityClick);

            var sceneOptions = Make.Child<UiEditorSceneOptions>(t, "SceneOptions");
            ui.UiEditorSceneOptions = sceneOptions;
            // The scene options make their toggles from OptionsToggle under the Options holder.
            // Each ToggleParams below gives one toggle's text and on and off actions.
            sceneOptions.UiEditorOptionsTogglePrefab = EditorPrefabs.OptionsToggle;
            sceneOptions.OptionsHolder = Make.Child(sceneOptions.transform, "Options").transform;
            // Turning on "Piles" calls ShowPiles(true) and turning it off calls ShowPiles(false);
            // the waypoint entries work the same way.
            sceneOptions.ToggleParams = new[]
            {
                Toggle("Piles", sceneOptions.ShowPiles),
                Toggle("Waypoint lines", sceneOptions.ShowWaypointsLines),
                Toggle("Waypoint paths", sceneOptions.ShowWaypointsPaths),
            };
            Make.Button(sceneOptions.transform, "View", sceneOptions.ViewButtonClick);

            var palette = Make.Child<UiEditorObjectPalette>(t, "Palette");
            ui.UiEditorObjectsPalette = palette;
            palette.UiObjectItemPrefab = EditorPrefabs.PaletteItem;
            palette.HeaderTextPrefab = EditorPrefabs.PaletteHeader;
            palette.ObjectItemsHolder = Make.Child(palette.transform, "Objects").transform;
            // onValueChanged fires on every keystroke, so the palette filters its objects as the
            // search text is typed.
            palette.SearchForPrefabInputField = EditorPrefabs.TmpInput(palette.transform, "Search");
            palette.SearchForPrefabInputField.onValueChanged.AddListener(palette.UpdateOnInputValueChanged);
            // The palette's enemy toggle settings cover only waypoint lines and paths, each routed
            // to the palette's own show methods.
            palette.EnemyToggleParams = new List<ToggleParams> { Toggle("Waypoint lines", palette.ShowWaypointsLinesClick), Toggle("Waypoint paths", palette.ShowWaypointsPathsClick) };
            // The two toggles are clones of the same OptionsToggle prefab the scene options use,
            // renamed so they can be found by name.
            palette.UiToggles = new List<UiEditorOptionsToggle>
            {
                OptionsToggle(palette.transform, "WaypointLinesToggle"),
                OptionsToggle(palette.transform, "WaypointPathsToggle"),
            };
            // The four tool buttons call palette modes and actions: deleting objects, adding
            // waypoints, adding search points and baking the navmesh.
            Make.Button(palette.transform, "Delete", palette.DeleteObjectsModeClick);
            Make.Button(palette.transform, "AddWaypoints", palette.AddWaypointsClick);
            Make.Button(palette.transform, "AddSearchPoints", palette.AddSearchPointsClick);
            Make.Button(palette.transform, "BakeNavmesh", palette.BakeNavmeshClick);

            var nav = Make.Child<UiObjectsPaletteNavigation>(t, "PaletteNavigation");
            ui.UiObjectsPaletteNavigation = nav;
            // Each navigation button is kept in a field as well as wired, so the navigation can
            // reach the buttons themselves later.
            nav.EnemiesButton = Make.Button(nav.transform, "Enemies", nav.EnemiesButtonClick);
            nav.CharactersButton = Make.Button(nav.transform, "Characters", nav.CharactersButtonClick);
            nav.TextEventsButton = Make.Button(nav.transform, "TextEvents", nav.TextEventsButtonClick);
            nav.PilesButton = Make.Button(nav.transform, "Piles", nav.PilesButtonClick);
            nav.CastleObjectsButton = Make.Button(nav.transform, "CastleObjects", nav.CastleObjectsButtonClick);
            nav.ScavengeObjectsButton = Make.Button(nav.transform, "ScavengeObjects", nav.ScavengeObjectsButtonClick);
            nav.LayersHolder = Make.Child(nav.transform, "Layers");
            var layerSelect = Make.Child<UiEditorLayerSelect>(nav.LayersHolder.transform, "LayerSelect");
            layerSelect.UiObjectLayerButtonPrefab = EditorPrefabs.ObjectLayerButton;
            // The layer select's own RectTransform holds its layer buttons, so buttons made from
            // ObjectLayerButton become its direct children.
            layerSelect.UiObjectLayerButtonsHolder = (RectTransform)layerSelect.transform;
            // The layer controller found in BuildCanvas receives the layer select here; with no
            // controller this assignment throws.
            layer.UiEditorLayerSelect = layerSelect;

            BuildPropertiesPanel(ui, t);
            BuildMap(ui, t);
        }

        /// <summary>
        /// Builds one toggle setting. The text doubles as the tooltip, and On and Off are new
        /// SiegeEvents whose listeners call the setter with true or false. For example,
        /// Toggle("Piles", ShowPiles) calls ShowPiles(true) on On.
        /// </summary>
        static ToggleParams Toggle(string text, UnityEngine.Events.UnityAction<bool> set)
        {
            var p = new ToggleParams { ToggleText = text, TooltipText = text, On = new SiegeEvent(), Off = new SiegeEvent() };
            p.On.AddListener(() => set(true));
            p.Off.AddListener(() => set(false));
            return p;
        }

        static UiEditorOptionsToggle OptionsToggle(Transform parent, string name)
        {
            // Instantiate appends "(Clone)" to the copy's name, so the name is set afterwards to
            // give the toggle a fixed name, such as WaypointLinesToggle.
            var toggle = Object.Instantiate(EditorPrefabs.OptionsToggle, parent);
            toggle.name = name;
            return toggle;
        }

        /// <summary>A header button (icon, sprites for its states, pointer events) whose click calls <paramref name="onClick"/>.</summary>
        static UiEditorInteractionButton HeaderButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            Button b = Make.Button(parent, name, onClick);
            // The interaction button reuses the Button's own Image as its background and gets a
            // new Icon image and TMP Text child.
            var ib = b.gameObject.AddComponent<UiEditorInteractionButton>();
            ib.BackgroundImage = b.GetComponent<Image>();
            ib.IconImage = Make.Child<Image>(b.transform, "Icon");
            ib.TMPText = EditorPrefabs.Tmp(b.transform, "Text");
            // The button's label is its object name, so HeaderButton(c, "Navmesh", ...) shows
            // "Navmesh" as text.
            ib.TextInside = name;
            ib.RenderType = EditorInteractionButtonType.Text;
            // A ButtonEventListener is added on the same object, giving the interaction button its
            // pointer events.
            ib.ButtonEventListener = b.gameObject.AddComponent<ButtonEventListener>();
            return ib;
        }

        /// <summary>A group of header buttons of which one is on; the n-th calls <paramref name="method"/>(n).</summary>
        static UiEditorInteractionButtonGroup ButtonGroup(Transform parent, string name, Component target, string method, params string[] buttons)
        {
            var group = Make.Child<UiEditorInteractionButtonGroup>(parent, name);
            for (int i = 0; i < buttons.Length; i++)
            {
                // The copy is needed because a C# for loop variable is shared across iterations.
                // Capturing i directly would make every button pass buttons.Length, for example 3
                // for Move, Rotate and Scale.
                int index = i;
                // GetMethod finds only a public method with this exact name. A missing name gives
                // null, and that fails only on click, when Invoke is called on it.
                var mi = target.GetType().GetMethod(method);
                // Each button invokes the method on target with its boxed index as the single
                // argument, and is added to the group in list order.
                group.ButtonGroup.Add(HeaderButton(group.transform, buttons[i], () => mi.Invoke(target, new object[] { index })));
            }
            return group;
        }

        /// <summary>The properties panel: the hierarchy of placed objects and the selected objects' properties.</summary>
        static void BuildPropertiesPanel(UiEditorManager ui, Transform t)
        {
            var panel = Make.Child<UiPropertiesPanel>(t, "Properties");
            ui.UiPropertiesPanel = panel;
            Transform p = panel.transform;
            panel.LabelsHolder = Make.Child(p, "Labels").transform;
            panel.SearchForObjectInputField = EditorPrefabs.TmpInput(p, "Search");
            // The object list search reruns on each keystroke, not at end of editing.
            panel.SearchForObjectInputField.onValueChanged.AddListener(panel.UpdateOnInputValueChanged);
            panel.ObjectListPanelScrollRect = Make.Child<ScrollRect>(p, "ObjectList");
            // The ScrollRect scrolls nothing until its content is set, so a Content child is made
            // and assigned.
            panel.ObjectListPanelScrollRect.content = (RectTransform)Make.Child(panel.ObjectListPanelScrollRect.transform, "Content").transform;
            panel.UiScrollRectObjectProperties = Make.Child<UiScrollRectObjectProperties>(p, "ObjectProperties");
            panel.UiScrollRectObjectProperties.Header = EditorPrefabs.Tmp(panel.UiScrollRectObjectProperties.transform, "Header");
            panel.UiScrollRectObjectProperties.BaseOptionsHolder = Make.Child(panel.UiScrollRectObjectProperties.transform, "BaseOptions").transform;
            // The properties view keeps the selected object's common fields (BaseOptions) apart
            // from its kind-specific sections (Content).
            panel.UiScrollRectObjectProperties.ContentHolder = Make.Child(panel.UiScrollRectObjectProperties.transform, "Content").transform;
            ui.UiEditorBaseOptionsPanelPrefab = EditorPrefabs.BaseObjectsOptions;
            panel.UiHierarchyLabelPrefab = EditorPrefabs.HierarchyLabel;
            // The selected object's sections (an enemy's alert levels and waypoints, a pile's contents, a waypoint's links ...).
            MainScene.Wire(panel, 6);
            // This path reads a prefab nested inside the enemy label prefab that the Wire call
            // filled. The alert level buttons are cloned from it, so its click uses
            // PersistentCall.Add.
            UiEnemyAlertLevelButton alertLevel = panel.UiEnemyLabelPrefab.UiEnemyAlertLevelPrefab.UiButtonPrefab;
            PersistentCall.Add(alertLevel.Button, "onClick", alertLevel, "OnClick");
            // An enemy's and a waypoint's chance to go to a waypoint (MoveTo rows' PercentInput), a waypoint's stand times
            // (UiStandOptionsPrefab(Clone)/MinInputField, MaxInputField).
            UiMoveToEnemy moveToEnemy = panel.UiEnemyLabelPrefab.UiMoveToEnemyPrefab;
            // Enemies and waypoints each have their own MoveTo row prefab, and both call
            // OnPercentInputFieldEndEdit when the percentage is typed.
            PersistentCall.Add(moveToEnemy.PercentInput, "onEndEdit", moveToEnemy, "OnPercentInputFieldEndEdit");
            UiMoveToWaypoint moveToWaypoint = panel.UiWaypointLabelPrefab.UiMoveToPrefab;
            PersistentCall.Add(moveToWaypoint.PercentInput, "onEndEdit", moveToWaypoint, "OnPercentInputFieldEndEdit");
            UiStandOptionsInput stand = panel.UiWaypointLabelPrefab.UiStandOptionsPrefab;
            // A waypoint's minimum and maximum stand times are set by separate handlers on the
            // same stand options prefab.
            PersistentCall.Add(stand.MinInputField, "onEndEdit", stand, "UpdateMinStandTime");
            PersistentCall.Add(stand.MaxInputField, "onEndEdit", stand, "UpdateMaxStandTime");
            // The interactive and text event property sections are prefabs nested inside their
            // label prefabs, configured once here for every later clone.
            BuildInteractiveProperties(panel.UiInteractiveObjectLabelPrefab.UiInteractivePropertiesPrefab);
            TextEventTriggerProperties(panel.UiTextEventLabelPrefab.UiTextEventPropertiesPrefab);
        }

        /// <summary>
        /// An interactive object's sections, each its fields in its panel (shown for the object's kind):
        /// WaterPanel/UiStartAmountInputField, CorpsePilePanel/UiBurningTimeInputField, HangmanPanel/UiHangmanMinTimeInputField
        /// and UiHangmanMaxTimeInputField, DemolishPanel/UiInteractionTimeInputField; the fields' end of editing sets the value.
        /// </summary>
        static void BuildInteractiveProperties(UiInteractiveProperties p)
        {
            // The panels are dictionary keys. The collection initializer uses Add, so two fields
            // pointing at the same panel throw ArgumentException, and a null panel throws
            // ArgumentNullException.
            Sections(new Dictionary<GameObject, Component[]>
            {
                { p.WaterPanel, new Component[] { p.UiStartAmountInputField, p.InfiniteAmountCheckmarkHolder } },
                { p.CorpsePilePanel, new Component[] { p.UiBurningTimeInputField, p.EnableCrowsCheckmarkHolder, p.CorpseDistrictDropdown } },
                { p.HangmanPanel, new Component[] { p.UiHangmanMinTimeInputField, p.UiHangmanMaxTimeInputField, p.HangmanDistrictDropdown } },
                { p.DemolishPanel, new Component[] { p.UiInteractionTimeInputField, p.RequireItemDropdown, p.DemolishDistrictDropdown } },
                { p.DestinationObjectPanel, new Component[] { p.DestinationInputsHolder } },
                { p.ChangeItemObjectPanel, new Component[] { p.ChangeItemInteractionTimeHolder, p.ChangeItemStartDropdown, p.ChangeItemEndDropdown } },
                { p.ScavengeSpawnerPanel, new Component[] { p.ScavegeSpawnerCameraYRotationHolder } },
            });
            // In this method only the five typed fields get end-of-edit handlers. Water's start
            // amount, for example, goes through TryChangeStartAmount.
            PersistentCall.Add(p.UiStartAmountInputField, "onEndEdit", p, "TryChangeStartAmount");
            PersistentCall.Add(p.UiBurningTimeInputField, "onEndEdit", p, "UpdateBurningTime");
            PersistentCall.Add(p.UiHangmanMinTimeInputField, "onEndEdit", p, "UpdateMinTimeHangman");
            PersistentCall.Add(p.UiHangmanMaxTimeInputField, "onEndEdit", p, "UpdateMaxTimeHangman");
            PersistentCall.Add(p.UiInteractionTimeInputField, "onEndEdit", p, "UpdateInteractionTimeMultiplier");
        }

        /// <summary>The map preview and the header button that opens it.</summary>
        static void BuildMap(UiEditorManager ui, Transform t)
        {
            ui.UiMapButton = Make.Child<UiInteractionButton>(t, "MapButton");
            EditorPrefabs.FillInteractionButton(ui.UiMapButton);
            var map = Make.Child<UiMap>(t, "Map");
            ui.UiMap = map;
            map.MapHolder = Make.Child(map.transform, "MapHolder");
            // The map preview starts closed: MapHolder, with the image, mask and buttons, is
            // hidden until the map is opened.
            map.MapHolder.SetActive(false);
            map.MapImageHolder = (RectTransform)Make.Child(map.MapHolder.transform, "MapImageHolder").transform;
            map.MapImageRect = (RectTransform)Make.Child(map.MapImageHolder, "MapImage").transform;
            // Rotation and placement use the same rect, so the image and the layers under it turn
            // and move together.
            map.MapImageRotationRect = map.MapImageRect;
            map.Map = map.MapImageRect.gameObject.AddComponent<Image>();
            map.MaskRect = (RectTransform)Make.Child(map.MapHolder.transform, "Mask").transform;
            // Clicks on the map are tested against the mask rect, the visible area, rather than
            // the whole image.
            map.ClickRaycastRect = map.MaskRect;
            map.CloseButton = Make.Button(map.MapHolder.transform, "Close", map.CloseDebugMap);
            map.ZoomButton = Make.Button(map.MapHolder.transform, "Zoom", null);
            map.CompassRoseButton = Make.Button(map.MapHolder.transform, "CompassRose", null);
            // The three layers are children of the map image, so their contents follow its moves
            // and rotation. AllLayers keeps them in order 0, 1, 2.
            map.Layer0 = Make.Child(map.MapImageRect, "Layer0").transform;
            map.Layer1 = Make.Child(map.MapImageRect, "Layer1").transform;
            map.Layer2 = Make.Child(map.MapImageRect, "Layer2").transform;
            map.AllLayers = new[] { map.Layer0, map.Layer1, map.Layer2 };
            // Both map button fields refer to the single MapButton created above.
            map.UiMapButton = ui.UiMapButton;
            map.UiSecondMapButton = ui.UiMapButton;
            MainScene.Wire(map, 3);
        }

        /// <summary>The editor menu (Save, Save As, Test, Publish, Exit, Quit, Back) and its Save As and Publish windows.</summary>
        static void BuildMenu(UiEditorManager ui, Transform t)
        {
            var menu = Make.Child<UiEditorMenuOptions>(t, "Menu");
            ui.UiEditorMenuOptions = menu;
            menu.UiEditorBlockPrefab = EditorPrefabs.ScreenBlock;
            // With BlockEditorCamera set, the open menu also blocks the editor camera, besides
            // showing a ScreenBlock clone.
            menu.BlockEditorCamera = true;
            Transform m = menu.transform;
            menu.SaveButton = Make.Button(m, "Save", menu.SaveClick);
            // The Save and Publish buttons each get a tooltip component kept in a field, used for
            // their inactive state.
            menu.SaveButtonInactiveTooltip = menu.SaveButton.gameObject.AddComponent<UiTextTooltip>();
            Make.Button(m, "SaveAs", menu.SaveAsClick);
            Make.Button(m, "Test", menu.TestClick);
            menu.PublishButton = Make.Button(m, "Publish", menu.PublishClick);
            menu.PublishButtonInactiveTooltip = menu.PublishButton.gameObject.AddComponent<UiTextTooltip>();
            Make.Button(m, "Exit", menu.ExitClick);
            Make.Button(m, "Quit", menu.CloseGameClick);
            Make.Button(m, "Back", menu.BackClick);

            var saveAs = Make.Child<UiEditorSaveAsWindow>(t, "SaveAs");
            menu.UiSaveAsWindow = saveAs;
            saveAs.UiEditorBlockPrefab = EditorPrefabs.ScreenBlock;
            saveAs.FilenameInputField = EditorPrefabs.TmpInput(saveAs.transform, "Name");
            // The name field's handler runs on every keystroke, so the Save As window reacts to
            // the name as it is typed.
            saveAs.FilenameInputField.onValueChanged.AddListener(saveAs.OnInputFieldFolderNameValueChanged);
            saveAs.SaveButton = Make.Button(saveAs.transform, "Save", saveAs.SaveClick);
            saveAs.SaveButtonTooltip = saveAs.SaveButton.gameObject.AddComponent<UiTextTooltip>();
            // The Save As tooltip component starts disabled.
            saveAs.SaveButtonTooltip.enabled = false;
            Make.Button(saveAs.transform, "Close", saveAs.CloseClick);
            // Save As and Publish are siblings of the menu under Editor, not its children, so each
            // is hidden on its own here.
            saveAs.gameObject.SetActive(false);

            var publish = Make.Child<UiPublicToWorkshopWindow>(t, "Publish");
            menu.UiPublishToWorkshopWindow = publish;
            publish.UiEditorBlockPrefab = EditorPrefabs.ScreenBlock;
            // The Upload and Update tab buttons use the same white and grey as the manager's tab
            // buttons to show which tab is active.
            publish.SelectedColor = Color.white;
            publish.NotSelectedColor = new Color(0.5f, 0.5f, 0.5f);
            Transform w = publish.transform;
            publish.UiUploadTabButton = Make.Button(w, "UploadTab", publish.UploadTabButtonClick);
            publish.UiUpdateTabButton = Make.Button(w, "UpdateTab", publish.UpdateTabButtonClick);
            // Upload and Update each hold their own inputs: title, description, thumbnail and
            // Browse for uploading, and the Id field for updating.
            publish.UploadInputHolder = (RectTransform)Make.Child(w, "Upload").transform;
            publish.UpdateInputHolder = (RectTransform)Make.Child(w, "Update").transform;
            publish.TitleInputField = EditorPrefabs.TmpInput(publish.UploadInputHolder, "Title");
            // Title, description and thumbnail are passed on to the window when editing ends, not
            // on each keystroke.
            publish.TitleInputField.onEndEdit.AddListener(publish.OnTitleInputFieldEndEdit);
            publish.DescriptionInputField = EditorPrefabs.TmpInput(publish.UploadInputHolder, "Description");
            publish.DescriptionInputField.onEndEdit.AddListener(publish.OnDescriptionInputFieldEndEdit);
            publish.ThumbnailUrlInputField = EditorPrefabs.TmpInput(publish.UploadInputHolder, "Thumbnail");
            publish.ThumbnailUrlInputField.onEndEdit.AddListener(publish.OnThumbnailUrlInputFieldEndEdit);
            Make.Button(publish.UploadInputHolder, "Browse", publish.BrowseButtonClick);
            publish.IdInputField = EditorPrefabs.TmpInput(publish.UpdateInputHolder, "Id");
            publish.UploadButton = Make.Button(w, "UploadButton", publish.UploadButtonClick);
            publish.UpdateButton = Make.Button(w, "UpdateButton", publish.UpdateButtonClick);
            Make.Button(w, "Close", publish.CloseWindow);
            publish.gameObject.SetActive(false);
            // The menu is hidden last, after both of its windows exist and are hidden.
            menu.gameObject.SetActive(false);
        }
    }
}
