using System.Collections;
using UnityEngine;
using GarreDex.Core.AssetManagment;

namespace Scripts.Processes
{
    /// <summary>
    /// Loads a built-in asset, shipped in Resources beside the BuiltInAssets list under its id. The
    /// viewer runs it for the archive's built-in assets, and the built-in assets provider gives it
    /// to each asset it adds.
    /// </summary>
    public class LoadBuiltInAssetProcess : LoadAssetProcessBase
    {
        private readonly AssetMetaData m_MetaData;

        public LoadBuiltInAssetProcess(AssetMetaData metaData) : base(metaData)
        {
            m_MetaData = metaData;
        }

        protected override IEnumerator ProcessFunc()
        {
            m_LoadedObject = Resources.Load("BuiltInAssets/" + m_MetaData.Id);
            yield return null;
        }
    }
}
