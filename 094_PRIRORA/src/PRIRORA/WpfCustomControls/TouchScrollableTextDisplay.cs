/*
 * A text box whose template's PART_ScrollViewer is panned vertically by touch drag. It uses the
 * same anchor arithmetic as TouchScrollableContentControl but has no nested-viewer check, so every
 * move over it scrolls. Preview touch-down captures the device when free and records the anchor,
 * each touch move sets the offset, and touch-up releases the capture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    public class TouchScrollableTextDisplay : TextBox
    {
        /// <summary>
        /// Touch Y and viewer offset recorded at touch-down. Every move is measured from these, not
        /// from the previous move.
        /// </summary>
        private double _mTouchY;
        private double _mVerticalOffset;
        private ScrollViewer _mTheScrollViewer;
       
        /// <summary>
        /// Triggers the "automatic" overriding of the default style key based on the derived type name
        /// </summary>
        static TouchScrollableTextDisplay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TouchScrollableTextDisplay),
                new FrameworkPropertyMetadata(typeof(TouchScrollableTextDisplay)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ControlTemplate controlTemplate = Template;
            if (controlTemplate == null)
                return;

            GetScrollViewer(controlTemplate);
        }

        private void GetScrollViewer(ControlTemplate controlTemplate)
        {
            // Get a reference to PART_ScrollViewer that is inside our template
            _mTheScrollViewer = controlTemplate.FindName("PART_ScrollViewer", this) as ScrollViewer;

            if (_mTheScrollViewer == null)
            {
                Console.WriteLine("Error: TouchScrollableTextDisplay expecting PART_ScrollViewer!");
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
            if (e.TouchDevice.Captured == null)
            {
                // Capture is taken only when no element holds this device, so an outer capturing
                // control keeps it.
                e.TouchDevice.Capture(this, CaptureMode.SubTree);
            }

            ScrollStart(_mTheScrollViewer, e.GetTouchPoint(this).Position.Y);
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            base.OnTouchMove(e);

            Scroll(_mTheScrollViewer, e);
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

        private void Scroll(ScrollViewer scrollViewer, TouchEventArgs touchEventArgs)
        {
            Point p = touchEventArgs.GetTouchPoint(this).Position;

            // Example: anchor Y 120 with offset 0 and the finger at 80 gives deltaY 40, a target
            // offset of 40. A finger below the anchor gives a negative delta that scrolls back up.
            double deltaY = _mTouchY - p.Y;
            double scrollPos = _mVerticalOffset + deltaY;
            scrollViewer.ScrollToVerticalOffset(scrollPos);

            // Handled stops the move from bubbling to the text box's ancestors.
            touchEventArgs.Handled = true;
        }
    }
}
