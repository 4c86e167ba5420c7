/*
 * Common base for all signals that holds a name, the AlwaysInvoke flag and a GUID identity. The
 * GUID is generated on construction, copied into a string field just before serialization and
 * parsed back after deserialization. Subclasses then get the OnAfterDeserialized hook.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace GarreDex.Signals
{
    [Serializable]
    public abstract class SignalBase
    {
        [JsonProperty("Guid")] private string m_IdAsString;
        /// <summary>
        /// This is not a JSON property and persists only through m_IdAsString; a deserialized
        /// object first gets a fresh GUID, which OnDeserializedMethod then replaces.
        /// </summary>
        private Guid m_Id = Guid.NewGuid();
        [JsonProperty("Name")] private string m_Name = "";
        /// <summary>
        /// Defaults to true, so new signals notify even when the value is unchanged.
        /// </summary>
        [JsonProperty("AlwaysInvoke")] protected bool m_AlwaysInvoke = true;

        [JsonIgnore] public abstract SignalTypes SignalType { get; }
        [JsonIgnore] public Guid Id => m_Id;
        [JsonIgnore] public string IdAsString => m_Id.ToString();
        [JsonIgnore] public string Name => m_Name;
        [JsonIgnore] public bool AlwaysInvoke => m_AlwaysInvoke;

        public abstract void SetToDefaultValue();

        public SignalBase() { }
        public SignalBase(string name, bool alwaysInvoke)
        {
            m_Name = name;
            m_AlwaysInvoke = alwaysInvoke;
        }

        public void SetName(string name)
        {
            m_Name = name;
        }

        public void SetAlwaysInvoke(bool alwaysInvoke)
        {
            m_AlwaysInvoke = alwaysInvoke;
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            m_IdAsString = m_Id.ToString();
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // Guid.Parse throws if the saved Guid is missing or malformed, so such JSON fails to
            // load, and the hook below is not reached.
            m_Id = Guid.Parse(m_IdAsString);
            OnAfterDeserialized();
        }

        protected virtual void OnAfterDeserialized() { }
    }
}
