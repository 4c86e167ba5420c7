/*
 * A process that collects the immediate subfolders of a root folder, creating the root when it
 * does not exist. Paths returns a copy of the collected set once ProcessFunc has run.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using CaldaLia.Processes;

namespace GarreDex.Core.Processes
{
    public class GetProjectTemplatePathProcess : Process
    {
        public string[] Paths => m_Paths.ToArray(); 
        protected string m_RootPath = "";
        protected HashSet<string> m_Paths = new();

        public GetProjectTemplatePathProcess(string rootPath) : base("GetProjectTemplatePathProcess")
        {
            m_RootPath = rootPath;
        }

        protected override IEnumerator ProcessFunc()
        {
            if(Directory.Exists(m_RootPath) == false)
            {
                Debug.Log("[GetProjectTemplatePathProcess] root is " + m_RootPath);
                // A missing root is logged, created and marked Completed at once, so Paths stays
                // empty.
                Directory.CreateDirectory(m_RootPath);

                m_Status = ProcessStatus.Completed;
                yield break;
            }

            // Only direct subfolders are listed; nested folders are not searched.
            m_Paths.AddRange(Directory.GetDirectories(m_RootPath));

            yield break;
        }
    }
}
