/*
 * Writes the location's entities as indented JSON. Every GameObject in the scene named
 * LocationScene is visited depth-first, and each one carrying data components becomes an
 * ExportEntity made of its name and its component data. The list is then serialized with settings
 * built from the reference provider. The scene walk and entity build finish before the first
 * yield; serialization and writing follow after it.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

using CaldaLia.Processes;

using GarreDex.Core;
using GarreDex.Core.Components;
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.Serialization;

using Newtonsoft.Json;

using Scripts.Serialization;

using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Save export entities.
/// </summary>
public class SaveExportEntitiesProcess : Process
{
    private readonly string m_LocationFilePath;
    private readonly LocationData m_LocationData;
    private IReferenceProvider m_ReferenceProvider;

    private const string LOCATION_SCENE_NAME = "LocationScene";

    public SaveExportEntitiesProcess(string locationFilePath, LocationData locationData, IReferenceProvider referenceProvider) : base("Save Export Entities to: " + locationFilePath)
    {
        m_LocationFilePath = locationFilePath;
        m_LocationData = locationData;
        m_ReferenceProvider = referenceProvider;
    }

    protected override System.Collections.IEnumerator ProcessFunc()
    {
        Scene locationScene = SceneManager.GetSceneByName(LOCATION_SCENE_NAME);
        var rootGameObjects = locationScene.GetRootGameObjects();
        var gameObjects = new List<GameObject>();
        foreach (var go in rootGameObjects)
        {
            AddGameObjectsRecursively(go, gameObjects);
        }

        var exportEntities = GenerateExportEntityList(gameObjects);
        yield return null;
        
        // These settings are built from the reference provider passed to the constructor, unlike
        // the plain settings used for the asset list.
        JsonSerializerSettings jsonSerializerSettings = JsonSerializationHelper.CreateJsonSerializerSettingsWithDataComponents(m_ReferenceProvider);
        WriteObjectAsJsonIntoFile(m_LocationFilePath, exportEntities, jsonSerializerSettings);

        yield return null;
    }

    /// <summary>
    /// Objects with no DataComponentBase produce no entity, but their descendants are still checked
    /// because the list is already flattened.
    /// </summary>
    private List<ExportEntity> GenerateExportEntityList(List<GameObject> gameObjects)
    {
        var exportEntities = new List<ExportEntity>();
        foreach (var go in gameObjects)
        {
            var dataComponents = go.GetComponents<DataComponentBase>().ToList();
            if (dataComponents.Count > 0)
            {
                //Skip if there is an object identifier with IsExposedChild = true
                bool shouldContinue = false;
                // Any ObjectIdentifierData flagged IsExposedChild drops the whole object, with all
                // its other components; its own children are judged separately.
                foreach(var dataComponent in dataComponents)
                {
                    if(dataComponent is ObjectIdentifierData && ((ObjectIdentifierData)dataComponent).IsExposedChild)
                    {
                        shouldContinue = true;
                        break;
                    }
                }

                if(shouldContinue)
                {
                    continue;
                }

                // Keeps the data of every component, in the order GetComponents returned them.
                var dataComponentDataList = dataComponents.Select(o => o.GetData()).ToList();
                exportEntities.Add(new ExportEntity(go.name, dataComponentDataList));
            }
        }

        return exportEntities;
    }

    /// <summary>
    /// Deletes any existing file with a warning, then writes the full JSON in one call.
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

    /// <summary>
    /// Parent-first recursive walk through the Transform hierarchy, the same order the entity list
    /// follows.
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
