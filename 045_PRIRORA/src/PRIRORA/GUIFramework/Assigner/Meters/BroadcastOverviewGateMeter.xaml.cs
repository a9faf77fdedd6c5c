/*
 * Shows a small gate state indicator whose brush and opacity follow the open, transition and
 * closed LED intensities of a MeteredCSeriesGateTrafficLightLevel. The first entry of
 * SingleMeterBars feeds that level. The display is recomputed when that property is set, on each
 * tick of a timer shared by all instances, and on each render size change. Instances attach to the
 * shared timer when they load or become visible, and detach on unload or when hidden, so hidden
 * meters do no periodic work. InCircuit gates the whole display, and ZoomMode doubles the size and
 * the left margin.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastOverviewGateMeter
    {
        /// <summary>
        /// Identifies the <see cref="SingleMeterBars"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(List<MeterFormatConverter.SingleMeterBarInfo>),
                typeof(BroadcastOverviewGateMeter), new PropertyMetadata((se, e) => ((BroadcastOverviewGateMeter)se).UpdateMeterInfo()));

        /// <summary>
        /// UpdateDisplay writes this property with one of the three state brushes; nothing in this
        /// class reads it back.
        /// </summary>
        public static readonly DependencyProperty MeterBackgroundBrushProperty =
            DependencyProperty.Register("MeterBackgroundBrush", typeof(Brush),
                typeof(BroadcastOverviewGateMeter), new PropertyMetadata(default(Brush)));

        /// <summary>
        /// Identifies the <see cref="OpenBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenBrushProperty =
            DependencyProperty.Register("OpenBrush", typeof(Brush),
                typeof(BroadcastOverviewGateMeter), new PropertyMetadata(default(Brush)));

        /// <summary>
        /// Identifies the <see cref="TransitionBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TransitionBrushProperty =
            DependencyProperty.Register("TransitionBrush", typeof(Brush),
                typeof(BroadcastOverviewGateMeter), new PropertyMetadata(default(Brush)));

        /// <summary>
        /// Identifies the <see cref="ClosedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClosedBrushProperty =
            DependencyProperty.Register("ClosedBrush", typeof(Brush),
                typeof(BroadcastOverviewGateMeter), new PropertyMetadata(default(Brush)));

        /// <summary>
        /// Identifies the <see cref="InCircuit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InCircuitProperty =
            DependencyProperty.Register("InCircuit", typeof(bool),
                typeof(BroadcastOverviewGateMeter), new PropertyMetadata(false, (se, e) => ((BroadcastOverviewGateMeter)se).UpdateDisplay()));

        /// <summary>
        /// Identifies the <see cref="ZoomMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.Register("ZoomMode", typeof(bool),
                typeof(BroadcastOverviewGateMeter), new PropertyMetadata(false, (se, e) => ((BroadcastOverviewGateMeter)se).UpdateSize()));

        /// <summary>
        /// The first constructed instance creates this timer and every instance shares it; it runs
        /// at MeterSettings.MeterUpdateMs, and each instance only adds or removes its own Tick
        /// handler.
        /// </summary>
        private static DispatcherTimer s_refreshTimer;
        /// <summary>
        /// Source of the three LED intensities; it is given a bar through MeterInfo and must be
        /// refreshed before UpdateDisplay reads it.
        /// </summary>
        private MeterSlotsLib.MeteredCSeriesGateTrafficLightLevel MeteredLevel { get; set; }

        /// <summary>
        /// UpdateSize picks between these margins, the zoom one being twice the normal left margin.
        /// </summary>
        private readonly Thickness normalMargin = new Thickness(11, 0, 0, 0);
        private readonly Thickness zoomModeMargin = new Thickness(22, 0, 0, 0);

        /// <summary>
        /// Normal and zoom sizes come in pairs, the zoom values being double the normal ones, so 11
        /// by 9 becomes 22 by 18.
        /// </summary>
        private const double BroadcastOverviewGateMeterHeight = 9;
        private const double BroadcastOverviewGateMeterZoomModeHeight = 18;
        private const double BroadcastOverviewGateMeterWidth = 11;
        private const double BroadcastOverviewGateMeterZoomModeWidth = 22;
        /// <summary>
        /// Initializes a new instance of the <see cref="BroadcastOverviewGateMeter"/> class.
        /// </summary>
        public BroadcastOverviewGateMeter()
        {
            InitializeComponent();

            MeteredLevel = new MeteredCSeriesGateTrafficLightLevel();
            // The meter starts at normal size; later ZoomMode changes go through UpdateSize.
            this.Margin = normalMargin;
            this.Height = BroadcastOverviewGateMeterHeight;
            this.Width = BroadcastOverviewGateMeterWidth;

            // Only the first instance creates the timer and later instances reuse it; Send
            // priority runs its ticks ahead of other queued dispatcher work.
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                    IsEnabled = true
                };
            }

            // The timer subscription is managed by these handlers, not here in the constructor.
            this.Loaded += OnLoad;
            this.Unloaded += OnUnload;
            this.IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// Occurs when the properties of the meter this is bound to are changed. 
        /// </summary>
        private void UpdateMeterInfo()
        {
            // A null or empty list hides the meter; if it was visible, collapsing it also raises
            // IsVisibleChanged, which detaches this instance from the timer.
            if (SingleMeterBars == null || SingleMeterBars.Count == 0)
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            // Only the first bar drives the gate, and any further bars in the list are ignored.
            MeteredLevel.MeterInfo = SingleMeterBars[0];
            MeteredLevel.Refresh();
            UpdateDisplay();
            Visibility = Visibility.Visible;
        }

        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get => (List<MeterFormatConverter.SingleMeterBarInfo>) GetValue(SingleMeterBarsProperty);
            set => SetValue(SingleMeterBarsProperty, value);
        }

        public Brush MeterBackgroundBrush
        {
            get => (Brush) GetValue(MeterBackgroundBrushProperty);
            set => SetValue(MeterBackgroundBrushProperty, value);
        }

        public Brush OpenBrush
        {
            get => (Brush) GetValue(OpenBrushProperty);
            set => SetValue(OpenBrushProperty, value);
        }

        public Brush TransitionBrush
        {
            get => (Brush) GetValue(TransitionBrushProperty);
            set => SetValue(TransitionBrushProperty, value);
        }

        public Brush ClosedBrush
        {
            get => (Brush) GetValue(ClosedBrushProperty);
            set => SetValue(ClosedBrushProperty, value);
        }

        public bool InCircuit
        {
            get => (bool) GetValue(InCircuitProperty);
            set => SetValue(InCircuitProperty, value);
        }

        public bool ZoomMode
        {
            get => (bool) GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }

        private void UpdateSize()
        {
            // ZoomMode selects each of height, width and margin from its pair, so all three switch
            // together.
            this.Height = ZoomMode ? BroadcastOverviewGateMeterZoomModeHeight : BroadcastOverviewGateMeterHeight;
            this.Width = ZoomMode ? BroadcastOverviewGateMeterZoomModeWidth : BroadcastOverviewGateMeterWidth;
            this.Margin = ZoomMode ? zoomModeMargin : normalMargin;
        }

        /// <summary>
        /// React to the size of this meter being changed.
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Redrawing on every size change keeps the shown state current after layout.
            UpdateDisplay();
        }

        /// <summary>
        /// Handler for the periodic meter update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Refresh comes first so that UpdateDisplay reads the latest intensities.
            MeteredLevel.Refresh();
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Open wins over transition and transition over closed, so open 0, transition 0.4 and
            // closed 1 gives TransitionBrush at opacity 0.4. When neither open nor transition is
            // above zero the closed brush is used even if its intensity is 0, which leaves the
            // meter fully transparent.
            if (InCircuit)
            {
                double closedLedIntensity = MeteredLevel.ClosedLedIntensity;
                double transitionLedIntensity = MeteredLevel.TransitionLedIntensity;
                double openLedIntensity = MeteredLevel.OpenLedIntensity;

                if (openLedIntensity > 0)
                {
                    MeterBackgroundBrush = OpenBrush;
                    Opacity = openLedIntensity;
                    return;
                }

                if (transitionLedIntensity > 0)
                {
                    MeterBackgroundBrush = TransitionBrush;
                    Opacity = transitionLedIntensity;
                    return;
                }

                MeterBackgroundBrush = ClosedBrush;
                Opacity = closedLedIntensity;
                return;
            }

            // Out of circuit the meter is hidden by opacity alone: the brush keeps its last value
            // and the control still takes its layout space.
            Opacity = 0;
        }

        protected virtual void OnLoad(object sender, RoutedEventArgs e)
        {
            // A meter that loads while hidden does not subscribe here; OnIsVisibleChanged attaches
            // it once it becomes visible.
            if (this.IsVisible)
            {
                MeteredLevel.Refresh();
                UpdateDisplay();

                if (s_refreshTimer != null)
                {
                    // Removing before adding keeps exactly one handler per instance even when both
                    // Loaded and IsVisibleChanged fire, because removing an absent handler does
                    // nothing.
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                // Unloading always detaches, so an unloaded meter gets no ticks and the static
                // timer's handler list no longer refers to it.
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                MeteredLevel.Refresh();
                UpdateDisplay();

                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else
            {
                if (s_refreshTimer != null)
                {
                    // Hidden meters stop refreshing; they are refreshed at once when they become
                    // visible again.
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                }
            }
        }
    }
}
