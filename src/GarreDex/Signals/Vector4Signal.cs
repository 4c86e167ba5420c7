/*
 * A signal carrying a Vector4 value. Its SignalTypes.Vector4 tag routes it to the Vector4 list and
 * events in SignalConnector.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace GarreDex.Signals
{
    [System.Serializable]
    public class Vector4Signal : GenericSignal<Vector4>
    {
        public override SignalTypes SignalType => SignalTypes.Vector4;

        public Vector4Signal() {}
        
        public Vector4Signal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) {}
    }
}
