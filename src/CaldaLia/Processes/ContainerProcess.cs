using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CaldaLia.Processes
{
    /// <summary>
    /// Runs its children: each starts once the process it depends on has finished (none: at once),
    /// and the container finishes when all have. It ends with ERROR if a child did.
    /// </summary>
    public class ContainerProcess : Process
    {
        private readonly List<(Process child, Process dependsOn)> m_Children = new();

        public ContainerProcess(string name) : base(name)
        {
        }

        public ContainerProcess(string name, Sprite icon) : base(name, icon)
        {
        }

        public void Add(Process child, Process dependsOn = null)
        {
            m_Children.Add((child, dependsOn));
        }

        protected override IEnumerator ProcessFunc()
        {
            while (true)
            {
                bool allFinished = true;
                bool failed = false;
                float progress = 0f;
                foreach (var (child, dependsOn) in m_Children)
                {
                    if (child.Status == ProcessStatus.NotStarted && (dependsOn == null || dependsOn.IsFinished()))
                        child.Start();
                    allFinished &= child.IsFinished();
                    failed |= child.Status == ProcessStatus.ERROR;
                    progress += child.Progress;
                }
                // Progress is the mean of the children's progress.
                ChangeProgress(m_Children.Count == 0 ? 1f : progress / m_Children.Count);

                if (allFinished)
                {
                    if (failed)
                        m_Status = ProcessStatus.ERROR;
                    yield break;
                }
                yield return null;
            }
        }
    }
}
