/*
 * Serializable wrapper that holds a list of asset metadata, so the whole list can be serialized as
 * one object.
 */
using System.Collections.Generic;
using GarreDex.Core.AssetManagment;

namespace GarreDex.Core
{
    [System.Serializable]
    public class AssetList
    {
        public List<AssetMetaData> m_Assets;

        public AssetList() { }
        public AssetList(List<AssetMetaData> assets)
        {
            m_Assets = assets;
        }
    }
}
