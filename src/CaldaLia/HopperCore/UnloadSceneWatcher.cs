using UnityEngine;
using UnityEngine.Events;

namespace CaldaLia.HopperCore
{
    /// <summary>
    /// Tells its listeners when the scene it stands in is unloaded.
    /// </summary>
    public class UnloadSceneWatcher : MonoBehaviour
    {
        public UnityEvent UnloadEvent = new UnityEvent();

        private void OnDestroy()
        {
            UnloadEvent.Invoke();
        }
    }
}
