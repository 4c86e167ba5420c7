/*
 * Four serializable modes; Grabbable is 2 and Ghost is 3.
 */
using System;

namespace GarreDex.Core.Components
{
    [Serializable]
    public enum ScreenDataTypes
    {
        Solid = 0,
        SolidAndTeleport = 1,
        Grabbable = 2,
        Ghost = 3,
    }
}
