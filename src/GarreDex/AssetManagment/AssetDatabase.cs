/*
 * Indexes a project's assets by id in memory. The constructor fills the index once by scanning the
 * asset folder for meta files; after that it changes only through AddAsset and RemoveAsset. Every
 * asset found on disk shares one LocalAssetsProvider and gets a LoadLocalAssetProcess for loading
 * it later. Each change raises a dirty flag that callers read and reset through IsDirty and
 * SetIsDirty. Lookups run by guid, by guid string, or as a filtered query over all entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarreDex.Core;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Plugins;

namespace GarreDex.AssetManagment
{
    /// <summary>
    /// The project's assets: every .wbm meta file under the project's asset folder, with the .wbb
    /// package beside it, or for scripts the folder of the same name.
    /// </summary>
    public class AssetDatabase : IAssetDatabase
    {
        /// <summary>
        /// Keyed by MetaData.Id, so adding a second asset with the same id replaces the first one
        /// instead of keeping both.
        /// </summary>
        private readonly Dictionary<Guid, Asset> m_Assets = new Dictionary<Guid, Asset>();
        /// <summary>
        /// Set by every add or remove; only SetIsDirty and the end of the constructor clear it.
        /// </summary>
        private bool m_IsDirty;

        public AssetDatabase(IReferenceProvider referenceProvider)
        {
            LocalAssetsProvider provider = new LocalAssetsProvider();
            provider.SetReferenceProvider(referenceProvider);
            string assetPath = referenceProvider.Project.AssetPath;
            // A project without an asset folder leaves the database empty and not dirty.
            if (!Directory.Exists(assetPath))
            {
                return;
            }
            // Searches all subfolders. GetFiles returns files in no fixed order, so when two meta
            // files share an id, whichever is read last is kept.
            foreach (string metaFilePath in Directory.GetFiles(assetPath, "*." + AssetMetaFileHelper.META_FILE_ENDING, SearchOption.AllDirectories))
            {
                AssetMetaData metaData = AssetMetaFileHelper.Load(metaFilePath);
                // Meta files that load as null are skipped instead of being added.
                if (metaData == null)
                {
                    continue;
                }
                // For Tree.wbm this first tries Tree.wbb beside it; if that file is missing, the
                // extension is dropped to give Tree, the folder used for scripts.
                string localAssetPath = Path.ChangeExtension(metaFilePath, AssetFileHelper.FILE_ENDING);
                if (!File.Exists(localAssetPath))
                {
                    localAssetPath = Path.ChangeExtension(metaFilePath, null);
                }
                AddAsset(new Asset(provider, metaData, localAssetPath, null, null, null, new LoadLocalAssetProcess(metaData, referenceProvider)));
            }
            // AddAsset set the flag during the scan, but reading from disk is not a change, so the
            // flag is cleared here.
            m_IsDirty = false;
        }

        public void AddAsset(Asset asset)
        {
            m_Assets[asset.MetaData.Id] = asset;
            m_IsDirty = true;
        }

        public void RemoveAsset(Asset asset)
        {
            m_Assets.Remove(asset.MetaData.Id);
            m_IsDirty = true;
        }

        public Asset Search(Guid id)
        {
            // An unknown id gives null instead of throwing.
            m_Assets.TryGetValue(id, out Asset asset);
            return asset;
        }

        public Asset Search(string guidString)
        {
            // A string that does not parse as a guid gives null, just as an unknown id does.
            return Guid.TryParse(guidString, out Guid id) ? Search(id) : null;
        }

        /// <summary>
        /// An empty type list matches every type; the term is matched, ignoring case, in the name
        /// or the tags as the options say.
        /// </summary>
        public List<Asset> Search(List<AssetTypes> types, string searchTerm, List<IAssetsProvider> providers = null, IAssetDatabase.SearchOptions options = IAssetDatabase.SearchOptions.Name)
        {
            // An asset must pass all three filters. A null or empty type list, null providers, or
            // an empty term each let every asset through. A name matches as a substring ignoring
            // case, and a null name counts as empty. Tags are tested with the Tags collection's
            // Contains.
            return m_Assets.Values.Where(asset =>
                (types == null || types.Count == 0 || types.Contains(asset.MetaData.AssetType)) &&
                (providers == null || providers.Contains(asset.Provider)) &&
                (string.IsNullOrEmpty(searchTerm) ||
                 (options.HasFlag(IAssetDatabase.SearchOptions.Name) && (asset.MetaData.Name ?? "").Contains(searchTerm, StringComparison.OrdinalIgnoreCase)) ||
                 (options.HasFlag(IAssetDatabase.SearchOptions.Tag) && asset.MetaData.Tags.Contains(searchTerm))))
                .ToList();
        }

        public bool IsDirty()
        {
            return m_IsDirty;
        }

        public void SetIsDirty(bool value)
        {
            m_IsDirty = value;
        }
    }

    /// <summary>
    /// The provider of the assets stored in the project itself.
    /// </summary>
    public class LocalAssetsProvider : PluginBase, IAssetsProvider
    {
        public string AssetsFolderName => "Local";

        public void Refresh()
        {
        }
    }
}
