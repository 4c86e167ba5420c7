/*
 * Builds the list of assets a saved location needs and writes it as indented JSON to a file.
 * ProcessFunc runs three steps and yields after each. First it gathers asset id strings from the
 * data components of every GameObject in the scene named LocationScene, plus the location's skybox
 * and ambient audio. Then it turns those ids into AssetExport records by looking each one up in
 * the asset database, and finally it serializes the result. The id set removes duplicates, so an
 * asset referenced by many objects, or shared as a container, is exported once.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

using CaldaLia.Processes;

using GarreDex.Core;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.Serialization;

using Newtonsoft.Json;

using Scripts.Serialization;

using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Save asset export list.
/// </summary>
public class SaveAssetExportListProcess : Process
{
    private readonly string m_AssetExportListFilePath;
    private readonly LocationData m_LocationData;
    /// <summary>
    /// The asset walk reads only the scene loaded under exactly this name.
    /// </summary>
    private const string LOCATION_SCENE_NAME = "LocationScene";

    private IReferenceProvider m_ReferenceProvider;

    public SaveAssetExportListProcess(IReferenceProvider referenceProvider, string assetExportListFilePath, LocationData locationData) 
        : base("Save Asset Export List to: " + assetExportListFilePath)
    {
        m_ReferenceProvider = referenceProvider;
        m_AssetExportListFilePath = assetExportListFilePath;
        m_LocationData = locationData;
    }

    /// <summary>
    /// Each yield hands control back to whatever drives the enumerator, so id gathering, list
    /// building and writing happen in separate resumptions.
    /// </summary>
    protected override System.Collections.IEnumerator ProcessFunc()
    {
        var assetIds = GenerateAssetIdHashSet();
        yield return null;

        var assetExportList = GenerateAssetExportList(assetIds);
        yield return null;

        var jsonSerializerSettings = JsonSerializationHelper.CreateJsonSerializerSettings();
        WriteObjectAsJsonIntoFile(m_AssetExportListFilePath, assetExportList, jsonSerializerSettings);
        yield return null;
    }

    /// <summary>
    /// For each referenced asset it adds the dependant assets and their containers, then the asset
    /// itself and its container; dependants of dependants are not followed. Example: asset A held
    /// in container C, with dependant D held in container E, contributes D, E, A and C. An id whose
    /// lookup fails is logged and skipped entirely, while dependant, skybox and audio ids are added
    /// even when their lookup fails.
    /// </summary>
    private HashSet<string> GenerateAssetIdHashSet()
    {
        var assetIds = new HashSet<string>();
        
        Scene locationScene = SceneManager.GetSceneByName(LOCATION_SCENE_NAME);
        var rootGameObjects = locationScene.GetRootGameObjects();
        var gameObjects = new List<GameObject>();
        // Flattening the hierarchy first lets the next loop visit nested children as well as root
        // objects.
        foreach(var go in rootGameObjects)
        {
            AddGameObjectsRecursively(go, gameObjects);
        }

        foreach (var go in gameObjects)
        {
            var dataComponents = go.GetComponents<DataComponentBase>().ToList();
            foreach (var dataComponent in dataComponents)
            {
                var assetIdList = dataComponent.GetData().GetAssetReferences();
                // A component with no asset references contributes nothing.
                if(assetIdList == null)
                {
                    continue;
                }

                foreach(string assetId in assetIdList)
                {
                    var asset = m_ReferenceProvider.AssetDatabase.Search(assetId);
                    if(asset == null)
                    {
                        Debug.LogError("Asset is null");
                        continue;
                    }

                    //Dependant assets
                    if(asset.DependantAssets != null)
                    {
                        foreach(var dependantAssetGuid in asset.DependantAssets)
                        {
                            // Added before its lookup, so an unresolved dependant still reaches
                            // the export list, where GenerateAssetExportList logs it.
                            assetIds.Add(dependantAssetGuid);

                            var dependantAsset = m_ReferenceProvider.AssetDatabase.Search(dependantAssetGuid);
                            if (dependantAsset != null)
                            {
                                string dependantContainerAssetId = dependantAsset.MetaData.ContainerId;
                                if (!string.IsNullOrEmpty(dependantContainerAssetId)) 
                                {
                                    assetIds.Add(dependantContainerAssetId);
                                }
                            }
                        }
                    }

                    //Asset itself
                    assetIds.Add(assetId);

                    //Asset's container
                    string containerAssetId = asset.MetaData.ContainerId;
                    if(!string.IsNullOrEmpty(containerAssetId)) 
                    {
                        assetIds.Add(containerAssetId);
                    }
                }
            }
        }

        //Skybox asset
        if (!string.IsNullOrEmpty(m_LocationData.SkyboxAssetId))
        {
            // The skybox id is added before its lookup, and only its container, not its
            // dependants, is followed.
            assetIds.Add(m_LocationData.SkyboxAssetId);

            var asset = m_ReferenceProvider.AssetDatabase.Search(m_LocationData.SkyboxAssetId);
            if(asset != null)
            {
                //Asset's container
                string containerAssetId = asset.MetaData.ContainerId;
                if (!string.IsNullOrEmpty(containerAssetId))
                {
                    assetIds.Add(containerAssetId);
                }
            }
        }

        //Ambient audio asset
        if (!string.IsNullOrEmpty(m_LocationData.AmbientAudioData.AssetGuidString) && m_LocationData.AmbientAudioData.AssetGuidString != "00000000-0000-0000-0000-000000000000")
        {
            assetIds.Add(m_LocationData.AmbientAudioData.AssetGuidString);

            var asset = m_ReferenceProvider.AssetDatabase.Search(m_LocationData.AmbientAudioData.AssetGuidString);
            if (asset != null)
            {
                //Asset's container
                string containerAssetId = asset.MetaData.ContainerId;
                if (!string.IsNullOrEmpty(containerAssetId))
                {
                    assetIds.Add(containerAssetId);
                }
            }
        }

        return assetIds;
    }

    /// <summary>
    /// Ids that no longer resolve are logged and dropped here, so the export list can be shorter
    /// than the id set.
    /// </summary>
    private AssetExportList GenerateAssetExportList(HashSet<string> assetIds)
    {
        AssetExportList assetExportList = new AssetExportList();
        var assetList = new List<Asset>();
        foreach (var assetId in assetIds)
        {
            // Every id, including container ids, must parse as a GUID; a malformed one makes
            // Guid.Parse throw.
            var asset = m_ReferenceProvider.AssetDatabase.Search(System.Guid.Parse(assetId));
            if(asset != null)
            {
                assetList.Add(asset);
            }
            else
            {
                Debug.LogError("Tried to add asset with guid \"" + assetId + "\" to asset export list");
            }
        }

        foreach (var asset in assetList)
        {
            // Only assets with no container get a file name, taken from the last part of their
            // local path; assets stored inside a container are exported with a null file name, and
            // their container is listed separately because the id set holds it.
            AssetExport assetExport = new AssetExport
            {
                AssetType = asset.MetaData.AssetType,
                AssetFilename = string.IsNullOrEmpty(asset.MetaData.ContainerId) ? Path.GetFileName(asset.LocalAssetPath) : null,
                Guid = asset.MetaData.Id.ToString(),
            };

            assetExportList.Assets.Add(assetExport);
        }
        
        return assetExportList;
    }

    /// <summary>
    /// Any existing file at the path is deleted with a warning before the indented JSON is written,
    /// so each run replaces the previous list rather than adding to it.
    /// </summary>
    private void WriteObjectAsJsonIntoFile(string path, object obj, JsonSerializerSettings jsonSerializerSettings)
    {
        if (File.Exists(path))
        {
            Debug.LogWarning("Location Serialization: file already exists and will be overwritten at path: " + path);
            File.Delete(path);
        }

        var objJson = JsonConvert.SerializeObject(obj, Formatting.Indented, jsonSerializerSettings);

        File.WriteAllText(path, objJson);
    }

    private void AddAssetsToLocationFile(AssetExportList assetExportList, ZipArchive zipArchive)
    {
        foreach (var assetExport in assetExportList.Assets)
        {
            //Builtin assets don't have a path
            var asset = m_ReferenceProvider.AssetDatabase.Search(System.Guid.Parse(assetExport.Guid));
            if (asset == null || 
                string.IsNullOrEmpty(asset.LocalAssetPath) || 
                ((PluginBase)asset.Provider).Name() == "DaltavioGarreDexPlugins.AssetManagment.BuiltInAssetsProvider")
            {
                continue;
            }

            var fileEntry = zipArchive.CreateEntry(Path.GetFileName(asset.LocalAssetPath));

            using (var stream = new MemoryStream(File.ReadAllBytes(asset.LocalAssetPath)))
            using (var entryStream = fileEntry.Open())
            {
                stream.CopyTo(entryStream);
            }
        }
    }

    /// <summary>
    /// Adds the object before its children, which gives a depth-first, parent-first order; children
    /// are reached through the Transform hierarchy.
    /// </summary>
    private void AddGameObjectsRecursively(GameObject go, List<GameObject> gameObjects)
    {
        gameObjects.Add(go);
        foreach (Transform child in go.transform)
        {
            AddGameObjectsRecursively(child.gameObject, gameObjects);
        }
    }
}
