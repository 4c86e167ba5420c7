using Newtonsoft.Json;
using Scripts.Interfaces.References;
using Scripts.Serialization;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Plugins;

namespace Scripts.Processes
{
    /// <summary>
    /// This process is responsible for loading a "location" or "world" into the caldalia browser.
    /// </summary>
    public class LoadLocationProcess : ContainerProcess
    {
        const string LOCATION_SCENE_NAME = "LocationScene";

        private readonly string m_LocationDataPath;
        private readonly string m_LocationFilePath;
        private readonly string m_AssetExportListPath;
        private readonly string m_AssetArchivePath;
        private readonly string m_LogicFilePath;
        private readonly bool m_DeserializeWithAssets;
        private readonly bool m_LoadActiveScene;

        private StartPointData m_StartPointData;
        // This contains everything loaded in a single object, for convenience
        private LocationData m_LocationDataResult;

        // Visible late sub processes
        private LoadLocationDataProcess m_LoadLocationDataProcess;
        LoadProcessHooks m_LoadProcessHooks;

        #region Public Properties

        public LocationData LocationDataResult 
        { 
            get
            {
                return m_LocationDataResult;
            } 
        }
        public StartPointData StartPointData 
        { 
            get 
            { 
                return m_StartPointData;
            } 
        }

        IReferenceProvider m_ReferenceProvider;

        #endregion

        // Convenience. When loading a world, all you need is 1 Location class constructed via remote zip or a local project folder
        // In either case it will create the right paths needed to load the world. No additional data needed.
        public LoadLocationProcess(
            IReferenceProvider referenceProvider, 
            LoadProcessHooks loadProcessHooks,
            string locationDataPath,
            string locationFilePath,
            string assetExportListPath,
            string assetArchivePath,         
            string logicFilePath,
            bool deserializeWithAssets = false,
            bool loadActiveScene = true) : base($"Load World from: {locationDataPath}", null)
        {
            m_ReferenceProvider = referenceProvider;
            m_LoadProcessHooks = loadProcessHooks;
            m_LocationDataPath = locationDataPath;
            m_LocationFilePath = locationFilePath;
            m_AssetExportListPath = assetExportListPath;
            m_AssetArchivePath = assetArchivePath;
            m_LogicFilePath = logicFilePath;
            m_DeserializeWithAssets = deserializeWithAssets;
            m_LoadActiveScene = loadActiveScene;

            // Hook factories are invoked here, at construction, not when the process runs.
            SetupSubProcesses();
        }

