// Stand-in for the XR Interaction Toolkit's content samples (UnityEngine.XR.Content.Interaction.XRKnob, XRSlider): not their code, only the members this project calls.
using UnityEngine.Events;
using UnityEngine.XR.Interaction.Toolkit.Interactables;

namespace UnityEngine.XR.Content.Interaction
{
    /// <summary>
    /// Setting value raises onValueChange. Nothing is grabbed or turned, so the range, handle and
    /// colliders are taken and not used.
    /// </summary>
    public class XRKnob : XRBaseInteractable
    {
        private float m_Value;

        public UnityEvent<float> onValueChange { get; } = new UnityEvent<float>();

        public float value
        {
            get => m_Value;
            set { m_Value = value; onValueChange.Invoke(value); }
        }

        public void SetRotationRange(float minAngle, float maxAngle) { }
        public void SetAngleIncrement(float increment) { }
        public void SetHandle(Transform handle) { }
        public void SetColliders(Collider[] colliders) { }
    }

    /// <summary>
    /// As XRKnob: value in 0..1 along the travel between the position range.
    /// </summary>
    public class XRSlider : XRBaseInteractable
    {
        private float m_Value;

        public UnityEvent<float> onValueChange { get; } = new UnityEvent<float>();

        public float value
        {
            get => m_Value;
            set { m_Value = value; onValueChange.Invoke(value); }
        }

        public void SetPositionRange(float minPosition, float maxPosition) { }
        public void SetHandle(Transform handle) { }
        public void SetColliders(Collider[] colliders) { }
    }
}
