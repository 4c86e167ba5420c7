/*
 * Represents one asset with its metadata, optional provider and local file path, and tracks
 * whether it is downloaded and loaded. Download and Load each start a process object at most once,
 * while that process is still NotStarted. On success they set the matching flag and raise
 * OnAssetDownloaded or OnAssetLoaded, and LoadAsset wraps Load in a Task for awaiting callers.
 * Deleting and opening an edit window are handed to callbacks supplied at construction, and
 * whether those callbacks exist decides CanBeDeleted and CanBeEdited. Unload clears the loaded
 * object and installs a new load process so the asset can be loaded again.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.AssetManagment
{
    public class Asset
    {
        public event Action<Asset> OnAssetLoaded;
        public event Action<Asset> OnAssetDownloaded;
        public event Action<Asset> OnAssetRefresh;

        private IAssetsProvider                     m_Provider;
        public  IAssetsProvider                     Provider => m_Provider;

        /// <summary>
        /// Both constructors overwrite this with their metadata argument, so this initial instance
        /// lasts only until construction.
        /// </summary>
        private AssetMetaData m_MetaData   = new AssetMetaData();
        public  AssetMetaData MetaData     => m_MetaData;

        private bool   m_IsLoaded       = false;
        private string m_LocalAssetPath = null;
        public string  LocalAssetPath   => m_LocalAssetPath;

        private bool   m_IsDownloaded   = false;
        /// <summary>
        /// Set by a successful load or by SetAssetObject; GetObject returns it untyped, so callers
        /// cast it themselves.
        /// </summary>
        protected object m_Object       = null;
        private System.Action<Asset>   m_DeleteFunction = null;
        private System.Action<Asset>   m_OpenEditWindowFunction = null;
        /// <summary>
        /// Only the second constructor can supply a download process; without one, Download does
        /// nothing.
        /// </summary>
        private DownloadAssetProcessBase              m_DownloadProcess;
        private LoadAssetProcessBase                  m_LoadProcess;

        private bool                   m_CanTagsBeEdited = true;

        /// <summary>
        /// Replaced with whatever the load process reports in DependantAssets after a successful
        /// load.
        /// </summary>
        private System.Collections.Generic.List<string> m_DependantAssets = new System.Collections.Generic.List<string>();



        public object GetObject()
        {
            
            return m_Object;
        }

        public bool IsLoaded => m_IsLoaded;
        public bool IsDownloaded => m_IsDownloaded;

        public bool CanBeInASlot() =>
            AssetTypeUtilities.CanBeInASlot(m_MetaData.AssetType);

        public bool CanBeInAFixedSlot() =>
            AssetTypeUtilities.CanBeInAFixedSlot(m_MetaData.AssetType);

        public bool CanBeInADynamicSlot() =>
            AssetTypeUtilities.CanBeInADynamicSlot(m_MetaData.AssetType);

        public bool CanBePlaced() =>
            AssetTypeUtilities.CanBePlaced(m_MetaData.AssetType);

        public bool CanBeApplied() =>
            AssetTypeUtilities.CanBeApplied(m_MetaData.AssetType);
        
        public bool CanBeDeleted() => m_DeleteFunction != null;
        public bool CanBeEdited() => m_OpenEditWindowFunction != null;

        public bool CanTagsBeEdited() => m_CanTagsBeEdited;

        public System.Collections.Generic.List<string> DependantAssets => m_DependantAssets;

        /// <summary>
        /// Builds an asset that by default counts as already loaded and downloaded. It gets no
        /// download process and no delete or edit callbacks, so CanBeDeleted and CanBeEdited return
        /// false.
        /// </summary>
        public Asset(AssetMetaData metaData, IAssetsProvider assetsProvider = null, string localAssetPath = null, bool isLoaded=true, bool isDownloaded=true)
        {
            m_MetaData = metaData;            
            m_Provider = assetsProvider;
            m_LocalAssetPath = localAssetPath;
            m_IsLoaded = isLoaded;
            m_IsDownloaded = isDownloaded;
            m_LoadProcess = new LoadAssetProcessBase(metaData);
        }

        /// <summary>
        /// Builds an asset that starts neither loaded nor downloaded. A null loadAssetProcess is
        /// replaced by a default one built from the metadata, while a null downloadProcess stays
        /// null.
        /// </summary>
        public Asset(IAssetsProvider provider, AssetMetaData metaData, string localAssetPath, System.Action<Asset> deleteFunction = null, System.Action<Asset> openEditWindowFunction=null,
            DownloadAssetProcessBase downloadProcess = null, LoadAssetProcessBase loadAssetProcess = null)
        {
            m_Provider = provider;
            m_MetaData = metaData;
            m_LocalAssetPath = localAssetPath;
            m_DeleteFunction = deleteFunction;
            m_OpenEditWindowFunction = openEditWindowFunction;

            m_DownloadProcess = downloadProcess;
            m_LoadProcess = loadAssetProcess != null ? loadAssetProcess : new LoadAssetProcessBase(metaData);
        }

        public void Delete()
        {
            m_DeleteFunction?.Invoke(this);
        }
        
        public void OpenEditWindow()
        {
            m_OpenEditWindowFunction?.Invoke(this);
        }


        /// <summary>
        /// Starts the load process at most once. It returns early when the asset is already loaded,
        /// when no process exists (after logging), or when the process has left NotStarted, so
        /// repeated calls during a load add no second handler. Only a Success status copies the
        /// loaded object and dependencies and raises OnAssetLoaded; any other status leaves the
        /// asset unloaded.
        /// </summary>
        public void Load()
        {
            if (m_IsLoaded)
                return;

            if (m_LoadProcess == null)
            {
                Debug.Log($"no load process defined for asset of type {m_MetaData.AssetType}");
                return;
            }

            if (m_LoadProcess.Status != Process.ProcessStatus.NotStarted)
                return;

            m_LoadProcess.SetAsset(this);
            m_LoadProcess.onFinished += (s) =>
            {
                if (s == Process.ProcessStatus.Success)
                {
                    m_Object        = m_LoadProcess.LoadedObject;
                    m_DependantAssets = m_LoadProcess.DependantAssets;
                    m_IsLoaded      = true;
                    OnAssetLoaded?.Invoke(this);
                }
            };
            m_LoadProcess.Start();
        }

        /// <summary>
        /// The task completes with true once OnAssetLoaded fires or if the asset was already
        /// loaded. It completes with false when there is no process or the process ends
        /// unsuccessfully. It is returned as a plain Task, so awaiting it does not throw on
        /// failure. If a load is already running, Load returns early and the task waits for that
        /// run's outcome.
        /// </summary>
        public Task LoadAsset()
        {
            var tcs = new TaskCompletionSource<bool>();

            if (m_IsLoaded)
            {
                tcs.SetResult(true);
                return tcs.Task;
            }

            Action<Asset> onLoaded = null;
            // The handler removes itself, so a later load does not try to complete this already
            // finished task.
            onLoaded = (a) =>
            {
                a.OnAssetLoaded -= onLoaded;
                tcs.TrySetResult(true);
            };
            OnAssetLoaded += onLoaded;

            var process = m_LoadProcess;
            if (process == null)
            {
                // The subscription is dropped before Load runs, since Load only logs when no
                // process exists.
                OnAssetLoaded -= onLoaded;
                tcs.TrySetResult(false);
                Load();
                return tcs.Task;
            }
            // This handler is attached before Load, so it also catches a process that Load starts
            // and that then fails.
            process.onFinished += (s) =>
            {
                if (s != Process.ProcessStatus.Success)
                {
                    OnAssetLoaded -= onLoaded;
                    tcs.TrySetResult(false);
                }
            };

            Load();
            // A load process that had already failed before this call does not finish again.
            if (process.IsFinished() && !m_IsLoaded)
            {
                OnAssetLoaded -= onLoaded;
                tcs.TrySetResult(false);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Drops the loaded object and swaps in the given process, so the next Load call starts
        /// that process instead of the finished one. Dependant assets and OnAssetLoaded subscribers
        /// are left as they are.
        /// </summary>
        public void Unload(LoadLocalAssetProcess loadProcess)
        {
            m_Object         = null;
            m_IsLoaded       = false;
            m_LoadProcess    = loadProcess;
        }

        /// <summary>
        /// Mirrors Load's guards: it returns silently when already downloaded, when there is no
        /// download process, or when that process has already started.
        /// </summary>
        public void Download()
        {
            if (m_IsDownloaded)
                return;
            
            if(m_DownloadProcess == null)
                return;

            if (m_DownloadProcess.Status != Process.ProcessStatus.NotStarted)
                return;
            
            // The handler sets the downloaded flag only on success.
            m_DownloadProcess.onFinished += (s) =>
            {
                if (s != Process.ProcessStatus.Success)
                    return;
                m_IsDownloaded = true;
                OnAssetDownloaded?.Invoke(this); 
            };
            m_DownloadProcess.Start();
        }

        /// <summary>
        /// Replaces the object without raising OnAssetLoaded. setLoaded can only mark the asset
        /// loaded, never clear the flag, and the log line fires only when the reference changes.
        /// </summary>
        public void SetAssetObject(object assetObject, bool setLoaded=false)
        {
            if (m_Object != assetObject)
            {
                Debug.Log("SetAssetObject: change");
            }
            m_Object   = assetObject;
            if(setLoaded)
                m_IsLoaded = true;
        }

        /// <summary>
        /// Only raises OnAssetRefresh; no state on the asset changes.
        /// </summary>
        public void Refresh()
        {
            OnAssetRefresh?.Invoke(this);
        }

        /// <summary>
        /// One-way switch: nothing in this class sets the flag back to true.
        /// </summary>
        public void SetTagsToCanBeNotEdited()
        { 
            m_CanTagsBeEdited = false;
        }
        
    }
}
