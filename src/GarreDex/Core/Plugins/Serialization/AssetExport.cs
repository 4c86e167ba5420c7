/*
 * JSON-serializable records for exported assets, each with a Guid, file name and asset type,
 * gathered in a list that starts empty. ShallowAsset carries the same fields plus an untyped
 * object and has no JSON attributes.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.AssetManagment;
using Newtonsoft.Json;

namespace GarreDex.Core.Plugins.Serialization
{
    [Serializable]
    public class AssetExport
    {
        [JsonProperty]
        public string Guid;

        [JsonProperty]
        public string AssetFilename;

        [JsonProperty]
        public AssetTypes AssetType;
    }

    [Serializable]
    public class AssetExportList
    {
        [JsonProperty]
        public List<AssetExport> Assets = new List<AssetExport>();
    }

    public class ShallowAsset
    {
        public string Guid;
        public string AssetFilename;
        public AssetTypes AssetType;

        public object Object;
    }
}
