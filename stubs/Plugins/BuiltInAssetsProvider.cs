// Stand-in for the builder's built-in assets plug-in, which can't be had: not its code. It serves
// the assets that Resources/BuiltInAssets lists, as the viewer reads them, and loads each one's
// object from the file of its id in that folder. They have no local file, so no archive packs them.
using GarreDex.Core;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Plugins;
using Newtonsoft.Json;
using Scripts.Processes;
using UnityEngine;

namespace DaltavioGarreDexPlugins.AssetManagment
{
    public class BuiltInAssetsProvider : PluginBase, IAssetsProvider
    {
        public string AssetsFolderName => "BuiltIn";

        public void Refresh()
        {
            AssetList builtInAssets = JsonConvert.DeserializeObject<AssetList>(Resources.Load<TextAsset>("BuiltInAssets/BuiltInAssets").text);
            foreach (AssetMetaData metaData in builtInAssets.m_Assets)
            {
                ReferenceProvider.AssetDatabase.AddAsset(new Asset(this, metaData, null, loadAssetProcess: new LoadBuiltInAssetProcess(metaData)));
            }
        }
    }
}
