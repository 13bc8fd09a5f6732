// Stands in for the Unity engine (UnityEngine): Component, the base of everything attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public Component()
        {
            // A component made by AddComponent or Instantiate already knows its GameObject while its constructor runs.
            m_GameObject = Lifecycle.ConstructingOwner;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject is null ? null : m_GameObject.m_Transform; }
        }

        internal override string GetObjectName()
        {
            return m_GameObject is null ? base.GetObjectName() : m_GameObject.name;
        }

        internal override void SetObjectName(string value)
        {
            if (m_GameObject is null)
            {
                base.SetObjectName(value);
            }
            else
            {
                m_GameObject.name = value;
            }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        /// <summary>
        /// Only the GetComponent and GetComponentInChildren forwarders exist here, while Unity's
        /// Component also has GetComponents, GetComponentInParent, TryGetComponent, CompareTag and
        /// SendMessage.
        /// </summary>
        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }
}
