namespace GarreDex.Core.RuntimeScripting
{
    /// <summary>
    /// Interface for handling script asset refresh operations.
    /// </summary>
    public interface IScriptAssetRefresh
    {
        /// <summary>
        /// Adds a new script asset to the system.
        /// </summary>
        /// <param name="assetId">The unique identifier for the asset.</param>
        /// <param name="scriptAssetPath">The file path to the script asset.</param>
        void AddScriptAsset(string assetId, string scriptAssetPath);
    }
}
