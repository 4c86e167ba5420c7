/*
 * Lets the user drag a dialog by one of its child elements: the manipulator is attached to that
 * element but moves the element's parent. A left-button press captures the pointer and records
 * where inside the parent it was grabbed. Pointer moves then reposition the parent through
 * style.left and style.top. Release ends the drag and frees the capture.
 */
namespace GarreDex.Nodes.Manipulators
{
    using UnityEngine;
    using UnityEngine.UIElements;

    public class DialogDragger : PointerManipulator
    {
        int m_PointerId;
        bool m_DraggingTitle;
        private Vector2 m_PointerOffset;

        public DialogDragger() : base()
        {
            // -1 means no pointer has been captured yet.
            m_PointerId = -1;
            activators.Add(new ManipulatorActivationFilter { button = MouseButton.LeftMouse });
            m_DraggingTitle = false;
        }

        protected override void RegisterCallbacksOnTarget()
        {
            target.RegisterCallback<PointerDownEvent>(OnPointerDown);
            target.RegisterCallback<PointerMoveEvent>(OnPointerMove);
            target.RegisterCallback<PointerUpEvent>(OnPointerUp);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            target.UnregisterCallback<PointerDownEvent>(OnPointerDown);
            target.UnregisterCallback<PointerMoveEvent>(OnPointerMove);
            target.UnregisterCallback<PointerUpEvent>(OnPointerUp);
        }

        protected void OnPointerDown(PointerDownEvent e)
        {
            // A second press during a drag is swallowed, so it cannot restart the drag or reach
            // other handlers.
            if (m_DraggingTitle){
                e.StopImmediatePropagation();
                return;}

            if (!CanStartManipulation(e))
                return;
            InitializeDragTitle(e);
        }

        protected void OnPointerMove(PointerMoveEvent e)
        {
            if (!m_DraggingTitle || !target.HasPointerCapture(m_PointerId))
                return;

            DragTitle(e);
        }

        protected void OnPointerUp(PointerUpEvent e)
        {
            if (!m_DraggingTitle
            || !target.HasPointerCapture(m_PointerId)
            || !CanStopManipulation(e))
                return;

            EndDragTitle(e);
        }

        private void InitializeDragTitle(PointerDownEvent e)
        {
            m_PointerId = e.pointerId;
            m_DraggingTitle = true;
            target.CapturePointer(m_PointerId);
            // The offset keeps the grabbed point under the pointer. Pressing at (300, 200) on a
            // parent laid out at (250, 180) gives (50, 20), so a later move to (400, 260) sets
            // left to 350 and top to 240.
            m_PointerOffset = new Vector2(e.position.x - target.parent.layout.x, e.position.y - target.parent.layout.y);
            e.StopPropagation();

        }

        private void DragTitle(PointerMoveEvent e)
        {
            target.parent.style.left = e.position.x - m_PointerOffset.x;
            target.parent.style.top = e.position.y - m_PointerOffset.y;
            e.StopPropagation();
        }
        
        private void EndDragTitle(PointerUpEvent e)
        {
            m_DraggingTitle = false;
            target.ReleasePointer(m_PointerId);
            e.StopPropagation();
        }

    }
}
