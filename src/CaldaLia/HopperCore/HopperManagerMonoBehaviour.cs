using UnityEngine;

namespace CaldaLia.HopperCore
{
    /// <summary>
    /// Base of the viewer's managers, which make themselves known to HopperRoot.
    /// </summary>
    public abstract class HopperManagerMonoBehaviour<T> : MonoBehaviour where T : HopperManagerMonoBehaviour<T>
    {
        protected void RegisterManager()
        {
            HopperRoot.Register(this);
        }
    }
}
