// Stand-in for the engine's UnityEngine.Events.UnityEventBase and UnityEvent / UnityEvent<T0> /
// UnityEvent<T0,T1> / UnityEvent<T0,T1,T2>: a list of runtime listeners that Invoke calls in the
// order they were added. The list is runtime-only state, so Instantiate does not copy it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> m_Listeners;

        List<Delegate> Listeners { get { return m_Listeners ?? (m_Listeners = new List<Delegate>()); } }

        internal void AddDelegate(Delegate d)
        {
            if (d != null) Listeners.Add(d);
        }

        internal void RemoveDelegate(Delegate d)
        {
            if (d == null || m_Listeners == null) return;
            int i = m_Listeners.IndexOf(d);
            if (i >= 0) m_Listeners.RemoveAt(i);
        }

        /// <summary>The listeners at the moment of the call: a listener added or removed while the event runs takes effect next time.</summary>
        internal Delegate[] Snapshot()
        {
            return m_Listeners == null || m_Listeners.Count == 0 ? Array.Empty<Delegate>() : m_Listeners.ToArray();
        }

        /// <summary>Number of runtime listeners (not an engine member; the device uses it).</summary>
        internal int ListenerCount { get { return m_Listeners == null ? 0 : m_Listeners.Count; } }

        public void RemoveAllListeners() { m_Listeners?.Clear(); }

        /// <summary>Listeners set up in the editor: none exist without the editor's scene files.</summary>
        public int GetPersistentEventCount() { return 0; }

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }
}
