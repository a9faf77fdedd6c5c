/*
 * Draws one vertical level bar with a peak-hold marker for the meter that BarNo selects from the
 * SingleMeterBars list. All SplMeterBar instances share one static DispatcherTimer, created by the
 * first instance. Each instance adds its tick handler while loaded and visible and removes it when
 * unloaded or hidden. On each tick the raw and peak values of every entry in the selected bar are
 * converted to decibels and the largest of each is kept. UpdateMeterLayout then turns those
 * readings into the bar's length and the marker's margin, and FsMode switches both the scale type
 * and the no-signal floor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for SplMeterBar.xaml
    /// </summary>
    public partial class SplMeterBar : MeterBarControl
    {
        /// <summary>
        /// Shared by every instance. Its Tick event carries one handler per subscribed bar, so all
        /// bars refresh on the same beat.
        /// </summary>
        private static DispatcherTimer s_refreshTimer = null;

        private List<MeterFormatConverter.SingleMeterBarInfo>
            m_barInfos = new List<MeterFormatConverter.SingleMeterBarInfo>();

        /// <summary>
        /// Thickness is a value type, so this copy is edited and then assigned back to the marker's
        /// Margin. Left and right stay at 2.
        /// </summary>
        private Thickness m_markerOffsetThickness = new Thickness(2, 0, 2, 0);

        // pseudo-defaults that should mostly get overridden by XAML binding
        private const Double INIT_DISPLAY_SPL_DB_VAL = 0;

        private const Double INIT_DISPLAY_FS_DB_VAL = -120;

        private MeterDisplayType m_meterType = MeterDisplayType.Spl;

        /// <summary>
        /// Floor reading used when a meter has no usable value. It is 0 in SPL mode and -120 in FS
        /// mode, set by OnFsModeChanged, and 0 until FsMode first changes.
        /// </summary>
        private Double m_pauseAtThisReading;
        private Double m_currentMeterReading = INIT_DISPLAY_SPL_DB_VAL;
        private Double m_peakMeterReading = INIT_DISPLAY_SPL_DB_VAL;

        /// <summary>
        /// Pixel height of MeterGrid, captured on each render-size change. While it is 0, both the
        /// bar length and the marker offset compute to 0.
        /// </summary>
        private Double m_meterHeight = 0;
        private Double m_meterFillHeight = 0;
        /// <summary>
        /// Last value written to MeterBar.Value, so the control is only touched when the rounded
        /// length changes.
        /// </summary>
        private Double m_meterFillHeightLast;
        private Boolean m_showPeak = true;
        private Boolean m_fsMode = false;

        /// <summary>
        /// Cached copy of BarNo, used as the index into m_barInfos.
        /// </summary>
        private int m_prevBarNo;

        public SplMeterBar()
        {
            InitializeComponent();

            // Only the first instance creates and starts the timer. Later instances reuse it with
            // the interval read at that moment.
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send);
                s_refreshTimer.Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs);
                s_refreshTimer.IsEnabled = true;
            }
        }

        #region Bar No. Dependency Property. Bar No. identifies the meter bar.

        public static readonly DependencyProperty
            BarNoProperty = DependencyProperty.Register("BarNo", typeof(int),
                typeof(SplMeterBar),
                new UIPropertyMetadata(-1, OnBarNoPropertyChanged));

        /// <summary>
        /// Re-runs the list handler so the new index is checked against the current list, and the
        /// bar is shown or collapsed to match. The default of -1 keeps the bar collapsed.
        /// </summary>
        private static void OnBarNoPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterBar meterBar = (SplMeterBar)source;

            meterBar.m_prevBarNo = meterBar.BarNo;
            OnSingleMeterBarsPropertyChanged(source, e);
        }

        public int BarNo
        {
            get { return (int)GetValue(BarNoProperty); }
            set { SetValue(BarNoProperty, value); }
        }

        #endregion

        #region Single MeterBars Dependency Property

        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(List<MeterFormatConverter.SingleMeterBarInfo>),
                typeof(SplMeterBar), new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        /// <summary>
        /// Takes a snapshot of the bound list, so later edits to that list object are not seen
        /// until the property is set again. A null list or an index outside it collapses the bar.
        /// Otherwise the reading resets to the floor and the layout is redrawn before the bar is
        /// shown.
        /// </summary>
        private static void OnSingleMeterBarsPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            SplMeterBar meterBar = (SplMeterBar)source;

            meterBar.m_barInfos.Clear();
            if (meterBar.SingleMeterBars == null)
            {
                meterBar.Visibility = Visibility.Collapsed;
                return;
            }

            meterBar.m_barInfos.AddRange(meterBar.SingleMeterBars.ToArray());

            if (meterBar.m_prevBarNo < 0 || meterBar.m_prevBarNo >= meterBar.m_barInfos.Count)
            {
                meterBar.Visibility = Visibility.Collapsed;
                return;
            }

            meterBar.m_currentMeterReading = meterBar.m_pauseAtThisReading;

            meterBar.UpdateMeterLayout();
            meterBar.Visibility = Visibility.Visible;
        }

        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<MeterFormatConverter.SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        #endregion

        #region PeakHoldVisibility Dependency Property

        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility", typeof(Visibility), typeof(SplMeterBar),
                new UIPropertyMetadata(Visibility.Visible, OnPeakHoldVisibilityChanged));

        /// <summary>
        /// m_showPeak mirrors this property so CalculateMarkerOffsets can test a field. Hidden or
        /// Collapsed stops marker updates and leaves the marker where it last was.
        /// </summary>
        private static void OnPeakHoldVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterBar meterBar = (SplMeterBar)source;

            // update cached flag.
            if (meterBar.PeakHoldVisibility == Visibility.Visible)
            {
                meterBar.m_showPeak = true;
            }
            else
            {
                meterBar.m_showPeak = false;
            }
        }

        public Visibility PeakHoldVisibility
        {
            get => (Visibility)GetValue(PeakHoldVisibilityProperty);
            set => SetValue(PeakHoldVisibilityProperty, value);
        }

        #endregion

        #region Fs Mode

        public static readonly DependencyProperty FsModeProperty =
            DependencyProperty.Register("FsMode", typeof(bool), typeof(SplMeterBar),
                new UIPropertyMetadata(false, OnFsModeChanged));

        /// <summary>
        /// Switching mode changes both the fill scale and the floor. The current reading is not
        /// reset here, so the next tick or list change brings it onto the new floor.
        /// </summary>
        private static void OnFsModeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterBar meterBar = (SplMeterBar)source;

            meterBar.m_fsMode = meterBar.FsMode;
            meterBar.m_meterType = meterBar.m_fsMode ? MeterDisplayType.SplFs : MeterDisplayType.Spl;
            meterBar.m_pauseAtThisReading = meterBar.m_fsMode ? INIT_DISPLAY_FS_DB_VAL : INIT_DISPLAY_SPL_DB_VAL;
            meterBar.UpdateMeterLayout();
        }

        public bool FsMode
        {
            get => (bool)GetValue(FsModeProperty);
            set => SetValue(FsModeProperty, value);
        }

        #endregion

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            m_meterHeight = MeterGrid.ActualHeight;
            UpdateMeterLayout();
        }

        /// <summary>
        /// Null when the cached bar number is outside the snapshot, which makes the tick fall back
        /// to the floor reading.
        /// </summary>
        private MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get
            {
                if (m_prevBarNo < 0 || m_prevBarNo >= m_barInfos.Count)
                {
                    return null;
                }

                return m_barInfos[m_prevBarNo];
            }
        }

        /// <summary>
        /// In SPL mode, a raw value of 0.5 gives 20*log10(0.5) ≈ -6.02 dB; that is below the floor
        /// of 0, so the reading stays 0. A raw value of 10 gives 20 dB. In FS mode the floor is
        /// -120, so the -6.02 dB reading does show. NaN or non-positive values map to the floor
        /// instead of to log10's NaN or negative infinity.
        /// </summary>
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            Double new_meterReading = m_pauseAtThisReading;
            Double new_peakMeterReading = m_pauseAtThisReading;

            if (MeterInfo != null && IsVisible)
            {
                foreach (var entry in MeterInfo.MeterEntries)
                {
                    var currPeak = MeterSlotsLib.MeterSlots.GetRawAndPeakMeterValue(entry);

                    Double from_meterValue = Double.IsNaN(currPeak[0]) || currPeak[0] <= 0
                        ? m_pauseAtThisReading
                        : 20 * Math.Log10(currPeak[0]);

                    Double from_peakMeterValue = Double.IsNaN(currPeak[1]) || currPeak[1] <= 0
                        ? m_pauseAtThisReading
                        : 20 * Math.Log10(currPeak[1]);

                    new_meterReading = Math.Max(new_meterReading, from_meterValue);
                    new_peakMeterReading = Math.Max(new_peakMeterReading, from_peakMeterValue);
                }
            }

            m_currentMeterReading = new_meterReading;
            // The peak hold never sits below the current level, even if the peak source reports a
            // lower value.
            m_peakMeterReading = Math.Max(new_peakMeterReading, m_currentMeterReading);
            UpdateMeterLayout();
        }

        /// <summary>
        /// GetMeterFill's result is scaled by the pixel height and clamped to 0..height-1. The
        /// bar's Value is then the unfilled length, rounded up. With a height of 200, a fill of 0.3
        /// gives 60 px filled and a Value of 140. A fill of 1.2 gives 240, which is clamped to 199
        /// for a Value of 1.
        /// </summary>
        private void CalculateMeterDimensions()
        {
            Double from_percent = m_meterFillHeight;
            m_meterFillHeight =
                 MeterTableScale.GetMeterFill(m_currentMeterReading, m_meterType);
            from_percent = m_meterFillHeight * m_meterHeight;

            if (from_percent > m_meterHeight - 1)
            {
                from_percent = m_meterHeight - 1;
            }

            if (from_percent < 0)
            {
                from_percent = 0;
            }

            Double newLength = Math.Ceiling(m_meterHeight - from_percent);

            if (newLength != m_meterFillHeightLast)
            {
                m_meterFillHeightLast = newLength;

                MeterBar.Value = m_meterFillHeightLast;
            }
        }

        private void CalculateMarkerOffsets()
        {
            if (m_showPeak)
            {
                // Peak position in pixels from the bottom, minus one. With a height of 200, a fill
                // of 0.5 gives a bottom margin of 99, and a negative result is clamped to 0.
                Double offset = MeterTableScale.GetMeterFill(m_peakMeterReading, m_meterType) * m_meterHeight - 1;

                if (offset < 0)
                {
                    offset = 0;
                }

                if (m_markerOffsetThickness.Bottom != offset)
                {
                    m_markerOffsetThickness.Bottom = offset;

                    PositionMeterIndicator.Margin = m_markerOffsetThickness;
                }
            }
        }

        /// <summary>
        /// Draws the bar length first, then the peak marker. Both read m_meterHeight, m_meterType
        /// and the current readings, so those must be set before this is called.
        /// </summary>
        private void UpdateMeterLayout()
        {
            CalculateMeterDimensions();
            CalculateMarkerOffsets();
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription, even when this runs
        /// after a visibility change has already subscribed.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                m_currentMeterReading = m_pauseAtThisReading;

                UpdateMeterLayout();

                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        /// <summary>
        /// Leaves the shared timer so a bar that is no longer loaded stops receiving ticks.
        /// </summary>
        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        /// <summary>
        /// On becoming visible, runs one tick at once so the bar shows current values without
        /// waiting for the next interval. On hiding, it leaves the timer.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                s_refreshTimer_Tick(sender, null);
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
