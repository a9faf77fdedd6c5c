/*
 * Drives a VU-style bar with ballistic movement, a peak-hold marker and two overload indicators
 * for the bar chosen by BarNo from SingleMeterBars. All instances share one static
 * DispatcherTimer. On each tick the handler reads raw and peak values for the bar's entries and
 * converts them to dB. It then moves the displayed level toward the loudest reading at a
 * MeterTableScale rate scaled by the real time since the last tick, and tracks a latched +6 dB
 * overload. UpdateMeter redraws from this state using region heights taken in OnRenderSizeChanged.
 */
namespace GUIFramework.Assigner.Meters
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Threading;
    using PRIRORA.DisplayUtils.MeterFormatConverter;
    using PRIRORA.MeterSlotsLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Ranges;
    using System.Windows.Controls;

    internal partial class PluginTable
    {
        private const MeterDisplayType DisplayType = MeterDisplayType.Vu;
        /// <summary>
        /// Floor in dB, used as the starting level and for NaN or non-positive readings.
        /// </summary>
        private const double InitDisplayDbVal = -43.0;
        private double ledFill;
        private double ledHeight;
        private double mLedTop;
        private bool mLogHand;
        private static DispatcherTimer s_refreshTimer;
        private long m_lastTimeStamp;
        private long m_logHoldStart;
        private double ledHeight1;
        private double ledHeight2;
        /// <summary>
        /// Full travel in pixels: filterWrapper's height (the upper span in the level arithmetic)
        /// plus ledWrapper's height (the lower span).
        /// </summary>
        private double totalLedHeightOffset;
        private readonly List<SingleMeterBarInfo> m_BarInfo = new List<SingleMeterBarInfo>();
        /// <summary>
        /// Scale limits are converted from dB to amplitude ratios by 10^(dB/20), so a limit of -20
        /// dB would give 0.1. Raw readings are clamped to these before the log.
        /// </summary>
        private readonly double minRatio = Math.Pow(10, 0.05 * MeterTableScale.MinScaleVal(MeterDisplayType.Vu));
        private readonly double maxRatio = Math.Pow(10, 0.05 * MeterTableScale.MaxScaleVal(MeterDisplayType.Vu));
        private double m_valuedB = InitDisplayDbVal;
        private double m_peakValuedB = InitDisplayDbVal;
        private bool m_overLoad;
        /// <summary>
        /// One Thickness is shared by both peak markers. Its Bottom records the last margin written
        /// to either of them.
        /// </summary>
        private Thickness thickness = new Thickness(2, 0, 2, 0);
        /// <summary>
        /// Cached copy of PeakHoldVisibility, so ticks need not read the dependency property.
        /// </summary>
        private bool showPeakHold = true;
        public PluginTable()
        {
            InitializeComponent();


            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                    IsEnabled = true
                };
            }
        }
        public static readonly DependencyProperty BarNoProperty = DependencyProperty.Register(nameof(BarNo), typeof(int), typeof(PluginTable),
                                                                                              new UIPropertyMetadata(-1, OnBarNoPropertyChanged));

        public static readonly DependencyProperty SingleMeterBarsProperty = DependencyProperty.Register(nameof(SingleMeterBars),
                                                                                                        typeof(List<SingleMeterBarInfo>),
                                                                                                        typeof(PluginTable),
                                                                                                        new PropertyMetadata(
                                                                                                            OnSingleMeterBarsPropertyChanged));

        private int m_barNo;
        private SingleMeterBarInfo MeterInfo
        {
            get
            {
                if (m_barNo >= 0 && m_barNo < m_BarInfo.Count)
                    return m_BarInfo[m_barNo];
                else
                    return null;            // not visible then...
            }
        }

        private static void OnBarNoPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PluginTable c = (PluginTable)source;
            // Set before rerunning the list handler, which reads m_barNo to decide visibility.
            c.m_barNo = c.BarNo;
            OnSingleMeterBarsPropertyChanged(source, e);
        }

        public int BarNo
        {
            get
            {
                return (int)GetValue(BarNoProperty);
            }
            set
            {
                SetValue(BarNoProperty, value);
            }
        }
        private static void OnSingleMeterBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PluginTable c = (PluginTable)source;
            c.m_BarInfo.Clear();
            if (c.SingleMeterBars == null)
            {
                c.Visibility = Visibility.Collapsed;
                return;
            }

            // copy list
            c.m_BarInfo.AddRange(c.SingleMeterBars.ToArray());
            if (c.m_barNo < 0 || c.m_barNo >= c.m_BarInfo.Count)
            {
                c.Visibility = Visibility.Collapsed;
            }
            else
            {
                // A new selection resets the hold start and the level to the floor. mLogHand,
                // m_peakValuedB and m_overLoad keep their values until the next tick.
                c.m_logHoldStart = 0;
                c.m_valuedB = InitDisplayDbVal;
                c.UpdateMeter();
                c.Visibility = Visibility.Visible;
            }
        }
        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get
            {
                return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty);
            }
            set
            {
                SetValue(SingleMeterBarsProperty, value);
            }
        }
        /// <summary>
        /// Read-only to callers; UpdateOverloadIndicators writes these after each redraw so
        /// bindings can follow the overload state.
        /// </summary>
        public bool Overload0dB => (bool)GetValue(Overload0dBProperty);

        public bool Overload6dB => (bool)GetValue(Overload6dBProperty);

        public static readonly DependencyProperty Overload0dBProperty = DependencyProperty.Register(nameof(Overload0dB), typeof(bool), typeof(PluginTable),
                                                                                                    new UIPropertyMetadata(false));
        public static readonly DependencyProperty Overload6dBProperty = DependencyProperty.Register(nameof(Overload6dB), typeof(bool), typeof(PluginTable),
                                                                                                    new UIPropertyMetadata(false));
        private static void OnPeakHoldVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PluginTable c = (PluginTable)source;
            c.showPeakHold = (c.PeakHoldVisibility == Visibility.Visible);
        }
        public Visibility PeakHoldVisibility
        {
            get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }
        public static readonly DependencyProperty PeakHoldVisibilityProperty = DependencyProperty.Register(nameof(PeakHoldVisibility), typeof(Visibility),
                                                                                                           typeof(PluginTable),
                                                                                                           new UIPropertyMetadata(Visibility.Visible,
                                                                                                                                  OnPeakHoldVisibilityChanged));

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Region heights are read after layout. Until then they are 0, so the level and peak
            // positions collapse to 0.
            ledHeight2 = ledWrapper.ActualHeight;
            ledHeight1 = filterWrapper.ActualHeight;
            totalLedHeightOffset = ledHeight2 + ledHeight1;
            UpdateMeter();
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // With no selected bar, or while hidden, both targets stay at the floor and the level
            // falls toward it.
            double curmax = InitDisplayDbVal;
            double pmax = InitDisplayDbVal;
            if ((MeterInfo != null) && (IsVisible))
            {
                // Reset only on ticks that read entries; otherwise the last overload state
                // persists.
                m_overLoad = false;     // reset for all entries
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    double[] values = MeterSlots.GetRawAndPeakMeterValue(entry);

                    double rdB;
                    // The raw value is clamped into the scale's ratio range before conversion, so
                    // rdB never leaves the scale. The peak value below is not clamped.
                    if (double.IsNaN(values[0]) || ((values[0]) <= 0.0))
                        rdB = InitDisplayDbVal;
                    else
                        rdB = 20.0 * Math.Log10(RangeLimitHelper.RangeLimit(values[0], minRatio, maxRatio));

                    double rpdB;
                    if (double.IsNaN(values[1]) || ((values[1]) <= 0.0))
                        rpdB = InitDisplayDbVal;
                    else
                        rpdB = 20.0 * Math.Log10(values[1]);
                    curmax = Math.Max(curmax, rdB);
                    pmax = Math.Max(pmax, rpdB);

                    // Once one entry reports overload, the remaining entries are not queried.
                    if (!m_overLoad)
                        m_overLoad = MeterSlots.GetMeterOverload(entry);
                }
            }


            long timeStamp = Stopwatch.GetTimestamp();
            // Seconds since the previous tick. m_lastTimeStamp starts at 0, so the first tick sees
            // a huge interval and the clamp below lets the level jump straight to the target.
            double elapsedTime = (double)(timeStamp - m_lastTimeStamp) / (double)Stopwatch.Frequency;
            m_lastTimeStamp = timeStamp;
            bool positive = curmax >= m_valuedB;
            // MeterTableScale supplies a rate that depends on direction and current level; it is
            // multiplied by the elapsed seconds, then limited so the level does not pass curmax.
            // E.g. rising from -20 dB to -10 dB, a rate of 30 gives 1.5 dB per 50 ms tick, while
            // 300 would give 15, clamped to 10.
            double scaledDeltaDb = MeterTableScale.GetScaledDeltaDb(positive, m_valuedB, DisplayType);
            scaledDeltaDb *= elapsedTime;   // scale now
            if (positive)
                scaledDeltaDb = Math.Min(scaledDeltaDb, curmax - m_valuedB);
            else
                scaledDeltaDb = Math.Max(scaledDeltaDb, curmax - m_valuedB);
            m_valuedB += scaledDeltaDb;
            // The peak marker never sits below the displayed level.
            m_peakValuedB = Math.Max(pmax, m_valuedB);

            // The latch for the +6 dB indicator is set, and its hold restarted, whenever curmax
            // reaches 6 dB. It is released after OverloadHoldDuration seconds below that. Because
            // rdB is clamped to the scale, this needs a scale maximum of at least 6 dB.
            if (curmax >= 6.0)
            {
                mLogHand = true;
                m_logHoldStart = timeStamp;
            }
            else if (mLogHand)
            {
                // A setting of exactly 61 makes the hold int.MaxValue seconds, about 68 years,
                // which keeps the latch set in practice.
                bool constant = Singleton<MeterSettings>.Instance.OverloadHoldDuration == 61.0;
                if ((timeStamp - m_logHoldStart) > Stopwatch.Frequency * (constant ? int.MaxValue : Singleton<MeterSettings>.Instance.OverloadHoldDuration))
                {
                    mLogHand = false;
                }
            }
            //------------------------------------------------------------------------------------
            UpdateMeter();
        }

        private void UpdateLevel()
        {
            // Fill times total travel, clamped to [0, total - 1]; ledTopValue is the unfilled
            // distance from the top. E.g. with spans 20 and 100 and fill 0.5, the height is 60 and
            // the top 60, so peakGridLine gets 20 and ledValue 40. Fill 0.9 gives top 12, so
            // peakGridLine gets 12 and ledValue 0.
            ledFill = MeterTableScale.GetMeterFill(m_valuedB, DisplayType);
            ledHeight = ledFill * totalLedHeightOffset;
            if (ledHeight > totalLedHeightOffset - 1)
            {
                ledHeight = totalLedHeightOffset - 1;
            }
            if (ledHeight < 0)
            {
                ledHeight = 0;
            }
            double ledTopValue = Math.Ceiling(totalLedHeightOffset - ledHeight);

            // Controls are written only when the rounded top moves.
            if (ledTopValue != mLedTop)
            {
                this.mLedTop = ledTopValue;
                if (mLedTop > ledHeight1)
                {
                    peakGridLine.Value = ledHeight1;
                    ledValue.Value = mLedTop - ledHeight1;
                }
                else
                {
                    peakGridLine.Value = mLedTop;
                    ledValue.Value = 0;
                }
            }
        }
        private void UpdatePeakHold()
        {
            if (showPeakHold)
            {
                // Peak height in pixels from the bottom, minus one and floored at 0. Heights
                // within the lower span use bookmarkTopLevel. Above it bookmarkSecondaryLevel
                // takes over, with its margin measured from the span's top; e.g. span 100 and
                // height 130 give margin 30.
                double peakLevelHeight = (MeterTableScale.GetMeterFill(m_peakValuedB, DisplayType) * totalLedHeightOffset) - 1;
                if (peakLevelHeight < 0)
                {
                    peakLevelHeight = 0;
                }
                if (peakLevelHeight <= ledHeight2 - 1)
                {
                    // Comparing with the shared Bottom skips writes when the margin is unchanged.
                    // Opacity, not visibility, switches between the two markers.
                    if (thickness.Bottom != peakLevelHeight)
                    {
                        bookmarkSecondaryLevel.Opacity = 0;
                        bookmarkTopLevel.Opacity = 1;
                        thickness.Bottom = peakLevelHeight;
                        bookmarkTopLevel.Margin = thickness;
                    }
                }
                else
                {
                    if (thickness.Bottom != (peakLevelHeight - ledHeight2))
                    {
                        bookmarkSecondaryLevel.Opacity = 1;
                        bookmarkTopLevel.Opacity = 0;
                        thickness.Bottom = peakLevelHeight - ledHeight2;
                        bookmarkSecondaryLevel.Margin = thickness;
                    }
                }
            }
        }
        private void UpdateOverloadIndicators()
        {
            if (m_overLoad)
            {
                // Indicators are touched only when their visibility must change. Hidden keeps
                // their layout space.
                if (overload0dbIndicatorElement.Visibility != Visibility.Visible)
                {
                    overload0dbIndicatorElement.Visibility = Visibility.Visible;
                    overload0dbIndicator.Visibility = Visibility.Visible;
                }
            }
            else if (overload0dbIndicatorElement.Visibility != Visibility.Hidden)
            {
                overload0dbIndicatorElement.Visibility = Visibility.Hidden;
                overload0dbIndicator.Visibility = Visibility.Hidden;
            }
            SetValue(Overload0dBProperty, m_overLoad);

            if (mLogHand)
            {
                if (overload6dbIndicatorElement.Visibility != Visibility.Visible)
                {
                    overload6dbIndicatorElement.Visibility = Visibility.Visible;
                    overload6dbIndicator.Visibility = Visibility.Visible;
                }
            }
            else if (overload6dbIndicatorElement.Visibility != Visibility.Hidden)
            {
                overload6dbIndicatorElement.Visibility = Visibility.Hidden;
                overload6dbIndicator.Visibility = Visibility.Hidden;
            }
            SetValue(Overload6dBProperty, mLogHand); 
        }
        /// <summary>
        /// Redraws from the stored state without reading meters, so property callbacks and size
        /// changes can call it between ticks.
        /// </summary>
        private void UpdateMeter()
        {
            UpdateLevel();
            UpdatePeakHold();
            UpdateOverloadIndicators();

        }



        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                // Loading resets level and peak to the floor and attaches to the timer, removing
                // first so only one handler stays attached.
                m_valuedB = InitDisplayDbVal;
                m_peakValuedB = InitDisplayDbVal;
                UpdateMeter();
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Runs one tick at once so the meter shows current readings. m_lastTimeStamp did
                // not advance while hidden, so this tick's step covers the whole hidden period.
                s_refreshTimer_Tick(sender, null);
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }
    }
}
