using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PRIRORA.GUIUtils.HelperClasses;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Scrolls content by touch along Orientation, either following the finger or, in PageMode,
    /// animating one viewport per gesture; the CanScroll properties report which directions have
    /// content left.
    /// </summary>
    public class TouchScrollablePagedContentControl : ContentControl
    {
        private static readonly GuiSeverityTraceSource s_trace
            = new GuiSeverityTraceSource("TouchScrollablePagedContentControl", SourceLevels.Error);

        // Dependencies to properties needed for pages and scrolling
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof (Orientation), typeof (TouchScrollablePagedContentControl),
                new PropertyMetadata(Orientation.Vertical));

        public static readonly DependencyProperty CanScrollLeftProperty =
            DependencyProperty.Register("CanScrollLeft", typeof (bool), typeof (TouchScrollablePagedContentControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty CanScrollRightProperty =
            DependencyProperty.Register("CanScrollRight", typeof (bool), typeof (TouchScrollablePagedContentControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty CanScrollUpProperty =
            DependencyProperty.Register("CanScrollUp", typeof (bool), typeof (TouchScrollablePagedContentControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty CanScrollDownProperty =
            DependencyProperty.Register("CanScrollDown", typeof (bool), typeof (TouchScrollablePagedContentControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty PageModeProperty =
            DependencyProperty.Register("PageMode", typeof (bool), typeof (TouchScrollablePagedContentControl),
                new PropertyMetadata(false));

        // Internal properties needed
        private readonly object m_sync = new object();
        private ScrollViewer m_scrollViewer;
        private Point m_anchorPoint;
        private double m_hOrgOffset;
        private double m_vOrgOffset;

        private DispatcherTimer m_scrollingTimer;
        private static readonly TimeSpan s_timerTickInterval = TimeSpan.FromMilliseconds(50);
        /// <summary>
        /// A page scroll starts only after the drag or wheel delta exceeds 5 units along the active
        /// axis.
        /// </summary>
        private const double PageScrollStartThreshold = 5.0;
        /// <summary>
        /// With 50 ms ticks and 5 steps a page scroll takes about 250 ms.
        /// </summary>
        private const int NumTimerTicksForPageScroll = 5;
        private double m_scrollIncrement;
        private double m_offsetTarget;

        /// <summary>
        /// Triggers the "automatic" overriding of the default style key based on the derived type name
        /// </summary>
        static TouchScrollablePagedContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TouchScrollablePagedContentControl),
                new FrameworkPropertyMetadata(typeof(TouchScrollablePagedContentControl)));
        }

        public TouchScrollablePagedContentControl()
        {
            m_scrollingTimer = new DispatcherTimer {Interval = s_timerTickInterval};
            m_scrollingTimer.Tick += ScrollTimerTickHandler;
        }

        #region Page Scrolling methods. Used for assigning scrolled content in consumer

        /// <summary>
        /// Determines if the content is being scroll horizontally or vertically
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Indicates if the user can scroll left (horizontally)
        /// </summary>
        public bool CanScrollLeft
        {
            get { return (bool) GetValue(CanScrollLeftProperty); }
            set { SetValue(CanScrollLeftProperty, value); }
        }

        /// <summary>
        /// Indicates if the user can scroll right (horizontally)
        /// </summary>
        public bool CanScrollRight
        {
            get { return (bool) GetValue(CanScrollRightProperty); }
            set { SetValue(CanScrollRightProperty, value); }
        }

        /// <summary>
        /// Indicates if the user can scroll up (vertically)
        /// </summary>
        public bool CanScrollUp
        {
            get { return (bool) GetValue(CanScrollUpProperty); }
            set { SetValue(CanScrollUpProperty, value); }
        }

        /// <summary>
        /// Indicates if the user can scroll down (vertically)
        /// </summary>
        public bool CanScrollDown
        {
            get { return (bool) GetValue(CanScrollDownProperty); }
            set { SetValue(CanScrollDownProperty, value); }
        }

        /// <summary>
        /// Indicates if page mode should be used (scroll content one viewport width/height at a time)
        /// </summary>
        public bool PageMode
        {
            get { return (bool) GetValue(PageModeProperty); }
            set { SetValue(PageModeProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ControlTemplate template = Template;
            if (template == null)
                return;

            GetScrollViewer(template);
        }

        private void GetScrollViewer(ControlTemplate controlTemplate)
        {
            // Get a reference to PART_ScrollViewer that is inside our template
            m_scrollViewer = controlTemplate.FindName("PART_ScrollViewer", this) as ScrollViewer;

            if (m_scrollViewer == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "TouchScrollablePagedContentControl expecting PART_ScrollViewer!");
            }
            else
            {
                // Capture when the scroll viewer changes so we can track the content scroll state (current extents/offset)
                m_scrollViewer.ScrollChanged += TheScrollViewerOnScrollChanged;
            }
        }

        /// <summary>
        /// Handles the scroll viewer control scroll changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Determine the state of the content control scroll based on the event args
            if (Orientation == Orientation.Horizontal)
            {
                // The 0.01 tolerance absorbs floating-point error in offsets, so a scroll resting
                // at an end reports no further movement that way.
                var canScroll = e.ExtentWidth > e.ViewportWidth;

                CanScrollLeft = canScroll && e.HorizontalOffset > 0.01;
                var hDistFromEndOfContent = Math.Abs(e.HorizontalOffset + e.ViewportWidth - e.ExtentWidth);
                CanScrollRight = canScroll && hDistFromEndOfContent > 0.01;
            }
            else
            {
                var canScroll = e.ExtentHeight > e.ViewportHeight;

                CanScrollUp = canScroll && e.VerticalOffset > 0.01;
                var vDistFromEndOfContent = Math.Abs(e.VerticalOffset + e.ViewportHeight - e.ExtentHeight);
                CanScrollDown = canScroll && vDistFromEndOfContent > 0.01;
            }

            // Reset to the start of content if the content changed - so the display reflects the new content
            if (!(e.ExtentWidthChange.Equals(0d) && e.ExtentHeightChange.Equals(0d)))
            {
                lock (m_sync)
                {
                    if (m_scrollingTimer.IsEnabled)
                    {
                        m_scrollingTimer.Stop();
                        m_scrollViewer.ScrollToHorizontalOffset(0);
                        m_scrollViewer.ScrollToVerticalOffset(0);
                    }
                }
            }
        }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            // Overrides the Sliding/Scrolling effect recognized in changing scroll dialogs
            e.Handled = true;
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            base.OnPreviewTouchDown(e);

            // Need to make sure this gets the first touch data in case the control
            // is scrolled; if this element does not have the first touch data
            // touch events are missed/ignored (captured elements needed)
            ScrollStart(e.GetTouchPoint(this).Position);
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            // Another element already holds the touch, so this control neither captures nor passes
            // the event to the base handler.
            if (e.TouchDevice.Captured != null)
                return;

            CaptureTouch(e.TouchDevice);
            base.OnTouchDown(e);
        }

        protected override void OnPreviewTouchMove(TouchEventArgs e)
        {
            base.OnPreviewTouchMove(e);

            // Ignore touch move if click or source was a listboxitem or textbox
            var myListBox = e.OriginalSource.GetType();
            // Exact type matches only: a subclass of these controls does not stop the drag here.
            if (myListBox == typeof(CapturingListBoxItem))
            {
                return;
            }
            var myTextBox = e.OriginalSource.GetType();
            if (myTextBox == typeof(PriroraTextBox))
            {
                return;
            }
            var myRadioButton = e.OriginalSource.GetType();
            if (myRadioButton == typeof (PriroraRadioButton))
            {
                return;
            }
            var myCheckBox = e.OriginalSource.GetType();
            if (myCheckBox == typeof (PriroraCheckBox))
            {
                return;
            }

            // Only move if this element has the preview touch event captured
            if (!Equals(e.TouchDevice.Captured, this))
                return;

            // Proceed with page/scrolling when the preview touch is captured
            ScrollMove(e.GetTouchPoint(this).Position);
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            ReleaseTouchCapture(e.TouchDevice);
            base.OnPreviewTouchUp(e);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (PageMode)
            {
                // Wheel Delta is positive when rolling away from the user, so it pages left or up;
                // it is passed for both axes and only the one matching Orientation is used.
                ScrollToPageByTouch(-e.Delta, -e.Delta);
            }
            base.OnPreviewMouseWheel(e);
        }

        /// <summary>
        /// The anchor and both original offsets are taken together so later deltas measure from
        /// touch-down, not from the previous move.
        /// </summary>
        private void ScrollStart(Point touchY)
        {
            m_anchorPoint = touchY;
            m_hOrgOffset = m_scrollViewer.HorizontalOffset;
            m_vOrgOffset = m_scrollViewer.VerticalOffset;
        }

        private void ScrollMove(Point newPosition)
        {
            // Deltas are anchor minus current, so moving the finger left or up is positive and
            // scrolls right or down.
            var deltaX = m_anchorPoint.X - newPosition.X;
            var deltaY = m_anchorPoint.Y - newPosition.Y;

            if (PageMode)
            {
                ScrollToPageByTouch(deltaX, deltaY);
            }
            else
            {
                ScrollByTouch(deltaX, deltaY);
            }
        }

        /// <summary>
        /// Scrolls one page (viewport width/height) when paging mode is enabled
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        private void ScrollToPageByTouch(double deltaX, double deltaY)
        {
            // While a page animation runs, further moves in the same gesture are ignored, so one
            // drag turns a single page.
            if (!m_scrollingTimer.IsEnabled)
            {
                lock(m_sync)
                {
                    // Only start a scroll if the movement exceeds the start threshold
                    if (Orientation == Orientation.Horizontal && Math.Abs(deltaX) > PageScrollStartThreshold)
                    {
                        StartHorizontalPageScroll(deltaX);
                        return;
                    }

                    if (Math.Abs(deltaY) > PageScrollStartThreshold)
                    {
                        StartVerticalPageScroll(deltaY);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the timer that scrolls the content one viewport width
        /// </summary>
        /// <param name="delta"></param>
        private void StartHorizontalPageScroll(double delta)
        {
            var viewportWidth = m_scrollViewer.ViewportWidth;
            // Each tick moves a fifth of the viewport: a 400-wide viewport steps by 80.
            m_scrollIncrement = viewportWidth/NumTimerTicksForPageScroll;

            if (CanScrollRight && (delta > 0))
            {
                m_offsetTarget = m_scrollViewer.HorizontalOffset + viewportWidth;
                // The target is capped at extent minus viewport, the largest offset ScrollViewer
                // allows, so the final tick lands at the end of the content.
                if (m_offsetTarget > m_scrollViewer.ExtentWidth - viewportWidth)
                {
                    m_offsetTarget = m_scrollViewer.ExtentWidth - viewportWidth;
                }
                m_scrollingTimer.Start();
            }
            else if (CanScrollLeft && (delta < 0))
            {
                m_offsetTarget = m_scrollViewer.HorizontalOffset - viewportWidth;
                // Negated so the ticks move toward the smaller offset.
                m_scrollIncrement = -m_scrollIncrement;
                if (m_offsetTarget < 0)
                {
                    m_offsetTarget = 0;
                }
                m_scrollingTimer.Start();
            }
        }

        /// <summary>
        /// Starts the timer that scrolls the content one viewport height
        /// </summary>
        /// <param name="delta"></param>
        private void StartVerticalPageScroll(double delta)
        {
            var viewportHeight = m_scrollViewer.ViewportHeight;
            m_scrollIncrement = viewportHeight/NumTimerTicksForPageScroll;

            if (CanScrollDown && (delta > 0))
            {
                m_offsetTarget = m_scrollViewer.VerticalOffset + viewportHeight;
                if (m_offsetTarget > m_scrollViewer.ExtentHeight - viewportHeight)
                {
                    m_offsetTarget = m_scrollViewer.ExtentHeight - viewportHeight;
                }
                m_scrollingTimer.Start();
            }
            else if (CanScrollUp && (delta < 0))
            {
                m_offsetTarget = m_scrollViewer.VerticalOffset - viewportHeight;
                m_scrollIncrement = -m_scrollIncrement;
                if (m_offsetTarget < 0)
                {
                    m_offsetTarget = 0;
                }
                m_scrollingTimer.Start();
            }
        }

        private void ScrollTimerTickHandler(object sender, EventArgs e)
        {
            lock (m_sync)
            {
                // A tick already queued when the timer was stopped must not move the content.
                if (!m_scrollingTimer.IsEnabled)
                    return;

                // Scroll the content in increments requiring NumTimerTicksForPageScroll to scroll one page (viewport width/height)
                double actualOffset;
                if (Orientation == Orientation.Horizontal)
                {
                    actualOffset = m_scrollViewer.HorizontalOffset;
                    // Once the remaining distance is within one step, the last tick jumps to the
                    // exact target and stops, so rounding cannot overshoot: offset 0, target 400,
                    // step 80 lands at 400 on the fifth tick.
                    if (Math.Abs(Math.Abs(actualOffset - m_offsetTarget))
                        > Math.Abs(m_scrollIncrement))
                    {
                        m_scrollViewer.ScrollToHorizontalOffset(actualOffset + m_scrollIncrement);
                    }
                    else
                    {
                        m_scrollViewer.ScrollToHorizontalOffset(m_offsetTarget);
                        m_scrollingTimer.Stop();
                    }
                }
                else
                {
                    actualOffset = m_scrollViewer.VerticalOffset;
                    if (Math.Abs(Math.Abs(actualOffset - m_offsetTarget))
                        > Math.Abs(m_scrollIncrement))
                    {
                        m_scrollViewer.ScrollToVerticalOffset(actualOffset + m_scrollIncrement);
                    }
                    else
                    {
                        m_scrollViewer.ScrollToVerticalOffset(m_offsetTarget);
                        m_scrollingTimer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Pans the content by the touch movement (non paging mode)
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        private void ScrollByTouch(double deltaX, double deltaY)
        {
            // Only the axis of Orientation pans; movement along the other axis is ignored.
            if (Orientation == Orientation.Horizontal)
            {    // Allow panning horizontally
                m_scrollViewer.ScrollToHorizontalOffset(m_hOrgOffset + deltaX);
            }
            else
            {    // Allow panning vertically
                m_scrollViewer.ScrollToVerticalOffset(m_vOrgOffset + deltaY);
            }
        }
        #endregion
    }
}
