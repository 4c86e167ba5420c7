/*
 * Keeps a serialized visibility flag and applies it by activating or deactivating the GameObject.
 * It can be changed directly through ChangeVisibility or from an incoming boolean signal, which
 * AfterDeserialization wires up after restoring the stored state.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GarreDex.Signals;

namespace GarreDex.Core.Components
{
    public class VisibilityData : DataComponentBase
    {
        public class Data : DataBase
        {
            public override List<string> GetAssetReferences()
            {
                return null;
            }
        
            [JsonProperty("m_IsVisible")]
            public bool m_IsVisible = true;
            [JsonProperty("m_IsVisibleSignalConnector")]
            public SignalConnector m_IsVisibleSignalConnector = new SignalConnector(SignalTypes.Boolean, SignalTypes.Unknown);
        }

        /// <summary>
        /// Replaced as a whole by SetData; a non-matching type makes it null.
        /// </summary>
        private Data m_Data = new Data();

        public bool IsVisible => m_Data.m_IsVisible;

        public SignalConnector IsVisibleSignalConnector => m_Data.m_IsVisibleSignalConnector;

        public override DataBase GetData()
        {
            return m_Data;
        }

        public override void SetData(DataBase data)
        {
            m_Data = data as Data;
        }

        public void ChangeVisibility(bool isVisible)
        {
            // The flag is stored before SetActive, so the saved state matches what is applied.
            m_Data.m_IsVisible = isVisible;

            gameObject.SetActive(isVisible);
        }

        public override void AfterDeserialization()
        {
            // The stored state is applied before subscribing; remove-then-add keeps one handler
            // across repeated calls.
            gameObject.SetActive(m_Data.m_IsVisible);

            m_Data.m_IsVisibleSignalConnector.Setup();
            m_Data.m_IsVisibleSignalConnector.IncomingBoolActions -= ChangeVisibility;
            m_Data.m_IsVisibleSignalConnector.IncomingBoolActions += ChangeVisibility;
        }

        private void ChangeVisibility(bool oldValue, bool newValue)
        {
            // Unlike the video handlers, both true and false are applied.
            ChangeVisibility(newValue);
        }
    }
}
