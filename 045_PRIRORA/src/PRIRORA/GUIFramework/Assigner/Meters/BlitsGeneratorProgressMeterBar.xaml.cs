/*
 * Splits the control's width into three coloured segments whose widths are proportional to three
 * fixed durations, and publishes each segment's left edge through a dependency property so the
 * markup can place a rectangle there. The layout is recomputed after loading and on every render
 * size change, because both depend on the measured width of LayoutRoot. Segment and indicator
 * brushes are dependency properties with a null default, set from outside.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for BlitsGeneratorProgressMeterBar.xaml
    /// </summary>
    public partial class BlitsGeneratorProgressMeterBar
    {
        #region Constants

        /// <summary>
        /// These sample counts matter only as ratios of their sum, so changing any of them shifts
        /// all three segment widths.
        /// </summary>
        public const int SurroundIdentDuration = 4800;
        public const int StereoIdentDuration = 5400;
        public const int PhaseCheckDuration = 3200;

        #endregion

        #region Fields

        /// <summary>
        /// Sum of the three durations, fixed at construction; it is positive, so the division in
        /// GetRelativeDuration never divides by zero.
        /// </summary>
        private readonly int totalDurationInSamples;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor initializes the component
        /// </summary>
        public BlitsGeneratorProgressMeterBar()
        {
            InitializeComponent();

            // 4800 + 5400 + 3200 = 13400 samples.
            totalDurationInSamples = SurroundIdentDuration +
                                     StereoIdentDuration +
                                     PhaseCheckDuration;
        }

        #endregion

        #region Properties

        #region DependencyProperties

        /// <summary>
        /// The left-edge properties are registered without metadata, so they read 0.0 until
        /// UpdatePositions writes them.
        /// </summary>
        public static readonly DependencyProperty Ident51RectLeftProperty = DependencyProperty.Register(
            nameof(Ident51RectLeft),
            typeof(double),
            typeof(BlitsGeneratorProgressMeterBar));

        public static readonly DependencyProperty IdentStereoRectLeftProperty = DependencyProperty.Register(
            nameof(IdentStereoRectLeft),
            typeof(double),
            typeof(BlitsGeneratorProgressMeterBar));

        public static readonly DependencyProperty PhaseCheckRectLeftProperty = DependencyProperty.Register(
            nameof(PhaseCheckRectLeft),
            typeof(double),
            typeof(BlitsGeneratorProgressMeterBar));

        /// <summary>
        /// The brush properties default to null until a style, binding or caller assigns a brush.
        /// </summary>
        public static readonly DependencyProperty IdentPhaseCheckSegmentBrushProperty =
            DependencyProperty.Register(
                nameof(IdentPhaseCheckSegmentBrush),
                typeof(Brush),
                typeof(BlitsGeneratorProgressMeterBar),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IdentStereoSegmentBrushProperty = DependencyProperty.Register(
            nameof(IdentStereoSegmentBrush),
            typeof(Brush),
            typeof(BlitsGeneratorProgressMeterBar),
            new PropertyMetadata(null));

        public static readonly DependencyProperty Ident51SegmentBrushProperty = DependencyProperty.Register(
            nameof(Ident51SegmentBrush),
            typeof(Brush),
            typeof(BlitsGeneratorProgressMeterBar),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ProgressIndicatorBrushProperty = DependencyProperty.Register(
            nameof(ProgressIndicatorBrush),
            typeof(Brush),
            typeof(BlitsGeneratorProgressMeterBar),
            new PropertyMetadata(null));

        #endregion

        #region Properties

        public double Ident51RectLeft
        {
            get => (double) GetValue(Ident51RectLeftProperty);
            set => SetValue(Ident51RectLeftProperty, value);
        }

        public double IdentStereoRectLeft
        {
            get => (double) GetValue(IdentStereoRectLeftProperty);
            set => SetValue(IdentStereoRectLeftProperty, value);
        }

        public double PhaseCheckRectLeft
        {
            get => (double) GetValue(PhaseCheckRectLeftProperty);
            set => SetValue(PhaseCheckRectLeftProperty, value);
        }

        public Brush IdentPhaseCheckSegmentBrush
        {
            get => (Brush) GetValue(IdentPhaseCheckSegmentBrushProperty);
            set => SetValue(IdentPhaseCheckSegmentBrushProperty, value);
        }

        public Brush IdentStereoSegmentBrush
        {
            get => (Brush) GetValue(IdentStereoSegmentBrushProperty);
            set => SetValue(IdentStereoSegmentBrushProperty, value);
        }

        public Brush Ident51SegmentBrush
        {
            get => (Brush) GetValue(Ident51SegmentBrushProperty);
            set => SetValue(Ident51SegmentBrushProperty, value);
        }

        public Brush ProgressIndicatorBrush
        {
            get => (Brush) GetValue(ProgressIndicatorBrushProperty);
            set => SetValue(ProgressIndicatorBrushProperty, value);
        }

        #endregion

        #endregion

        #region Member Methods

        /// <summary>
        /// Before layout ActualWidth is 0, so the first meaningful widths can only be computed once
        /// the control is loaded.
        /// </summary>
        protected override void OnLoad(object sender, RoutedEventArgs e)
        {
            base.OnLoad(sender, e);
            UpdatePositions();
        }

        /// <summary>
        /// Recomputing on every resize keeps the segments filling the full width in the same
        /// proportions.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            UpdatePositions();
        }

        /// <summary>
        /// Example with a LayoutRoot width of 670: the widths are 670 × 4800/13400 = 240, 670 ×
        /// 5400/13400 = 270 and 670 × 3200/13400 = 160, and the left edges become 0, 240 and 510.
        /// </summary>
        private void UpdatePositions()
        {
            Ident5ColorSegment.Width = LayoutRoot.ActualWidth * GetRelativeDuration(SurroundIdentDuration);
            IdentStereoColorSegment.Width = LayoutRoot.ActualWidth * GetRelativeDuration(StereoIdentDuration);
            IdentPhaseCheckSegment.Width = LayoutRoot.ActualWidth * GetRelativeDuration(PhaseCheckDuration);

            Ident51RectLeft = 0;
            // Each left edge is the sum of the widths before it, so the widths must be assigned
            // first, as above.
            IdentStereoRectLeft = Ident5ColorSegment.Width;
            PhaseCheckRectLeft = Ident5ColorSegment.Width + IdentStereoColorSegment.Width;
        }

        private double GetRelativeDuration(int duration)
        {
            // The cast to double keeps the division from truncating; integer division would give 0
            // for every segment.
            return (double) duration / totalDurationInSamples;
        }

        #endregion
    }
}
