using System.Collections.Generic;
using CaldaLia.Processes;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// A base class for processes of loading an Asset. When completed, loaded instance of the asset can be accessed through <see cref="LoadedObject"/> 
    /// </summary>
    public class LoadAssetProcessBase : Process
    {
        protected Asset m_Asset;

        protected object m_LoadedObject;
        public object LoadedObject => m_LoadedObject;
        protected List<string> m_DependantAssets;
        public List<string> DependantAssets => m_DependantAssets;
        /// <summary>
        /// The metadata only names the process; the asset itself must be supplied with SetAsset
        /// before starting.
        /// </summary>
        public LoadAssetProcessBase(AssetMetaData metaData) : base($"Load asset: {metaData?.Name}")
        {
        }

        public void SetAsset(Asset asset)
        {
            m_Asset = asset;
        }
    }
}
