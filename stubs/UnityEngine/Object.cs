// Stands in for the Unity engine (UnityEngine): Object, the base of every engine object (name, null semantics, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId;

        internal int m_InstanceId;
        internal bool m_Destroyed;
        private string m_Name = string.Empty;

        public Object()
        {
            m_InstanceId = ++s_NextInstanceId;
        }

        internal void AssignNewInstanceId()
        {
            m_InstanceId = ++s_NextInstanceId;
        }

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName()
        {
            return m_Name;
        }

        internal virtual void SetObjectName(string value)
        {
            m_Name = value ?? string.Empty;
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (other != null && otherObject is null)
            {
                return false;
            }
            return this == otherObject;
        }

        /// <summary>True when the reference is null or the object has been destroyed (Unity's "fake null").</summary>
        internal static bool IsNullOrDestroyed(Object o)
        {
            return o is null || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullOrDestroyed(exists);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (or of the next frame when called between frames).</summary>
        public static void Destroy(Object obj)
        {
            if (IsNullOrDestroyed(obj))
            {
                return;
            }
            Engine.QueueDestroy(obj);
        }

        /// <summary>
        /// Given a child object, this stub flags that object's root GameObject instead, whereas
        /// Unity expects a root GameObject (or a component on one) and warns when given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go is null && target is Component component)
            {
                go = component.gameObject;
            }
            if (IsNullOrDestroyed(go))
            {
                return;
            }
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>The first component of the type on a live, active GameObject (in creation order), or null.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.SceneObjectsSnapshot())
            {
                if (!go.IsAliveAndActive)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                foreach (Component component in go.m_Components)
                {
                    if (!component.m_Destroyed && type.IsInstanceOfType(component))
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        /// <summary>Every component of the type on live, active GameObjects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.SceneObjectsSnapshot())
            {
                if (!go.IsAliveAndActive)
                {
                    continue;
                }
                // Only components are matched here, so FindObjectsOfType<GameObject>() gives an
                // empty array in this stub, whereas Unity returns the active GameObjects.
                foreach (Component component in go.m_Components)
                {
                    if (!component.m_Destroyed && component is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
