// Stands in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent, events with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>The listener list shared by UnityEvent and UnityEvent&lt;T0&gt;.</summary>
    public abstract class UnityEventBase
    {
        // Listeners added at run time are not part of what Instantiate copies (as Unity).
        [NonSerialized] private readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null) m_Listeners.Add(listener);
        }

        /// <summary>Removes every registration of the listener (same method on the same target).</summary>
        protected void RemoveDelegate(Delegate listener)
        {
            if (listener == null) return;
            m_Listeners.RemoveAll(d => d.Equals(listener));
        }

        /// <summary>The listeners as they are now, in the order they were added (invoking works on this copy).</summary>
        protected Delegate[] Snapshot()
        {
            return m_Listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        /// <summary>Calls every listener in the order added; a listener's exception reaches the caller.</summary>
        public void Invoke()
        {
            foreach (Delegate listener in Snapshot())
            {
                ((UnityAction)listener)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        /// <summary>Calls every listener in the order added with arg0; a listener's exception reaches the caller.</summary>
        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in Snapshot())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }
}
