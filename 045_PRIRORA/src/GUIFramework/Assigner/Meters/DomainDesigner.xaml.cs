/*
 * Shows one bar, chosen by BarNo from SingleMeterBars, as a centre-zero meter. One static
 * DispatcherTimer is shared by every instance. On each tick the handler reads the bar's meter
 * entries, converts them to dB and keeps the reading of largest magnitude. UpdateMeter turns that
 * value into a fill of half the meter area's height and moves PeakSignal or PeakArrow away from
 * the midpoint. Instances attach to the timer while loaded and visible, and detach on unload or
 * hide.
 */
namespace GUIFramework.Assigner.Meters
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;
    using PRIRORA.DisplayUtils.MeterFormatConverter;
    using PRIRORA.MeterSlotsLib;
    using PRIRORA.NetworkTypes;
    using System.Windows.Controls;
    internal partial class DomainDesigner
    {
        private const double INIT_DISPLAY_DB_VAL = 0.0;
        private double m_valuedB = INIT_DISPLAY_DB_VAL;
        private double ledFill;
        private double ledHeight;
        private double peakLedTop;
        private double ledTop;
        private bool updateLedPos;
        private double peakTopOffset;
        /// <summary>
        /// Private copy of SingleMeterBars, refilled only when that property or BarNo changes, so
        /// edits to the bound list are not seen until it is set again.
        /// </summary>
        private List<SingleMeterBarInfo> m_BarInfo = new List<SingleMeterBarInfo>();

        private static DispatcherTimer s_refreshTimer;
        private MeterDisplayType m_DisplayType = MeterDisplayType.Sum; // hardcoded, currently no property to set this

        public DomainDesigner()
        {
            InitializeComponent();

            // Only the first instance creates the timer and later ones reuse it, so its interval
            // is fixed by MeterSettings.MeterUpdateMs at that moment.
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                    IsEnabled = true
                };
            }
        }

        public static readonly DependencyProperty BarNoProperty = DependencyProperty.Register(nameof(BarNo), typeof(int), typeof(DomainDesigner),
            new UIPropertyMetadata(-1, OnBarNoPropertyChanged));

        public static readonly DependencyProperty SingleMeterBarsProperty = DependencyProperty.Register(nameof(SingleMeterBars), typeof(List<SingleMeterBarInfo>), typeof(DomainDesigner),
            new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        private int m_barNo;
        /// <summary>
        /// Returns null whenever m_barNo is out of range for the copied list, which makes the tick
        /// fall back to 0 dB.
        /// </summary>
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
            DomainDesigner c = (DomainDesigner)source;
            // m_barNo must be updated before rerunning the list handler, because that handler
            // decides visibility from it.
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
            DomainDesigner c = (DomainDesigner)source;
            c.m_BarInfo.Clear();
            if (c.SingleMeterBars == null)
            {
                c.Visibility = Visibility.Collapsed;
                return;
            }

            // copy list
            c.m_BarInfo.AddRange(c.SingleMeterBars.ToArray());
            // BarNo must index into the new list, or the bar stays collapsed.
            if (c.m_barNo < 0 || c.m_barNo >= c.m_BarInfo.Count)
            {
                c.Visibility = Visibility.Collapsed;
            }
            else
            {
                c.m_valuedB = INIT_DISPLAY_DB_VAL;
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

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Half the area's height is the full travel in either direction. Until the first size
            // change this is 0, so both markers sit at 0.
            peakTopOffset = MeterArea.ActualHeight / 2.0;

            UpdateMeter();
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Starts at 0 dB, which is also the result when there is no bar or the control is
            // hidden, so the meter centres.
            double curmax = 0.0;
            if ((MeterInfo != null) && (IsVisible))
            {

                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    double newLevel = MeterSlots.GetRawMeterValue(entry);
                    double rdB;
                    // NaN or non-positive readings count as 0 dB. Otherwise the amplitude ratio
                    // converts to dB, e.g. 0.5 gives about -6.02 and 2.0 about +6.02.
                    if (double.IsNaN(newLevel) || (newLevel <= 0.0))
                        rdB = INIT_DISPLAY_DB_VAL;
                    else
                        rdB = 20.0 * Math.Log10(newLevel);

                    // Keeps the reading farthest from 0 dB whatever its sign: from -6 and +3 the
                    // result is -6, and on equal magnitude the earlier entry wins.
                    if (Math.Abs(curmax) < Math.Abs(rdB))
                        curmax = rdB;
                }
            }

            m_valuedB = curmax;
            UpdateMeter();
        }

        private void UpdateMeter()
        {
            ledFill = MeterTableScale.GetMeterFill(m_valuedB, m_DisplayType);
            // The fill scales to half-height travel and is clamped to [0, peakTopOffset]. pvalue
            // is the offset from the top, rounded up to whole pixels; e.g. half-height 50 and fill
            // 0.4 give ledHeight 20 and pvalue 30.
            ledHeight = ledFill * peakTopOffset;
            if (ledHeight > peakTopOffset)
            {
                ledHeight = peakTopOffset;
            }
            if (ledHeight < 0)
            {
                ledHeight = 0;
            }
            double pvalue = Math.Ceiling(peakTopOffset - ledHeight);

            // Exactly 0 dB puts both markers back on the midpoint.
            if (m_valuedB == 0.0)
            {
                peakLedTop = peakTopOffset;
                ledTop = peakTopOffset;
                updateLedPos = true;
            }
            else
            {
                // Positive values move PeakSignal off the midpoint and park PeakArrow there, and
                // negative values do the reverse. Each branch writes only when its moving marker's
                // target changed.
                bool positive = m_valuedB > 0.0;
                if ((positive) && (pvalue != peakLedTop))
                {
                    peakLedTop = pvalue;
                    ledTop = peakTopOffset;
                    updateLedPos = true;
                }
                else if ((!positive) && (pvalue != ledTop))
                {
                    peakLedTop = peakTopOffset;
                    ledTop = pvalue;
                    updateLedPos = true;
                }
            }

            if (updateLedPos)
            {
                PeakSignal.Value = peakLedTop;
                PeakArrow.Value = ledTop;
                updateLedPos = false;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                m_valuedB = INIT_DISPLAY_DB_VAL;
                UpdateMeter();
                if (s_refreshTimer != null)
                {
                    // Removing before adding keeps a single subscription when Loaded and
                    // IsVisibleChanged both fire.
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                // The static timer's Tick event holds a reference to this instance, so detaching
                // here also lets an unloaded control be collected.
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                m_valuedB = INIT_DISPLAY_DB_VAL;
                UpdateMeter();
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
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                }
            }
        }
    }
}
