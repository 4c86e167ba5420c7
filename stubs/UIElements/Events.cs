// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements events and manipulators): not Unity's code, only the members this project calls.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in T>(T evt);

    public class EventBase
    {
        // Events go to the element's own callbacks only, so there is no propagation to stop.
        public void StopPropagation() { }
        public void StopImmediatePropagation() { }
    }

    public class ChangeEvent<T> : EventBase
    {
        public T previousValue { get; set; }
        public T newValue { get; set; }
    }

    public class PointerEventBase : EventBase
    {
        public int pointerId { get; set; }
        public int button { get; set; }
        public Vector3 position { get; set; }
    }

    public class PointerDownEvent : PointerEventBase { }
    public class PointerMoveEvent : PointerEventBase { }
    public class PointerUpEvent : PointerEventBase { }

    public enum MouseButton { LeftMouse }

    public struct ManipulatorActivationFilter
    {
        public MouseButton button;
    }

    public abstract class Manipulator
    {
        private VisualElement m_Target;

        public VisualElement target
        {
            get => m_Target;
            set
            {
                if (m_Target != null)
                    UnregisterCallbacksFromTarget();
                m_Target = value;
                if (m_Target != null)
                    RegisterCallbacksOnTarget();
            }
        }

        protected abstract void RegisterCallbacksOnTarget();
        protected abstract void UnregisterCallbacksFromTarget();
    }

    public abstract class PointerManipulator : Manipulator
    {
        public List<ManipulatorActivationFilter> activators { get; } = new List<ManipulatorActivationFilter>();

        /// <summary>
        /// Only the button is compared; Unity's activation filter also checks modifier keys and
        /// click count.
        /// </summary>
        protected bool CanStartManipulation(PointerEventBase e) => activators.Exists(a => (int)a.button == e.button);
        protected bool CanStopManipulation(PointerEventBase e) => CanStartManipulation(e);
    }
}
