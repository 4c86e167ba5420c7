using System;
using Newtonsoft.Json;
using UnityEngine;

namespace GarreDex.Core.AssetManagment
{
    /// <summary>
    /// An asset's origin information, it's creator and so on.
    /// </summary>
    [Serializable]
    public class AssetOrigin : ISerializationCallbackReceiver
    {
        [JsonProperty]
        private AssetSourceTypes m_SourceType;

        /// <summary>
        /// The Type the Asset was sourced from
        /// </summary>
        [JsonIgnore]
        public AssetSourceTypes SourceType => m_SourceType;

        [JsonProperty]
        private string m_Creator;

        /// <summary>
        /// If this asset was downloaded, who the creator of said asset was.
        /// </summary>
        [JsonIgnore]
        public string Creator => m_Creator;

        /// <summary>
        /// PNG bytes of the creator icon. They are only refreshed in OnBeforeSerialize.
        /// </summary>
        [JsonProperty]
        private byte[] m_CreatorIconRaw;
        
        private Texture2D m_CreatorIcon;
        
        /// <summary>
        /// If this asset was downloaded, an icon of the creator, e.g a profile picture.
        /// </summary>
        [JsonIgnore]
        public Texture2D CreatorIcon => m_CreatorIcon;

        [JsonProperty]
        private string m_CreatorUrl;

        /// <summary>
        /// A web URL to the creator's page or profile. E.g. a Twitter profile
        /// </summary>
        [JsonIgnore]
        public string CreatorUrl => m_CreatorUrl;

        [JsonProperty]
        private string m_WbmUrl;

        /// <summary>
        /// A web URL to the web version of this Asset. E.g. the page for the asset on GarreDex's World Assets section.
        /// </summary>
        [JsonIgnore]
        public string WbmUrl => m_WbmUrl;

        [JsonProperty]
        private string m_WbbUrl;

        /// <summary>
        /// A web download URL to the raw asset data. E.g. the cloud download URL.
        /// </summary>
        [JsonIgnore]
        public string WbbUrl => m_WbbUrl;

        [JsonProperty]
        private string m_License;

        /// <summary>
        /// The license of the asset. E.g. It might say CC BY.
        /// </summary>
        [JsonIgnore]
        public string License => m_License;

        /// <summary>
        /// Before serialization serializes all none serializable objects.
        /// </summary>
        public void OnBeforeSerialize()
        {
            // A null icon stores null, and loading then turns that back into a null icon.
            m_CreatorIconRaw = m_CreatorIcon == null ? null : m_CreatorIcon.EncodeToPNG();
        }

        /// <summary>
        /// After deserialization reconstructs all unserializable objects.
        /// </summary>
        public void OnAfterDeserialize()
        {
            // Null or empty bytes mean there is no icon. The 2x2 texture is a placeholder that
            // LoadImage resizes.
            if (m_CreatorIconRaw != null && m_CreatorIconRaw.Length > 0)
            {
                m_CreatorIcon = new Texture2D(2, 2); // creates a temporary texture
                m_CreatorIcon.LoadImage(m_CreatorIconRaw);
            }
            else
            {
                m_CreatorIcon = null;
            }
        }

        /// <summary>
        /// Change all origin data.
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="creator"></param>
        /// <param name="creatorIcon"></param>
        /// <param name="creatorUrl"></param>
        /// <param name="wbmUrl"></param>
        /// <param name="wbbUrl"></param>
        /// <param name="license"></param>
        public void ChangeValues(AssetSourceTypes sourceType, string creator, Texture2D creatorIcon,
            string creatorUrl, string wbmUrl, string wbbUrl, string license)
        {
            // Replaces every field. The new icon is only encoded into bytes at the next
            // serialization.
            m_SourceType = sourceType;
            m_Creator = creator;
            m_CreatorIcon = creatorIcon;
            m_CreatorUrl = creatorUrl;
            m_WbmUrl = wbmUrl;
            m_WbbUrl = wbbUrl;
            m_License = license;
        }
    }
}
