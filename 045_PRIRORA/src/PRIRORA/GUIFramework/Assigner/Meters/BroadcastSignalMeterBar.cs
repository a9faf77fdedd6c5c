/*
 * Drives one broadcast signal meter bar by forwarding its dependency property changes and
 * lifecycle events to a SignalMeterBarVisualHostInterface built over the LevelMeter and
 * OverloadMeter elements. A SignalMeterBarBrushBuilder supplies the bar's background brush.
 * Between load and unload the control listens to the builder's BarBrushChanged event and break
 * point updates. Brush, size and LargeScale changes all end in UpdateMeterGraphics, which hands
 * the current brush to the visual host on the dispatcher thread. Overload state arrives through
 * UpdateOverloadState, which marshals calls from other threads onto the dispatcher.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.WpfCustomControls;
using PRIRORA.MeterSlotsLib;
using System;
using static PRIRORA.DisplayUtils.MeterFormatConverter;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastSignalMeterBar : MeterBarControl, IHandlesMeterOverloadUpdates
    {
        /// <summary>
        /// Receives every display setting of this bar; created after InitializeComponent so the
        /// named LevelMeter and OverloadMeter elements exist.
        /// </summary>
        private readonly SignalMeterBarVisualHostInterface visualHostInterface;
        /// <summary>
        /// Source of the bar background brush, created for the broadcast signal display type.
        /// </summary>
        private readonly SignalMeterBarBrushBuilder brushBuilder;

		public BroadcastSignalMeterBar()
        {
            InitializeComponent();
            visualHostInterface = new SignalMeterBarVisualHostInterface(LevelMeter, OverloadMeter, this);
            brushBuilder = new SignalMeterBarBrushBuilder(GetMeterDisplayType());
        }

        #region SingleMeterBarProperty
        /// <summary>
        /// A new bar info is handed to the visual host as a one-element array.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarProperty =
            DependencyProperty.Register("SingleMeterBar", typeof(SingleMeterBarInfo), typeof(BroadcastSignalMeterBar), new PropertyMetadata((d, s) => { ((BroadcastSignalMeterBar)d).UpdateMeterBarInfo(); }));

        public SingleMeterBarInfo SingleMeterBar
        {
            get { return (SingleMeterBarInfo)GetValue(SingleMeterBarProperty); }
            set { SetValue(SingleMeterBarProperty, value); }
        }
        #endregion

        #region LargeScaleProperty

        /// <summary>
        /// A change re-applies the display type and redraws the background; the LargeScale value
        /// itself is not passed on, since GetMeterDisplayType returns BroadcastSignal in every
        /// case.
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty =
            DependencyProperty.Register("LargeScale", typeof(bool), typeof(BroadcastSignalMeterBar), new UIPropertyMetadata(false, (d, s) => { ((BroadcastSignalMeterBar)d).UpdateMeterBarType(); }));

        public bool LargeScale
        {
            get { return (bool)GetValue(LargeScaleProperty); }
            set { SetValue(LargeScaleProperty, value); }
        }

        #endregion

        #region OverloadProperty
        /// <summary>
        /// The public wrapper has no setter, so the value is written only through
        /// UpdateOverloadState.
        /// </summary>
        public static readonly DependencyProperty OverloadProperty =
            DependencyProperty.Register("Overload", typeof(bool), typeof(BroadcastSignalMeterBar), new UIPropertyMetadata(false));

        public bool Overload
        {
            get { return (bool)GetValue(OverloadProperty); }
        }
        #endregion

        #region OfflineIoIndicationProperty
        public static readonly DependencyProperty OfflineIoIndicationProperty =
            DependencyProperty.Register("OfflineIoIndication", typeof(bool), typeof(BroadcastSignalMeterBar), new UIPropertyMetadata(false));

        public bool OfflineIoIndication
        {
            get { return (bool)GetValue(OfflineIoIndicationProperty); }
            set { SetValue(OfflineIoIndicationProperty, value); }
        }
        #endregion

        #region ShowOfflineIoIndicationProperty
        public static readonly DependencyProperty ShowOfflineIoIndicationProperty =
            DependencyProperty.Register("ShowOfflineIoIndication", typeof(bool), typeof(BroadcastSignalMeterBar), new UIPropertyMetadata(false));

        public bool ShowOfflineIoIndication
        {
            get { return (bool)GetValue(ShowOfflineIoIndicationProperty); }
            set { SetValue(ShowOfflineIoIndicationProperty, value); }
        }
        #endregion

        #region PeakHoldVisibilityProperty

        /// <summary>
        /// Visible turns peak display on in the visual host; Hidden or Collapsed turn it off.
        /// </summary>
        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility", typeof(Visibility), typeof(BroadcastSignalMeterBar), new UIPropertyMetadata(Visibility.Visible, (d, s) => { ((BroadcastSignalMeterBar)d).PeakHoldVisibilityPropertyChanged(d, s); }));

        public Visibility PeakHoldVisibility
        {
            get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        #endregion

        #region ShowOverloadProperty

        public static readonly DependencyProperty ShowOverloadProperty =
            DependencyProperty.Register("ShowOverload", typeof(bool), typeof(BroadcastSignalMeterBar), new UIPropertyMetadata(false, (d, s) => { ((BroadcastSignalMeterBar)d).ShowOverloadPropertyChanged(d, s); }));

        public bool ShowOverload
        {
            get { return (bool)GetValue(ShowOverloadProperty); }
            set { SetValue(ShowOverloadProperty, value); }
        }

        #endregion

        #region ShowLabelTextProperty

        public static readonly DependencyProperty ShowLabelTextProperty =
            DependencyProperty.Register("ShowLabelText", typeof(bool), typeof(BroadcastSignalMeterBar), new UIPropertyMetadata(true));

        public bool ShowLabelText
        {
            get { return (bool)GetValue(ShowLabelTextProperty); }
            set { SetValue(ShowLabelTextProperty, value); }
        }

        #endregion

        #region LazyUpdateProperty
        public static readonly DependencyProperty LazyUpdateProperty =
            DependencyProperty.Register("LazyUpdate", typeof(bool), typeof(BroadcastSignalMeterBar), new UIPropertyMetadata(false, (d, s) => { ((BroadcastSignalMeterBar)d).LazyUpdatePropertyChanged(d, s); }));

        public bool LazyUpdate
        {
            get { return (bool)GetValue(LazyUpdateProperty); }
            set { SetValue(LazyUpdateProperty, value); }
        }
        #endregion

        #region StableSectionColorProperty
        /// <summary>
        /// The three section colours reach the brush builder only in OnLoad, so changing them after
        /// the control has loaded does not alter the brush.
        /// </summary>
        public static readonly DependencyProperty StableSectionColorProperty = DependencyProperty.Register(nameof(StableSectionColor), typeof(Color), typeof(BroadcastSignalMeterBar), new PropertyMetadata(default(Color)));

        public Color StableSectionColor
        {
            get { return (Color)GetValue(StableSectionColorProperty); }
            set { SetValue(StableSectionColorProperty, value); }
        }
        #endregion

        #region CautionSectionColorProperty
        public static readonly DependencyProperty CautionSectionColorProperty = DependencyProperty.Register(nameof(CautionSectionColor), typeof(Color), typeof(BroadcastSignalMeterBar), new PropertyMetadata(default(Color)));

        public Color CautionSectionColor
        {
            get { return (Color)GetValue(CautionSectionColorProperty); }
            set { SetValue(CautionSectionColorProperty, value); }
        }
        #endregion

        #region WarningSectionColorProperty

        public static readonly DependencyProperty WarningSectionColorProperty = DependencyProperty.Register(nameof(WarningSectionColor), typeof(Color), typeof(BroadcastSignalMeterBar), new PropertyMetadata(default(Color)));
		public Color WarningSectionColor
		{
			get { return (Color)GetValue(WarningSectionColorProperty); }
			set { SetValue(WarningSectionColorProperty, value);}
		}
		#endregion

        private static MeterDisplayType GetMeterDisplayType()
        {
            return MeterDisplayType.BroadcastSignal;
        }

		/// <summary>
		/// Dimensions are passed before the brush is re-sent, so the host already has the new size
		/// when it receives the brush.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			visualHostInterface.SetMeterDimensions(MeterGrid.ActualWidth, MeterGrid.ActualHeight);

			UpdateMeterGraphics();
		}

		private void PeakHoldVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs s)
        {
            visualHostInterface.SetDisplayPeak(PeakHoldVisibility == Visibility.Visible);
        }

        private void UpdateMeterBarType()
        {
            visualHostInterface.SetMeterDisplayType(GetMeterDisplayType());
            UpdateMeterGraphics();
        }

        private void ShowOverloadPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs s)
        {
            visualHostInterface.SetDisplayOverload(ShowOverload);
        }

        private void LazyUpdatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs s)
        {
            visualHostInterface.SetLazyUpdate(LazyUpdate);
        }

        private void UpdateMeterBarInfo()
        {
            visualHostInterface.SetMeterBarInfo(new[] { SingleMeterBar });
        }

        /// <summary>
        /// When called off the dispatcher thread it re-queues itself with BeginInvoke and returns,
        /// so the brush is only ever set on the dispatcher thread.
        /// </summary>
        private void UpdateMeterGraphics()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(UpdateMeterGraphics));
                return;
            }

            visualHostInterface.SetMeterBarBackgroundBrush(brushBuilder.GetBarBrush());
        }

        /// <summary>
        /// Order matters here. Colours go to the builder before the handler is attached, the
        /// handler is attached before break point updates start, and UpdateMeterGraphics then sends
        /// a brush that already reflects those colours. The mask brush is a frozen copy of
        /// MeterGrid's background, so it can be used from threads other than the one that created
        /// it.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            visualHostInterface.SetIsLoaded(IsLoaded);
            brushBuilder.UpdateBrushColors(WarningSectionColor, CautionSectionColor, StableSectionColor);
            brushBuilder.BarBrushChanged += OnBarBrushChanged;
            brushBuilder.SubscribeToBreakPointUpdates();
            UpdateMeterGraphics();
            visualHostInterface.SetMeterBarMaskBrush((Brush)MeterGrid.Background.GetAsFrozen());
        }

        private void OnBarBrushChanged(object sender, EventArgs eventArgs)
        {
            UpdateMeterGraphics();
        }

        /// <summary>
        /// Undoes OnLoad in reverse order, stopping break point updates and detaching the handler
        /// before telling the visual host the control is no longer loaded, so the builder's event
        /// no longer refers to this control after unload.
        /// </summary>
        private void OnUnload(object sender, RoutedEventArgs e)
        {
            brushBuilder.UnsubscribeToBreakPointUpdates();
            brushBuilder.BarBrushChanged -= OnBarBrushChanged;
            visualHostInterface.SetIsLoaded(IsLoaded);
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            visualHostInterface.SetIsVisible(IsVisible);
        }

		/// <summary>
		/// Off the dispatcher thread it posts itself back with the same state and returns, because
		/// SetValue on a dependency object must run on its owning thread.
		/// </summary>
		public void UpdateOverloadState(bool overloadState)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new Action(() => UpdateOverloadState(overloadState)));
				return;
			}

			SetValue(OverloadProperty, overloadState);
		}
	}
}
