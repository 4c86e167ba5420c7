/*
 * Exposes a Unity Camera, a placement call, and a move-or-rotate event.
 */
using UnityEngine;

namespace GarreDex.Core.Plugins
{
    public interface ICameraController
    {
        Camera Camera { get; }
        void PlaceCameraBehindStartPosition();
        event System.Action OnCameraMovedOrRotated;
    }
}
