/*
 * Turns mouse movement while the left button is held into scalar adjustments on a draggable
 * element. ExitPackage records the press point and captures the mouse, InsertControl applies each
 * movement through ApplyDrag, and FormatStream releases capture. Holding mouse capture is the only
 * drag state. ListMemory gates moves on the left button, that capture, and the base class's
 * minimum interval between updates.
 */
using System.Windows.Input;
using System.Windows;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    internal sealed class DiskScopeViewOptions<T> : IconInvokerViewOptions<T> where T : UIElement, IDraggable
    {
        public DiskScopeViewOptions(T target) : base(target)
        {
        }

        private Point LastPosition { get; set; }

        /// <summary>
        /// True while the mouse is captured by the target, which marks a drag in progress.
        /// </summary>
        public bool IncreaseProject => Mouse.Captured == this.Target;

        public bool ListMemory(MouseEventArgs e)
        {
            return e.LeftButton == MouseButtonState.Pressed && IncreaseProject && InsertEmulator;
        }

        public bool ExitPackage()
        {
            if (IncreaseProject)
            {
                return false;
            }

            // The position is stored before capture so that the first move is measured from the
            // press point.
            LastPosition = Mouse.GetPosition(Target);
            if (!Mouse.Capture(Target))
            {
                return false;
            }
            this.Target.Focus();

            return true;
        }

        public bool InsertControl()
        {
            if (!IncreaseProject)
            {
                return false;
            }

            Point currentPosition = Mouse.GetPosition(Target);
            Vector action = currentPosition - LastPosition;
            LastPosition = currentPosition;

            // Rightward and upward motion both increase the value. For example, moving 5 right and
            // 3 up (Y −3) gives 5 − (−3) = 8.
            double delta = action.X - action.Y;
            Target.ApplyDrag(delta);

            // Restarting the timestamp makes InsertEmulator false until the interval passes again.
            CopyCondition();
            return true;
        }

        public bool FormatStream()
        {
            if (Mouse.Captured != this.Target)
            {
                return false;
            }

            Mouse.Capture(null);

            return true;
        }
    }
}
