using System;
using UnityEngine;
using UnityEngine.Events;

namespace GarreDex.Core.Hopper
{
    /// <summary>
    /// Provides utility methods related to the rig, such as 
    /// retrieving avatar information or controlling movement and rotation.
    /// Since the game's rig cannot be directly accessed, this interface provides 
    /// a way to interact with it without breaking encapsulation.
    /// </summary>
    public interface IHopperReference
    {
        // --------------------------------------
        // hopper world management methods
        // --------------------------------------

        /// <summary>
        /// Changes the location to the given VRML file path.
        /// </summary>
        void ChangeLocation(string VrmlFilePath);

        // --------------------------------------
        // Popup system methods
        // --------------------------------------
        void ShowInfoPopup(string title, string message, params (string, Action)[] buttons);
        /// <summary>
        /// Takes the same (label, action) button tuples as the info popup; with no tuples the popup
        /// shows no caller buttons.
        /// </summary>
        void ShowWarningPopup(string title, string message, params (string, Action)[] buttons);
        /// <summary>
        /// Error variant, with the same button tuple form as the info and warning popups.
        /// </summary>
        void ShowErrorPopup(string title, string message, params (string, Action)[] buttons);

        // ------------------------------------------
        // rig and player related methods
        // ------------------------------------------

        IRig Rig { get; }

        /// <summary>
        /// Highlights transforms in the hopper view through the highlighting system.
        /// </summary>
        IHopperHighlightingSystem HopperHighlightingSystem { get; }

        /// <summary>
        /// Lets the player move again once a block on movement is lifted.
        /// </summary>
        void RestoreCanMove();

        /// <summary>
        /// Sets the hopper mode to AR.
        /// When on, rendering is attached to the player object (camera).
        /// When off, the camera is a true metaspace camera.
        /// </summary>
        void SetARMode(bool isOn);
    }
}
