/*
 * Reads the asset export list JSON from disk and exposes it through AssetExportList for processes
 * that run later in a load chain. A missing file gives an empty list and a warning instead of an
 * error. The read and deserialization both happen in one frame, and progress then jumps to 1.
 */
using Newtonsoft.Json;
using Scripts.Serialization;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core.Plugins.Serialization;
using GarreDex.Core.Plugins;

namespace Scripts.Processes
{
    public class LoadAssetExportListProcess : Process
    {
        // Either reference provider or scripts provider
        IReferenceProvider m_ReferenceProvider;

        private readonly string m_AssetExportListPath;
        public AssetExportList AssetExportList { get; private set; }

        public LoadAssetExportListProcess(string assetExportListPath, IReferenceProvider referenceProvider) : base("Load Asset Export List")
        {
            m_AssetExportListPath = assetExportListPath;
            m_ReferenceProvider = referenceProvider;
        }

        protected override IEnumerator ProcessFunc()
        {
            if (System.IO.File.Exists(m_AssetExportListPath))
            {
                string jsonString = System.IO.File.ReadAllText(m_AssetExportListPath);
                // Deserialized with the data-component settings built from the reference provider,
                // the same helper LoadLocationFileProcess uses for its entities.
                AssetExportList = JsonConvert.DeserializeObject<AssetExportList>(jsonString, JsonSerializationHelper.CreateJsonSerializerSettingsWithDataComponents(m_ReferenceProvider));
            }
            else
            {
                Debug.LogWarning($"Asset export list file not found at {m_AssetExportListPath}. Creating empty AssetExportList.");
                AssetExportList = new AssetExportList();
            }
            ChangeProgress(1f);
            yield return null;
        }
    }
}
