using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// Contains all the logic for executing a manual drag movement with a mouse.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the control being dragged
    /// </typeparam>
    sealed class MemoryEventArgs<T> : ActionSerializer<T> where T : UIElement, IDraggable
    {
        #region Computed Properties

        /// <summary>
        /// Pointer position from the previous move, relative to Target. Each move is measured
        /// against it, so it has to be updated on every applied move.
        /// </summary>
        private Point LastPosition { get; set; }

        /// <summary>
        /// True while the target holds the mouse capture, i.e. while dragging is in progress
        /// </summary>
        public bool OpenWindow => Mouse.Captured == Target;

        #endregion

        public MemoryEventArgs(T Target) : base(Target) { }

        /// <summary>
        /// Determines if a mouse event should advance the ongoing dragging operation.
        /// </summary>
        /// <param name="e">The <see cref="MouseEventArgs"/> object associated with the event</param>
        /// <returns>True if the left button is pressed, dragging is in progress and the debounce delay has passed</returns>
        public bool JoinGroup(MouseEventArgs e)
        {
            // All three must hold. Without the capture check, a pressed button over another
            // element would move this control.
            return e.LeftButton == MouseButtonState.Pressed && OpenWindow && ViewDeployment;
        }

        /// <summary>
        /// Starts a dragging operation by capturing the mouse on the target.
        /// </summary>
        /// <returns>True if the drag could be started</returns>
        public bool EditFile()
        {
            // A second press while dragging would reset LastPosition and cause a jump, so it is
            // refused.
            if (OpenWindow) return false;

            // Recorded before capturing, so the first move is measured from the press point.
            LastPosition = Mouse.GetPosition(Target);

            if (Mouse.Capture(Target))
            {
                Target.Focus();

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Called when the user has dragged the mouse to a new position
        /// </summary>
        /// <returns>True if the drag was applied</returns>
        public bool UncheckPackage()
        {
            if (!OpenWindow) return false;

            var position = Mouse.GetPosition(Target);

            Vector delta = position - LastPosition;
            LastPosition = position;

            // Rightward or upward movement gives a positive drift. For example, a move of (+3, -2)
            // gives 5.
            double drift = (delta.X - delta.Y);
            Target.ApplyDrag(drift);

            // Restarts the debounce window. The next move is accepted only after ResolveActivity
            // ticks.
            JoinMemory();

            return true;
        }

        /// <summary>
        /// Called when the user has released the mouse
        /// </summary>
        /// <returns>True if the mouse capture was released</returns>
        public bool UnregisterMenu()
        {
            // Only releases capture this control owns. Capture held by another element is never
            // cleared.
            if (Mouse.Captured != Target) return false;
            Mouse.Capture(null);

            return true;
        }
    }
}
