/*
 * Four serializable modes; Ghost is 2, Grabbable 3, unlike ScreenDataTypes.
 */
using System;

namespace GarreDex.Core.Components
{
    [Serializable]
    public enum VisualObjectTypes
    {
        Solid = 0,
        SolidAndTeleport = 1,
        Ghost = 2,
        Grabbable = 3,
    }
}
