/*
 * Draws a horizontal bar whose marker shows a pan position and whose width shows a width value,
 * with a zero marker and a centre indicator. Every change to a range, value or validity property,
 * and every load and resize, leads into UpdateBarWidth, UpdatePanPosition and UpdateZeroPosition,
 * which turn values into pixel sizes and margins from ActualWidth. UpdateBarWidth runs before
 * UpdatePanPosition because the marker's left margin subtracts half of BarWidthValue. Setting
 * BarWidthValue also re-runs UpdatePanPosition through its own callback. The two validity
 * properties decide which named elements are shown or collapsed.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework.Assigner;
    using UIFramework;

    public partial class PanWidthBar : UserControl
    {
        /// <summary>
        /// Floor for BarWidthValue in pixels. It is also the strip that UpdatePanPosition keeps
        /// back from ActualWidth, so a marker of this width centred at either end stays inside the
        /// control.
        /// </summary>
        private const double m_barMinWidth = 2.0;

        #region Constructor

        public PanWidthBar()
        {
            InitializeComponent();
        }

        #endregion

        #region property : PanOutputValid

        /// <summary>
        /// Defaults to ROUTABLE. Like the range and value properties here, it binds two-way by
        /// default, so a plain binding writes changes back to its source.
        /// </summary>
        public static readonly DependencyProperty PanOutputValidProperty =
            DependencyProperty.Register(
                "PanOutputValid",
                typeof(OutputValidity),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(OutputValidity.ROUTABLE, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPanOutputValidPropertyChanged));

        /// <summary>
        /// containerHandle stays visible while either validity is ROUTABLE. Only the new pan
        /// validity swaps namesToken and activeContainer. When pan leaves ROUTABLE, the centre
        /// indicator wrapperCollection is hidden; when pan returns, the redraw below lets
        /// UpdateCentreIndicator decide it again.
        /// </summary>
        private static void OnPanOutputValidPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PanWidthBar)source;
            if (ctrl.WidthOutputValid == OutputValidity.ROUTABLE || ctrl.PanOutputValid == OutputValidity.ROUTABLE)
            {
                ctrl.containerHandle.Visibility = Visibility.Visible;
            }
            else
            {
                ctrl.containerHandle.Visibility = Visibility.Collapsed;
            }
            if ((OutputValidity)e.NewValue == OutputValidity.ROUTABLE)
            {
                ctrl.namesToken.Visibility = Visibility.Visible;
                ctrl.activeContainer.Visibility = Visibility.Collapsed;

                ctrl.UpdateBarWidth(ctrl.WidthValue);
                ctrl.UpdatePanPosition(ctrl.PanValue);
            }
            else
            {
                ctrl.namesToken.Visibility = Visibility.Collapsed;
                ctrl.activeContainer.Visibility = Visibility.Visible;

                ctrl.wrapperCollection.Visibility = Visibility.Collapsed;
            }
        }

        public OutputValidity PanOutputValid
        {
            get => (OutputValidity)GetValue(PanOutputValidProperty);
            set => SetValue(PanOutputValidProperty, value);
        }

        #endregion

        #region property : PanMinValue

        public static readonly DependencyProperty PanMinValueProperty =
            DependencyProperty.Register(
                "PanMinValue",
                typeof(Double),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPanMinValuePropertyChanged));

        /// <summary>
        /// Both the marker and the zero marker divide by the pan range, so both are moved. The bar
        /// width is refreshed first so that BarWidthValue is current when the marker margin is
        /// taken.
        /// </summary>
        private static void OnPanMinValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PanWidthBar)source;
            ctrl.UpdateBarWidth(ctrl.WidthValue);
            ctrl.UpdatePanPosition(ctrl.PanValue);
            ctrl.UpdateZeroPosition();
        }

        public Double PanMinValue
        {
            get => (Double)GetValue(PanMinValueProperty);
            set => SetValue(PanMinValueProperty, value);
        }

        #endregion

        #region property : PanMaxValue

        public static readonly DependencyProperty PanMaxValueProperty =
            DependencyProperty.Register(
                "PanMaxValue",
                typeof(Double),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPanMaxValuePropertyChanged));

        /// <summary>
        /// Same redraw as for PanMinValue, because the pan range depends on both limits.
        /// </summary>
        private static void OnPanMaxValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PanWidthBar)source;
            ctrl.UpdateBarWidth(ctrl.WidthValue);
            ctrl.UpdatePanPosition(ctrl.PanValue);
            ctrl.UpdateZeroPosition();
        }

        public Double PanMaxValue
        {
            get => (Double)GetValue(PanMaxValueProperty);
            set => SetValue(PanMaxValueProperty, value);
        }


        #endregion

        #region property : ZeroValue

        /// <summary>
        /// Defaults to 10.0. With the default pan range of 0 to 10, UpdateZeroPosition computes
        /// 10/10*(ActualWidth+h)-h, which puts the zero marker's Canvas.Left at exactly
        /// ActualWidth.
        /// </summary>
        public static readonly DependencyProperty ZeroValueProperty =
            DependencyProperty.Register(
                                        "ZeroValue",
                                        typeof(double),
                                        typeof(PanWidthBar),
                                        new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZeroValuePropertyChanged));

        private static void OnZeroValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((PanWidthBar)source).UpdateZeroPosition();
        }

        public double ZeroValue
        {
            get => (double)GetValue(ZeroValueProperty);
            set => SetValue(ZeroValueProperty, value);
        }

        #endregion

        #region property : PanValue

        public static readonly DependencyProperty PanValueProperty =
            DependencyProperty.Register(
                "PanValue",
                typeof(Double),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPanValuePropertyChanged));

        /// <summary>
        /// The marker margin depends on both the pan value and BarWidthValue, so the width is
        /// recomputed before the position.
        /// </summary>
        private static void OnPanValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PanWidthBar)source;
            ctrl.UpdateBarWidth(ctrl.WidthValue);
            ctrl.UpdatePanPosition(ctrl.PanValue);
        }

        public Double PanValue
        {
            get => (Double)GetValue(PanValueProperty);
            set => SetValue(PanValueProperty, value);
        }


        #endregion

        #region property : WidthOutputValid

        public static readonly DependencyProperty WidthOutputValidProperty =
            DependencyProperty.Register(
                "WidthOutputValid",
                typeof(OutputValidity),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(OutputValidity.ROUTABLE, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnWidthOutputValidPropertyChanged));

        /// <summary>
        /// This callback only recomputes sizes. If the width validity is NOT_ROUTABLE or STAND_BY,
        /// UpdateBarWidth pins the bar to the 2-pixel floor; otherwise it computes a real width.
        /// The marker is then repositioned for that width.
        /// </summary>
        private static void OnWidthOutputValidPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PanWidthBar)source;
            if (ctrl.WidthOutputValid == OutputValidity.ROUTABLE || ctrl.PanOutputValid == OutputValidity.ROUTABLE)
            {
                ctrl.containerHandle.Visibility = Visibility.Visible;
            }
            else
            {
                ctrl.containerHandle.Visibility = Visibility.Collapsed;
            }
            ctrl.UpdateBarWidth(ctrl.WidthValue);
            ctrl.UpdatePanPosition(ctrl.PanValue);
        }

        public OutputValidity WidthOutputValid
        {
            get => (OutputValidity)GetValue(WidthOutputValidProperty);
            set => SetValue(WidthOutputValidProperty, value);
        }

        #endregion

        #region property : WidthMinValue

        public static readonly DependencyProperty WidthMinValueProperty =
            DependencyProperty.Register(
                "WidthMinValue",
                typeof(Double),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnWidthMinValuePropertyChanged));

        private static void OnWidthMinValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PanWidthBar)source;
            ctrl.UpdateBarWidth(ctrl.WidthValue);
            ctrl.UpdatePanPosition(ctrl.PanValue);
        }

        public Double WidthMinValue
        {
            get => (Double)GetValue(WidthMinValueProperty);
            set => SetValue(WidthMinValueProperty, value);
        }

        #endregion

        #region property : WidthMaxValue

        public static readonly DependencyProperty WidthMaxValueProperty =
            DependencyProperty.Register(
                "WidthMaxValue",
                typeof(Double),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnWidthMaxValuePropertyChanged));

        private static void OnWidthMaxValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PanWidthBar)source;
            ctrl.UpdateBarWidth(ctrl.WidthValue);
            ctrl.UpdatePanPosition(ctrl.PanValue);
        }

        public Double WidthMaxValue
        {
            get => (Double)GetValue(WidthMaxValueProperty);
            set => SetValue(WidthMaxValueProperty, value);
        }


        #endregion

        #region property : WidthValue

        public static readonly DependencyProperty WidthValueProperty =
            DependencyProperty.Register(
                "WidthValue",
                typeof(Double),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnWidthValuePropertyChanged));

        private static void OnWidthValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PanWidthBar)source;
            ctrl.UpdateBarWidth(ctrl.WidthValue);
            ctrl.UpdatePanPosition(ctrl.PanValue);

            // InvertedWidth is true while WidthValue is below half the absolute sum of the width
            // limits. With the default range of 0 to 10 the threshold is 5, so 4.9 gives true and
            // 5 gives false. A change to the width limits alone does not recompute it.
            ctrl.InvertedWidth = ctrl.WidthValue < Math.Abs(ctrl.WidthMaxValue + ctrl.WidthMinValue) / 2.0;
        }

        public Double WidthValue
        {
            get => (Double)GetValue(WidthValueProperty);
            set => SetValue(WidthValueProperty, value);
        }

        #endregion

        #region property : BarWidthValue

        /// <summary>
        /// This is the output of UpdateBarWidth rather than an input, and its default of 2.0 equals
        /// m_barMinWidth. Its callback re-runs UpdatePanPosition because the marker's left margin
        /// is offset by half this width; the callback fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty BarWidthValueProperty =
            DependencyProperty.Register(
                "BarWidthValue",
                typeof(Double),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(2.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBarWidthValuePropertyChanged));

        private static void OnBarWidthValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (PanWidthBar)source;
            ctrl.UpdatePanPosition(ctrl.PanValue);
        }

        public Double BarWidthValue
        {
            get => (Double)GetValue(BarWidthValueProperty);
            set => SetValue(BarWidthValueProperty, value);
        }

        #endregion

        #region property : Mute

        public static readonly DependencyProperty MuteProperty =
            DependencyProperty.Register(
                "Mute",
                typeof(Boolean),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMutePropertyChanged));

        private static void OnMutePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        public Boolean Mute
        {
            get => (Boolean)GetValue(MuteProperty);
            set => SetValue(MuteProperty, value);
        }

        #endregion

        #region property : InvertedWidth

        /// <summary>
        /// Plain metadata with no change callback, so bindings to it are one-way by default.
        /// </summary>
        public static readonly DependencyProperty InvertedWidthProperty =
            DependencyProperty.Register(
                "InvertedWidth",
                typeof(Boolean),
                typeof(PanWidthBar),
                new FrameworkPropertyMetadata(false));

        public Boolean InvertedWidth
        {
            get => (Boolean)GetValue(InvertedWidthProperty);
            set => SetValue(InvertedWidthProperty, value);
        }

        #endregion

        #region property : ActiveBarBrush

        public static readonly DependencyProperty ActiveBarBrushProperty =
            DependencyProperty.Register(
                "ActiveBarBrush",
                typeof(System.Windows.Media.Brush),
                typeof(PanWidthBar),
                new PropertyMetadata());

        public System.Windows.Media.Brush ActiveBarBrush
        {
            get => (System.Windows.Media.Brush)GetValue(ActiveBarBrushProperty);
            set => SetValue(ActiveBarBrushProperty, value);
        }

        #endregion

        #region property : InactiveBarBrush

        public static readonly DependencyProperty InactiveBarBrushProperty =
            DependencyProperty.Register(
                "InactiveBarBrush",
                typeof(System.Windows.Media.Brush),
                typeof(PanWidthBar),
                new PropertyMetadata());

        public System.Windows.Media.Brush InactiveBarBrush
        {
            get => (System.Windows.Media.Brush)GetValue(InactiveBarBrushProperty);
            set => SetValue(InactiveBarBrushProperty, value);
        }

        #endregion

        #region property : BarBackgroundBrush

        public static readonly DependencyProperty BarBackgroundBrushProperty =
            DependencyProperty.Register(
                "BarBackgroundBrush",
                typeof(System.Windows.Media.Brush),
                typeof(PanWidthBar),
                new PropertyMetadata());

        public System.Windows.Media.Brush BarBackgroundBrush
        {
            get => (System.Windows.Media.Brush)GetValue(BarBackgroundBrushProperty);
            set => SetValue(BarBackgroundBrushProperty, value);
        }

        #endregion

        /// <summary>
        /// Before the first layout ActualWidth is 0, so any value applied earlier yields the
        /// 2-pixel floor bar. Load and every resize recompute all three pixel layouts from the
        /// current property values.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateBarWidth(WidthValue);
            UpdatePanPosition(PanValue);

            UpdateZeroPosition();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateBarWidth(WidthValue);
            UpdatePanPosition(PanValue);

            UpdateZeroPosition();
        }

        /// <summary>
        /// Calculates the bar width from the width value and its range.
        /// </summary>
        private void UpdateBarWidth(double value)
        {
            // A non-routable or stand-by width output shows only the minimum-width bar and skips
            // the range arithmetic.
            if ((WidthOutputValid == OutputValidity.NOT_ROUTABLE) || (WidthOutputValid == OutputValidity.STAND_BY))
            {
                BarWidthValue = m_barMinWidth;
                return;
            }

            // Half of the width span. The bar is full width at either limit and shrinks to the
            // floor at the midpoint.
            var halfRange = Math.Abs(WidthMaxValue - WidthMinValue) / 2.0;

            if (value < WidthMinValue)
            {
                value = WidthMinValue;
            }
            if (value > WidthMaxValue)
            {
                value = WidthMaxValue;
            }
            value = Math.Abs(value);
            // Example with a range of 0 to 10 and ActualWidth 200: halfRange is 5, so WidthValue 0
            // gives |5-0|*200/5 = 200, 2.5 gives 100, 5 gives 0 (raised by the floor to 2), and 10
            // gives 200 again. Abs is applied after clamping, so within a negative range the value
            // is measured by its magnitude.
            double barWidth = Math.Abs(halfRange - value) * ActualWidth / halfRange;
            BarWidthValue = Math.Max(barWidth, m_barMinWidth);
        }

        /// <summary>
        /// Maps the clamped pan value linearly onto ActualWidth minus the 2-pixel strip, plus a
        /// 1-pixel offset. It then left-aligns namesToken so that the token's centre sits on that
        /// point.
        /// </summary>
        private void UpdatePanPosition(double value)
        {
            // Calculates the range between minimum and maximum values.
            double range = Math.Abs(PanMaxValue - PanMinValue);

            // If the pan value is not between minimum and maximum values
            if (value < PanMinValue)
            {
                value = PanMinValue;
            }
            if (value > PanMaxValue)
            {
                value = PanMaxValue;
            }

            double position;
            var usableWidth = ActualWidth - m_barMinWidth;
            // When ActualWidth equals the 2-pixel strip, the margin is left untouched, but the
            // centre indicator is still evaluated.
            if (usableWidth != 0)
            {
                // Example: a pan range of 0 to 10, ActualWidth 202 and value 5 give 0.5*200+1 =
                // 101. With BarWidthValue 2 the left margin becomes 100; with BarWidthValue 40 it
                // becomes 81.
                position = ((value - PanMinValue) / range) *
                            usableWidth +
                            m_barMinWidth / 2;

                namesToken.Margin = new Thickness(position - BarWidthValue / 2, 0, 0, 0);
                // The value is passed as an offset from PanMinValue, as in the else branch.
                UpdateCentreIndicator(value - PanMinValue, range);
            }
            else
            {
                UpdateCentreIndicator(value - PanMinValue, range);
            }
        }

        /// <summary>
        /// Places the zero marker containerHeader on its Canvas. ZeroValue is scaled by the pan
        /// range across ActualWidth plus the header's own width, then shifted left by that width.
        /// Example: ZeroValue 5, a pan range of 10, ActualWidth 200 and a 20-pixel header give
        /// 0.5*220-20 = 90.
        /// </summary>
        private void UpdateZeroPosition()
        {
            // Calculates the range between maximum and minimum values.
            double range = Math.Abs(PanMaxValue - PanMinValue);

            double position = ((ZeroValue / range) *
                                (ActualWidth + containerHeader.ActualWidth)) -
                                containerHeader.ActualWidth;
            // The negative margins let the header overhang the bar by 1 pixel above, and by 1
            // pixel plus windowID's height below.
            containerHeader.Margin = new Thickness(0, -1, 0, -1 - windowID.ActualHeight);
            Canvas.SetLeft(containerHeader, position);
        }

        /// <summary>
        /// Shows wrapperCollection when the pan offset equals half the range to one decimal place.
        /// With a range of 10, offsets 4.96 and 5.04 round to 50 and match, while 5.06 rounds to 51
        /// and does not.
        /// </summary>
        private void UpdateCentreIndicator(double value, double range)
        {
            if (Math.Round(value * 10) == Math.Round((range * 10) / 2))
            {
                wrapperCollection.Visibility = Visibility.Visible;
            }
            else
            {
                wrapperCollection.Visibility = Visibility.Collapsed;
            }
        }
    }
}
