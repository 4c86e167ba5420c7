// Stand-in for the Unity engine (UnityEngine.Events): not Unity's code, only the members this project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();
        public void RemoveAllListeners() => m_Calls.Clear();
        protected void Add(Delegate d) => m_Calls.Add(d);
        protected void Remove(Delegate d) => m_Calls.Remove(d);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        /// <summary>
        /// Calls runtime listeners only: Unity also invokes persistent calls set in the inspector,
        /// which this stub does not have.
        /// </summary>
        public void Invoke() { foreach (UnityAction d in m_Calls.ToArray()) d(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in m_Calls.ToArray()) d(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> d in m_Calls.ToArray()) d(arg0, arg1); }
    }
}
