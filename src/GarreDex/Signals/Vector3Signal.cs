/*
 * A signal carrying a Vector3 value. Its SignalTypes.Vector3 tag routes it to the Vector3 list and
 * events in SignalConnector.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace GarreDex.Signals
{
    [System.Serializable]
    public class Vector3Signal : GenericSignal<Vector3>
    {
        public override SignalTypes SignalType => SignalTypes.Vector3;

        public Vector3Signal() {}
        
        public Vector3Signal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) {}
    }
}
