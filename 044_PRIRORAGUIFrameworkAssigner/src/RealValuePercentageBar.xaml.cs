/*
 * Code-behind for a bar that shows a real value as a share of a minimum-to-maximum range. Setting
 * InputValue triggers InputValueChangedHandler, which derives PercentageValue from InputValue,
 * MinValue and MaxValue and then turns it into InnerBarLength, the filled length in pixels along
 * the Orientation axis. Only InputValue has a change callback, so changing MinValue, MaxValue,
 * Orientation or the control's size does not recompute either result until InputValue changes
 * again.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for RealValuePercentageBar.xaml
    /// </summary>
    public partial class RealValuePercentageBar
    {
        public RealValuePercentageBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The callback runs only when the effective value actually changes, so setting the same
        /// InputValue again does not recompute anything.
        /// </summary>
        internal static readonly DependencyProperty InputValueProperty = DependencyProperty.Register("InputValue", typeof(double), typeof(RealValuePercentageBar), new PropertyMetadata(0.0, InputValueChangedHandler));
        internal static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(RealValuePercentageBar), new PropertyMetadata(0.0));
        internal static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(RealValuePercentageBar), new PropertyMetadata(0.0));
        /// <summary>
        /// PercentageValue can be set from outside, but the handler overwrites it on every
        /// InputValue change.
        /// </summary>
        internal static readonly DependencyProperty PercentageValueProperty = DependencyProperty.Register("PercentageValue", typeof(double), typeof(RealValuePercentageBar), new PropertyMetadata(0.0));
        internal static readonly DependencyProperty InnerBarLengthProperty = DependencyProperty.Register("InnerBarLength", typeof(double), typeof(RealValuePercentageBar), new PropertyMetadata(0.0));
        internal static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RealValuePercentageBar), new PropertyMetadata(Orientation.Horizontal));

        public double InputValue
        {
            get { return (double)GetValue(InputValueProperty); }
            set { SetValue(InputValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double PercentageValue
        {
            get { return (double)GetValue(PercentageValueProperty); }
            set { SetValue(PercentageValueProperty, value); }
        }

        /// <summary>
        /// The private setter means outside code can read or bind to this value, while the handler
        /// writes it.
        /// </summary>
        public double InnerBarLength
        {
            get { return (double)GetValue(InnerBarLengthProperty); }
            private set { SetValue(InnerBarLengthProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void InputValueChangedHandler(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var realValuePercentageBar = (RealValuePercentageBar)dependencyObject;
            // The span is Max minus Min, and InputValue is shifted by MinValue, so the
            // percentage is relative to the minimum. Example: Min 0, Max 200, input 50 gives 25.
            var sum = realValuePercentageBar.MaxValue - realValuePercentageBar.MinValue;
            realValuePercentageBar.PercentageValue = ((realValuePercentageBar.InputValue - realValuePercentageBar.MinValue) / sum)*100;
            // ActualWidth and ActualHeight are the rendered size, so before the first layout pass
            // they are 0 and the bar length comes out as 0.
            var length = realValuePercentageBar.Orientation == Orientation.Horizontal ? realValuePercentageBar.ActualWidth : realValuePercentageBar.ActualHeight;
            // Example: with a horizontal bar, an ActualWidth of 300 and a PercentageValue of 25,
            // the length is 300 / 100 * 25 = 75 pixels.
            realValuePercentageBar.InnerBarLength = ((length/100)*realValuePercentageBar.PercentageValue);
        }
    }
}
