using Scripts.Interfaces;
using Scripts.Interfaces.References;
using System.IO;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core;
using GarreDex.Core.Plugins;

namespace Scripts.Processes
{
    /// <summary>
    /// Downloads a location zip, extracts it, reads LocationData.json, then loads the rest of the
    /// location from the extracted files.
    /// </summary>
    public class LoadLocationFromZipProcess : ContainerProcess
    {
        LoadProcessHooks m_LoadProcessHooks;
        // Url location to the zip to load
        private readonly string m_ZipUrl;
        // Path where to save the zip file
        private readonly string m_ZipFilePath;        
        // Path where to extract zip
        private readonly string m_ExtractionPath;
        private readonly bool m_LoadActiveScene;

        // We have an exposed LoadLocationDataProcess so that we can get information about the location, such as the Location Name,
        /// re. if it is a populator
        private LoadLocationDataProcess m_LoadLocationDataProcess;
        private IReferenceProvider m_ReferenceProvider;

        public LoadLocationDataProcess LoadLocationDataProcess
        {
            get
            {
                return m_LoadLocationDataProcess;
            }
        }

        public LoadLocationFromZipProcess(LoadProcessHooks loadProcessHooks, string zipUrl, string zipFilePath, string extractionPath, IReferenceProvider referenceProvider, bool loadActiveScene = true) 
            : base("Load Location from zip: " + zipFilePath, null)
        {
            m_LoadProcessHooks = loadProcessHooks;
            m_ZipUrl = zipUrl;
            m_ZipFilePath = zipFilePath;
            m_ExtractionPath = extractionPath;
            m_LoadActiveScene = loadActiveScene;
            m_ReferenceProvider = referenceProvider;

            // Sub processes are created in the constructor, so all paths must be known at
            // construction.
            SetupSubProcesses();
        }


        private void SetupSubProcesses()
        {
            // Download .zip file
            var downloadProcess = new DownloadFileProcess(m_ZipUrl, m_ZipFilePath);
            Add(downloadProcess, null);

            // Extract files in .zip
            var extractProcess = new ExtractFilesProcess(m_ZipFilePath, m_ExtractionPath);
            // Each step depends on the previous one, so the four run strictly in order.
            Add(extractProcess, downloadProcess);

            // We need the LocationData BEFORE the LoadLocation to figure out which scene is the
            // location scene and, if we are populator, which scene we are populating
            m_LoadLocationDataProcess = new LoadLocationDataProcess(Path.Combine(m_ExtractionPath, "LocationData.json"));
            Add(m_LoadLocationDataProcess, extractProcess);
            
            // We load the rest of the LoadLocationProcess after the LocationData has been loaded
            var loadLocationAfterDataProcess = new LoadLocationAfterDataProcess(m_ReferenceProvider, m_LoadProcessHooks, m_LoadLocationDataProcess, m_ExtractionPath, m_LoadActiveScene);
            Add(loadLocationAfterDataProcess, m_LoadLocationDataProcess);
        }
    }
}
