using System.Windows;
using System.Windows.Media;
using PRIRORA.DisplayUtils;
using PRIRORA.WpfCustomControls;
using System.Collections.Generic;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// The class that represents the whole DAW meter bar. Each DAW meter bar is built up from
    /// a certain number of small, evenly spaced out segments. These segments represent an incremental amount of dB
    /// presented on the meter graph.
    /// Each segment is coloured by its category (overload, warning, caution, stable) using the red, orange,
    /// yellow and green DAW meter brushes.
    /// </summary>
    public class DawControlSignalMeterBar : MeterBarControl
    {
        // Static fields
        private static bool s_staticBrushesCreated = false;
        private static Brush s_overloadSegmentBrush = null;
        private static Brush s_warningSegmentBrush = null;
        private static Brush s_cautionSegmentBrush = null;
        private static Brush s_stableSegmentBrush = null;

        /// <summary>
        /// Runs once per process: the flag is set before the lookups, so brushes are read from
        /// application resources only on the first call and later resource changes are not picked
        /// up.
        /// </summary>
        protected static void TryCreateStaticBrushes()
        {
            if (!s_staticBrushesCreated)
            {
                s_staticBrushesCreated = true;
                s_overloadSegmentBrush = GetAssociatedResourceBrush("DawMeterRedBrush");
                s_warningSegmentBrush = GetAssociatedResourceBrush("DawMeterOrangeBrush");
                s_cautionSegmentBrush = GetAssociatedResourceBrush("DawMeterYellowBrush");
                s_stableSegmentBrush = GetAssociatedResourceBrush("DawMeterGreenBrush");
            }
        }

        /// <summary>
        /// Recomputed on every access, so the segment count always matches the current scale and
        /// each segment index lines up with the label at the same index.
        /// </summary>
        protected int NumMeterSegments => MeterScale.DawScaleLabelValues.Count;

        // Dependency Properties
        // ---------------------

        /// <summary>
        /// A thickness that should be used as the inset for the meter segments.
        /// </summary>
        public static readonly DependencyProperty SegmentsSpacingProperty =
            DependencyProperty.Register("SegmentsSpacing", typeof(Thickness), typeof(DawControlSignalMeterBar),
                new UIPropertyMetadata(default(Thickness), OnMeterSegmentSpacingChanged));

        /// <summary>
        /// Specifies if the number label should be showing or not.
        /// </summary>
        public static readonly DependencyProperty ShowLabelProperty =
            DependencyProperty.Register("ShowLabel", typeof(bool), typeof(DawControlSignalMeterBar),
                new PropertyMetadata(false));

        /// <summary>
        /// Stores the properties of a single DAW meter bar.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarProperty =
            DependencyProperty.Register("SingleMeterBar", typeof(MeterFormatConverter.SingleMeterBarInfo), typeof(DawControlSignalMeterBar),
                new PropertyMetadata(OnSingleMeterBarPropertyChanged));

        /// <summary>
        /// Specifies if the overload meter segment (which usually is placed on top) should be shown or not.
        /// </summary>
        public static readonly DependencyProperty ShowOverloadProperty =
            DependencyProperty.Register("ShowOverload", typeof(bool), typeof(DawControlSignalMeterBar),
                new UIPropertyMetadata(false, OnShowOverloadPropertyChanged));

        /// <summary>
        /// Specifies if this meter segment should show the indication that an overload has occurred.
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty OverloadProperty =
            DependencyProperty.Register("Overload", typeof(bool), typeof(DawControlSignalMeterBar),
                new PropertyMetadata(false));

        private DawSignalMeterBarVisualHostInterface barVisualHostInterface;

        public DawControlSignalMeterBar()
        {
        }

        /// <summary>
        /// A thickness that should be used as the inset for the meter segments.
        /// </summary>
        public Thickness SegmentsSpacing
        {
            get => (Thickness)GetValue(SegmentsSpacingProperty);
            set => SetValue(SegmentsSpacingProperty, value);
        }

        /// <summary>
        /// Specifies if the number label should be showing or not.
        /// </summary>
        public bool ShowLabel
        {
            get => (bool)GetValue(ShowLabelProperty);
            set => SetValue(ShowLabelProperty, value);
        }

        /// <summary>
        /// Stores the properties of a single DAW meter bar.
        /// </summary>
        public MeterFormatConverter.SingleMeterBarInfo SingleMeterBar
        {
            get => (MeterFormatConverter.SingleMeterBarInfo)GetValue(SingleMeterBarProperty);
            set => SetValue(SingleMeterBarProperty, value);
        }

        /// <summary>
        /// Specifies if the overload meter segment (which usually is placed on top) should be shown or not.
        /// </summary>
        public bool ShowOverload
        {
            get => (bool)GetValue(ShowOverloadProperty);
            set => SetValue(ShowOverloadProperty, value);
        }

        /// <summary>
        /// Specifies if this meter segment should show the indication that an overload has occurred.
        /// Defaults to false.
        /// </summary>
        public bool Overload
        {
            get => (bool)GetValue(OverloadProperty);
            set => SetValue(OverloadProperty, value);
        }

        protected DawSignalMeterBarVisualHostInterface BarVisualHostInterface
        {
            get { return this.barVisualHostInterface; }
            set { this.barVisualHostInterface = value; }
        }

        private static void OnMeterSegmentSpacingChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((DawControlSignalMeterBar)d).ApplyMeterSegmentSpacing();
        }

        private static void OnSingleMeterBarPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((DawControlSignalMeterBar)d).ApplySingleMeterBar();
        }

        private static void OnShowOverloadPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((DawControlSignalMeterBar)d).ApplyShowOverload();
        }

        private void ApplyMeterSegmentSpacing()
        {
            // BarVisualHostInterface must be assigned before any property change, size change or
            // load event reaches these handlers, since none of them check it for null.
            this.BarVisualHostInterface.UpdateSegmentMargin(this.SegmentsSpacing);
        }

        private void ApplySingleMeterBar()
        {
            // The host takes a collection of bar infos, so the single bar is wrapped in a
            // one-element array.
            this.BarVisualHostInterface.SetMeterBarInfo(new[]
            {
                this.SingleMeterBar
            });
        }

        private void ApplyShowOverload()
        {
            this.BarVisualHostInterface.SetDisplayOverload(this.ShowOverload);
        }

        protected virtual void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // Passes IsLoaded instead of a constant so the same call reports true here and false
            // from the unload handler.
            this.BarVisualHostInterface.SetIsLoaded(IsLoaded);
            // Rebuilding on load picks up breakpoint values that may have changed while the
            // control was unloaded.
            this.RebuildSegmentBrushes();
        }

        protected virtual void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            this.BarVisualHostInterface.SetIsLoaded(IsLoaded);
        }

        protected void OnControlVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.BarVisualHostInterface.SetIsVisible(IsVisible);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Size barRenderSize = this.GetBarRenderSize();
            // Dimensions are sent first so that the spacing and partition applied next are based
            // on the new size.
            this.BarVisualHostInterface.SetMeterDimensions(barRenderSize.Width, barRenderSize.Height);
            this.ApplyMeterSegmentSpacing();
            this.RebuildSegmentBrushes();
        }

        /// <summary>
        /// Gets the desired size of the meter segment bar.
        /// </summary>
        /// <returns>The size of the bar.</returns>
        protected virtual Size GetBarRenderSize()
        {
            return new Size(this.ActualWidth, this.ActualHeight);
        }

        private void RebuildSegmentBrushes()
        {
            // A disabled breakpoint is skipped in the checks below, so those segments fall through
            // to the next category.
            bool warningBreakPointEnabled = !MeterBreakPointDisplayValues.GetIsWarningBreakPointDisabled();
            bool cautionBreakPointEnabled = !MeterBreakPointDisplayValues.GetIsCautionBreakPointDisabled();
            double warningBreakPointDb = MeterBreakPointDisplayValues.GetWarningBreakPointDbValue();
            double cautionBreakPointDb = MeterBreakPointDisplayValues.GetCautionBreakPointDbValue();
            IReadOnlyList<double> scaleLabelValues = MeterScale.DawScaleLabelValues;
            Brush[] segmentBrushes = new Brush[this.NumMeterSegments];
            for (int i = 0; i < this.NumMeterSegments; i++)
            {
                Brush segmentBrush;
                double scaleValue = scaleLabelValues[i];
                // Segment 0 is always the overload segment, whatever its scale value.
                if (i == 0)
                {
                    segmentBrush = s_overloadSegmentBrush;
                }
                else if (warningBreakPointEnabled && scaleValue >= warningBreakPointDb)
                {
                    segmentBrush = s_warningSegmentBrush;
                }
                else if (cautionBreakPointEnabled && scaleValue >= cautionBreakPointDb)
                {
                    segmentBrush = s_cautionSegmentBrush;
                }
                else
                {
                    segmentBrush = s_stableSegmentBrush;
                }
                segmentBrushes[i] = segmentBrush;
            }
            // The background is passed as a frozen copy so the host receives a brush that cannot
            // be changed afterwards.
            this.BarVisualHostInterface.UpdateSegmentBrushes(segmentBrushes, (Brush)this.BackgroundBrush.GetAsFrozen());
        }

        private static Brush GetAssociatedResourceBrush(string resourceKey)
        {
            // A missing resource key is shown as Aqua so that it stands out in the meter.
            Brush resourceBrush = (Brush)Application.Current.TryFindResource(resourceKey);
            if (resourceBrush == null)
            {
                return Brushes.Aqua;
            }
            // Frozen brushes are immutable, so one instance can be shared by every meter bar, and
            // by other threads, through the static fields.
            return (Brush)resourceBrush.GetAsFrozen();
        }
    }
}
