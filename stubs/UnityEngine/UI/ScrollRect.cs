// Stand-in for the engine's UnityEngine.UI.ScrollRect: moves its content inside the viewport. The
// normalized positions are computed from the content's and the viewport's rectangles; drags and the
// scroll wheel move the content (clamped to the viewport unless the movement is Unrestricted); the
// velocity of a released drag decays with the deceleration rate each frame; onValueChanged is raised
// in LateUpdate when the content moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Moves the content inside the viewport from drags, the scroll wheel, inertia and the
    /// normalized-position setters, and raises onValueChanged from LateUpdate when the anchored
    /// position differs from last frame's. Unlike Unity, the bounds are read from the current
    /// rectangles on each call, with no layout rebuild first.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        /// <summary>
        /// Elasticity is stored but never read: Elastic movement acts like Clamped here, putting
        /// the content straight back inside the viewport on drag, scroll and after inertia, unlike
        /// Unity, where it can overshoot and then eases back at this rate.
        /// </summary>
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        /// <summary>
        /// The visibility modes and the two spacings are only stored; unlike Unity, AutoHide never
        /// hides a bar, and AutoHideAndExpandViewport never resizes the viewport.
        /// </summary>
        [SerializeField] ScrollbarVisibility m_HorizontalScrollbarVisibility;
        [SerializeField] ScrollbarVisibility m_VerticalScrollbarVisibility;
        [SerializeField] float m_HorizontalScrollbarSpacing;
        [SerializeField] float m_VerticalScrollbarSpacing;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_PointerStartLocalCursor;
        [NonSerialized] protected Vector2 m_ContentStartPosition;
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] Vector2 m_PrevPosition;
        [NonSerialized] bool m_HasPrev;

        protected ScrollRect() { }

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollbarVisibility horizontalScrollbarVisibility { get { return m_HorizontalScrollbarVisibility; } set { m_HorizontalScrollbarVisibility = value; } }
        public ScrollbarVisibility verticalScrollbarVisibility { get { return m_VerticalScrollbarVisibility; } set { m_VerticalScrollbarVisibility = value; } }
        public float horizontalScrollbarSpacing { get { return m_HorizontalScrollbarSpacing; } set { m_HorizontalScrollbarSpacing = value; } }
        public float verticalScrollbarSpacing { get { return m_VerticalScrollbarSpacing; } set { m_VerticalScrollbarSpacing = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
            set
            {
                if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
                m_HorizontalScrollbar = value;
                if (m_HorizontalScrollbar != null && IsActive()) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            }
        }

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set
            {
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
                m_VerticalScrollbar = value;
                if (m_VerticalScrollbar != null && IsActive()) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
            }
        }

        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        // ---- bounds ----

        /// <summary>The viewport's rectangle, in its own space.</summary>
        Rect ViewBounds { get { RectTransform v = viewRect; return v != null ? v.rect : new Rect(); } }

        /// <summary>The content's rectangle in the viewport's space.</summary>
        Rect ContentBounds
        {
            get
            {
                RectTransform v = viewRect;
                if (m_Content == null || v == null) return new Rect();
                var corners = new Vector3[4];
                m_Content.GetWorldCorners(corners);
                float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
                foreach (Vector3 c in corners)
                {
                    Vector3 p = v.InverseTransformPoint(c);
                    xMin = Math.Min(xMin, p.x); yMin = Math.Min(yMin, p.y);
                    xMax = Math.Max(xMax, p.x); yMax = Math.Max(yMax, p.y);
                }
                return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
            }
        }

        float GetNormalized(int axis)
        {
            Rect view = ViewBounds, content = ContentBounds;
            float viewMin = axis == 0 ? view.xMin : view.yMin, viewSize = axis == 0 ? view.width : view.height;
            float contentMin = axis == 0 ? content.xMin : content.yMin, contentSize = axis == 0 ? content.width : content.height;
            if (contentSize <= viewSize || Math.Abs(contentSize - viewSize) < 1e-4f)
                return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalizedPosition(value, 1); } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
        void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

        /// <summary>Moves the content so that the given axis shows the normalized position (0 left/bottom, 1 right/top).</summary>
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Rect view = ViewBounds, content = ContentBounds;
            float viewMin = axis == 0 ? view.xMin : view.yMin, viewSize = axis == 0 ? view.width : view.height;
            float contentMin = axis == 0 ? content.xMin : content.yMin, contentSize = axis == 0 ? content.width : content.height;
            float hidden = contentSize - viewSize;
            float newMin = viewMin - value * hidden;
            float delta = newMin - contentMin;
            Vector3 local = m_Content.localPosition;
            float old = axis == 0 ? local.x : local.y;
            float next = old + delta;
            if (Math.Abs(next - old) <= 0.01f) return;
            if (axis == 0) local.x = next; else local.y = next;
            m_Content.localPosition = local;
            m_Velocity[axis] = 0f;
        }

        /// <summary>How far the content must move to sit inside the viewport (movement other than Unrestricted).</summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            Rect view = ViewBounds, content = ContentBounds;
            Vector2 min = new Vector2(content.xMin + delta.x, content.yMin + delta.y);
            Vector2 max = new Vector2(content.xMax + delta.x, content.yMax + delta.y);
            if (m_Horizontal)
            {
                if (content.width <= view.width) offset.x = view.xMin - min.x + (view.width - content.width) * ((m_Content.pivot.x));
                else if (min.x > view.xMin) offset.x = view.xMin - min.x;
                else if (max.x < view.xMax) offset.x = view.xMax - max.x;
            }
            if (m_Vertical)
            {
                if (content.height <= view.height) offset.y = view.yMax - max.y - (view.height - content.height) * (1f - m_Content.pivot.y);
                else if (max.y < view.yMax) offset.y = view.yMax - max.y;
                else if (min.y > view.yMin) offset.y = view.yMin - min.y;
            }
            return offset;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition) m_Content.anchoredPosition = position;
        }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        // ---- events ----

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStartLocalCursor = Vector2.zero;
            // ScreenToLocal passes no camera, so the screen point is read as a world point, unlike
            // Unity, which uses the press event camera; only overlay canvases get the same result,
            // and OnDrag converts the same way.
            RectTransformUtility.ScreenToLocal(viewRect, eventData.position, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            Vector2 localCursor;
            if (!RectTransformUtility.ScreenToLocal(viewRect, eventData.position, out localCursor)) return;
            Vector2 position = m_ContentStartPosition + (localCursor - m_PointerStartLocalCursor);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            if (m_MovementType == MovementType.Clamped || m_MovementType == MovementType.Elastic) position += offset;
            Vector2 before = m_Content.anchoredPosition;
            SetContentAnchoredPosition(position);
            float dt = Time.unscaledDeltaTime;
            // Velocity becomes the last drag step divided by the frame time, replacing the old
            // value, unlike Unity, which eases its velocity toward that figure in LateUpdate while
            // dragging.
            if (m_Inertia && dt > 0f) m_Velocity = (m_Content.anchoredPosition - before) / dt;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (m_Vertical && !m_Horizontal)
            {
                if (Math.Abs(delta.x) > Math.Abs(delta.y)) delta.y = delta.x;
                delta.x = 0f;
            }
            if (m_Horizontal && !m_Vertical)
            {
                if (Math.Abs(delta.y) > Math.Abs(delta.x)) delta.x = delta.y;
                delta.y = 0f;
            }
            Vector2 position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            if (m_MovementType != MovementType.Unrestricted) position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }

        // ---- player loop ----

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }

        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        /// <summary>Inertia after a drag, the pull back inside the viewport, and onValueChanged when the content moved.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (!m_Dragging && dt > 0f)
            {
                Vector2 position = m_Content.anchoredPosition;
                if (m_Inertia && m_Velocity != Vector2.zero)
                {
                    float decay = Mathf.Pow(m_DecelerationRate, dt);
                    m_Velocity *= decay;
                    if (Math.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
                    if (Math.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
                    position += m_Velocity * dt;
                }
                else m_Velocity = Vector2.zero;
                if (m_MovementType != MovementType.Unrestricted)
                {
                    Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
                    if (offset != Vector2.zero) { position += offset; m_Velocity = Vector2.zero; }
                }
                SetContentAnchoredPosition(position);
            }
            Vector2 now = m_Content.anchoredPosition;
            if (!m_HasPrev) { m_PrevPosition = now; m_HasPrev = true; return; }
            if (now != m_PrevPosition)
            {
                m_PrevPosition = now;
                UpdateScrollbars();
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        void UpdateScrollbars()
        {
            // Only the bar values are set, and without raising the bars' events; unlike Unity, the
            // bars' size is never set from the view-to-content ratio.
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
        }
    }
}
