using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using CaldaLia.Avatar;
using CaldaLia.HopperCore;

namespace CaldaLia.Rig
{
    /// <summary>
    /// The visitor: head, hands and avatar, and the parts that move the rig and switch its view.
    /// </summary>
    public class UserRig : SingletonMonoBehaviour<UserRig>
    {
        public ViewModeSwitcher ViewModeSwitcher;
        public RigPositioner RigPositioner;
        public Transform HeadTransform;
        public GameObject LeftHand;
        public GameObject RightHand;
        public Transform AvatarTransform;
        public RuntimeAnimatorController NpcAnimatorController;
        public UnityEvent AfterTeleportEvent = new UnityEvent();

        /// <summary>
        /// Puts the avatar of AvatarSettings.global on the rig. The built-in avatar has no link and
        /// is on the rig already; any other is the prefab of that name in the asset bundle at its link.
        /// </summary>
        public void LoadAvatar()
        {
            if (!string.IsNullOrEmpty(AvatarSettings.global.PrivateAvatarUri))
                StartCoroutine(LoadAvatarFromBundle(AvatarSettings.global));
        }

        private IEnumerator LoadAvatarFromBundle(AvatarSettings avatarSettings)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(avatarSettings.PrivateAvatarUri))
            {
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError($"Could not load the avatar {avatarSettings.PrivateAvatarUri}: {request.error}");
                    yield break;
                }
                AssetBundleCreateRequest bundleRequest = AssetBundle.LoadFromMemoryAsync(request.downloadHandler.data);
                yield return bundleRequest;
                var prefab = bundleRequest.assetBundle.LoadAsset(avatarSettings.PrivateAvatarPrefabName) as GameObject;
                Destroy(ViewModeSwitcher.AvatarGO);
                ViewModeSwitcher.AvatarGO = Instantiate(prefab, AvatarTransform);
                bundleRequest.assetBundle.Unload(false);
            }
        }
    }
}
