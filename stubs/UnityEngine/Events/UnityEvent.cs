// Stand-in for Unity's UnityEvent family: runtime listeners only (none are serialized); like
// Unity, a listener whose target is a destroyed Object is skipped.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public partial class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_Calls = new List<Delegate>();

        internal void Add(Delegate call) => m_Calls.Add(call);
        internal void Remove(Delegate call) => m_Calls.RemoveAll(c => c.Equals(call));
        public void RemoveAllListeners() => m_Calls.Clear();

        internal IEnumerable<T> Calls<T>() where T : Delegate
        {
            foreach (Delegate call in m_Calls.ToArray())
                if (!(call.Target is Object o) || o) yield return (T)call;
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction call in Calls<UnityAction>()) call(); }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls<UnityAction<T0>>()) call(arg0); }
    }

    [Serializable]
    public partial class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Calls<UnityAction<T0, T1>>()) call(arg0, arg1); }
    }
}
