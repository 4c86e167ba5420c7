/*
 * Lists where assets come from: built-in, local, remote or AI-generated. Declares the importer
 * contract, which imports into a project or a folder, maps asset types to file endings, and builds
 * a GLB model from in-memory bytes.
 */
using Newtonsoft.Json;
using UnityEngine;
using GarreDex.Core.AssetManagment.Processes;
using GarreDex.Core.Localization;
using IPluginManager = GarreDex.Core.Plugins.IPluginManager;

namespace GarreDex.Core.AssetManagment {
    [System.Serializable]
    public enum AssetSourceTypes {BuiltIn, Local, Remote, AiGenerated};
    
    public interface IAssetImportManager {
        void ImportAssets(AssetImportData importData, IProject project = null);
        void ImportAssets(AssetImportData importData, string targetFolder);
        string[] GetAllFileEndingsForAssetTypes(AssetTypes[] assetTypes);
        void CreateGlbFromMemory(byte[] glbData, byte[] thumbnailData, string modelName, string description, 
            string creatorName = null, string creatorUrl = null);
    }
    
}
