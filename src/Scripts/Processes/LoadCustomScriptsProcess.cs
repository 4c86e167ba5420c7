/*
 * Finds every Script-type asset in the asset export list and pulls that asset's nested zip out of
 * the asset archive. It collects the .cs files inside that zip as in-memory streams and hands them
 * to a LoadAssetFromMemoryStreamProcess, waiting for each to finish before the next asset. The
 * export list comes from a preceding LoadAssetExportListProcess when one is given; otherwise it is
 * read from the path passed in. A static helper loads the top-level files of a folder into memory
 * streams keyed by file name.
 */
using Newtonsoft.Json;
using Scripts.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.Serialization;

namespace Scripts.Processes
{
    public class LoadCustomScriptsProcess : Process
    {
        IReferenceProvider m_ReferenceProvider;
        LoadAssetExportListProcess m_LoadAssetExportListProcess;
        string m_AssetExportListPath;
        string m_AssetArchivePath;

        // We need the LoadAssetExportListProcess for the properties data
        public LoadCustomScriptsProcess(LoadAssetExportListProcess assetExportListProcess,
            IReferenceProvider referenceProvider,
            string assetExportListPath = "",
            string assetArchivePath = "") : base("Load Location Data")
        {
            m_ReferenceProvider = referenceProvider;
            m_LoadAssetExportListProcess = assetExportListProcess;
            m_AssetExportListPath = assetExportListPath;
            m_AssetArchivePath = assetArchivePath;
        }

        protected override IEnumerator ProcessFunc()
        {
            // Without the export list process (the load with assets runs before it) the list is read from disk
            var assetExportList = m_LoadAssetExportListProcess != null ? m_LoadAssetExportListProcess.AssetExportList :
                JsonConvert.DeserializeObject<AssetExportList>(File.ReadAllText(m_AssetExportListPath), JsonSerializationHelper.CreateJsonSerializerSettingsWithDataComponents(m_ReferenceProvider));
            // When no export list process was given, m_AssetExportListPath must name a readable
            // file, because this branch has no missing-file fallback. Assets are handled one after
            // another in list order.
            foreach (var asset in assetExportList.Assets)
            {
                if (asset.AssetType == AssetTypes.Script)
                {
                    Dictionary<string, MemoryStream> archiveContents = new Dictionary<string, MemoryStream>();
                    // The outer asset archive is reopened for each script asset and is closed
                    // before that asset's load process starts.
                    using (ZipArchive archive = ZipFile.OpenRead(m_AssetArchivePath))
                    {
                        // There will only be a single archive for this case
                        ZipArchiveEntry fileEntry = archive.GetEntry(asset.AssetFilename);
                        // If the archive has no entry named after the asset, archiveContents stays
                        // empty, but the load process below is still created and started with it.
                        if (fileEntry != null)
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                using (Stream stream = fileEntry.Open())
                                {
                                    stream.CopyTo(ms);
                                }
                                // Rewound to the start after CopyTo leaves it at the end, so the
                                // nested zip is read from its first byte.
                                ms.Position = 0;

                                // If it is a .zip file, open the archive like below
                                using (ZipArchive csArchive = new ZipArchive(ms, ZipArchiveMode.Read, leaveOpen: false))
                                {
                                    foreach (var csFileEntry in csArchive.Entries)
                                    {
                                        // Only entries whose full name ends in .cs with that exact
                                        // casing are kept. The full name includes any folder
                                        // inside the nested zip, and a repeated name would make
                                        // Dictionary.Add throw.
                                        if (csFileEntry.FullName.EndsWith(".cs"))
                                        {
                                            // Not disposed here, because each stream outlives the
                                            // nested archive and is handed on in archiveContents.
                                            MemoryStream newMs = new MemoryStream();
                                            using (Stream stream = csFileEntry.Open())
                                            {
                                                stream.CopyTo(newMs);
                                            }

                                            newMs.Position = 0; // Reset position before passing it along
                                            archiveContents.Add(csFileEntry.FullName, newMs);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    var loadAssetFromMemoryStreamProcess = new LoadAssetFromMemoryStreamProcess(asset.Guid, archiveContents, asset.AssetType, m_ReferenceProvider, asset.AssetFilename);
                    loadAssetFromMemoryStreamProcess.Start();

                    // Wait until the process is finished
                    yield return new WaitUntil(() =>
                    {
                        // Polled once per frame by WaitUntil, so the next script asset is not
                        // unpacked until this one has finished loading.
                        return loadAssetFromMemoryStreamProcess.IsFinished();
                    });
                }
            }

            ChangeProgress(1f);
            yield return null;
        }


        /// <summary>
        /// Extracts objects from the client files
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public static Dictionary<string, MemoryStream> GetFilesAsMemoryStreams(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                throw new DirectoryNotFoundException($"The folder path '{folderPath}' does not exist.");
            }

            var memoryStreams = new Dictionary<string, MemoryStream>();

            // Only files directly in folderPath are read, not those in subfolders. Each file is
            // loaded whole into memory.
            foreach (var filePath in Directory.GetFiles(folderPath))
            {
                byte[] fileBytes = File.ReadAllBytes(filePath);
                var memoryStream = new MemoryStream(fileBytes);
                string fileName = Path.GetFileName(filePath);

                // Keyed by the bare file name, so a path like scripts/Player.cs becomes Player.cs.
                memoryStreams[fileName] = memoryStream;
            }

            return memoryStreams;
        }
    }
}
