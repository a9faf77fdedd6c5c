/*
 * Shows a compressor meter as a clipped bar. On each shared timer tick it reads raw values for
 * every entry of the first SingleMeterBarInfo in SingleMeterBars, converts each to dB and keeps
 * the lowest, never above 0 dB. That level becomes PlotMaskLength, the length to clip from the
 * meter along MeterOrientation. The static DispatcherTimer is created by the first instance; each
 * instance subscribes when loaded and visible, and unsubscribes when unloaded or hidden.
 * PlotMaskLength is written on change or at least every 200 ms, and a null or empty list hides the
 * control.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
namespace PRIRORA.GUIFramework.Assigner
{

    public class CompressorMeterBar : MeterBarControl
    {
        private const MeterDisplayType DisplayType = MeterDisplayType.CompressorMeter;
        private const double DefaultDisplayDbVal = 0.0;
        /// <summary>
        /// Shared by all instances: the first constructor creates it enabled, and later
        /// constructors reuse it.
        /// </summary>
        private static DispatcherTimer s_refreshTimer;


        public CompressorMeterBar()
        {
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.METER_UPDATE_MS),
                    IsEnabled = true
                };
            }
            Loaded += OnLoad;
            Unloaded += OnUnload;

            // Loading and visibility changes both control the timer subscription; see OnLoad and
            // OnIsVisibleChanged.
            IsVisibleChanged += OnIsVisibleChanged;
        }

        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof (List<SingleMeterBarInfo>), typeof (CompressorMeterBar),
                new PropertyMetadata((o, a) => ((CompressorMeterBar) o).OnSingleMeterBarsChanged()));

        /// <summary>
        /// The default of 0.0 clips nothing.
        /// </summary>
        public static readonly DependencyProperty PlotMaskLengthProperty = DependencyProperty.Register("PlotMaskLength",
            typeof (double), typeof (CompressorMeterBar), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MeterOrientationProperty =
            DependencyProperty.Register("MeterOrientation", typeof (Orientation), typeof (CompressorMeterBar),
                new PropertyMetadata(Orientation.Vertical,
                    (o, a) => ((CompressorMeterBar) o).OnMeterOrientationPropertyChanged()));

        // set this to the instance of the MeterInfo class that 
        // will contain the relevant data to calculate meter fill level

        private SingleMeterBarInfo MeterInfo
        {
            get { return _datacontext; }
            set { _datacontext = value; }
        }

        // when data type changes (single meter to multi meter or vice versa), meter info needs to be reset
        // with new information from the appropriate meter
        private void OnSingleMeterBarsChanged()
        {
            // ReSharper disable AssignNullToNotNullAttribute
            if (SingleMeterBars == null || SingleMeterBars.Count == 0)
            {
                // just hide all meters, if the information is null
                Visibility = Visibility.Hidden;
                return;
            }
            // Only the first entry of the list is metered.
            MeterInfo = SingleMeterBars[0];

            // A zero timestamp makes the next UpdatePlotMask treat the last write as long past,
            // and the level restarts at 0 dB.
            _lastTimer = 0;
            measuredMeterFillLevel = DefaultDisplayDbVal;
            UpdatePlotMask();
            Visibility = Visibility.Visible;
        }

        // ReSharper restore AssignNullToNotNullAttribute
        // reference to info on the single meter
        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        // Height or width (depending on orientation) set to non-zero to clip displayed meter bar
        public double PlotMaskLength
        {
            get { return (double)GetValue(PlotMaskLengthProperty); }
            set { SetValue(PlotMaskLengthProperty, value); }
        }

        // Set to Vertical (default) for vertically displayed meter, Horizontal for horizontally displayd meter
        public Orientation MeterOrientation
        {
            get { return (Orientation)GetValue(MeterOrientationProperty); }
            set { SetValue(MeterOrientationProperty, value); }
        }

        /// <summary>
        /// Empty hook for subclasses. Orientation changes still take effect at the next
        /// UpdatePlotMask, which reads MeterOrientation each time.
        /// </summary>
        protected virtual void OnMeterOrientationPropertyChanged()
        {
        }

        // whenever user resizes meter control
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            UpdatePlotMask();
        }


        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Starting at 0 dB caps the result at 0. With no meter info, or while hidden, the
            // level stays 0 dB.
            double maxFillDb = DefaultDisplayDbVal;
            if (MeterInfo != null && IsVisible)
            {
                foreach (MeterEntry meterEntry in MeterInfo.MeterEntries)
                {
                    double rawValue = MeterSlotsLib.MeterSlots.GetRawMeterValue(meterEntry);

                    double valDb;
                    // NaN or non-positive raw values count as 0 dB; positive ones use 20·log10.
                    // For example, 0.5 gives about -6.02 dB, while 2.0 gives about +6.02, which
                    // the Min then discards.
                    if (Double.IsNaN(rawValue) || rawValue <= 0.0)
                    {
                        valDb = DefaultDisplayDbVal;
                    }
                    else
                    {
                        valDb = 20*Math.Log10(rawValue);
                    }
                    maxFillDb = Math.Min(maxFillDb, valDb);
                }
            }
            measuredMeterFillLevel = maxFillDb;
            UpdatePlotMask();
        }


        private void UpdatePlotMask()
        {
            // Update PlotMask, used for clipping
            double meterFill = MeterTableScale.GetMeterFill(measuredMeterFillLevel, DisplayType);
            // Length along the meter's axis. The fill is clamped to [0, length-1], and the mask is
            // the remaining length rounded up; for example, fill 0.25 on 200 px gives plotPct 50
            // and mask 150.
            double meterLength = MeterOrientation == Orientation.Horizontal ? ActualWidth : ActualHeight;
            double plotPct = meterFill*meterLength;
            if (plotPct > meterLength - 1) plotPct = meterLength - 1;
            if (plotPct < 0) plotPct = 0;
            double plotMask = Math.Ceiling(meterLength - plotPct);

            bool bUpdate = false;
            if (Math.Abs(plotMask - _nextMask)> Double.Epsilon)
            {
                _nextMask = plotMask;
                bUpdate = true;
            }

            // PlotMaskLength is written when the mask changed, or otherwise once at least 200 ms
            // of Stopwatch ticks have passed since the last write.
            if (bUpdate ||
                (Stopwatch.GetTimestamp() - _lastTimer) > Stopwatch.Frequency*0.200)
            {
                // refresh on change, otherwise at least every 200 milliseconds
                _lastTimer = Stopwatch.GetTimestamp();
                PlotMaskLength = _nextMask;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                measuredMeterFillLevel = DefaultDisplayDbVal;
                UpdatePlotMask();
                if (s_refreshTimer != null)
                {
                    // Removing before adding keeps one subscription per instance when both Loaded
                    // and IsVisibleChanged fire.
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            // Detaching stops ticks for this instance only; the shared timer keeps running.
            if (s_refreshTimer != null)
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
        }

        /// <summary>
        /// Becoming visible restarts from 0 dB and subscribes; becoming hidden unsubscribes, so
        /// hidden instances receive no ticks.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                measuredMeterFillLevel = DefaultDisplayDbVal;
                UpdatePlotMask();
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else
            {
                if (s_refreshTimer != null)
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }


        #region NotSoPublic

        // as above, but no one gets these
        private double measuredMeterFillLevel;
        /// <summary>
        /// Last computed mask, compared with each new one to detect a change.
        /// </summary>
        private double _nextMask = 0.0;
        /// <summary>
        /// Stopwatch timestamp of the last PlotMaskLength write.
        /// </summary>
        private long _lastTimer = 0;
        /// <summary>
        /// Backing store for MeterInfo.
        /// </summary>
        private SingleMeterBarInfo _datacontext;

        #endregion NotSoPublic
    }
}
