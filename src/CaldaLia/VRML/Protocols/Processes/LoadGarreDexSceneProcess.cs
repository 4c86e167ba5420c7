/*
 * Loads the GarreDex scene additively and makes it active, then runs a LoadLocationFromZipProcess
 * for the stored location path and waits until it finishes. If a PortalTarget exists afterwards,
 * it is placed at the location's start point and told to enter the world.
 */
using System;
using System.Collections;
using System.IO;
using Scripts.Interfaces.References;
using Scripts.Processes;
using Scripts.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using CaldaLia.HopperCore;
using CaldaLia.Processes;
using Object = UnityEngine.Object;

namespace CaldaLia.VRML.Protocols.Processes
{
    public class LoadGarreDexSceneProcess : Process
    {
        private const string GARREDEX_LOADER_SCENE = "GarreDex";
        private string m_LocationFilePath;

        public LoadGarreDexSceneProcess(string locationFilePath): base(null)
        {
            m_LocationFilePath = locationFilePath;
        }

        protected override IEnumerator ProcessFunc()
        {
            var loadingAsync = SceneManager.LoadSceneAsync(GARREDEX_LOADER_SCENE, LoadSceneMode.Additive);
            while (!loadingAsync.isDone)
            {
                // Reports Unity's load progress minus 0.1, e.g. 0.5 is reported as 0.4.
                ChangeProgress(loadingAsync.progress - 0.1f);
                yield return null;
            }
        
            // Making the loaded scene active puts objects created from here on into it instead of
            // the previously active scene.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(GARREDEX_LOADER_SCENE));
            
            var deserReferenceProvider = Object.FindAnyObjectByType<DeserializationReferenceProvider>();
            // Fresh Guid-based names mean neither the zip path nor the extraction directory, which
            // ends in a separator, collides with earlier loads in the temporary cache.
            string zipPath = Path.Combine(Application.temporaryCachePath, Guid.NewGuid() + ".zip");
            string extractedZipDir = Path.Combine(Application.temporaryCachePath, Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            var loadProcess = new LoadLocationFromZipProcess(
                null,
                m_LocationFilePath,
                zipPath,
                extractedZipDir,
                deserReferenceProvider,
                loadActiveScene: false
                );
            loadProcess.Start();

            // IsFinished is passed as a delegate and polled once per frame.
            yield return new WaitUntil(loadProcess.IsFinished);
            
            var portalTarget = GameObject.FindAnyObjectByType<PortalTarget>();
            if (portalTarget != null)
            {
                // StartPointData.Rotation is treated as Euler angles and converted with
                // Quaternion.Euler.
                portalTarget.transform.SetPositionAndRotation(loadProcess.LoadLocationDataProcess.LocationData.StartPointData.Position, Quaternion.Euler(loadProcess.LoadLocationDataProcess.LocationData.StartPointData.Rotation));
                portalTarget.EnterWorldAfterDeserialize(portalTarget.transform);
            }
        }
    }
}
