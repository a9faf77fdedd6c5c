/*
 * Draws one peak meter bar in dB, with a peak-hold marker and overload and clip lamps, from the
 * meter entries of the SingleMeterBarInfo chosen by BarNo. One static DispatcherTimer is shared by
 * every instance, and each loaded, visible instance subscribes its own tick handler. The handler
 * reads raw and peak levels, smooths the raw level over elapsed time, tracks overload and clip
 * state, then calls UpdateDisplay. UpdateDisplay draws the bar, marker and lamps from that state,
 * using heights cached by OnRenderSizeChanged. Changing BarNo or SingleMeterBars re-snapshots the
 * bar list, resets smoothing and the clip timer, and collapses the control when the index matches
 * no bar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.GUIFramework.Assigner.Meters;
using PRIRORA.GUIUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace GUIFramework.Assigner.Meters
{
    // Single-bar peak meter which illuminates an Overload LED when the meter reports overload,
    // and a clip LED (held for the configured duration) when the signal reaches +6dB.
    // Will display peaks down to a fixed minimum dB value (no adjustment of display gain).
    internal partial class OverloadableSignalMeterBar : MeterBarControl
    {
        /// <summary>
        /// Starts at 0 rather than at BarNo's default of -1, and follows BarNo only once that
        /// property changes; MeterInfo reads it.
        /// </summary>
        private int barIndex;    // Cache of previous MeterInfo index
        /// <summary>
        /// Created by the first constructor and shared by all instances, so one timer drives every
        /// meter; instances attach and detach only their own handler.
        /// </summary>
        private static DispatcherTimer s_refreshTimer;

        /// <summary>
        /// BarNo defaults to -1, which matches no bar.
        /// </summary>
        public static readonly DependencyProperty BarNoProperty = DependencyProperty.Register(nameof(BarNo), typeof(int), typeof(OverloadableSignalMeterBar), new UIPropertyMetadata(-1, OnBarNoPropertyChanged));
        public static readonly DependencyProperty SingleMeterBarsProperty = DependencyProperty.Register(nameof(SingleMeterBars), typeof(List<SingleMeterBarInfo>), typeof(OverloadableSignalMeterBar), new PropertyMetadata(OnSingleMeterBarsPropertyChanged));
        /// <summary>
        /// Overload0dB and Overload6dB have no public setters; UpdateOverloadIndicators writes them
        /// through SetValue on every display update so bindings can follow the overload and clip
        /// state.
        /// </summary>
        public static readonly DependencyProperty Overload0dBProperty = DependencyProperty.Register(nameof(Overload0dB), typeof(bool), typeof(OverloadableSignalMeterBar), new UIPropertyMetadata(false));
        public static readonly DependencyProperty Overload6dBProperty = DependencyProperty.Register(nameof(Overload6dB), typeof(bool), typeof(OverloadableSignalMeterBar), new UIPropertyMetadata(false));
        /// <summary>
        /// Its callback caches the value in showPeakHold, which UpdatePeakHold checks before moving
        /// the marker.
        /// </summary>
        public static readonly DependencyProperty PeakHoldVisibilityProperty = DependencyProperty.Register(nameof(PeakHoldVisibility), typeof(Visibility), typeof(OverloadableSignalMeterBar), new UIPropertyMetadata(Visibility.Visible, OnPeakHoldVisibilityChanged));



        /// <summary>
        /// Refilled from SingleMeterBars only when that property is set, so later edits to the
        /// bound list do not reach the tick until the property is set again.
        /// </summary>
        private readonly List<SingleMeterBarInfo> meterBars = new();     // Local copy
        // Local scaling values for level meter bar
        private const MeterDisplayType DisplayType = MeterDisplayType.SignalOverloadable;
        /// <summary>
        /// Converts the scale's dB limits to linear amplitude as 10^(dB/20) so raw levels can be
        /// clamped before the log; a -40 dB limit would give 0.01.
        /// </summary>
        private readonly double minLinearLevel = Math.Pow(10.0, 0.05 * MeterTableScale.MinScaleVal(DisplayType));
        private readonly double maxLinearLevel = Math.Pow(10.0, 0.05 * MeterTableScale.MaxScaleVal(DisplayType));
        /// <summary>
        /// Null when barIndex is outside the snapshot, which makes the tick fall back to
        /// InitDisplayDbVal for both levels.
        /// </summary>
        private SingleMeterBarInfo MeterInfo => barIndex is >= 0 && barIndex < meterBars.Count ? meterBars[barIndex] : null;
        // State
        private double smoothedDb = InitDisplayDbVal;
        /// <summary>
        /// The tick sets this to the larger of the peak-hold level and the smoothed level, so the
        /// marker never sits below the bar top.
        /// </summary>
        private double peakDisplayDb = InitDisplayDbVal;
        private bool isOverloaded;
        private bool isClipped;
        /// <summary>
        /// Timestamp from Stopwatch.GetTimestamp at the previous tick, used to scale the smoothing
        /// step by elapsed seconds.
        /// </summary>
        private long lastTimestamp;  // high-res tick count for smoothing
        // Times
        private long clipTimestamp;
        // LayoutUpdated Handling
        private double barFraction, barFillHeight, blackBarHeight;
        // OnSizeChanged Cache
        private double totalHeight, upperBarHeight, mainBarHeight;
        // Graphic sizing
        private const double InitDisplayDbVal = -43.0;

        /// <summary>
        /// When false, UpdatePeakHold returns at once and the marker stays where it was.
        /// </summary>
        private bool showPeakHold = true;
        /// <summary>
        /// Shared by both marker elements: UpdatePeakHold compares its Bottom with the new position
        /// to skip redundant updates, then assigns it to whichever marker is shown.
        /// </summary>
        private Thickness peakHoldMargin = new(2, 0, 2, 0);

        /// <summary>
        /// A new BarNo refreshes the display and visibility as a new SingleMeterBars does.
        /// </summary>
        private static void OnBarNoPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (OverloadableSignalMeterBar)source;
            // Cached before the shared handler runs, because that handler checks barIndex against
            // the new snapshot.
            ctrl.barIndex = ctrl.BarNo;
            OnSingleMeterBarsPropertyChanged(source, e);
        }
        public int BarNo
        {
            get => (int)GetValue(BarNoProperty);
            set => SetValue(BarNoProperty, value);
        }

        private static void OnSingleMeterBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (OverloadableSignalMeterBar)source;
            // Cleared first, so a null list leaves no bars and MeterInfo null.
            ctrl.meterBars.Clear();
            if (ctrl.SingleMeterBars == null)
            {
                ctrl.Visibility = Visibility.Collapsed;
                return;
            }

            ctrl.meterBars.AddRange(ctrl.SingleMeterBars.ToArray());
            // Checked against the new snapshot; a BarNo set later runs this check again.
            if (ctrl.barIndex is < 0 || ctrl.barIndex >= ctrl.meterBars.Count)
            {
                ctrl.Visibility = Visibility.Collapsed;
                return;
            }

            // Clears the clip timer and restarts smoothing from the floor so the new bar does not
            // start from the previous level.
            ctrl.clipTimestamp = 0;
            ctrl.smoothedDb = InitDisplayDbVal;     // Reset smDB
            ctrl.UpdateDisplay();
            ctrl.Visibility = Visibility.Visible;
        }
        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get => (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty);
            set => SetValue(SingleMeterBarsProperty, value);
        }

        public bool Overload0dB
        {
            get => (bool)GetValue(Overload0dBProperty);
        }

        public bool Overload6dB
        {
            get => (bool)GetValue(Overload6dBProperty);
        }

        private static void OnPeakHoldVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (OverloadableSignalMeterBar)source;
            ctrl.showPeakHold = ctrl.PeakHoldVisibility == Visibility.Visible;
        }
        public Visibility PeakHoldVisibility
        {
            get => (Visibility)GetValue(PeakHoldVisibilityProperty);
            set => SetValue(PeakHoldVisibilityProperty, value);
        }


        public OverloadableSignalMeterBar()
        {
            InitializeComponent();
            if (s_refreshTimer is null)
            {
                // Send is the highest dispatcher priority, so ticks run ahead of normal UI work;
                // the timer is enabled at construction and ticks whether or not a handler is
                // attached.
                s_refreshTimer = new(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                    IsEnabled = true
                };
            }
        }

        // Respond to meter layout/sizing update
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Cache max extent of meter going up, and of peak hold bar
            mainBarHeight = mainBarGrid.ActualHeight;
            upperBarHeight = upperBarGrid.ActualHeight;
            // UpdateBar and UpdatePeakHold scale fill fractions against this total and use the two
            // part heights to split the result.
            totalHeight = mainBarHeight + upperBarHeight;
            // Pixel positions depend on the new heights, so the bar is redrawn at once.
            UpdateDisplay();
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {

            double rawDb = InitDisplayDbVal;   // VERY low value (-infinity not supported)
            var peakDb = InitDisplayDbVal;
            // Skipped when hidden or without a bar, leaving both values at the floor so the bar
            // falls smoothly toward it.
            if (MeterInfo is not null && IsVisible)
            {
                // Set when any entry reports overload; once one does, the rest are not asked about
                // overload but still add their levels.
                isOverloaded = false;
                foreach (MeterEntry meterEntry in MeterInfo.MeterEntries)
                {
                    var levels = PRIRORA.MeterSlotsLib.MeterSlots.GetRawAndPeakMeterValue(meterEntry);   // GUI Thread
                    // Raw levels are linear amplitude: NaN or non-positive reads as the floor,
                    // otherwise the value is clamped to the linear range and turned into dB, e.g.
                    // 0.5 gives 20·log10(0.5) ≈ -6.02 dB. The peak-hold level below is converted
                    // without clamping.
                    var displayDb = double.IsNaN(levels[0]) || levels[0] <= 0
                        ? InitDisplayDbVal
                        : 20.0 * Math.Log10(RangeLimitHelper.RangeLimit(levels[0], minLinearLevel, maxLinearLevel));
                    var peakHoldDb = double.IsNaN(levels[1]) || levels[1] <= 0
                        ? InitDisplayDbVal
                        : 20.0 * Math.Log10(levels[1]);   // levels[1] is Peak Hold value
                    // With several entries, the bar follows the loudest raw level and the marker
                    // the loudest peak-hold level.
                    rawDb = Math.Max(rawDb, displayDb);
                    peakDb = Math.Max(peakDb, peakHoldDb);
                    if (!isOverloaded)
                    {
                        isOverloaded = PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(meterEntry);
                    }
                }
            }

            var now = Stopwatch.GetTimestamp();
            // On the first tick lastTimestamp is still 0, so the elapsed time covers the whole
            // timestamp count.
            var seconds = (now - lastTimestamp) / (double)Stopwatch.Frequency;
            lastTimestamp = now;
            var filterInput = rawDb;
            var rising = filterInput >= smoothedDb;
            // GetScaledDeltaDb gives a rate for the direction and current level; multiplying by
            // elapsed seconds turns it into this tick's step.
            var scaledDeltaDb = MeterTableScale.GetScaledDeltaDb(rising, smoothedDb, DisplayType);
            scaledDeltaDb *= seconds;
            // The step cannot pass the target: rising from -20 dB toward -10 dB, a 1.5 dB step
            // gives -18.5 dB, while a 15 dB step stops at -10 dB. When falling, Math.Max against
            // the negative gap does the same.
            if (rising)
            {
                scaledDeltaDb = Math.Min(scaledDeltaDb, filterInput - smoothedDb);
            }
            else
            {
                scaledDeltaDb = Math.Max(scaledDeltaDb, filterInput - smoothedDb);
            }

            smoothedDb += scaledDeltaDb;
            peakDisplayDb = Math.Max(peakDb, smoothedDb);
            // Clip is judged on the unsmoothed level, and each tick at or above 6 dB restarts the
            // hold.
            if (rawDb >= 6.0)
            {
                isClipped = true;
                clipTimestamp = now;
            }
            else if (isClipped)
            {
                // An OverloadHoldDuration of exactly 61.0 sets the limit to int.MaxValue seconds;
                // otherwise the clip clears once more than OverloadHoldDuration seconds pass after
                // the last clipping tick.
                var infinite = Singleton<MeterSettings>.Instance.OverloadHoldDuration == 61.0;
                if (now - clipTimestamp > Stopwatch.Frequency * (infinite ? int.MaxValue : Singleton<MeterSettings>.Instance.OverloadHoldDuration))
                {
                    isClipped = false;
                }
            }

            UpdateDisplay();
        }

        private void UpdateBar()
        {
            // Process main bar
            barFraction = MeterTableScale.GetMeterFill(smoothedDb, DisplayType);
            // Clamped to the range 0 to totalHeight - 1, so at least one pixel of black remains.
            barFillHeight = barFraction * totalHeight;
            if (barFillHeight > totalHeight - 1.0)
            {
                barFillHeight = totalHeight - 1.0;
            }
            if (barFillHeight < 0.0)
            {
                barFillHeight = 0.0;
            }

            var newBar = Math.Ceiling(totalHeight - barFillHeight);  // We want to round the black area *up* so that we might just catch the final white pixel.
            // An unchanged rounded height leaves the bar values untouched.
            if (newBar == blackBarHeight)
            {
                return;
            }

            blackBarHeight = newBar;
            // The black height is split: with totalHeight 200, upperBarHeight 40 and fill 0.5,
            // black is 100, so bar gets 40 and peakBar 60; a black height of 30 puts all 30 on
            // bar.
            if (blackBarHeight > upperBarHeight)
            {
                bar.Value = upperBarHeight;
                peakBar.Value = blackBarHeight - upperBarHeight;
            }
            else
            {
                bar.Value = blackBarHeight;
                peakBar.Value = 0.0;                // Peak bar (upper segment) empty because on main bar
            }
        }

        private void UpdatePeakHold()
        {
            if (!showPeakHold)
            {
                return;
            }
            // Marker height in pixels, one below the fill point and floored at 0.
            var newBar = MeterTableScale.GetMeterFill(peakDisplayDb, DisplayType) * totalHeight - 1.0;
            if (newBar < 0)
            {
                newBar = 0;
            }

            // With totalHeight 200, mainBarHeight 160 and fill 0.9, newBar is 179, above 159, so
            // peakHold gets a bottom margin of 19.
            if (newBar <= mainBarHeight - 1.0)
            {  // First go lower from the 0dB "high end" mark
                if (peakHoldMargin.Bottom == newBar)
                {   // If there is no change
                    return;
                }

                // Move the highlighted bar back to the main bar if required
                peakHold.Opacity = 0;
                noPeakHold.Opacity = 1;
                peakHoldMargin.Bottom = newBar;
                noPeakHold.Margin = peakHoldMargin;
            }
            else
            {   // Move the highlighted bar *up* to the upper segment bar - we want it to wash out the black behind it
                var lowBar = newBar - mainBarHeight;
                if (peakHoldMargin.Bottom == lowBar)
                {   // If there is no change
                    return;
                }

                peakHold.Opacity = 1;
                noPeakHold.Opacity = 0;
                peakHoldMargin.Bottom = lowBar;
                peakHold.Margin = peakHoldMargin;
            }
        }

        private void UpdateOverloadIndicators()
        {
            // Visibility is written only when it changes, and text and lamp always switch
            // together.
            if (isOverloaded)
            {
                if (messageOverload.Visibility != Visibility.Visible)
                {
                    messageOverload.Visibility = Visibility.Visible;
                    overloadLight.Visibility = Visibility.Visible;
                }
            }
            else if (messageOverload.Visibility != Visibility.Hidden)
            {
                messageOverload.Visibility = Visibility.Hidden;
                overloadLight.Visibility = Visibility.Hidden;
            }

            SetValue(Overload0dBProperty, isOverloaded);

            if (isClipped)
            {
                if (messageClip.Visibility != Visibility.Visible)
                {
                    messageClip.Visibility = Visibility.Visible;
                    clipLight.Visibility = Visibility.Visible;
                }
            }
            else if (messageClip.Visibility != Visibility.Hidden)
            {
                messageClip.Visibility = Visibility.Hidden;
                clipLight.Visibility = Visibility.Hidden;
            }

            SetValue(Overload6dBProperty, isClipped);
        }

        /// <summary>
        /// All three read the state left by the last tick and the cached heights.
        /// </summary>
        private void UpdateDisplay()
        {
            UpdateBar();
            UpdatePeakHold();
            UpdateOverloadIndicators();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }

            // A reloaded meter starts from the floor rather than an old reading.
            smoothedDb = InitDisplayDbVal;
            peakDisplayDb = InitDisplayDbVal;
            UpdateDisplay();
            if (s_refreshTimer is not null)
            {
                // Removing before adding keeps a single subscription when both Loaded and
                // visibility handling attach the handler.
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
                s_refreshTimer.Tick += s_refreshTimer_Tick;
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer is not null)
            {
                // Detached on unload so the shared timer stops calling into this control.
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        //Attach or dettach events and timers on becoming visible or invisible.
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Runs one tick at once so the display is current before the next interval; e is
                // null, which the handler does not read.
                s_refreshTimer_Tick(sender, null);   // Process data now even if we are not even attached yet
                if (s_refreshTimer is not null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else if (s_refreshTimer is not null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }
    }
}
