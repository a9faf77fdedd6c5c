/*
 * Drives a drag from the mouse in three steps. BeginDrag captures the mouse to the target and
 * records the pointer position, UpdateDrag turns the movement since the previous position into one
 * signed amount for the target, and EndDrag releases capture. ShouldProcess is the gate for
 * updates: it needs the left button down, capture still held by the target and the throttle
 * interval elapsed.
 */
using System.Windows;
using System.Windows.Input;

using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    internal sealed class MouseDragManipulator<T> : DragManipulator<T>
        where T: UIElement, IDraggable
    {
        private Point lastPosition;

        public MouseDragManipulator(T target) : base(target)
        {
        }

        private Point LastPosition
        {
            get { return lastPosition; }
            set { lastPosition = value; }
        }

        public bool IsCaptured
        {
            get { return Mouse.Captured == Target; }
        }

        public bool ShouldProcess(MouseEventArgs e)
        {
            return (e.LeftButton == MouseButtonState.Pressed) && IsCaptured && IsUpdateDue;
        }

        public bool BeginDrag()
        {
            if (IsCaptured) return false;

            LastPosition = Mouse.GetPosition(Target);

            // The position is recorded before capture; if capture fails, no drag starts and
            // UpdateDrag keeps returning false.
            if (!Mouse.Capture(Target)) return false;

            Target.Focus();
            return true;
        }

        public bool UpdateDrag()
        {
            if (!IsCaptured) return false;
            var position = Mouse.GetPosition(Target);
            var delta = position - LastPosition;
            LastPosition = position;
            // Rightward and upward motion count as positive because the WPF y axis grows downward,
            // so moving 5 right and 2 down gives 5 - 2 = 3.
            var dragAmount = delta.X - delta.Y;
            Target.ApplyDrag(dragAmount);
            MarkUpdated();
            return true;
        }

        public bool EndDrag()
        {
            if (Mouse.Captured != Target) return false;
            Mouse.Capture(null);
            return true;
        }
    }
}