        private void SetupSubProcesses ()
        {
            // We use a dependentProcess away to manage dependencies for each Add call.
            // We store the previously added process in this dependentProcess
            // so that we can link up multiple async calls. Ideally before each process starts, it should check if the 
            // dependentProcess is not null AND the dependentProcess has not finished, and wait until it is finished.
            Process dependentProcess = null;

            // Pre load things used by Location, such as named scenes
            dependentProcess = AddProcessesFromHooksList(m_LoadProcessHooks?.PreLoadProcessHooks, dependentProcess);

            // Load Location Scene, basically all locations, as of now, exist in a single scene, even if it is NOT
            // a location populator. A populator location will load this scene, and then "populate" it with GarreDex 
            // components via the caldalia.....
            LoadSceneProcess loadSceneProcess = null;
            if (m_LoadActiveScene)
            {
                loadSceneProcess = new LoadSceneProcess(LOCATION_SCENE_NAME);
                Add(loadSceneProcess, dependentProcess);
                dependentProcess = loadSceneProcess;
            }

            // Load LocationData.json parse
            m_LoadLocationDataProcess = new LoadLocationDataProcess(m_LocationDataPath);
            Add(m_LoadLocationDataProcess, dependentProcess);
            dependentProcess = m_LoadLocationDataProcess;

            // Post load things used by Location, such as named scenes
            dependentProcess = AddProcessesFromHooksList(m_LoadProcessHooks?.PostLoadLocationDataProcessHooks, dependentProcess);

            // This is a post LoadLocationProperties since we need the LocationData for  IReferenceProvider extensions
            // Load the client objects if needed
            LoadCustomScriptsProcess loadCustomScriptsProcess = null;
            if (m_DeserializeWithAssets)
            {
                // Passing null makes this process read the export list from disk, because the
                // LoadAssetExportListProcess added below has not run yet.
                loadCustomScriptsProcess = new LoadCustomScriptsProcess(null, m_ReferenceProvider, m_AssetExportListPath, m_AssetArchivePath);
                Add(loadCustomScriptsProcess, dependentProcess);
                dependentProcess = loadCustomScriptsProcess;
            }

            // Load the entities nad the components
            LoadLocationFileProcess loadLocationFileProcess = new LoadLocationFileProcess(m_LocationFilePath, m_ReferenceProvider);
            Add(loadLocationFileProcess, dependentProcess);
            dependentProcess = loadLocationFileProcess;

            // Post load things used by Location, such as named scenes
            dependentProcess = AddProcessesFromHooksList(m_LoadProcessHooks?.PostLoadLocationProcessHooks, dependentProcess);

            // Deserialize the AssetExportList
            LoadAssetExportListProcess loadAssetExportListProcess = new LoadAssetExportListProcess(m_AssetExportListPath, m_ReferenceProvider);
            Add(loadAssetExportListProcess, dependentProcess);
            dependentProcess = loadAssetExportListProcess;

            // Post load things used by Location, such as named scenes
            dependentProcess = AddProcessesFromHooksList(m_LoadProcessHooks?.PostLoadAssetExportListProcessHooks, dependentProcess);

            // Load asset archive if needed
            LoadAssetArchiveProcess loadAssetArchiveProcess = null;
            LoadCustomScriptsProcess loadCustomScriptsProcessStandalone = null; // For non-serialized scripts

            if (m_DeserializeWithAssets)
            {
                loadAssetArchiveProcess = new LoadAssetArchiveProcess(m_AssetArchivePath, Application.temporaryCachePath, loadAssetExportListProcess);
                Add(loadAssetArchiveProcess, dependentProcess);
                dependentProcess = loadAssetArchiveProcess;
            }
            else
            {
                // Here the export list loaded just before is reused instead of reading the file
                // again.
                loadCustomScriptsProcessStandalone = new LoadCustomScriptsProcess(loadAssetExportListProcess, m_ReferenceProvider, m_AssetExportListPath, m_AssetArchivePath);
                Add(loadCustomScriptsProcessStandalone, dependentProcess);
                dependentProcess = loadCustomScriptsProcessStandalone;
            }

            // Instantiate the scene Enitities
            InstantiateSceneObjects instantiateSceneObjects = new InstantiateSceneObjects(m_ReferenceProvider, m_LogicFilePath, this, loadLocationFileProcess, m_LoadLocationDataProcess, loadAssetArchiveProcess, m_DeserializeWithAssets);
            Add(instantiateSceneObjects, dependentProcess);
            dependentProcess = instantiateSceneObjects;

            // Initialize logic
            LoadLogicFileProcess loadLogicFileProcess = new LoadLogicFileProcess(m_LogicFilePath);
            Add(loadLogicFileProcess, dependentProcess);
            dependentProcess = loadLogicFileProcess;

            // Run Post Loading Location hooks
            AddProcessesFromHooksList(m_LoadProcessHooks?.PostLoadProcessHooks, dependentProcess);
        }

        /// <summary>
        /// Chains every hook process after the previous one and returns the last process added, or
        /// the given dependency if the list is null or empty.
        /// </summary>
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

        /// <summary>
        /// This function may need to be called after all processes have executed, via FinalizeLocationLoad
        /// </summary>
        public bool FinalizeLocationLoad()
        {
            // Returns false when LocationData.json could not be parsed, leaving both result
            // properties untouched.
            if (m_LoadLocationDataProcess.LocationData == null)
            {
                return false;
            }

            m_LocationDataResult = m_LoadLocationDataProcess.LocationData;

            m_StartPointData = m_LocationDataResult.StartPointData;

            return true;
        }
    }
}
