/*
 * Starts highlighting a Transform with optional outline, icon and color; stopping takes only that
 * same Transform.
 */
using UnityEngine;

namespace GarreDex.Core.Hopper
{
    public interface IHopperHighlightingSystem
    {
        void StartHighlighting(Transform target, bool useOutline, Texture2D icon = null);

        void StartHighlighting(Transform target, bool useOutline, Texture2D icon, Color color);

        void StopHighlighting(Transform target);
    }
}
