/*
 * A signal carrying a string value, tagged SignalTypes.String so that connectors route it as a
 * string.
 */
namespace GarreDex.Signals
{
    [System.Serializable]
    public class StringSignal : GenericSignal<string>
    {
        public override SignalTypes SignalType => SignalTypes.String;

        public StringSignal() { }
        public StringSignal(string name, bool alwaysInvoke) : base(name, alwaysInvoke) { }
    }
}
