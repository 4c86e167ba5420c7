#nullable enable
using System.Collections;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Plugins;
using UnityEngine;

namespace GarreDex.Core
{
    /// <summary>
    /// The SkyboxManager provides methods to change the skybox.
    /// </summary>
    public class SkyboxManager : MonoBehaviour
    {
        public static SkyboxManager? Instance { get; private set; }
        
        [SerializeField] private GameObject? m_ReferenceProviderGO;

        private Asset? m_SkyboxAsset;
        private IReferenceProvider? m_ReferenceProvider;

        private void Awake()
        {
            // Only the first instance becomes Instance; later ones still work but are not
            // reachable through it.
            if (Instance == null)
            {
                Instance = this;
            }

            m_ReferenceProvider = m_ReferenceProviderGO?.GetComponent<IReferenceProvider>();
        }

        private void OnDestroy()
        {
            // Cleared only when this object is the registered one, so destroying a second instance
            // leaves the first in place.
            if (Instance == this)
                Instance = null;
        }

        public void ChangeSkybox(Asset asset)
        {
            ChangeSkybox(asset, true);
        }
        
        /// <summary>
        /// Changes the Skybox of the current scene, and sets the SkyboxAssetId within the LocationData of the current location.
        /// When an asset is already set, it stops listening to refreshes of the previous skybox.
        /// </summary>
        /// <param name="asset">The asset to set as the new skybox</param>
        /// <param name="saveAssetId">Override boolean to prevent saving the assetId</param>
        public void ChangeSkybox(Asset asset, bool saveAssetId)
        {
            // Non-material assets are ignored and the current skybox stays.
            if (asset is null || asset.MetaData.AssetType != AssetTypes.Material)
                return;
            
            if (m_SkyboxAsset is not null)
            {
                m_SkyboxAsset.OnAssetRefresh -= ChangeSkybox;
            }
            m_SkyboxAsset = asset;
            
            // The handler is removed before it is added, so repeated calls for the same asset
            // never subscribe twice.
            asset.OnAssetRefresh -= ChangeSkybox;
            asset.OnAssetRefresh += ChangeSkybox;
            // A refresh of the asset calls the one-argument overload, which saves the id again.
            StartCoroutine(SetSkybox(asset, saveAssetId));
        }

        private IEnumerator SetSkybox(Asset skybox, bool saveAssetId)
        {
            skybox.Load();
            // Waits without a time limit; if the asset never loads, the coroutine never ends.
            yield return new WaitUntil(() => skybox.IsLoaded);
            if (!ReferenceEquals(skybox, m_SkyboxAsset))
                yield break;
            Material? skyboxMat = skybox.GetObject() as Material;
            
            // If the loaded object isn't a Material, nothing changes and the id is not saved.
            if (skyboxMat != null)
            {
                RenderSettings.skybox = skyboxMat;
                DynamicGI.UpdateEnvironment();
                
                if (saveAssetId)
                {
                    ((Location)m_ReferenceProvider!.LoadedLocation).LocationData.SkyboxAssetId = skybox.MetaData.Id.ToString();
                }
            }
        }
    }
}
