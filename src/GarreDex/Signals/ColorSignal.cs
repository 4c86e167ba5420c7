/*
 * Signal carrying a Unity Color; it only fixes the reported type to SignalTypes.Color and forwards
 * its two constructors.
 */
using System;
using UnityEngine;

namespace GarreDex.Signals
{
    [Serializable]
    public class ColorSignal : GenericSignal<Color>
    {
        public override SignalTypes SignalType => SignalTypes.Color;

        public ColorSignal() : base() { }
        public ColorSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }
    }
}
