/*
 * A templated control that holds two CompressorGatePlot parts from its template, one for a
 * compressor curve and one for a gate curve. OnApplyTemplate gives each part a new calculator,
 * CompDynGraphCalc or GateDynGraphCalc, and subscribes to that calculator's GraphChanged event.
 * Changes to the compressor properties (threshold, ratio, knee, makeup gain) call
 * UpdateCompressorPlot. Changes to the gate properties (threshold, range, knee, slope, invert)
 * call UpdateGatePlot. Each of these pushes the full set of current values into its calculator in
 * one SetValues call. Before the template is applied, both update methods do nothing because the
 * plot fields are still null. The style, raster and thickness properties have no change callbacks
 * here.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls {

    /// <summary>
    /// Names of the two parts that OnApplyTemplate looks up; each must be a CompressorGatePlot, or
    /// the as-casts there yield null.
    /// </summary>
    [TemplatePart(Name = "PART_CompressorPlot", Type = typeof(CompressorGatePlot))]
    [TemplatePart(Name = "PART_GatePlot", Type = typeof(CompressorGatePlot))]
    public class DynamicsPlotsControl : Control {

        /// <summary>
        /// Default value of the StrokeThickness property.
        /// </summary>
        public const double DefaultStrokeThickness = 2.0;
        /// <summary>
        /// Default value of GateSlope, and also the value UpdateGatePlot substitutes when the slope
        /// is below 1.
        /// </summary>
        public const double DefaultGateSlope = 5;


        /// <summary>
        /// Null until OnApplyTemplate runs; UpdateCompressorPlot checks for this before touching
        /// the plot.
        /// </summary>
        CompressorGatePlot compressorPlot;
        CompressorGatePlot CompressorPlot {
            get { return compressorPlot; }
            set { compressorPlot = value; }
        }

        #region CompressorPlotStyle - Style

        /// <summary>
        /// Has no change callback, so setting it triggers no update from this class.
        /// </summary>
        public static readonly DependencyProperty CompressorPlotStyleProperty =
            DependencyProperty.Register("CompressorPlotStyle", typeof (Style), typeof (DynamicsPlotsControl),
                                        new PropertyMetadata(null));

        public Style CompressorPlotStyle {
            get { return (Style) GetValue(CompressorPlotStyleProperty); }
            set { SetValue(CompressorPlotStyleProperty, value); }
        }

        #endregion

        #region CompressorThreshold - double

        /// <summary>
        /// Defaults to 0; any change resends all four compressor values.
        /// </summary>
        public static readonly DependencyProperty CompressorThresholdProperty =
            DependencyProperty.Register("CompressorThreshold", typeof (double), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(0.0, OnCompressorThresholdPropertyChanged));

        public double CompressorThreshold {
            get { return (double) GetValue(CompressorThresholdProperty); }
            set { SetValue(CompressorThresholdProperty, value); }
        }

        private static void OnCompressorThresholdPropertyChanged(DependencyObject source,
                                                                 DependencyPropertyChangedEventArgs e) {
            ((DynamicsPlotsControl) source).UpdateCompressorPlot();
        }

        #endregion

        #region CompressorRatio - double

        /// <summary>
        /// Defaults to 1.0, the lowest ratio UpdateCompressorPlot passes on.
        /// </summary>
        public static readonly DependencyProperty CompressorRatioProperty =
            DependencyProperty.Register("CompressorRatio", typeof (double), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(1.0, OnCompressorRatioPropertyChanged));

        public double CompressorRatio {
            get { return (double) GetValue(CompressorRatioProperty); }
            set { SetValue(CompressorRatioProperty, value); }
        }

        private static void OnCompressorRatioPropertyChanged(DependencyObject source,
                                                             DependencyPropertyChangedEventArgs e) {
            ((DynamicsPlotsControl) source).UpdateCompressorPlot();
        }

        #endregion

        #region CompressorKnee - double

        public static readonly DependencyProperty CompressorKneeProperty =
            DependencyProperty.Register("CompressorKnee", typeof (double), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(0.0, OnCompressorKneePropertyChanged));

        public double CompressorKnee {
            get { return (double) GetValue(CompressorKneeProperty); }
            set { SetValue(CompressorKneeProperty, value); }
        }

        private static void OnCompressorKneePropertyChanged(DependencyObject source,
                                                            DependencyPropertyChangedEventArgs e) {
            ((DynamicsPlotsControl) source).UpdateCompressorPlot();
        }

        #endregion

        #region MakeupGain - double

        /// <summary>
        /// Goes only to the compressor calculator, as its second SetValues argument.
        /// </summary>
        public static readonly DependencyProperty MakeupGainProperty =
            DependencyProperty.Register("MakeupGain", typeof (double), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(0.0, OnMakeupGainPropertyChanged));

        public double MakeupGain {
            get { return (double) GetValue(MakeupGainProperty); }
            set { SetValue(MakeupGainProperty, value); }
        }

        private static void OnMakeupGainPropertyChanged(DependencyObject source,
                                                        DependencyPropertyChangedEventArgs e) {
            ((DynamicsPlotsControl) source).UpdateCompressorPlot();
        }



        #endregion

        /// <summary>
        /// Null until OnApplyTemplate runs; UpdateGatePlot checks for this before touching the
        /// plot.
        /// </summary>
        CompressorGatePlot gatePlot;
        CompressorGatePlot GatePlot {
            get { return gatePlot; }
            set { gatePlot = value; }
        }


        #region GatePlotStyle - Style

        public static readonly DependencyProperty GatePlotStyleProperty =
            DependencyProperty.Register("GatePlotStyle", typeof (Style), typeof (DynamicsPlotsControl),
                                        new PropertyMetadata(null));

        public Style GatePlotStyle {
            get { return (Style) GetValue(GatePlotStyleProperty); }
            set { SetValue(GatePlotStyleProperty, value); }
        }

        #endregion

        #region GateThreshold - double

        public static readonly DependencyProperty GateThresholdProperty =
            DependencyProperty.Register("GateThreshold", typeof (double), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(0.0, OnGateThresholdPropertyChanged));

        public double GateThreshold {
            get { return (double) GetValue(GateThresholdProperty); }
            set { SetValue(GateThresholdProperty, value); }
        }

        private static void OnGateThresholdPropertyChanged(DependencyObject source,
                                                           DependencyPropertyChangedEventArgs e) {
            ((DynamicsPlotsControl) source).UpdateGatePlot();
        }

        #endregion

        #region GateRange - double

        /// <summary>
        /// Passed unchanged as the first argument of the gate calculator's SetValues.
        /// </summary>
        public static readonly DependencyProperty GateRangeProperty =
            DependencyProperty.Register("GateRange", typeof (double), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(0.0, OnGateRangePropertyChanged));

        public double GateRange {
            get { return (double) GetValue(GateRangeProperty); }
            set { SetValue(GateRangeProperty, value); }
        }

        private static void OnGateRangePropertyChanged(DependencyObject source,
                                                       DependencyPropertyChangedEventArgs e) {
            ((DynamicsPlotsControl) source).UpdateGatePlot();
        }

        #endregion

        #region GateKnee - double

        public static readonly DependencyProperty GateKneeProperty =
            DependencyProperty.Register("GateKnee", typeof (double), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(0.0, OnGateKneePropertyChanged));

        public double GateKnee {
            get { return (double) GetValue(GateKneeProperty); }
            set { SetValue(GateKneeProperty, value); }
        }

        private static void OnGateKneePropertyChanged(DependencyObject source,
                                                      DependencyPropertyChangedEventArgs e) {
            ((DynamicsPlotsControl) source).UpdateGatePlot();
        }

        #endregion

        #region GateSlope - double

        /// <summary>
        /// Values below 1 are not clamped to 1; UpdateGatePlot replaces them with DefaultGateSlope.
        /// </summary>
        public static readonly DependencyProperty GateSlopeProperty =
            DependencyProperty.Register("GateSlope", typeof (double), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(DefaultGateSlope, OnGateSlopePropertyChanged));

        public double GateSlope {
            get { return (double) GetValue(GateSlopeProperty); }
            set { SetValue(GateSlopeProperty, value); }
        }

        private static void OnGateSlopePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            ((DynamicsPlotsControl) source).UpdateGatePlot();
        }

        #endregion

        #region GateInvert - bool

        /// <summary>
        /// Uses an inline callback, but has the same effect as the other gate properties: it
        /// resends every gate value.
        /// </summary>
        public static readonly DependencyProperty GateInvertProperty =
            DependencyProperty.Register("GateInvert", typeof (bool), typeof (DynamicsPlotsControl),
                                        new PropertyMetadata(false, delegate(DependencyObject source, DependencyPropertyChangedEventArgs e) { ((DynamicsPlotsControl) source).UpdateGatePlot(); }));

        public bool GateInvert {
            get { return (bool) GetValue(GateInvertProperty); }
            set { SetValue(GateInvertProperty, value); }
        }


        #endregion

        #region ShowRaster - bool

        /// <summary>
        /// Defaults to true and has no callback here.
        /// </summary>
        public static readonly DependencyProperty ShowRasterProperty =
            DependencyProperty.Register("ShowRaster", typeof (bool), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(true));

        public bool ShowRaster {
            get { return (bool) GetValue(ShowRasterProperty); }
            set { SetValue(ShowRasterProperty, value); }
        }

        #endregion

        #region StrokeThickness - double

        /// <summary>
        /// Initialised from DefaultStrokeThickness and has no callback here.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof (double), typeof (DynamicsPlotsControl),
                                        new FrameworkPropertyMetadata(DefaultStrokeThickness));

        public double StrokeThickness {
            get { return (double) GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        #endregion

        /// <summary>
        /// Points the default style key at this type so the theme style for DynamicsPlotsControl
        /// supplies the template with the two parts.
        /// </summary>
        static DynamicsPlotsControl() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (DynamicsPlotsControl),
                                                     new FrameworkPropertyMetadata(typeof (DynamicsPlotsControl)));
        }

        /// <summary>
        /// Every application of the template creates fresh calculators, built with the constructor
        /// arguments 4 and 80.0. Property values are not pushed into them here; the first push
        /// comes from a property change or a GraphChanged event.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // Compressor Plot
            CompressorGatePlot compressorPlot1 = Template.FindName("PART_CompressorPlot", this) as CompressorGatePlot;

            // If the part is missing or has the wrong type, compressorPlot1 is null and this line
            // throws a NullReferenceException.
            compressorPlot1.GraphCalc = new DisplayUtils.CompDynGraphCalc(4, 80.0);
            // Every GraphChanged from this calculator runs UpdateCompressorPlot, which resends the
            // current property values.
            compressorPlot1.GraphCalc.GraphChanged += CompressorMultiGraphCalc_GraphChanged;
            // The field is set last, so UpdateCompressorPlot ignores this plot until its
            // calculator is in place.
            CompressorPlot = compressorPlot1;


            CompressorGatePlot gatePlot1 = Template.FindName("PART_GatePlot", this) as CompressorGatePlot;

            gatePlot1.GraphCalc = new DisplayUtils.GateDynGraphCalc(4, 80.0);
            gatePlot1.GraphCalc.GraphChanged += GateMultiGraphCalc_GraphChanged;
            GatePlot = gatePlot1;
        }

        /// <summary>
        /// Handler for the compressor calculator's GraphChanged event.
        /// </summary>
        void CompressorMultiGraphCalc_GraphChanged(object sender, System.EventArgs e) {
            UpdateCompressorPlot();
        }

        /// <summary>
        /// Handler for the gate calculator's GraphChanged event.
        /// </summary>
        void GateMultiGraphCalc_GraphChanged(object sender, System.EventArgs e) {
            UpdateGatePlot();
        }

        /// <summary>
        /// Ratios below 1 are raised to 1; for example, 0.5 is sent as 1.0. The cast expects the
        /// CompDynGraphCalc set in OnApplyTemplate, and any other calculator type throws
        /// InvalidCastException. SetValues takes its arguments in the order ratio, makeup gain,
        /// threshold, knee.
        /// </summary>
        private void UpdateCompressorPlot() {
            CompressorGatePlot plot = CompressorPlot;
            if(plot != null) {
                if(plot.GraphCalc != null) {
                    double ratio = CompressorRatio;
                    if(ratio < 1.0)
                        ratio = 1.0;

                    ((DisplayUtils.CompDynGraphCalc)plot.GraphCalc).SetValues(ratio, MakeupGain, CompressorThreshold, CompressorKnee);
                }
            }
        }

        /// <summary>
        /// Slopes below 1 become DefaultGateSlope rather than 1: 0.8 is sent as 5, while 1.0 is
        /// sent unchanged. The cast expects the GateDynGraphCalc from OnApplyTemplate. SetValues
        /// takes its arguments in the order range, slope, threshold, knee, invert.
        /// </summary>
        void UpdateGatePlot()
        {
            CompressorGatePlot plot = GatePlot;
            if (plot != null)
            {
                if (plot.GraphCalc != null)
                {
                    double slope = GateSlope;
                    if (slope < 1.0)
                        slope = DefaultGateSlope;

                    ((DisplayUtils.GateDynGraphCalc) plot.GraphCalc).SetValues(GateRange,
                        slope, GateThreshold, GateKnee, GateInvert);
                }
            }
        }
    }
}
