/*
 * Draws a loudness meter column from seven metered loudness values: a momentary bar, short-term
 * and integrated level lines, momentary and short-term peak lines, a loudness-range bar and a
 * target band, each placed by setting pixel heights and margins. Each value lives in its own
 * MeteredValue, fed from the first entry of the matching SourceInfo list and offset by
 * AbsoluteTarget. One static dispatcher timer is shared by all instances, and each loaded, visible
 * instance hooks Refresh to it; Refresh updates every metered value and then redraws. Size,
 * scale-type and variance changes recompute the target band and below-target row in pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib.Ranges;
using Media = System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// The Loudness Bar Meter is a meter bar with the additional "Loudness Momentary, Short
    /// and Integrated" labels
    /// </summary>
    public partial class LoudnessMSIBarMeter
    {
        /// <summary>
        /// Shared by every instance of the control, so one tick drives the refresh of all meters
        /// that are currently subscribed.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer;

        /// <summary>
        /// Initializes the <see cref="LoudnessMSIBarMeter"/> class.
        /// </summary>
        static LoudnessMSIBarMeter()
        {
            // All dependency properties are registered here so their static fields are set before
            // any instance exists. Only the SourceInfo, ScaleType, AbsoluteTarget and
            // TargetVariance properties carry change callbacks, so changing the other properties
            // does not redraw anything by itself.
            BrushMProperty = DependencyProperty.Register("BrushM", typeof(Media.Brush), typeof(LoudnessMSIBarMeter), new PropertyMetadata(Media.Brushes.White));
            BrushSProperty = DependencyProperty.Register("BrushS", typeof(Media.Brush), typeof(LoudnessMSIBarMeter), new PropertyMetadata(Media.Brushes.White));
            BrushIUnderTargetProperty = DependencyProperty.Register("BrushIUnderTarget", typeof(Media.Brush), typeof(LoudnessMSIBarMeter), new PropertyMetadata(Media.Brushes.White));
            BrushIWithinTargetProperty = DependencyProperty.Register("BrushIWithinTarget", typeof(Media.Brush), typeof(LoudnessMSIBarMeter), new PropertyMetadata(Media.Brushes.White));
            BrushOverTargetProperty = DependencyProperty.Register("BrushOverTarget", typeof(Media.Brush), typeof(LoudnessMSIBarMeter), new PropertyMetadata(Media.Brushes.White));
            BrushScaleUnderTargetProperty = DependencyProperty.Register("BrushScaleUnderTarget", typeof(Media.Brush), typeof(LoudnessMSIBarMeter), new PropertyMetadata(Media.Brushes.White));
            BrushTargetRangeProperty = DependencyProperty.Register("BrushTargetRange", typeof(Media.Brush), typeof(LoudnessMSIBarMeter), new PropertyMetadata(Media.Brushes.Black));
            BrushLraProperty = DependencyProperty.Register("BrushLra", typeof(Media.Brush), typeof(LoudnessMSIBarMeter), new PropertyMetadata(Media.Brushes.White));
            LabelTextStyleProperty = DependencyProperty.Register("LabelTextStyle", typeof(Style), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null));
            MeterScaleTextStyleProperty = DependencyProperty.Register("MeterScaleTextStyle", typeof(Style), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null));
            SourceInfoMProperty = DependencyProperty.Register("SourceInfoM", typeof(List<SingleMeterBarInfo>), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).RebindSource(LoudnessValue.M)));
            SourceInfoMPeakProperty = DependencyProperty.Register("SourceInfoMPeak", typeof(List<SingleMeterBarInfo>), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).RebindSource(LoudnessValue.MPeak)));
            SourceInfoSProperty = DependencyProperty.Register("SourceInfoS", typeof(List<SingleMeterBarInfo>), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).RebindSource(LoudnessValue.S)));
            SourceInfoSPeakProperty = DependencyProperty.Register("SourceInfoSPeak", typeof(List<SingleMeterBarInfo>), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).RebindSource(LoudnessValue.SPeak)));
            SourceInfoIProperty = DependencyProperty.Register("SourceInfoI", typeof(List<SingleMeterBarInfo>), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).RebindSource(LoudnessValue.I)));
            SourceInfoRangeMinProperty = DependencyProperty.Register("SourceInfoRangeMin", typeof(List<SingleMeterBarInfo>), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).RebindSource(LoudnessValue.RangeMin)));
            SourceInfoRangeMaxProperty = DependencyProperty.Register("SourceInfoRangeMax", typeof(List<SingleMeterBarInfo>), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).RebindSource(LoudnessValue.RangeMax)));
            ScaleTypeProperty = DependencyProperty.Register("ScaleType", typeof(MeterDisplayType), typeof(LoudnessMSIBarMeter), new PropertyMetadata(MeterDisplayType.LinearPower, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).UpdateScale()));
            ScaleTextLabelValuesProperty = DependencyProperty.Register("ScaleTextLabelValues", typeof(double[]), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null));
            ScaleLineMarkerValuesProperty = DependencyProperty.Register("ScaleLineMarkerValues", typeof(double[]), typeof(LoudnessMSIBarMeter), new PropertyMetadata(null));
            RelativeToDisplayOffsetProperty = DependencyProperty.Register("RelativeToDisplayOffset", typeof(double), typeof(LoudnessMSIBarMeter), new PropertyMetadata(0.0));
            AbsoluteTargetProperty = DependencyProperty.Register("AbsoluteTarget", typeof(double), typeof(LoudnessMSIBarMeter), new PropertyMetadata(0.0, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).UpdateOffset()));
            TargetVarianceProperty = DependencyProperty.Register("TargetVariance", typeof(double), typeof(LoudnessMSIBarMeter), new PropertyMetadata(0.0, (dependencyObject, args) => ((LoudnessMSIBarMeter)dependencyObject).UpdateTargetRange()));
            PositionRelativeToTargetIProperty = DependencyProperty.Register("PositionRelativeToTargetI", typeof(PositionRelativeToTarget), typeof(LoudnessMSIBarMeter), new PropertyMetadata(PositionRelativeToTarget.Unknown));
            PeakLevelLineHeightProperty = DependencyProperty.Register("PeakLevelLineHeight", typeof(double), typeof(LoudnessMSIBarMeter), new PropertyMetadata(1.0));
            LevelLineHeightProperty = DependencyProperty.Register("LevelLineHeight", typeof(double), typeof(LoudnessMSIBarMeter), new PropertyMetadata(3.0));
            IsOverloadedMProperty = DependencyProperty.Register("IsOverloadedM", typeof(bool), typeof(LoudnessMSIBarMeter), new PropertyMetadata(false));
            IsOverloadedSProperty = DependencyProperty.Register("IsOverloadedS", typeof(bool), typeof(LoudnessMSIBarMeter), new PropertyMetadata(false));
            IsOverloadedIProperty = DependencyProperty.Register("IsOverloadedI", typeof(bool), typeof(LoudnessMSIBarMeter), new PropertyMetadata(false));

            // Created already enabled with the highest dispatcher priority and the interval from
            // MeterSettings.MeterUpdateMs. Instances only attach and detach their Tick handlers
            // and never stop the timer.
            s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
            {
                Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                IsEnabled = true
            };
        }

        /// <summary>
        /// Built per instance with one MeteredValue for every LoudnessValue member, each configured
        /// by CreateMeteredValue. Every lookup by enum member therefore always finds an entry.
        /// </summary>
        private readonly Dictionary<LoudnessValue, MeteredValue> _meteredValues =
            Enum.GetValues(typeof (LoudnessValue))
                .Cast<LoudnessValue>()
                .ToDictionary((k) => k, CreateMeteredValue);

        /// <summary>
        /// Thickness is a struct, so these cached margins are passed by ref to the line-update
        /// methods and keep their state between display updates.
        /// </summary>
        private Thickness _sMargin = new Thickness(0);
        private Thickness _sPeakMargin = new Thickness(0);
        private Thickness _mPeakMargin = new Thickness(0);
        private Thickness _iMargin = new Thickness(0);
        /// <summary>
        /// Only Top and Bottom are ever written by UpdateTargetRange, so Left and Right stay 0.
        /// </summary>
        private Thickness _targetRangeMargin = new Thickness(0);

        #region DependecyProperty Stuffs

        /// <summary>
        /// Registered in the static constructor rather than inline, which is why these fields are
        /// readonly but have no initializer.
        /// </summary>
        public static readonly DependencyProperty BrushMProperty;
        public static readonly DependencyProperty BrushSProperty;
        public static readonly DependencyProperty BrushIUnderTargetProperty;
        public static readonly DependencyProperty BrushIWithinTargetProperty;
        public static readonly DependencyProperty BrushOverTargetProperty;
        public static readonly DependencyProperty BrushScaleUnderTargetProperty;
        public static readonly DependencyProperty BrushTargetRangeProperty;
        public static readonly DependencyProperty BrushLraProperty;
        public static readonly DependencyProperty LabelTextStyleProperty;
        public static readonly DependencyProperty MeterScaleTextStyleProperty;
        public static readonly DependencyProperty SourceInfoMProperty;
        public static readonly DependencyProperty SourceInfoMPeakProperty;
        public static readonly DependencyProperty SourceInfoSProperty;
        public static readonly DependencyProperty SourceInfoSPeakProperty;
        public static readonly DependencyProperty SourceInfoIProperty;
        public static readonly DependencyProperty SourceInfoRangeMinProperty;
        public static readonly DependencyProperty SourceInfoRangeMaxProperty;
        public static readonly DependencyProperty ScaleTypeProperty;
        public static readonly DependencyProperty ScaleTextLabelValuesProperty;
        public static readonly DependencyProperty ScaleLineMarkerValuesProperty;
        public static readonly DependencyProperty RelativeToDisplayOffsetProperty;
        public static readonly DependencyProperty AbsoluteTargetProperty;
        public static readonly DependencyProperty TargetVarianceProperty;
        public static readonly DependencyProperty PositionRelativeToTargetIProperty;
        public static readonly DependencyProperty PeakLevelLineHeightProperty;
        public static readonly DependencyProperty LevelLineHeightProperty;
        public static readonly DependencyProperty IsOverloadedMProperty;
        public static readonly DependencyProperty IsOverloadedSProperty;
        public static readonly DependencyProperty IsOverloadedIProperty;

        public Media.Brush BrushM
        {
            get { return (Media.Brush)GetValue(BrushMProperty); }
            set { SetValue(BrushMProperty, value); }
        }

        public Media.Brush BrushS
        {
            get { return (Media.Brush)GetValue(BrushSProperty); }
            set { SetValue(BrushSProperty, value); }
        }

        public Media.Brush BrushIUnderTarget
        {
            get { return (Media.Brush)GetValue(BrushIUnderTargetProperty); }
            set { SetValue(BrushIUnderTargetProperty, value); }
        }

        public Media.Brush BrushIWithinTarget
        {
            get { return (Media.Brush)GetValue(BrushIWithinTargetProperty); }
            set { SetValue(BrushIWithinTargetProperty, value); }
        }

        public Media.Brush BrushOverTarget
        {
            get { return (Media.Brush)GetValue(BrushOverTargetProperty); }
            set { SetValue(BrushOverTargetProperty, value); }
        }

        public Media.Brush BrushScaleUnderTarget
        {
            get { return (Media.Brush)GetValue(BrushScaleUnderTargetProperty); }
            set { SetValue(BrushScaleUnderTargetProperty, value); }
        }

        public Media.Brush BrushTargetRange
        {
            get { return (Media.Brush)GetValue(BrushTargetRangeProperty); }
            set { SetValue(BrushTargetRangeProperty, value); }
        }

        public Media.Brush BrushLra
        {
            get { return (Media.Brush)GetValue(BrushLraProperty); }
            set { SetValue(BrushLraProperty, value); }
        }

        public Style LabelTextStyle
        {
            get { return (Style)GetValue(LabelTextStyleProperty); }
            set { SetValue(LabelTextStyleProperty, value); }
        }

        public Style MeterScaleTextStyle
        {
            get { return (Style)GetValue(MeterScaleTextStyleProperty); }
            set { SetValue(MeterScaleTextStyleProperty, value); }
        }

        /// <summary>
        /// Only element 0 of this and the other SourceInfo lists is used, by RebindSource. Setting
        /// a new list rebinds, resets and redraws; adding items to the same list instance does not
        /// raise the callback.
        /// </summary>
        public List<SingleMeterBarInfo> SourceInfoM
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SourceInfoMProperty); }
            set { SetValue(SourceInfoMProperty, value); }
        }

        public List<SingleMeterBarInfo> SourceInfoMPeak
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SourceInfoMPeakProperty); }
            set { SetValue(SourceInfoMPeakProperty, value); }
        }

        public List<SingleMeterBarInfo> SourceInfoS
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SourceInfoSProperty); }
            set { SetValue(SourceInfoSProperty, value); }
        }

        public List<SingleMeterBarInfo> SourceInfoSPeak
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SourceInfoSPeakProperty); }
            set { SetValue(SourceInfoSPeakProperty, value); }
        }

        public List<SingleMeterBarInfo> SourceInfoI
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SourceInfoIProperty); }
            set { SetValue(SourceInfoIProperty, value); }
        }

        public List<SingleMeterBarInfo> SourceInfoRangeMin
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SourceInfoRangeMinProperty); }
            set { SetValue(SourceInfoRangeMinProperty, value); }
        }

        public List<SingleMeterBarInfo> SourceInfoRangeMax
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SourceInfoRangeMaxProperty); }
            set { SetValue(SourceInfoRangeMaxProperty, value); }
        }

        public MeterDisplayType ScaleType
        {
            get { return (MeterDisplayType)GetValue(ScaleTypeProperty); }
            set { SetValue(ScaleTypeProperty, value); }
        }

        public double[] ScaleTextLabelValues
        {
            get { return (double[])GetValue(ScaleTextLabelValuesProperty); }
            set { SetValue(ScaleTextLabelValuesProperty, value); }
        }

        public double[] ScaleLineMarkerValues
        {
            get { return (double[])GetValue(ScaleLineMarkerValuesProperty); }
            set { SetValue(ScaleLineMarkerValuesProperty, value); }
        }

        public double RelativeToDisplayOffset
        {
            get { return (double)GetValue(RelativeToDisplayOffsetProperty); }
            set { SetValue(RelativeToDisplayOffsetProperty, value); }
        }

        /// <summary>
        /// Setting this copies the value into the Offset of all seven metered values through
        /// UpdateOffset.
        /// </summary>
        public double AbsoluteTarget
        {
            get { return (double)GetValue(AbsoluteTargetProperty); }
            set { SetValue(AbsoluteTargetProperty, value); }
        }

        /// <summary>
        /// Half-width of the target band around level 0. It is used for the band margins and for
        /// classifying the integrated value, so a negative value would invert both.
        /// </summary>
        public double TargetVariance
        {
            get { return (double)GetValue(TargetVarianceProperty); }
            set { SetValue(TargetVarianceProperty, value); }
        }

        /// <summary>
        /// Written only by UpdateDisplay. It remains Unknown until the first display update runs.
        /// </summary>
        public PositionRelativeToTarget PositionRelativeToTargetI
        {
            get { return (PositionRelativeToTarget)GetValue(PositionRelativeToTargetIProperty); }
            set { SetValue(PositionRelativeToTargetIProperty, value); }
        }

        public double PeakLevelLineHeight
        {
            get { return (double)GetValue(PeakLevelLineHeightProperty); }
            set { SetValue(PeakLevelLineHeightProperty, value); }
        }

        public double LevelLineHeight
        {
            get { return (double)GetValue(LevelLineHeightProperty); }
            set { SetValue(LevelLineHeightProperty, value); }
        }

        /// <summary>
        /// Written on every display update from the momentary peak line reaching the top of the
        /// bar, not from the momentary bar itself.
        /// </summary>
        public bool IsOverloadedM
        {
            get { return (bool)GetValue(IsOverloadedMProperty); }
            set { SetValue(IsOverloadedMProperty, value); }
        }

        public bool IsOverloadedS
        {
            get { return (bool)GetValue(IsOverloadedSProperty); }
            set { SetValue(IsOverloadedSProperty, value); }
        }

        /// <summary>
        /// Set from the integrated level line reaching the top of the bar.
        /// </summary>
        public bool IsOverloadedI
        {
            get { return (bool)GetValue(IsOverloadedIProperty); }
            set { SetValue(IsOverloadedIProperty, value); }
        }

        /// <summary>
        /// RangeMin gets a null value of +140 while all other values get -140. This puts the range
        /// minimum's empty state at the opposite extreme from the maximum's. Only the two range
        /// values use the assigned conversion method, and the others always convert dynamically.
        /// Only RangeMin combines multiple slots by taking the latest active one; all others sum.
        /// </summary>
        private static MeteredValue CreateMeteredValue(LoudnessValue loudnessValue)
        {
            return new MeteredValue
            {
                NullValue =
                    (loudnessValue == LoudnessValue.RangeMin ? 140.0 : -140.0),
                ConversionMethod =
                    (loudnessValue == LoudnessValue.RangeMin ||
                     loudnessValue == LoudnessValue.RangeMax)
                        ? MeteredValue.SlotValueConversionMethod.ByAssignedMethod
                        : MeteredValue.SlotValueConversionMethod.AlwaysDynamic,
                CombinationMethod =
                    loudnessValue == LoudnessValue.RangeMin
                        ? MeteredValue.MultiSlotCombinationMethod.LatestActive
                        : MeteredValue.MultiSlotCombinationMethod.Sum
            };
        }

        #endregion

        // Initializes a new instance of the <see cref="LoudnessMSIBarMeter"/> class.
        public LoudnessMSIBarMeter()
        {
            // The handlers are attached before InitializeComponent, so they are in place whenever
            // the element is loaded or its visibility changes.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            IsVisibleChanged += OnIsVisibleChanged;

            InitializeComponent();
        }

        /// <summary>
        /// Maps each enum member to its SourceInfo property. The trailing null return is reached
        /// only for a value outside the seven declared members.
        /// </summary>
        private List<SingleMeterBarInfo> GetSourceInfo(LoudnessValue loudnessValue)
        {
            switch (loudnessValue)
            {
                case LoudnessValue.M:
                    return SourceInfoM;
                case LoudnessValue.MPeak:
                    return SourceInfoMPeak;
                case LoudnessValue.S:
                    return SourceInfoS;
                case LoudnessValue.SPeak:
                    return SourceInfoSPeak;
                case LoudnessValue.I:
                    return SourceInfoI;
                case LoudnessValue.RangeMin:
                    return SourceInfoRangeMin;
                case LoudnessValue.RangeMax:
                    return SourceInfoRangeMax;
            }

            return null;
        }

        private void UpdateScale()
        {
            // Recomputes both pieces whose pixel positions depend on the scale type's mapping of
            // levels to fill.
            UpdateBelowTargetRow();
            UpdateTargetRange();
        }

        private void UpdateBelowTargetRow()
        {
            // The row below the target is as tall as the fill at level 0, so with a 200 px bar and
            // a fill of 0.75 at 0 it becomes 150 px. The level 0 mark is treated as the target
            // because values are offset by AbsoluteTarget.
            BelowTargetRow.Height = new GridLength(ToPixels(MeterTableScale.GetMeterFill(0.0, ScaleType)));
        }

        // Apply the absolute target as offset to all metered values
        private void UpdateOffset()
        {
            // Applies to every value, including the range bounds and peaks, so all of them are
            // measured relative to the same target.
            foreach (var meteredValue in _meteredValues.Values)
            {
                meteredValue.Offset = AbsoluteTarget;
            }

        }

        // Rebind
        private void RebindSource(LoudnessValue loudnessValue)
        {
            // A null or empty list leaves MeterInfo null rather than throwing. Reset runs after
            // the rebinding so stale state from the previous source is not shown, and the redraw
            // happens at once instead of waiting for the next timer tick.
            var meteredValue = _meteredValues[loudnessValue];
            meteredValue.MeterInfo = (GetSourceInfo(loudnessValue) == null || GetSourceInfo(loudnessValue).Count <= 0) ? null : GetSourceInfo(loudnessValue)[0];
            meteredValue.Reset();
            UpdateDisplay();
        }

        // Returns the rounded-down pixel value scaled to the height of the parent control.
        private double ToPixels(double fill)
        {
            // Rounding down keeps pixel heights whole. For example, a fill of 0.5 on a 201 px row
            // gives 100 px. Before layout, ActualHeight is 0, so every result is 0.
            return Math.Floor(fill * MeterBarRow.ActualHeight);
        }

        private double GetFill(LoudnessValue loudnessValue)
        {
            // Uses the metered value's current Value, as last updated by Refresh or Reset, mapped
            // through the current scale type.
            return MeterTableScale.GetMeterFill(_meteredValues[loudnessValue].Value, ScaleType);
        }

        private double GetPixelHeight(LoudnessValue loudnessValue)
        {
            return ToPixels(GetFill(loudnessValue));
        }

        // Show target loudness bounds range
        private void UpdateTargetRange()
        {
            // The top margin is the space above the +variance level. For example, on a 200 px row
            // where +variance maps to a fill of 0.8, Top is 200 - 160 = 40.
            _targetRangeMargin.Top = MeterBarRow.ActualHeight - ToPixels(MeterTableScale.GetMeterFill(TargetVariance, ScaleType));
            // Clamped so a variance outside the displayed scale cannot push the band past the bar
            // edges.
            _targetRangeMargin.Top = RangeLimitHelper.RangeLimit(_targetRangeMargin.Top, 0, MeterBarRow.ActualHeight);

            // The bottom margin is the height of the -variance level less one pixel. With a fill
            // of 0.7 on 200 px that is 139.
            _targetRangeMargin.Bottom = ToPixels(MeterTableScale.GetMeterFill(-TargetVariance, ScaleType)) - 1;
            _targetRangeMargin.Bottom = RangeLimitHelper.RangeLimit(_targetRangeMargin.Bottom, 0, MeterBarRow.ActualHeight);
            // Assigning the struct copies it, so the element must be given the margin again after
            // every change.
            TargetRangeBar.Margin = _targetRangeMargin;
        }

        // Handles display of the loudness range.
        private void UpdateLoudnessRange()
        {
            // The bar is pinned between two margins: the bottom is the RangeMin height and the top
            // is the space left above RangeMax. For example, on 200 px with fills of 0.3 and 0.6,
            // Bottom is 60 and Top is floor(0.4 * 200) = 80, which leaves a 60 px bar.
            LoudnessRangeBar.Margin = new Thickness
            {
                Bottom = GetPixelHeight(LoudnessValue.RangeMin),
                Top = ToPixels(1 - GetFill(LoudnessValue.RangeMax))
            };
        }

        /// <summary>
        /// Positions a line of LevelLineHeight whose top edge sits at the value's pixel height,
        /// trimming it where it leaves the bar. It returns true when the line reaches or passes the
        /// top. With a 200 px row and a height of 3: value 0 px gives Bottom -3, so the line is
        /// hidden; value 1 px gives Bottom -2 and a 1 px line; value 199 px gives a full line;
        /// value 200 px gives Bottom 197 and counts as beyond the bound; value 203 px hides the
        /// line and counts as beyond the bound.
        /// </summary>
        private bool UpdateLevelLine(ref Thickness margin, LoudnessValue loudnessValue, FrameworkElement element)
        {
            margin.Bottom = GetPixelHeight(loudnessValue) - LevelLineHeight;

            // The top limit uses the same floor rounding as ToPixels, so a value at full fill
            // lands exactly on it.
            var maxBottom = Math.Floor(MeterBarRow.ActualHeight);

            var isBeyondBound = false;

            // The line lies wholly below the bar, so it is hidden and not flagged.
            if (margin.Bottom < -LevelLineHeight)
            {
                element.Height = 0;
                margin.Bottom = 0;
            }
            else if (margin.Bottom >= maxBottom)
            {
                element.Height = 0;
                margin.Bottom = 0;
                isBeyondBound = true;
            }
            else if (margin.Bottom < 0)
            {
                element.Height = LevelLineHeight + margin.Bottom;
                margin.Bottom = 0;
            }
            else if (margin.Bottom >= maxBottom - LevelLineHeight)
            {
                element.Height = maxBottom - margin.Bottom;
                isBeyondBound = true;
            }
            else if (!element.Height.Equals(LevelLineHeight))
            {
                element.Height = LevelLineHeight;
            }
            element.Margin = margin;

            return isBeyondBound;
        }

        /// <summary>
        /// Unlike UpdateLevelLine, a peak below the bar is clamped to the bottom edge and stays
        /// visible at full PeakLevelLineHeight instead of being hidden. It returns true when the
        /// peak line reaches or passes the top of the bar.
        /// </summary>
        private bool UpdatePeakLine(ref Thickness margin, LoudnessValue loudnessValue, FrameworkElement element)
        {
            margin.Bottom = GetPixelHeight(loudnessValue) - PeakLevelLineHeight;

            var maxBottom = Math.Floor(MeterBarRow.ActualHeight);

            var isBeyondBound = false;

            // Because of this clamp, a peak at 0 px on the row still shows a full line sitting on
            // the bottom edge.
            if (margin.Bottom < 0)
            {
                margin.Bottom = 0;
            }

            // Reached when the peak's pixel height is at least the row height plus the line
            // height. The line is hidden and flagged.
            if (margin.Bottom >= maxBottom)
            {
                element.Height = 0;
                margin.Bottom = 0;
                isBeyondBound = true;
            }
            else
            {
                if (margin.Bottom >= maxBottom - PeakLevelLineHeight)
                {
                    // For example, on a 200 px row with a peak line height of 1 and a peak at 200
                    // px, Bottom is 199 and the height stays 1, which counts as an overload.
                    element.Height = maxBottom - margin.Bottom;
                    isBeyondBound = true;
                }
                else if (!element.Height.Equals(PeakLevelLineHeight))
                {
                    element.Height = PeakLevelLineHeight;
                }
            }
            element.Margin = margin;

            return isBeyondBound;
        }

        // Update the loudness bar display.
        private void UpdateDisplay()
        {
            // Draw order does not matter here; each element's geometry depends only on its own
            // metered value and the current row height.
            UpdateLoudnessRange();

            // Clamped to the row so an over-range momentary value fills the bar instead of
            // overflowing it, and a value below the scale leaves it empty.
            MomentaryBar.Height = RangeLimitHelper.RangeLimit(GetPixelHeight(LoudnessValue.M), 0, MeterBarRow.ActualHeight);

            // The beyond-bound result of the short-term line is discarded. IsOverloadedS comes
            // from the short-term peak line instead.
            UpdateLevelLine(ref _sMargin, LoudnessValue.S, ShortTermLine);

            IsOverloadedI = UpdateLevelLine(ref _iMargin, LoudnessValue.I, IntegratedLine);
            IsOverloadedM = UpdatePeakLine(ref _mPeakMargin, LoudnessValue.MPeak, MomentaryPeakLine);
            IsOverloadedS = UpdatePeakLine(ref _sPeakMargin, LoudnessValue.SPeak, ShortTermPeakLine);

            // Strict comparisons put the exact bounds inside the band. With a TargetVariance of 1,
            // a value of -1.5 is Below, 1.0 is Within and 1.2 is Above.
            PositionRelativeToTargetI = (_meteredValues[LoudnessValue.I].Value < -(TargetVariance) ? PositionRelativeToTarget.Below : (_meteredValues[LoudnessValue.I].Value > TargetVariance ? PositionRelativeToTarget.Above : PositionRelativeToTarget.Within));
        }

        /// <summary>
        /// Called when the grid is allowed to refresh
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Refresh(object sender, EventArgs e)
        {
            // Still needed even though OnIsVisibleChanged unsubscribes hidden meters, because a
            // tick can be processed for an instance that is loaded but has just turned invisible.
            if (!IsVisible) return;

            // All values are refreshed before any drawing, so the lines and bars of one update
            // come from the same refresh.
            foreach (var meteredValue in _meteredValues.Values)
            {
                meteredValue.Refresh();
            }

            UpdateDisplay();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Called first so the base layout bookkeeping is done before the row heights are read.
            base.OnRenderSizeChanged(sizeInfo);
            // The row height in pixels has changed, so the pixel-based target row and band must be
            // recomputed. The bars and lines follow on the next tick or rebind.
            UpdateBelowTargetRow();
            UpdateTargetRange();

            // Keeps the scale's tick layout in step with the bar row height.
            MeterScale.MeterBarHeight = MeterBarRow.ActualHeight;
            // Include the rows below the bar in the extent of the scale.
            MeterScale.ExtentBelowMeterBar = BottomSpacerRow.ActualHeight + BottomMarginRow.ActualHeight;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Every value is reset on each load, so a meter that is unloaded and loaded again
            // starts from a clean state.
            foreach (var meteredValue in _meteredValues.Values)
            {
                meteredValue.Reset();
            }

            UpdateDisplay();

            // The unsubscribe before subscribing makes a repeated Loaded event attach Refresh only
            // once, which prevents double refreshes per tick.
            if (s_refreshTimer == null) return;
            s_refreshTimer.Tick -= Refresh;
            s_refreshTimer.Tick += Refresh;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaching stops the shared static timer from keeping a reference to this unloaded
            // instance and updating it.
            if (s_refreshTimer == null) return;
            s_refreshTimer.Tick -= Refresh;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (s_refreshTimer == null) return;
            // Removing first, then re-adding only when visible, means a meter holds at most one
            // handler and no handler while hidden.
            s_refreshTimer.Tick -= Refresh;

            if (IsVisible)
                s_refreshTimer.Tick += Refresh;
        }

        /// <summary>
        /// Declaration order sets the order in which the dictionary creates and iterates the
        /// metered values. The names map one-to-one to the SourceInfo properties.
        /// </summary>
        private enum LoudnessValue
        {
            M, MPeak, S, SPeak, I, RangeMin, RangeMax
        }

        /// <summary>
        /// Unknown is the default of PositionRelativeToTargetI. It is never assigned by the
        /// classification in UpdateDisplay, which yields only Below, Within or Above.
        /// </summary>
        public enum PositionRelativeToTarget
        {
            Unknown, Below, Within, Above
        }
    }
}
