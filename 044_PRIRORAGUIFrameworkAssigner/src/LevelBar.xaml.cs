/*
 * Draws a horizontal level bar whose filled width tracks Value within the MinValue..MaxValue
 * range. It also places a zero marker at ZeroValue and shows a zero indicator when RealValue is
 * near zero. The change handlers of the range, value and validity properties funnel into three
 * private methods. UpdateWidthValue clamps Value and maps it to the pixel WidthValue,
 * UpdateZeroMarker maps ZeroValue to a Canvas position, and UpdateZeroIndicator places the
 * indicator on the bar's end. Every mapping scales by ActualWidth, so the load and size-change
 * handlers recompute both the width and the marker. While OutputValid is anything but OutputValid,
 * the container is hidden and width updates are skipped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class LevelBar : UserControl
    {
        /// <summary>
        /// Half-width of the band around zero in which RealValue counts as zero. The test is
        /// strict, so 0.05 shows the indicator and 0.1 does not.
        /// </summary>
        const double m_zeroPrecision = 0.1;
        public LevelBar()
        {
            this.InitializeComponent();
        }

        public static readonly DependencyProperty InputValidProperty =
            DependencyProperty.Register(
                "InputValid",
                typeof(InputValidity),
                typeof(LevelBar),
                new FrameworkPropertyMetadata(InputValidity.InputValid,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnInputValidPropertyChanged)
        );

        private static void OnInputValidPropertyChanged(DependencyObject source,
           DependencyPropertyChangedEventArgs e)
        {
        }

        public InputValidity InputValid
        {
            get { return (InputValidity)GetValue(InputValidProperty); }
            set { SetValue(InputValidProperty, value); }
        }

        public static readonly DependencyProperty OutputValidProperty =
            DependencyProperty.Register(
                "OutputValid",
                typeof(OutputValidity),
                typeof(LevelBar),
                new FrameworkPropertyMetadata(OutputValidity.OutputValid,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnOutputValidPropertyChanged)
        );

        /// <summary>
        /// Becoming OutputValid shows the bar and recomputes its width from the current Value,
        /// since UpdateWidthValue returned early while the output was unknown or invalid. Any other
        /// state only hides the container and leaves WidthValue and the indicator as they were.
        /// </summary>
        private static void OnOutputValidPropertyChanged(DependencyObject source,
           DependencyPropertyChangedEventArgs e)
        {
            LevelBar o = (LevelBar)source;

            if ((OutputValidity)e.NewValue == OutputValidity.OutputValid)
            {
                o.barContainer.Visibility = Visibility.Visible;
                o.UpdateWidthValue(o.Value);
            }
            else
            {
                o.barContainer.Visibility = Visibility.Hidden;
            }
        }
        public OutputValidity OutputValid
        {
            get { return (OutputValidity)GetValue(OutputValidProperty); }
            set { SetValue(OutputValidProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MinValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(
                "MinValue",
                typeof(double),
                typeof(LevelBar),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnMinValuePropertyChanged)
            );

        /// <summary>
        /// Both the bar width and the zero marker scale by MaxValue - MinValue, so a new bound must
        /// redo both.
        /// </summary>
        private static void OnMinValuePropertyChanged(DependencyObject source,
           DependencyPropertyChangedEventArgs e)
        {
            LevelBar o = (LevelBar)source;
            o.UpdateWidthValue(o.Value);
            o.UpdateZeroMarker();
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MaxValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                "MaxValue",
                typeof(double),
                typeof(LevelBar),
                new FrameworkPropertyMetadata(10.0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnMaxValuePropertyChanged)
        );

        /// <summary>
        /// Same recomputation as for MinValue, since either bound changes the scale.
        /// </summary>
        private static void OnMaxValuePropertyChanged(DependencyObject source,
           DependencyPropertyChangedEventArgs e)
        {
            LevelBar o = (LevelBar)source;
            o.UpdateWidthValue(o.Value);
            o.UpdateZeroMarker();
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        //ZERO CONTROL
        public static readonly DependencyProperty ZeroValueProperty =
           DependencyProperty.Register(
               "ZeroValue",
               typeof(double),
               typeof(LevelBar),
               new FrameworkPropertyMetadata(10.0,
                   FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                   OnZeroValuePropertyChanged)
       );

        /// <summary>
        /// Only the marker depends on ZeroValue. Its default of 10.0 equals the default MaxValue,
        /// which puts the marker at the right end of a default bar.
        /// </summary>
        private static void OnZeroValuePropertyChanged(DependencyObject source,
          DependencyPropertyChangedEventArgs e)
        {
            ((LevelBar)source).UpdateZeroMarker();
        }

        public double ZeroValue
        {
            get { return (double)GetValue(ZeroValueProperty); }
            set { SetValue(ZeroValueProperty, value); }
        }

        //END ZERO CONTROL

        public static readonly DependencyProperty WidthValueProperty =
            DependencyProperty.Register("WidthValue",
            typeof(double),
            typeof(LevelBar)
        );

        /// <summary>
        /// Pixel length of the filled part, written by UpdateWidthValue and read by
        /// UpdateZeroIndicator. It is registered without metadata, so it starts at 0 and has no
        /// change callback.
        /// </summary>
        public double WidthValue
        {
            get { return (double)GetValue(WidthValueProperty); }
            set { SetValue(WidthValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(double),
                typeof(LevelBar),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValuePropertyChanged)
            );

        /// <summary>
        /// Passes the incoming value straight through. Clamping happens inside UpdateWidthValue,
        /// which also refreshes the zero indicator after the width.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject source,
           DependencyPropertyChangedEventArgs e)
        {
            ((LevelBar)source).UpdateWidthValue((double)e.NewValue);
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for RealValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RealValueProperty =
            DependencyProperty.Register(
                "RealValue",
                typeof(double),
                typeof(LevelBar),
                new FrameworkPropertyMetadata(double.MinValue,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnRealValuePropertyChanged)
            );

        /// <summary>
        /// The default double.MinValue lies far outside the zero band, so the indicator stays
        /// hidden until a value near zero arrives.
        /// </summary>
        private static void OnRealValuePropertyChanged(DependencyObject source,
           DependencyPropertyChangedEventArgs e)
        {
            ((LevelBar)source).UpdateZeroIndicator((double)e.NewValue);
        }

        public double RealValue
        {
            get { return (double)GetValue(RealValueProperty); }
            set { SetValue(RealValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Mute.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MuteProperty =
            DependencyProperty.Register(
                "Mute",
                typeof(bool),
                typeof(LevelBar),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnMutePropertyChanged)
            );

        private static void OnMutePropertyChanged(DependencyObject source,
           DependencyPropertyChangedEventArgs e)
        {

        }

        public bool Mute
        {
            get { return (bool)GetValue(MuteProperty); }
            set { SetValue(MuteProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ShowZeroValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShowZeroValueProperty =
            DependencyProperty.Register(
                "ShowZeroValue",
                typeof(bool),
                typeof(LevelBar), 
                new PropertyMetadata(true)
            );

        /// <summary>
        /// Has no change callback, so switching it takes effect at the next UpdateZeroIndicator
        /// call, which a RealValue change or a width update triggers.
        /// </summary>
        public bool ShowZeroValue
        {
            get { return (bool)GetValue(ShowZeroValueProperty); }
            set { SetValue(ShowZeroValueProperty, value); }
        }
        public static readonly DependencyProperty BringZeroMarkerToFrontProperty =
    DependencyProperty.Register(
            "BringZeroMarkerToFront",
            typeof(bool),
            typeof(LevelBar),
            new FrameworkPropertyMetadata(
                false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnBringZeroMarkerToFrontPropertyChanged
            )
        );
        /// <summary>
        /// Z-index 128 raises the marker above Canvas siblings with a lower index, including those
        /// left at the default 0. The value -127 puts it behind them.
        /// </summary>
        private static void OnBringZeroMarkerToFrontPropertyChanged(DependencyObject source,
           DependencyPropertyChangedEventArgs e)
        {
            LevelBar levelBar = (LevelBar)source;
            Canvas.SetZIndex(levelBar.zeroMarker, levelBar.BringZeroMarkerToFront ? 128 : -127);
        }
        public bool BringZeroMarkerToFront
        {
            get { return (bool)GetValue(BringZeroMarkerToFrontProperty); }
            set { SetValue(BringZeroMarkerToFrontProperty, value); }
        }
        // Using a DependencyProperty as the backing store for ActiveBarBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ActiveBarBrushProperty =
            DependencyProperty.Register(
                "ActiveBarBrush",
                typeof(System.Windows.Media.Brush),
                typeof(LevelBar),
                new PropertyMetadata(null)
            );
        public System.Windows.Media.Brush ActiveBarBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(ActiveBarBrushProperty); }
            set { SetValue(ActiveBarBrushProperty, value); }
        }

        // Using a DependencyProperty as the backing store for InactiveBarBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty InactiveBarBrushProperty =
            DependencyProperty.Register(
                "InactiveBarBrush",
                typeof(System.Windows.Media.Brush),
                typeof(LevelBar),
                new PropertyMetadata(null)
            );


        public System.Windows.Media.Brush InactiveBarBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(InactiveBarBrushProperty); }
            set { SetValue(InactiveBarBrushProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BarBackgroundBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BarBackgroundBrushProperty =
            DependencyProperty.Register(
                "BarBackgroundBrush",
                typeof(System.Windows.Media.Brush),
                typeof(LevelBar),
                new PropertyMetadata(null)
            );

        public System.Windows.Media.Brush BarBackgroundBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(BarBackgroundBrushProperty); }
            set { SetValue(BarBackgroundBrushProperty, value); }
        }

        /// <summary>
        /// Changing the flag only needs the marker repositioned, because UpdateZeroMarker is where
        /// the marker's margin is chosen.
        /// </summary>
        public static readonly DependencyProperty ExtendZeroMarkerOutOfBoundsProperty =
            DependencyProperty.Register("ExtendZeroMarkerOutOfBounds", typeof(bool), typeof(LevelBar), new PropertyMetadata(
                true, (s, e) => ((LevelBar)s).UpdateZeroMarker()));

        public bool ExtendZeroMarkerOutOfBounds
        {
            get { return (bool)GetValue(ExtendZeroMarkerOutOfBoundsProperty); }
            set { SetValue(ExtendZeroMarkerOutOfBoundsProperty, value); }
        }

        private void UpdateWidthValue(double value)
        {
            // While the output is not valid the bar container is hidden, so the width is left as
            // it was; when OutputValid becomes OutputValid again its change handler recomputes the
            // width.
            if ((OutputValidity.OutputValidUnknown == this.OutputValid) || (OutputValidity.OutputInvalid == this.OutputValid))
            {
                return;
            }

            // Abs keeps the divisor positive even if the bounds are swapped. When MaxValue equals
            // MinValue the clamped value minus MinValue is 0, and the division below yields NaN.
            double MaxMinDifference = System.Math.Abs(MaxValue - MinValue);

            // Values outside the range pin the bar at empty or full: with range 0..10, -3 becomes
            // 0 and 12 becomes 10.
            if (value < MinValue)
            {
                value = MinValue;
            }

            if (value > MaxValue)
            {
                value = MaxValue;
            }

            // Linear map onto the control: range 0..10 on 200 pixels turns Value 2.5 into 50 and
            // Value 10 into 200. Before layout ActualWidth is 0, so the result stays 0 until
            // UserControl_Loaded or UserControl_SizeChanged runs this again.
            this.WidthValue = (value - MinValue) * this.ActualWidth / MaxMinDifference;

            // The indicator is positioned from WidthValue, so it is refreshed only once that is a
            // real number. With an empty range the indicator keeps its previous position and
            // visibility.
            if (!double.IsNaN(this.WidthValue))
            {
                this.UpdateZeroIndicator(this.RealValue);
            }
        }

        private void UpdateZeroMarker()
        {
            double MaxMinDifference = System.Math.Abs(MaxValue - MinValue);
            // Maps ZeroValue onto the control width as the bar maps its value; with range -10..10
            // on 200 pixels, ZeroValue 0 maps to 100.
            double ZeroValueAdaptedForCurrentComponent = (ZeroValue - MinValue) * this.ActualWidth / MaxMinDifference;

            // Shifting left by the marker's own width puts its right edge on the mapped point, so
            // a 4 pixel marker mapped to 100 gets Canvas.Left 96.
            ZeroValueAdaptedForCurrentComponent -= this.zeroMarker.ActualWidth;

            // The bottom margin is minus root's height. With ExtendZeroMarkerOutOfBounds the top
            // and bottom margins each get 2 more pixels outward.
            this.zeroMarker.Margin = ExtendZeroMarkerOutOfBounds
                ? new System.Windows.Thickness(0, -2, 0, -2 - this.root.ActualHeight)
                : new System.Windows.Thickness(0, 0, 0, -this.root.ActualHeight);

            Canvas.SetLeft(this.zeroMarker, ZeroValueAdaptedForCurrentComponent);
        }

        /// <summary>
        /// Shows the indicator centred on the end of the filled bar when the given value is within
        /// m_zeroPrecision of zero and ShowZeroValue is on, and hides it otherwise. It relies on
        /// WidthValue being current, which is why UpdateWidthValue calls it only after computing
        /// the width.
        /// </summary>
        private void UpdateZeroIndicator(double registerPageValue)
        {
            if ((System.Math.Abs(registerPageValue) < m_zeroPrecision) && this.ShowZeroValue)
            {
                // Centres the indicator on the bar end: WidthValue 100 with a 10 pixel indicator
                // gives 95. The clamps below keep it inside the control, so WidthValue 2 gives 0,
                // and on 200 pixels WidthValue 198 gives 190 instead of 193.
                double marginThickness = this.WidthValue - this.zeroIndicator.ActualWidth / 2;
                if (marginThickness < 0)
                {
                    marginThickness = 0;
                }

                if (marginThickness > (this.ActualWidth - this.zeroIndicator.ActualWidth))
                {
                    marginThickness = this.ActualWidth - this.zeroIndicator.ActualWidth;
                }

                // A NaN margin passes both clamps because comparisons with NaN are false. It is
                // caught here, and the indicator keeps its previous state.
                if (!double.IsNaN(marginThickness))
                {
                    this.zeroIndicator.Margin = new Thickness(marginThickness, 0, 0, 0);
                    this.zeroIndicator.Visibility = Visibility.Visible;
                }
            }
            else
            {
                this.zeroIndicator.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// ActualWidth is known only after layout, so both mappings are redone here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateWidthValue(this.Value);
            this.UpdateZeroMarker();
        }

        /// <summary>
        /// A new size moves every pixel position, so the bar width and marker are recomputed. The
        /// indicator follows through UpdateWidthValue.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateWidthValue(this.Value);
            this.UpdateZeroMarker();
        }
    }
}
