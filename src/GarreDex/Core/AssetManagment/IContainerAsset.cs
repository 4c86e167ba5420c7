namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// A loaded container holding several assets, each addressed by its object GUID.
    /// </summary>
    public interface IContainerAsset
    {
        /// <summary>
        /// Returns the internal asset from the GUID
        /// </summary>
        object GetAsset(string objectGuid);

        /// <summary>
        /// Cleanup internal loading assets
        /// </summary>
        void Cleanup();

        /// <summary>
        /// Lists the GUIDs that GetAsset accepts.
        /// </summary>
        string[] GetAllObjectGuids();
    }
}
