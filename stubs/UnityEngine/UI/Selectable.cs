// Stands in for the Unity engine (UnityEngine.UI): Selectable, Button, Slider and InputField.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI control that can be made non-interactable, by itself or by a CanvasGroup above it.</summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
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

        /// <summary>
        /// True when interactable and no CanvasGroup on this object or above it says otherwise
        /// (the climb stops after a group with ignoreParentGroups), as Unity.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            Transform t = transform;
            while (t != null)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) break;
                }
                t = t.parent;
            }
            return true;
        }
    }

    /// <summary>A button: a click (OnPointerClick, as the event system sends it) on an active, interactable button invokes onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Not serialized: listeners added at run time are not copied by Instantiate (as Unity).
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    /// <summary>A slider: value is kept within minValue..maxValue (whole numbers when wholeNumbers); a change invokes onValueChanged.</summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        private SliderEvent m_OnValueChanged = new SliderEvent();

        /// <summary>The fill graphic's RectTransform: its anchorMax.x follows normalizedValue (left to right).</summary>
        public RectTransform fillRect
        {
            get { return m_FillRect; }
            set { m_FillRect = value; UpdateVisuals(); }
        }

        /// <summary>The handle's RectTransform: its anchorMin.x and anchorMax.x follow normalizedValue (left to right).</summary>
        public RectTransform handleRect
        {
            get { return m_HandleRect; }
            set { m_HandleRect = value; UpdateVisuals(); }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        public float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        /// <summary>value mapped to 0..1 over minValue..maxValue (0 when they are equal).</summary>
        public float normalizedValue
        {
            get
            {
                if (Mathf.Approximately(m_MinValue, m_MaxValue)) return 0f;
                return Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            }
            set
            {
                this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
            }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private float ClampValue(float input)
        {
            float lo = Mathf.Min(m_MinValue, m_MaxValue);
            float hi = Mathf.Max(m_MinValue, m_MaxValue);
            float result = Mathf.Clamp(input, lo, hi);
            if (m_WholeNumbers) result = Mathf.Round(result);
            return result;
        }

        private void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
            {
                UpdateVisuals();
                return;
            }
            m_Value = newValue;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }

        private void UpdateVisuals()
        {
            float n = normalizedValue;
            if (m_FillRect != null)
            {
                Vector2 max = m_FillRect.anchorMax;
                max.x = n;
                m_FillRect.anchorMax = max;
            }
            if (m_HandleRect != null)
            {
                Vector2 min = m_HandleRect.anchorMin;
                Vector2 max = m_HandleRect.anchorMax;
                min.x = n;
                max.x = n;
                m_HandleRect.anchorMin = min;
                m_HandleRect.anchorMax = max;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
        }
    }

    /// <summary>A text input field: its text as data.</summary>
    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        /// <summary>The text entered; null is kept as "".</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
