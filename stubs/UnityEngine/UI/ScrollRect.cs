// Stands in for the Unity engine (UnityEngine.UI): ScrollRect, dragging its content (no bounds: every movement type moves freely).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A scroll view: a drag moves content.anchoredPosition by the pointer's movement (screen pixels taken as
    /// the content's units) on the enabled axes; after the drag the content glides on with velocity, slowed
    /// by decelerationRate each second, when inertia is on. There are no viewport bounds here, so
    /// movementType is kept as data and the content is never pulled back.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;

        private Vector2 m_Velocity;
        private bool m_Dragging;
        private Vector2 m_PointerStartPosition;
        private Vector2 m_ContentStartPosition;
        private Vector2 m_PrevPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public bool inertia
        {
            get { return m_Inertia; }
            set { m_Inertia = value; }
        }

        /// <summary>The share of velocity kept after one second of gliding.</summary>
        public float decelerationRate
        {
            get { return m_DecelerationRate; }
            set { m_DecelerationRate = value; }
        }

        /// <summary>The content's speed, in units a second.</summary>
        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>The GameObject's transform as a RectTransform.</summary>
        public RectTransform rectTransform
        {
            get { return UIUtility.GetRectTransform(this); }
        }

        protected override void Awake()
        {
            base.Awake();
            UIUtility.GetRectTransform(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || m_Content == null) return;
            m_PointerStartPosition = eventData.position;
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_PrevPosition = m_ContentStartPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || m_Content == null) return;
            Vector2 position = m_ContentStartPosition + (eventData.position - m_PointerStartPosition);
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        /// <summary>Moves the content on the enabled axes only.</summary>
        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            Vector2 current = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = current.x;
            if (!m_Vertical) position.y = current.y;
            if (position != current) m_Content.anchoredPosition = position;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float deltaTime = Time.deltaTime;
            if (deltaTime <= 0f) return;
            if (!m_Dragging && m_Velocity != Vector2.zero)
            {
                if (m_Inertia)
                {
                    m_Velocity *= Mathf.Pow(m_DecelerationRate, deltaTime);
                    if (Mathf.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
                    if (Mathf.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
                    SetContentAnchoredPosition(m_Content.anchoredPosition + m_Velocity * deltaTime);
                }
                else
                {
                    m_Velocity = Vector2.zero;
                }
            }
            if (m_Dragging && m_Inertia)
            {
                Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, deltaTime * 10f);
            }
            m_PrevPosition = m_Content.anchoredPosition;
        }
    }
}
