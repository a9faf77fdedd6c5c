/*
 * Lays out and drives a two-thumb fader whose thumbs share one slider value. ListOptions turns
 * that value, the range and the control width into the internal RepeaterWidth and RightThumbMargin
 * properties whenever the slider loads, resizes or changes value, or the centered mode flips.
 * Three kinds of drag exist: either thumb by touch, the right thumb by mouse, and a two-finger
 * manipulation. Each stores the slider value at the start of the gesture, then passes a pixel
 * difference to HandleRepeaterDragging. HandleRepeaterDragging scales that difference to the range
 * and writes the result to the data context's ControlPosition. While a finger is down, the mouse
 * handlers are ignored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PRIRORA.WpfCustomControls;
using PRIRORA.UIFramework.Assigner;


namespace PRIRORA.GUIFramework.Assigner
{
	/// <summary>
	/// Interaction logic for DualFaderView.xaml
	/// </summary>
	public partial class DualFaderView : UserControl
    {
        public DualFaderView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Changing the centered mode switches the formulas used in ListOptions, so the callback
        /// recomputes the layout at once.
        /// </summary>
        public static readonly DependencyProperty IsCenteredFaderProperty = DependencyProperty.Register(
            "IsCenteredFader", typeof(bool), typeof(DualFaderView), new PropertyMetadata(false, (o, e) => ((DualFaderView)o).ListOptions()));

        public bool IsCenteredFader
		{
			get { return (bool)GetValue(IsCenteredFaderProperty); }
            set { SetValue(IsCenteredFaderProperty, value); }
		}

        public static readonly DependencyProperty FaderEnclosingGridBrushProperty =
            DependencyProperty.Register("FaderEnclosingGridBrush", typeof(Brush), typeof(DualFaderView), new PropertyMetadata(null));

        public Brush FaderEnclosingGridBrush
        {
            get { return (Brush)GetValue(FaderEnclosingGridBrushProperty); }
            set { SetValue(FaderEnclosingGridBrushProperty, value); }
        }

        public static readonly DependencyProperty DisplayAutoLabelProperty =
            DependencyProperty.Register("DisplayAutoLabel", typeof(bool), typeof(DualFaderView), new PropertyMetadata(true));
        
        public bool DisplayAutoLabel
        {
            get { return (bool)GetValue(DisplayAutoLabelProperty); }
            set { SetValue(DisplayAutoLabelProperty, value); }
        }

        public static readonly DependencyProperty DisplayLAndROnSlidersProperty =
            DependencyProperty.Register("DisplayLAndROnSliders", typeof(bool), typeof(DualFaderView), new PropertyMetadata(true));

        public bool DisplayLAndROnSliders
        {
            get { return (bool)GetValue(DisplayLAndROnSlidersProperty); }
            set { SetValue(DisplayLAndROnSlidersProperty, value); }
        }

        public static readonly DependencyProperty LeftEndstopLabelProperty =
            DependencyProperty.Register("LeftEndstopLabel", typeof(string), typeof(DualFaderView), new PropertyMetadata(string.Empty));

        public string LeftEndstopLabel
        {
            get { return (string)GetValue(LeftEndstopLabelProperty); }
            set { SetValue(LeftEndstopLabelProperty, value); }
        }


        public static readonly DependencyProperty RightEndstopLabelProperty =
            DependencyProperty.Register("RightEndstopLabel", typeof(string), typeof(DualFaderView), new PropertyMetadata(string.Empty));

        public string RightEndstopLabel
        {
            get { return (string)GetValue(RightEndstopLabelProperty); }
            set { SetValue(RightEndstopLabelProperty, value); }
        }


        public static readonly DependencyProperty FaderBackgroundBrushProperty =
                    DependencyProperty.Register("FaderBackgroundBrush", typeof(Brush), typeof(DualFaderView), new PropertyMetadata(null));

        public Brush FaderBackgroundBrush
        {
            get { return (Brush)GetValue(FaderBackgroundBrushProperty); }
            set { SetValue(FaderBackgroundBrushProperty, value); }
        }

        public static readonly DependencyProperty FaderBorderBrushProperty =
                    DependencyProperty.Register("FaderBorderBrush", typeof(Brush), typeof(DualFaderView), new PropertyMetadata(null));

        public Brush FaderBorderBrush
        {
            get { return (Brush)GetValue(FaderBorderBrushProperty); }
            set { SetValue(FaderBorderBrushProperty, value); }
        }
        
        public static readonly DependencyProperty FaderThumbBrushProperty =
                    DependencyProperty.Register("FaderThumbBrush", typeof(Brush), typeof(DualFaderView), new PropertyMetadata(null));

        public Brush FaderThumbBrush
        {
            get { return (Brush)GetValue(FaderThumbBrushProperty); }
            set { SetValue(FaderThumbBrushProperty, value); }
        }

        public static readonly DependencyProperty LeftRepeaterOverlayBrushProperty =
            DependencyProperty.Register("LeftRepeaterOverlayBrush", typeof(Brush), typeof(DualFaderView), new PropertyMetadata(null));

        public Brush LeftRepeaterOverlayBrush
        {
            get { return (Brush)GetValue(LeftRepeaterOverlayBrushProperty); }
            set { SetValue(LeftRepeaterOverlayBrushProperty, value); }
        }

        public static readonly DependencyProperty RightRepeaterOverlayBrushProperty =
            DependencyProperty.Register("RightRepeaterOverlayBrush", typeof(Brush), typeof(DualFaderView), new PropertyMetadata(null));

        public Brush RightRepeaterOverlayBrush
        {
            get { return (Brush)GetValue(RightRepeaterOverlayBrushProperty); }
            set { SetValue(RightRepeaterOverlayBrushProperty, value); }
        }

        /// <summary>
        /// Set only by ListOptions and never negative. It is in pixels and proportional to the
        /// value's distance from the range midpoint, or from zero when IsCenteredFader is true.
        /// </summary>
        internal static readonly DependencyProperty RepeaterWidthProperty =
                    DependencyProperty.Register("RepeaterWidth", typeof(double), typeof(DualFaderView),
                                                new UIPropertyMetadata(0.0));

        /// <summary>
        /// Set only by ListOptions as a margin on the right side only, sized from the slider value;
        /// the other three sides are always zero.
        /// </summary>
        internal static readonly DependencyProperty RightThumbMarginProperty =
            DependencyProperty.Register("RightThumbMargin", typeof(Thickness), typeof(DualFaderView));

        /// <summary>
        /// The slider that raised Loaded. Until it is set, ListOptions and every drag handler do
        /// nothing.
        /// </summary>
        private Slider m_actualSlider;
        /// <summary>
        /// Template part PART_Track, looked up once on the first ListOptions call. Its ActualWidth
        /// sets the pixel-to-value scale in HandleRepeaterDragging.
        /// </summary>
        private Track m_track;
        /// <summary>
        /// Slider value captured at the start of each touch, mouse or manipulation gesture. Each
        /// move computes its result from this value, not from the result of the previous move.
        /// </summary>
        private double m_mouseWhenBeginManipulationTracking;
        /// <summary>
        /// Absolute X distance between the first two manipulators when the manipulation started.
        /// </summary>
        private double m_offsetBetweenManipulators;
        /// <summary>
        /// True from a mouse press on the right thumb until its release.
        /// </summary>
        private bool m_isManipulating;
        /// <summary>
        /// Touch device that last pressed either thumb. Both thumbs share it, and TouchMove ignores
        /// every other device.
        /// </summary>
        private int m_rightMouseTouchID = -1;
        /// <summary>
        /// Pointer X, relative to the slider, at a left-thumb touch. m_rightOldValue holds the same
        /// for a right-thumb touch or mouse press.
        /// </summary>
        private double m_leftOldValue;
        private double m_rightOldValue;
        /// <summary>
        /// True from a thumb's TouchDown to its TouchUp. The mouse handlers return early meanwhile,
        /// so mouse events WPF raises for the same touch do not start a second drag.
        /// </summary>
        private bool m_isTouchDown;

        private void ActualSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ListOptions();
        }

        private void ActualSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ListOptions();
        }

        private void ActualSlider_Loaded(object sender, RoutedEventArgs e)
        {
            m_actualSlider = sender as Slider;
            ListOptions();
        }

        /// <summary>
        /// Recomputes RepeaterWidth and RightThumbMargin from the slider's value and range and this
        /// control's ActualWidth, subtracting 17.5 from each half and 35.0 from the full width.
        /// Centered example: width 235, range -10..10 and value 5 give a repeater of 5 × (117.5 −
        /// 17.5) / 20 = 25 and a margin of 5 × 200 / 40 + 100 = 125.
        /// </summary>
        private void ListOptions()
        {
            Slider actualSlider = m_actualSlider;
            if (actualSlider == null)
                return;
            // Looked up once; later calls reuse the cached track.
            if (m_track == null)
                m_track = (Track)actualSlider.Template.FindName("PART_Track", actualSlider);
            double repeaterWidth, rightThumbMargin;
            if (IsCenteredFader)
            {
                // Centered mode measures from zero and adds the value's share to half the usable
                // width for the margin.
                repeaterWidth = Math.Abs(actualSlider.Value);
                repeaterWidth *= (((ActualWidth / 2) - 17.5) / (actualSlider.Maximum - actualSlider.Minimum));
                rightThumbMargin = Math.Abs(actualSlider.Value) * (ActualWidth - 35.0) /
                                   (2 * (actualSlider.Maximum - actualSlider.Minimum)) + (ActualWidth - 35.0) / 2;
            }
            else
            {
                // Non-centered example: width 235, range 0..10 and value 8 give a repeater of |8 −
                // 5| × 100 / 5 = 60 and a margin of 8 × 200 / 10 = 160.
                repeaterWidth = Math.Abs(actualSlider.Value - (actualSlider.Maximum + actualSlider.Minimum) / 2);
                repeaterWidth *= (((ActualWidth / 2) - 17.5) / ((actualSlider.Maximum - actualSlider.Minimum) / 2));
                rightThumbMargin = Math.Abs(actualSlider.Value) * (ActualWidth - 35.0) /
                                   (actualSlider.Maximum - actualSlider.Minimum);
            }
            // Abs keeps the width non-negative for ordinary ranges; this clamp still guards a
            // negative scale factor, such as a control narrower than its thumbs.
            if (repeaterWidth < 0)
                repeaterWidth = 0;
            SetValue(RepeaterWidthProperty, repeaterWidth);
            SetValue(RightThumbMarginProperty, new System.Windows.Thickness(0, 0, rightThumbMargin, 0));
        }

        /// <summary>
        /// Starts a touch drag on the left thumb. It records the start X and slider value and
        /// remembers the device for TouchMove. It also captures the device so moves keep arriving
        /// after the finger leaves the thumb.
        /// </summary>
        private void m_leftThumb_TouchDown(object sender, TouchEventArgs e)
        {
            Slider actualSlider = m_actualSlider;
            if (actualSlider != null)
            {
                m_isTouchDown = true;
                m_leftOldValue = e.GetTouchPoint(actualSlider).Position.X;
                m_rightMouseTouchID = e.TouchDevice.Id;
                m_mouseWhenBeginManipulationTracking = actualSlider.Value;
                (sender as System.Windows.Controls.Primitives.Thumb).CaptureTouch(e.TouchDevice);
                e.Handled = true;
            }
        }

        private void m_leftThumb_TouchMove(object sender, TouchEventArgs e)
        {
            if (e.TouchDevice.Id == m_rightMouseTouchID)
            {
                Slider actualSlider = m_actualSlider;
                if (actualSlider != null)
                {
                    // Left thumb: moving right gives a positive difference.
                    double difference = e.GetTouchPoint(actualSlider).Position.X - m_leftOldValue;
                    HandleRepeaterDragging(difference);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Releases capture and clears the touch flag so the mouse handlers respond again.
        /// </summary>
        private void m_leftThumb_TouchUp(object sender, TouchEventArgs e)
        {
            m_isTouchDown = false;
            (sender as System.Windows.Controls.Primitives.Thumb).ReleaseAllTouchCaptures();
        }

        /// <summary>
        /// Same as the left-thumb TouchDown, but the start X goes to m_rightOldValue. Both thumbs
        /// share the device id and the start value.
        /// </summary>
        private void m_rightThumb_TouchDown(object sender, TouchEventArgs e)
        {
            Slider actualSlider = m_actualSlider;
            if (actualSlider != null)
            {
                m_isTouchDown = true;
                m_rightOldValue = e.GetTouchPoint(actualSlider).Position.X;
                m_rightMouseTouchID = e.TouchDevice.Id;
                m_mouseWhenBeginManipulationTracking = actualSlider.Value;
                (sender as System.Windows.Controls.Primitives.Thumb).CaptureTouch(e.TouchDevice);
                e.Handled = true;
            }
        }

        private void m_rightThumb_TouchMove(object sender, TouchEventArgs e)
        {
            if (e.TouchDevice.Id == m_rightMouseTouchID)
            {
                Slider actualSlider = m_actualSlider;
                if (actualSlider != null)
                {
                    // The right thumb's sign is reversed, so moving left gives a positive
                    // difference. Example: pressed at X 180 and now at 140 gives 40.
                    double difference = m_rightOldValue - e.GetTouchPoint(actualSlider).Position.X;
                    HandleRepeaterDragging(difference);
                    e.Handled = true;
                }
            }
        }

        private void m_rightThumb_TouchUp(object sender, TouchEventArgs e)
        {
            m_isTouchDown = false;
            (sender as System.Windows.Controls.Primitives.Thumb).ReleaseAllTouchCaptures();
        }

        /// <summary>
        /// Mouse drag of the right thumb, skipped while a touch is down. Capturing the mouse keeps
        /// moves and the release coming to the thumb even when the pointer leaves it.
        /// </summary>
        private void m_rightThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_isTouchDown)
            {
                return;
            }
            Slider actualSlider = m_actualSlider;
            if (actualSlider != null)
            {
                m_rightOldValue = e.GetPosition(actualSlider).X;
                m_isManipulating = true;
                m_mouseWhenBeginManipulationTracking = actualSlider.Value;
                Mouse.Capture(sender as System.Windows.Controls.Primitives.Thumb);
            }
        }

        private void m_rightThumb_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_isTouchDown)
            {
                return;
            }
            if (m_isManipulating)
            {
                Slider actualSlider = m_actualSlider;
                if (actualSlider != null)
                {
                    // Same sign rule as the right-thumb touch drag: moving left gives a positive
                    // difference.
                    double difference = m_rightOldValue - e.GetPosition(actualSlider).X;
                    HandleRepeaterDragging(difference);
                }
            }
        }

        /// <summary>
        /// Ends the mouse drag and releases capture, unless a touch is active.
        /// </summary>
        private void m_rightThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_isTouchDown)
            {
                return;
            }
            m_isManipulating = false;
            Mouse.Capture(null);
        }

        private void OnManipulationStarting(object sender, System.Windows.Input.ManipulationStartingEventArgs e)
        {
            // One contact does not start a manipulation, so a single finger is left to the thumb
            // touch handlers.
            e.IsSingleTouchEnabled = false;
        }

        private void OnManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            Slider actualSlider = m_actualSlider;
            if (actualSlider != null)
            {
                m_mouseWhenBeginManipulationTracking = actualSlider.Value;
                // The distance is recorded only with two or more manipulators; otherwise the
                // previous m_offsetBetweenManipulators stays.
                if (e.Manipulators.Count() >= 2)
                {
                    actualSlider.Focus();
                    // Only X counts, so vertical finger movement does not change the distance.
                    m_offsetBetweenManipulators = Math.Abs(e.Manipulators.ElementAt(0).GetPosition(actualSlider).X -
                                                           e.Manipulators.ElementAt(1).GetPosition(actualSlider).X);
                }
            }
        }

        private void OnManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            if (e.Manipulators.Count() >= 2)
            {
                Slider actualSlider = m_actualSlider;
                if (actualSlider != null)
                {
                    // Spreading the first two fingers wider than at the start gives a positive
                    // difference. Example: 60 apart at the start and 100 apart now gives 40.
                    double difference =
                        Math.Abs(e.Manipulators.ElementAt(0).GetPosition(actualSlider).X -
                                 e.Manipulators.ElementAt(1).GetPosition(actualSlider).X) -
                        m_offsetBetweenManipulators;
                    // In non-centered mode the sign flips when the gesture began above the range
                    // midpoint. As a result, spreading moves the value toward the midpoint from
                    // either side.
                    if (!IsCenteredFader && m_mouseWhenBeginManipulationTracking >
                        (actualSlider.Maximum + actualSlider.Minimum) / 2.0)
                    {
                        difference *= -1;
                    }
                    HandleRepeaterDragging(difference);
                }
            }
        }

        /// <summary>
        /// Converts a pixel difference to a value: start value + range × difference / (track width
        /// − 35). Example: range 0..10, track 235 and difference 40 give 10 × 40 / 200 = 2, so a
        /// start value of 3 becomes 5. Nothing is written unless DataContext is a
        /// SelectableRealAssignerControlData.
        /// </summary>
        private void HandleRepeaterDragging(double difference)
        {
            var realDualPaneViewModel = this.DataContext as SelectableRealAssignerControlData;
            if (realDualPaneViewModel == null)
            {
                return;
            }
            Slider actualSlider = m_actualSlider;
            if (actualSlider != null)
            {
                var newValue = m_mouseWhenBeginManipulationTracking +
                               (actualSlider.Maximum - actualSlider.Minimum) * difference /
                               (m_track.ActualWidth - 35.0);
                // The result goes to the view model's ControlPosition, not to the slider, and this
                // method does not clamp it to the range.
                realDualPaneViewModel.RealValueViewModel.Value.ControlPosition = newValue;
            }
        }
    }
}
