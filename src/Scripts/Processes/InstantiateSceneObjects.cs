/*
 * Rebuilds a location's scene from data produced by earlier load processes. It finalizes the
 * location load, applies skybox, sun, ambient audio and start point settings, then creates one
 * inactive GameObject per exported entity, and afterwards activates them and attaches their data
 * components. Objects come either from assets loaded from an archive (shallow mode) or from the
 * reference provider's asset database, where missing assets are loaded and awaited first. Once all
 * entities exist, each registered object rebuilds its parent link. In shallow mode, bundle cleanup
 * is then tied to the scene unload event and the archive's hidden parent is destroyed.
 */
using System.Threading.Tasks;
using CaldaLia.Processes;
using CaldaLia.HopperCore;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GarreDex.Core;
using GarreDex.Core.Plugins.Serialization;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Plugins;
using GarreDex.Core.Components;
using GarreDex.Core.Components.Generated;

using static GarreDex.Core.Components.VisualObjectData;
using static GarreDex.Core.Components.DataComponentBase;
using static GarreDex.Core.AssetManagment.Model3DHelper;

using ExportEntity = GarreDex.Core.ExportEntity;

namespace Scripts.Processes
{
    public class InstantiateSceneObjects : Process
    {
        /// <summary>
        /// ProcessFunc reads the results of these earlier processes (location data, export
        /// entities, loaded assets), so they must have completed before this one runs.
        /// </summary>
        private LoadLocationProcess m_LoadLocationProcess = null;
        private LoadLocationFileProcess m_LoadLocationFileProcess = null;
        private LoadLocationDataProcess m_LoadLocationDataProcess = null;
        private LoadAssetArchiveProcess m_LoadAssetArchiveProcess = null;
        private IReferenceProvider m_ReferenceProvider = null;
        /// <summary>
        /// Chooses the asset source for the whole run: true reads from the archive's LoadedAssets,
        /// false searches the reference provider's asset database.
        /// </summary>
        private bool m_UseShallowAssets;
        private string m_LogicFilePath;

        public InstantiateSceneObjects(GarreDex.Core.Plugins.IReferenceProvider referenceProvider, 
            string logicFilePath,
            LoadLocationProcess loadLocationProcess,
            LoadLocationFileProcess loadLocationFileProcess,
            LoadLocationDataProcess loadLocationDataProcess,
            LoadAssetArchiveProcess loadAssetArchiveProcess,
            bool useShallowAssets)
            : base("Load Logic File")
        {
            m_ReferenceProvider = referenceProvider;
            m_LogicFilePath = logicFilePath;
            m_LoadLocationProcess = loadLocationProcess;
            m_LoadLocationFileProcess = loadLocationFileProcess;
            m_LoadLocationDataProcess = loadLocationDataProcess;
            m_UseShallowAssets = useShallowAssets;
            m_LoadAssetArchiveProcess = loadAssetArchiveProcess;
        }

