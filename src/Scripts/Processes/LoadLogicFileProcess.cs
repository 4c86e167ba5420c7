/*
 * When the logic file exists, this creates a LogicRunner on a new scene object and loads the file
 * into it. It passes the reference provider found on a GameObject named ReferenceProvider, then
 * starts the runner's run tree. A missing file only logs a warning. A load error is logged, and
 * progress still ends at 1 on every path.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Nodes;
using GarreDex.Core;

using GarreDex.Core.Plugins;

namespace Scripts.Processes
{
    public class LoadLogicFileProcess : Process
    {
        private readonly string m_LogicFilePath;

        public LoadLogicFileProcess(string logicFilePath) : base("Load Logic File")
        {
            m_LogicFilePath = logicFilePath;
        }

        protected override IEnumerator ProcessFunc()
        {
            if (File.Exists(m_LogicFilePath))
            {
                // Create a runner on a new object in the scene
                LogicRunner logicRunner = new GameObject("LogicRunner").AddComponent<LogicRunner>();
                // The builder's ReferenceProvider or the viewer's DeserializationReferenceProvider
                IReferenceProvider referenceProvider = null;
                // GameObject.Find returns only an active object with this name. When none exists,
                // the runner is given a null provider.
                GameObject referenceProviderObject = GameObject.Find("ReferenceProvider");
                if (referenceProviderObject != null)
                {
                    referenceProvider = referenceProviderObject.GetComponent<IReferenceProvider>();
                }

                // Feed the files to the system
                string[] json = new string[] { string.Empty };
                try
                {
                    logicRunner.LoadLogicFileLocal(m_LogicFilePath, referenceProvider, out json[0]);                    
                    // Reached only when loading succeeded. On an exception, the LogicRunner object
                    // created above stays in the scene with its run tree not started.
                    logicRunner.SetRunTree(true);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Failed to load logic file: {e.Message}");
                    ChangeProgress(1f);
                    yield break;
                }
            }
            else
            {
                Debug.LogWarning($"Logic file not found at {m_LogicFilePath}.");
            }
            ChangeProgress(1f);
            yield return null;
        }
    }
}
