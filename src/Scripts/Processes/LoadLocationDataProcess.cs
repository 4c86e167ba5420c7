/*
 * Reads LocationData from a JSON file, publishes its Signals to SignalsManager, and exposes the
 * result through LocationData for processes that run after it. A missing file gives a fresh
 * LocationData and a warning rather than a failure.
 */
using Newtonsoft.Json;
using Scripts.Serialization;
using System.Collections;
using System.IO;
using UnityEngine;
using CaldaLia.Processes;
using GarreDex.Core;
using GarreDex.Core.Plugins;
using GarreDex.Signals;

namespace Scripts.Processes
{
    public class LoadLocationDataProcess : Process
    {
        // We don't necessarily have the LocationData at start, but rather we get it
        // from the file contents
        private readonly string m_LocationDataPath;
        public LocationData LocationData { get; private set; }

        public LoadLocationDataProcess(string locationDataPath) : base("Load Location Data")
        {
            m_LocationDataPath = locationDataPath;
        }

        protected override IEnumerator ProcessFunc()
        {
            if (File.Exists(m_LocationDataPath))
            {
                string jsonString = File.ReadAllText(m_LocationDataPath);

                // If deserialization or SetSignals throws, the exception is logged and the
                // coroutine ends early without reporting full progress.
                try
                {
                    LocationData = JsonConvert.DeserializeObject<LocationData>(jsonString, JsonSerializationHelper.CreateJsonSerializerSettings());
                    SignalsManager.Instance.SetSignals(LocationData.Signals);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    yield break;
                }
            }
            else
            {
                Debug.LogWarning($"Location data file not found at {m_LocationDataPath}. Creating new LocationData.");
                // This fallback skips SetSignals, so signals are set only when a file was actually
                // read.
                LocationData = new LocationData();
            }

            ChangeProgress(1f);
            yield return null;
        }
    }
}
