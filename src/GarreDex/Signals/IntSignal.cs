/*
 * Integer signal reporting SignalTypes.Int; all storage and change notification come from
 * GenericSignal.
 */
using System;

namespace GarreDex.Signals
{
    [Serializable]
    public class IntSignal : GenericSignal<int>
    {
        public override SignalTypes SignalType => SignalTypes.Int;

        public IntSignal() : base() { }
        public IntSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }
    }
}
