// Stand-in for the engine's UnityEngine.UI.Selectable: the base of the interactive controls. It keeps
// interactable (which a CanvasGroup above it can veto), the transition settings, the target graphic,
// and its pointer / selection state from the events it receives; a colour-tint transition sets the
// target graphic's renderer tint at once, a sprite swap the image's overrideSprite.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps Unity's state order (disabled, pressed, selected, highlighted, normal) but has no
    /// navigation, and an Animation transition shows nothing here, unlike Unity, which fires the
    /// state's animator trigger.
    /// </summary>
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        [System.NonSerialized] bool m_PointerInside;
        [System.NonSerialized] bool m_PointerDown;
        [System.NonSerialized] bool m_HasSelection;

        protected Selectable() { }

        public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; OnSetProperty(); } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        protected bool isPointerInside { get { return m_PointerInside; } set { m_PointerInside = value; } }
        protected bool isPointerDown { get { return m_PointerDown; } set { m_PointerDown = value; } }
        protected bool hasSelection { get { return m_HasSelection; } set { m_HasSelection = value; } }

        /// <summary>Interactable, and no enabled CanvasGroup above forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.GroupsAllow(transform, false);
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (m_PointerDown) return SelectionState.Pressed;
                if (m_HasSelection) return SelectionState.Selected;
                if (m_PointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) m_HasSelection = true;
            m_PointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        /// <summary>
        /// Unity's OnDisable also runs InstantClearState, resetting the look; here the last tint or
        /// sprite stays.
        /// </summary>
        protected override void OnDisable()
        {
            m_PointerInside = false;
            m_PointerDown = false;
            m_HasSelection = false;
            base.OnDisable();
        }

        /// <summary>
        /// Always instant here; Unity fades over fadeDuration in play mode.
        /// </summary>
        void OnSetProperty() { DoStateTransition(currentSelectionState, true); }

        /// <summary>
        /// Clears only the flags; Unity also resets the look to white tint, no override sprite or
        /// the normal trigger.
        /// </summary>
        protected virtual void InstantClearState()
        {
            m_PointerInside = false;
            m_PointerDown = false;
            m_HasSelection = false;
        }

        /// <summary>Shows a state: the colour tint goes to the target graphic's renderer tint at once; a
        /// sprite swap sets the image's overrideSprite.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // Unity first returns when the object is inactive in the hierarchy; this stub has no
            // such check.
            if (m_Transition == Transition.SpriteSwap && image != null)
            {
                switch (state)
                {
                    case SelectionState.Highlighted: image.overrideSprite = m_SpriteState.highlightedSprite; break;
                    case SelectionState.Pressed: image.overrideSprite = m_SpriteState.pressedSprite; break;
                    case SelectionState.Selected: image.overrideSprite = m_SpriteState.selectedSprite; break;
                    case SelectionState.Disabled: image.overrideSprite = m_SpriteState.disabledSprite; break;
                    default: image.overrideSprite = null; break;
                }
                return;
            }
            if (m_Transition != Transition.ColorTint || m_TargetGraphic == null) return;
            Color tint;
            switch (state)
            {
                case SelectionState.Highlighted: tint = m_Colors.highlightedColor; break;
                case SelectionState.Pressed: tint = m_Colors.pressedColor; break;
                case SelectionState.Selected: tint = m_Colors.selectedColor; break;
                case SelectionState.Disabled: tint = m_Colors.disabledColor; break;
                default: tint = m_Colors.normalColor; break;
            }
            m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }

        void EvaluateAndTransitionToSelectionState() { if (IsActive() && IsInteractable()) DoStateTransition(currentSelectionState, false); }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Empty here; Unity moves selection to the neighbour chosen by its navigation settings.
        /// </summary>
        public virtual void OnMove(AxisEventData eventData) { }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Unity also skips selecting when navigation mode is None; with no navigation here,
            // any interactable press selects.
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            m_PointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_PointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            m_PointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            m_PointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            m_HasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_HasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }
    }
}
