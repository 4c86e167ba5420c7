using UnityEngine;

namespace GarreDex.Core
{
    /// <summary>
    /// The base class for special scene objects that react to being selected and deselected.
    /// </summary>
    public abstract class SpecialSceneObject : MonoBehaviour
    {
        /// <summary>
        /// Called when the object is selected.
        /// </summary>
        public abstract void StartSelection();

        public abstract void EndSelection();
    }
}
