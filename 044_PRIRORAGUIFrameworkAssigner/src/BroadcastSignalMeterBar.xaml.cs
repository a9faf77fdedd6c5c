/*
 * Drives a height-based signal meter from a MeteredSignalLevel model. A type-wide DispatcherTimer
 * ticks every MeterSettings.METER_UPDATE_MS, and on each tick every attached, visible instance
 * refreshes the model and then redraws three things: the fill bar, the peak-hold marker and the
 * Overload flag. Dependency-property callbacks push settings into the model, or into cached fields
 * such as _showPeakHold and _lazyUpdate that the redraw path reads. All pixel sizes come from
 * _meterHeight, which is read from meterGrid on each render-size change, so a redraw before layout
 * uses a height of zero. With LazyUpdate on, small fill changes are held back until a large jump,
 * a run of small changes, or 200 ms has passed.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    ///     Interaction logic for BroadcastSignalMeterBar.xaml
    /// </summary>
    public partial class BroadcastSignalMeterBar
    {
        /// <summary>
        /// A new value is handed to the model, which is then reset and redrawn; see
        /// OnSingleMeterBarChanged.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarProperty = DependencyProperty.Register("SingleMeterBar",
            typeof (SingleMeterBarInfo), typeof (BroadcastSignalMeterBar),
            new PropertyMetadata((o, a) => ((BroadcastSignalMeterBar) o).OnSingleMeterBarChanged()));

        /// <summary>
        /// Switches the model between the standard and high-resolution scales, then redraws
        /// everything, including the colour bands.
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty = DependencyProperty.Register("LargeScale",
            typeof (bool), typeof (BroadcastSignalMeterBar),
            new UIPropertyMetadata(false, (o, a) => ((BroadcastSignalMeterBar) o).OnLargeScaleChanged()));

        /// <summary>
        /// The CLR wrapper has only a getter; UpdateOverload writes this with SetValue, and only
        /// when the value differs.
        /// </summary>
        public static readonly DependencyProperty OverloadProperty = DependencyProperty.Register("Overload",
            typeof (bool), typeof (BroadcastSignalMeterBar),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Mirrored into _showPeakHold. When hidden, UpdatePeakHold stops moving the marker but
        /// leaves its last margin in place.
        /// </summary>
        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility", typeof (Visibility), typeof (BroadcastSignalMeterBar),
                new UIPropertyMetadata(Visibility.Visible,
                    (o, a) => ((BroadcastSignalMeterBar) o).OnPeakHoldVisibilityChanged()));

        public static readonly DependencyProperty ShowOverloadProperty =
            DependencyProperty.Register("ShowOverload", typeof (bool), typeof (BroadcastSignalMeterBar),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Copied into _lazyUpdate so the per-tick path reads a plain field instead of the property
        /// store.
        /// </summary>
        public static readonly DependencyProperty LazyUpdateProperty = DependencyProperty.Register("LazyUpdate",
            typeof (bool), typeof (BroadcastSignalMeterBar), new UIPropertyMetadata(false, (o, a) =>
            {
                BroadcastSignalMeterBar broadcastSignalMeterBar = (BroadcastSignalMeterBar)o;
                broadcastSignalMeterBar.OnLazyUpdateChanged();
            }));

        /// <summary>
        /// Default is -10 dB. Both change points share one callback that recomputes the two band
        /// heights, each converted to a fill fraction on the scale chosen by ConfigType.
        /// </summary>
        public static readonly DependencyProperty ColourChangePoint1Property = DependencyProperty.Register(
            "ColourChangePoint1", typeof (double), typeof (BroadcastSignalMeterBar),
            new PropertyMetadata(-10.0,
                (o, a) => ((BroadcastSignalMeterBar) o).OnColourChangePointChanged()));

        public static readonly DependencyProperty ColourChangePoint2Property = DependencyProperty.Register(
            "ColourChangePoint2", typeof (double), typeof (BroadcastSignalMeterBar),
            new PropertyMetadata(-18.0,
                (o, a) => ((BroadcastSignalMeterBar) o).OnColourChangePointChanged()));

        /// <summary>
        /// Level in dB that the model starts from before any meter data arrives.
        /// </summary>
        public const double InitDisplayDbVal = -43.0;

        /// <summary>
        /// One timer for the whole type, created enabled when the class initialises. Each instance
        /// adds its own Tick handler in OnLoad and removes it in OnUnload; the timer itself keeps
        /// running.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
        {
            Interval = TimeSpan.FromMilliseconds(MeterSettings.METER_UPDATE_MS),
            IsEnabled = true
        };

        /// <summary>
        /// Starts on the standard broadcast display type; OnLargeScaleChanged switches it to match
        /// LargeScale.
        /// </summary>
        private readonly MeteredSignalLevel _datacontext = new MeteredSignalLevel(InitDisplayDbVal);
        private bool _showPeakHold = true;
        private Thickness _peakHoldMargin = new Thickness(2, 0, 2, 0);
        private bool _lazyUpdate;

        /// <summary>
        /// In lazy mode, a fill-proportion jump larger than this (5% of the meter) forces an
        /// immediate redraw.
        /// </summary>
        private const double LazyUpdateProportionChangeThreshold = 0.05;
        /// <summary>
        /// Last computed pixel height. A new height equal to this leads to no redraw request.
        /// </summary>
        private double _signalFillHeight;
        /// <summary>
        /// Stopwatch timestamp of the last height applied to meterFiller. Zero makes the 200 ms
        /// lazy timeout read as elapsed.
        /// </summary>
        private long _lastSignalDisplayUpdateTicks;
        private double _meterHeight;
        private double _signalFillProportion; // 0.0 , 1.0
        /// <summary>
        /// Changed heights not yet drawn in lazy mode. A nonzero count plus the timeout also flags
        /// a redraw.
        /// </summary>
        private int _lazyUpdateCount;
        /// <summary>
        /// Set when a changed height must be drawn on this refresh; cleared once meterFiller is
        /// updated.
        /// </summary>
        private bool _signalDisplayUpdatePending;

        public BroadcastSignalMeterBar()
        {
            _datacontext.SetMeterDisplayType(MeterDisplayType.BroadcastSignalMeter);
            
            InitializeComponent();
        }

        private static double LazyUpdateTimeoutMilliseconds
        {
            // Returns a count of Stopwatch ticks, not milliseconds: ticks per second times 0.2. It
            // is compared against tick differences.
            get { return Stopwatch.Frequency*0.200; } // 200 milliseconds
        }

        public double TimeSinceLastSignalDisplayUpdateTicks
        {
            get { return Stopwatch.GetTimestamp() - _lastSignalDisplayUpdateTicks; }
        }

        /// <summary>
        /// True when a redraw was requested, or when lazy mode has held back at least one change
        /// for more than 200 ms, so that a final small change still appears.
        /// </summary>
        public bool FlaggedForSignalDisplayUpdate
        {
            get { return _signalDisplayUpdatePending || _lazyUpdateCount > 0 && TimeSinceLastSignalDisplayUpdateTicks > LazyUpdateTimeoutMilliseconds; }
        }
        

        // shows an SingleMeterBarInfo with a meter and a label
        public SingleMeterBarInfo SingleMeterBar
        {
            get { return (SingleMeterBarInfo) GetValue(SingleMeterBarProperty); }
            set { SetValue(SingleMeterBarProperty, value); }
        }
        
        public bool LargeScale
        {
            get { return (bool) GetValue(LargeScaleProperty); }
            set { SetValue(LargeScaleProperty, value); }
        }

        public bool Overload
        {
            get { return (bool) GetValue(OverloadProperty); }
        }

        public Visibility PeakHoldVisibility
        {
            get { return (Visibility) GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        public bool ShowOverload
        {
            get { return (bool) GetValue(ShowOverloadProperty); }
            set { SetValue(ShowOverloadProperty, value); }
        }
        
        public bool LazyUpdate
        {
            get { return (bool) GetValue(LazyUpdateProperty); }
            set { SetValue(LazyUpdateProperty, value); }
        }

        public double ColourChangePoint1
        {
            get { return (double) GetValue(ColourChangePoint1Property); }
            set { SetValue(ColourChangePoint1Property, value); }
        }

        public double ColourChangePoint2
        {
            get { return (double) GetValue(ColourChangePoint2Property); }
            set { SetValue(ColourChangePoint2Property, value); }
        }


        // when LargeScale changes, or when display bars change
        private MeterDisplayType ConfigType()
        {
            // Shared by the model and UpdateColourBands so that the bar and the colour bands use
            // the same dB-to-fill mapping.
            return LargeScale ? MeterDisplayType.BroadcastSignalMeterHighRes : MeterDisplayType.BroadcastSignalMeter;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // bar sizes are precalculated based on meter size
            _meterHeight = meterGrid.ActualHeight;
            // Both the band heights and the bar are recomputed against the new height.
            UpdateUI();
        }

        // peak hold visibility changed
        private void OnPeakHoldVisibilityChanged()
        {
            _showPeakHold = PeakHoldVisibility == Visibility.Visible;

        }

        private void OnLargeScaleChanged()
        {
            _datacontext.SetMeterDisplayType(ConfigType());
            UpdateUI();
        }

        private void OnLazyUpdateChanged()
        {
            _lazyUpdate = LazyUpdate;
        }

        private void OnSingleMeterBarChanged()
        {
            // A null value clears the model's meter info and returns without a reset or redraw, so
            // the bar keeps its last drawn level.
            _datacontext.MeterInfo = SingleMeterBar;
            
            if (_datacontext.MeterInfo == null)
            {
                return;
            }
            // Clearing the timestamp lets the first lazy redraw for the new meter pass the timeout
            // check.
            _lastSignalDisplayUpdateTicks = 0;
            _datacontext.Reset();
            RefreshMeter();
        }

        private void OnColourChangePointChanged()
        {
            UpdateColourBands();
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // A hidden instance skips both the model refresh and the redraw, although it stays
            // attached to the timer.
            if (!IsVisible)
            {
                return; // save on resources
            }
            _datacontext.Refresh();
            RefreshMeter();
        }

        private double CalculateSignalFillHeight()
        {
            // Clamped to [0, height-1], then rounded up. For example, proportion 0.5 of height 101
            // gives 50.5, then 51; proportion 1.0 of height 100 gives 99.
            double num = _signalFillProportion * _meterHeight;
            if (num > _meterHeight - 1) num = _meterHeight - 1;
            if (num < 0) num = 0;
            return Math.Ceiling(num);
        }

        private void UpdateSignalLevel()
        {
            // The previous proportion is kept for the lazy-mode jump test below.
            double num = _signalFillProportion;
            _signalFillProportion = _datacontext.SignalMeterFillProportion;
            double num1 = CalculateSignalFillHeight();
            if (Math.Abs(num1 - _signalFillHeight) > Double.Epsilon)
            {
                _signalFillHeight = num1;
                // In lazy mode a change is drawn at once only if the proportion moved by more than
                // 0.05 or the count has passed 4. From zero, a run of small changes counts 1 to 5,
                // and the sixth sets the pending flag. Otherwise the change waits for the timeout.
                if (_lazyUpdate)
                {
                    // throttle updates
                    if (_lazyUpdateCount > 4 ||
                        Math.Abs(num - _signalFillProportion) > LazyUpdateProportionChangeThreshold)
                    {
                        _lazyUpdateCount = 0;
                        _signalDisplayUpdatePending = true;
                    }
                    _lazyUpdateCount++;
                }
                else
                {
                    _signalDisplayUpdatePending = true;
                }
            }

            // Applying the height resets the timestamp, the lazy count and the pending flag
            // together, starting a new throttle window.
            if (FlaggedForSignalDisplayUpdate)
            {
                meterFiller.Height = _signalFillHeight;
                _lastSignalDisplayUpdateTicks = Stopwatch.GetTimestamp();
                _lazyUpdateCount = 0;
                _signalDisplayUpdatePending = false;
            }
        }

        private void UpdatePeakHold()
        {
            if (_showPeakHold)
            {
                // The marker is placed by its bottom margin, one pixel below the peak fill and
                // clamped at zero; for example, a peak of 0.8 on height 200 gives 159.
                double num = _datacontext.PeakMeterFillProportion*_meterHeight - 1;
                if (num < 0) num = 0;
                // Thickness is a value type, so the cached copy is edited and then reassigned to
                // peakHold.Margin, and only when the bottom changes.
                if (Math.Abs(_peakHoldMargin.Bottom - num) > Double.Epsilon)
                {
                    _peakHoldMargin.Bottom = num;
                    peakHold.Margin = _peakHoldMargin;
                }
            }
        }

        private void UpdateOverload()
        {
            // ShowOverload gates the model's overload state; while it is false, Overload stays
            // false.
            bool over = _datacontext.IsOverloaded && ShowOverload;
            if (Overload != over)
            {
                SetValue(OverloadProperty, over);
            }
        }

        private void UpdateColourBands()
        {
            MeterDisplayType meterdisplaytype = ConfigType();
            // Each height is the meter height minus the fill at a change point. For example, a
            // fill of 0.6 for ColourChangePoint2 on a 200-pixel meter gives coverageMask 80.
            coverageMask.Height = _meterHeight - _meterHeight*MeterTableScale.GetMeterFill(ColourChangePoint2, meterdisplaytype);
            coveragePoints.Height = _meterHeight - _meterHeight*MeterTableScale.GetMeterFill(ColourChangePoint1, meterdisplaytype);
        }

        private void RefreshMeter()
        {
            // Fill, peak hold and overload are updated in this order on every tick and every
            // property change that redraws.
            UpdateSignalLevel();
            UpdatePeakHold();
            UpdateOverload();
        }

        private void UpdateUI()
        {
            UpdateColourBands();
            RefreshMeter();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Each load adds this instance's handler to the shared timer, then resets the model
            // and draws the initial state.
            if (s_refreshTimer != null)
                s_refreshTimer.Tick += s_refreshTimer_Tick;
            _datacontext.Reset();
            UpdateUI();
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            // Detaching stops ticks for an unloaded instance; the shared timer keeps running for
            // the others.
            if (s_refreshTimer != null)
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
        }
    }
}
