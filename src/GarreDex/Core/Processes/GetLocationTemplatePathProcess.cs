/*
 * A process that collects the paths of .wblt files directly inside a root folder, creating that
 * folder when it does not exist. Paths returns a copy of the collected set once ProcessFunc has
 * run.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CaldaLia.Processes;

namespace GarreDex.Core.Processes
{
    public class GetLocationTemplatePathProcess : Process
    {
        public string[] Paths => m_Paths.ToArray(); 
        protected string m_RootPath = "";
        protected HashSet<string> m_Paths = new();

        public GetLocationTemplatePathProcess(string rootPath) : base("GetLocationTemplatePathProcess")
        {
            m_RootPath = rootPath;
        }

        protected override IEnumerator ProcessFunc()
        {
            if(Directory.Exists(m_RootPath) == false)
            {
                // A missing root is created and the process is marked Completed at once, leaving
                // Paths empty.
                Directory.CreateDirectory(m_RootPath);

                m_Status = ProcessStatus.Completed;
                yield break;
            }

            // GetFiles searches only the top directory, and the set drops duplicate paths.
            m_Paths.AddRange(Directory.GetFiles(m_RootPath, "*.wblt"));

            yield break;
        }
    }
}
