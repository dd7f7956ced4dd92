// Prefabs of the scenario editor: those loaded from Resources by path (Register), and the prefabs its
// inspector fields point at (the properties below, built afresh for each editor scene).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static class EditorPrefabs
    {
        /// <summary>
        /// EngineHost is given the Resources path and a factory that makes a bare object named
        /// WorkPoint. This is the only path this method registers.
        /// </summary>
        public static void Register()
        {
            // The spot a character stands at to work on an object, added to objects that have fewer than four.
            EngineHost.RegisterPrefab("PalettePrefabs/WorkPoint", () => new GameObject("WorkPoint"));
        }

        /// <summary>
        /// Holds one built prefab root per name for the current editor scene. A root that has been
        /// destroyed compares equal to null under Unity's overloaded ==, so Get treats it as
        /// missing.
        /// </summary>
        static readonly Dictionary<string, GameObject> s_Built = new Dictionary<string, GameObject>();

        /// <summary>Forgets the prefabs of the last editor scene (called as the scene is built).</summary>
        internal static void Clear() { s_Built.Clear(); }

        /// <summary>The prefab of that name, built once a scene.</summary>
        static T Get<T>(string name, Action<GameObject> build) where T : Component
        {
            GameObject go;
            // Rebuilds in two cases: when the name has never been built, and when the cached
            // object has been destroyed since.
            if (!s_Built.TryGetValue(name, out go) || go == null)
            {
                go = Make.UiPrefab(name, build);
                // Overwrites any stale entry, so the cache keeps one live object per name.
                s_Built[name] = go;
            }
            // The caller gets the T on the root object. Every build action must therefore add T to
            // the object it is handed, not to a child, or this returns null.
            return go.GetComponent<T>();
        }

        /// <summary>A prefab that is not a UI object (a world object).</summary>
        static T GetWorld<T>(string name, Action<GameObject> build) where T : Component
        {
            GameObject go;
            if (!s_Built.TryGetValue(name, out go) || go == null)
            {
                // Uses the same cache and rebuild rule as Get. Because of this, a world prefab and
                // a UI prefab cannot use the same name.
                go = Make.Prefab(name, build);
                s_Built[name] = go;
            }
            return go.GetComponent<T>();
        }

        /// <summary>A text child (TextMeshPro, as the editor's windows use).</summary>
        internal static TextMeshProUGUI Tmp(Transform parent, string name, string text = "")
        {
            var t = Make.Child<TextMeshProUGUI>(parent, name);
            // An empty default leaves the text blank. The NamedBy components skip empty text, so
            // such an object keeps its own name until some code fills the text in.
            t.text = text;
            return t;
        }

        /// <summary>A button inside a prefab whose click calls <paramref name="method"/> on <paramref name="target"/> (kept by Instantiate, as a persistent listener is).</summary>
        internal static Button CallButton(Transform parent, string name, Component target, string method, string argument = null)
        {
            Button b = Make.Button(parent, name, null);
            // The click is added as a persistent call, not as a runtime listener. Instantiate
            // copies persistent calls into each clone, while it does not copy listeners added at
            // runtime. The argument is passed on as given; the options toggle uses this to send
            // the strings true and false.
            PersistentCall.Add(b, "onClick", target, method, argument);
            return b;
        }

        // ---- the prefabs the inspector fields point at ----

        public static UiPileEditorButton PileEditorButton
        {
            get
            {
                // Built the first time it is read in a scene; later reads return the cached
                // button.
                return Get<UiPileEditorButton>("UiPileEditorButton", go =>
                {
                    var b = go.AddComponent<UiPileEditorButton>();
                    // The shared interaction parts come first. The pile's preview children are
                    // added after Background, Button, Progress and Glow.
                    FillInteractionButton(b);
                    b.DefaultColor = Color.white;
                    // Grey tints a button that is not active at start, and white is its normal
                    // tint.
                    b.NotActiveOnStartColor = new Color(0.5f, 0.5f, 0.5f);
                    // The items preview is made under the PreviewOffset child, so moving the
                    // offset moves the whole preview.
                    b.PreviewOffset = (RectTransform)Make.Child(go.transform, "PreviewOffset").transform;
                    b.UiItemsPreview = Make.Child<UiItemsPreview>(b.PreviewOffset, "ItemsPreview");
                    // ItemsHolder is a child of the preview, so the preview must exist before this
                    // line can set it.
                    b.UiItemsPreview.ItemsHolder = Make.Child(b.UiItemsPreview.transform, "Items").transform;
                });
            }
        }

        public static UiObjectEditorButton ObjectEditorButton
        {
            get
            {
                return Get<UiObjectEditorButton>("UiObjectEditorButton", go =>
                {
                    var b = go.AddComponent<UiObjectEditorButton>();
                    FillInteractionButton(b);
                    b.DefaultColor = Color.white;
                    // Gets the same interaction parts and colours as PileEditorButton, but no item
                    // preview.
                    b.NotActiveOnStartColor = new Color(0.5f, 0.5f, 0.5f);
                });
            }
        }

        /// <summary>The parts of an interaction button its code reads: background, icon, the button, the progress image and the glow holder.</summary>
        internal static void FillInteractionButton(UiInteractionButton b)
        {
            Transform t = b.transform;
            b.BackgroundImage = Make.Child<Image>(t, "Background");
            // BackgroundImage and InteractionPanelBackground both point at the same Background
            // child, one as its Image and one as its GameObject.
            b.InteractionPanelBackground = b.BackgroundImage.gameObject;
            b.Button = Make.Button(t, "Button", null);
            // The icon is the Image found on the button object itself, not a separate child.
            b.IconImage = b.Button.GetComponent<Image>();
            b.ProgressAnimationImage = Make.Child<Image>(t, "Progress");
            // The progress image starts hidden.
            b.ProgressAnimationImage.gameObject.SetActive(false);
            // Only the Transform of the glow child is kept.
            b.ButtonGlowHolder = Make.Child(t, "Glow").transform;
        }

        public static UiItemEditContextMenu ItemEditContextMenu
        {
            get
            {
                return Get<UiItemEditContextMenu>("UiItemEditContextMenu", go =>
                {
                    var m = go.AddComponent<UiItemEditContextMenu>();
                    // The two entries call EditQuantityClick and PropertiesClick on the menu by
                    // name. Neither button is kept in a field, so they can only be found by their
                    // child names.
                    CallButton(go.transform, "EditQuantity", m, "EditQuantityClick");
                    CallButton(go.transform, "Properties", m, "PropertiesClick");
                });
            }
        }

        public static UiLine Line
        {
            get
            {
                return Get<UiLine>("UiLine", go =>
                {
                    go.AddComponent<Image>();
                    // The Image is added first so that LineImage can be taken from the root's own
                    // Image.
                    go.AddComponent<UiLine>().LineImage = go.GetComponent<Image>();
                });
            }
        }

        public static UiPath Path
        {
            // Holds only the UiPath component, with no children.
            get { return Get<UiPath>("UiPath", go => go.AddComponent<UiPath>()); }
        }
        /// <summary>A TextMeshPro input field with its text area (the kind the editor's windows use).</summary>
        internal static TMP_InputField TmpInput(Transform parent, string name)
        {
            var f = Make.Child<TMP_InputField>(parent, name);
            // The Image added to the field's own object becomes its target graphic. This gives the
            // field something to tint and a raycast target for pointer events.
            f.targetGraphic = f.gameObject.AddComponent<Image>();
            return f;
        }

        /// <summary>An input field inside a prefab whose end of editing calls <paramref name="method"/>(text) on <paramref name="target"/>.</summary>
        internal static TMP_InputField CallInput(Transform parent, string name, Component target, string method)
        {
            TMP_InputField f = TmpInput(parent, name);
            // Wired to onEndEdit, so the target's method runs once when editing ends, with the
            // final text, and not on every keystroke.
            PersistentCall.Add(f, "onEndEdit", target, method);
            return f;
        }

        public static UiEditorOptionsToggle OptionsToggle
        {
            get
            {
                return Get<UiEditorOptionsToggle>("UiEditorOptionsToggle", go =>
                {
                    var t = go.AddComponent<UiEditorOptionsToggle>();
                    // The toggle's own button calls ToggleClick on it.
                    t.Button = CallButton(go.transform, "Button", t, "ToggleClick");
                    // The check mark is a child of the button.
                    t.CheckMark = Make.Child(t.Button.transform, "CheckMark", typeof(Image));
                    t.ToolTipHolder = Make.Child(go.transform, "Tooltip");
                    // The tooltip starts hidden, and only the pointer handlers below show it.
                    t.ToolTipHolder.SetActive(false);
                    t.TooltipText = Make.Label(t.ToolTipHolder.transform, "Text", "");
                    // ToggleName is a label beside the button. NamedByText below renames the root
                    // after it.
                    t.ToggleName = Make.Label(go.transform, "Name", "");
                    // The tooltip shows while the pointer is over the toggle.
                    var hover = go.AddComponent<PointerTrigger>();
                    // The strings true and false are sent to TooltipSetActive as its argument.
                    // Entering the toggle shows the tooltip and leaving it hides the tooltip.
                    PersistentCall.Add(hover, "onPointerEnter", t, "TooltipSetActive", "true");
                    PersistentCall.Add(hover, "onPointerExit", t, "TooltipSetActive", "false");
                    // Once the name text is set, the root is renamed after it every frame, so a
                    // path can end in the option's name.
                    go.AddComponent<NamedByText>().Label = t.ToggleName;
                });
            }
        }

        public static UiEditorObjectPaletteItem PaletteItem
        {
            get
            {
                return Get<UiEditorObjectPaletteItem>("UiEditorObjectPaletteItem", go =>
                {
                    var i = go.AddComponent<UiEditorObjectPaletteItem>();
                    // The icon and the name text are made under the button, not under the root.
                    i.Button = Make.Button(go.transform, "Button", null);
                    i.Icon = Make.Child<Image>(i.Button.transform, "Icon");
                    i.NameText = Tmp(i.Button.transform, "Name");
                    // The palette item takes the name it shows, so a path can point at it by that
                    // name.
                    go.AddComponent<NamedByLabel>().Label = i.NameText;
                });
            }
        }

        public static UiEditorObjectPaletteHeader PaletteHeader
        {
            get
            {
                return Get<UiEditorObjectPaletteHeader>("UiEditorObjectPaletteHeader", go =>
                {
                    var h = go.AddComponent<UiEditorObjectPaletteHeader>();
                    h.LabelText = Tmp(go.transform, "Label");
                    // HideOrShow calls HideOrShowLabelClick on the header. The button is not kept
                    // in a field.
                    CallButton(go.transform, "HideOrShow", h, "HideOrShowLabelClick");
                    go.AddComponent<NamedByLabel>().Label = h.LabelText;
                });
            }
        }

        public static UiObjectLayerButton ObjectLayerButton
        {
            get
            {
                return Get<UiObjectLayerButton>("UiObjectLayerButton", go =>
                {
                    var b = go.AddComponent<UiObjectLayerButton>();
                    // The button calls OnClick on the component, and its text is a child of that
                    // button.
                    b.Button = CallButton(go.transform, "Button", b, "OnClick");
                    b.ButtonText = Tmp(b.Button.transform, "Text");
                });
            }
        }

        public static GameObject ScreenBlock
        {
            // Get needs a component type to return, and this block has no script of its own. It is
            // asked for a RectTransform, and the caller is handed the GameObject.
            get { return Get<RectTransform>("UiEditorBlock", go => go.AddComponent<Image>()).gameObject; }
        }

        public static UiBaseEditorObjectsOptions BaseObjectsOptions
        {
            get
            {
                return Get<UiBaseEditorObjectsOptions>("UiBaseEditorObjectsOptions", go =>
                {
                    var o = go.AddComponent<UiBaseEditorObjectsOptions>();
                    o.OkColor = Color.white;
                    o.ErrorColor = Color.red;
                    // Each method name also names a child: the Update prefix is cut off, so
                    // UpdateXPos gives a child named XPos whose end of editing calls UpdateXPos.
                    string[] fields = { "UpdateXPos", "UpdateYPos", "UpdateZPos", "UpdateXRot", "UpdateYRot", "UpdateZRot", "UpdateXScale", "UpdateYScale", "UpdateZScale" };
                    // The array follows the order of the names: 0 to 2 are position, 3 to 5
                    // rotation, and 6 to 8 scale.
                    o.InputFields = new TMP_InputField[fields.Length];
                    // "Update".Length is 6, so Substring drops exactly the prefix. The rotation
                    // fields, indices 3 to 5, then get a second end-of-edit call to
                    // OnRotationInputFieldEndEdit, added after their own Update call.
                    for (int i = 0; i < fields.Length; i++) o.InputFields[i] = CallInput(go.transform, fields[i].Substring("Update".Length), o, fields[i]);
                    // A rotation is set without the transform's event; the end of editing raises it once.
                    for (int i = 3; i < 6; i++) PersistentCall.Add(o.InputFields[i], "onEndEdit", o, "OnRotationInputFieldEndEdit");
                    // SpawnerButton keeps the GameObject of the MakeTemplate button, not the
                    // Button component.
                    o.SpawnerButton = CallButton(go.transform, "MakeTemplate", o, "MakeTemplateClick").gameObject;
                    // This button and the six below are wired by method name only and are not kept
                    // in fields.
                    CallButton(go.transform, "Delete", o, "DeleteClick");
                    CallButton(go.transform, "Center", o, "CenterClick");
                    CallButton(go.transform, "MapMark", o, "MapMarkClick");
                    CallButton(go.transform, "Copy", o, "CopyClick");
                    CallButton(go.transform, "NodeTrigger", o, "NodeTriggerClick");
                    CallButton(go.transform, "HideObject", o, "HideObjectClick");
                    CallButton(go.transform, "HideButton", o, "HideButtonClick");
                    o.LayersHolder = Make.Child(go.transform, "Layers");
                    o.LayersText = Tmp(o.LayersHolder.transform, "Text", "Layers");
                    o.UiObjectLayerButtonsHolder = (RectTransform)Make.Child(o.LayersHolder.transform, "Buttons").transform;
                    // The layer button prefab is the cached ObjectLayerButton, built here if no
                    // earlier read has built it.
                    o.UiObjectLayerButtonPrefab = ObjectLayerButton;
                });
            }
        }

        public static UiHierarchyLabel HierarchyLabel
        {
            get
            {
                return Get<UiHierarchyLabel>("UiHierarchyLabel", go =>
                {
                    var l = go.AddComponent<UiHierarchyLabel>();
                    l.LabelText = Tmp(go.transform, "Label");
                    l.InputsHolder = Make.Child(go.transform, "Items").transform;
                    // The grid layout is placed on the items holder, the object the label's rows
                    // are made in.
                    l.GridLayoutGroupInputsHolder = l.InputsHolder.gameObject.AddComponent<GridLayoutGroup>();
                    CallButton(go.transform, "HideOrShow", l, "HideOrShowLabelClick");
                    // Both row prefabs come from their cached getters, so every reader shares the
                    // same two objects.
                    l.UiHierarchyLabelItemPrefab = HierarchyLabelItem;
                    l.UiPileHierarchyLabelItemPrefab = PileHierarchyLabelItem;
                    go.AddComponent<NamedByLabel>().Label = l.LabelText;
                });
            }
        }

        /// <summary>
        /// Plain rows and pile rows both use this, so both carry the same background, name, select
        /// button and renaming.
        /// </summary>
        static void FillLabelItem(UiHierarchyLabelItem i)
        {
            i.Background = i.gameObject.AddComponent<Image>();
            i.Name = Tmp(i.transform, "Name");
            // Select calls SelectSpeakerClick on the row, whichever row type it is.
            i.Button = CallButton(i.transform, "Select", i, "SelectSpeakerClick");
            i.gameObject.AddComponent<NamedByLabel>().Label = i.Name;
        }

        public static UiHierarchyLabelItem HierarchyLabelItem
        {
            get { return Get<UiHierarchyLabelItem>("UiHierarchyLabelItem", go => FillLabelItem(go.AddComponent<UiHierarchyLabelItem>())); }
        }

        public static UiPileHierarchyLabelItem PileHierarchyLabelItem
        {
            get
            {
                return Get<UiPileHierarchyLabelItem>("UiPileHierarchyLabelItem", go =>
                {
                    var i = go.AddComponent<UiPileHierarchyLabelItem>();
                    FillLabelItem(i);
                    // The Miniatures holder and the miniature prefab are what a pile row has
                    // beyond a plain row.
                    i.MiniaturesHolder = Make.Child(go.transform, "Miniatures").transform;
                    i.UiMiniaturePrefab = MiniaturePileItem;
                });
            }
        }
        /// <summary>A pile's item shown small in its hierarchy row: the icon, the lootpack number and the amount.</summary>
        public static UiMiniaturePileItem MiniaturePileItem
        {
            get
            {
                return Get<UiMiniaturePileItem>("UiMiniaturePileItem", go =>
                {
                    var m = go.AddComponent<UiMiniaturePileItem>();
                    // The background is the root's own Image and the icon is a child. A UI child
                    // draws after its parent, so the icon draws over the background.
                    m.BackgroundImage = go.AddComponent<Image>();
                    m.Image = Make.Child<Image>(go.transform, "Icon");
                    // Text is the child named Lootpack, and MiniText is the child named Amount.
                    m.Text = Tmp(go.transform, "Lootpack");
                    m.MiniText = Tmp(go.transform, "Amount");
                });
            }
        }

        public static UiRootNodeLabelItem RootNodeLabelItem
        {
            get
            {
                return Get<UiRootNodeLabelItem>("UiRootNodeLabelItem", go =>
                {
                    var l = go.AddComponent<UiRootNodeLabelItem>();
                    l.SelectedColor = Color.white;
                    l.NotSelectedColor = new Color(0.5f, 0.5f, 0.5f);
                    // The border is the root's own Image.
                    l.BorderImage = go.AddComponent<Image>();
                    l.Button = CallButton(go.transform, "Select", l, "SelectClick");
                    l.NameText = Tmp(l.Button.transform, "Name");
                    // Delete calls DeleteClick. Unlike Select, it is not kept in a field.
                    CallButton(go.transform, "Delete", l, "DeleteClick");
                });
            }
        }

        /// <summary>
        /// A node card of the text event graph: its texts, marks, frame and the input and output insets a link is drawn between;
        /// CenterOnNodeButton centres the graph on it, and an event node's SetEmptyButton makes it an empty node.
        /// </summary>
        public static T Node<T>(string name) where T : UiNodeItemBase
        {
            // The cache is keyed by name, so the name passed in decides which node prefab is
            // reused. Each node type needs its own name. The root is sized 220 by 120 before the
            // node component is added.
            return Get<T>(name, go =>
            {
                ((RectTransform)go.transform).sizeDelta = new Vector2(220f, 120f);
                var n = go.AddComponent<T>();
                n.BackgroundImage = go.AddComponent<Image>();
                n.TitleText = Tmp(go.transform, "Title");
                n.DescriptionText = Tmp(go.transform, "Description");
                n.RequirementsMark = Make.Child(go.transform, "RequirementsMark");
                n.ConsequencesMark = Make.Child(go.transform, "ConsequencesMark");
                n.MusicMark = Make.Child(go.transform, "MusicMark");
                n.SoundMark = Make.Child(go.transform, "SoundMark");
                n.SelectedFrame = Make.Child(go.transform, "SelectedFrame", typeof(Image));
                // The selection frame starts hidden.
                n.SelectedFrame.SetActive(false);
                // There are three inset colours: white for the base, grey for hidden connections,
                // and red for an end.
                n.BaseInsetColor = Color.white;
                n.HiddenConnectionsInsetColor = new Color(0.5f, 0.5f, 0.5f);
                n.EndInsetColor = Color.red;
                // Each inset stores its node and whether it is the input side or the output side.
                n.UiInputNodeInset = Inset(go.transform, "Input", n, NodeInsetType.Input);
                n.UiOutputNodeInset = Inset(go.transform, "Output", n, NodeInsetType.Output);
                CallButton(go.transform, "CenterOnNodeButton", n, "CenterOnNode");
                // Only UiNodeItem nodes get SetEmptyButton, and since is also matches subclasses,
                // so do theirs. Other UiNodeItemBase types have no such child.
                if (n is UiNodeItem) CallButton(go.transform, "SetEmptyButton", n, "SetEmpty");
            });
        }

        static UiNodeInset Inset(Transform parent, string name, UiNodeItemBase node, NodeInsetType type)
        {
            var inset = Make.Child<UiNodeInset>(parent, name);
            inset.InsetType = type;
            inset.UiNode = node;
            inset.Background = inset.gameObject.AddComponent<Image>();
            // Connect is a child of the inset and calls OnClick on the inset.
            CallButton(inset.transform, "Connect", inset, "OnClick");
            return inset;
        }

        public static UiNodeItemContextMenu NodeContextMenu
        {
            get
            {
                return Get<UiNodeItemContextMenu>("UiNodeItemContextMenu", go =>
                {
                    var m = go.AddComponent<UiNodeItemContextMenu>();
                    m.ButtonsHolder = Make.Child(go.transform, "Buttons").transform;
                    // The button prefab has its own entry in the cache. On first use it is built
                    // inside this menu's build, and later reads reuse it.
                    m.UiItemContextMenuButtonPrefab = Get<UiItemContextMenuButton>("UiItemContextMenuButton", b =>
                    {
                        var c = b.AddComponent<UiItemContextMenuButton>();
                        c.Button = Make.Button(b.transform, "Button", null);
                        c.Text = Tmp(c.Button.transform, "Text");
                        // Menu buttons are renamed after their text, so each entry can be found by
                        // its label.
                        b.AddComponent<NamedByLabel>().Label = c.Text;
                    });
                });
            }
        }
        /// <summary>The palette of items (or lootpacks) the economy and bastion windows show: a tile an item, and the tile that adds a new item.</summary>
        public static UiItemsPalette ItemsPalette
        {
            get
            {
                return Get<UiItemsPalette>("Palette", go =>
                {
                    var p = go.AddComponent<UiItemsPalette>();
                    p.DefaultItemsButton = Make.Button(go.transform, "DefaultItems", null);
                    p.LootpackItemsButton = Make.Button(go.transform, "Lootpacks", null);
                    p.ItemsHolder = Make.Child(go.transform, "Items").transform;
                    p.GridGroup = p.ItemsHolder.gameObject.AddComponent<GridLayoutGroup>();
                    // NumberedChildren names the tiles in the holder with the prefix Item.
                    p.ItemsHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Item";
                    // Item tiles and lootpack tiles are plain tiles under separate cache names.
                    // Only the new item tile gets the NewItem button.
                    p.UiEditorItemPrefab = EditorItem("UiEditorItem", false);
                    p.UiLootpackItemPrefab = EditorItem("UiLootpackItem", false);
                    p.UiNewItemPrefab = EditorItem("UiNewItem", true);
                });
            }
        }

        /// <summary>An item tile: its icon, amounts and lootpack numbers; the new item tile has the button that adds an item.</summary>
        static UiEditorItem EditorItem(string name, bool newItem)
        {
            // The name is also the cache key, so UiEditorItem, UiLootpackItem and UiNewItem are
            // three separate prefabs built by the same code.
            return Get<UiEditorItem>(name, go =>
            {
                var i = go.AddComponent<UiEditorItem>();
                FillEditorItem(i);
                if (newItem) CallButton(go.transform, "NewItem", i, "CreateNewItemClick");
            });
        }

        /// <summary>The parts of an item tile its code reads: background, icon, amount texts and lootpack numbers.</summary>
        static void FillEditorItem(UiEditorItem i)
        {
            GameObject go = i.gameObject;
            i.Background = go.AddComponent<Image>();
            i.Icon = Make.Child<Image>(go.transform, "Icon");
            i.Amount = Make.Label(go.transform, "Amount", "");
            // Min and Max sit under RandomAmount, so hiding that holder hides both.
            i.RandomAmountHolder = Make.Child(go.transform, "RandomAmount");
            i.MinAmount = Make.Label(i.RandomAmountHolder.transform, "Min", "");
            i.MaxAmount = Make.Label(i.RandomAmountHolder.transform, "Max", "");
            i.LootpackNumber = Make.Label(go.transform, "LootpackNumber", "");
            i.LootpackCount = Make.Label(go.transform, "LootpackCount", "");
            i.ItemMaterial = new Material((Shader)null) { name = "Item" };
            // RandomValues starts as an empty list, not null.
            i.RandomValues = new List<RandomValue>();
        }

        /// <summary>
        /// An item of a rummage or rat trap draw list, named after its item: QuantityInputField sets its amount,
        /// ChanceInputField its chance in percent, DeleteButton removes it.
        /// </summary>
        public static UiEditorItemChance EditorItemChance
        {
            get
            {
                return Get<UiEditorItemChance>("UiEditorItemChance", go =>
                {
                    var i = go.AddComponent<UiEditorItemChance>();
                    // UiEditorItemChance is passed to FillEditorItem, so it gets the same parts as
                    // any item tile.
                    FillEditorItem(i);
                    i.QuantityInputField = CallInput(go.transform, "QuantityInputField", i, "UpdateItemAmount");
                    i.ChanceInputField = CallInput(go.transform, "ChanceInputField", i, "UpdateChance");
                    CallButton(go.transform, "DeleteButton", i, "DeleteButtonClick");
                    // NamedByItem reads the UiEditorItem on this object, which is this component,
                    // and renames the row after its item every frame.
                    go.AddComponent<NamedByItem>();
                });
            }
        }

        /// <summary>A building of the economy tab's list, named after the name it shows; Select opens it.</summary>
        public static UiBuildingSelectItem BuildingSelectItem
        {
            get
            {
                return Get<UiBuildingSelectItem>("UiBuildingSelectItem", go =>
                {
                    var i = go.AddComponent<UiBuildingSelectItem>();
                    // The root's own Image is the item's target graphic.
                    i.TargetGraphic = go.AddComponent<Image>();
                    i.ModelImage = Make.Child<Image>(go.transform, "ModelImage");
                    i.Text = Tmp(go.transform, "Text");
                    // Select calls SelectBuilding on the item and is not kept in a field.
                    CallButton(go.transform, "Select", i, "SelectBuilding");
                    go.AddComponent<NamedByLabel>().Label = i.Text;
                });
            }
        }

        /// <summary>A tab of a building's components, named after its component: Button opens it, DeleteButton deletes it.</summary>
        public static UiBuildingComponentTabButton ComponentTabButton
        {
            get
            {
                return Get<UiBuildingComponentTabButton>("UiBuildingComponentTabButton", go =>
                {
                    var b = go.AddComponent<UiBuildingComponentTabButton>();
                    b.SelectedColor = Color.white;
                    b.NotSelectedColor = new Color(0.5f, 0.5f, 0.5f);
                    // Button calls SelectComponentClick, and the tab's name text sits beside it on
                    // the root.
                    b.Button = CallButton(go.transform, "Button", b, "SelectComponentClick");
                    b.ButtonName = Tmp(go.transform, "ButtonName");
                    // DeleteButton is kept in a field and is also wired to
                    // DeleteThisComponentClick.
                    b.DeleteButton = CallButton(go.transform, "DeleteButton", b, "DeleteThisComponentClick");
                    go.AddComponent<NamedByLabel>().Label = b.ButtonName;
                });
            }
        }

        /// <summary>A lootpack's tab, named after the lootpack: Button selects it, MoveUpButton and MoveDownButton move it.</summary>
        public static UiLootpackTab LootpackTab
        {
            get
            {
                return Get<UiLootpackTab>("UiLootpackTab", go =>
                {
                    var t = go.AddComponent<UiLootpackTab>();
                    t.TabName = Tmp(go.transform, "TabName");
                    t.Button = CallButton(go.transform, "Button", t, "SelectClick");
                    t.SelectionImage = Make.Child<Image>(go.transform, "SelectionImage");
                    // The move buttons are kept in fields as well as wired to MoveUpClick and
                    // MoveDownClick.
                    t.MoveUpButton = CallButton(go.transform, "MoveUpButton", t, "MoveUpClick");
                    t.MoveDownButton = CallButton(go.transform, "MoveDownButton", t, "MoveDownClick");
                    go.AddComponent<NamedByLabel>().Label = t.TabName;
                });
            }
        }

        /// <summary>A slot of the look editor, named after its slot (LookEdit/Slots/Face): Next and Previous step through the slot's parts, SelectButton shows the part.</summary>
        public static UiEqSelectItem EqSelectItem
        {
            get
            {
                return Get<UiEqSelectItem>("UiEqSelectItem", go =>
                {
                    var i = go.AddComponent<UiEqSelectItem>();
                    i.SlotName = Tmp(go.transform, "SlotName");
                    i.PrefabName = Tmp(go.transform, "PrefabName");
                    i.SelectButton = CallButton(go.transform, "SelectButton", i, "ShowPreviewClick");
                    i.Mask = Make.Child(go.transform, "Mask");
                    // Next and Previous are wired by method name and are not kept in fields.
                    CallButton(go.transform, "Next", i, "NextEqItemClick");
                    CallButton(go.transform, "Previous", i, "PreviousItemClick");
                    go.AddComponent<NamedByLabel>().Label = i.SlotName;
                });
            }
        }

        /// <summary>A task of the task list: Select, Delete, MoveUp, MoveDown, its label and day/night marks.</summary>
        public static UiEditorSelectableElementTaskList TaskListItem
        {
            get
            {
                // The cache name is not the component's type name. Get only uses it as the key and
                // as the name handed to Make.UiPrefab.
                return Get<UiEditorSelectableElementTaskList>("UiEditorTodoElementItem", go =>
                {
                    var i = go.AddComponent<UiEditorSelectableElementTaskList>();
                    i.SelectedColor = Color.white;
                    i.NotSelectedColor = new Color(0.5f, 0.5f, 0.5f);
                    i.Button = CallButton(go.transform, "Select", i, "SelectClick");
                    // The label is a child of the Select button.
                    i.LabelText = Tmp(i.Button.transform, "Label");
                    CallButton(go.transform, "Delete", i, "DeleteClick");
                    i.MoveUpButton = CallButton(go.transform, "MoveUp", i, "MoveUpClick");
                    i.MoveDownButton = CallButton(go.transform, "MoveDown", i, "MoveDownClick");
                    // SelectionImage is kept as a GameObject with an Image, while Day, Night and
                    // DayNight are kept as Image components.
                    i.SelectionImage = Make.Child(go.transform, "Selection", typeof(Image));
                    i.DayImage = Make.Child<Image>(go.transform, "Day");
                    i.NightImage = Make.Child<Image>(go.transform, "Night");
                    i.DayNightImage = Make.Child<Image>(go.transform, "DayNight");
                });
            }
        }

        /// <summary>
        /// The window that edits a task's requirement (Editor/TaskRequirementWindow(Clone)): a panel for each kind of
        /// requirement, named after its field, with its controls (DayOfGameplayPanel/DayOfGameplayInputField,
        /// DayOfGameplayPanel/DayOfGameplayRelationshipToggles/Exactly ...), the add buttons last in their lists
        /// (TextEventsPanel/NodeSelectsHolder/AddNewNode/AddNewNodeButton), RemoveAfterActivationHolder and Close;
        /// the prefabs of its rows are wired as their fields name them.
        /// </summary>
        public static UiTodoRequirementEditWindow TodoRequirementEditWindow
        {
            get
            {
                return Get<UiTodoRequirementEditWindow>("TaskRequirementWindow", go =>
                {
                    var w = go.AddComponent<UiTodoRequirementEditWindow>();
                    Transform t = go.transform;
                    // The block prefab is the cached ScreenBlock.
                    w.UiEditorBlockPrefab = ScreenBlock;
                    w.BlockEditorCamera = true;

                    w.TextEventsPanel = Make.Child(t, "TextEventsPanel");
                    // List returns the scroll rect and gives back its holder through out, so one
                    // call sets both fields.
                    w.TextEventScrollRect = List(w.TextEventsPanel.transform, "NodeSelectsHolder", out w.NodeSelectsHolder);
                    // Only children that carry UiNodeSelect are numbered, as Node1, Node2 and so
                    // on. The AddNewNode child keeps its own name.
                    w.NodeSelectsHolder.gameObject.AddComponent<NumberedByType>().Add<UiNodeSelect>("Node");
                    // AddNewNode is made inside the holder, among the rows. The button is its
                    // child and calls AddNewNodeData on the window.
                    w.AddNewNodeButton = CallButton(Make.Child(w.NodeSelectsHolder, "AddNewNode").transform, "AddNewNodeButton", w, "AddNewNodeData");

                    w.ItemOwnedPanel = Make.Child(t, "ItemOwnedPanel");
                    Transform items = w.ItemOwnedPanel.transform;
                    w.InventoryDropdown = TmpDropdown(items, "InventoryDropdown");
                    // EditorScene.OrderToggles builds the relationship toggles, wired to
                    // RelationShipButtonClick on the window.
                    w.ItemsOwnedRelationshipOfOrderToggles = EditorScene.OrderToggles(items, "ItemsOwnedRelationshipOfOrderToggles", w, "RelationShipButtonClick");
                    w.AddItemsToTaskDescriptionCheckboxHolder = Make.Child(items, "AddItemsToTaskDescriptionCheckboxHolder").transform;
                    w.PaletteItemsItemOwnedHolder = Make.Child(items, "PaletteItemsItemOwnedHolder").transform;
                    w.NeededItemsItemOwnedHolder = Make.Child(items, "NeededItemsItemOwnedHolder").transform;
                    // The palette prefab is the cached ItemsPalette.
                    w.UiItemsPalettePrefab = ItemsPalette;
                    w.ItemEquippedPanel = Make.Child(t, "ItemEquippedPanel");
                    w.EquippedItemIdInputFieldHolder = Make.Child(w.ItemEquippedPanel.transform, "EquippedItemIdInputFieldHolder").transform;
                    w.FirstTimeEquippedCheckBoxHolder = Make.Child(w.ItemEquippedPanel.transform, "FirstTimeEquippedCheckBoxHolder").transform;
                    w.PileCollectedPanel = Make.Child(t, "PileCollectedPanel");
                    w.PileIdInputFieldHolder = Make.Child(w.PileCollectedPanel.transform, "PileIdInputFieldHolder").transform;

                    w.OtherTasksCompletedPanel = Make.Child(t, "OtherTasksCompletedPanel");
                    // The completed list and the active list are built the same way, and both add
                    // buttons call AddNewOtherTaskClick. Only their holders and fields differ.
                    w.OtherTaskCompletedScrollRect = List(w.OtherTasksCompletedPanel.transform, "OtherTasksCompletedHolder", out w.OtherTasksCompletedHolder);
                    w.OtherTasksCompletedHolder.gameObject.AddComponent<NumberedByType>().Add<UiOtherTaskSelect>("Task");
                    w.AddNewOtherTaskCompletedButton = CallButton(Make.Child(w.OtherTasksCompletedHolder, "AddNewOtherTask").transform, "AddNewOtherTaskCompletedButton", w, "AddNewOtherTaskClick");
                    w.OtherTasksActivePanel = Make.Child(t, "OtherTasksActivePanel");
                    w.OtherTaskActiveScrollRect = List(w.OtherTasksActivePanel.transform, "OtherTasksActiveHolder", out w.OtherTasksActiveHolder);
                    w.OtherTasksActiveHolder.gameObject.AddComponent<NumberedByType>().Add<UiOtherTaskSelect>("Task");
                    w.AddNewOtherTaskActiveButton = CallButton(Make.Child(w.OtherTasksActiveHolder, "AddNewOtherTask").transform, "AddNewOtherTaskActiveButton", w, "AddNewOtherTaskClick");

                    w.BuildingBuiltPanel = Make.Child(t, "BuildingBuiltPanel");
                    w.BuildingSelectDropdown = TmpDropdown(w.BuildingBuiltPanel.transform, "BuildingSelectDropdown");
                    w.BuildingUnderConstructionPanel = Make.Child(t, "BuildingUnderConstructionPanel");
                    w.BuildingUnderConstructionDropdown = TmpDropdown(w.BuildingUnderConstructionPanel.transform, "BuildingUnderConstructionDropdown");
                    w.BuildingDamagePanel = Make.Child(t, "BuildingDamagePanel");
                    Transform damage = w.BuildingDamagePanel.transform;
                    w.BuildingDamageSelectDropdown = TmpDropdown(damage, "BuildingDamageSelectDropdown");
                    // The damage percent is read when editing ends, through
                    // UpdateBuildingDamagePercent.
                    w.UiBuildingDamagePercentInputField = CallInput(damage, "UiBuildingDamagePercentInputField", w, "UpdateBuildingDamagePercent");
                    w.BuildingDamageRealtionshipToggles = EditorScene.OrderToggles(damage, "BuildingDamageRealtionshipToggles", w, "RelationShipBuildingDamageToggleClick");

                    w.CharacterStatusPanel = Make.Child(t, "CharacterStatusPanel");
                    w.CharacterStatusesScrollRect = List(w.CharacterStatusPanel.transform, "CharacterStatusesHolder", out w.CharacterStatusesHolder);
                    w.CharacterStatusesHolder.gameObject.AddComponent<NumberedByType>().Add<UiCharacterStatusSelect>("Character");
                    w.AnimalStatusPanel = Make.Child(t, "AnimalStatusPanel");
                    w.AnimalStatusScrollRect = List(w.AnimalStatusPanel.transform, "UiAnimalStatusSelectItemsHolder", out w.UiAnimalStatusSelectItemsHolder);
                    w.UiAnimalStatusSelectItemsHolder.gameObject.AddComponent<NumberedByType>().Add<UiAnimalStatusSelectItem>("Animal");
                    // Animal rows come from the cached AnimalStatusSelectItem.
                    w.UiAnimalStatusSelectItemPrefab = AnimalStatusSelectItem;

                    w.DayOfGameplayPanel = Make.Child(t, "DayOfGameplayPanel");
                    w.DayOfGameplayInputField = CallInput(w.DayOfGameplayPanel.transform, "DayOfGameplayInputField", w, "UpdateDayOfGameplayField");
                    w.DayOfGameplayRelationshipToggles = EditorScene.OrderToggles(w.DayOfGameplayPanel.transform, "DayOfGameplayRelationshipToggles", w, "SetDayRelationshipOfOrder");
                    w.BedOwnedPanel = Make.Child(t, "BedOwnedPanel");
                    w.BedInputField = CallInput(w.BedOwnedPanel.transform, "BedInputField", w, "UpdateBedsInputField");
                    w.BedRelationshipToggles = EditorScene.OrderToggles(w.BedOwnedPanel.transform, "BedRelationshipToggles", w, "SetBedRelationshipOfOrder");

                    w.BastionBattlePanel = Make.Child(t, "BastionBattlePanel");
                    w.BastionBattleTickDropdown = TmpDropdown(w.BastionBattlePanel.transform, "BastionBattleTickDropdown");
                    w.BattleFinishedPanel = Make.Child(t, "BattleFinishedPanel");
                    w.BastionBattleDropdown = TmpDropdown(w.BattleFinishedPanel.transform, "BastionBattleDropdown");
                    w.BattleFinishedYesterdayConditionHolder = Make.Child(w.BattleFinishedPanel.transform, "BattleFinishedYesterdayConditionHolder").transform;
                    w.TrebuchetPanel = Make.Child(t, "TrebuchetPanel");
                    w.TrebuchetAttackHeader = Tmp(w.TrebuchetPanel.transform, "TrebuchetAttackHeader");
                    w.TrebuchetAttackTypeCheckBoxHolder = Make.Child(w.TrebuchetPanel.transform, "TrebuchetAttackTypeCheckBoxHolder").transform;
                    w.CharacterInTheCurrentPlayerRoosterPanel = Make.Child(t, "CharacterInTheCurrentPlayerRoosterPanel");
                    w.SpecialCharacterScrollRect = List(w.CharacterInTheCurrentPlayerRoosterPanel.transform, "SpecialCharactersHolder", out w.SpecialCharactersHolder);
                    w.SpecialCharactersHolder.gameObject.AddComponent<NumberedByType>().Add<UiSpecialCharacter>("Character");
                    w.BastionStatusPanel = Make.Child(t, "BastionStatusPanel");
                    w.BastionStatusHolder = Make.Child(w.BastionStatusPanel.transform, "BastionStatusHolder").transform;
                    w.LayersPanel = Make.Child(t, "LayersPanel");
                    w.LayerDropdownsHolder = Make.Child(w.LayersPanel.transform, "LayerDropdownsHolder").transform;
                    // Children here are counted by UiOtherTaskSelect, so a row carrying that
                    // component is named Layer1, Layer2 and so on. AddNewLayer keeps its name.
                    w.LayerDropdownsHolder.gameObject.AddComponent<NumberedByType>().Add<UiOtherTaskSelect>("Layer");
                    w.AddNewLayerButton = CallButton(Make.Child(w.LayerDropdownsHolder, "AddNewLayer").transform, "AddNewLayerButton", w, "AddNewLayerClick");

                    // RemoveAfterActivationHolder and Close are direct children of the window, not
                    // of any panel.
                    w.RemoveAfterActivationHolder = Make.Child(t, "RemoveAfterActivationHolder").transform;
                    CallButton(t, "Close", w, "CloseWindow");
                    // MainScene.WirePrefab is called only after every panel and field above has
                    // been set.
                    MainScene.WirePrefab(go, 5);
                });
            }
        }

        /// <summary>A row of an animal status requirement: the animal, its value (UiInputField), the relation toggles, AddButton and RemoveButton.</summary>
        public static UiAnimalStatusSelectItem AnimalStatusSelectItem
        {
            get
            {
                return Get<UiAnimalStatusSelectItem>("UiAnimalStatusSelectItem", go =>
                {
                    var i = go.AddComponent<UiAnimalStatusSelectItem>();
                    i.UiDropdown = TmpDropdown(go.transform, "UiDropdown");
                    // The value is read when editing ends, through UpdateValue.
                    i.UiInputField = CallInput(go.transform, "UiInputField", i, "UpdateValue");
                    i.RelationshipOfOrderToggles = EditorScene.OrderToggles(go.transform, "RelationshipOfOrderToggles", i, "RelationshipToggleChanged");
                    // Both buttons are kept in fields and wired to AddClick and RemoveClick.
                    i.AddButton = CallButton(go.transform, "AddButton", i, "AddClick");
                    i.RemoveButton = CallButton(go.transform, "RemoveButton", i, "RemoveClick");
                });
            }
        }

        /// <summary>A scrolled list whose content is the holder its rows are made in.</summary>
        static ScrollRect List(Transform parent, string name, out Transform holder)
        {
            var scroll = Make.Child<ScrollRect>(parent, name);
            // The holder is the scroll rect's own transform and is also set as its content. The
            // rows made in the holder are therefore what the scroll rect moves.
            holder = scroll.transform;
            scroll.content = (RectTransform)holder;
            return scroll;
        }

        /// <summary>A TextMeshPro dropdown (the kind the editor's windows use).</summary>
        static TMP_Dropdown TmpDropdown(Transform parent, string name)
        {
            var d = Make.Child<TMP_Dropdown>(parent, name);
            // As with TmpInput, the dropdown's own Image is its target graphic.
            d.targetGraphic = d.gameObject.AddComponent<Image>();
            return d;
        }

        /// <summary>A button made at run time with its text; it is named after that text.</summary>
        public static Button NamedButton
        {
            get
            {
                // Cached under the plain name Button.
                return Get<Button>("Button", go =>
                {
                    go.AddComponent<Image>();
                    var b = go.AddComponent<Button>();
                    b.targetGraphic = go.GetComponent<Image>();
                    // The text child is made here and handed to NamedByLabel, so the button takes
                    // whatever text is later set on it as its name.
                    go.AddComponent<NamedByLabel>().Label = Tmp(go.transform, "Text");
                });
            }
        }

        /// <summary>The field edits UiValueEditorGenerator picks from: checkbox, slider, number field, tag field.</summary>
        public static List<UiValueEditorEdit> ValueEdits
        {
            get
            {
                // Each read returns a new list, but its elements are the cached prefabs, so two
                // reads give different lists holding the same four objects. None of these builds
                // sets PrefabType.
                return new List<UiValueEditorEdit>
                {
                    Get<UiCheckboxEditorEdit>("UiCheckboxEditorEdit", go => Checkbox(go.AddComponent<UiCheckboxEditorEdit>())),
                    Get<UiValueSliderEditorEdit>("UiValueSliderEditorEdit", go =>
                    {
                        var e = go.AddComponent<UiValueSliderEditorEdit>();
                        e.FieldText = Tmp(go.transform, "Label");
                        e.Slider = Make.Child<Slider>(go.transform, "Slider");
                        // A change of the slider's value calls SetValue on the edit.
                        PersistentCall.Add(e.Slider, "onValueChanged", e, "SetValue");
                        e.PerkValue = Tmp(go.transform, "Value");
                        go.AddComponent<NamedByLabel>().Label = e.FieldText;
                    }),
                    Get<UiValueInputFieldEditorEdit>("UiValueInputFieldEditorEdit", go =>
                    {
                        var e = go.AddComponent<UiValueInputFieldEditorEdit>();
                        e.FieldText = Tmp(go.transform, "Label");
                        // White tints the edit when it can be changed, and grey when it cannot.
                        e.InteractableColor = Color.white;
                        e.NotInteractableColor = new Color(0.5f, 0.5f, 0.5f);
                        // The number field commits when editing ends, through OnEndEdit.
                        e.InputField = CallInput(go.transform, "Input", e, "OnEndEdit");
                        go.AddComponent<NamedByLabel>().Label = e.FieldText;
                    }),
                    Get<UiTagInputFieldDisplay>("UiTagInputFieldDisplay", go => TagField(go.AddComponent<UiTagInputFieldDisplay>())),
                };
            }
        }

        /// <summary>A checkbox: its label and the On and Off buttons, either of which calls ToggleClick; it is named after its label.</summary>
        static void Checkbox(UiCheckboxEditorEdit e)
        {
            e.FieldText = Tmp(e.transform, "Label");
            // TextHolder is the label's own RectTransform.
            e.TextHolder = (RectTransform)e.FieldText.transform;
            e.InteractableColor = Color.white;
            e.NotInteractableColor = new Color(0.5f, 0.5f, 0.5f);
            // On and Off both call the same ToggleClick.
            e.CheckboxOnButton = CallButton(e.transform, "On", e, "ToggleClick");
            e.CheckboxOffButton = CallButton(e.transform, "Off", e, "ToggleClick");
            e.gameObject.AddComponent<NamedByLabel>().Label = e.FieldText;
        }

        /// <summary>An item's checkbox that adds or removes a component (Properties/NewComponents/Demolish/Off).</summary>
        public static UiAvailableComponentToggle ComponentToggle
        {
            // Built by the same Checkbox steps as the plain checkbox, under its own cache name.
            get { return Get<UiAvailableComponentToggle>("UiAvailableComponentToggle", go => Checkbox(go.AddComponent<UiAvailableComponentToggle>())); }
        }

        /// <summary>A tag field: the tag typed in (OnEdit on end of editing) and its translated text shown beside it.</summary>
        static void TagField(UiTagInputFieldDisplay e)
        {
            Transform t = e.transform;
            e.FieldText = Tmp(t, "Label");
            // The typed tag commits through OnEdit when editing ends. DisplayedText is a separate
            // child beside the input.
            e.InputField = CallInput(t, "Input", e, "OnEdit");
            e.DisplayedText = Tmp(t, "Text");
            e.gameObject.AddComponent<NamedByLabel>().Label = e.FieldText;
        }

        public static UiTagInputFieldDisplay TagInputFieldDisplay
        {
            // Uses the same name and build as the tag edit in ValueEdits, so both return one
            // shared object per scene.
            get { return Get<UiTagInputFieldDisplay>("UiTagInputFieldDisplay", go => TagField(go.AddComponent<UiTagInputFieldDisplay>())); }
        }

        public static UiTagInputFieldBuildingDisplay TagInputFieldBuildingDisplay
        {
            // The building tag field reuses TagField under its own cache name.
            get { return Get<UiTagInputFieldBuildingDisplay>("UiTagInputFieldBuildingDisplay", go => TagField(go.AddComponent<UiTagInputFieldBuildingDisplay>())); }
        }

        /// <summary>A row of number fields under one header (Water/ProductionLabelsHolder/Rain/Inputs/Input1, Input2).</summary>
        public static UiMultipleInputFieldEditorEdit MultipleInputFieldEdit
        {
            get
            {
                return Get<UiMultipleInputFieldEditorEdit>("UiMultipleInputFieldEditorEdit", go =>
                {
                    var e = go.AddComponent<UiMultipleInputFieldEditorEdit>();
                    e.HeaderText = Tmp(go.transform, "Header");
                    e.InputFieldsHolder = Make.Child(go.transform, "Inputs").transform;
                    // NumberedChildren names the children of the Inputs holder with the prefix
                    // Input.
                    e.InputFieldsHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Input";
                    go.AddComponent<NamedByLabel>().Label = e.HeaderText;
                });
            }
        }
    }

    /// <summary>
    /// Names the object after its label (the field it edits), so that a typed line can point at a
    /// generated field edit; the game never reads these names.
    /// </summary>
    public class NamedByLabel : MonoBehaviour
    {
        public TMP_Text Label;

        /// <summary>
        /// Runs in LateUpdate, after the frame's Update calls have had a chance to set the label.
        /// It runs again every frame, so the name follows later changes to the text.
        /// </summary>
        void LateUpdate()
        {
            // Slashes become dashes because an object path splits on '/'; a label Min/Max gives
            // the name Min-Max. Empty or missing text leaves the name unchanged.
            if (Label != null && !string.IsNullOrEmpty(Label.text)) name = Label.text.Replace('/', '-');
        }
    }

    /// <summary>
    /// Names the object after a text it shows (an options toggle after its name, SceneOptions/Options/Piles); the game
    /// never reads these names.
    /// </summary>
    public class NamedByText : MonoBehaviour
    {
        /// <summary>
        /// This is a legacy UI Text, unlike the TMP_Text of NamedByLabel, because the options
        /// toggle's name is made by Make.Label.
        /// </summary>
        public Text Label;

        void LateUpdate()
        {
            if (Label != null && !string.IsNullOrEmpty(Label.text)) name = Label.text.Replace('/', '-');
        }
    }

    /// <summary>
    /// The pointer entering and leaving the object, as the PointerEnter and PointerExit entries of the engine's
    /// EventTrigger raise them (a tooltip shown while the pointer is over its control).
    /// </summary>
    public class PointerTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// These are public UnityEvents so PersistentCall can add calls that Instantiate copies, as
        /// OptionsToggle does.
        /// </summary>
        public UnityEvent onPointerEnter = new UnityEvent();
        public UnityEvent onPointerExit = new UnityEvent();

        /// <summary>
        /// The event system calls this when the pointer enters the object. The object needs a
        /// raycast target, such as an Image, to receive it.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData) { onPointerEnter.Invoke(); }

        public void OnPointerExit(PointerEventData eventData) { onPointerExit.Invoke(); }
    }

    /// <summary>
    /// Names an item row (a recipe's ingredient, a component's cost) after the item it shows as the player reads it
    /// ("Wood"), so that a typed line can point at one; the game never reads these names.
    /// </summary>
    public class NamedByItem : MonoBehaviour
    {
        void LateUpdate()
        {
            // Needs a UiEditorItem on the same object. The name is the translated item name, so it
            // is the shown text and changes with the language.
            Item item = GetComponent<UiEditorItem>().GetItem();
            // While the row has no item, it keeps its current name.
            if (item != null) name = LanguageManager.Translate(item.Name).Replace('/', '-');
        }
    }

    /// <summary>
    /// Names an icon tile of the icon windows after the icon it shows (GUI_Icon_Craft), so that a typed line can point at
    /// one; the game never reads these names.
    /// </summary>
    public class NamedByIconPath : MonoBehaviour
    {
        void LateUpdate()
        {
            string path = GetComponent<UiItemIconSelect>().Path;
            // Slashes become dashes, so a whole icon path stays a single part of an object path.
            if (!string.IsNullOrEmpty(path)) name = path.Replace('/', '-');
        }
    }

    /// <summary>
    /// Names the children that hold a given component by their order (Task1, Task2 ...), leaving
    /// other children (an Add button kept last) as they are; the game never reads these names.
    /// </summary>
    public class NumberedByType : MonoBehaviour
    {
        /// <summary>
        /// The Type itself is not serialized, so a copy made by Instantiate starts with it null and
        /// rebuilds it from _typeName.
        /// </summary>
        [NonSerialized] Type _type;
        /// <summary>
        /// The name is assembly-qualified, so Type.GetType can find the type outside this assembly.
        /// </summary>
        [SerializeField] string _typeName;
        [SerializeField] string _prefix;

        public void Add<T>(string prefix) where T : Component
        {
            _type = typeof(T);
            _typeName = _type.AssemblyQualifiedName;
            _prefix = prefix;
        }

        void LateUpdate()
        {
            // The type is restored from its saved name on the first LateUpdate of a copy.
            if (_type == null) _type = Type.GetType(_typeName);
            // Counting starts over every frame, so removing a row renumbers the rest: with Task1,
            // Task2 and Task3, deleting Task2 turns Task3 into Task2.
            int n = 0;
            // Children without the component are skipped and do not advance the count. An Add
            // child in between keeps its name, and the numbers stay consecutive.
            foreach (Transform child in transform)
                if (child.GetComponent(_type) != null) child.name = _prefix + (++n);
        }
    }
}
