/*
 * Drives a pressable 3D button from two input paths: trigger contacts from a finger collider, and
 * direct push calls through InvokePush. The finger's depth is measured against a plane at the
 * bottom transform. That depth moves the touch base along its local z axis, and reaching depth
 * zero fires the click, toggle or held callbacks for the current PushMode. An injected color
 * action shows the hover, pressed and normal states. SetTouchBaseTransform and SetBottomTransform
 * must be called before Setup, which measures the rest distance that the depth-to-position mapping
 * relies on, and timed coroutines restore the color and touch base after a click.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GarreDex.Core.Components
{
    public class ButtonPhysics : MonoBehaviour
    {
        public enum PushMode
        {
            Click,
            Toggle,
            Hold
        }

        /// <summary>
        /// Subtracted from the plane distance so that contact is counted from the finger's surface
        /// rather than from its center.
        /// </summary>
        private const float INDEX_FINGER_TRIGGER_RADIUS = 0.005f;
        /// <summary>
        /// Seconds a click keeps the clicked color and, on the InvokePush path, keeps the touch
        /// base pressed.
        /// </summary>
        private const float CLICKED_COLOR_TIME = 0.5f;

        /// <summary>
        /// Together with m_DeadZone and the touch base z scale, this sets the minimum entry depth.
        /// For example, a z scale of 0.02 gives a threshold of 0.1 * 1 * 0.02 = 0.002, so a finger
        /// entering closer than that to the bottom is ignored until it leaves and enters again.
        /// </summary>
        private float m_InteractionZone = 1f;
        private float m_DeadZone = 0.1f;
        /// <summary>
        /// Set only on trigger enter, so a rejected entry stays rejected for the whole stay.
        /// </summary>
        private bool m_ValidEntering = true;
        private Vector3 m_EnterPoint = Vector3.zero;
        private float m_EnterTime;
        /// <summary>
        /// Delay after entering before stay frames react; it is compared against m_EnterTime.
        /// </summary>
        private float m_HighlightWaitTime;
        private Transform m_TouchBaseTransform;
        /// <summary>
        /// Local z of the touch base at rest, also used as the lower clamp in
        /// ChangeTouchBasePosition.
        /// </summary>
        private float m_TouchBaseDefault;
        private Transform m_BottomTransform;
        private bool m_IsActive = true;
        /// <summary>
        /// Latches after a Click or Toggle press so that one contact fires only once; it is cleared
        /// only on trigger exit.
        /// </summary>
        private bool m_IsClicked;
        private Action m_Clicked;
        private bool m_IsHoverHighlightActive;

        private bool m_IsToggled;
        private Action<bool> m_Toggled;

        private bool m_IsHeld;
        private Action<bool> m_Held;

        private Action<ButtonData.IndicatingColor> m_ChangeIndicatingColor;
        /// <summary>
        /// Non-null while a clicked-color reset is pending; ActivateNormalHighlighting does nothing
        /// during that time.
        /// </summary>
        private Coroutine m_SetColorCoroutine;
        private Coroutine m_SetTouchBasePositionCoroutine;

        /// <summary>
        /// Rest distance in world units between the bottom and the touch base, measured by Setup.
        /// </summary>
        private float m_DistanceBottomToTouchBaseDefault;

        private PushMode m_PushMode = PushMode.Click;

        private bool m_SimulateHolding = false;

        /// <summary>
        /// While a Hold push is being simulated, held callbacks fire with true every frame until
        /// SimulateHolding(false) is called.
        /// </summary>
        private void Update()
        {
            if (m_SimulateHolding && m_IsHeld)
            {
                InvokeHeld();
            }
        }

        internal void RegisterClickedCallback(Action callback)
        {
            m_Clicked += callback;
        }

        internal void DeregisterClickedCallback(Action callback)
        {
            m_Clicked -= callback;
        }

        internal void RegisterToggledCallback(Action<bool> callback)
        {
            m_Toggled += callback;
        }

        internal void DeregisterToggledCallback(Action<bool> callback)
        {
            m_Toggled -= callback;
        }

        internal void RegisterHeldCallback(Action<bool> callback)
        {
            m_Held += callback;
        }

        internal void DeregisterHeldCallback(Action<bool> callback)
        {
            m_Held -= callback;
        }

        internal void SetTouchBaseTransform(Transform transform)
        {
            m_TouchBaseTransform = transform;
            SetTouchBasePositionToDefault();
        }

        internal void SetBottomTransform(Transform transform)
        {
            m_BottomTransform = transform;
        }

        /// <summary>
        /// Reads the world positions of both transforms, so both must be set first and the touch
        /// base must be at rest for this to be the default distance.
        /// </summary>
        internal void Setup()
        {
            m_DistanceBottomToTouchBaseDefault = (m_BottomTransform.position - m_TouchBaseTransform.position).magnitude;
        }

        internal void SetChangeIndicatingColor(Action<ButtonData.IndicatingColor> changeIndicatingColor)
        {
            m_ChangeIndicatingColor = changeIndicatingColor;
        }

        internal void SetIsActive(bool isActive)
        {
            m_IsActive = isActive;
        }

        internal void ChangePushMode(PushMode pushMode)
        {
            m_PushMode = pushMode;
        }

        /// <summary>
        /// Mouse path: skips depth tracking and snaps the touch base to local z 1 as its pressed
        /// position. Click reacts only to mouse down and springs back after CLICKED_COLOR_TIME.
        /// Toggle flips its state on each down, and Hold follows the button state.
        /// </summary>
        public void InvokePush(bool mouseDown)
        {
            switch (m_PushMode)
            {
                case PushMode.Click:
                    if (mouseDown)
                    {
                        InvokeClick();
                        m_TouchBaseTransform.localPosition = new Vector3(m_TouchBaseTransform.localPosition.x, m_TouchBaseTransform.localPosition.y, 1f);
                        if (m_SetTouchBasePositionCoroutine != null)
                        {
                            StopCoroutine(m_SetTouchBasePositionCoroutine);
                        }
                        // Unity does not start coroutines on inactive objects, so in that case the
                        // touch base stays pressed.
                        if (gameObject.activeInHierarchy)
                        {
                            m_SetTouchBasePositionCoroutine = StartCoroutine(SetTouchBaseToDefaultAfterSeconds(CLICKED_COLOR_TIME));
                        }
                    }
                    break;
                case PushMode.Toggle:
                    if (mouseDown)
                    {
                        // Flipped before InvokeToggle so that callbacks receive the new state.
                        m_IsToggled = !m_IsToggled;
                        InvokeToggle();
                        if (m_IsToggled)
                        {
                            m_TouchBaseTransform.localPosition = new Vector3(m_TouchBaseTransform.localPosition.x, m_TouchBaseTransform.localPosition.y, 1f);
                        }
                        else
                        {
                            SetTouchBasePositionToDefault();
                        }
                    }
                    break;
                case PushMode.Hold:
                    m_IsHeld = mouseDown;
                    // A down press starts the per-frame held callbacks through Update; a release
                    // sends one final false.
                    SimulateHolding(mouseDown);
                    if (mouseDown)
                    {
                        m_TouchBaseTransform.localPosition = new Vector3(m_TouchBaseTransform.localPosition.x, m_TouchBaseTransform.localPosition.y, 1f);
                    }
                    else
                    {
                        SetTouchBasePositionToDefault();
                    }
                    break;
            }
        }

        /// <summary>
        /// Releasing also restores the normal color, which is skipped if a clicked-color reset is
        /// still pending.
        /// </summary>
        internal void SimulateHolding(bool value)
        {
            m_SimulateHolding = value;
            if (!value)
            {
                InvokeHeld();
                ActivateNormalHighlighting();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!CheckIfInteractionIsValid(other))
            {
                return;
            }

            m_EnterPoint = other.transform.position;
            m_EnterTime = Time.time;

            var distance = CalculateDistance(other.transform);

            m_ValidEntering = distance >= m_DeadZone * m_InteractionZone * m_TouchBaseTransform.lossyScale.z;
        }

        private void OnTriggerStay(Collider other)
        {
            if (!CheckIfInteractionIsValid(other))
            {
                return;
            }

            if (!m_ValidEntering)
            {
                return;
            }

            // Until the wait time has passed since entry, the stay is ignored entirely.
            if (m_EnterTime + m_HighlightWaitTime <= Time.time)
            {
                if (!m_IsClicked)
                {
                    ActivateHoverHighlighting();
                }

                float distance = CalculateDistance(other.transform);

                // Depth zero means the finger has reached the bottom plane. In Hold mode
                // m_IsClicked stays false, so held callbacks with true repeat on every stay frame
                // at depth zero.
                if (distance <= 0 && !m_IsClicked)
                {
                    // Runs before the invoke switch because it flips the toggle state and sets the
                    // m_IsHeld value that the callbacks report.
                    HandleClickMechanism();

                    switch (m_PushMode)
                    {
                        case PushMode.Click:
                            InvokeClick();
                            break;
                        case PushMode.Toggle:
                            InvokeToggle();
                            break;
                        case PushMode.Hold:
                            InvokeHeld();
                            break;
                    }
                }
                else if (!m_IsClicked)
                {
                    // The finger has not reached the bottom yet, so the touch base follows it.
                    ChangeTouchBasePosition(distance);
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!CheckIfInteractionIsValid(other))
            {
                return;
            }

            ActivateNormalHighlighting();
            SetTouchBasePositionToDefault();

            // Unlatches so that the next contact can click again.
            m_IsClicked = false;

            // Release hold interaction
            if (m_PushMode == PushMode.Hold && m_IsHeld)
            {
                m_IsHeld = false;
                // Invoked directly, so only the held callbacks learn of the release; the color was
                // already reset above.
                m_Held?.Invoke(m_IsHeld);
            }
        }

        /// <summary>
        /// Only the active flag is checked; the collider itself is not examined.
        /// </summary>
        private bool CheckIfInteractionIsValid(Collider other)
        {
            return m_IsActive;
        }

        private void ChangeTouchBasePosition(float distance)
        {
            if (m_TouchBaseTransform != null)
            {
                Vector3 position = m_TouchBaseTransform.localPosition;
                // A zero z scale is replaced by a tiny value to avoid dividing by zero.
                float scale = m_TouchBaseTransform.lossyScale.z == 0 ? 0.00000001f : m_TouchBaseTransform.lossyScale.z;
                // Maps depth to local z: change is 0 at the rest distance and grows as the finger
                // goes deeper. For example, rest 0.02, finger depth 0.01 and scale 0.01 give
                // -(0.01 - 0.02) / 0.01 = 1.
                float change = -(distance - m_DistanceBottomToTouchBaseDefault) / scale;

                // Clamps so that a finger farther away than the rest distance cannot pull the
                // touch base past its default.
                if (change < m_TouchBaseDefault)
                {
                    position.z = m_TouchBaseDefault;
                }
                else
                {
                    position.z = change;
                }

                m_TouchBaseTransform.localPosition = position;
            }
        }

        private float CalculateDistance(Transform other)
        {
            // The plane normal points against the bottom's forward, so points behind the bottom
            // along its forward axis give a positive distance.
            Plane plane = new Plane(-m_BottomTransform.forward, m_BottomTransform.position);
            // For example, a fingertip center 0.02 from the plane gives 0.02 - 0.005 = 0.015; any
            // center within 0.005 is clamped to 0 below.
            float distance = plane.GetDistanceToPoint(other.position) - INDEX_FINGER_TRIGGER_RADIUS;

            if (distance < 0)
            {
                distance = 0;
            }

            return distance;
        }

        private void HandleClickMechanism()
        {
            if (m_PushMode == PushMode.Click)
            {
                m_IsClicked = true;
                // Distance 0 moves the touch base to its deepest position.
                ChangeTouchBasePosition(0);
            }

            else if (m_PushMode == PushMode.Toggle)
            {
                m_IsClicked = true;
                m_IsToggled = !m_IsToggled;
                ChangeTouchBasePosition(0);
            }

            else if (m_PushMode == PushMode.Hold)
            {
                // Hold does not latch m_IsClicked and leaves the touch base where it was.
                m_IsHeld = true;
            }
        }

        private void InvokeClick()
        {
            m_Clicked?.Invoke();
            m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Clicked);

            // Restarting the timer means repeated clicks keep the clicked color until 0.5 seconds
            // after the last one.
            if (m_SetColorCoroutine != null)
            {
                StopCoroutine(m_SetColorCoroutine);
            }

            if (gameObject.activeInHierarchy)
            {
                m_SetColorCoroutine = StartCoroutine(SetNormalHighlightingAfterSeconds(CLICKED_COLOR_TIME));
            }
        }

        private void InvokeToggle()
        {
            m_Toggled?.Invoke(m_IsToggled);
            m_ChangeIndicatingColor?.Invoke(m_IsToggled ? ButtonData.IndicatingColor.Clicked : ButtonData.IndicatingColor.Normal);
        }

        private void InvokeHeld()
        {
            m_Held?.Invoke(m_IsHeld);
            m_ChangeIndicatingColor?.Invoke(m_IsHeld ? ButtonData.IndicatingColor.Clicked : ButtonData.IndicatingColor.Normal);
        }

        private void ActivateHoverHighlighting()
        {
            // Sends the pushed color only once per hover; the flag is cleared by
            // ActivateNormalHighlighting.
            if (m_IsHoverHighlightActive)
            {
                return;
            }

            m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Pushed);
            m_IsHoverHighlightActive = true;
        }

        private void ActivateNormalHighlighting()
        {
            // Keeps the clicked color until its timer ends; the coroutine clears this field before
            // calling back in.
            if (m_SetColorCoroutine != null)
            {
                return;
            }

            if (m_PushMode == PushMode.Toggle)
            {
                // A toggled-on button keeps the clicked color instead of returning to normal.
                m_ChangeIndicatingColor?.Invoke(m_IsToggled ? ButtonData.IndicatingColor.Clicked : ButtonData.IndicatingColor.Normal);
            }
            else
            {
                m_ChangeIndicatingColor?.Invoke(ButtonData.IndicatingColor.Normal);
            }

            m_IsHoverHighlightActive = false;
        }

        private void SetTouchBasePositionToDefault()
        {
            if (m_TouchBaseTransform != null)
            {
                Vector3 position = m_TouchBaseTransform.localPosition;
                position.z = m_TouchBaseDefault;
                m_TouchBaseTransform.localPosition = position;
            }
        }

        private IEnumerator SetNormalHighlightingAfterSeconds(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            // Cleared first so that the following call is not blocked by its own guard.
            m_SetColorCoroutine = null;
            ActivateNormalHighlighting();
        }

        private IEnumerator SetTouchBaseToDefaultAfterSeconds(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            SetTouchBasePositionToDefault();
        }
    }
}
