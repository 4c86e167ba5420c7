/*
 * Abstract base for publishing targets, holding a name, a description and a domain. Json.NET
 * serializes the protected fields under fixed names and skips the read-only properties.
 */
using Newtonsoft.Json;

namespace GarreDex.Core.Publishing
{
    public abstract class PublishingTarget
    {
        [JsonProperty("Name")] protected string m_Name;
        [JsonProperty("Description")] protected string m_Description;
        [JsonProperty("Domain")] protected string m_Domain;

        [JsonIgnore] public string Name => m_Name;
        [JsonIgnore] public string Description => m_Description;
        [JsonIgnore] public string Domain => m_Domain;

        /// <summary>
        /// Sets all three values together; the properties themselves are read-only.
        /// </summary>
        public void ChangeBasic(string name, string description, string domain)
        {
            m_Name = name;
            m_Description = description;
            m_Domain = domain;
        }
    }
}
