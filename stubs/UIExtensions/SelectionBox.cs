// Replacement for the Unity UI Extensions package's SelectionBox: selects scene objects (every live
// IBoxSelectable component) with the left mouse button. Dragging spans a screen rectangle; the
// objects whose position the camera shows inside it are marked (preSelected) while dragging and
// selected on release. A click without a drag selects the object whose collider is under the
// mouse. Unless Shift or Ctrl is held, objects left out are deselected. Presses over a UI element
// and presses while IsBlocked is set start nothing. No box is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class SelectionBox : MonoBehaviour
    {
        /// <summary>Mouse travel (pixels) before a press counts as a drag.</summary>
        const float DragThreshold = 4f;

        /// <summary>While true, no selection starts and a drag in progress is dropped.</summary>
        public bool IsBlocked;

        /// <summary>The camera that shows the objects; Camera.main when not set.</summary>
        public Camera selectionCamera;

        [System.NonSerialized] bool m_Pressed;
        [System.NonSerialized] Vector2 m_Origin;

        /// <summary>True while a box is being dragged.</summary>
        public bool IsActive { get; private set; }

        void Update()
        {
            if (IsBlocked)
            {
                if (m_Pressed) Cancel();
                return;
            }

            Vector2 mouse = Input.mousePosition;
            if (Input.GetMouseButtonDown(0) && !IsOverUi())
            {
                m_Pressed = true;
                m_Origin = mouse;
            }
            if (!m_Pressed) return;

            if (!IsActive && (mouse - m_Origin).magnitude > DragThreshold) IsActive = true;
            if (IsActive) MarkInside(ScreenRect(mouse));

            if (!Input.GetMouseButton(0))
            {
                if (IsActive) SelectInside(ScreenRect(mouse));
                else SelectUnderMouse(mouse);
                m_Pressed = false;
                IsActive = false;
            }
        }

        void Cancel()
        {
            foreach (IBoxSelectable s in Selectables()) if (s.preSelected) s.preSelected = false;
            m_Pressed = false;
            IsActive = false;
        }

        static bool IsOverUi()
        {
            EventSystem system = EventSystem.current;
            return system != null && system.IsPointerOverGameObject();
        }

        static bool Additive()
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)
                || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        }

        Rect ScreenRect(Vector2 mouse)
        {
            float x = Mathf.Min(m_Origin.x, mouse.x), y = Mathf.Min(m_Origin.y, mouse.y);
            return new Rect(x, y, Mathf.Abs(mouse.x - m_Origin.x), Mathf.Abs(mouse.y - m_Origin.y));
        }

        Camera ViewCamera { get { return selectionCamera != null ? selectionCamera : Camera.main; } }

        static List<IBoxSelectable> Selectables()
        {
            var result = new List<IBoxSelectable>();
            foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
                if (mb is IBoxSelectable s) result.Add(s);
            return result;
        }

        bool IsInside(IBoxSelectable selectable, Rect rect, Camera cam)
        {
            if (cam == null) return false;
            Vector3 p = cam.WorldToScreenPoint(selectable.transform.position);
            return p.z >= 0f && p.x >= rect.xMin && p.x <= rect.xMax && p.y >= rect.yMin && p.y <= rect.yMax;
        }

        void MarkInside(Rect rect)
        {
            Camera cam = ViewCamera;
            foreach (IBoxSelectable s in Selectables())
            {
                bool inside = IsInside(s, rect, cam);
                if (s.preSelected != inside) s.preSelected = inside;
            }
        }

        void SelectInside(Rect rect)
        {
            Camera cam = ViewCamera;
            var chosen = new List<IBoxSelectable>();
            foreach (IBoxSelectable s in Selectables())
                if (IsInside(s, rect, cam)) chosen.Add(s);
            Apply(chosen);
        }

        void SelectUnderMouse(Vector2 mouse)
        {
            var chosen = new List<IBoxSelectable>();
            Camera cam = ViewCamera;
            RaycastHit hit;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(mouse), out hit))
            {
                IBoxSelectable s = hit.collider.GetComponentInParent<IBoxSelectable>();
                if (s != null)
                {
                    s.preSelected = true;
                    chosen.Add(s);
                }
            }
            Apply(chosen);
        }

        /// <summary>Selects the chosen objects (still marked, so the editor sees one selection, not one per object), then clears the marks.</summary>
        static void Apply(List<IBoxSelectable> chosen)
        {
            List<IBoxSelectable> all = Selectables();
            if (!Additive())
                foreach (IBoxSelectable s in all)
                    if (s.IsSelected && !chosen.Contains(s)) s.IsSelected = false;
            foreach (IBoxSelectable s in chosen)
                if (!s.IsSelected) s.IsSelected = true;
            foreach (IBoxSelectable s in all)
                if (s.preSelected) s.preSelected = false;
        }
    }
}
