/*
 * A signal carrying a Vector2 value. Its SignalTypes.Vector2 tag routes it to the Vector2 list and
 * events in SignalConnector.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace GarreDex.Signals
{
    [System.Serializable]
    public class Vector2Signal : GenericSignal<Vector2>
    {
        public override SignalTypes SignalType => SignalTypes.Vector2;

        public Vector2Signal() {}
        
        public Vector2Signal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) {}
    }
}
