using UnityEngine;
using CaldaLia.HopperCore;

namespace CaldaLia.Rig
{
    /// <summary>
    /// Switches the rig between the metaspace view and AR, where rendering follows the player's camera.
    /// </summary>
    public class ViewModeSwitcher : HopperManagerMonoBehaviour<ViewModeSwitcher>
    {
        public Transform CamTransform;
        public GameObject AvatarGO;

        public bool IsARMode { get; private set; }

        /// <summary>
        /// The point on the rig's floor below the camera.
        /// </summary>
        public Vector3 PlayerGroundPosition => new Vector3(CamTransform.position.x, transform.position.y, CamTransform.position.z);

        private void Awake()
        {
            RegisterManager();
        }

        public void ActivateARMode(bool isOn)
        {
            IsARMode = isOn;
            Debug.Log("AR mode " + (isOn ? "on" : "off"));
        }
    }
}
