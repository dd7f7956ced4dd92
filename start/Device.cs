// The start's device: finds objects by path and hands clicks, typing and key presses to the
// engine stand-in as a player's mouse and keyboard would.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Start
{
    public static class Device
    {
        /// <summary>Finds a live object by its path ("Canvas/Menu/NewGame", quoted if it has spaces), the last parts matching, active ones first.</summary>
        public static GameObject FindObject(string path)
        {
            string[] parts = path.Trim().Trim('"').Trim('/').Split('/');
            GameObject[] all = Resources.FindObjectsOfTypeAll(typeof(GameObject)).Cast<GameObject>()
                .Where(g => g.scene.IsValid() && Matches(g.transform, parts)).ToArray();
            GameObject found = all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
            if (found == null) throw new ArgumentException("no object at '" + path + "'");
            return found;
        }

        static bool Matches(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        /// <summary>"a/b c d" gives the path "a/b" and the text "c d"; a path with spaces is quoted: "a b/c" text.</summary>
        public static void SplitPathAndText(string rest, out string path, out string text)
        {
            rest = rest.Trim();
            if (rest.StartsWith("\""))
            {
                int end = rest.IndexOf('"', 1);
                path = rest.Substring(1, end - 1);
                text = rest.Substring(end + 1).Trim();
                return;
            }
            int space = rest.IndexOf(' ');
            path = space < 0 ? rest : rest.Substring(0, space);
            text = space < 0 ? "" : rest.Substring(space + 1);
        }

        public static void Click(GameObject go, bool right = false)
        {
            if (!(go.transform is RectTransform))
            {
                ClickInWorld(go, right);
                return;
            }
            if (!UiDevice.Click(go, right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left)) Console.Out.WriteLine("! the click changed nothing: " + (UiDevice.WhyNotClickable(go) ?? "nothing there handles a click or it is not interactable"));
        }

        /// <summary>A click on an object in the world: the pointer goes where the main camera sees it (its collider's
        /// centre, else its position) and the button (left, or right) goes down and up, as a mouse click there.</summary>
        static void ClickInWorld(GameObject go, bool right)
        {
            Camera camera = Camera.main;
            if (camera == null) { Console.Out.WriteLine("! no camera sees '" + go.name + "'"); return; }
            Collider collider = go.GetComponent<Collider>();
            Vector3 point = collider != null ? collider.bounds.center : go.transform.position;
            EngineHost.SetMousePosition(camera.WorldToScreenPoint(point));
            EngineHost.PressKey(right ? KeyCode.Mouse1 : KeyCode.Mouse0);
        }

        /// <summary>Moves the pointer to where the main camera sees a world object, as a click there does, without the click;
        /// over a UI object the mouse comes to rest (a hover) until the next click, drag or point.</summary>
        public static void Point(GameObject go)
        {
            if (go.transform is RectTransform)
            {
                if (!UiDevice.Point(go)) Console.Out.WriteLine("! nothing there can be pointed at: " + UiDevice.WhyNotClickable(go));
                return;
            }
            Collider collider = go.GetComponent<Collider>();
            EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(collider != null ? collider.bounds.center : go.transform.position));
        }

        public static void Type(GameObject go, string text)
        {
            if (!UiDevice.Type(go, text)) Console.Out.WriteLine("! nothing there takes typed text");
        }

        public static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            sb.Append(Path(go.transform)).Append(go.activeInHierarchy ? " (active)" : " (inactive)");
            if (!(go.transform is RectTransform)) sb.Append(" at ").Append(go.transform.position.ToString());
            int turned = Mathf.RoundToInt(go.transform.eulerAngles.y) % 360;
            if (!(go.transform is RectTransform) && turned != 0) sb.Append(" turned ").Append(turned);
            sb.AppendLine();
            string ui = UiDevice.Describe(go);
            sb.Append(ui);
            if (ui.Length > 0 && !ui.EndsWith("\n")) sb.AppendLine();
            foreach (Component c in go.GetComponents<Component>())
                sb.Append("  ").Append(c.GetType().Name).AppendLine(c is Behaviour b && !b.enabled ? " (disabled)" : "");
            foreach (Transform child in go.transform)
                sb.Append("  child: ").Append(child.name).AppendLine(child.gameObject.activeSelf ? "" : " (inactive)");
            return sb.ToString();
        }

        static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
    }
}
