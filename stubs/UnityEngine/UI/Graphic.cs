// Stands in for the Unity engine (UnityEngine.UI): Graphic, MaskableGraphic, Text, Image and RawImage, kept as data (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element that would be drawn: a colour on a RectTransform.</summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        /// <summary>The GameObject's transform as a RectTransform (a UI object carries one).</summary>
        public RectTransform rectTransform
        {
            get { return UIUtility.GetRectTransform(this); }
        }

        protected override void Awake()
        {
            base.Awake();
            UIUtility.GetRectTransform(this);
        }

        /// <summary>Sizes the RectTransform to the graphic's own pixel size (see Image and RawImage).</summary>
        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;

        /// <summary>The text shown; null is kept as "".</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public FillMethod fillMethod
        {
            get { return m_FillMethod; }
            set { m_FillMethod = value; }
        }

        /// <summary>How much of a Filled image shows, 0..1 (clamped).</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sets the RectTransform's size to the sprite's rect size in pixels (no change without a sprite).</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null) return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        /// <summary>The part of the texture shown, in 0..1 texture coordinates.</summary>
        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; }
        }

        /// <summary>Sets the RectTransform's size to the shown part of the texture in pixels (no change without a texture).</summary>
        public override void SetNativeSize()
        {
            if (m_Texture == null) return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }

    /// <summary>Shared helpers of the UI stand-in.</summary>
    internal static class UIUtility
    {
        /// <summary>The component's RectTransform; a GameObject whose transform is a plain Transform is given one.</summary>
        internal static RectTransform GetRectTransform(Component component)
        {
            RectTransform rt = component.transform as RectTransform;
            if (rt == null) rt = component.gameObject.AddComponent<RectTransform>();
            return rt;
        }
    }
}
