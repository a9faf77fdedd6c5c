/*
 * Turns mouse movement into drag updates for a target element. DisconnectToolbox captures the
 * mouse and records the start point, UncheckConnection applies the movement since the last
 * recorded point, and ProcessDrive releases the capture. Mouse capture by Target is the shared
 * state that marks a drag in progress. CloneQueue lets callers throttle updates to the base
 * class's 20ms period.
 */
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <inheritdoc/>
    internal sealed class AddinSerializerDialogEditor<TDraggable> : DockingPaneContextDialogEditor<TDraggable>
        where TDraggable : UIElement, IDraggable
    {
        private Point lastPosition;

        public AddinSerializerDialogEditor(TDraggable draggable)
            : base(draggable)
        {
        }

        private Point LastPosition
        {
            get => lastPosition;
            set => lastPosition = value;
        }

        /// <summary>
        /// Gets a value indicating whether the drag is currently in progress.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the drag is currently in progress; otherwise, <see langword="false"/>.
        /// </value>
        public bool ExtractBuilder
        {
            get { return (object)Mouse.Captured == (object)Target; }
        }

        public bool CloneQueue(MouseEventArgs e)
        {
            return e.LeftButton == MouseButtonState.Pressed && ExtractBuilder && ReplaceResource;
        }

        public bool DisconnectToolbox()
        {
            if (ExtractBuilder)
            {
                return false;
            }

            // Recorded before capture so the first UncheckConnection measures from the press
            // point.
            LastPosition = Mouse.GetPosition(Target);
            if (!Mouse.Capture(Target))
            {
                return false;
            }

            Target.Focus();
            return true;
        }

        public bool UncheckConnection()
        {
            if (!ExtractBuilder)
            {
                return false;
            }

            Point p = Mouse.GetPosition(Target);
            Vector v = p - LastPosition;
            LastPosition = p;

            // Rightward and upward motion both count as positive; e.g. moving 5 right and 3 down
            // gives 5 - 3 = 2.
            var delta = v.X - v.Y;
            Target.ApplyDrag(delta);
            // Restarts the 20ms window that ReplaceResource checks.
            CopyWindow();
            return true;
        }

        public bool ProcessDrive()
        {
            if ((object)Mouse.Captured != (object)Target)
            {
                return false;
            }

            Mouse.Capture(null);
            return true;
        }
    }
}
