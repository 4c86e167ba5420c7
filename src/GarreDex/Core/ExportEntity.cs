/*
 * Holds an entity identifier and its list of data-component records for JSON export. Only these
 * two private fields are serialized, as "EntityIdentifier" and "DataComponents", while the
 * GameObject built from the entity stays out of JSON and is attached later through
 * SetInstantiatedGameObject.
 */
#nullable enable
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using GarreDex.Core.Components;
using static GarreDex.Core.Components.DataComponentBase;

namespace GarreDex.Core
{
    /// <summary>
    /// Marks an object as valid to be serialized and exported by GarreDex
    /// </summary>
    public class ExportEntity
    {
        [ JsonProperty("EntityIdentifier")]
        private string m_EntityIdentifier;

        [ JsonProperty("DataComponents")]
        private List<DataBase> m_DataComponentDatas;
        
        [ JsonIgnore]
        private GameObject? m_InstantiatedGameObject;

        [ JsonIgnore]
        public GameObject? InstantiatedGameObject => m_InstantiatedGameObject;
        
        /// <summary>
        /// The list reference is stored as given, so later changes the caller makes to that list
        /// show up in GetDataComponentDatas and in serialized output.
        /// </summary>
        public ExportEntity( string entityIdentifier, List<DataBase> dataComponentDatas)
        {
            m_EntityIdentifier = entityIdentifier;
            m_DataComponentDatas = dataComponentDatas;
        }

        public string GetEntityIdentifier()
        {
            return m_EntityIdentifier;
        }

        public List<DataBase> GetDataComponentDatas()
        {
            return m_DataComponentDatas;
        }

        public void SetInstantiatedGameObject(GameObject go)
        {
            m_InstantiatedGameObject = go;
        }
    }
}
