using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// Handles loading and saving the meta data of an asset
    /// </summary>
    public static class AssetMetaFileHelper
    {
        /// <summary>
        /// The meta file format ending
        /// </summary>
        public const string META_FILE_ENDING = "wbm";

        /// <summary>
        /// Generates the full path where a meta file is located or should be saved.
        /// </summary>
        /// <param name="project"> The project the asset is part of </param>
        /// <param name="folder"> The folder/container the asset is contained in </param>
        /// <param name="metaData"> The meta data that contains the file name </param>
        /// <returns> The full file path of the meta file </returns>
        public static string GenerateAssetMetaFilePath(IProject project, string folder, AssetMetaData metaData)
        {
            // The file name is the asset Guid plus the wbm ending, e.g. "<guid>.wbm" inside
            // AssetPath/folder.
            return Path.Combine(project.AssetPath, folder, $"{metaData.Id.ToString()}.{META_FILE_ENDING}");
        }

        /// <summary>
        /// Generates the full path where a meta file is located or should be saved.
        /// </summary>
        /// <param name="targetFolderPath"> The full folder where the meta file should be saved in </param>
        /// <param name="id"> The id of the asset </param>
        /// <returns> The full file path of the meta file </returns>
        public static string GenerateAssetMetaFilePath(string targetFolderPath, Guid id)
        {
            return Path.Combine(targetFolderPath, $"{id.ToString()}.{META_FILE_ENDING}");
        }

        /// <summary>
        /// Generates the full path where a meta file is located or should be saved.
        /// </summary>
        /// <param name="project"> The project the asset is part of </param>
        /// <param name="folder"> The folder/container the asset is contained in </param>
        /// <param name="id"> The id of the meta file </param>
        /// <returns> The full file path of the meta file </returns>
        public static string GenerateAssetMetaFilePathFromId(IProject project, string folder, string id)
        {
            return Path.Combine(project.AssetPath, folder, $"{id}.{META_FILE_ENDING}");
        }

        /// <summary>
        /// Loads the meta file at the specified location.
        /// </summary>
        /// <param name="path"> The full file path to the meta file </param>
        /// <returns> The <see cref="AssetMetaData"/> extracted from the file </returns>
        public static AssetMetaData Load(string path)
        {
            // A missing path or file logs an error and returns null without throwing; callers have
            // to check for null.
            if(string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Failed to load meta file path is not valid!");
                return null;
            }

            try
            {
                var readText = File.ReadAllText(path);
                // Deserializing triggers the OnDeserialized hooks, which decode the icon and
                // thumbnails.
                return JsonConvert.DeserializeObject<AssetMetaData>(readText);
            }
            catch
            {
                Debug.LogError($"Failed to load meta file from path: {path}");
            }

            return null;
        }

        /// <summary>
        /// Saves a meta file to the specified location.
        /// </summary>
        /// <param name="path"> The full file path to the meta file </param>
        /// <param name="metaData"> The meta data to save to the file </param>
        public static void Save(string path, AssetMetaData metaData)
        {
            // Invalid input only logs an error; nothing is thrown and no file is written.
            if (string.IsNullOrEmpty(path) || metaData == null)
            {
                Debug.LogError("Failed to save meta file data is not valid!");
                return;
            }

            try
            {
                // Serializing triggers OnSerializing, which refreshes the id string and the image
                // bytes first.
                var json = JsonConvert.SerializeObject(metaData);
                File.WriteAllText(path, json);
            }
            catch
            {
                Debug.LogError($"Failed to load meta file from path: {path}");
            }
        }

        /// <summary>
        /// Find the wbm file associated with an Asset.
        /// </summary>
        /// <param name="project"> The project the asset is contained in </param>
        /// <param name="assetGuid"> The GUID of the asset. </param>
        /// <returns> The file path of the wbm file or null if not found. </returns>
        public static string GetWBMFilePath(IProject project, Guid assetGuid)
        {
            var assetPath = project.AssetPath;
            var assetFileName = assetGuid.ToString();
            // Searches every subfolder of the asset path and returns the first match, or null when
            // there is none.
            return Directory.GetFiles(assetPath, $"{assetFileName}.wbm", SearchOption.AllDirectories).FirstOrDefault();
        }
    }
}
