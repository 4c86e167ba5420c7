/*
 * Signal whose value is an object reference, stored as a GUID string and resolved through
 * ObjectManager on each read of Value or DefaultValue. Both strings start as the empty GUID.
 * ChangeValue raises OnValueChanged with the resolved old object and the object passed in.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using GarreDex.Core.Components;

namespace GarreDex.Signals
{
    [Serializable]
    public class ObjectSignal : SignalBase
    {
        [JsonProperty("Value")]
        private string m_Value;
        [JsonProperty("DefaultValue")]
        private string m_DefaultValue;

        [JsonIgnore] public override SignalTypes SignalType => SignalTypes.Object;
        [JsonIgnore] public ObjectIdentifierData Value => ObjectManager.Instance.GetObjectIdentifierData(m_Value);
        [JsonIgnore] public ObjectIdentifierData DefaultValue => ObjectManager.Instance.GetObjectIdentifierData(m_DefaultValue);

        /// <summary>
        /// Declared as an event, unlike GenericSignal's public delegate field, so outside code can
        /// only subscribe or unsubscribe.
        /// </summary>
        public event Action<ObjectIdentifierData, ObjectIdentifierData> OnValueChanged;

        public ObjectSignal() : base() 
        {
            m_Value = Guid.Empty.ToString();
            m_DefaultValue = Guid.Empty.ToString();
        }
        
        public ObjectSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke)
        {
            m_Value = Guid.Empty.ToString();
            m_DefaultValue = Guid.Empty.ToString();
        }

        public void SetDefaultValue(ObjectIdentifierData value)
        {
            if (value == null)
            {
                m_DefaultValue = null;
                return;
            }
            m_DefaultValue = value.GuidString;
        }

        public override void SetToDefaultValue()
        {
            ChangeValue(DefaultValue);
        }

        /// <summary>
        /// The old value is resolved before m_Value is overwritten so listeners get the previous
        /// object; a null argument is stored as the empty GUID string.
        /// </summary>
        public void ChangeValue(ObjectIdentifierData value)
        {
            ObjectIdentifierData oldValue = Value;
            m_Value = value != null ? value.GuidString : Guid.Empty.ToString();
            if (m_AlwaysInvoke || oldValue != value)
            {
                OnValueChanged?.Invoke(oldValue, value);
            }
        }
    }
}
