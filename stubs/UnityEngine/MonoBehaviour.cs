// Stands in for the Unity engine (UnityEngine): Behaviour (enabled) and MonoBehaviour (life cycle state, coroutines).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour behaviour && !m_Destroyed)
                {
                    Lifecycle.EnabledChanged(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !(m_GameObject is null) && m_GameObject.IsAliveAndActive; }
        }
    }

    /// <summary>
    /// Only the coroutine calls of Unity's MonoBehaviour are here. Members such as Invoke,
    /// InvokeRepeating, CancelInvoke and print are absent, so code that calls them does not compile
    /// against this stub.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        // Life cycle state, driven by Lifecycle and Engine.
        internal bool m_Awoken;
        internal bool m_Started;
        /// <summary>OnEnable has been sent and OnDisable not yet: the behaviour runs (Update and the others).</summary>
        internal bool m_Running;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (Type type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    object[] args;
                    if (parameters.Length == 0)
                    {
                        args = null;
                    }
                    else if (parameters.Length == 1)
                    {
                        args = new object[] { value };
                    }
                    else
                    {
                        continue;
                    }
                    IEnumerator routine = (IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
                    return Coroutines.Start(this, routine, methodName);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
            return null;
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.Stop(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }
    }
}
