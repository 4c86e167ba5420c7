/*
 * A bool signal that fires when the rig reports a finished teleport. Setup finds the scene object
 * named ReferenceProvider and registers a relay callback with its rig. Each callback raises
 * OnValueChanged with (false, true). The relay holds the signal only through a weak reference, so
 * the registration does not keep the signal alive. Both the finalizer and the relay itself
 * unregister the callback, and Setup runs automatically after deserialization.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation;
using GarreDex.Core.Plugins;

namespace GarreDex.Signals
{
    [System.Serializable]
    public class TeleportSignal : GenericSignal<bool>
    {
        [JsonIgnore] private TeleportationProvider m_TeleportationProvider;
        [JsonIgnore] private IReferenceProvider m_ReferenceProvider;
        [JsonIgnore] private TeleportRelay m_Relay;

        public override SignalTypes SignalType => SignalTypes.Teleport;

        public TeleportSignal() { }
        public TeleportSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }


        public void Setup()
        {
            m_ReferenceProvider = Reference;
            if (m_ReferenceProvider != null && m_ReferenceProvider.HopperReference != null 
                                            && m_ReferenceProvider.HopperReference.Rig != null)
            {
                m_Relay = new TeleportRelay(this, m_ReferenceProvider);
                // Forward is passed as a method group. The later UnregisterTeleport calls build a
                // delegate with the same target and method, which compares equal to this one.
                m_ReferenceProvider.HopperReference.Rig.RegisterTeleport(m_Relay.Forward);
            }
            else
            {
                Debug.LogError("ReferenceProvider not found in the scene. A TeleportSignal cannot function without a ReferenceProvider.");
            }
        }

        private IReferenceProvider Reference
        {
            get
            {
                // Looks up the object by the exact name ReferenceProvider and caches the result
                // once found. While none exists, every access searches the scene again.
                if (m_ReferenceProvider == null)
                {
                    GameObject referenceProviderObject = GameObject.Find("ReferenceProvider");
                    if (referenceProviderObject != null)
                    {
                        m_ReferenceProvider = referenceProviderObject.GetComponent<IReferenceProvider>();
                    }
                }
                return m_ReferenceProvider;
            }
        }

        ~TeleportSignal()
        {
            if (m_ReferenceProvider != null && m_ReferenceProvider.HopperReference != null 
                                            && m_ReferenceProvider.HopperReference.Rig != null && m_Relay != null)
            {
                m_ReferenceProvider.HopperReference.Rig.UnregisterTeleport(m_Relay.Forward);
            }
        }

        /// <summary>
        /// Holds the signal weakly so the rig does not keep it alive; removes itself once the signal is gone.
        /// </summary>
        private sealed class TeleportRelay
        {
            private readonly System.WeakReference<TeleportSignal> m_Signal;
            private readonly IReferenceProvider m_Provider;

            public TeleportRelay(TeleportSignal signal, IReferenceProvider provider)
            {
                m_Signal = new System.WeakReference<TeleportSignal>(signal);
                m_Provider = provider;
            }

            public void Forward()
            {
                // While the signal is alive, the call is forwarded to it. Once the signal has been
                // collected, the relay unregisters itself on the next call.
                if (m_Signal.TryGetTarget(out TeleportSignal signal))
                {
                    signal.OnTeleportEnded();
                }
                else if (m_Provider != null && m_Provider.HopperReference != null
                                            && m_Provider.HopperReference.Rig != null)
                {
                    m_Provider.HopperReference.Rig.UnregisterTeleport(Forward);
                }
            }
        }

        private void OnTeleportEnded()
        {
            ChangeValue(true);
        }

        public override void ChangeValue(bool value)
        {
            // The argument is ignored and base ChangeValue is not called. Every call raises
            // (false, true), so listeners see a rise from false to true on each teleport.
            OnValueChanged?.Invoke(false, true);
        }

        /// <summary>
        /// Runs Setup after JSON loading, so a deserialized signal registers with the rig without
        /// an explicit call.
        /// </summary>
        protected override void OnAfterDeserialized()
        {
            Setup();
        }
    }
}