        protected override IEnumerator ProcessFunc()
        {
            // If finalizing fails, the status becomes ERROR and the coroutine ends before the
            // scene is changed.
            if (!m_LoadLocationProcess.FinalizeLocationLoad())
            {
                m_Status = ProcessStatus.ERROR;
                yield break;
            }

            LocationData locationData = m_LoadLocationDataProcess.LocationData;
            List<ExportEntity> exportedEntity = m_LoadLocationFileProcess.ExportEntities;

            // Cleared before any entity is created; the later ReconstructParent pass walks
            // ObjectManager.Instance.Objects.
            ObjectManager.Instance.ClearAllObjects();

            // This static mode is set before any data component is added, so AddDataComponents
            // sees the mode chosen here. In deep mode the shallow asset table is reset to null.
            if (m_UseShallowAssets)
            {
                DataComponentBase.SetLoadShallowAssets(true);
                DataComponentBase.SetShallowAssets(m_LoadAssetArchiveProcess.LoadedAssets);
            }
            else
            {
                DataComponentBase.SetLoadShallowAssets(false);
                DataComponentBase.SetShallowAssets(null);
            }

            if (!string.IsNullOrEmpty(locationData.SkyboxAssetId))
            {
                if (m_UseShallowAssets)
                {
                    if (!string.IsNullOrEmpty(locationData.SkyboxAssetId))
                    {
                        // In shallow mode the skybox material is taken straight from the archive
                        // table by its id.
                        RenderSettings.skybox = m_LoadAssetArchiveProcess.LoadedAssets[locationData.SkyboxAssetId].Object as Material;
                    }
                }
                else
                {
                    // Guid.Parse throws FormatException when the stored id is not a valid GUID;
                    // the same applies to the asset lookups further down.
                    Asset skyboxAsset = m_ReferenceProvider.AssetDatabase.Search(Guid.Parse(locationData.SkyboxAssetId));
                    SkyboxManager.Instance.ChangeSkybox(skyboxAsset, false);
                }
            }

            // The sun and start point are optional, and ?. skips them when no such component is in
            // the scene.
            SunComponent sun = UnityEngine.Object.FindAnyObjectByType<SunComponent>();
            sun?.ApplyLocationSunData(locationData.SunData);

            // The ambient clip is applied only when its asset was loaded from the archive.
            if (!string.IsNullOrEmpty(locationData.AmbientAudioData.AssetGuidString) && m_LoadAssetArchiveProcess != null &&
                m_LoadAssetArchiveProcess.LoadedAssets.ContainsKey(locationData.AmbientAudioData.AssetGuidString))
            {
                AudioClip ambientAudioClip = m_LoadAssetArchiveProcess.LoadedAssets[locationData.AmbientAudioData.AssetGuidString].Object as AudioClip;
                AmbientAudioComponent ambientAudioComponent = UnityEngine.Object.FindAnyObjectByType<AmbientAudioComponent>();
                ambientAudioComponent.ApplyLocationAmbientAudioData(locationData.AmbientAudioData, ambientAudioClip);
            }

            StartPointComponent startPoint = UnityEngine.Object.FindAnyObjectByType<StartPointComponent>();
            startPoint?.SetStartPoint(locationData.StartPointData);
            
            if (m_UseShallowAssets)
            {
                // Each entity's data list is scanned for a VisualObjectData.Data, and the first
                // visual that yields an asset ends the scan. An entity without a visual keeps a
                // null object here and gets an empty GameObject from InitializeGameObject.
                foreach (ExportEntity gameObjectData in exportedEntity)
                {
                    GameObject newGameObject = null;
                    foreach (GarreDex.Core.Components.DataComponentBase.DataBase data in gameObjectData.GetDataComponentDatas())
                    {
                        // This is an exact type match, so subclasses of VisualObjectData.Data are
                        // not treated as visuals.
                        if (data.GetType() == typeof(VisualObjectData.Data))
                        {
                            VisualObjectData.Data visualObjectData = (VisualObjectData.Data)data;

                            ShallowAsset asset = null;
                            try
                            {
                                asset = m_LoadAssetArchiveProcess.LoadedAssets[visualObjectData.m_AssetGuid];
                            }
                            catch (Exception e)
                            {
                                // A missing asset id is logged and the scan moves on to the
                                // entity's next data entry instead of failing the process.
                                Debug.LogError("Couldn't find asset with id: " + visualObjectData.m_AssetGuid + ", " + e);
                                continue;
                            }
                            // An archive asset is either a prefab GameObject, which is
                            // instantiated directly, or a glTF import. Any other type leaves
                            // newGameObject null but still ends the scan.
                            GameObject newLoadedPrefab = asset.Object as GameObject;

                            if (newLoadedPrefab != null)
                            {
                                newGameObject = UnityEngine.Object.Instantiate(newLoadedPrefab);
                                break;
                            }
                            else
                            {
                                GLTFast.GltfImport gltfImport = asset.Object as GLTFast.GltfImport;

                                if (gltfImport != null)
                                {
                                    // All glTF scenes are instantiated under one new root, one at
                                    // a time, and the coroutine waits for each
                                    // InstantiateSceneAsync task before starting the next.
                                    newGameObject = new GameObject();
                                    
                                    for (int sceneIndex = 0; sceneIndex < gltfImport.SceneCount; sceneIndex++)
                                    {
                                        Task loadTask = gltfImport.InstantiateSceneAsync(newGameObject.transform, sceneIndex);
                                        yield return new WaitUntil(() => loadTask.IsCompleted);
                                    }
                                    // Called only after every scene of the import is present under
                                    // the root.
                                    AdjustInstantiatedGltfImport(newGameObject);
                                }
                                
                                break;
                            }
                        }
                    }

                    // Runs for every entity, including those with no visual, so each one has an
                    // inactive GameObject before any component is added.
                    InitializeGameObject(newGameObject, gameObjectData);
                    newGameObject = null;
                }

                // One frame passes between instantiating all entities and adding their components.
                yield return null;
                AddDataComponents(exportedEntity);
            }
            else
            {
                foreach (ExportEntity gameObjectData in exportedEntity)
                {
                    GameObject newGameObject = null;
                    foreach (GarreDex.Core.Components.DataComponentBase.DataBase data in gameObjectData.GetDataComponentDatas())
                    {
                        // In deep mode, every asset referenced by a data entry is loaded first and
                        // the coroutine waits frame by frame until IsLoaded is true. Assets that
                        // cannot be found are logged and skipped.
                        List<string> assetReferences = data.GetAssetReferences();
                        if (assetReferences != null)
                        {
                            foreach (string assetReference in assetReferences)
                            {
                                Asset asset = m_ReferenceProvider.AssetDatabase.Search(Guid.Parse(assetReference));
                                if (asset == null)
                                {
                                    Debug.LogError("Couldn't find asset with id: " + assetReference);
                                    continue;
                                }

                                if (!asset.IsLoaded)
                                {
                                    asset.Load();
                                    yield return new WaitUntil(() => asset.IsLoaded == true);
                                }
                            }
                        }
                        
                        // The visual lookup comes after this entry's references were loaded, so a
                        // referenced visual asset is already loaded when GetObject is called.
                        if (data.GetType() == typeof(VisualObjectData.Data))
                        {
                            VisualObjectData.Data visualObjectData = (VisualObjectData.Data)data;

                            Asset asset = m_ReferenceProvider.AssetDatabase.Search(Guid.Parse(visualObjectData.m_AssetGuid));

                            // The object is chosen as in the shallow branch, but comes from
                            // asset.GetObject(); a null search result moves on to the next data
                            // entry.
                            if (asset != null)
                            {
                                GameObject newLoadedPrefab = asset.GetObject() as GameObject;

                                if (newLoadedPrefab != null)
                                {
                                    newGameObject = UnityEngine.Object.Instantiate(newLoadedPrefab);
                                    break;
                                }
                                else
                                {
                                    GLTFast.GltfImport gltfImport = asset.GetObject() as GLTFast.GltfImport;

                                    if (gltfImport != null)
                                    {
                                        newGameObject = new GameObject();
                                        for (int sceneIndex = 0; sceneIndex < gltfImport.SceneCount; sceneIndex++)
                                        {
                                            Task loadTask = gltfImport.InstantiateSceneAsync(newGameObject.transform, sceneIndex);
                                            yield return new WaitUntil(() => loadTask.IsCompleted);
                                        }
                                        AdjustInstantiatedGltfImport(newGameObject);
                                    }
                                    
                                    break;
                                }
                            }
                        }
                    }

                    InitializeGameObject(newGameObject, gameObjectData);
                    newGameObject = null;
                }

                yield return null;
                AddDataComponents(exportedEntity);
            }
            
            // Parent links are rebuilt only after every entity has its GameObject and components.
            foreach (ObjectIdentifierData component in ObjectManager.Instance.Objects)
            {
                component.ReconstructParent();
            }
            
            if (m_UseShallowAssets)
            {
                UnloadSceneWatcher unloadSceneWatcher = UnityEngine.Object.FindAnyObjectByType<UnloadSceneWatcher>();
                if (unloadSceneWatcher != null)
                {
                    foreach (var kvp in m_LoadAssetArchiveProcess.LoadedAssets)
                    {
                        // Only UnityBundle assets get a cleanup listener. containerAsset is
                        // declared inside the loop, so each lambda captures its own bundle.
                        if (kvp.Value.AssetType == AssetTypes.UnityBundle)
                        {
                            IContainerAsset containerAsset = kvp.Value.Object as IContainerAsset;
                            unloadSceneWatcher.UnloadEvent.AddListener(() =>
                            {
                                containerAsset.Cleanup();
                            });
                        }
                    }
                }

                // Destroyed only in shallow mode, after all instantiation from the archive's
                // assets has finished.
                UnityEngine.Object.Destroy(m_LoadAssetArchiveProcess.HiddenParent);
                
                // Unity's Destroy takes effect at the end of the frame, so a few frames pass
                // before the process finishes.
                yield return null;
                yield return null;
                yield return null;
            }
            
            yield return null;
        }

