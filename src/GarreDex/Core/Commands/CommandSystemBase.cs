using UnityEngine;
using GarreDex.Core.Plugins;

namespace GarreDex.Core.Commands
{
    /// <summary>
    /// Scene singleton that runs commands; only the first instance to awake becomes Instance.
    /// </summary>
    public abstract class CommandSystemBase : MonoBehaviour
    {
        public static CommandSystemBase Instance { get; private set; }

        public abstract void ExecuteCommand(Command command);

        /// <summary>
        /// Unity lifecycle event
        /// </summary>
        private void Awake()
        {
            // set static instance, don't lazy load, it's used elsewhere
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Unity lifecycle event
        /// </summary>
        private void OnDestroy()
        {
            // Clears the static reference only when this object owns it, so destroying a duplicate
            // leaves the live instance in place.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
