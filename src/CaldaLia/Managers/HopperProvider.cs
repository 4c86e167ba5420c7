/*
 * Exposes the user rig, popups, highlighting, mouse handling and location changes through one
 * MonoBehaviour that itself implements IHopperReference, IRig and IHopperHighlightingSystem.
 * Popups, highlighting, AR mode, mouse handling and location loading are forwarded to components
 * fetched with HopperRoot.Get at call time, while pose queries and rig objects are read from the
 * UserRig singleton. Nothing is cached between calls, so each call sees whatever HopperRoot or
 * UserRig holds at that moment.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using CaldaLia.HopperCore;
using CaldaLia.MouseActions;
using CaldaLia.Rig;
using CaldaLia.UI;
using CaldaLia.UI.Elements;
using CaldaLia.Utils;
using GarreDex.Core;
using GarreDex.Core.Hopper;
using Object = UnityEngine.Object;

namespace CaldaLia.Managers
{
    public class HopperProvider : HopperManagerMonoBehaviour<HopperProvider>, IHopperReference, IRig, IHopperHighlightingSystem
    {
        /// <summary>
        /// RegisterManager runs in Awake, which Unity calls before any Start on the scene's
        /// objects.
        /// </summary>
        private void Awake()
        {
            RegisterManager();
        }

        /// <summary>
        /// Both properties return this object, so a caller holding only IHopperReference reaches
        /// the rig and highlighting members below on the same instance.
        /// </summary>
        public IRig Rig => this;
        public IHopperHighlightingSystem HopperHighlightingSystem => this;


        public void RestoreCanMove()
        {
            HopperRoot.Get<MouseGrabber>().RestoreCanMove();
        }

        public void SetARMode(bool isOn)
        {
            HopperRoot.Get<ViewModeSwitcher>().ActivateARMode(isOn);
        }

        public IMouseHandler MouseHandler => HopperRoot.Get<IMouseHandler>();

        public void ChangeLocation(string locationPath)
        {
            HopperRoot.Get<PortalManager>().LoadPortal(locationPath);
        }

        /// <summary>
        /// Falls back to Vector3.zero when the view mode switcher is null, so a caller cannot tell
        /// a missing switcher from a user standing at the origin.
        /// </summary>
        public Vector3 GetPosition() 
            => UserRig.Instance.ViewModeSwitcher == null ? Vector3.zero : UserRig.Instance.ViewModeSwitcher.PlayerGroundPosition;


        public Vector3 GetForward() 
            => UserRig.Instance.ViewModeSwitcher == null ? Vector3.zero : UserRig.Instance.ViewModeSwitcher.CamTransform.forward;


        /// <summary>
        /// The null-conditional call makes this do nothing when the rig has no positioner.
        /// </summary>
        public void SetAvatarPosition(Vector3 position, Vector3 forward)
        {
            UserRig.Instance.RigPositioner?.SetUserPositionAndForwardDirection(position, forward);
        }


        public Vector3 GetHeadPosition() 
            => UserRig.Instance.HeadTransform == null ? Vector3.zero : UserRig.Instance.HeadTransform.position;


        /// <summary>
        /// Returns Euler angles in degrees, e.g. a head turned a quarter right reads (0, 90, 0); a
        /// missing head gives Vector3.zero.
        /// </summary>
        public Vector3 GetHeadRotation() 
            => UserRig.Instance.HeadTransform == null ? Vector3.zero : UserRig.Instance.HeadTransform.rotation.eulerAngles;


        public Vector3 GetGazeDirection() 
            => UserRig.Instance.HeadTransform == null ? Vector3.zero : UserRig.Instance.HeadTransform.forward;


        /// <summary>
        /// The hand getters follow one pattern: position, Euler rotation in degrees or forward
        /// vector of that hand's transform, or Vector3.zero when the hand object is null.
        /// </summary>
        public Vector3 GetLeftHandPosition() 
            => UserRig.Instance.LeftHand == null ? Vector3.zero : UserRig.Instance.LeftHand.transform.position;


        public Vector3 GetLeftHandRotation() 
            => UserRig.Instance.LeftHand == null ? Vector3.zero : UserRig.Instance.LeftHand.transform.rotation.eulerAngles;


        public Vector3 GetLeftHandDirection() 
            => UserRig.Instance.LeftHand == null ? Vector3.zero : UserRig.Instance.LeftHand.transform.forward;


        public Vector3 GetRightHandPosition() 
            => UserRig.Instance.RightHand == null ? Vector3.zero : UserRig.Instance.RightHand.transform.position;


        public Vector3 GetRightHandRotation() 
            => UserRig.Instance.RightHand == null ? Vector3.zero : UserRig.Instance.RightHand.transform.rotation.eulerAngles;


        public Vector3 GetRightHandDirection() 
            => UserRig.Instance.RightHand == null ? Vector3.zero : UserRig.Instance.RightHand.transform.forward;

        /// <summary>
        /// Each tuple becomes one text button in the given order, with Item1 as its label and Item2
        /// as its click callback; no tuples gives an empty button array. The three Show methods
        /// differ only in the PopupPriorities value they pass.
        /// </summary>
        public void ShowInfoPopup(string title, string message, params (string, Action)[] buttons)
        {
            Button[] arrayButtons = new Button[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                arrayButtons[i] = Button.CreateTextButton(
                    text: buttons[i].Item1,
                    onClick: buttons[i].Item2);
            }
            Popup popup = new Popup(PopupPriorities.High, title, message, arrayButtons);
            HopperRoot.Get<PopupManager>().ShowPopup(popup);
        }
        
        public void ShowWarningPopup(string title, string message, params (string, Action)[] buttons)
        {
            Button[] arrayButtons = new Button[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                arrayButtons[i] = Button.CreateTextButton(
                    text: buttons[i].Item1,
                    onClick: buttons[i].Item2);
            }
            Popup popup = new Popup(PopupPriorities.Medium, title, message, arrayButtons);
            HopperRoot.Get<PopupManager>().ShowPopup(popup);
        }
        
        public void ShowErrorPopup(string title, string message, params (string, Action)[] buttons)
        {
            Button[] arrayButtons = new Button[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                arrayButtons[i] = Button.CreateTextButton(
                    text: buttons[i].Item1,
                    onClick: buttons[i].Item2);
            }
            Popup popup = new Popup(PopupPriorities.Low, title, message, arrayButtons);
            HopperRoot.Get<PopupManager>().ShowPopup(popup);
        }

        /// <summary>
        /// The ?. makes the call do nothing when HopperRoot returns no HighlightingManager.
        /// </summary>
        public void StartHighlighting(Transform target, bool useOutline, Texture2D icon = null)
        {
            HopperRoot.Get<HighlightingManager>()?.StartHighlighting(target, useOutline, icon);
        }


        public void StartHighlighting(Transform target, bool useOutline, Texture2D icon, Color color)
        {
            HopperRoot.Get<HighlightingManager>()?.StartHighlighting(target, useOutline, icon, color);
        }


        public void StopHighlighting(Transform target)
        {
            HopperRoot.Get<HighlightingManager>()?.StopHighlighting(target);
        }

        /// <summary>
        /// Unlike the Vector3 getters, these accessors hand back the rig objects themselves, with
        /// no zero or null fallback.
        /// </summary>
        public GameObject Head() => 
            UserRig.Instance.AvatarTransform.gameObject;

        public GameObject LeftHand() => 
            UserRig.Instance.LeftHand;

        public GameObject RightHand() => 
            UserRig.Instance.RightHand;

        public GameObject Body() => 
            UserRig.Instance.ViewModeSwitcher.AvatarGO;

        /// <summary>
        /// Adds to the rig's after-teleport UnityEvent; RemoveListener matches by delegate, so
        /// UnregisterTeleport needs the same delegate instance.
        /// </summary>
        public void RegisterTeleport(UnityAction action) => 
            UserRig.Instance.AfterTeleportEvent.AddListener(action);


        public void UnregisterTeleport(UnityAction action) => 
            UserRig.Instance.AfterTeleportEvent.RemoveListener(action);

        public RuntimeAnimatorController NpcAnimatorController() => 
            UserRig.Instance.NpcAnimatorController;
    }
}
