/*
 * Packs the local files of the assets named in an asset export list into one zip archive.
 * ProcessFunc reads the list, removes any earlier archive and opens a new one.
 * AddAssetsToLocationFile then looks up each GUID in the reference provider's asset database and
 * skips assets that are missing, have no local path, carry a container id or come from the
 * built-in provider. A script asset folder becomes a nested zip of its .cs files stored under the
 * folder's name, and any other asset is stored under its file name.
 */
using System.Collections;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.Serialization;
using CaldaLia.Processes;
using Newtonsoft.Json;
using System;
using Scripts.Serialization;
using System.IO;
using System.IO.Compression;

namespace GarreDex.Core.Processes
{
    /// <summary>
    /// This asset process serializes selected Asset files into a ZipFile for later usage.
    /// </summary>
    public class SaveAssetArchiveProcess : Process
    {
        /// <summary>
        /// Supplies the AssetDatabase used to resolve each export list GUID to an Asset.
        /// </summary>
        IReferenceProvider m_ReferenceProvider;
        private readonly string m_AssetArchiveFilePath;
        private readonly string m_AssetExportListFilePath;
        // Special case for our built-in plugin. Yeah, its a special case, but its necessary.
        const string BUILTIN_ASSET_PROVIDER_NAME = "DaltavioGarreDexPlugins.AssetManagment.BuiltInAssetsProvider";
        // Exclude Visual Studio data
        readonly string[] EXCLUDED_FOLDERS = new[] { "bin", "obj", ".vs" };
        
        #region Contructor

        public SaveAssetArchiveProcess(IReferenceProvider referenceProvider, string assetArchiveFilePath, string assetExportListFilePath) : base("Serialize Asset Archive to: " + assetArchiveFilePath, null)
        {
            m_ReferenceProvider = referenceProvider;
            m_AssetArchiveFilePath = assetArchiveFilePath;
            m_AssetExportListFilePath = assetExportListFilePath;
        }

        #endregion

        #region Processing

        protected override IEnumerator ProcessFunc()
        {
            // Without the list the process only logs and ends, and an existing archive is left
            // untouched.
            if (!File.Exists(m_AssetExportListFilePath))
            {
                UnityEngine.Debug.LogError($"Asset Export List file not found at path: {m_AssetExportListFilePath}");
                yield break;
            }

            var assetExportList = JsonConvert.DeserializeObject<AssetExportList>(File.ReadAllText(m_AssetExportListFilePath),
                JsonSerializationHelper.CreateJsonSerializerSettings());

            // ZipArchiveMode.Create cannot open over an existing file, so the old archive has to
            // be deleted first.
            if (File.Exists(m_AssetArchiveFilePath))
            {
                UnityEngine.Debug.LogWarning($"Asset archive file already exists and will be overwritten at path: {m_AssetArchiveFilePath}");
                File.Delete(m_AssetArchiveFilePath);
            }
            
            // Disposing the archive finishes the zip file, so the success log below runs only
            // after the archive is complete.
            using (ZipArchive zipArchive = ZipFile.Open(m_AssetArchiveFilePath, ZipArchiveMode.Create))
            {
                AddAssetsToLocationFile(assetExportList, zipArchive);
            }

            UnityEngine.Debug.Log("Saved Asset Archive file: " + m_AssetArchiveFilePath);
            yield return null;
        }
        

        private void AddAssetsToLocationFile(AssetExportList assetExportList, ZipArchive zipArchive)
        {
            foreach (var entry in assetExportList.Assets)
            {
                // Guid.Parse throws on a malformed GUID string, which stops the loop and leaves
                // the remaining entries unwritten.
                Asset asset = m_ReferenceProvider.AssetDatabase.Search(Guid.Parse(entry.Guid));

                if (
                    // Prevent crashes from invalid Assets
                    asset != null 
                    && !string.IsNullOrEmpty(asset.LocalAssetPath)
                    // Exclude server stored Assets
                    && string.IsNullOrEmpty(asset.MetaData.ContainerId) 
                    // Exclude built-in Assets
                    && !(((PluginBase)asset.Provider).Name() == BUILTIN_ASSET_PROVIDER_NAME)
                )
                {
                    // A script asset whose local path is not an existing directory is skipped
                    // without a log.
                    if (asset.MetaData.AssetType == AssetTypes.Script) {
                        // For Scripts we want to compress the folder
                        if (Directory.Exists(asset.LocalAssetPath))
                        {
                            using var inMemoryStream = new MemoryStream();

                            // leaveOpen is true so the memory stream is still usable after the
                            // inner archive is disposed and its zip data is complete.
                            using (var innerArchive = new ZipArchive(inMemoryStream, ZipArchiveMode.Create, true))
                            {
                                // Files under bin, obj or .vs folders are left out, matched
                                // case-insensitively; a lookup error yields no files and so an
                                // empty inner archive.
                                foreach (string filePath in FilePathUtility.GetFilePaths(asset.LocalAssetPath, "*.cs", true, EXCLUDED_FOLDERS))
                                {
                                    // With root "/a/Script1", the file "/a/Script1/Sub/X.cs"
                                    // becomes the entry name "Sub/X.cs".
                                    string relativePath = filePath
                                        .Replace(asset.LocalAssetPath, "")
                                        .TrimStart(Path.DirectorySeparatorChar);

                                    using (Stream hostStream = innerArchive.CreateEntry(relativePath).Open())
                                    using (Stream inputStream = File.OpenRead(filePath))
                                    {
                                        inputStream.CopyTo(hostStream);
                                    }
                                }
                            }

                            // Writing the inner archive moves the stream position to the end, so
                            // it is reset before copying from the start.
                            inMemoryStream.Position = 0;
                            // The nested archive is stored under the folder's last name segment,
                            // such as "Script1", with no file extension.
                            string rootFolderName = new DirectoryInfo(asset.LocalAssetPath).Name;

                            using (Stream destination = zipArchive.CreateEntry(rootFolderName).Open())
                            {
                                inMemoryStream.CopyTo(destination);
                            }
                        }
                    }
                    else
                    {
                        // Only the file name is kept, so any folder structure above the asset file
                        // does not appear in the archive.
                        ZipArchiveEntry zipEntry = zipArchive.CreateEntry(Path.GetFileName(asset.LocalAssetPath));
                        using (MemoryStream sourceStream = new MemoryStream(File.ReadAllBytes(asset.LocalAssetPath)))
                        using (Stream destination = zipEntry.Open())
                        {
                            sourceStream.CopyTo(destination);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
