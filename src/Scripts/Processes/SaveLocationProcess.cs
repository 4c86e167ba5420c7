using Scripts.Interfaces.References;
using Scripts.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using CaldaLia.Processes;
using GarreDex.Core;
using GarreDex.Core.Processes;
using GarreDex.Core.Plugins;
using UnityEngine;
using Newtonsoft.Json;

namespace Scripts.Processes
{
    /// <summary>
    /// This class handles the saving of the current location to a project folder, . wbproj zip for
    /// distribution, or a populator scene. A project folder is what is considered "the source of truth",
    /// but .wbproj are a more portable version of that source of truth that can be loaded. A populator
    /// is a .wbproj that is converted to a scene that contains the scene serializer for dynamically loading 
    /// into the GarreDex scene using the XRWeb.Manager to download, load, and verify.
    /// </summary>
    public class SaveLocationProcess : ContainerProcess
    {        
        private readonly SaveProcessHooks m_SaveProcessHooks;
        private readonly Location m_Location;
        private readonly string m_ExportFolderPath;
        private readonly bool m_SerializeWithAssets;

        private IReferenceProvider m_ReferenceProvider;

        public SaveLocationProcess(SaveProcessHooks saveProcessHooks, Location location, string exportFolderPath, IReferenceProvider referenceProvider, bool serializeWithAssets = false) 
            : base($"Save World {location.LocationData.LocationName} to: {exportFolderPath}", null)
        {
            m_SaveProcessHooks = saveProcessHooks;
            m_Location = location;
            m_ExportFolderPath = exportFolderPath;
            m_SerializeWithAssets = serializeWithAssets;
            m_ReferenceProvider = referenceProvider;

            // Ensure the export folder exists
            if (!Directory.Exists(m_ExportFolderPath))
            {
                // Created at construction, before any sub process runs.
                Directory.CreateDirectory(m_ExportFolderPath);
            }

            // We use a dependentProcess away to manage dependencies for each Add call.
            // We store the previously added process in this dependentProcess
            // so that we can link up multiple async calls. Ideally before each process starts, it should check if the 
            // dependentProcess is not null AND the dependentProcess has not finished, and wait until it is finished.
            Process dependentProcess = null;

            // Run any custom logic before saving
            dependentProcess = AddProcessesFromHooksList(m_SaveProcessHooks.PreSaveProcessHooks, dependentProcess);

            // Save location data file
            var saveLocationDataFileProcess = CreateSaveLocationDataFileProcess();
            Add(saveLocationDataFileProcess, dependentProcess);
            dependentProcess = saveLocationDataFileProcess;

            // Run any custom logic after saving location data file
            dependentProcess = AddProcessesFromHooksList(m_SaveProcessHooks.PostSaveLocationDataProcessHooks, dependentProcess);
            
            // Save location file
            var saveLocationFileProcess = CreateSaveLocationFileProcess();
            Add(saveLocationFileProcess, dependentProcess);
            dependentProcess = saveLocationFileProcess;

            // Run any custom logic after saving location file
            dependentProcess = AddProcessesFromHooksList(m_SaveProcessHooks.PostSaveLocationProcessHooks, dependentProcess);
            
            // Save asset export list file
            var saveAssetExportListFileProcess = CreateSaveAssetExportListFileProcess();
            Add(saveAssetExportListFileProcess, dependentProcess);
            dependentProcess = saveAssetExportListFileProcess;

            // If we are serializing, serialize assets to the archive file
            if (m_SerializeWithAssets)
            {
                // Runs after the export list is saved, since it is given that list's path.
                var serializeAssetArchiveProcess = CreateSerializeAssetArchiveProcess();
                Add(serializeAssetArchiveProcess, dependentProcess);
                dependentProcess = serializeAssetArchiveProcess;
            }

            // Always added, with or without assets.
            var saveLogicFileProcess = CreateSaveLogicFileProcess();
            Add(saveLogicFileProcess, dependentProcess);
            dependentProcess = saveLogicFileProcess;
            
            // Run any custom logic after saving
            AddProcessesFromHooksList(m_SaveProcessHooks.PostSaveProcessHooks, dependentProcess);
        }

        private Process CreateSaveLocationDataFileProcess()
        {
            return new SaveLocationDataProcess(
                Path.Combine(m_ExportFolderPath, "LocationData.json"),
                m_Location.LocationData);
        }

        private Process CreateSaveLocationFileProcess()
        {
            return new SaveExportEntitiesProcess(
                Path.Combine(m_ExportFolderPath, m_Location.LocationData.LocationFile), 
                m_Location.LocationData,
                m_ReferenceProvider
                );
        }

        private Process CreateSaveAssetExportListFileProcess()
        {
            string saveLocationAssetListPath = Path.Combine(m_ExportFolderPath, m_Location.LocationData.AssetExportListFile);
            return new SaveAssetExportListProcess(
                m_ReferenceProvider,
                saveLocationAssetListPath,
                m_Location.LocationData
                );
        }

        private Process CreateSerializeAssetArchiveProcess()
        {
            string assetArchivePath = Path.Combine(m_ExportFolderPath, m_Location.LocationData.AssetArchiveFile);
            string assetExportListPath = Path.Combine(m_ExportFolderPath, m_Location.LocationData.AssetExportListFile);

            return new SaveAssetArchiveProcess(
                m_ReferenceProvider,
                assetArchivePath,
                assetExportListPath
                );
        }

        /// <summary>
        /// We need to save the entire file here, since the CreateProjectZipFileProcess copies and zips the entire project directory
        /// at the end, which will either zip up an unmodified version of the logic file, or no logic file at all
        /// </summary>
        /// <returns></returns>
        private Process CreateSaveLogicFileProcess()
        {
            // Copies the logic file from the location's own folder into the export folder under
            // the same file name.
            string outputLogicFile = Path.Combine(m_ExportFolderPath, m_Location.LocationData.LocationLogicFile);
            return new SaveLogicFileProcess(
                Path.Combine(m_Location.LocationPath, m_Location.LocationData.LocationLogicFile),
                outputLogicFile
                );
        }

        /// <summary>
        /// Utility for efficiently adding several processes that all depend on each other, via the dependentProcess
        /// </summary>
        /// <param name="hooksList"></param>
        /// <param name="dependentProcess"></param>
        /// <returns></returns>
        private Process AddProcessesFromHooksList(List<System.Func<Process>> hooksList, Process dependentProcess)
        {
            Process priorDependency = dependentProcess;
            if (hooksList != null)
            {
                foreach (var processFunc in hooksList)
                {
                    var newProcess = processFunc();
                    Add(newProcess, priorDependency);

                    // Each custom hook process can depend on the prior hook process.
                    priorDependency = newProcess;
                }
            }
            return priorDependency;
        }
    }
}
