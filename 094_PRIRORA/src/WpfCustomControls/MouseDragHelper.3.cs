using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// Turns mouse movement while the mouse is captured into one drag value passed to the target's
    /// ApplyDrag.
    /// </summary>
    internal sealed class MouseDragHelper<T> : DragHelper<T>
        where T : UIElement, IDraggable
    {
        private Point _lastPosition;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseDragHelper{T}" /> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public MouseDragHelper(T element) : base(element)
        { }

        private Point LastPosition
        {
            get { return _lastPosition; }
            set { _lastPosition = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has mouse captured.
        /// </summary>
        public bool HasMouseCaptured
        {
            get { return Mouse.Captured == Target; }
        }

        public bool IsDragStarted(MouseEventArgs e)
        {
            // A drag only counts once at least the throttle threshold has passed since the last
            // update, which limits how often updates happen.
            return e.LeftButton == MouseButtonState.Pressed && HasMouseCaptured && IsDirty;
        }

        /// <summary>
        /// Generates the start delta.
        /// </summary>
        /// <returns>Whether the action was successful.</returns>
        public bool StartDrag()
        {
            if (HasMouseCaptured) return false;

            // The start point is read before capture so that the first UpdateDrag measures
            // movement from where the press happened.
            LastPosition = Mouse.GetPosition(Target);
            if (!Mouse.Capture(Target)) return false;

            Target.Focus();
            return true;
        }

        /// <summary>
        /// Updates the delta using the current mouse position.
        /// </summary>
        /// <returns>Whether the action was successful.</returns>
        public bool UpdateDrag()
        {
            if (!HasMouseCaptured) return false;

            var currentPosition = Mouse.GetPosition(Target);
            var offset = currentPosition - LastPosition;
            LastPosition = currentPosition;

            double xOffset = offset.X, yOffset = offset.Y;

            // Both axes fold into one value: moving right or up makes it larger, so a move of (+3,
            // -2) gives 5.
            double angle = xOffset - yOffset;

            Target.ApplyDrag(angle);

            UpdateTimestamp();
            return true;
        }

        /// <summary>
        /// Executes teh post-drag implementation.
        /// </summary>
        /// <returns>Whether the action was successful.</returns>
        public bool EndDrag()
        {
            if (Mouse.Captured != Target) return false;
            Mouse.Capture(null);
            return true;
        }
    }
}
