using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CaldaLia.Processes
{
    /// <summary>
    /// A step of work whose ProcessFunc runs as a coroutine on a hidden host object, so plain classes
    /// can run it. It ends with Success unless ProcessFunc set another status; one that throws ends
    /// with ERROR, so nothing waiting on it hangs.
    /// </summary>
    public class Process
    {
        public enum ProcessStatus
        {
            NotStarted,
            Running,
            Success,
            Completed,
            ERROR,
        }

        // Runs the coroutines of all processes.
        private class ProcessHost : MonoBehaviour { }

        private static ProcessHost s_Host;

        public event Action<ProcessStatus> onFinished;

        public ProcessStatus Status => m_Status;
        public float Progress => m_Progress;

        protected ProcessStatus m_Status = ProcessStatus.NotStarted;

        private float m_Progress;

        public Process(string name) : this(name, null)
        {
        }

        // The name and icon are for a progress view, which this code does not have.
        public Process(string name, Sprite icon)
        {
        }

        public void Start()
        {
            // The host is made again when a scene change or reset has destroyed it.
            if (!s_Host)
            {
                var host = new GameObject("Processes");
                host.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(host);
                s_Host = host.AddComponent<ProcessHost>();
            }
            m_Status = ProcessStatus.Running;
            s_Host.StartCoroutine(Run());
        }

        public bool IsFinished()
        {
            return m_Status != ProcessStatus.NotStarted && m_Status != ProcessStatus.Running;
        }

        protected virtual IEnumerator ProcessFunc()
        {
            yield break;
        }

        protected void ChangeProgress(float progress)
        {
            m_Progress = progress;
        }

        // Steps ProcessFunc and the IEnumerators it yields here, so an exception in any of them ends
        // the process; other yields (null, WaitForSeconds, AsyncOperation...) go to the engine.
        private IEnumerator Run()
        {
            var routines = new Stack<IEnumerator>();
            Exception error = null;
            try
            {
                routines.Push(ProcessFunc());
            }
            catch (Exception e)
            {
                error = e;
            }
            while (error == null && routines.Count > 0)
            {
                bool moved = false;
                object current = null;
                try
                {
                    moved = routines.Peek().MoveNext();
                    current = moved ? routines.Peek().Current : null;
                }
                catch (Exception e)
                {
                    error = e;
                    break;
                }
                if (!moved)
                    routines.Pop();
                else if (current is IEnumerator nested)
                    routines.Push(nested);
                else
                    yield return current;
            }

            if (error != null)
            {
                Debug.LogException(error);
                m_Status = ProcessStatus.ERROR;
            }
            else if (m_Status == ProcessStatus.Running)
            {
                m_Status = ProcessStatus.Success;
            }
            m_Progress = 1f;
            onFinished?.Invoke(m_Status);
        }
    }
}
