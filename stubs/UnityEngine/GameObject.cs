// Stands in for the Unity engine (UnityEngine): GameObject (components, activity, tags, Find, CreatePrimitive) and PrimitiveType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        /// <summary>False for prefab assets (StandIn.CreatePrefab) and everything under them.</summary>
        internal bool m_InScene;
        internal bool m_IsPrefabRoot;
        /// <summary>The effective activity the life cycle last acted on (Awake/OnEnable sent, or OnDisable sent).</summary>
        internal bool m_WasActive;
        internal bool m_DontDestroyOnLoad;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            if (components == null)
            {
                return;
            }
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_InScene = inScene;
            m_IsPrefabRoot = !inScene;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            Engine.RegisterGameObject(this);
            m_WasActive = IsAliveAndActive;
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf)
                {
                    return false;
                }
                Transform parent = m_Transform.m_Parent;
                return parent is null || parent.m_GameObject.activeInHierarchy;
            }
        }

        /// <summary>Alive in the scene (not destroyed, not part of a prefab asset) and active in the hierarchy.</summary>
        internal bool IsAliveAndActive
        {
            get { return !m_Destroyed && m_InScene && activeInHierarchy; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty string is accepted here, while Unity throws a UnityException for a tag
            // that is not defined in the tag manager. Null or empty becomes Untagged.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public int layer { get; set; }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asked for a type that is not a concrete component: " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    return Transform.ReplaceWithRectTransform(this);
                }
                if (componentType.IsInstanceOfType(m_Transform))
                {
                    return m_Transform;
                }
                Debug.LogError("Can't add a second Transform to " + name);
                return null;
            }
            foreach (Type required in Lifecycle.RequiredComponents(componentType))
            {
                if (GetComponent(required) == null)
                {
                    AddComponent(required);
                }
            }
            Component component = Lifecycle.CreateComponent(componentType, this);
            m_Components.Add(component);
            Engine.RegisterComponent(component);
            if (component is MonoBehaviour behaviour && m_WasActive)
            {
                Lifecycle.BringUp(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && (component.GetType().Name == type || component.GetType().FullName == type))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(typeof(T), includeInactive, found, false);
            return found.ToArray();
        }

        private void CollectOwn<T>(Type type, List<T> into)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && type.IsInstanceOfType(component))
                {
                    into.Add((T)(object)component);
                }
            }
        }

        private bool CollectInChildren<T>(Type type, bool includeInactive, List<T> into, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return false;
            }
            CollectOwn(type, into);
            if (firstOnly && into.Count > 0)
            {
                return true;
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.CollectInChildren(type, includeInactive, into, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return into.Count > 0;
        }

        // ---- finding ----

        /// <summary>An active GameObject in the scene by name, or by a path "a/b/c" of names (a leading '/' means a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool rooted = name.StartsWith("/", StringComparison.Ordinal);
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjectsSnapshot())
            {
                if (go.IsAliveAndActive && go.MatchesPath(parts, rooted))
                {
                    return go;
                }
            }
            return null;
        }

        private bool MatchesPath(string[] parts, bool rooted)
        {
            Transform t = m_Transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t is null || t.m_GameObject.name != parts[i])
                {
                    return false;
                }
                t = t.m_Parent;
            }
            return !rooted || t is null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined, null or empty tag gives null in this stub, unlike Unity, which throws
            // a UnityException. A null tag matches nothing here, since m_Tag is never null.
            foreach (GameObject go in Engine.SceneObjectsSnapshot())
            {
                if (go.IsAliveAndActive && go.m_Tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>A GameObject of the primitive's name; a Cube gets a BoxCollider of size 1 and a MeshRenderer.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Unity gives every primitive a MeshFilter with its mesh, a MeshRenderer and a
            // matching collider. This stub adds a BoxCollider to a Cube only, and gives no
            // primitive a MeshFilter or mesh.
            if (type == PrimitiveType.Cube)
            {
                go.AddComponent<BoxCollider>();
            }
            go.AddComponent<MeshRenderer>();
            return go;
        }
    }
}
