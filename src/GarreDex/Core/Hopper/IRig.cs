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
    public interface IRig
    {
        // ---------------
        // position
        // ---------------
        
        Vector3 GetPosition();
        /// <summary>
        /// Returns a direction. Use it with GetPosition as the forward argument of
        /// SetAvatarPosition.
        /// </summary>
        Vector3 GetForward();

        /// <summary>
        /// Teleports the player and reinitializes the rig.
        /// </summary>
        void SetAvatarPosition(Vector3 position, Vector3 forward);


        // ---------------


        Vector3 GetHeadPosition();
        /// <summary>
        /// Returned as a Vector3, so callers read it as angles, not as a Quaternion.
        /// </summary>
        Vector3 GetHeadRotation();
        /// <summary>
        /// The gaze is a direction, unlike GetHeadRotation.
        /// </summary>
        Vector3 GetGazeDirection();

        /// <summary>
        /// Each hand returns the same triple as the head: a position, a rotation vector and a
        /// pointing direction.
        /// </summary>
        Vector3 GetLeftHandPosition();
        Vector3 GetLeftHandRotation();
        Vector3 GetLeftHandDirection();

        Vector3 GetRightHandPosition();
        Vector3 GetRightHandRotation();
        Vector3 GetRightHandDirection();

        // Gets the body parts of the avater

        GameObject Head();
 
        /// <summary>
        /// The same hand object that the left hand position and rotation getters describe.
        /// </summary>
        GameObject LeftHand();

        GameObject RightHand();

        /// <summary>
        /// The avatar's body object, separate from the head and the hands.
        /// </summary>
        GameObject Body();

        /// <summary>
        /// Registers a Unity Action that is called when the avatar teleports.
        /// </summary>
        void RegisterTeleport(UnityAction action);

        /// <summary>
        /// Unregisters a Unity Action from teleport notifications.
        /// </summary>
        void UnregisterTeleport(UnityAction action);


        /// <summary>
        /// The controller that non-player characters use to animate.
        /// </summary>
        RuntimeAnimatorController NpcAnimatorController();
    }
}
