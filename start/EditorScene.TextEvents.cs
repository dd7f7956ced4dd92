// The scenario editor's text events tab (J38):
//   Editor/MainUi/TextEvents                       the list of events (UiEditorTextEvents): New, Sort, Search
//   Editor/MainUi/TextEvents/List/Event1, Event2 ... one a text event: Select, Delete
//   Editor/MainUi/TextEvents/Edit                  the selected event's node graph (UiTextEventEdit):
//                                                  Test, NewNode, NewTradeNode, Copy, Unlink, Delete, ZoomIn, ZoomOut
//   Editor/MainUi/TextEvents/Edit/Graph/Content/Nodes/Node1, Node2 ... the root node, the any node, then the event's nodes
//   Editor/MainUi/TextEvents/Edit/NodeEdit, RootNodeEdit, AnyNodeEdit   the selected node's properties
//   Editor/MainUi/TextEvents/Edit/UiNodeItemContextMenu(Clone)/Buttons/<entry>/Button   a node's menu (a right click on it): Copy event ...
//   Editor/TestPlay                                the test run's text-event window, with BackToEditor and Reset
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
            MainScene.Wire(edit.UiNodeEdit, 3);
            edit.UiNodeEdit.gameObject.SetActive(false);

            edit.UiRootNodeEdit = Make.Child<UiRootNodeEdit>(e, "RootNodeEdit");
            edit.UiRootNodeEdit.UiTextEventEdit = edit;
            edit.UiRootNodeEdit.UiSearchTagsInputField = Input(edit.UiRootNodeEdit.transform, "SearchTags", edit.UiRootNodeEdit.UpdateSearchTags);
            Input(edit.UiRootNodeEdit.transform, "Name", edit.UiRootNodeEdit.UpdateName);
            Input(edit.UiRootNodeEdit.transform, "Id", edit.UiRootNodeEdit.UpdateId);
            MainScene.Wire(edit.UiRootNodeEdit, 3);
            edit.UiRootNodeEdit.gameObject.SetActive(false);

            edit.UiAnyNodeEdit = Make.Child<UiAnyNodeEdit>(e, "AnyNodeEdit");
            edit.UiAnyNodeEdit.UiTextEventEdit = edit;
            MainScene.Wire(edit.UiAnyNodeEdit, 3);
            edit.UiAnyNodeEdit.gameObject.SetActive(false);
            edit.gameObject.SetActive(false);

            events.UiTextEventForTest = BuildTestPlayWindow(ui.transform);
            events.gameObject.SetActive(false);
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
