using System.Windows;
using System.Windows.Media;
using PRIRORA.MeterSlotsLib;
using PRIRORA.WpfCustomControls;
using PRIRORA.DisplayUtils;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastOverviewSignalMeterBar : MeterBarControl, IHandlesMeterOverloadUpdates
    {
        /// <summary>
        /// Identifies the <see cref="SingleMeterBar"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarProperty =
            DependencyProperty.Register("SingleMeterBar", typeof(MeterFormatConverter.SingleMeterBarInfo),
                typeof(BroadcastOverviewSignalMeterBar), new PropertyMetadata((se, e) => ((BroadcastOverviewSignalMeterBar)se).UpdateMeterBarInfo()));

        /// <summary>
        /// Identifies the <see cref="LargeScale"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty =
            DependencyProperty.Register("LargeScale", typeof(bool), typeof(BroadcastOverviewSignalMeterBar),
                new UIPropertyMetadata(false,
                (se, e) => ((BroadcastOverviewSignalMeterBar)se).UpdateMeterBarType()));

        /// <summary>
        /// Identifies the <see cref="Overload"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OverloadProperty =
            DependencyProperty.Register("Overload", typeof(bool), typeof(BroadcastOverviewSignalMeterBar),
                new UIPropertyMetadata(false));
        
        /// <summary>
        /// Identifies the <see cref="ShowOverload"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowOverloadProperty =
            DependencyProperty.Register("ShowOverload", typeof(bool), typeof(BroadcastOverviewSignalMeterBar),
                new UIPropertyMetadata(false));
       
        /// <summary>
        /// Identifies the <see cref="LazyUpdate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LazyUpdateProperty =
            DependencyProperty.Register("LazyUpdate", typeof(bool), typeof(BroadcastOverviewSignalMeterBar),
                new UIPropertyMetadata(false,
                (se, e) => ((BroadcastOverviewSignalMeterBar)se).UpdateLazyUpdate()));

        /// <summary>
        /// Identifies the <see cref="StableSectionColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StableSectionColorProperty =
            DependencyProperty.Register("StableSectionColor", typeof(Color),
                typeof(BroadcastOverviewSignalMeterBar), new PropertyMetadata(default(Color)));

        /// <summary>
        /// Identifies the <see cref="CautionSectionColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CautionSectionColorProperty =
            DependencyProperty.Register("CautionSectionColor", typeof(Color),
                typeof(BroadcastOverviewSignalMeterBar), new PropertyMetadata(default(Color)));

        /// <summary>
        /// Identifies the <see cref="WarningSectionColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WarningSectionColorProperty =
            DependencyProperty.Register("WarningSectionColor", typeof(Color),
                typeof(BroadcastOverviewSignalMeterBar), new PropertyMetadata(default(Color)));






        private readonly SignalMeterBarVisualHostInterface visualHostInterface;
        private readonly SignalMeterBarBrushBuilder brushBuilder;

        public BroadcastOverviewSignalMeterBar()
        {
            InitializeComponent();

            //Construct the component that owns markers for each slot in the meter bar.
            visualHostInterface = new SignalMeterBarVisualHostInterface(visualWrapper, null, this);

            // GetMeterDisplayType returns SingleRun in every case. The builder and the host are both
            // given that value.
            brushBuilder = new SignalMeterBarBrushBuilder(GetMeterDisplayType());
        }

        public MeterFormatConverter.SingleMeterBarInfo SingleMeterBar
        {
            get => (MeterFormatConverter.SingleMeterBarInfo)GetValue(SingleMeterBarProperty);
            set => SetValue(SingleMeterBarProperty, value);
        }

        public bool LargeScale
        {
            get => (bool)GetValue(LargeScaleProperty);
            set => SetValue(LargeScaleProperty, value);
        }

        /// <summary>
        /// Current overload state of the bar, set through <see cref="UpdateOverloadState"/>.
        /// </summary>
        public bool Overload => (bool)GetValue(OverloadProperty);

        /// <summary>
        /// Indicates that you want to show the overload indicator in the bar when appropriate.
        /// </summary>
        public bool ShowOverload
        {
            get => (bool)GetValue(ShowOverloadProperty);
            set => SetValue(ShowOverloadProperty, value);
        }

        /// <summary>
        /// Allow this meter to update less frequently in order to boost performance of the whole system.
        /// Defaults false.
        /// </summary>
        public bool LazyUpdate
        {
            get => (bool)GetValue(LazyUpdateProperty);
            set => SetValue(LazyUpdateProperty, value);
        }

        /// <summary>
        /// Color used for stable sections.
        /// </summary>
        public Color StableSectionColor
        {
            get => (Color)GetValue(StableSectionColorProperty);
            set => SetValue(StableSectionColorProperty, value);
        }

        /// <summary>
        /// Color used for caution sections.
        /// </summary>
        public Color CautionSectionColor
        {
            get => (Color)GetValue(CautionSectionColorProperty);
            set => SetValue(CautionSectionColorProperty, value);
        }

        /// <summary>
        /// Color used for warning sections.
        /// </summary>
        public Color WarningSectionColor
        {
            get => (Color)GetValue(WarningSectionColorProperty);
            set => SetValue(WarningSectionColorProperty, value);
        }

        private MeterSlotsLib.MeterDisplayType GetMeterDisplayType()
        {
            return MeterDisplayType.SignalOverview;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The host gets the grid's size before the brushes are rebuilt, so the new brush
            // matches the new dimensions.
            visualHostInterface.SetMeterDimensions(MeterGrid.ActualWidth, MeterGrid.ActualHeight);
            UpdateSectionColors();
        }
        
        private void UpdateMeterBarType() //Process the LargeScale change
        {
            visualHostInterface.SetMeterDisplayType(GetMeterDisplayType());
            // The display type passed here is the same SingleRun value whatever LargeScale is.
            UpdateSectionColors();
        }

        private void UpdateLazyUpdate()
        {
            visualHostInterface.SetLazyUpdate(LazyUpdate);
        }

        private void UpdateMeterBarInfo()
        {
            // The single bar is wrapped in a one-element array. A null SingleMeterBar is passed on
            // as an array holding one null.
            MeterFormatConverter.SingleMeterBarInfo[] meters = { SingleMeterBar };

            visualHostInterface.SetMeterBarInfo(meters);
        }

        private void UpdateSectionColors()
        {
            // Dependency properties can only be read on the dispatcher thread. Calls from other
            // threads are queued with BeginInvoke and return before the colours are applied.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new System.Action(UpdateSectionColors));
                return;
            }

            // The colours are passed in the order warning, caution, stable. They are updated
            // before UpdateMeterGraphics fetches the resulting brush.
            brushBuilder.UpdateBrushColors(WarningSectionColor, CautionSectionColor, StableSectionColor);
            UpdateMeterGraphics();
        }

        /// <summary>
        /// This is raised by the brush builder. UpdateMeterGraphics moves the work onto the UI thread if the
        /// event arrives from elsewhere.
        /// </summary>
        private void OnBarBrushChanged(object sender, System.EventArgs eventArgs)
        {
            UpdateMeterGraphics();
        }

        private void UpdateMeterGraphics()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new System.Action(UpdateMeterGraphics));
                return;
            }

            visualHostInterface.SetMeterBarBackgroundBrush(brushBuilder.GetBarBrush());
        }

        /// <summary>
        /// Overload has no public setter, so this is the only way to change it. It is callable from
        /// any thread; calls made off the UI thread are applied later and asynchronously.
        /// </summary>
        public void UpdateOverloadState(bool overloadState)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new System.Action(() => UpdateOverloadState(overloadState)));
                return;
            }
            SetValue(OverloadProperty, overloadState);
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            visualHostInterface.SetIsVisible(IsVisible);
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // The handler is attached before the breakpoint subscription and before UpdateSectionColors, so
            // no brush change is missed. OnUnload detaches in reverse order.
            brushBuilder.BarBrushChanged += OnBarBrushChanged;
            brushBuilder.SubscribeToBreakPointUpdates();

            // In Loaded this is true; in Unloaded it is false.
            visualHostInterface.SetIsLoaded(IsLoaded);

            UpdateSectionColors();
            
            // A frozen copy of the grid background is passed as the mask. Frozen brushes cannot
            // change afterwards and can be read from any thread.
            visualHostInterface.SetMeterBarMaskBrush(MeterGrid.Background.GetAsFrozen() as Brush);
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            // IsLoaded is already false here, so the host is told it is no longer loaded before
            // the subscriptions are removed.
            visualHostInterface.SetIsLoaded(IsLoaded);
            brushBuilder.UnsubscribeToBreakPointUpdates();
            brushBuilder.BarBrushChanged -= OnBarBrushChanged;
        }
    }
}
