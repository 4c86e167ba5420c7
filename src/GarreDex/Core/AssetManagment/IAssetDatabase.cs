/*
 * Contract for an asset store: add or remove assets, find one by Guid or Guid string, or search by
 * types and term across optional providers. The SearchOptions flags can be combined and default to
 * matching by name.
 */
using System;
using System.Collections.Generic;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.AssetManagment
{
    public interface IAssetDatabase
    {
        // Flags
        [Flags]
        public enum SearchOptions: byte {
            Name = 1 << 0,
            OriginCreator = 1 << 1,
            Tag = 1 << 2,
        }

        // Methods
        void AddAsset(Asset asset);
        void RemoveAsset(Asset asset);
        Asset Search(Guid id);
        Asset Search(string guidString);
        List<Asset> Search(List<AssetTypes> types, string searchTerm, List<IAssetsProvider> providers = null, SearchOptions options = SearchOptions.Name);

        bool IsDirty();
        void SetIsDirty(bool value);
    }
    
}
