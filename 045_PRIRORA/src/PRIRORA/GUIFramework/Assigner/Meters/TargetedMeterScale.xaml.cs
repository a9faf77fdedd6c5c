/*
 * Draws the numeric labels and small tick lines beside a meter bar, placing each one at the height
 * the bar would reach for that value and colouring it by whether the value is above Target. Most
 * dependency properties register a change callback that calls RebuildScale, which clears the three
 * grids and rebuilds their children. MeterTableScale.GetMeterFill turns a value into a fill
 * fraction for the current ScaleType, and GetBottomOffset turns that fraction into a pixel
 * distance from the bottom. LeftLinesVisibility, RightLinesVisibility and TextLabelStyle have no
 * callback, so changing them never rebuilds the scale.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class TargetedMeterScale
    {
        #region DependencyProperties

        /// <summary>
        /// A value strictly greater than Target uses BrushOverTarget, so a value equal to Target is
        /// drawn with BrushUnderTarget.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(double), typeof(TargetedMeterScale), new PropertyMetadata(0.0, (o, args) => ((TargetedMeterScale)o).RebuildScale()));

        public static readonly DependencyProperty BrushOverTargetProperty =
            DependencyProperty.Register("BrushOverTarget", typeof(Brush), typeof(TargetedMeterScale), new PropertyMetadata(Brushes.White, (o, args) => ((TargetedMeterScale)o).RebuildScale()));

        public static readonly DependencyProperty BrushUnderTargetProperty =
            DependencyProperty.Register("BrushUnderTarget", typeof(Brush), typeof(TargetedMeterScale), new PropertyMetadata(Brushes.White, (o, args) => ((TargetedMeterScale)o).RebuildScale()));

        public static readonly DependencyProperty LeftLinesVisibilityProperty =
            DependencyProperty.Register("LeftLinesVisibility", typeof(Visibility), typeof(TargetedMeterScale), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty RightLinesVisibilityProperty =
            DependencyProperty.Register("RightLinesVisibility", typeof(Visibility), typeof(TargetedMeterScale), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// ScaleType picks the fill curve passed to GetMeterFill, so changing it moves every label
        /// and line at once.
        /// </summary>
        public static readonly DependencyProperty ScaleTypeProperty =
            DependencyProperty.Register("ScaleType", typeof(MeterDisplayType), typeof(TargetedMeterScale), new PropertyMetadata(MeterDisplayType.SignalSmall, (o, args) => ((TargetedMeterScale)o).RebuildScale()));

        /// <summary>
        /// TextDisplayOffset changes only the printed number, not the position: a label value of 0
        /// with an offset of 18 is drawn at the height of 0 but reads "-18".
        /// </summary>
        public static readonly DependencyProperty TextDisplayOffsetProperty =
            DependencyProperty.Register("TextDisplayOffset", typeof(double), typeof(TargetedMeterScale), new PropertyMetadata(0.0, (o, args) => ((TargetedMeterScale)o).RebuildScale()));

        /// <summary>
        /// A rebuild happens only when a different array is assigned; changing elements of the same
        /// array in place raises no property change and leaves the scale stale.
        /// </summary>
        public static readonly DependencyProperty TextLabelValuesProperty =
            DependencyProperty.Register("TextLabelValues", typeof(double[]), typeof(TargetedMeterScale), new PropertyMetadata(null, (o, args) => ((TargetedMeterScale)o).RebuildScale()));

        public static readonly DependencyProperty LineMarkerValuesProperty =
            DependencyProperty.Register("LineMarkerValues", typeof(double[]), typeof(TargetedMeterScale), new PropertyMetadata(null, (o, args) => ((TargetedMeterScale)o).RebuildScale()));

        /// <summary>
        /// Without a change callback, a new style reaches only labels created by a later rebuild
        /// triggered by some other property.
        /// </summary>
        public static readonly DependencyProperty TextLabelStyleProperty =
            DependencyProperty.Register("TextLabelStyle", typeof(Style), typeof(TargetedMeterScale), new PropertyMetadata(null, null));

        /// <summary>
        /// Pixel height of a full bar; with the default of 0, every label and line sits at
        /// ExtentBelowMeterBar.
        /// </summary>
        public static readonly DependencyProperty MeterBarHeightProperty =
            DependencyProperty.Register("MeterBarHeight", typeof(double), typeof(TargetedMeterScale), new PropertyMetadata(0.0, (o, args) => ((TargetedMeterScale)o).RebuildScale()));

        public static readonly DependencyProperty ExtentBelowMeterBarProperty =
            DependencyProperty.Register("ExtentBelowMeterBar", typeof(double), typeof(TargetedMeterScale), new PropertyMetadata(0.0, (o, args) => ((TargetedMeterScale)o).RebuildScale()));

        #endregion DependencyProperties

        #region Constructor

        public TargetedMeterScale()
        {
            InitializeComponent();
        }

        #endregion

        public double Target
        {
            get => (double)GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }

        public Brush BrushOverTarget
        {
            get => (Brush)GetValue(BrushOverTargetProperty);
            set => SetValue(BrushOverTargetProperty, value);
        }

        public Brush BrushUnderTarget
        {
            get => (Brush)GetValue(BrushUnderTargetProperty);
            set => SetValue(BrushUnderTargetProperty, value);
        }

        public Visibility LeftLinesVisibility
        {
            get => (Visibility)GetValue(LeftLinesVisibilityProperty);
            set => SetValue(LeftLinesVisibilityProperty, value);
        }

        public Visibility RightLinesVisibility
        {
            get => (Visibility)GetValue(RightLinesVisibilityProperty);
            set => SetValue(RightLinesVisibilityProperty, value);
        }

        public MeterDisplayType ScaleType
        {
            get => (MeterDisplayType)GetValue(ScaleTypeProperty);
            set => SetValue(ScaleTypeProperty, value);
        }

        public double TextDisplayOffset
        {
            get => (double)GetValue(TextDisplayOffsetProperty);
            set => SetValue(TextDisplayOffsetProperty, value);
        }

        public double[] TextLabelValues
        {
            get => (double[])GetValue(TextLabelValuesProperty);
            set => SetValue(TextLabelValuesProperty, value);
        }

        public double[] LineMarkerValues
        {
            get => (double[])GetValue(LineMarkerValuesProperty);
            set => SetValue(LineMarkerValuesProperty, value);
        }

        public Style TextLabelStyle
        {
            get => (Style)GetValue(TextLabelStyleProperty);
            set => SetValue(TextLabelStyleProperty, value);
        }

        public double MeterBarHeight
        {
            get => (double)GetValue(MeterBarHeightProperty);
            set => SetValue(MeterBarHeightProperty, value);
        }

        public double ExtentBelowMeterBar
        {
            get => (double)GetValue(ExtentBelowMeterBarProperty);
            set => SetValue(ExtentBelowMeterBarProperty, value);
        }

        /// <summary>
        /// Rounds the fill height down to a whole pixel before adding the extent, e.g. fill 0.5,
        /// height 101 and extent 4 give floor(50.5) + 4 = 54.
        /// </summary>
        private double GetBottomOffset(double fill)
        {
            return Math.Floor(fill * MeterBarHeight) + ExtentBelowMeterBar;
        }

        /// <summary>
        /// Each call discards all existing children first, so repeated calls from several property
        /// changes never duplicate labels or lines.
        /// </summary>
        private void RebuildScale()
        {
            // Clear everything from the grid as we will be rebuilding it shortly
            textLabelsGrid.Children.Clear();
            leftLinesGrid.Children.Clear();
            rightLinesGrid.Children.Clear();

            // Now rebuild it
            // Check if we have anything for each of the lists
            // TextLabelValues array contains the list of numbers we wish to place text labels next to, for info only	
            double[] labelValues = TextLabelValues;
            // A null array leaves the text label grid empty rather than failing.
            if (labelValues != null)
            {
                foreach (double labelValue in labelValues)
                {
                    // The offset is computed from the raw label value, before TextDisplayOffset is
                    // subtracted for display.
                    double bottomOffset = GetBottomOffset(MeterTableScale.GetMeterFill(labelValue, ScaleType));

                    // The "0" format rounds to a whole number. The bottom margin below this block
                    // lowers the label by half its font size, e.g. offset 54 and FontSize 12 give
                    // a margin of 48.
                    TextBlock label = new TextBlock
                    {
                        Style = TextLabelStyle,
                        Foreground = labelValue > Target ? BrushOverTarget : BrushUnderTarget,
                        Text = (labelValue - TextDisplayOffset).ToString("0"),
                        VerticalAlignment = VerticalAlignment.Bottom,
                        HorizontalAlignment = HorizontalAlignment.Right
                    };

                    // determine the Y location for where to put the text label box, and adjust to include being offset by the label font height
                    // this way we'll be aligning the text labels Y value to the centreline of its font height
                    label.Margin = new Thickness(0.0, 0.0, 0.0, bottomOffset - 0.5 * label.FontSize);

                    // add to the text label grid
                    textLabelsGrid.Children.Add(label);
                }
            }

            // LineMarkerValues array contains the list of numbers we wish to place small lines next to, for additional info.
            double[] markerValues = LineMarkerValues;
            // As with labels, a null marker array simply leaves both line grids empty.
            if (markerValues != null)
            {
                foreach (double markerValue in markerValues)
                {
                    double markerOffset = GetBottomOffset(MeterTableScale.GetMeterFill(markerValue, ScaleType));

                    // define the brush to use
                    Brush displayColor = markerValue > Target ? BrushOverTarget : BrushUnderTarget;
                    // Two separate rectangles are needed because a WPF element can have only one
                    // parent, and each side's grid needs its own line. The margin of markerOffset
                    // - 1 makes the 1-pixel line cover the pixel just below the offset, e.g. 53 to
                    // 54 for an offset of 54.
                    Rectangle leftLine = new Rectangle
                    {
                        Height = 1.0,
                        Fill = displayColor,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Margin = new Thickness(0.0, 0.0, 0.0, markerOffset - 1.0)
                    };

                    Rectangle rightLine = new Rectangle
                    {
                        Height = 1.0,
                        Fill = displayColor,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Margin = new Thickness(0.0, 0.0, 0.0, markerOffset - 1.0)
                    };

                    // Both grids receive their lines in the same order, so the left and right
                    // sides stay matched one for one.
                    leftLinesGrid.Children.Add(leftLine);
                    rightLinesGrid.Children.Add(rightLine);
                }
            }
        }
    }
}
