/*
 * Turns a mouse drag on the target into one scalar per move, passed to ApplyDrag. BeginDrag
 * captures the mouse and records the start point. ContinueDrag converts each move into an amount
 * and restamps the update time. EndDrag releases the capture.
 */
using PRIRORA.WpfCustomControls.Modification;
using System.Windows;
using System.Windows.Input;

namespace WpfCustomControls
{
    sealed internal class MouseDragHelper<T> : DragHelperBase<T>
        where T : UIElement, IDraggable
    {

        private
        Point lastPosition;

        
        public MouseDragHelper(T target)
            : base(target)
        {

        }

        
        private
        Point LastPosition
        {
            get => lastPosition;
            set => lastPosition = value;
        }

        
        public
        bool
        IsCaptured => Mouse.Captured == Target;


        /// <summary>
        /// True only while the left button is held, the target owns capture, and the base interval
        /// has elapsed since the last update.
        /// </summary>
        public bool ShouldUpdate(MouseEventArgs e) =>
            e.LeftButton == MouseButtonState.Pressed && IsCaptured && base.IsUpdateDue;


        
        public bool BeginDrag()
        {
            if (IsCaptured)
                return false; // Ignore if already captured

            // Recorded before capture, so the first ContinueDrag measures from the press point.
            LastPosition = Mouse.GetPosition(Target);

            if (!Mouse.Capture(Target))
                return false; // Capture failed

            Target.Focus();

            return true;
        }


        public bool ContinueDrag()
        {
            if (!IsCaptured)
                return false; // Ignore if not captured

            var position = Mouse.GetPosition(Target);

            var delta = position - LastPosition;

            LastPosition = position;

            // Screen Y grows downward, so moving right or up both add; for example, 5 right and 3
            // down gives 5 - 3 = 2.
            var amount = delta.X - delta.Y;

            Target.ApplyDrag(amount);

            base.MarkUpdated();

            return true;
        }


        public bool EndDrag()
        {
            if (Mouse.Captured != Target)
                return false; // Ignore if already released

            Mouse.Capture(null); // Release the mouse capture

            return true;

        }

    }

}
