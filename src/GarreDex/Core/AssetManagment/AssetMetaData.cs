using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// Holds all meta data of an assets within the Asset System
    /// </summary>
    [Serializable]
    public class AssetMetaData : ISerializationCallbackReceiver
    {
        /// <summary>
        /// The Guid is stored as a string in JSON and parsed back in OnAfterDeserialize.
        /// </summary>
        [JsonProperty]
        private string m_IdString;

        /// <summary>
        /// Not serialized directly. It is rebuilt from m_IdString, and a default instance holds
        /// Guid.Empty, which Validate rejects.
        /// </summary>
        private Guid m_Id;

        /// <summary>
        /// The unique identifier of the asset
        /// </summary>
        [JsonIgnore]
        public Guid Id => m_Id;

        [JsonProperty]
        private AssetTypes m_AssetType;

        /// <summary>
        /// The <see cref="AssetTypes"/> of the asset
        /// </summary>
        [JsonIgnore]
        public AssetTypes AssetType => m_AssetType;

        
        [JsonProperty]
        private AssetOrigin m_Origin = new AssetOrigin();

        /// <summary>
        /// An instance of <see cref="AssetOrigin"/> containing information about the provider of this asset.
        /// </summary>
        [JsonIgnore]
        public AssetOrigin Origin => m_Origin;

        [JsonProperty]
        private string m_Name;

        /// <summary>
        /// The name of the asset
        /// </summary>
        [JsonIgnore]
        public string Name => m_Name;

        [JsonProperty]
        private string m_Description;

        /// <summary>
        /// The description of the asset
        /// </summary>
        [JsonIgnore]
        public string Description => m_Description;

        /// <summary>
        /// PNG bytes of the icon. They are written in OnBeforeSerialize and decoded back into
        /// m_Icon after loading.
        /// </summary>
        [JsonProperty]
        private byte[] m_IconRaw;

        private Texture2D m_Icon;

        /// <summary>
        /// Icon image that is displayed in the library
        /// </summary>
        [JsonIgnore]
        public Texture2D Icon => m_Icon;

        /// <summary>
        /// A list of thumbnails, that contain representations of the assets to show.
        /// Texture2Ds and 3d objects can be visualized.
        /// </summary>
        [JsonIgnore]
        public List<Thumbnail> Thumbnails => m_Thumbnails;

        /// <summary>
        /// Thumbnail bytes and thumbnail types are parallel lists; entry i of one belongs with
        /// entry i of the other.
        /// </summary>
        [JsonProperty]
        private List<byte[]> m_ThumbnailsSerialized = new List<byte[]>();

        [JsonProperty]
        private List<Thumbnail.ThumbnailType> m_ThumbnailTypesSerialized = new List<Thumbnail.ThumbnailType>();

        private List<Thumbnail> m_Thumbnails;

        [JsonProperty]
        private string m_ContainerId;

        [JsonIgnore]
        public string ContainerId => m_ContainerId;

        /// <summary>
        /// Tag lookups ignore case, so "Tree" and "tree" count as one tag.
        /// </summary>
        [JsonProperty]
        private HashSet<string> m_Tags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        [JsonIgnore]
        public HashSet<string> Tags => m_Tags;

        public void OnBeforeSerialize()
        {
            // An id that was never set is written as the all-zero Guid string.
            m_IdString = m_Id.ToString();

            m_IconRaw = m_Icon == null ? null : m_Icon.EncodeToPNG();

            // Both lists are cleared together so they stay the same length and in the same order.
            m_ThumbnailsSerialized.Clear();
            m_ThumbnailTypesSerialized.Clear();
            if (m_Thumbnails is not null)
            {
                foreach (var thumbnail in m_Thumbnails)
                {
                    m_ThumbnailsSerialized.Add(thumbnail.GetThumbnailAsByteArray());
                    m_ThumbnailTypesSerialized.Add(thumbnail.Type);
                }
            }
        }

        /// <summary>
        /// Newtonsoft does not call Unity's ISerializationCallbackReceiver, so these hooks forward
        /// its callbacks to the Unity ones.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            OnBeforeSerialize();
        }

        public void OnAfterDeserialize()
        {
            // Throws if m_IdString is null or not a Guid, so a JSON file without a valid id fails
            // to load.
            m_Id = new Guid(m_IdString);

            LoadIconAndThumbnails();
        }

        /// <summary>
        /// Runs after Newtonsoft has filled every field, so the raw bytes are there to decode.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            OnAfterDeserialize();
        }

        /// <summary>
        /// Change all main values of the meta data
        /// </summary>
        /// <param name="id"> The unique identifier of the asset </param>
        /// <param name="assetType"> The <see cref="AssetTypes"/> of the asset </param>
        /// <param name="name"> The name of the asset </param>
        /// <param name="description"> The description of the asset </param>
        /// <param name="icon"> Icon image that is displayed in the library </param>
        /// <param name="thumbnails"> A list of thumbnails, that contain representations of the assets to show. Can be null and will then only show the icon. </param>
        /// <param name="textureThumbnail"> An optional texture thumbnail that is added to the existing thumbnails </param>
        public void ChangeValues(Guid id, AssetTypes assetType, string name, string description, Texture2D icon,
            List<Thumbnail> thumbnails = null, Texture2D textureThumbnail = null)
        {
            m_Id = id;
            m_AssetType = assetType;
            m_Name = name;
            m_Description = description;
            m_Icon = icon;
            // Keeps the caller's list itself. The texture thumbnail below is appended to that same
            // list.
            m_Thumbnails = thumbnails;

            if (textureThumbnail != null)
            {
                var thumbnail = new Thumbnail(Thumbnail.ThumbnailType.Texture, textureThumbnail);
                if (m_Thumbnails == null)
                {
                    m_Thumbnails = new List<Thumbnail> { thumbnail };
                }
                else
                {
                    m_Thumbnails.Add(thumbnail);
                }
            }
        }

        /// <summary>
        /// Changes the type of the asset.
        /// </summary>
        /// <param name="assetType"></param>
        public void SetAssetType(AssetTypes assetType)
        {
            m_AssetType = assetType;
        }

        /// <summary>
        /// Changes the name of the asset.
        /// </summary>
        /// <param name="name"></param>
        public void ChangeName(string name)
        {
            m_Name = name;
        }

        /// <summary>
        /// Changes the description of the asset.
        /// </summary>
        /// <param name="description"></param>
        public void ChangeDescription(string description)
        {
            m_Description = description;
        }

        /// <summary>
        /// Changes the container id.
        /// </summary>
        /// <param name="containerId"></param>
        public void SetContainerId(string containerId)
        {
            m_ContainerId = containerId;
        }

        /// <summary>
        /// Changes all data of the <see cref="AssetOrigin"/>
        /// </summary>
        /// <param name="origin"></param>
        public void SetOrigin(AssetOrigin origin)
        {
            m_Origin = origin;
        }

        /// <summary>
        /// Reloads icons and thumbnails.
        /// </summary>
        public void LoadIconAndThumbnails()
        {
            if (m_IconRaw != null && m_IconRaw.Length > 0)
            {
                // The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded
                // image.
                m_Icon = new Texture2D(2, 2); // creates a temporary texture
                m_Icon.LoadImage(m_IconRaw);
            }
            else
            {
                m_Icon = null;
            }

            // The old thumbnails are dropped and rebuilt from the serialized lists, so any added
            // since the last save are lost.
            if (m_Thumbnails is not null)
            {
                m_Thumbnails.Clear();
                m_Thumbnails = null;
            }

            if (m_ThumbnailTypesSerialized is not null && m_ThumbnailTypesSerialized.Count > 0)
            {
                m_Thumbnails = new List<Thumbnail>();
                for (int i = 0; i < m_ThumbnailTypesSerialized.Count; i++)
                {
                    var thumbnailType = m_ThumbnailTypesSerialized[i];
                    // Stops at the shorter of the two lists, so a surplus type without bytes is
                    // skipped instead of throwing.
                    if (m_ThumbnailsSerialized.Count - 1 < i)
                    {
                        break;
                    }

                    var thumbnail = Thumbnail.ThumbnailDeserialized(thumbnailType, m_ThumbnailsSerialized[i]);
                    m_Thumbnails.Add(thumbnail);
                }
            }
        }



        /// <summary>
        /// Adds a thumbnails to the list of existing ones
        /// </summary>
        /// <param name="thumbnail"> The <see cref="Thumbnail"/> to be added. </param>
        public void AddThumbnail(Thumbnail thumbnail)
        {
            // Null thumbnails are ignored, so the list never holds null entries.
            if (thumbnail == null) return;

            if (m_Thumbnails == null)
            {
                m_Thumbnails = new List<Thumbnail>{ thumbnail };
            }
            else
            {
                m_Thumbnails.Add(thumbnail);
            }
        }

        /// <summary>
        /// Makes sure the Metadata is valid
        /// </summary>
        /// <returns> True when valid, False when something is not configured correctly </returns>
        public bool Validate()
        {
            // A zero id, an empty name or an Undefined type each make the data invalid; the other
            // fields are not checked.
            if (Id == Guid.Empty)
            {
                return false;
            }

            if (string.IsNullOrEmpty(Name))
            {
                return false;
            }

            if (AssetType == AssetTypes.Undefined)
            {
                return false;
            }

            return true;
        }
    }
}
