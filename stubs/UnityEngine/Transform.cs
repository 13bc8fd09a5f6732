// Stands in for the Unity engine (UnityEngine): Transform (hierarchy, local and world position, rotation, scale), RectTransform (layout fields as data) and Space.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!(t.m_Parent is null))
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        internal bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !(t is null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A child by name, or a descendant by a path "a/b" of names; inactive ones too.</summary>
        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.m_GameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.IsChildOf(this))
            {
                Debug.LogError("Can't make " + name + " a child of its own descendant " + p.name);
                return;
            }
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            AttachRaw(p);
            if (worldPositionStays)
            {
                rotation = worldRotation;
                position = worldPosition;
                Vector3 parentScale = p is null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(SafeDivide(worldScale.x, parentScale.x), SafeDivide(worldScale.y, parentScale.y), SafeDivide(worldScale.z, parentScale.z));
            }
            Lifecycle.SceneMembershipChanged(m_GameObject);
            Lifecycle.Refresh(m_GameObject);
        }

        /// <summary>Moves this transform under p (or to the root) without touching local values or the life cycle.</summary>
        internal void AttachRaw(Transform p)
        {
            if (!(m_Parent is null))
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = p;
            if (!(p is null))
            {
                p.m_Children.Add(this);
            }
        }

        // ---- local values ----

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        // ---- world values ----

        public Vector3 position
        {
            get { return m_Parent is null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Scales are multiplied axis by axis, with no account of rotation between levels.
            // Unity derives lossyScale from the world matrix, so the two differ under a rotated
            // parent with non-uniform scale. For example, a parent scaled (2,1,1) and turned 90°
            // about z, with an unscaled child, gives (2,1,1) here.
            get { return m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        // ---- conversions ----

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent is null ? inParent : m_Parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = m_Parent is null ? point : m_Parent.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(m_LocalRotation) * (inParent - localPosition);
            return new Vector3(SafeDivide(unrotated.x, m_LocalScale.x), SafeDivide(unrotated.y, m_LocalScale.y), SafeDivide(unrotated.z, m_LocalScale.z));
        }

        private static float SafeDivide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }

        // ---- motion ----

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers, Space.Self);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                m_LocalRotation = m_LocalRotation * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion delta = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                m_LocalRotation = m_LocalRotation * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude < 1e-12f)
            {
                return;
            }
            rotation = Quaternion.LookRotation(direction, worldUp);
        }

        // ---- RectTransform support ----

        /// <summary>Swaps the GameObject's Transform for a RectTransform in place (hierarchy and local values kept).</summary>
        internal static RectTransform ReplaceWithRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rect = new RectTransform();
            rect.m_GameObject = go;
            rect.m_LocalRotation = old.m_LocalRotation;
            rect.m_LocalScale = old.m_LocalScale;
            Transform parent = old.m_Parent;
            if (!(parent is null))
            {
                int index = parent.m_Children.IndexOf(old);
                parent.m_Children[index] = rect;
                rect.m_Parent = parent;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rect;
                rect.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            go.m_Transform = rect;
            go.m_Components[go.m_Components.IndexOf(old)] = rect;
            rect.SetLocalPosition(old.m_LocalPosition);
            old.m_Destroyed = true;
            Engine.RegisterComponent(rect);
            return rect;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_AnchoredPosition = Vector2.zero;

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y); }
            set
            {
                Vector2 change = value - offsetMin;
                m_SizeDelta -= change;
                m_AnchoredPosition += new Vector2(change.x * (1f - m_Pivot.x), change.y * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                Vector2 change = value - offsetMax;
                m_SizeDelta += change;
                m_AnchoredPosition += new Vector2(change.x * m_Pivot.x, change.y * m_Pivot.y);
            }
        }

        /// <summary>
        /// The rectangle in local space: anchors spread over the parent's rect plus sizeDelta, placed by the pivot.
        /// A RectTransform with no RectTransform parent spans the screen when it holds a Canvas, else its sizeDelta.
        /// </summary>
        public Rect rect
        {
            get
            {
                Vector2 size;
                if (m_Parent is RectTransform parentRect)
                {
                    Rect p = parentRect.rect;
                    size = new Vector2(p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
                }
                else if (!(m_GameObject is null) && HoldsCanvas(m_GameObject))
                {
                    // Any component whose type is named Canvas counts here, and the size is always
                    // the screen in pixels, whatever the render mode or any CanvasScaler. In Unity
                    // a root canvas sets its own size: screen-space canvases take the screen size
                    // divided by the scale factor, and a world-space canvas keeps the sizeDelta it
                    // was given.
                    size = new Vector2(Screen.width, Screen.height);
                }
                else
                {
                    size = m_SizeDelta;
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private static bool HoldsCanvas(GameObject go)
        {
            foreach (Component component in go.m_Components)
            {
                if (component.GetType().Name == "Canvas")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Where the anchors put the pivot in the parent's local space (anchoredPosition is relative to it).</summary>
        private Vector2 AnchorReference()
        {
            if (!(m_Parent is RectTransform parentRect))
            {
                return Vector2.zero;
            }
            Rect p = parentRect.rect;
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 reference = AnchorReference();
            return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 reference = AnchorReference();
            m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            m_LocalPosition = new Vector3(0f, 0f, value.z);
        }
    }
}
