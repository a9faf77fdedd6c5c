using PRIRORA.WpfCustomControls.Modification;
using System.Windows;
using System.Windows.Input;
namespace WpfCustomControls
{
    /// <summary>
    /// Mouse drag handler: it captures the mouse on the target and turns pointer movement into one
    /// drag value.
    /// </summary>
    internal sealed class PageSetServerLayout<T>
        : SolutionAttributeServerLayout<T> where T : UIElement, IDraggable
    {
        #region Member variables

        private Point _lastPosition;
        #endregion


        /// <summary>
        /// Declares an instance of the PageSetServerLayout class for the specified element.
        /// </summary>
        public PageSetServerLayout(T target) : base(target)
        {
        }


        /// <summary>
        /// Gets or sets the last known location of the mouse.
        /// </summary>
        private Point LastPosition
        {
            get { return _lastPosition; }
            set { _lastPosition = value; }
        }


        /// <summary>
        /// Gets a value indicating whether the dragged element has the mouse captured.
        /// </summary>
        public bool CleanAddin => ReferenceEquals(Mouse.Captured, Target);


        /// <summary>
        /// Gets a value indicating whether a mouse move should be applied as a drag.
        /// </summary>
        public bool AttachNode(MouseEventArgs e) => e.LeftButton == MouseButtonState.Pressed && CleanAddin && ExitActivator;


        /// <summary>
        /// Captures the mouse and starts dragging.
        /// </summary>
        public bool InsertSymbol()
        {
            // A capture that is already held is not restarted, so LastPosition keeps its value.
            if (CleanAddin) return false;

            // The start point is read before capture so the first delta is measured from where the
            // press happened.
            LastPosition = Mouse.GetPosition(Target);

            if (!Mouse.Capture(Target)) return false;

            // Capture succeeded, so the target takes keyboard focus as well.
            Target.Focus();

            return true;
        }


        /// <summary>
        /// Applies the mouse movement since the last position as a drag.
        /// </summary>
        public bool CheckMenuItem()
        {
            if (!CleanAddin) return false;

            Point mousePosition = Mouse.GetPosition(Target);

            Vector delta = mousePosition-LastPosition;
            // The position is updated on every applied move, so each drag uses only the movement
            // since the previous one.
            LastPosition = mousePosition;

            // Right and up both increase the drag because screen Y grows downward; for example a
            // move of (+3, -2) gives 5.
            double drag = delta.X-delta.Y;

            Target.ApplyDrag(drag);
            SortReference();

            return true;
        }


        /// <summary>
        /// Releases the mouse capture and stops dragging.
        /// </summary>
        public bool NavigateDialog()
        {
            // Capture is released only when the target holds it, so capture held by another
            // element is left untouched.
            if (!ReferenceEquals(Mouse.Captured, Target)) return false;

            Mouse.Capture(null);

            return true;
        }
    }
}
