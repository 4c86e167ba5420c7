using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using CaldaLia.HopperCore;
using CaldaLia.VRML;

namespace CaldaLia.Managers
{
    /// <summary>
    /// Opens portals: reads a vrml from a path or url and runs the load process of the first
    /// protocol in it that the viewer can load.
    /// </summary>
    public class PortalManager : HopperManagerMonoBehaviour<PortalManager>
    {
        /// <summary>
        /// Parameters that outlive the location, shared with the locations' logic.
        /// </summary>
        public class PersistentParameters
        {
            public Dictionary<string, string> Params = new Dictionary<string, string>();
        }

        public PersistentParameters PersistentParams { get; } = new PersistentParameters();

        /// <summary>
        /// The vrml opened last, or the one from the command line before any is opened.
        /// </summary>
        public string CurrentVrmlUrl { get; private set; }

        private void Awake()
        {
            RegisterManager();
        }

        private void Start()
        {
            CurrentVrmlUrl = HopperRoot.Get<CommandlineParser>()?.VrmlUrl;
            if (!string.IsNullOrEmpty(CurrentVrmlUrl))
                LoadPortal(CurrentVrmlUrl);
        }

        public void LoadPortal(string url)
        {
            StartCoroutine(LoadPortalRoutine(url));
        }

        private IEnumerator LoadPortalRoutine(string url)
        {
            CurrentVrmlUrl = url;
            string vrmlText;
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError($"Could not read the vrml {url}: {request.error}");
                    yield break;
                }
                vrmlText = request.downloadHandler.text;
            }

            Portal portal = VRMLFileHelper.ReadPortal(vrmlText);
            if (portal.Protocols.Count == 0)
            {
                Debug.LogError($"The vrml {url} holds no protocol this viewer can load.");
                yield break;
            }

            portal.Protocols[0].CreateLoadProcess(portal).Start();
        }
    }
}
