/*
 * Describes one asset library entry: its identity, type, text and thumbnails, server and local
 * file metadata, and a factory that turns a string into a download Process.
 */
using System;
using System.Collections.Generic;
using CaldaLia.Processes;
using GarreDex.Core.AssetManagment;

namespace GarreDex.AssetLibrary
{
    public class AssetLibraryProduct
    {
        public Guid Id;

        /// <summary>
        /// Unique identifier for the origin folder of the asset, the ServerPath name.
        /// </summary>
        public string Origin;

        public AssetTypes AssetType;
        public string Name;
        public string Description;
        public List<Thumbnail> Thumbnails;

        public Func<string, Process> CreateDownloadProductProcess;

        public string WbbFilePath;
        public string WbmFilePath;
        public string ProviderFolderName;

        public DateTime ServerTime;
        public long ServerSize;

        public DateTime FileTime;
        public long FileSize;

        /// <summary>
        /// Downloaded state depends only on WbbFilePath. Null or empty means not downloaded,
        /// whatever WbmFilePath or the file size and time fields hold.
        /// </summary>
        public bool IsDownloaded => !string.IsNullOrEmpty(WbbFilePath);
    }
}