        /// <summary>
        /// Gives every entity an object: null is replaced by a blank GameObject, which is named
        /// after the entity identifier, stored back on the entity and left inactive until
        /// AddDataComponents activates it.
        /// </summary>
        private void InitializeGameObject(GameObject newGameObject, ExportEntity exportEntity)
        {
            if (newGameObject == null)
            {
                newGameObject = new GameObject();
            }
            newGameObject.name = exportEntity.GetEntityIdentifier();
            exportEntity.SetInstantiatedGameObject(newGameObject);
            newGameObject.SetActive(false);
        }

        /// <summary>
        /// Activates each entity's object first, then adds one component per data entry, choosing
        /// its type with DataToComponentType, passing in the data and calling AfterDeserialization.
        /// Exceptions are logged per entry, so one failing component does not stop the rest.
        /// </summary>
        private void AddDataComponents(List<ExportEntity> exportEntities)
        {
            foreach (ExportEntity exportEntity in exportEntities)
            {
                exportEntity.InstantiatedGameObject.SetActive(true);
                
                foreach (GarreDex.Core.Components.DataComponentBase.DataBase data in exportEntity.GetDataComponentDatas())
                {
                    Type componentType = DataToComponentType(data);
                    try
                    {
                        if (componentType == typeof(GarreDex.Core.Components.Generated.DataComponentBase_ProxyBinding))
                        {
                            Debug.LogError("SUPPORT FOR RUNTIME SCRIPTS NOT IMPLEMENTED YET");
                        }
                        else
                        {
                            GarreDex.Core.Components.DataComponentBase component = exportEntity.InstantiatedGameObject.AddComponent(componentType) as GarreDex.Core.Components.DataComponentBase;
                            component.SetData(data);
                            if (component != null)
                            {
                                component.AfterDeserialization();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"componentType={componentType}, Error: {e}");
                    }
                }
            }
        }

        /// <summary>
        /// Maps a data type to its component type by naming convention, where a nested Data or
        /// SnapData class names its outer component. For example,
        /// GarreDex.Core.Components.VisualObjectData+Data becomes
        /// GarreDex.Core.Components.VisualObjectData. That name is then looked up in each loaded
        /// assembly; the first match wins, and null is returned when none has it.
        /// </summary>
        private Type DataToComponentType(GarreDex.Core.Components.DataComponentBase.DataBase dataBase)
        {
            string dataBaseFullName = dataBase.GetType().FullName.Replace("+Data", "");
            dataBaseFullName = dataBaseFullName.Replace("+SnapData", "");

            System.Reflection.Assembly[] appAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            Type type = null;
            foreach (var assembly in appAssemblies)
            {
                type = assembly.GetType(dataBaseFullName);

                if (type != null)
                {
                    break;
                }
            }
            return type;
        }
    }
}
