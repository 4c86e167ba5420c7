/*
 * Typed signal that stores a current value and a default, and raises OnValueChanged with the old
 * and new value when ChangeValue runs. Only the default is written to JSON; the current value is
 * ignored there and can be reset from the default with SetToDefaultValue.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarreDex.Signals
{
    [Serializable]
    public abstract class GenericSignal<T> : SignalBase
    {
        [JsonIgnore] protected T m_Value;
        [JsonProperty("DefaultValue")] private T m_DefaultValue;
        [JsonIgnore] public T Value => m_Value;
        [JsonIgnore] public T DefaultValue => m_DefaultValue;

        public Action<T,T> OnValueChanged;

        public GenericSignal() : base() { }
        public GenericSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }

        public void SetDefaultValue(T value)
        {
            m_DefaultValue = value;
        }

        public override void SetToDefaultValue()
        {
            ChangeValue(m_DefaultValue);
        }

        public virtual void ChangeValue(T value)
        {
            T oldValue = m_Value;
            m_Value = value;
            // With AlwaysInvoke false, setting an equal value (e.g. 3 and then 3 again) raises no
            // event; with it true, every call notifies.
            if (m_AlwaysInvoke || !EqualityComparer<T>.Default.Equals(oldValue, m_Value))
            {
                OnValueChanged?.Invoke(oldValue, m_Value);
            }
        }
    }
}
