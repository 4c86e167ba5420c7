using System.Collections;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core.AssetManagment;

namespace Scripts.Processes
{
    /// <summary>
    /// Loads a built-in asset, shipped in Resources beside the BuiltInAssets list under its id.
    /// </summary>
    public class LoadBuiltInAssetProcess : Process
    {
        private readonly AssetMetaData m_MetaData;

        public object LoadedObject { get; private set; }

        public LoadBuiltInAssetProcess(AssetMetaData metaData) : base("Load Built-In Asset: " + metaData.Name)
        {
            m_MetaData = metaData;
        }

        protected override IEnumerator ProcessFunc()
        {
            LoadedObject = Resources.Load("BuiltInAssets/" + m_MetaData.Id);
            yield return null;
        }
    }
}
