/*
 * Static helpers that build file paths for asset archives, write and read those archives as zip
 * files, and track temporary files for later deletion. Archive paths take the form
 * AssetPath/folderName/<id>.wbb, and the writers refuse any target path that does not end in that
 * ending. Readers return the bytes of one named entry, and EncodeString and DecodeString convert
 * text entries through UTF-8. Temporary paths gather in one static list shared by all callers
 * until ClearTempFiles deletes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using GarreDex.Core.Plugins;
using GarreDex.Core.Settings;
using UnityEngine;

namespace GarreDex.Core.AssetManagment
{
    public static class AssetFileHelper
    {

        /// <summary>
        /// The writers compare this with EndsWith and no leading dot, so a path ending in xwbb also
        /// passes their checks.
        /// </summary>
        public const string FILE_ENDING = "wbb";

        private static List<string> tempFiles = new List<string>();

        public static string GenerateAssetFilePath(IProject project,
                                             string folderName,
                                             AssetMetaData     metaData)
        { 
            return Path.Combine(project.AssetPath, folderName, metaData.Id.ToString() + "."+FILE_ENDING);
        }
        
        public static string GenerateAssetFilePath(string targetFolderPath, Guid id)
        {
            return Path.Combine(targetFolderPath, id.ToString() + "." + FILE_ENDING);
        }

        /// <summary>
        /// Unlike the file variants, this yields a folder named by the id with no wbb ending, e.g.
        /// AssetPath/folderName/&lt;guid&gt;.
        /// </summary>
        public static string GenerateAssetFolderPath(IProject project, string folderName, Guid id)
        {
            return Path.Combine(project.AssetPath, folderName, id.ToString());
        }
        
        /// <summary>
        /// Uses the id text unchanged, so it must match the format of Guid.ToString for the result
        /// to equal the paths from the Guid overloads.
        /// </summary>
        public static string GenerateAssetFilePathFromId(IProject project, string folderName, string id)
        {
            return Path.Combine(project.AssetPath, folderName,  id + "."+FILE_ENDING);
        }

        /// <summary>
        /// Writes a new archive holding one entry copied from filePath, named after its file name
        /// unless name is given. It returns with nothing written if the source file is missing or
        /// path lacks the wbb ending. ZipArchiveMode.Create throws an IOException if path already
        /// exists.
        /// </summary>
        public static void Create(string path, string filePath, string name = null)
        {
            if (!File.Exists(filePath) || !path.EndsWith(FILE_ENDING))
                return;

            if(string.IsNullOrEmpty(name))
                name = Path.GetFileName(filePath);

            using (ZipArchive zipArchive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                zipArchive.CreateEntryFromFile(filePath, name);
            }
        }

        /// <summary>
        /// The archive file is created before any check, and the checks run inside the loop. The
        /// first missing file or a wrong path ending ends the method, keeping the entries written
        /// so far. So a wrong ending, or an empty array, still leaves an empty archive on disk.
        /// </summary>
        public static void Create(string path, string[] filePaths)
        {
            using (ZipArchive zipArchive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var filePath in filePaths)
                {
                    if (!File.Exists(filePath) || !path.EndsWith(FILE_ENDING))
                        return;
                   
                    zipArchive.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
                }
            }
        }

        /// <summary>
        /// Writes data as the only entry of a new archive, under name; GetDataFromZipFile and
        /// GetDataFromZipStream read it back by that name.
        /// </summary>
        public static void CreateWithBinary(string path, byte[] data, string name)
        {
            if (!path.EndsWith(FILE_ENDING))
                return;

            using (ZipArchive zipArchive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                
                ZipArchiveEntry entry = zipArchive.CreateEntry(name);
                using (var originalFileStream = new MemoryStream(data))
                using (var entryStream = entry.Open())
                    originalFileStream.CopyTo(entryStream);

            }
        }

        /// <summary>
        /// Returns the full bytes of the entry whose name matches entryName exactly, or null with a
        /// warning if the archive has no such entry. A missing archive file makes ZipFile.OpenRead
        /// throw instead of returning null.
        /// </summary>
        public static byte[] GetDataFromZipFile(string path, string entryName)
        {
            using (ZipArchive zipArchive = ZipFile.OpenRead(path))
            {
                ZipArchiveEntry entry        = zipArchive.GetEntry(entryName);
                if (entry != null)
                {
                    using (Stream entryStream = entry.Open())
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            entryStream.CopyTo(memoryStream);
                            var entryBytes = memoryStream.ToArray();
                            return entryBytes;
                        }
                    }
                }
                else
                {
                    Debug.LogWarning($"Entry '{entryName}' not found in the zip archive.");
                }
            }
            
            return null;
        }
        
        public static byte[] GetDataFromZipStream(Stream zipStream, string entryName)
        {
            // Disposing this archive also disposes zipStream, because the constructor is called
            // without leaveOpen, so the caller cannot reuse the stream afterwards.
            using (ZipArchive zipArchive = new ZipArchive(zipStream, ZipArchiveMode.Read))
            {
                ZipArchiveEntry entry = zipArchive.GetEntry(entryName);
                if (entry != null)
                {
                    using (Stream entryStream = entry.Open())
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            entryStream.CopyTo(memoryStream);
                            var entryBytes = memoryStream.ToArray();
                            return entryBytes;
                        }
                    }
                }
                else
                {
                    Debug.LogWarning($"Entry '{entryName}' not found in the zip archive.");
                }
            }

            return null;
        }

        public static byte[] EncodeString(string str)
        {
            return System.Text.Encoding.UTF8.GetBytes(str);
        }

        public static string DecodeString(byte[] data)
        {
            return System.Text.Encoding.UTF8.GetString(data);
        }


        public static void RegisterTempFilePath(string filePath)
        {
            tempFiles.Add(filePath);
        }

        /// <summary>
        /// Deletes every registered path that still exists and warns for each one that does not,
        /// then empties the list. A path registered twice is deleted once and warned once. An
        /// exception from File.Delete stops the loop before the list is cleared.
        /// </summary>
        public static void ClearTempFiles()
        {
            foreach (var filePath in tempFiles)
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                else
                {
                    Debug.LogWarning("File with filePath = " + filePath + " couldn't be deleted, because it didn't exist ");
                }
            }
            tempFiles.Clear();
        }
        
        /// <summary>
        /// Searches AssetPath and all its subfolders for &lt;guid&gt;.wbb and returns the first
        /// match, or null when none is found, so the caller need not know the folder name.
        /// </summary>
        public static string GetWBBFilePath(IProject project, Guid assetGuid)
        {
            return Directory.GetFiles(project.AssetPath, assetGuid.ToString() + ".wbb", SearchOption.AllDirectories).FirstOrDefault();
        }
    }
}
