using UnityEngine;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// Handles putting assets into the world and keeping the placing slots stored.
    /// </summary>
    public interface IPlacingManager
    {
        /// <summary>
        /// Saves the current placing slots to the database.
        /// </summary>
        void SavePlacingSlots();
        
        /// <summary>
        /// Sets the placing mode to place the given asset and instantly tries so
        /// </summary>
        void TryPlacingAndTryApply(Asset asset, Vector3 position);
    }
}
