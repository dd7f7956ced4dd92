// The scenario editor's text events tab:
//   Editor/MainUi/TextEvents                       the list of events (UiEditorTextEvents): New, Sort, Search
//   Editor/MainUi/TextEvents/List/Event1, Event2 ... one a text event: Select, Delete
//   Editor/MainUi/TextEvents/Edit                  the selected event's node graph (UiTextEventEdit):
//                                                  Test, NewNode, NewTradeNode, Copy, Unlink, Delete, ZoomIn, ZoomOut
//   Editor/MainUi/TextEvents/Edit/Graph/Content/Nodes/Node1, Node2 ... the root node, the any node, then the event's nodes
//   Editor/MainUi/TextEvents/Edit/NodeEdit, RootNodeEdit, AnyNodeEdit   the selected node's properties; a node's
//                                                  AddNewRequirementButton and AddNewConsequenceButton open the lists
//                                                  NodeEdit/AddRequirement/<requirement> and AddConsequence/<consequence>;
//                                                  its rows RequirementsContentHolder/Requirement1/{EditButton, Delete},
//                                                  ConsequencesContentHolder/Consequence1/..., LinksContentHolder/Link1/
//                                                  {UiMoveUpButton, UiMoveDownButton}; ImagesHolder/ChangeBackgroundImageButton
//   Editor/UiRequirementEditWindowPrefab(Clone), Editor/UiConsequenceEditWindowPrefab(Clone)   a row's Edit: its fields, Close
//   Editor/MainUi/TextEvents/Edit/UiNodeItemContextMenu(Clone)/Buttons/<entry>/Button   a node's menu (a right click on it): Copy event ...
//   Editor/TestPlay                                the test run's text-event window, with BackToEditor and Reset
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class EditorScene
    {
        static void BuildTextEvents(UiEditorManager ui, Transform mainUi)
        {
            var events = Make.Child<UiEditorTextEvents>(mainUi, "TextEvents");
            ui.UiEditorTextEvents = events;
            Transform t = events.transform;
            events.RootNodeManager = Make.Root<RootNodeManager>("RootNodeManager");
            Make.Button(t, "New", events.CreateNewTextEvent);
            Make.Button(t, "Sort", events.SortEventsByID);
            EditorPrefabs.TmpInput(t, "Search").onValueChanged.AddListener(events.UpdateOnInputValueChanged);
            events.UiTextEventsListScrollRect = Make.Child<ScrollRect>(t, "List");
            events.UiRootNodeItemsHolder = events.UiTextEventsListScrollRect.transform;
            events.UiTextEventsListScrollRect.content = (RectTransform)events.UiRootNodeItemsHolder;
            events.UiRootNodeItemsHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Event";
            events.UiRootNodeLabelItemPrefab = EditorPrefabs.RootNodeLabelItem;
            events.MusicPanel = Make.Child(t, "Music");
            events.MusicNameText = EditorPrefabs.Tmp(events.MusicPanel.transform, "Name");
            Make.Button(events.MusicPanel.transform, "Stop", events.StopMusicClick);
            events.SoundPanel = Make.Child(t, "Sound");
            events.SoundNameText = EditorPrefabs.Tmp(events.SoundPanel.transform, "Name");
            Make.Button(events.SoundPanel.transform, "Stop", events.StopSoundClick);

            var edit = Make.Child<UiTextEventEdit>(t, "Edit");
            events.UiTextEventEdit = edit;
            edit.UiEditorTextEvents = events;
            Transform e = edit.transform;
            Make.Button(e, "Test", edit.LaunchTest);
            Make.Button(e, "NewNode", edit.CreateNewNode);
            Make.Button(e, "NewTradeNode", edit.CreateNewTradeNode);
            Make.Button(e, "Copy", edit.CopySelectedNodes);
            Make.Button(e, "Unlink", edit.UnlinkSelectedNodes);
            Make.Button(e, "Delete", edit.DeleteSelectedNodesWithConfirmation);
            edit.ZoomInButton = Make.Button(e, "ZoomIn", edit.ZoomInClick);
            edit.ZoomOutButton = Make.Button(e, "ZoomOut", edit.ZoomOutClick);

            edit.TextEventEditRect = Make.Child<TextEventEditRect>(e, "Graph");
            ((RectTransform)edit.TextEventEditRect.transform).sizeDelta = new Vector2(1200f, 800f);
            edit.TextEventEditRect.SelectionBox = (RectTransform)Make.Child(edit.TextEventEditRect.transform, "SelectionBox", typeof(Image)).transform;
            edit.TextEventEditRect.SelectionBox.gameObject.SetActive(false);
            edit.ContentHolder = (RectTransform)Make.Child(edit.TextEventEditRect.transform, "Content").transform;
            edit.ContentHolder.sizeDelta = new Vector2(8000f, 8000f);
            edit.TextEventEditRect.content = edit.ContentHolder;
            edit.Pivot = (RectTransform)Make.Child(edit.ContentHolder, "Pivot").transform;
            edit.NodesRectHolder = (RectTransform)Make.Child(edit.ContentHolder, "Nodes").transform;
            edit.NodesRectHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Node";
            edit.NodeConnectionsController = Make.Child<NodeConnectionsController>(edit.ContentHolder, "Connections");
            edit.NodeConnectionsController.UiTextEventEdit = edit;
            edit.NodeConnectionsController.LinesHolder = Make.Child(edit.NodeConnectionsController.transform, "Lines").transform;
            edit.NodeConnectionsController.UiLinePrefab = EditorPrefabs.Line;

            edit.UiRootNodePrefab = EditorPrefabs.Node<UiRootNodeItem>("UiRootNode");
            edit.UiAnyNodePrefab = EditorPrefabs.Node<UiAnyNodeItem>("UiAnyNode");
            edit.UiNodeButtonPrefab = EditorPrefabs.Node<UiNodeItem>("UiNodeButton");
            edit.UiNodeNarrationPrefab = EditorPrefabs.Node<UiNodeItem>("UiNodeNarration");
            edit.UiNodeTradePrefab = EditorPrefabs.Node<UiNodeItem>("UiNodeTrade");
            edit.UiNodeEmptyPrefab = EditorPrefabs.Node<UiNodeItem>("UiNodeEmpty");
            edit.UiNodeItemContextMenuPrefab = EditorPrefabs.NodeContextMenu;

            edit.UiNodeEdit = Make.Child<UiNodeEdit>(e, "NodeEdit");
            edit.UiNodeEdit.UiTextEventEdit = edit;
            edit.UiNodeEdit.UiIdInputField = Input(edit.UiNodeEdit.transform, "Id", edit.UiNodeEdit.UpdateId);
            edit.UiNodeEdit.UiSpecialExpressionInputField = Input(edit.UiNodeEdit.transform, "SpecialExpression", edit.UiNodeEdit.UpdateSpecialExpression);
            BuildNodeAddMenu(edit.UiNodeEdit);
            MainScene.Wire(edit.UiNodeEdit, 5);
            NodeEditPrefabs(edit.UiNodeEdit);
            edit.UiNodeEdit.RequirementsContentHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Requirement";
            edit.UiNodeEdit.ConsequencesContentHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Consequence";
            edit.UiNodeEdit.LinksContentHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Link";
            Make.Button(edit.UiNodeEdit.ImagesHolder.transform, "ChangeBackgroundImageButton", edit.UiNodeEdit.ChangeBackgroundImageClick);
            edit.UiNodeEdit.gameObject.SetActive(false);

            edit.UiRootNodeEdit = Make.Child<UiRootNodeEdit>(e, "RootNodeEdit");
            edit.UiRootNodeEdit.UiTextEventEdit = edit;
            edit.UiRootNodeEdit.UiSearchTagsInputField = Input(edit.UiRootNodeEdit.transform, "SearchTags", edit.UiRootNodeEdit.UpdateSearchTags);
            Input(edit.UiRootNodeEdit.transform, "Name", edit.UiRootNodeEdit.UpdateName);
            Input(edit.UiRootNodeEdit.transform, "Id", edit.UiRootNodeEdit.UpdateId);
            MainScene.Wire(edit.UiRootNodeEdit, 3);
            edit.UiRootNodeEdit.LinksContentHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Link";
            edit.UiRootNodeEdit.gameObject.SetActive(false);

            edit.UiAnyNodeEdit = Make.Child<UiAnyNodeEdit>(e, "AnyNodeEdit");
            edit.UiAnyNodeEdit.UiTextEventEdit = edit;
            MainScene.Wire(edit.UiAnyNodeEdit, 3);
            edit.UiAnyNodeEdit.LinksContentHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Link";
            edit.UiAnyNodeEdit.gameObject.SetActive(false);
            edit.gameObject.SetActive(false);

            events.UiTextEventForTest = BuildTestPlayWindow(ui.transform);
            events.gameObject.SetActive(false);
        }

        /// <summary>
        /// A node's add buttons and the menu they open (AddNewConsequenceButton, AddNewRequirementButton). The menu's
        /// entries lie beside it (it closes itself at the next mouse release, and its first Init looks the new buttons'
        /// texts up among active objects): NodeEdit/AddConsequence/&lt;consequence&gt;, NodeEdit/AddRequirement/&lt;requirement&gt;.
        /// </summary>
        static void BuildNodeAddMenu(UiNodeEdit node)
        {
            Transform n = node.transform;
            node.AddNewConsequenceButton = Make.Button(n, "AddNewConsequenceButton", node.OpenNodeConsequencesContextMenu);
            node.AddNewRequirementButton = Make.Button(n, "AddNewRequirementButton", node.OpenNodeRequirementContextMenu);
            var menu = Make.Child<UiAddNodeConsequenceContextMenu>(n, "UiAddNodeConsequenceContextMenu");
            node.UiAddNodeConsequenceContextMenu = menu;
            menu.ConsequenceButtonsHolder = (RectTransform)Make.Child(n, "AddConsequence").transform;
            menu.RequimentButtonsHolder = (RectTransform)Make.Child(n, "AddRequirement").transform;
            menu.ButtonPrefab = EditorPrefabs.NamedButton;
            menu.gameObject.SetActive(false);
        }

        /// <summary>
        /// The rows and windows of the node window (kept prefabs): a requirement's or consequence's row
        /// (RequirementsContentHolder/Requirement1/{EditButton, Delete}; the requirement row is the task list's and the trigger
        /// window's too), a link's row (LinksContentHolder/Link1/{UiMoveUpButton, UiMoveDownButton}), and the requirement and
        /// consequence windows a row's EditButton opens (Editor/UiRequirementEditWindowPrefab(Clone), Editor/UiConsequenceEditWindowPrefab(Clone)).
        /// </summary>
        static void NodeEditPrefabs(UiNodeEdit node)
        {
            UiRequirementLabelItem requirement = node.UiRequirementLabelItemPrefab;
            OnceButton(requirement, "Delete", "DeleteClick");
            UIConsequenceLabelItem consequence = node.UIConsequenceLabelItemPrefab;
            OnceButton(consequence, "Delete", "DeleteClick");
            UiNodeLink link = node.UiNodeLinkPrefab;
            PersistentCall.Add(link.UiMoveUpButton, "onClick", link, "MoveUpClick");
            PersistentCall.Add(link.UiMoveDownButton, "onClick", link, "MoveDownClick");
            RequirementWindow(node.UiRequirementEditWindowPrefab);
            ConsequenceWindow(node.UiConsequenceEditWindowPrefab);
        }

        /// <summary>
        /// The requirement window: Close; a type's panel (shown for its type) holds its fields, named after the code's fields:
        /// DayOfGameplayPanel/{DayOfGameplayInputField, DayOfGameplayRelationshipToggles/Exactly ...},
        /// BuildingDamagePanel/{UiBuildingDamagePercentInputField, BuildingDamageRealtionshipToggles/...},
        /// ItemOwnedPanel/ItemsOwnedRelationshipOfOrderToggles/..., a list's add button last in its list
        /// (TaskCompletedPanel/OtherTasksCompletedHolder/AddNewOtherTask/AddNewOtherTaskCompletedButton, TextEventPanel/NodeSelectsHolder/
        /// AddNewNode/AddNewNodeButton, LayersPanel/LayerDropdownsHolder/AddNewLayer/AddNewLayerButton). Its rows: a task
        /// (UiOtherTaskSelectPrefab(Clone)/Delete), a character's status (CharacterStatusesHolder/UiCharacterStatusSelectPrefab(Clone)/
        /// {AddNewCharacterButton, RemoveCharacterButton} and its statistics beside it, UiCharacterStatusItemSelectPrefab(Clone)/
        /// {UiInputFieldValue, AddButton, RemoveButton, RelationshipOfOrderToggles/...}), the bastion's status (BastionStatusHolder/
        /// UiBastionStatusEditPrefab(Clone)/{ValueTogglesHolder/{Relative, Absolute}, RelationshipOfOrderToggles/...}), characters and
        /// character types ({AddButton, RemoveButton}), items and text-event nodes. The rows are shared with the task requirement window.
        /// </summary>
        static void RequirementWindow(UiRequirementEditWindow window)
        {
            OnceButton(window, "Close", "CloseWindow");
            Sections(new Dictionary<GameObject, Component[]>
            {
                { window.ItemOwnedPanel, new Component[] { window.InventoryDropdown, window.PaletteItemsItemOwnedHolder, window.NeededItemsItemOwnedHolder, window.DeleteNeededResourcesHolder } },
                { window.BuildingBuiltPanel, new Component[] { window.BuildingBuiltDropdown } },
                { window.BuildingDamagePanel, new Component[] { window.BuildingDamageDropdown, window.UiBuildingDamagePercentInputField } },
                { window.SpecialCharacterPanel, new Component[] { window.SpecialCharacterScrollRect, window.SpecialCharactersHolder } },
                { window.CharacterTypePanel, new Component[] { window.CharacterTypesHolder } },
                { window.NeededArrowsPanel, new Component[] { window.ArrowsNeededInputFieldHolder } },
                { window.PileCollectedPanel, new Component[] { window.PileIdInputFieldHolder } },
                { window.CharacterStatusPanel, new Component[] { window.CharacterStatusesScrollRect, window.CharacterStatusesHolder } },
                { window.CharacterDeathPanel, new Component[] { window.UiCharacterDeathDropdown } },
                { window.TextEventPanel, new Component[] { window.TextEventScrollRect, window.NodeSelectsHolder } },
                { window.TaskCompletedPanel, new Component[] { window.OtherTaskCompletedScrollRect, window.OtherTasksCompletedHolder } },
                { window.TaskActivePanel, new Component[] { window.OtherTaskActiveScrollRect, window.OtherTasksActiveHolder } },
                { window.DayOfGameplayPanel, new Component[] { window.DayOfGameplayInputField } },
                { window.BattleFinishedPanel, new Component[] { window.BastionBattleDropdown, window.BattleFinishedYesterdayConditionHolder } },
                { window.CharacterInTheCurrentPlayerRoosterPanel, new Component[] { window.PlayerRoosterScrollRect, window.PlayerRoosterCharactersHolder } },
                { window.BastionStatusPanel, new Component[] { window.BastionStatusHolder } },
                { window.LayersPanel, new Component[] { window.LayerDropdownsHolder } },
            });
            LastRow(window.OtherTasksCompletedHolder, "AddNewOtherTask", window.AddNewOtherTaskCompletedButton);
            LastRow(window.OtherTasksActiveHolder, "AddNewOtherTask", window.AddNewOtherTaskActiveButton);
            LastRow(window.NodeSelectsHolder, "AddNewNode", window.AddNewNodeButton);
            LastRow(window.LayerDropdownsHolder, "AddNewLayer", window.AddNewLayerButton);
            window.ItemsOwnedRelationshipOfOrderToggles = OrderToggles(window.ItemOwnedPanel.transform, "ItemsOwnedRelationshipOfOrderToggles", window, "RelationShipButtonClick");
            window.BuildingDamageRealtionshipToggles = OrderToggles(window.BuildingDamagePanel.transform, "BuildingDamageRealtionshipToggles", window, "RelationShipBuildingDamageToggleClick");
            window.DayOfGameplayRelationshipToggles = OrderToggles(window.DayOfGameplayPanel.transform, "DayOfGameplayRelationshipToggles", window, "SetDayRelationshipOfOrder");
            PersistentCall.Add(window.UiBuildingDamagePercentInputField, "onEndEdit", window, "UpdateBuildingDamagePercent");
            PersistentCall.Add(window.DayOfGameplayInputField, "onEndEdit", window, "UpdateDayOfGameplayField");
            PersistentCall.Add(window.AddNewOtherTaskCompletedButton, "onClick", window, "AddNewOtherTaskClick");
            PersistentCall.Add(window.AddNewOtherTaskActiveButton, "onClick", window, "AddNewOtherTaskClick");
            PersistentCall.Add(window.AddNewNodeButton, "onClick", window, "AddNewNodeData");
            window.UiItemsPalettePrefab = EditorPrefabs.ItemsPalette;
            CraftingItem(window.UiItemPrefab);
            Wired(window.UiSpecialCharacterPrefab);
            Wired(window.UiCharacterTypePrefab);

            UiNodeSelect node = Wired(window.UiNodeSelectPrefab);
            PersistentCall.Add(node.DeleteEventWithNodesButton, "onClick", node, "DeleteClick");

            OnceButton(Wired(window.UiOtherTaskSelectPrefab), "Delete", "DeleteTaskClick");

            UiCharacterStatusSelect status = Wired(window.UiCharacterStatusSelectPrefab);
            PersistentCall.Add(status.AddNewCharacterButton, "onClick", status, "AddCharacterClick");
            PersistentCall.Add(status.RemoveCharacterButton, "onClick", status, "RemoveCharacter");
            UiCharacterStatusItemSelect statistic = Wired(status.UiCharacterStatusItemSelectPrefab);
            PersistentCall.Add(statistic.UiInputFieldValue, "onEndEdit", statistic, "UpdateValue");
            PersistentCall.Add(statistic.AddButton, "onClick", statistic, "AddNewStatisticClick");
            PersistentCall.Add(statistic.RemoveButton, "onClick", statistic, "RemoveStatistic");
            statistic.RelationshipOfOrderToggles = OrderToggles(statistic.transform, "RelationshipOfOrderToggles", statistic, "RelationshipToggleClick");

            UiBastionStatusEdit bastion = Wired(window.UiBastionStatusEditPrefab);
            Transform values = Group(bastion.ValueTogglesHolder);
            bastion.ValueToggles = new[]
            {
                RowToggle(values, "Relative", bastion, "UpdateIsRelativeValue", null),
                RowToggle(values, "Absolute", bastion, "UpdateIsAbsoluteValue", null),
            };
            bastion.RelationshipOfOrderToggles = OrderToggles(bastion.transform, "RelationshipOfOrderToggles", bastion, "SetRelationshipOfOrder");
        }

        /// <summary>
        /// The consequence window (the node's, and the building's summary note): Close; a type's panel (shown for its type) holds
        /// its fields, named after the code's fields: RewardItemsPanel/{InventoryDropdown, PaletteItemsHolder/Palette(Clone)/Items/Item1 ...
        /// (two clicks add the item), RewardItemsHolder/&lt;item&gt;/{UiInputField, CloseButton}}, ChangeReconnaissanceLevelPanel/ScoutingToggles and
        /// ChangeAlertLevelPanel/AlertLevelToggles/{SetValue, ModifyValue}, MoveItemsToBastionPanel/BastionItemsHolder/
        /// AddNewMoveToBastionItemButtonHolder/AddNewMoveToBastionItemButton, AddGameSummaryNotePanel/ChangeSummaryNoteImageButton,
        /// ChangeBastionStatusPanel/BastionCheckboxes/{Lock, Unlock}/{On, Off} ...; the statistics rows (ModifyStatisticsPanel/
        /// RewardStatisticHolder/UiRewardStatisticCharacterPrefab(Clone)/{AddNewCharacterButton, RemoveCharacterButton} and its statistics
        /// beside it, UiRewardStatisticPrefab(Clone)/{UiInputFieldValue, AddButton, RemoveButton}).
        /// </summary>
        static void ConsequenceWindow(UiConsequenceEditWindow window)
        {
            OnceButton(window, "Close", "CloseWindow");
            Sections(new Dictionary<GameObject, Component[]>
            {
                { window.RewardItemsPanel, new Component[] { window.ItemsHeaderText, window.InventoryDropdown, window.PaletteItemsHolder, window.RewardItemsHolder } },
                { window.TimeDelayPanel, new Component[] { window.UiTimeDelayInputFieldHolder } },
                { window.ModifyStatisticsPanel, new Component[] { window.ModifyStatisticScrollRect, window.RewardStatisticHolder } },
                { window.TraderPanel, new Component[] { window.TraderSelectDropdown, window.StacksHolder } },
                { window.BastionDefendersPanel, new Component[] { window.BastionSoldiersDropdown, window.BastionSoldiersCountInputFieldHolder } },
                { window.MoveToDestinationPanel, new Component[] { window.DestinationDropdown } },
                { window.MoveItemsToBastionPanel, new Component[] { window.MoveToBastionScrollRect, window.BastionItemsHolder } },
                { window.ChangeReconnaissanceLevelPanel, new Component[] { window.ScoutingValueEditHolder } },
                { window.ChangeAlertLevelPanel, new Component[] { window.AlertLevelValueEditHolder } },
                { window.UnlockNGPlusCharacterPanel, new Component[] { window.NGPlusCharacterScrollRect, window.NGPlusCharactersHolder } },
                { window.MoraleChangePanel, new Component[] { window.BastionMoraleInputFieldHolder } },
                { window.AddGameSummaryNotePanel, new Component[] { window.GameSummaryNoteTextFieldHolder, window.SummaryImage, window.SummaryText } },
            });
            window.AddNewMoveToBastionItemButtonHolder.transform.SetParent(window.BastionItemsHolder, false);
            ButtonIn(window.AddNewMoveToBastionItemButtonHolder.transform, "AddNewMoveToBastionItemButton", window, "AddNewMoveToBastionItem");
            ButtonIn(window.AddGameSummaryNotePanel.transform, "ChangeSummaryNoteImageButton", window, "ChangeSummaryNoteImageClick");
            window.ScoutingToggles = FlatValueToggles(window.ChangeReconnaissanceLevelPanel.transform, "ScoutingToggles", window);
            window.AlertLevelToggles = FlatValueToggles(window.ChangeAlertLevelPanel.transform, "AlertLevelToggles", window);
            Transform bastionStatus = window.ChangeBastionStatusPanel.transform, nightActions = window.ChangeNightActionsStatusPanel.transform;
            window.BastionCheckboxes = LockCheckboxes(bastionStatus, "BastionCheckboxes");
            window.ArmamentCheckboxes = LockCheckboxes(bastionStatus, "ArmamentCheckboxes");
            window.FortificationsCheckboxes = LockCheckboxes(bastionStatus, "FortificationsCheckboxes");
            window.VictuallingCheckboxes = LockCheckboxes(bastionStatus, "VictuallingCheckboxes");
            window.SleepOnGroundCheckboxes = LockCheckboxes(nightActions, "SleepOnGroundCheckboxes");
            window.ScoutingCheckboxes = LockCheckboxes(nightActions, "ScoutingCheckboxes");
            window.UiItemsPalettePrefab = EditorPrefabs.ItemsPalette;
            CraftingItem(window.UiItemPrefab);
            Wired(window.UiSpecialCharacterPrefab);

            UiRewardStatisticCharacter character = Wired(window.UiRewardStatisticCharacterPrefab);
            PersistentCall.Add(character.AddNewCharacterButton, "onClick", character, "AddCharacterClick");
            UiRewardStatistic statistic = Wired(character.UiRewardStatisticPrefab);
            PersistentCall.Add(statistic.UiInputFieldValue, "onEndEdit", statistic, "UpdateValue");
            PersistentCall.Add(statistic.AddButton, "onClick", statistic, "AddNewStatisticClick");
            PersistentCall.Add(statistic.RemoveButton, "onClick", statistic, "RemoveStatisticClick");

            UiMoveToBastionItemSelect item = Wired(window.UiMoveToBastionItemSelectPrefab);
            PersistentCall.Add(item.InputField, "onEndEdit", item, "OnInputValueChanged");
            OnceButton(item, "Delete", "DeleteClick");
        }

        /// <summary>Puts each panel's fields in their panel (the window shows only its type's panel).</summary>
        static void Sections(Dictionary<GameObject, Component[]> sections)
        {
            foreach (var section in sections)
                foreach (Component c in section.Value) c.transform.SetParent(section.Key.transform, false);
        }

        /// <summary>A list's add button in the row the code keeps last in the list (<paramref name="list"/>/<paramref name="row"/>/button).</summary>
        static void LastRow(Transform list, string row, Button button)
        {
            Transform holder = list.Find(row) ?? Make.Child(list, row).transform;
            button.transform.SetParent(holder, false);
        }

        /// <summary>A button of a kept prefab in <paramref name="parent"/> that calls <paramref name="method"/> on <paramref name="target"/>, made the first time only.</summary>
        static void ButtonIn(Transform parent, string name, Component target, string method)
        {
            if (parent.Find(name) == null) EditorPrefabs.CallButton(parent, name, target, method);
        }

        /// <summary>A row prefab with the references its code reads, its XButton calling its XClick (wiring a wired one again fills nothing).</summary>
        static T Wired<T>(T prefab) where T : Component
        {
            MainScene.WirePrefab(prefab.gameObject, 2);
            return prefab;
        }

        /// <summary>
        /// The holder of a group of toggles (turning one on turns the others off). The group lets all be off, as the code turns them
        /// all off before it turns the stored one on (a toggle kept on would report its own value for the new data).
        /// </summary>
        static Transform Group(Transform holder)
        {
            Once<ToggleGroup>(holder).allowSwitchOff = true;
            return holder;
        }

        /// <summary>
        /// A toggle of a group, made the first time only (the prefab is kept), whose change calls <paramref name="method"/> on
        /// <paramref name="target"/> (with <paramref name="argument"/>, or with the toggle's state if none).
        /// </summary>
        static Toggle RowToggle(Transform group, string name, Component target, string method, string argument)
        {
            Transform existing = group.Find(name);
            if (existing != null) return existing.GetComponent<Toggle>();
            var toggle = Make.Child<Toggle>(group, name);
            toggle.targetGraphic = toggle.gameObject.AddComponent<Image>();
            toggle.graphic = Make.Child<Image>(toggle.transform, "Checkmark");
            toggle.group = group.GetComponent<ToggleGroup>();
            PersistentCall.Add(toggle, "onValueChanged", target, method, argument);
            return toggle;
        }

        /// <summary>The toggles of a relationship of order (<paramref name="parent"/>/<paramref name="name"/>/Exactly ...), in the order of its values; the n-th calls <paramref name="method"/>(n).</summary>
        internal static Toggle[] OrderToggles(Transform parent, string name, Component target, string method)
        {
            Transform row = parent.Find(name) ?? Make.Child(parent, name).transform;
            Group(row);
            string[] orders = System.Enum.GetNames(typeof(RelationshipOfOrder));
            var toggles = new Toggle[orders.Length];
            for (int i = 0; i < orders.Length; i++) toggles[i] = RowToggle(row, orders[i], target, method, i.ToString());
            return toggles;
        }

        /// <summary>The two toggles of a consequence's value: SetValue (a flat value) and ModifyValue (a change).</summary>
        static Toggle[] FlatValueToggles(Transform parent, string name, UiConsequenceEditWindow window)
        {
            Transform row = parent.Find(name) ?? Make.Child(parent, name).transform;
            Group(row);
            return new[] { RowToggle(row, "SetValue", window, "SetValueClick", null), RowToggle(row, "ModifyValue", window, "ModifyValueClick", null) };
        }

        /// <summary>A status's Lock and Unlock checkboxes (<paramref name="parent"/>/<paramref name="name"/>/Lock/On ...), whose click calls the action the window gives them.</summary>
        static UiCheckboxEditorEdit[] LockCheckboxes(Transform parent, string name)
        {
            Transform row = parent.Find(name);
            if (row == null)
            {
                row = Make.Child(parent, name).transform;
                foreach (string state in new[] { "Lock", "Unlock" })
                {
                    var checkbox = Object.Instantiate(EditorPrefabs.ValueEdits.OfType<UiCheckboxEditorEdit>().First(), row);
                    checkbox.FieldText.text = state;
                    checkbox.name = state;
                }
            }
            return row.GetComponentsInChildren<UiCheckboxEditorEdit>(true);
        }

        /// <summary>
        /// A placed text event's properties (Editor/Properties/ObjectProperties/Content/UiTextEventLabelPrefab(Clone)/ContentHolder/
        /// UiTextEventPropertiesPrefab(Clone)): AddNewIconButton adds a button icon, and an icon's row
        /// (SetIconsHolder/UiSetIconTextEventTriggerLabelPrefab(Clone)) changes it with UiButtonPreview/Button or removes it with DeleteButton.
        /// </summary>
        static void TextEventTriggerProperties(UiTextEventTriggerProperties properties)
        {
            PersistentCall.Add(properties.AddNewIconButton, "onClick", properties, "AddNewButtonIconPathsClick");
            UiSetIconTextEventTriggerLabel icon = properties.UiSetIconTextEventTriggerLabelPrefab;
            PersistentCall.Add(icon.UiButtonPreview.Button, "onClick", icon, "ChangeIconClick");
        }

        /// <summary>An input field whose end of editing calls <paramref name="onEndEdit"/>.</summary>
        static InputField Input(Transform parent, string name, UnityEngine.Events.UnityAction<string> onEndEdit)
        {
            var f = Make.Child<InputField>(parent, name);
            f.targetGraphic = f.gameObject.AddComponent<Image>();
            f.textComponent = Make.Child<Text>(f.transform, "Text");
            if (onEndEdit != null) f.onEndEdit.AddListener(onEndEdit);
            return f;
        }

        /// <summary>The window a test run shows the event in (the same window as the game's), with the editor's Back and Reset buttons.</summary>
        static UiTextEventsManager BuildTestPlayWindow(Transform parent)
        {
            UiTextEventsManager window = IntroScene.TextEventWindow(parent);
            window.name = "TestPlay";
            window.BackToEditorButton = Make.Button(window.transform, "BackToEditor", window.BackToEditorButtonClick);
            window.BackToEditorButton.gameObject.SetActive(false);
            window.ResetButton = Make.Button(window.transform, "Reset", window.ResetClick);
            window.ResetButton.gameObject.SetActive(false);
            MainScene.Wire(window, 2);
            return window;
        }
    }
}
