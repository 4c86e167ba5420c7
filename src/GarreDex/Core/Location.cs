/*
 * Describes one location in a project and derives all of its paths from the project path and the
 * location name. The location folder is projectPath/Locations/name, and the file paths join that
 * folder with names held in LocationData. Because LocationFile, AssetExportListFile and
 * LocationAssetArchiveFile read from LocationData, replacing it with SetLocationData changes them,
 * while LogicPath and LocationDataFile depend only on the name. For example, project "P" and name
 * "Forest" give P/Locations/Forest and P/Locations/Forest/Forest.wbl.
 */
using Newtonsoft.Json;
using System.IO;
using Scripts.Serialization;

namespace GarreDex.Core
{
    /// <summary>
    /// Represents a Location in the GarreDex application.
    /// </summary>
    public class Location : ILocation
    {
        public const string LOCATION_FILE_ENDING = ".json";
        public const string LOCATION_EXPORT_FILE_ENDING = ".wbz";
        public const string LOCATION_LOGIC_FILE_ENDING = ".wbl";
        private const string LOCATIONS_FOLDER_NAME = "Locations";
        
        private string projectPath;
        private string name;
        
        private LocationData m_LocationData;
        
        #region Properties
        public string Name => name;
        public string ProjectPath => projectPath;
        public string LocationFolderName => name;
        public string LocationExportFileName => name + LOCATION_EXPORT_FILE_ENDING;
        public string LocationPath => Path.Combine(Path.Combine(projectPath, LOCATIONS_FOLDER_NAME), name);
        public string LogicFileName => name + LOCATION_LOGIC_FILE_ENDING; 
        public string LogicPath => Path.Combine(LocationPath, LogicFileName); 
        public string LocationFile => Path.Combine(LocationPath, LocationData.LocationFile); 
        public string AssetExportListFile => Path.Combine(LocationPath, LocationData.AssetExportListFile);
        public string LocationDataFile => Path.Combine(LocationPath, "LocationData.json");
        public string LocationAssetArchiveFile => Path.Combine(LocationPath, LocationData.AssetArchiveFile);
        public string LocationLogicFile => Path.Combine(LocationPath, LogicFileName);
        public LocationData LocationData => m_LocationData;
        #endregion
        
        /// <summary>
        /// Gets or creates a temporary directory path for this location.
        /// </summary>
        /// <returns>The temporary directory path</returns>
        public string GetTempPath()
        {
            // The folder sits under Unity's temporary cache and is created on first use, so
            // repeated calls return the same existing path.
            string tempLocationPath = Path.Combine(UnityEngine.Application.temporaryCachePath, Name);
            if (!Directory.Exists(tempLocationPath))
            {
                Directory.CreateDirectory(tempLocationPath);
            }

            return tempLocationPath;
        }
        
        public Location(string projectPath, string name)
        {
            this.projectPath = projectPath;
            this.name = name;
            // Default file names for a new location; the logic file name comes from the location
            // name, so "Forest" gets "Forest.wbl".
            m_LocationData = new LocationData(name, "Location.json", this.LogicFileName, "AssetExportList.json", "AssetArchive.zip");
        }

        public void SetLocationData(LocationData locationData)
        {
            m_LocationData = locationData;
        }

        public void SaveLocationData()
        {
            // The data is written to the fixed LocationData.json in the location folder, whatever
            // file names LocationData itself holds.
            global::SaveLocationDataProcess process = new global::SaveLocationDataProcess(this.LocationDataFile, m_LocationData);
            process.Start();
        }
    }
}
