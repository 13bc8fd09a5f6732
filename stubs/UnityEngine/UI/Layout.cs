// Stands in for the Unity engine (UnityEngine.UI): LayoutGroup, GridLayoutGroup and LayoutElement (a layout pass when the children change).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Marks a child to be skipped by the layout groups (and by scroll views that lay out their own children).</summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;

        public virtual bool ignoreLayout
        {
            get { return m_IgnoreLayout; }
            set { m_IgnoreLayout = value; }
        }
    }

    /// <summary>
    /// Lays out its active children that do not ignore layout. As Unity does when a layout is dirty, the pass runs
    /// (CalculateLayoutInputHorizontal, SetLayoutHorizontal, CalculateLayoutInputVertical, SetLayoutVertical) on the
    /// first LateUpdate after being enabled and whenever the set of laid-out children or the group's size changes.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        private readonly List<RectTransform> m_LastChildren = new List<RectTransform>();
        private Vector2 m_LastSize;
        private bool m_Dirty = true;

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; SetDirty(); }
        }

        /// <summary>The GameObject's transform as a RectTransform.</summary>
        public RectTransform rectTransform
        {
            get { return UIUtility.GetRectTransform(this); }
        }

        /// <summary>The children laid out by the current pass (filled by CalculateLayoutInputHorizontal).</summary>
        protected List<RectTransform> rectChildren
        {
            get { return m_RectChildren; }
        }

        protected override void Awake()
        {
            base.Awake();
            UIUtility.GetRectTransform(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected void SetDirty()
        {
            m_Dirty = true;
        }

        /// <summary>Collects the children to lay out.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            CollectChildren(m_RectChildren);
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        private void CollectChildren(List<RectTransform> list)
        {
            list.Clear();
            Transform t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                RectTransform child = t.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeInHierarchy) continue;
                LayoutElement element = child.GetComponent<LayoutElement>();
                if (element != null && element.enabled && element.ignoreLayout) continue;
                list.Add(child);
            }
        }

        protected virtual void LateUpdate()
        {
            List<RectTransform> now = new List<RectTransform>();
            CollectChildren(now);
            Vector2 size = rectTransform.rect.size;
            bool changed = m_Dirty || size != m_LastSize || now.Count != m_LastChildren.Count;
            for (int i = 0; !changed && i < now.Count; i++)
            {
                if (now[i] != m_LastChildren[i]) changed = true;
            }
            if (!changed) return;
            m_Dirty = false;
            m_LastSize = size;
            m_LastChildren.Clear();
            m_LastChildren.AddRange(now);
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }

        /// <summary>Places a child along one axis (0 = x from the left, 1 = y from the top) at pos with the given size, anchored top-left, as Unity.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            Vector2 sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            Vector2 anchored = rect.anchoredPosition;
            anchored[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = anchored;
        }
    }

    /// <summary>Lays its children out in cells of cellSize, row by row from the top-left corner, after padding, with spacing between cells.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; SetDirty(); }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; SetDirty(); }
        }

        public Constraint constraint
        {
            get { return m_Constraint; }
            set { m_Constraint = value; SetDirty(); }
        }

        /// <summary>The column count (FixedColumnCount) or row count (FixedRowCount); at least 1.</summary>
        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = Mathf.Max(1, value); SetDirty(); }
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
        }

        public override void CalculateLayoutInputVertical()
        {
        }

        public override void SetLayoutHorizontal()
        {
            SetCellsAlongAxis(0);
        }

        public override void SetLayoutVertical()
        {
            SetCellsAlongAxis(1);
        }

        private int ColumnCount()
        {
            int count = rectChildren.Count;
            if (m_Constraint == Constraint.FixedColumnCount) return Mathf.Max(1, m_ConstraintCount);
            if (m_Constraint == Constraint.FixedRowCount)
            {
                int rows = Mathf.Max(1, m_ConstraintCount);
                return Mathf.Max(1, Mathf.CeilToInt(count / (float)rows));
            }
            float width = rectTransform.rect.size.x;
            float room = width - padding.horizontal + m_Spacing.x + 0.001f;
            return Mathf.Max(1, Mathf.FloorToInt(room / (m_CellSize.x + m_Spacing.x)));
        }

        private void SetCellsAlongAxis(int axis)
        {
            int columns = ColumnCount();
            for (int i = 0; i < rectChildren.Count; i++)
            {
                int column = i % columns;
                int row = i / columns;
                if (axis == 0)
                    SetChildAlongAxis(rectChildren[i], 0, padding.left + (m_CellSize.x + m_Spacing.x) * column, m_CellSize.x);
                else
                    SetChildAlongAxis(rectChildren[i], 1, padding.top + (m_CellSize.y + m_Spacing.y) * row, m_CellSize.y);
            }
        }
    }
}
