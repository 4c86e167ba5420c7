/*
 * Serializes the location data to indented JSON and writes it to the given path, replacing any
 * existing file, in a single step followed by one yield.
 */
using System.IO;

using CaldaLia.Processes;

using GarreDex.Core;

using Newtonsoft.Json;

using Scripts.Serialization;
using System.Collections;
using UnityEngine;

/// <summary>
/// Save location data file process
/// </summary>
public class SaveLocationDataProcess : Process
{
    private readonly string m_LocationDataFilePath;
    private readonly LocationData m_LocationData;

    public SaveLocationDataProcess(string locationDataFilePath, LocationData locationData) : base("Save Location Data to: " + locationDataFilePath)
    {
        m_LocationDataFilePath = locationDataFilePath;
        m_LocationData = locationData;
    }

    protected override IEnumerator ProcessFunc()
    {
        // Because serializing happens before the old file is deleted, a serialization exception
        // leaves the previous file in place.
        var locationDataJson = JsonConvert.SerializeObject(m_LocationData, Formatting.Indented, JsonSerializationHelper.CreateJsonSerializerSettings());

        if (File.Exists(m_LocationDataFilePath))
        {
            Debug.LogWarning("Location Data file already exists and will be overwritten at path: " + m_LocationDataFilePath);
            File.Delete(m_LocationDataFilePath);
        }

        File.WriteAllText(m_LocationDataFilePath, locationDataJson);

        // Logs the location name once the write returns.
        Debug.Log("Saved location data: " + m_LocationData.LocationName);

        yield return null;
    }
}
