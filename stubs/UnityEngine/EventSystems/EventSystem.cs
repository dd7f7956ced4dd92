// Stand-in for the engine's UnityEngine.EventSystems.EventSystem: the current selection (with
// select / deselect events), the pointer queries that the game asks (IsPointerOverGameObject,
// RaycastAll, answered from the device stand-in's pointer), and each frame the input module's work.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        static EventSystem()
        {
            EngineHost.AddResetAction(() => s_Systems.Clear());
        }

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_sendNavigationEvents = true;
        [SerializeField] int m_DragThreshold = 10;

        [System.NonSerialized] GameObject m_CurrentSelected;
        [System.NonSerialized] bool m_SelectionGuard;
        [System.NonSerialized] BaseInputModule m_CurrentInputModule;
        [System.NonSerialized] bool m_Activated;

        protected EventSystem() { }

        /// <summary>The first enabled EventSystem.</summary>
        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                int i = s_Systems.IndexOf(value);
                if (i < 0) return;
                s_Systems.RemoveAt(i);
                s_Systems.Insert(0, value);
            }
        }

        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }
        /// <summary>
        /// Fixed true in this stub; Unity's tracks application focus.
        /// </summary>
        public bool isFocused { get { return true; } }

        public BaseInputModule currentInputModule
        {
            get
            {
                if (m_CurrentInputModule == null || !m_CurrentInputModule.IsActive()) UpdateModules();
                return m_CurrentInputModule;
            }
        }

        /// <summary>Picks the first active input module on this object.</summary>
        public void UpdateModules()
        {
            // Unlike Unity, where Update picks the module by ShouldActivateModule, here the first
            // module that IsActive becomes current at once.
            m_CurrentInputModule = null;
            if (gameObject == null) return;
            foreach (BaseInputModule m in GetComponents<BaseInputModule>())
                if (m.IsActive()) { m_CurrentInputModule = m; break; }
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        /// <summary>What the pointer is over: the device's pointer object first, then its ancestors that
        /// hold a raycast target graphic (the engine sorts the topmost hit first).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Unity asks every active raycaster; this stub fills the list from UiDevice alone.
            raycastResults.Clear();
            UiDevice.Raycast(eventData, raycastResults);
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(PointerInputModule.kMouseLeftId); }

        public bool IsPointerOverGameObject(int pointerId)
        {
            BaseInputModule module = currentInputModule;
            if (module != null) return module.IsPointerOverGameObject(pointerId);
            // Unity returns false without a module; this stub asks UiDevice instead.
            return UiDevice.IsPointerOver(pointerId);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            s_Systems.Remove(this);
            base.OnDisable();
        }

        /// <summary>Each frame the current system lets its input module work (selection of the first
        /// object, update events to the selected object).</summary>
        protected virtual void Update()
        {
            // Unity also ticks each module's UpdateModule and switches modules as
            // ShouldActivateModule changes; this stub activates one module once and, without any,
            // still selects and updates the first object itself.
            if (current != this) return;
            BaseInputModule module = currentInputModule;
            if (!m_Activated)
            {
                m_Activated = true;
                if (module != null) module.ActivateModule();
                else if (m_CurrentSelected == null && m_FirstSelected != null) SetSelectedGameObject(m_FirstSelected);
            }
            if (module != null) module.Process();
            else if (m_CurrentSelected != null) ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), ExecuteEvents.updateSelectedHandler);
        }

        public override string ToString()
        {
            return "<b>Selected:</b>" + currentSelectedGameObject;
        }
    }
}
