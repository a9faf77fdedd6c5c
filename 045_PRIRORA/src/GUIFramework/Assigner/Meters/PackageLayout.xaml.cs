/*
 * Draws one two-way level bar. A shared timer polls raw meter values for the bar that BarNo picks
 * from SingleMeterBars, converts them to decibels and keeps the strongest. UpdateBar turns that
 * value into cover heights for the upper or lower half. The two dependency properties decide which
 * SingleMeterBarInfo is shown and collapse the control when there is none. One static
 * DispatcherTimer serves every instance, and each instance adds its Tick handler when loaded or
 * made visible and removes it when unloaded or hidden.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for BidirectionalMeterBar.xaml
    /// </summary>
    internal partial class PackageLayout : PRIRORA.GUIFramework.Assigner.Meters.MeterBarControl
    {
        /// <summary>
        /// Defaults to -1, which is out of range for any list, so the bar stays collapsed until a
        /// valid index is set.
        /// </summary>
        public static readonly DependencyProperty BarNoProperty =
            DependencyProperty.Register(nameof(BarNo), typeof(int),
            typeof(PackageLayout), new UIPropertyMetadata(-1, OnBarNoPropertyChanged));
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register(nameof(SingleMeterBars), typeof(List<MeterFormatConverter.SingleMeterBarInfo>),
            typeof(PackageLayout), new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        public PackageLayout()
        {
            InitializeComponent();

            // The timer is static and created only by the first instance, and later instances
            // reuse it. It is enabled at once and ticks at MeterSettings.MeterUpdateMs whether or
            // not any bar has subscribed.
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                    IsEnabled = true
                };
            }
        }

        private static DispatcherTimer s_refreshTimer = null;
        private int barIndex;
        private const double INIT_DISPLAY_DB_VAL = 0d;

        private double dbValue;
        private double meterFill;
        private double fillHeight;
        private double upperValue;
        private double lowerValue;
        private bool needsRedraw;
        private double halfHeight;
        private List<MeterFormatConverter.SingleMeterBarInfo> meterBars = new List<MeterFormatConverter.SingleMeterBarInfo>();
        private MeterDisplayType displayType = MeterDisplayType.Modulation;
        /// <summary>
        /// Null when barIndex lies outside meterBars, which makes the tick handler fall back to a
        /// zero reading.
        /// </summary>
        private MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get
            {
                if (barIndex >= 0 && barIndex < meterBars.Count)
                {
                    return meterBars[barIndex];
                }
                return null;
            }
        }

        private static void OnBarNoPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PackageLayout thisBar = (PackageLayout)source;
            // barIndex must be updated before the list handler runs, because that handler checks
            // it to choose visibility.
            thisBar.barIndex = thisBar.BarNo;
            OnSingleMeterBarsPropertyChanged(source, e);
        }

        public int BarNo
        {
            get { return (int)GetValue(BarNoProperty); }
            set { SetValue(BarNoProperty, value); }
        }

        private static void OnSingleMeterBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PackageLayout d = (PackageLayout)source;

            d.meterBars.Clear();
            if (d.SingleMeterBars == null)
            {
                d.Visibility = Visibility.Collapsed;
                return;
            }

            // The entries are copied into meterBars, so a later in-place change to the bound list
            // is seen only when this handler runs again.
            d.meterBars.AddRange(d.SingleMeterBars.ToArray());
            if (d.barIndex < 0 || d.barIndex >= d.meterBars.Count)
            {
                d.Visibility = Visibility.Collapsed;
                return;
            }

            // A newly chosen bar starts from 0 dB, which UpdateBar draws with both halves fully
            // covered.
            d.dbValue = 0d;
            d.UpdateBar();
            d.Visibility = Visibility.Visible;
        }

        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<MeterFormatConverter.SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Until the first size change halfHeight is zero, so every fill and cover height
            // computed before then is zero.
            halfHeight = managerCache.ActualHeight / 2d;
            UpdateBar();
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            double peak = INIT_DISPLAY_DB_VAL;

            if (MeterInfo != null && IsVisible == true)
            {
                double x, y;
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    x = MeterSlots.GetRawMeterValue(entry);
                    if (Double.IsNaN(x) || x <= 0.0)
                    {
                        y = 0.0;
                    }
                    else
                    {
                        // Converts a linear value to decibels, so 0.5 gives about -6.02 and 1.0
                        // gives 0. NaN or non-positive values count as 0 dB.
                        y = 20.0 * (Math.Log10(x));
                    }
                    // Keeps the reading farthest from 0 dB and keeps its sign. Readings of -6 and
                    // +3 give -6, so the bar fills the lower half.
                    if (Math.Abs(peak) < Math.Abs(y))
                    {
                        peak = y;
                    }
                }
            }

            // When the control is hidden or has no bar, peak stays 0 and the display resets to
            // empty.
            dbValue = peak;
            UpdateBar();
        }

        private void UpdateBar()
        {
            meterFill = MeterTableScale.GetMeterFill(dbValue, displayType);
            // Worked example: halfHeight 50 and meterFill 0.3 give fillHeight 15 and coverHeight
            // ceil(35) = 35, after clamping fillHeight to 0..halfHeight.
            fillHeight = meterFill * halfHeight;
            if (fillHeight > halfHeight)
            {
                fillHeight = halfHeight;
            }
            if (fillHeight < 0.0)
            {
                fillHeight = 0.0;
            }
            double coverHeight = Math.Ceiling(halfHeight - fillHeight);
            // At exactly 0 dB both covers equal halfHeight, so nothing is filled. Otherwise the
            // sign picks the half: a positive value moves the upper cover (35 in the example) and
            // resets the lower one to halfHeight, and a negative value does the reverse.
            if (dbValue == 0d)
            {
                upperValue = halfHeight;
                lowerValue = halfHeight;
                needsRedraw = true;
            }
            else
            {
                bool isPositive = dbValue > 0d;
                if (isPositive && coverHeight != upperValue)
                {
                    upperValue = coverHeight;
                    lowerValue = halfHeight;
                    needsRedraw = true;
                }
                else if (!isPositive && coverHeight != lowerValue)
                {
                    upperValue = halfHeight;
                    lowerValue = coverHeight;
                    needsRedraw = true;
                }
            }
            // needsRedraw is set only when a cover value changes, so repeated equal readings do
            // not rewrite the element values.
            if (needsRedraw)
            {
                rootUrl.Value = upperValue;
                outputCollection.Value = lowerValue;
                needsRedraw = false;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                // Resets to 0 dB so the bar shows no stale reading before its first tick.
                dbValue = INIT_DISPLAY_DB_VAL;
                UpdateBar();
                if (s_refreshTimer != null)
                {
                    // Subscribing on Loaded and again on becoming visible would add the handler
                    // twice, so any earlier subscription is removed first.
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                // Removing the handler stops the shared timer from updating a control that has
                // left the tree.
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                dbValue = INIT_DISPLAY_DB_VAL;
                UpdateBar();
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else if (s_refreshTimer != null)
            {
                // Hidden bars stop receiving ticks. They subscribe again, starting from 0 dB, when
                // shown.
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }
    }
}
