using System;

namespace GarreDex.Signals
{
    /// <summary>
    /// One bit per signal type, so a connector can allow several; Unknown (no bit) allows none.
    /// </summary>
    [Flags]
    public enum SignalTypes
    {
        Unknown  = 0,
        Boolean  = 1 << 0,
        Int      = 1 << 1,
        Float    = 1 << 2,
        String   = 1 << 3,
        Object   = 1 << 4,
        Vector2  = 1 << 5,
        Vector3  = 1 << 6,
        Vector4  = 1 << 7,
        Color    = 1 << 8,
        Input    = 1 << 9,
        Teleport = 1 << 10,
    }
}
