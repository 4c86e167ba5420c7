/*
 * Turns the asset export list from an earlier process into loaded objects in LoadedAssets, which
 * InstantiateSceneObjects reads afterwards. The outer zip is opened once and its entries are read
 * into memory streams before any asset is loaded. Each export entry is matched against the
 * built-in list read from Resources. Matches load through LoadBuiltInAssetProcess; the rest are
 * nested zips that become either a bundle container or an object from
 * LoadAssetFromMemoryStreamProcess. Assets load one after another, and prototype objects end up
 * under HiddenParent, which InstantiateSceneObjects destroys once the scene objects exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;
using UnityEngine;
using Scripts.Serialization;
using GarreDex.AssetManagment.UnityBundle;
using GarreDex.Core;
using GarreDex.Core.AssetManagment;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins.Serialization;
using CaldaLia.Processes;

namespace Scripts.Processes
{
    /// <summary>
    /// Loads every asset listed in the export list. Built-in assets come from Resources; packaged
    /// assets come from nested zips inside the archive. Results go into LoadedAssets keyed by guid.
    /// </summary>
    public class LoadAssetArchiveProcess : Process
    {
        private readonly string m_AssetArchivePath;
        /// <summary>
        /// Passed only to LoadAssetFromMemoryStreamProcess, so it matters only for packaged assets
        /// that are not Unity bundles.
        /// </summary>
        private readonly string m_VideoExtractionDirectory;
        /// <summary>
        /// Its AssetExportList is read at the start of ProcessFunc with no wait, so that process
        /// must already be finished.
        /// </summary>
        private LoadAssetExportListProcess m_LoadAssetExportListProcess;
 
        /// <summary>
        /// Null until ProcessFunc first runs. It holds built-in assets, packaged assets whose
        /// nested zip was found, and objects inside bundle containers whose guids also appear in
        /// the export list.
        /// </summary>
        public Dictionary<string, ShallowAsset> LoadedAssets { get; private set; }
        const string BUILTIN_ASSET_PROVIDER_NAME = "DaltavioGarreDexPlugins.AssetManagment.BuiltInAssetsProvider";
        private GameObject m_HiddenParent = null;
        
        /// <summary>
        /// Inactive root for prototype objects; it stays null until ProcessFunc reaches the asset
        /// loop.
        /// </summary>
        public GameObject HiddenParent => m_HiddenParent;

        public LoadAssetArchiveProcess(string assetArchivePath, string videoExtractionDirectory, LoadAssetExportListProcess loadAssetExportListProcess)
            : base("Load Asset Archive")
        {
            m_AssetArchivePath = assetArchivePath;
            m_VideoExtractionDirectory = videoExtractionDirectory;
            m_LoadAssetExportListProcess = loadAssetExportListProcess;
        }

        protected override System.Collections.IEnumerator ProcessFunc()
        {
            // Recreated on each run, so the dictionary from a previous run is not reused.
            LoadedAssets = new Dictionary<string, ShallowAsset>();
            
            Debug.Log("Loading asset archive...");
            // Creates the ObjectManager that InstantiateSceneObjects relies on later.
            GameObject objectManagerGO = new GameObject("ObjectManager");
            objectManagerGO.AddComponent<ObjectManager>();
            
            AssetExportList assetExportList = m_LoadAssetExportListProcess.AssetExportList;
            // Each ShallowAsset starts with Object unset. The same instances are searched during
            // bundle registration and handed to LoadAssetFromMemoryStreamProcess, so an Object
            // filled in through one is seen by the other.
            List<ShallowAsset> shallowAssets = new List<ShallowAsset>();
            foreach (AssetExport assetExport in assetExportList.Assets)
            {
                ShallowAsset shallowAsset = new ShallowAsset()
                {
                    Guid = assetExport.Guid,
                    AssetFilename = assetExport.AssetFilename, 
                    AssetType = assetExport.AssetType
                };
                shallowAssets.Add(shallowAsset);
            }
            
            Dictionary<string, MemoryStream> fileMemoryStreams;
            // The outer archive is disposed as soon as its entries are in memory, so the loading
            // below reads only fileMemoryStreams, looked up by AssetFilename.
            using (ZipArchive archive = ZipFile.OpenRead(m_AssetArchivePath))
            {
                fileMemoryStreams = LoadLocalAssetProcess.GetEntriesAsMemoryStreams(archive);
            }
            
            // Resources.Load returns null when the text asset is absent, and reading text from
            // null then throws, which ends the process before any asset loads.
            string assetsFile = Resources.Load<TextAsset>("BuiltInAssets/BuiltInAssets").text;
            AssetList builtinAssetList = JsonConvert.DeserializeObject<AssetList>(assetsFile);
            // Scanned linearly for every export entry, so with 10 exports and 50 built-ins the
            // matching loop makes up to 500 comparisons.
            List<AssetMetaData> builtInAssetIds = new List<AssetMetaData>();
            foreach (AssetMetaData assetData in builtinAssetList.m_Assets)
            {
                builtInAssetIds.Add(assetData);
            }
            
            // Found once and handed to every memory-stream load; it is null when the scene has no
            // DeserializationReferenceProvider.
            var referenceProvider = UnityEngine.Object.FindAnyObjectByType<DeserializationReferenceProvider>();
            // Prefab copies are parented under an inactive object so they exist in memory without
            // showing in the scene.
            m_HiddenParent = new GameObject();
            m_HiddenParent.SetActive(false);

            foreach (var shallowAsset in shallowAssets)
            {
                bool isBuiltInAsset = false;
                AssetMetaData assetData = null;
                foreach (var builtInAsset in builtInAssetIds)
                {
                    // Compares the built-in id as a string against the export guid, so both must
                    // use the same text format.
                    if (builtInAsset.Id.ToString() == shallowAsset.Guid)
                    {
                        isBuiltInAsset = true;
                        assetData = builtInAsset;
                        break;
                    }
                }
                
                // Built-in assets never touch the archive streams, so they load even when their
                // AssetFilename is empty.
                if (isBuiltInAsset)
                {
                    LoadBuiltInAssetProcess loadAssetFromMemoryStreamProcess
                        = new LoadBuiltInAssetProcess( assetData);
                    loadAssetFromMemoryStreamProcess.Start();
                    // The loop does not move to the next export entry until this load reports
                    // finished.
                    yield return new WaitUntil(() => loadAssetFromMemoryStreamProcess.IsFinished());
                    shallowAsset.Object = loadAssetFromMemoryStreamProcess.LoadedObject;

                    if (shallowAsset.AssetType == AssetTypes.Prototype)
                    {
                        // Built-in prefabs are copied before being hidden, so the Resources prefab
                        // itself is never reparented.
                        GameObject hiddenInstance = UnityEngine.Object.Instantiate(shallowAsset.Object as GameObject);
                        try
                        {
                            hiddenInstance?.transform.SetParent(m_HiddenParent.transform);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    
                    // Object stays the asset loaded from Resources, not the hidden copy, so
                    // InstantiateSceneObjects instantiates from that original.
                    LoadedAssets.Add(shallowAsset.Guid, shallowAsset);
                }
                else
                {
                    // Stays null when AssetFilename is empty or not found; such an asset is
                    // skipped and never reaches LoadedAssets.
                    MemoryStream assetFileMemoryStream = null;
                    try
                    {
                        if (!string.IsNullOrEmpty(shallowAsset.AssetFilename))
                        {
                            // An asset whose file name is missing from the archive is logged and
                            // never added to LoadedAssets.
                            assetFileMemoryStream = fileMemoryStreams[shallowAsset.AssetFilename];
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }

                    if (assetFileMemoryStream != null)
                    {
                        // Each packaged asset is itself a zip inside the outer archive. The nested
                        // archive is disposed when this block ends, after its asset has been
                        // loaded.
                        using (ZipArchive session = new ZipArchive(assetFileMemoryStream, ZipArchiveMode.Read))
                        {
                            if (shallowAsset.AssetType == AssetTypes.UnityBundle)
                            {
                                BundleAssetContainer bundleAssetContainer = new BundleAssetContainer();
                                // The container is stored as the asset's Object only after
                                // Initialize has been yielded, and its guids are queried after
                                // that.
                                yield return bundleAssetContainer.Initialize(session);
                                shallowAsset.Object = bundleAssetContainer;
                                IContainerAsset assetContainer = shallowAsset.Object as IContainerAsset;
                                if (assetContainer != null)
                                {
                                    // Each object inside a container is registered under its own
                                    // guid if it appears in the export list. The container itself
                                    // is also added below, so a duplicate guid makes Add throw.
                                    string[] objectGuids = assetContainer.GetAllObjectGuids();
                                    foreach (string objectGuid in objectGuids)
                                    {
                                        // Only guids that are also in the export list are
                                        // registered. Other objects inside the container stay
                                        // reachable only through the container.
                                        ShallowAsset objectShallowAsset = shallowAssets.Find((ShallowAsset a) => a.Guid == objectGuid);
                                        if (objectShallowAsset != null)
                                        {
                                            objectShallowAsset.Object = assetContainer.GetAsset(objectGuid);
                                            if (objectShallowAsset.Object != null)
                                            {
                                                LoadedAssets.Add(objectShallowAsset.Guid, objectShallowAsset);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The loader receives the nested zip's entries, keyed the same way
                                // as the outer streams, together with the full shallowAssets list.
                                Dictionary<string, MemoryStream> memoryStreams = LoadLocalAssetProcess.GetEntriesAsMemoryStreams(session);
                                LoadAssetFromMemoryStreamProcess loadAssetFromMemoryStreamProcess
                                        = new LoadAssetFromMemoryStreamProcess(shallowAsset.Guid, 
                                            memoryStreams, 
                                            shallowAsset.AssetType, 
                                            referenceProvider, 
                                            shallowAsset.AssetFilename,
                                            m_VideoExtractionDirectory, 
                                            loadVideoFromStream: true,
                                            shallowAssets:shallowAssets);
                                loadAssetFromMemoryStreamProcess.Start();
                                yield return new WaitUntil(() => loadAssetFromMemoryStreamProcess.IsFinished());
                                shallowAsset.Object = loadAssetFromMemoryStreamProcess.LoadedObject;
                            }
                            
                            // Unlike the built-in branch, the loaded object itself is moved under
                            // HiddenParent, so the entry stored in LoadedAssets is the hidden
                            // object that scene instantiation copies.
                            if (shallowAsset.AssetType == AssetTypes.Prototype)
                            {
                                (shallowAsset.Object as GameObject)?.transform.SetParent(m_HiddenParent.transform);
                            }
                        }
                        
                        // Reached only when the nested stream was found. A bundle container is
                        // added under its own guid after its inner objects, and it is these
                        // UnityBundle entries that get cleanup listeners in
                        // InstantiateSceneObjects.
                        LoadedAssets.Add(shallowAsset.Guid, shallowAsset);
                    }
                }
            }
        }
    }
}
