// Stand-in for the engine's pointer and keyboard device on the UI: the host's "click", "type" and
// "show" lines arrive here. A click (and a drag, and the scroll wheel) goes through ExecuteEvents as
// the engine's input module would send a real mouse action; typing selects an input field, types the
// text and submits it; Describe prints the state of the UI components under an object. The pointer data it keeps is what the input
// modules report (GetLastPointerEventData, IsPointerOverGameObject) and what RaycastAll returns. A click spans frames in Input
// as a real one does: a frame runs with the button going down over the object before the press is sent, the next frame sees
// it come up with the pointer still there, and the pointer leaves the object after that.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static partial class UiDevice
    {
        /// <summary>Two clicks on the same object closer than this (unscaled seconds) make a double click.</summary>
        const float k_DoubleClickTime = 0.3f;

        static readonly Dictionary<int, PointerEventData> s_Pointers = new Dictionary<int, PointerEventData>();
        static GameObject s_LastPress;
        static float s_LastClickTime = float.NegativeInfinity;
        static int s_LastClickCount;

        /// <summary>The pointer left over the object of the last click, and the frames it still stays there.</summary>
        static PointerEventData s_Resting;
        static int s_RestFrames;
        static readonly Action s_RestTick = RestTick;

        /// <summary>The component kinds that Type can type into, in order: the first one found on the object wins.</summary>
        static readonly List<KeyValuePair<Type, Func<Component, string, bool>>> s_Typers = new List<KeyValuePair<Type, Func<Component, string, bool>>>();

        /// <summary>The component kinds that Describe reports, each with its one-line state.</summary>
        static readonly List<KeyValuePair<Type, Func<Component, string>>> s_Describers = new List<KeyValuePair<Type, Func<Component, string>>>();

        static UiDevice()
        {
            EngineHost.AddResetAction(Reset);
            AddUiKinds();
            AddTextMeshProKinds();
        }

        /// <summary>Registers a component kind that Type can type into. <paramref name="type"/> types the
        /// text into the component (select, type, submit) and says whether it took it.</summary>
        public static void AddTyper<T>(Func<T, string, bool> type) where T : Component
        {
            s_Typers.Add(new KeyValuePair<Type, Func<Component, string, bool>>(typeof(T), (c, s) => type((T)c, s)));
        }

        /// <summary>Registers a component kind that Describe reports with a one-line state.</summary>
        public static void AddDescriber<T>(Func<T, string> describe) where T : Component
        {
            s_Describers.Add(new KeyValuePair<Type, Func<Component, string>>(typeof(T), c => describe((T)c)));
        }

        /// <summary>The TextMeshPro stand-in's kinds (implemented beside it, if present).</summary>
        static partial void AddTextMeshProKinds();

        static void Reset()
        {
            s_Pointers.Clear();
            s_LastPress = null;
            s_LastClickTime = float.NegativeInfinity;
            s_LastClickCount = 0;
            s_Resting = null;
        }

        // ---- the pointer, as the event system and input modules see it ----

        internal static PointerEventData GetPointerData(int pointerId)
        {
            PointerEventData data;
            return s_Pointers.TryGetValue(pointerId, out data) ? data : null;
        }

        internal static bool IsPointerOver(int pointerId)
        {
            PointerEventData data = GetPointerData(pointerId);
            return data != null && data.pointerEnter != null;
        }

        /// <summary>The objects under the device's pointer, topmost first: the object the pointer is on,
        /// then those above it in the hierarchy that hold a raycast target graphic.</summary>
        internal static void Raycast(PointerEventData eventData, List<RaycastResult> results)
        {
            PointerEventData data = GetPointerData(PointerInputModule.kMouseLeftId);
            GameObject over = data != null ? data.pointerEnter : null;
            if (over == null) return;
            int index = 0;
            for (Transform t = over.transform; t != null; t = t.parent)
            {
                if (t.gameObject != over)
                {
                    bool target = false;
                    foreach (Graphic g in t.GetComponents<Graphic>())
                        if (g.isActiveAndEnabled && g.raycastTarget) target = true;
                    if (!target) continue;
                }
                results.Add(new RaycastResult
                {
                    gameObject = t.gameObject,
                    module = t.GetComponentInParent<BaseRaycaster>(),
                    index = index++,
                    screenPosition = data.position
                });
            }
        }

        /// <summary>The engine's pointer move: exit to the objects left (up to the common ancestor),
        /// enter to the objects reached, keeping the pointer's hovered list.</summary>
        internal static void MovePointer(PointerEventData data, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || data.pointerEnter == null)
            {
                foreach (GameObject h in data.hovered.ToArray())
                    ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                if (newEnterTarget == null)
                {
                    data.pointerEnter = null;
                    return;
                }
            }
            if (data.pointerEnter == newEnterTarget) return;

            GameObject commonRoot = null;
            if (data.pointerEnter != null)
                for (Transform t = newEnterTarget.transform; t != null && commonRoot == null; t = t.parent)
                    if (data.pointerEnter.transform == t || data.pointerEnter.transform.IsChildOf(t)) commonRoot = t.gameObject;

            if (data.pointerEnter != null)
            {
                for (Transform t = data.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t) break;
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            }

            data.pointerEnter = newEnterTarget;
            for (Transform t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }

        // ---- click ----

        /// <summary>Why a click on <paramref name="go"/> would not reach it, or null when it would.</summary>
        public static string WhyNotClickable(GameObject go)
        {
            if (go == null) return "no such object";
            if (!go.activeInHierarchy) return "'" + go.name + "' is not active";
            if (!CanvasGroup.GroupsAllow(go.transform, true)) return "a CanvasGroup above '" + go.name + "' does not block raycasts";
            return null;
        }

        /// <summary>A left mouse click on <paramref name="go"/>, as the engine's input module sends it:
        /// pointer enter, down (to the first handler up the hierarchy; a selectable there takes the
        /// selection, otherwise the selection is cleared), up, click (when press and release found the
        /// same handler); in Input the button goes down in a frame run before the press is sent and comes up
        /// in the next frame, the pointer over the object in both; it leaves the object after them. Returns false when nothing handled the press or click, when
        /// the control that took it is not interactable, or when the object cannot be clicked (inactive, or
        /// under a CanvasGroup that lets raycasts through). Two clicks on the same object less than 0.3 s
        /// (unscaled time) apart make a double click (clickCount 2), as with a real mouse.</summary>
        public static bool Click(GameObject go) { return Click(go, PointerEventData.InputButton.Left); }

        /// <summary>A click with the given button (the right and middle buttons have their own pointer ids).</summary>
        public static bool Click(GameObject go, PointerEventData.InputButton button)
        {
            string why = WhyNotClickable(go);
            if (why != null)
            {
                Debug.LogWarning("Click: " + why);
                return false;
            }
            PointerEventData data = NewPointer(go, button);
            KeyCode key = KeyCode.Mouse0 + (int)button;
            bool handled = false;
            try
            {
                MovePointer(data, go);
                Input.Set(key, true);
                EngineLoop.Step(EngineHost.FrameSeconds);
                handled = Press(data, go);
                // judged at the press: a control that hides or disables itself when clicked was still clicked
                GameObject pressed = data.pointerPress;
                Selectable control = pressed != null ? pressed.GetComponent<Selectable>() : null;
                bool interactable = control == null || control.IsInteractable();
                handled |= Release(data, go);
                if (!interactable)
                {
                    Debug.LogWarning("Click: '" + pressed.name + "' is not interactable");
                    handled = false;
                }
            }
            finally
            {
                // the next frame sees the button come up over the object; the pointer leaves it the frame after
                Input.Set(key, false);
                s_Resting = data;
                s_RestFrames = 1;
                if (!EngineLoop.s_FrameStartActions.Contains(s_RestTick)) EngineLoop.s_FrameStartActions.Add(s_RestTick);
            }
            return handled;
        }

        /// <summary>At each frame's start: the pointer left by a click leaves its object once the click's release frame has run.</summary>
        static void RestTick()
        {
            if (s_Resting != null && s_RestFrames-- <= 0) Leave();
        }

        static void Leave()
        {
            PointerEventData resting = s_Resting;
            s_Resting = null;
            if (resting != null) MovePointer(resting, null);
        }

        /// <summary>A left-button drag from <paramref name="from"/> to <paramref name="to"/>, as the engine's
        /// input module sends it: press on the first object, begin drag on its drag handler (the press
        /// stops counting as a click), a drag step, the pointer moves to the second object (exit / enter),
        /// another drag step, release there: drop on the first drop handler up from <paramref name="to"/>,
        /// end drag; then the pointer leaves. <paramref name="to"/> null (or not under the pointer) drops
        /// outside the UI. Returns false when <paramref name="from"/> has no drag handler.</summary>
        public static bool Drag(GameObject from, GameObject to)
        {
            string why = WhyNotClickable(from);
            if (why != null)
            {
                Debug.LogWarning("Drag: " + why);
                return false;
            }
            if (to != null && WhyNotClickable(to) != null)
            {
                Debug.LogWarning("Drag: " + WhyNotClickable(to) + "; dropping outside the UI");
                to = null;
            }
            PointerEventData data = NewPointer(from, PointerEventData.InputButton.Left);
            bool started = false;
            try
            {
                MovePointer(data, from);
                Press(data, from);
                if (data.pointerDrag != null)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                    started = true;
                    if (data.pointerPress != data.pointerDrag)
                    {
                        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                        data.eligibleForClick = false;
                        data.pointerPress = null;
                        data.rawPointerPress = null;
                    }
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
                else Debug.LogWarning("Drag: nothing on '" + from.name + "' can be dragged");

                Vector2 end = to != null ? ScreenPoint(to) : data.position;
                data.delta = end - data.position;
                data.position = end;
                data.pointerCurrentRaycast = to != null ? Hit(to, end) : new RaycastResult();
                MovePointer(data, to);
                if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                data.delta = Vector2.zero;
                Release(data, to);
            }
            finally
            {
                MovePointer(data, null);
            }
            return started;
        }

        /// <summary>The mouse wheel over <paramref name="go"/>: a scroll event (positive delta is up) to the
        /// first scroll handler up its hierarchy. Returns false when there is none.</summary>
        public static bool Scroll(GameObject go, float delta)
        {
            string why = WhyNotClickable(go);
            if (why != null)
            {
                Debug.LogWarning("Scroll: " + why);
                return false;
            }
            PointerEventData data = NewPointer(go, PointerEventData.InputButton.Left);
            data.scrollDelta = new Vector2(0f, delta);
            try
            {
                MovePointer(data, go);
                return ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.scrollHandler) != null;
            }
            finally
            {
                MovePointer(data, null);
            }
        }

        /// <summary>The mouse comes to rest over <paramref name="go"/> (a hover): the pointer enters it and stays there until
        /// the next click, drag, scroll or point. Returns false when the object cannot be pointed at.</summary>
        public static bool Point(GameObject go)
        {
            string why = WhyNotClickable(go);
            if (why != null)
            {
                Debug.LogWarning("Point: " + why);
                return false;
            }
            PointerEventData data = NewPointer(go, PointerEventData.InputButton.Left);
            MovePointer(data, go);
            s_Resting = data;
            s_RestFrames = int.MaxValue;
            return true;
        }

        static PointerEventData NewPointer(GameObject go, PointerEventData.InputButton button)
        {
            Leave();
            int id = button == PointerEventData.InputButton.Left ? PointerInputModule.kMouseLeftId
                : button == PointerEventData.InputButton.Right ? PointerInputModule.kMouseRightId : PointerInputModule.kMouseMiddleId;
            Vector2 at = ScreenPoint(go);
            PointerEventData data = new PointerEventData(EventSystem.current) { pointerId = id, button = button, position = at };
            data.pointerCurrentRaycast = Hit(go, at);
            s_Pointers[id] = data;
            // The mouse ids share one pointer position: what the left pointer is over is what the screen shows under the mouse.
            if (id != PointerInputModule.kMouseLeftId) s_Pointers[PointerInputModule.kMouseLeftId] = data;
            return data;
        }

        static RaycastResult Hit(GameObject go, Vector2 at)
        {
            return new RaycastResult { gameObject = go, module = go.GetComponentInParent<BaseRaycaster>(), screenPosition = at };
        }

        /// <summary>The button goes down over <paramref name="go"/>: a selectable up the hierarchy takes the
        /// selection (otherwise it is cleared), pointer down goes to the first handler up the hierarchy,
        /// and the drag handler is found. Returns whether a pointer down handler took it.</summary>
        static bool Press(PointerEventData data, GameObject go)
        {
            EventSystem es = EventSystem.current;
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            if (es != null)
            {
                GameObject selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(go);
                if (selectHandler != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
            }
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            bool handled = pressed != null;
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);

            float now = Time.unscaledTime;
            if (pressed != null && pressed == s_LastPress && now - s_LastClickTime < k_DoubleClickTime) s_LastClickCount++;
            else s_LastClickCount = 1;
            s_LastPress = pressed;
            s_LastClickTime = now;
            data.clickCount = s_LastClickCount;
            data.clickTime = now;
            data.pointerPress = pressed;
            data.rawPointerPress = go;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            return handled;
        }

        /// <summary>The button comes up over <paramref name="go"/> (null: outside the UI): pointer up to
        /// the pressed object, click when the press and the release found the same click handler, else
        /// drop after a drag; end drag. Returns whether a click was sent.</summary>
        static bool Release(PointerEventData data, GameObject go)
        {
            bool clicked = false;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
            {
                data.pointerClick = clickHandler;
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                clicked = true;
            }
            else if (data.pointerDrag != null && data.dragging && go != null)
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.dropHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.pointerClick = null;
            if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.pointerDrag = null;
            data.dragging = false;
            return clicked;
        }

        /// <summary>The centre of the object's rectangle on the screen.</summary>
        static Vector2 ScreenPoint(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            if (rt == null) return Vector2.zero;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Vector3 c = (corners[0] + corners[2]) * 0.5f;
            return new Vector2(c.x, c.y);
        }

        /// <summary>Gives the keyboard focus to <paramref name="go"/> through the event system (select
        /// and deselect events), as a click on it would.</summary>
        public static void Select(GameObject go)
        {
            EventSystem es = EventSystem.current;
            if (es != null)
            {
                if (es.currentSelectedGameObject != go) es.SetSelectedGameObject(go, new BaseEventData(es));
            }
            else ExecuteEvents.Execute(go, new BaseEventData(null), ExecuteEvents.selectHandler);
        }

        // ---- typing ----

        /// <summary>Types <paramref name="text"/> into the input field on <paramref name="go"/> (or the first
        /// one below it): selects the field, types the text over its content character by character
        /// (each change raises onValueChanged), then presses Enter (onSubmit, then onEndEdit as the field
        /// loses the focus). On a Dropdown it chooses the option with that text (or index); on a Slider
        /// it sets that value. Returns false when there is no such control or it is not interactable.</summary>
        public static bool Type(GameObject go, string text)
        {
            string why = WhyNotClickable(go);
            if (why != null)
            {
                Debug.LogWarning("Type: " + why);
                return false;
            }
            for (int pass = 0; pass < 2; pass++)
                foreach (var kind in s_Typers)
                {
                    Component c = pass == 0 ? go.GetComponent(kind.Key) : go.GetComponentInChildren(kind.Key);
                    if (c != null) return kind.Value(c, text ?? "");
                }
            Debug.LogWarning("Type: no input field on '" + go.name + "'");
            return false;
        }

        // ---- show ----

        /// <summary>A few lines with the state of the UI components on <paramref name="go"/> and its
        /// active children: texts, toggles, sliders, dropdowns, input fields, interactable flags.</summary>
        public static string Describe(GameObject go)
        {
            if (go == null) return "(no such object)";
            var sb = new StringBuilder();
            Describe(go.transform, "", sb, true);
            return sb.ToString().TrimEnd('\n');
        }

        static void Describe(Transform t, string path, StringBuilder sb, bool root)
        {
            GameObject go = t.gameObject;
            string name = root ? go.name : path + go.name;
            if (root && !go.activeInHierarchy) sb.Append(name).Append(": (inactive)\n");
            var parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c == null) continue;
                // the most derived registered kind describes the component
                Func<Component, string> describe = null;
                Type best = null;
                foreach (var kind in s_Describers)
                    if (kind.Key.IsInstanceOfType(c) && (best == null || kind.Key.IsSubclassOf(best))) { best = kind.Key; describe = kind.Value; }
                if (describe == null) continue;
                string s = describe(c);
                if (!string.IsNullOrEmpty(s)) parts.Add(s);
            }
            if (parts.Count > 0) sb.Append(name).Append(": ").Append(string.Join("; ", parts)).Append('\n');
            foreach (Transform child in t)
                if (child.gameObject.activeSelf) Describe(child, name + "/", sb, false);
        }

        internal static string Quote(string s) { return s == null ? "null" : "\"" + s.Replace("\n", "\\n") + "\""; }

        /// <summary>Typing into an InputField: select it, type over its text, press Enter.</summary>
        static bool TypeInto(InputField f, string text)
        {
            if (!f.IsActive() || !f.IsInteractable() || f.readOnly)
            {
                Debug.LogWarning("Type: '" + f.name + "' is not interactable");
                return false;
            }
            Select(f.gameObject);
            f.TypeByDevice(text);
            f.PressEnter();
            return true;
        }

        /// <summary>Choosing a Dropdown option as the open list does: by its text, else by its index.</summary>
        static bool Choose(Dropdown d, string option)
        {
            if (!d.IsActive() || !d.IsInteractable())
            {
                Debug.LogWarning("Type: '" + d.name + "' is not interactable");
                return false;
            }
            int index = d.options.FindIndex(o => o.text == option);
            if (index < 0) index = d.options.FindIndex(o => o.text != null && string.Equals(o.text.Trim(), option.Trim(), StringComparison.OrdinalIgnoreCase));
            int parsed;
            if (index < 0 && int.TryParse(option, out parsed) && parsed >= 0 && parsed < d.options.Count) index = parsed;
            if (index < 0)
            {
                Debug.LogWarning("Type: '" + d.name + "' has no option " + Quote(option));
                return false;
            }
            Select(d.gameObject);
            d.Show();
            d.value = index;
            d.Hide();
            return true;
        }

        /// <summary>Dragging a Slider to a value (a number, invariant culture).</summary>
        static bool SetSlider(Slider s, string value)
        {
            float v;
            if (!s.IsActive() || !s.IsInteractable() || !float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v))
            {
                Debug.LogWarning("Type: '" + s.name + "' is not interactable or " + Quote(value) + " is not a number");
                return false;
            }
            Select(s.gameObject);
            s.value = v;
            return true;
        }

        static string Flag(Selectable s) { return s.IsInteractable() ? "" : " (not interactable)"; }

        /// <summary>The engine UI's own kinds.</summary>
        static void AddUiKinds()
        {
            AddTyper<InputField>(TypeInto);
            AddTyper<Dropdown>(Choose);
            AddTyper<Slider>(SetSlider);

            AddDescriber<Text>(t => "Text " + Quote(t.text));
            AddDescriber<Selectable>(s => s.GetType().Name + Flag(s));
            AddDescriber<Toggle>(t => "Toggle isOn=" + t.isOn + Flag(t));
            AddDescriber<Slider>(s => "Slider value=" + s.value + " [" + s.minValue + ".." + s.maxValue + "]" + Flag(s));
            AddDescriber<Scrollbar>(s => "Scrollbar value=" + s.value + Flag(s));
            AddDescriber<Dropdown>(d => "Dropdown value=" + d.value + " caption=" + Quote(d.options.Count > 0 ? d.options[Mathf.Clamp(d.value, 0, d.options.Count - 1)].text : "")
                + " options=[" + string.Join(", ", d.options.ConvertAll(o => o.text)) + "]" + (d.IsShown ? " (open)" : "") + Flag(d));
            AddDescriber<InputField>(f => "InputField text=" + Quote(f.text) + (f.isFocused ? " (focused)" : "") + Flag(f));
            // A sprite made from a picture file (a named texture) shows the picture's name and the sprite's size.
            AddDescriber<Image>(i => i.type == Image.Type.Filled ? "Image fillAmount=" + i.fillAmount
                : i.sprite != null && !string.IsNullOrEmpty(i.sprite.texture.name) ? "Image sprite=" + Quote(i.sprite.texture.name) + " " + i.sprite.rect.width + "x" + i.sprite.rect.height : null);
            AddDescriber<CanvasGroup>(g => g.alpha == 1f && g.interactable && g.blocksRaycasts ? null
                : "CanvasGroup alpha=" + g.alpha + (g.interactable ? "" : " not interactable") + (g.blocksRaycasts ? "" : " no raycasts"));
        }
    }
}
