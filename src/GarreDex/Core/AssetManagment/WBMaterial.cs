/*
 * Pairs a Unity Material with its surface type and, if given, the Guid of a texture asset, for
 * Newtonsoft.Json. The private fields carry JsonProperty names so they are written, while the
 * read-only public properties are marked JsonIgnore.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace GarreDex.Core.AssetManagment
{
    public class WBMaterial
    {
        [JsonProperty("Material")] private Material m_Material;
        [JsonIgnore] public Material Material => m_Material;

        /// <summary>
        /// Stays null unless the three-argument constructor gets a Guid that differs from
        /// Guid.Empty.
        /// </summary>
        [JsonProperty("TextureAssetGuid")] private string m_TextureAssetGuidAsString = null;
        [JsonIgnore] public string TextureAssetGuidAsString => m_TextureAssetGuidAsString;

        [JsonProperty("MaterialSurfaceType")]
        private MaterialHelper.SurfaceType m_SurfaceType;
        [JsonIgnore] public MaterialHelper.SurfaceType SurfaceType => m_SurfaceType;
        
        /// <summary>
        /// Marked JsonIgnore, so only the string form above goes into JSON.
        /// </summary>
        [JsonIgnore] private Guid m_TextureAssetGuid;

        public WBMaterial(Material material, MaterialHelper.SurfaceType surfaceType)
        {
            m_Material = material;
            m_SurfaceType = surfaceType;
        }
        
        public WBMaterial(Material material, MaterialHelper.SurfaceType surfaceType, Guid textureAssetGuid)
        {
            m_Material = material;
            m_SurfaceType = surfaceType;
            m_TextureAssetGuid = textureAssetGuid;
            if (m_TextureAssetGuid != Guid.Empty) m_TextureAssetGuidAsString = m_TextureAssetGuid.ToString();
        }
    }
}
