using UnityEngine;
using CaldaLia.Rig;

namespace CaldaLia.VRML
{
    /// <summary>
    /// Where the visitor enters a location: the load puts it on the start point.
    /// </summary>
    public class PortalTarget : MonoBehaviour
    {
        public void EnterWorldAfterDeserialize(Transform target)
        {
            UserRig.Instance.RigPositioner?.SetUserPositionAndForwardDirection(target.position, target.forward);
        }
    }
}
