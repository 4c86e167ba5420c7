// Stand-in for the Unity engine (UnityEngine.Coroutine, yield instructions, AsyncOperation): not Unity's code, only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        Func<bool> m_Wait;
        int m_LastFrame = -1;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }

        // Runs the routine until its next yield; null and unknown yields wait one frame.
        internal void Step()
        {
            if (m_Done || m_LastFrame == Time.frameCount) return;
            m_LastFrame = Time.frameCount;
            if (m_Wait != null) { if (!m_Wait()) return; m_Wait = null; }
            while (true)
            {
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, m_Owner); m_Done = true; return; }
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { m_Done = true; return; }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator e: m_Stack.Push(e); continue;
                    case Coroutine c: if (c.m_Done) continue; m_Wait = () => c.m_Done; return;
                    case AsyncOperation op: if (op.isDone) continue; m_Wait = () => op.isDone; return;
                    case WaitForSeconds w: float until = Time.time + w.m_Seconds; m_Wait = () => Time.time >= until; return;
                    default: return;
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>
    /// Coroutine.Step handles this as an unknown yield, so the routine resumes next frame rather
    /// than at the end of the current frame as in Unity.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    // Finishes once its ready check holds (checked each frame and whenever isDone is read) and, for scenes, activation is allowed.
    public class AsyncOperation : YieldInstruction
    {
        readonly Func<bool> m_Ready;
        readonly Action m_Finish;
        bool m_Done;

        internal AsyncOperation(Func<bool> ready, Action finish)
        {
            m_Ready = ready;
            m_Finish = finish;
            StandInEngine.s_Operations.Add(this);
        }

        public bool isDone { get { Poll(); return m_Done; } }
        /// <summary>
        /// Stays 0 until the ready check holds, then jumps to 0.9 or 1; Unity reports intermediate
        /// loading progress.
        /// </summary>
        public float progress { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Poll()
        {
            if (m_Done || !m_Ready()) return;
            if (!allowSceneActivation) { progress = 0.9f; return; }
            m_Done = true;
            progress = 1f;
            StandInEngine.s_Operations.Remove(this);
            m_Finish?.Invoke();
        }
    }
}
