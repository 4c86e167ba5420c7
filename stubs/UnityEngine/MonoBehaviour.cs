// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): not Unity's code, only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_On, m_Started;

        internal void ResetCopy() => m_Awoken = m_On = m_Started = false;

        internal override void Sync()
        {
            if (m_Destroyed || m_GameObject == null) return;
            bool active = m_GameObject.activeInHierarchy;
            if (active && !m_Awoken) { m_Awoken = true; StandInEngine.Register(this); Call("Awake"); }
            bool on = enabled && m_GameObject.activeInHierarchy && !m_Destroyed;
            if (on != m_On) { m_On = on; Call(on ? "OnEnable" : "OnDisable"); }
            if (!m_GameObject.activeInHierarchy) StopAllCoroutines();
        }

        internal override void OnDestroyed()
        {
            if (m_On) { m_On = false; Call("OnDisable"); }
            if (m_Awoken) Call("OnDestroy");
            StopAllCoroutines();
            CancelInvoke();
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_Methods[(type, name)] = m;
        }

        // Runs a message method if the class has one; exceptions are logged as Unity does.
        internal object Call(string method)
        {
            var m = FindMethod(GetType(), method);
            if (m == null) return null;
            try { return m.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, this); return null; }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => StandInEngine.Start(this, routine);
        public void StopCoroutine(Coroutine routine) => StandInEngine.s_Coroutines.ForEach(c => { if (ReferenceEquals(c, routine)) c.m_Done = true; });
        public void StopAllCoroutines() => StandInEngine.s_Coroutines.ForEach(c => { if (ReferenceEquals(c.m_Owner, this)) c.m_Done = true; });

        public void Invoke(string methodName, float time) => StandInEngine.s_Invokes.Add(new StandInEngine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => StandInEngine.s_Invokes.Add(new StandInEngine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        public void CancelInvoke() => StandInEngine.s_Invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
    }
}
