/*
 * Boolean signal that reports SignalTypes.Boolean and otherwise keeps all value, default and
 * change-notification behavior of GenericSignal.
 */
using System;
using UnityEngine;

namespace GarreDex.Signals
{
    [Serializable]
    public class BoolSignal : GenericSignal<bool>
    {
        public override SignalTypes SignalType => SignalTypes.Boolean;
        public BoolSignal() : base() { }
        public BoolSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }
    }
}
