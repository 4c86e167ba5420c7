/*
 * Contract for an asset library held in a folder: products are added, searched by type and term,
 * checked by Guid, and refreshed.
 */
using System.Collections.Generic;
using GarreDex.Core.AssetManagment;

namespace GarreDex.AssetLibrary {
    public interface ILibraryManager {
        void AddLibraryProduct(AssetLibraryProduct product);
        List<AssetLibraryProduct> Search(List<AssetTypes> assetTypes, string searchTerm);
        string LibraryFolderPath { get; }
        void Refresh();
        bool IsInLibrary(System.Guid id);
    }
}
