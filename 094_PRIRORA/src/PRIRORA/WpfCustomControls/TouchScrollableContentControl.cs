/*
 * Lets a finger drag pan the content of the template's PART_ScrollViewer vertically.
 * OnApplyTemplate looks the viewer up by name. Each touch then takes three steps. The preview
 * handler captures the device if it is free and stores an anchor. OnTouchDown decides whether this
 * touch may scroll. Each OnTouchMove sets the offset from the anchor. OnTouchUp releases the
 * capture, and boundary feedback is marked handled so no overscroll effect runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    public class TouchScrollableContentControl : ContentControl
    {
        /// <summary>
        /// Touch Y in this control's coordinates at touch-down. Together with _mVerticalOffset it
        /// is the fixed anchor for every move, so each move sets an absolute offset rather than
        /// adding to the previous one.
        /// </summary>
        private double _mTouchY;
        private double _mVerticalOffset;
        private ScrollViewer _mTheScrollViewer;
        /// <summary>
        /// Recomputed on every touch-down; true keeps OnTouchMove from scrolling until the next
        /// touch.
        /// </summary>
        private bool m_scrollDisabled;

        /// <summary>
        /// Triggers the "automatic" overriding of the default style key based on the derived type name
        /// </summary>
        static TouchScrollableContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TouchScrollableContentControl),
                new FrameworkPropertyMetadata(typeof(TouchScrollableContentControl)));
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
            _mTheScrollViewer = controlTemplate.FindName("PART_ScrollViewer", this) as ScrollViewer;

            if (_mTheScrollViewer == null)
            {
                Console.WriteLine("Error: TouchScrollableContentControl expecting PART_ScrollViewer!");
            }
        }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            // This suppresses the overscroll animation bounce effect
            // reminder : OvershootAnimation & GlowAnimation

            e.Handled = true;
        }


        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            base.OnPreviewTouchDown(e);

            if (e.TouchDevice.Captured == null)
            {
                // SubTree capture sends this device's later events to this control or its
                // descendants. A capture already held by another element is left alone.
                e.TouchDevice.Capture(this, CaptureMode.SubTree);
            }

            ScrollStart(_mTheScrollViewer, e.GetTouchPoint(this).Position.Y);
        }

        /// <summary>
        /// Scrolling is allowed only when the nearest ScrollViewer above the touched element is
        /// PART_ScrollViewer itself. A touch inside a nested ScrollViewer, or a source that is not
        /// a UIElement, yields another viewer or null and disables scrolling.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);

            // Check if the user clicked on the regular contents, and if so
            // allow scrolling. If not, do not allow scrolling
            m_scrollDisabled = FindAncestor(e.OriginalSource as UIElement) !=
                                _mTheScrollViewer;
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            base.OnTouchMove(e);

            if (!m_scrollDisabled)
            {
                Scroll(_mTheScrollViewer, e);
            }
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            ReleaseTouchCapture(e.TouchDevice);
            base.OnTouchUp(e);
        }

        private void ScrollStart(ScrollViewer scrollViewer, double touchY)
        {
            _mTouchY = touchY;
            _mVerticalOffset = scrollViewer.VerticalOffset;
        }


        /// <summary>
        /// Walks up the visual tree, starting with source itself, and returns the first
        /// ScrollViewer met. Returns null if there is none or source is null.
        /// </summary>
        private ScrollViewer FindAncestor(UIElement source)
        {
            ScrollViewer ancestor = null;

            DependencyObject sourceAncestor = source;
            while (sourceAncestor != null)
            {
                if (sourceAncestor is ScrollViewer)
                {
                    ancestor = sourceAncestor as ScrollViewer;
                    break;
                }

                sourceAncestor = VisualTreeHelper.GetParent(sourceAncestor);
            }

            return ancestor;
        }

        private void Scroll(ScrollViewer scrollViewer, TouchEventArgs touchEventArgs)
        {
            Point p = touchEventArgs.GetTouchPoint(this).Position;

            // Moving the finger up raises the offset. Example: anchor Y 200 with offset 50 and the
            // finger at 170 gives deltaY 30 and target offset 80.
            double deltaY = _mTouchY - p.Y;
            double scrollPos = _mVerticalOffset + deltaY;
            scrollViewer.ScrollToVerticalOffset(scrollPos);

            // Handled keeps the move from bubbling on to ancestor elements.
            touchEventArgs.Handled = true;
        }
    }
}
