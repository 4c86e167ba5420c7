using UnityEngine;

namespace CaldaLia.Rig
{
    /// <summary>
    /// Teleports the rig: the visitor stands at the position and looks along the level forward.
    /// </summary>
    public class RigPositioner : MonoBehaviour
    {
        public void SetUserPositionAndForwardDirection(Vector3 position, Vector3 forward)
        {
            transform.SetPositionAndRotation(position, Quaternion.LookRotation(new Vector3(forward.x, 0f, forward.z)));
            UserRig.Instance.AfterTeleportEvent.Invoke();
        }
    }
}
