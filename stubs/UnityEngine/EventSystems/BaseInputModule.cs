// Stand-in for the engine's UnityEngine.EventSystems.BaseInputModule, PointerInputModule and
// StandaloneInputModule: the pointer data of each pointer id is the device stand-in's (UiDevice),
// so GetLastPointerEventData and IsPointerOverGameObject report the last typed click; Process sends
// the update event to the selected object each frame.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        [System.NonSerialized] protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        [System.NonSerialized] AxisEventData m_AxisEventData;
        [System.NonSerialized] BaseEventData m_BaseEventData;

        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();

        public virtual bool IsModuleSupported() { return true; }
        public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsPointerOverGameObject(int pointerId) { return false; }

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (RaycastResult r in candidates)
                if (r.gameObject != null) return r;
            return new RaycastResult();
        }

        protected virtual BaseEventData GetBaseEventData()
        {
            if (m_BaseEventData == null) m_BaseEventData = new BaseEventData(eventSystem);
            m_BaseEventData.Reset();
            return m_BaseEventData;
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            if (m_AxisEventData == null) m_AxisEventData = new AxisEventData(eventSystem);
            m_AxisEventData.Reset();
            m_AxisEventData.moveVector = new Vector2(x, y);
            m_AxisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return m_AxisEventData;
        }

        protected static MoveDirection DetermineMoveDirection(float x, float y) { return DetermineMoveDirection(x, y, 0.6f); }

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }

        /// <summary>Sends exit to what the pointer leaves and enter to what it reaches, up both hierarchies
        /// to their common ancestor, keeping the pointer's hovered list.</summary>
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            UiDevice.MovePointer(currentPointerData, newEnterTarget);
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;
        public const int kFakeTouchesId = -4;

        [System.NonSerialized] protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        /// <summary>The pointer data of an id; the device's data for the mouse ids.</summary>
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            // Unlike Unity, which looks only in its own dictionary, this stub first stores
            // UiDevice's data for the id whenever that is not null, so for such ids the device's
            // object is returned and no new data is created.
            PointerEventData device = UiDevice.GetPointerData(id);
            if (device != null) m_PointerData[id] = device;
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem) { pointerId = id };
                m_PointerData.Add(id, data);
                return true;
            }
            return false;
        }

        protected void RemovePointerData(PointerEventData data) { m_PointerData.Remove(data.pointerId); }

        protected PointerEventData GetLastPointerEventData(int id)
        {
            PointerEventData data;
            GetPointerData(id, out data, false);
            return data;
        }

        public override bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData data = GetLastPointerEventData(pointerId);
            return data != null && data.pointerEnter != null;
        }

        protected void ClearSelection()
        {
            BaseEventData e = GetBaseEventData();
            foreach (PointerEventData p in m_PointerData.Values) HandlePointerExitAndEnter(p, null);
            m_PointerData.Clear();
            if (eventSystem != null) eventSystem.SetSelectedGameObject(null, e);
        }

        protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
        {
            GameObject selectHandlerGO = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
            if (eventSystem != null && selectHandlerGO != eventSystem.currentSelectedGameObject)
                eventSystem.SetSelectedGameObject(null, pointerEvent);
        }

        protected bool SendUpdateEventToSelectedObject()
        {
            EventSystem es = eventSystem;
            if (es == null || es.currentSelectedGameObject == null) return false;
            BaseEventData data = GetBaseEventData();
            ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            return data.used;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("<b>Pointer Input Module of type: </b>" + GetType());
            foreach (var pair in m_PointerData)
            {
                if (pair.Value == null) continue;
                sb.AppendLine("<B>Pointer:</b> " + pair.Key);
                sb.AppendLine(pair.Value.ToString());
            }
            return sb.ToString();
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        [SerializeField] string m_HorizontalAxis = "Horizontal";
        [SerializeField] string m_VerticalAxis = "Vertical";
        [SerializeField] string m_SubmitButton = "Submit";
        [SerializeField] string m_CancelButton = "Cancel";
        [SerializeField] float m_InputActionsPerSecond = 10;
        [SerializeField] float m_RepeatDelay = 0.5f;
        /// <summary>
        /// This flag is only stored here: ShouldActivateModule is not overridden, so unlike Unity,
        /// where it lets the module activate without input, it has no effect.
        /// </summary>
        [SerializeField] bool m_ForceModuleActive;

        protected StandaloneInputModule() { }

        public string horizontalAxis { get { return m_HorizontalAxis; } set { m_HorizontalAxis = value; } }
        public string verticalAxis { get { return m_VerticalAxis; } set { m_VerticalAxis = value; } }
        public string submitButton { get { return m_SubmitButton; } set { m_SubmitButton = value; } }
        public string cancelButton { get { return m_CancelButton; } set { m_CancelButton = value; } }
        public float inputActionsPerSecond { get { return m_InputActionsPerSecond; } set { m_InputActionsPerSecond = value; } }
        public float repeatDelay { get { return m_RepeatDelay; } set { m_RepeatDelay = value; } }
        public bool forceModuleActive { get { return m_ForceModuleActive; } set { m_ForceModuleActive = value; } }

        public override void ActivateModule()
        {
            base.ActivateModule();
            EventSystem es = eventSystem;
            if (es == null) return;
            GameObject toSelect = es.currentSelectedGameObject;
            if (toSelect == null) toSelect = es.firstSelectedGameObject;
            es.SetSelectedGameObject(toSelect, GetBaseEventData());
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            ClearSelection();
        }

        /// <summary>
        /// Unlike Unity's StandaloneInputModule, which also sends move, submit and cancel events
        /// and processes mouse and touch input, this stub only sends the update event and ignores
        /// whether it was used, so the axis, button, rate and repeat settings are never read.
        /// </summary>
        public override void Process()
        {
            SendUpdateEventToSelectedObject();
        }
    }
}
