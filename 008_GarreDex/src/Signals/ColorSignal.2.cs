using UnityEngine;
using System;
using UnityEngine.Events;

namespace GarreDex.Signals
{
    [System.Serializable]
    public class ColorSignal : GenericSignal<Color>
    {
        public override SignalTypes SignalType => SignalTypes.Color;

        public ColorSignal() {}
        
        public ColorSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) {}
    }
}
