/*
 * Takes the LocationData that a preceding LoadLocationDataProcess has parsed and resolves its
 * location, asset export list, asset archive and logic file names against the extraction folder.
 * It then runs a full LoadLocationProcess with those paths. Every resolved path must stay inside
 * the extraction folder, or the coroutine logs an error and stops. After the check passes, runtime
 * scripting is reset, and the nested process is started and polled each frame until it finishes.
 */
using Scripts.Interfaces;
using Scripts.Interfaces.References;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core;
using GarreDex.Core.Plugins;

namespace Scripts.Processes
{
    /// <summary>
    /// This is a convenience class such that when we remotely load locations, we dont have to manually
    /// feed in the file paths, since the location data JSON filepath dictates where those other files, such
    /// as location file, asset archive, etc., are. It gets around the order of execution problem.
    /// </summary>
    public class LoadLocationAfterDataProcess : Process
    {
        LoadProcessHooks m_LoadProcessHooks;
        private readonly LoadLocationDataProcess m_LoadLocationDataProcess;
        private readonly string m_ExtractionPath;
        private readonly bool m_LoadActiveScene;
        private IReferenceProvider m_referenceProvider;

        public LoadLocationAfterDataProcess(IReferenceProvider referenceProvider, LoadProcessHooks loadProcessHooks, LoadLocationDataProcess loadLocationDataProcess, string extractionPath, bool loadActiveScene)
             : base("Continue Loading Location")
        {
            m_referenceProvider = referenceProvider;
            m_LoadProcessHooks = loadProcessHooks;
            m_LoadLocationDataProcess = loadLocationDataProcess;
            m_ExtractionPath = extractionPath;
            m_LoadActiveScene = loadActiveScene;
        }

        protected override IEnumerator ProcessFunc()
        {
            yield return null;

            // We load the rest of the LoadLocationProcess after the LocationData has been loaded
            LocationData locationData = m_LoadLocationDataProcess.LocationData;
            // Path.Combine returns the second argument unchanged when it is rooted, so an absolute
            // file name in the data would point outside m_ExtractionPath. The check below catches
            // that case as well as .. segments.
            string locationFilePath = Path.Combine(m_ExtractionPath, locationData.LocationFile);
            string assetExportListPath = Path.Combine(m_ExtractionPath, locationData.AssetExportListFile);
            string assetArchivePath = Path.Combine(m_ExtractionPath, locationData.AssetArchiveFile);
            string logicFilePath = Path.Combine(m_ExtractionPath, locationData.LocationLogicFile);

            // A rejected location ends the coroutine before runtime scripting is reset, which
            // leaves the current state untouched.
            if (!IsInsideExtractionPath(locationFilePath) ||
                !IsInsideExtractionPath(assetExportListPath) ||
                !IsInsideExtractionPath(assetArchivePath) ||
                !IsInsideExtractionPath(logicFilePath))
            {
                Debug.LogError($"Location data references files outside of the extraction folder {m_ExtractionPath}.");
                yield break;
            }

            Debug.Log(locationFilePath);
            Debug.Log(assetExportListPath);
            Debug.Log(assetArchivePath);
            Debug.Log(logicFilePath);

            m_referenceProvider.RuntimeScriptingManager.ResetRuntimeScripting();

            // Create remote LoadLocationProcess
            var loadLocationProcess = new
            LoadLocationProcess(
                m_referenceProvider,
                m_LoadProcessHooks,
                Path.Combine(m_ExtractionPath, "LocationData.json"),
                locationFilePath,
                assetExportListPath,
                assetArchivePath,
                logicFilePath,
                true,
                m_LoadActiveScene);

            // The nested process is started directly, not added to a container, so this process
            // follows its completion by polling. Its data file path is built from the fixed name
            // LocationData.json, and it deserializes with assets.
            loadLocationProcess.Start();

            while (!loadLocationProcess.IsFinished())
            {
                // Progress holds at 0.5 for as long as the nested load runs, then reaches 1.
                ChangeProgress(0.5f);
                yield return null;
            }

            ChangeProgress(1f);
        }

        private bool IsInsideExtractionPath(string path)
        {
            // Both paths are made absolute and stripped of trailing separators. An empty value
            // stands for the current directory.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(m_ExtractionPath) ? "." : m_ExtractionPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // With base /data/ext, /data/ext/Loc.json is accepted. /data/extra/Loc.json is
            // rejected because a separator must follow the base, and /data/ext/../x.json resolves
            // to /data/x.json and is rejected too. The comparison is ordinal, so a difference in
            // letter case counts as outside.
            return string.Equals(fullPath, basePath, StringComparison.Ordinal) ||
                   fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }
    }
}
