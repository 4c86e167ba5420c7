namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// A <see cref="Process"/> for loading an asset from a file path
    /// </summary>
    public class LoadAssetFromDriveProcess : LoadAssetProcessBase
    {
        public LoadAssetFromDriveProcess(AssetMetaData metaData) : base(metaData)
        {
        }

        /// <summary>
        /// A typed null constant for callers that want to pass no load process explicitly.
        /// </summary>
        public const LoadAssetFromDriveProcess DEFAULT_LOAD_PROCESS = null;
    }
}
