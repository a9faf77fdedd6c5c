namespace PRIRORA.WpfCustomControls
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// A <see cref="Thumb"/> control that provides touch interaction with a <see cref="ScrollBar"/>
    /// </summary>
    public class DragableThumb : Thumb
    {
        /// <summary>
        /// Backing store for the original horizontal offset
        /// </summary>
        private double _originalHorizontalOffset;

        /// <summary>
        /// Backing store for the original horizontal touch point position.
        /// </summary>
        private double _originalHorizontalTouchPosition;

        /// <summary>
        /// The device id for the touch interaction.
        /// </summary>
        private int _touchDeviceId;

        /// <summary>
        /// Initializes a new instance of the <see cref="DragableThumb"/> class.
        /// </summary>
        public DragableThumb()
        {
        }

        /// <summary>
        /// Gets a reference to the associated <see cref="ScrollViewer"/>
        /// </summary>
        /// <returns>The reference scroll viewer</returns>
        private ScrollViewer GetScrollViewer()
        {
            // Only a thumb inside a ScrollBar template that itself sits inside a ScrollViewer
            // template is found; otherwise touch does nothing extra.
            if (TemplatedParent is ScrollBar scrollBar && scrollBar.TemplatedParent is ScrollViewer scrollViewer)
            {
                return scrollViewer;
            }
            return null;
        }

        /// <summary>
        /// Called when the user begins a touch interaction on the control
        /// </summary>
        /// <param name="e">The touch event information</param>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            // Stored so moves from other fingers are ignored during the drag.
            _touchDeviceId = e.TouchDevice.Id;
            ScrollViewer scrollViewer;
            if ((scrollViewer = GetScrollViewer()) != null)
            {
                _originalHorizontalOffset = scrollViewer.HorizontalOffset;
                // The start is measured in scroll viewer coordinates so later moves are compared
                // in the same frame.
                _originalHorizontalTouchPosition = e.GetTouchPoint(scrollViewer).Position.X;
                CaptureTouch(e.TouchDevice);
            }
        }

        /// <summary>
        /// Called when the user moves their touch while interacting with the control
        /// </summary>
        /// <param name="e">The touch event info</param>
        protected override void OnTouchMove(TouchEventArgs e)
        {
            base.OnTouchMove(e);
            ScrollViewer scrollViewer;
            if ((scrollViewer = GetScrollViewer()) != null && _touchDeviceId == e.TouchDevice.Id)
            {
                double newHorizontalTouchPosition = e.GetTouchPoint(scrollViewer).Position.X;
                // Finger travel is scaled by extent over viewport width; with an extent of 2000
                // and width 500, a 10 unit move scrolls 40.
                scrollViewer.ScrollToHorizontalOffset(_originalHorizontalOffset + ((newHorizontalTouchPosition - _originalHorizontalTouchPosition) * scrollViewer.ExtentWidth / scrollViewer.ActualWidth));
            }
        }
    }
}
