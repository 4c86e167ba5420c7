// Stand-in for the Unity engine's player loop: not Unity's API. Hosts and tests run frames through StandInEngine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Time advances by exactly 1/60 s each frame, unlike Unity, where deltaTime and time follow
    /// the measured frame duration. Only realtimeSinceStartup reads the wall clock.
    /// </summary>
    public static class StandInEngine
    {
        public const float DeltaTime = 1f / 60f;

        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static readonly List<Object> s_ToDestroy = new List<Object>();
        internal static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();

        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static void Register(MonoBehaviour b) { if (!s_Behaviours.Contains(b)) s_Behaviours.Add(b); }

        // One frame: Start for new behaviours, Update, coroutines, Invokes, LateUpdate, then pending Destroy calls.
        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = DeltaTime;
            Time.time += DeltaTime;
            var live = s_Behaviours.Where(b => b.m_On).ToList();
            foreach (var b in live) if (b.m_On && !b.m_Started) { b.m_Started = true; if (b.Call("Start") is IEnumerator e) b.StartCoroutine(e); }
            foreach (var b in live) if (b.m_On) b.Call("Update");
            foreach (var op in s_Operations.ToList()) op.Poll();
            foreach (var c in s_Coroutines.ToList()) c.Step();
            s_Coroutines.RemoveAll(c => c.m_Done);
            foreach (var i in s_Invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (i.repeat < 0) s_Invokes.Remove(i); else i.at += Math.Max(i.repeat, DeltaTime);
                if (i.owner) i.owner.Call(i.method);
            }
            foreach (var b in live) if (b.m_On) b.Call("LateUpdate");
            while (s_ToDestroy.Count > 0)
            {
                var o = s_ToDestroy[0];
                s_ToDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++) Frame();
            return done();
        }

        // Destroys every object, clears the scenes and resets time.
        public static void Reset()
        {
            foreach (var go in SceneManager.AllGameObjects().Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_ToDestroy.Clear(); s_Operations.Clear();
            SceneManager.Clear();
            Time.Reset();
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_Destroyed) return;
            if (o is GameObject go)
            {
                var all = go.transform.SelfAndDescendants().ToList();
                foreach (var t in all) foreach (var c in t.gameObject.m_Components.ToList()) if (!ReferenceEquals(c, t)) DestroyNow(c);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                else SceneManager.MoveToScene(go, null);
                foreach (var t in all) t.gameObject.m_Destroyed = t.m_Destroyed = true;
                return;
            }
            if (o is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                comp.OnDestroyed();
                comp.m_Destroyed = true;
                if (comp is MonoBehaviour mb) s_Behaviours.Remove(mb);
                return;
            }
            o.m_Destroyed = true;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = StandInEngine.DeltaTime;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        internal static void Reset() { time = 0; frameCount = 0; deltaTime = StandInEngine.DeltaTime; }
    }

    public static class Debug
    {
        /// <summary>
        /// Log text goes to the process console, and errors and exceptions go to standard error,
        /// not to a Unity log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        /// <summary>
        /// The context object is dropped here, while Unity uses it to link the console entry to
        /// that object.
        /// </summary>
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }
}
