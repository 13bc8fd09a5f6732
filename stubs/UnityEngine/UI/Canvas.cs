// Stands in for the Unity engine (UnityEngine and UnityEngine.UI): Canvas, RenderMode and CanvasGroup (UnityEngine), CanvasScaler (UnityEngine.UI), kept as data.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>The root of a UI tree: its render mode and sorting order as data.</summary>
    public class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private int m_SortingOrder;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    /// <summary>Alpha and interactivity for a UI subtree (Selectable.IsInteractable reads interactable).</summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        /// <summary>0..1 (clamped).</summary>
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>How a canvas scales: the mode and reference resolution as data.</summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1,
            ConstantPhysicalSize = 2
        }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public ScaleMode uiScaleMode
        {
            get { return m_UiScaleMode; }
            set { m_UiScaleMode = value; }
        }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }
}
