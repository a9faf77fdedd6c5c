using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.UtilsLib.Ranges;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib.Platform;
using System.Collections.Generic;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
// True Peak Meter Bar
// ===================
// UI for True Peak Meter bar
// 
// - displays data from two sources: signal source and peak hold source
//   - signal source is source for the current meter bar
//   - peak hold source sits on top of the signal source bar to show peak hold information
//
// - uses a MeteredSignalLevel for each source
//
// - updates and display visuals on the meter bar every MeterSettings.MeterUpdateMs ms


    public partial class TruePeakMeterBar : MeterBarControl
    {
        // pool of system constants
        private const MeterDisplayType ScaleType = MeterDisplayType.TruePeak;
        /// <summary>
        /// This sits 3 dB below the bottom of the scale, so a new or reset bar starts off the
        /// scale. For example, a scale minimum of -60 gives -63.
        /// </summary>
        private static readonly double s_initValueDb;
        /// <summary>
        /// The top of the true-peak scale is the overload threshold, and IsOverloaded is set only
        /// when the peak hold level is strictly above it.
        /// </summary>
        private static readonly double s_overloadLevelDb;

        // the shared refresh timer for all instances of this meter class
        private static readonly DispatcherTimer s_refreshTimer;

        public static readonly DependencyProperty LabelTextStyleProperty = DependencyProperty.Register("LabelTextStyle", typeof(Style), typeof(TruePeakMeterBar), new PropertyMetadata(null));
        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(TruePeakMeterBar), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty BrushOverTargetProperty = DependencyProperty.Register("BrushOverTarget", typeof(Brush), typeof(TruePeakMeterBar), new PropertyMetadata(Brushes.White));
        public static readonly DependencyProperty BrushUnderTargetProperty = DependencyProperty.Register("BrushUnderTarget", typeof(Brush), typeof(TruePeakMeterBar), new PropertyMetadata(Brushes.White));
        public static readonly DependencyProperty PeakHoldLineHeightProperty = DependencyProperty.Register("PeakHoldLineHeight", typeof(double), typeof(TruePeakMeterBar), new PropertyMetadata(1.0));
        public static readonly DependencyProperty PeakHoldIsOverTargetProperty = DependencyProperty.Register("PeakHoldIsOverTarget", typeof(bool), typeof(TruePeakMeterBar), new PropertyMetadata(false));
        public static readonly DependencyProperty IsOverloadedProperty = DependencyProperty.Register("IsOverloaded", typeof(bool), typeof(TruePeakMeterBar), new PropertyMetadata(false));

        // for specifying the signal source and peak hold source whose meter bar information is displayed
        public static readonly DependencyProperty SignalSourceInfoProperty = DependencyProperty.Register("SignalSourceInfo", typeof(List<SingleMeterBarInfo>), typeof(TruePeakMeterBar), new PropertyMetadata(null, (w, v) => ((TruePeakMeterBar)w).UpdateSignalSource()));
        public static readonly DependencyProperty PeakHoldSourceInfoProperty = DependencyProperty.Register("PeakHoldSourceInfo", typeof(List<SingleMeterBarInfo>), typeof(TruePeakMeterBar), new PropertyMetadata(null, (w, v) => ((TruePeakMeterBar)w).UpdatePeakHoldSource()));

        // the rates of change for the signal source meter bar and the target value
        public static readonly DependencyProperty AttackRateProperty = DependencyProperty.Register("AttackRate", typeof(double), typeof(TruePeakMeterBar), new PropertyMetadata(0.0, (w, v) => ((TruePeakMeterBar)w).UpdateAttackRate()));
        public static readonly DependencyProperty ReleaseRateProperty = DependencyProperty.Register("ReleaseRate", typeof(double), typeof(TruePeakMeterBar), new PropertyMetadata(100.0, (w, v) => ((TruePeakMeterBar)w).UpdateReleaseRate()));
        public static readonly DependencyProperty TargetValueDbProperty = DependencyProperty.Register("TargetValueDb", typeof(double), typeof(TruePeakMeterBar), new PropertyMetadata(0.0, (w, v) => ((TruePeakMeterBar)w).UpdateTargetValue()));
        
        // width applied to the meter bar control
        public static readonly DependencyProperty MeterBarWidthProperty = DependencyProperty.Register("MeterBarWidth", typeof(double), typeof(TruePeakMeterBar), new PropertyMetadata(0.0, (w, v) => ((TruePeakMeterBar)w).UpdateBars()));

        static TruePeakMeterBar()
        {
            s_initValueDb = MeterTableScale.MinScaleVal(ScaleType) - 3.0;
            s_overloadLevelDb = MeterTableScale.MaxScaleVal(ScaleType);

            // create the timer that drives the refresh of the bar
            if (!ProcessUtil.IsInDesignMode)
            {
                // One timer is shared by every instance, and each loaded, visible bar hooks its
                // own Refresh to it. No timer is created in the designer, so every use of it
                // checks for null.
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs), IsEnabled = true
                };
            }
        }

        // the atomic meter system controls for the source and peak hold bars
        private readonly MeteredSignalLevel m_source = new MeteredSignalLevel(s_initValueDb);
        /// <summary>
        /// The peak hold level is given its own fixed rates for a rate of 0. AttackRate and
        /// ReleaseRate change only the signal source.
        /// </summary>
        private readonly MeteredSignalLevel m_peakHold = new MeteredSignalLevel(s_initValueDb)
        {
            AttackDeltaDb = MeterSettings.RateToDelta(0.0, true),
            ReleaseDeltaDb = MeterSettings.RateToDelta(0.0, false)
        };

        // margin used to position the peak hold bar
        private Thickness m_peakHoldBarMargin = new Thickness(0);

        /// <summary>
        /// create new TruePeakMeterBar object
        /// </summary>
        public TruePeakMeterBar()
        {
            // Both levels use the same scale type, so their fill proportions and dB values can be
            // compared with TargetValueDb and the overload level.
            m_source.SetMeterDisplayType(ScaleType);
            m_peakHold.SetMeterDisplayType(ScaleType);

            // apply the initial attack and release rates
            UpdateAttackRate();
            UpdateReleaseRate();

            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
            IsVisibleChanged += OnIsVisibleChanged;

            // The rates are applied before InitializeComponent, because they only touch the level
            // objects. UpdateTargetLine below needs m_targetRow, so it must come after
            // InitializeComponent.
            InitializeComponent();

            // position the target line
            UpdateTargetLine();
        }

        /// <summary>
        /// LabelText style
        /// </summary>
        public Style LabelTextStyle
        {
            get
            {
                return (Style)GetValue(LabelTextStyleProperty);
            }

            set
            {
                SetValue(LabelTextStyleProperty, value);
            }
        }
        
        /// <summary>
        /// LabelText
        /// </summary>
        public string LabelText
        {
            get
            {
                return (string)GetValue(LabelTextProperty);
            }

            set
            {
                SetValue(LabelTextProperty, value);
            }
        }
        
        /// <summary>
        /// Meter bar brush to display when the signal level is above the limit set by TargetValueDb
        /// </summary>
        public Brush BrushOverTarget
        {
            get
            {
                return (Brush)GetValue(BrushOverTargetProperty);
            }

            set
            {
                SetValue(BrushOverTargetProperty, value);
            }
        }
        
        /// <summary>
        /// Meter bar brush to display when the signal level is below the limit set by TargetValueDb
        /// </summary>
        public Brush BrushUnderTarget
        {
            get
            {
                return (Brush)GetValue(BrushUnderTargetProperty);
            }

            set
            {
                SetValue(BrushUnderTargetProperty, value);
            }
        }
        
        /// <summary>
        /// Height of the peak hold signal region that will be displayed on top of the signal level region 
        /// </summary>
        public double PeakHoldLineHeight
        {
            get
            {
                return (double)GetValue(PeakHoldLineHeightProperty);
            }

            set
            {
                SetValue(PeakHoldLineHeightProperty, value);
            }
        }

        /// <summary>
        /// Indicate if the peak hold signal value is above the target value in this instance
        /// </summary>
        public bool PeakHoldIsOverTarget
        {
            get
            {
                return (bool)GetValue(PeakHoldIsOverTargetProperty);
            }

            set
            {
                SetValue(PeakHoldIsOverTargetProperty, value);
            }
        }

        /// <summary>
        /// Indicate if the peak hold signal value is above the overload level in this instance
        /// </summary>
        public bool IsOverloaded
        {
            get
            {
                return (bool)GetValue(IsOverloadedProperty);
            }

            set
            {
                SetValue(IsOverloadedProperty, value);
            }
        }

        /// <summary>
        /// Meter bar display information (including source signal, color bar, gradient bar description) 
        /// for the signal source to be used in this instance
        /// </summary>
        public List<SingleMeterBarInfo> SignalSourceInfo
        {
            get
            {
                return (List<SingleMeterBarInfo>)GetValue(SignalSourceInfoProperty);
            }

            set
            {
                SetValue(SignalSourceInfoProperty, value);
            }
        }

        /// <summary>
        /// Meter bar display information (including source signal, color bar, gradient bar description) 
        /// for the signal peak hold source to be used in this instance
        /// </summary>
        public List<SingleMeterBarInfo> PeakHoldSourceInfo
        {
            get
            {
                return (List<SingleMeterBarInfo>)GetValue(PeakHoldSourceInfoProperty);
            }

            set
            {
                SetValue(PeakHoldSourceInfoProperty, value);
            }
        }

        /// <summary>
        /// Attack rate when the signal source level is increasing
        /// </summary>
        public double AttackRate
        {
            get
            {
                return (double)GetValue(AttackRateProperty);
            }

            set
            {
                SetValue(AttackRateProperty, value);
            }
        }

        /// <summary>
        /// Release rate when the signal source level is decreasing
        /// </summary>
        public double ReleaseRate
        {
            get
            {
                return (double)GetValue(ReleaseRateProperty);
            }

            set
            {
                SetValue(ReleaseRateProperty, value);
            }
        }

        /// <summary>
        /// target value in dB that is used to determine if the color of the True Peak bar is changed to 
        /// BrushOverTarget (when the level is above this value) or to BrushUnderTarget (when the level is below this value)
        /// </summary>
        public double TargetValueDb
        {
            get
            {
                return (double)GetValue(TargetValueDbProperty);
            }

            set
            {
                SetValue(TargetValueDbProperty, value);
            }
        }

        /// <summary>
        /// bar content width
        /// </summary>
        public double MeterBarWidth
        {
            get
            {
                return (double)GetValue(MeterBarWidthProperty);
            }

            set
            {
                SetValue(MeterBarWidthProperty, value);
            }
        }

        /// <summary>
        /// Set the signal source to be used
        /// </summary>
        private void UpdateSignalSource()
        {
            var infoSource = SignalSourceInfo;
            // A null or empty list clears the source, and only the first entry is used. The label
            // becomes empty when there is no source.
            var source = infoSource != null && infoSource.Count > 0 ? infoSource[0] : null;

            LabelText = source == null ? string.Empty : source.Label;
            m_source.MeterInfo = source;
            // The level is reset whenever the source changes, so the new source does not start
            // from the old source's level.
            m_source.Reset();

            UpdateBars();
        }

        /// <summary>
        /// Set the signal source to be used as peak hold
        /// </summary>
        private void UpdatePeakHoldSource()
        {
            var peakInfoSource = PeakHoldSourceInfo;
            var peak = peakInfoSource != null && peakInfoSource.Count > 0 ? peakInfoSource[0] : null;

            m_peakHold.MeterInfo = peak;
            m_peakHold.Reset();

            UpdateBars();
        }

        /// <summary>
        /// Update after the target value changes
        /// </summary>
        private void UpdateTargetValue()
        {
            UpdateTargetLine();
            UpdateBars();
        }

        /// <summary>
        /// Update after the signal source attack rate changes
        /// </summary>
        private void UpdateAttackRate()
        {
            m_source.AttackDeltaDb = MeterSettings.RateToDelta(AttackRate, true);
        }

        /// <summary>
        /// Update after the signal source release rate changes
        /// </summary>
        private void UpdateReleaseRate()
        {
            m_source.ReleaseDeltaDb = MeterSettings.RateToDelta(ReleaseRate, false);
        }

        /// <summary>
        /// convert normalised value to real screen space
        /// </summary>
        /// <param name="fillProportion"></param>
        /// <returns></returns>
        private double ToScreenHeight(double fillProportion)
        {
            // The value is floored to whole device-independent units. For example, a proportion of
            // 0.5 in a row 101 high gives 50.
            return Math.Floor(fillProportion * m_meterRow.ActualHeight);
        }

        /// <summary>
        /// Update the target line after the the target value or the bar height changed
        /// </summary>
        private void UpdateTargetLine()
        {
            // The lower inner row takes the under-target brush, so its height marks where the
            // colour switches to the over-target brush.
            m_targetRow.Height = new GridLength(ToScreenHeight(MeterTableScale.GetMeterFill(TargetValueDb, ScaleType)));
        }

        /// <summary>
        /// Update display of both source meter bar and peak hold meter bar
        /// </summary>
        private void UpdateBars()
        {
            // A width of 0 or less leaves the control width unchanged.
            if (MeterBarWidth > 0)
            {
                m_meterBarControl.Width = MeterBarWidth;
            }

            // The source bar height is clamped to the meter row, so fill values outside 0..1
            // cannot overflow it.
            m_sourceBar.Height = RangeLimitHelper.RangeLimit(ToScreenHeight(m_source.SignalMeterFillProportion), 0.0, m_meterRow.ActualHeight);
            // The bottom margin puts the top edge of the peak line at the peak level. For example,
            // a fill of 0.5 in a 200-high row with a 1-high line gives a margin of 99.
            m_peakHoldBarMargin.Bottom = ToScreenHeight(m_peakHold.SignalMeterFillProportion) - PeakHoldLineHeight;

            var clipRectHeight = Math.Floor(m_meterRow.ActualHeight);

            // clip the peak hold line and position it on the bar
            if (m_peakHoldBarMargin.Bottom < 0)
            {
                m_peakHoldBarMargin.Bottom = 0;
            }

            // At or above the top of the row the line is hidden. In the band just below the top it
            // is shortened. For example, with a clip height of 200, a line height of 3 and a
            // margin of 198.5, the height becomes 1.5.
            if (m_peakHoldBarMargin.Bottom >= clipRectHeight)
            {
                m_peakHoldBar.Height = 0;
                m_peakHoldBarMargin.Bottom = 0;
            }
            else if (m_peakHoldBarMargin.Bottom >= clipRectHeight - PeakHoldLineHeight)
            {
                m_peakHoldBar.Height = clipRectHeight - m_peakHoldBarMargin.Bottom;
            }
            else
            {
                // The height is set only when it differs, which avoids a needless layout pass on
                // every tick.
                if (!m_peakHoldBar.Height.Equals(PeakHoldLineHeight))
                {
                    m_peakHoldBar.Height = PeakHoldLineHeight;
                }
            }

            m_peakHoldBar.Margin = m_peakHoldBarMargin;

            PeakHoldIsOverTarget = m_peakHold.SignalLevelDecibels > TargetValueDb;
            IsOverloaded = m_peakHold.SignalLevelDecibels > s_overloadLevelDb;
        }

        /// <summary>
        /// The call back for the shared refresh timer
        /// </summary>
        private void Refresh(object sender, EventArgs e)
        {
            // Hidden bars skip the work, even if they are still subscribed.
            if (IsVisible)
            {
                m_source.Refresh();
                m_peakHold.Refresh();
                
                UpdateBars();
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // A size change alters the row height, so the target line is repositioned in screen
            // units.
            UpdateTargetLine();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The display is brought up to date at once instead of waiting for the first timer
            // tick.
            m_source.Refresh();
            m_peakHold.Refresh();
            UpdateBars();

            if (s_refreshTimer != null)
            {
                // Removing the handler first keeps it from being added twice, because Loaded and
                // IsVisibleChanged can both subscribe.
                s_refreshTimer.Tick -= Refresh;
                s_refreshTimer.Tick += Refresh;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= Refresh;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                // The handler is always removed, then added again only while visible. This keeps
                // at most one subscription.
                s_refreshTimer.Tick -= Refresh;

                if (IsVisible)
                {
                    s_refreshTimer.Tick += Refresh;
                }
            }
        }
    }
}
