/*
 * Float-valued signal that reports SignalTypes.Float and forwards both constructors unchanged to
 * GenericSignal.
 */
using System;

namespace GarreDex.Signals
{
    [Serializable]
    public class FloatSignal : GenericSignal<float>
    {
        public override SignalTypes SignalType => SignalTypes.Float;

        public FloatSignal() : base() { }
        public FloatSignal(string name, bool alwaysInvoke):base(name, alwaysInvoke) { }
    }
}
