// Portal Hopper host: does the engine's part for the viewer. It builds the start scene as the player
// would load it, hands on the command line and runs frames; the viewer's own code does the rest.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using CaldaLia.HopperCore;
using CaldaLia.Managers;
using CaldaLia.MouseActions;
using CaldaLia.Rig;
using CaldaLia.UI;
using CaldaLia.VRML;
using GarreDex.Core;
using GarreDex.Core.Components;
using GarreDex.Signals;
using Scripts.Serialization;
using Systems.Core.Scripts.RuntimeScripting;

namespace PortalHopper
{
    public static class Program
    {
        /// <summary>
        /// PortalHopper [vrml path or url] [--frames N]: runs about 60 frames a second, N frames
        /// when given.
        /// </summary>
        public static void Main(string[] args)
        {
            int frameIndex = Array.IndexOf(args, "--frames");
            int maxFrames = frameIndex < 0 ? int.MaxValue : int.Parse(args[frameIndex + 1]);
            BuildStartScene(frameIndex < 0 ? args : args.Where((arg, i) => i != frameIndex && i != frameIndex + 1).ToArray());
            for (int frame = 0; frame < maxFrames; frame++)
            {
                Thread.Sleep(16);
                StandInEngine.Frame();
            }
        }

        /// <summary>
        /// The start scene with the viewer's objects and their serialized references; the rig
        /// scene is loaded beside it. As in a scene load, Awake runs once everything is set.
        /// </summary>
        public static void BuildStartScene(string[] args)
        {
            CommandlineParser.CommandLineArgs = new[] { "PortalHopper" }.Concat(args).ToArray();
            SceneManager.sceneLoaded -= MakeSceneObjects;
            SceneManager.sceneLoaded += MakeSceneObjects;

            GameObject hopperProvider = Inactive("HopperProvider");
            hopperProvider.AddComponent<HopperProvider>();
            GameObject managers = Inactive("HopperManagers");
            managers.AddComponent<CommandlineParser>();
            managers.AddComponent<PortalManager>();
            managers.AddComponent<PopupManager>();
            managers.AddComponent<HighlightingManager>();
            managers.AddComponent<MouseGrabber>();
            managers.AddComponent<LauncherPipeClient>();
            GameObject referenceProvider = Inactive("ReferenceProvider");
            var deserializationReferenceProvider = referenceProvider.AddComponent<DeserializationReferenceProvider>();
            Set(deserializationReferenceProvider, "m_HopperReferenceGO", hopperProvider);
            Set(deserializationReferenceProvider, "m_RuntimeScriptingManager", referenceProvider.AddComponent<RuntimeScriptingManager>());
            foreach (GameObject go in new[] { hopperProvider, managers, referenceProvider })
                go.SetActive(true);
            SceneManager.LoadSceneAsync("RigScene", LoadSceneMode.Additive);
        }

        /// <summary>
        /// The objects of the viewer's other scenes, made as each is loaded: the rig, and the
        /// managers of the "GarreDex" loader scene.
        /// </summary>
        private static void MakeSceneObjects(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == "GarreDex")
            {
                foreach (Type type in new[] { typeof(SignalsManager), typeof(SkyboxManager), typeof(AudioManager), typeof(UnloadSceneWatcher), typeof(PortalTarget) })
                    SceneManager.MoveGameObjectToScene(new GameObject(type.Name).AddComponent(type).gameObject, scene);
            }
            if (scene.name != "RigScene")
                return;
            GameObject rig = Inactive("UserRig");
            UserRig userRig = rig.AddComponent<UserRig>();
            userRig.RigPositioner = rig.AddComponent<RigPositioner>();
            userRig.ViewModeSwitcher = rig.AddComponent<ViewModeSwitcher>();
            GameObject head = Child("Camera", rig.transform, new Vector3(0f, 1.7f, 0f));
            head.AddComponent<Camera>();
            head.tag = "MainCamera";
            userRig.HeadTransform = userRig.ViewModeSwitcher.CamTransform = head.transform;
            userRig.LeftHand = Child("LeftHand", rig.transform, new Vector3(-0.3f, 1.2f, 0.3f));
            userRig.RightHand = Child("RightHand", rig.transform, new Vector3(0.3f, 1.2f, 0.3f));
            userRig.AvatarTransform = Child("Avatar", rig.transform, Vector3.zero).transform;
            userRig.ViewModeSwitcher.AvatarGO = Child("AvatarBody", userRig.AvatarTransform, Vector3.zero);
            SceneManager.MoveGameObjectToScene(rig, scene);
            rig.SetActive(true);
        }

        private static GameObject Inactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        private static GameObject Child(string name, Transform parent, Vector3 localPosition)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
