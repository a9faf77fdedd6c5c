/*
 * Vertical signal level bar. It picks one SingleMeterBarInfo, by BarNo, from SingleMeterBars and
 * feeds it to a MeteredSignalLevel. On each tick of a static shared DispatcherTimer it refreshes
 * that level. UpdateBarPos then turns the fill and peak proportions into pixel values for the bar
 * height and the peak hold margin, and sets the overload visuals. In lazy mode, small height
 * changes are held back until the level jumps, changes pile up or 0.2 s pass. OnLoad and OnUnload
 * attach and detach the tick handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class SignalMeterBar
    {
        /// <summary>
        /// Starting value given to the MeteredSignalLevel constructor.
        /// </summary>
        public const double InitDisplayDbVal               = -43;
        // How much the level has to change since last update before lazy update kicks in
        private const double LazyUpdateProportionChangeThreshold = 0.05;
        // No bar shall be drawn
        private const int DefaultBarNo = -1;

        /// <summary>
        /// The default of -1 selects no entry, so the bar stays collapsed. Any change re-resolves
        /// the entry and redraws.
        /// </summary>
        public static readonly DependencyProperty BarNoProperty =
            DependencyProperty.Register("BarNo", typeof (int), typeof (SignalMeterBar),
                                        new UIPropertyMetadata(DefaultBarNo, (d, e) => ((SignalMeterBar)d).OnBarNoPropertyChanged()));

        /// <summary>
        /// A new list is copied and the entry is re-resolved by BarNo.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof (List<SingleMeterBarInfo>),
                                        typeof (SignalMeterBar),
                                        new PropertyMetadata((d, e) => ((SignalMeterBar)d).OnSingleMeterInfoChange()));       

        /// <summary>
        /// Switches the display type between SignalLarge and SignalSmall, then redraws.
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty = DependencyProperty.Register("LargeScale",
                                                                                                   typeof(bool),
                                                                                                   typeof(SignalMeterBar),
                                                                                                   new UIPropertyMetadata(
                                                                                                       false,
                                                                                                       (d, e) => ((SignalMeterBar)d).OnLargeScalePropyChanged()));

        /// <summary>
        /// The public property has only a getter. UpdateBarPos sets it through SetValue to mirror
        /// whether overload is shown.
        /// </summary>
        public static readonly DependencyProperty OverloadProperty = DependencyProperty.Register("Overload",
                                                                                                 typeof (bool),
                                                                                                 typeof (SignalMeterBar),
                                                                                                 new UIPropertyMetadata(
                                                                                                     false));

        /// <summary>
        /// The callback caches the value as a bool, so UpdateBarPos avoids a GetValue on each tick.
        /// </summary>
        public static readonly DependencyProperty PeakHoldVisibilityProperty = DependencyProperty.Register(
            "PeakHoldVisibility",
            typeof(Visibility),
            typeof(SignalMeterBar),
            new UIPropertyMetadata(Visibility.Visible, (d, e) => ((SignalMeterBar)d).OnPeakHoldVisibilityPropertyChanged()));

        /// <summary>
        /// Gates the overload visuals. A detected overload is shown only when this is true.
        /// </summary>
        public static readonly DependencyProperty ShowOverloadProperty = DependencyProperty.Register(
            "ShowOverload",
            typeof(bool),
            typeof(SignalMeterBar),
            new UIPropertyMetadata(false));

        /// <summary>
        /// The callback copies the value into m_useLazyUpdate, which UpdateBarPos reads.
        /// </summary>
        public static readonly DependencyProperty LazyUpdateProperty = DependencyProperty.Register(
            "LazyUpdate",
            typeof(bool),
            typeof (SignalMeterBar),
            new UIPropertyMetadata(false, (d, e) => ((SignalMeterBar)d).OnLazyUpdatePropertyChanged()));

        /// <summary>
        /// Created at type initialization and enabled at once. It is shared by all instances, each
        /// of which adds its own Tick handler.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer =
            new DispatcherTimer(DispatcherPriority.Send)
            {
                Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                IsEnabled = true
            };

        private bool m_useLazyUpdate;
        /// <summary>
        /// Latest fill proportion read from the metered level.
        /// </summary>
        private double m_displayProportion;
        /// <summary>
        /// Latest pixel height computed, which may not have been written to the bar yet in lazy
        /// mode.
        /// </summary>
        private double m_previousAbsoluteProportion;
        /// <summary>
        /// Set when the next UpdateBarPos must write the height.
        /// </summary>
        private bool m_forceSignalDisplayUpdate;
        /// <summary>
        /// Stopwatch ticks of the last height write. Setting it to 0 makes the timeout count as
        /// elapsed.
        /// </summary>
        private long m_lastSignalDisplayUpdateTime;
        /// <summary>
        /// Number of pixel changes seen since the last height write in lazy mode.
        /// </summary>
        private int m_lazyUpdateCnt;
        /// <summary>
        /// Height of MeterGrid, used to scale both proportions into pixels.
        /// </summary>
        private double m_parentHeight;

        private readonly MeteredSignalLevel m_meteredSignalLevel =              
            new MeteredSignalLevel(InitDisplayDbVal);        

        private readonly List<SingleMeterBarInfo> m_displayedMeterInfoList =
            new List<SingleMeterBarInfo>();       

        private bool m_peakHoldVisibility = true;
        /// <summary>
        /// Left and right stay at 2. Only the bottom is moved, to place the peak hold marker.
        /// </summary>
        private Thickness m_peakHoldPos = new Thickness(2, 0, 2, 0);

        public SignalMeterBar()
        {
            // The display type is set before InitializeComponent, so the first refresh uses the
            // small scale.
            m_meteredSignalLevel.SetMeterDisplayType(MeterDisplayType.SignalSmall);
            InitializeComponent();
        }

        #region Normal Properties
        
        /// <summary>
        /// Returns Stopwatch ticks equal to 0.2 s, because Frequency is ticks per second. It is
        /// compared against TimeSinceLastSignalDisplayUpdateTicks.
        /// </summary>
        private  static double LazyUpdateTimeoutMilliseconds
        {
            get { return Stopwatch.Frequency * 0.2; }    
        }

        public double TimeSinceLastSignalDisplayUpdateTicks
        {
            get
            {
                return Stopwatch.GetTimestamp() - m_lastSignalDisplayUpdateTime;
            }
        }

        /// <summary>
        /// True when a write is forced, or when lazy changes are pending and 0.2 s have passed
        /// since the last write.
        /// </summary>
        public bool FlaggedForSignalDisplayUpdate
        {
            get
            {
                return m_forceSignalDisplayUpdate || (m_lazyUpdateCnt > 0
                    && TimeSinceLastSignalDisplayUpdateTicks > LazyUpdateTimeoutMilliseconds);
            }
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

        public bool LargeScale
        {
            get
            {
                return (bool)GetValue(LargeScaleProperty);
            }
            set
            {
                SetValue(LargeScaleProperty, value);
            }
        }

        public bool Overload
        {
            get { return (bool) GetValue(OverloadProperty); }
        }

        public Visibility PeakHoldVisibility
        {
            get
            {
                return (Visibility)GetValue(PeakHoldVisibilityProperty);
            }
            set
            {
                SetValue(PeakHoldVisibilityProperty, value);
            }
        }

        public bool ShowOverload
        {
            get
            {
                return (bool)GetValue(ShowOverloadProperty);
            }
            set
            {
                SetValue(ShowOverloadProperty, value);
            }
        }

        public bool LazyUpdate
        {
            get
            {
                return (bool)GetValue(LazyUpdateProperty);
            }
            set
            {
                SetValue(LazyUpdateProperty, value);
            }
        }
        #endregion

        #region Control functions
        
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Pixel heights come from MeterGrid, so its current height is cached before redrawing.
            m_parentHeight = MeterGrid.ActualHeight;
            UpdateBarPos();
        }

        private void OnPeakHoldVisibilityPropertyChanged()
        {
            m_peakHoldVisibility = PeakHoldVisibility == Visibility.Visible;
        }

        private void OnBarNoPropertyChanged()
        {
            OnSingleMeterInfoChange();
        }

        private void OnLargeScalePropyChanged()
        {
            m_meteredSignalLevel.SetMeterDisplayType(LargeScale ? MeterDisplayType.SignalLarge : MeterDisplayType.SignalSmall);
            UpdateBarPos();
        }

        private void OnLazyUpdatePropertyChanged()
        {
            m_useLazyUpdate = LazyUpdate;
        }
       

        private void OnSingleMeterInfoChange()
        {
            // The list is copied, so later changes to the bound list do not change the chosen
            // entry until the property is set again.
            m_displayedMeterInfoList.Clear();
            if (SingleMeterBars != null)
            {
                m_displayedMeterInfoList.AddRange(SingleMeterBars);
            }
            ResolveMeterBarInfo();
            SingleMeterBarInfo meterBar = m_meteredSignalLevel.MeterInfo;

            // The entry is null when the list is null or empty, or when BarNo is out of range.
            if (meterBar == null)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
          
            // Clearing the timestamp means pending lazy changes are written on the next flag
            // check.
            m_lastSignalDisplayUpdateTime = 0;
            tb_Label.Text = meterBar.Label;
            m_meteredSignalLevel.Reset();
            UpdateBarPos();

            Visibility = Visibility.Visible;
        }
        
        private void ResolveMeterBarInfo()
        {
            // Example: BarNo 2 with two entries is out of range, so the entry is null and the bar
            // collapses.
            var barNo = BarNo;
            m_meteredSignalLevel.MeterInfo = barNo >= 0 && barNo < m_displayedMeterInfoList.Count
                       ? m_displayedMeterInfoList[barNo]
                       : null;
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Hidden bars skip both the refresh and the redraw, but stay subscribed.
            if (!IsVisible)
            {
                return;
            }

            m_meteredSignalLevel.Refresh();
            UpdateBarPos();
        }

        /// <summary>
        /// Example: a proportion of 0.5 at a height of 101 gives 50.5, which rounds up to 51. A
        /// proportion of 1 at a height of 100 clamps to 99. Negative values become 0.
        /// </summary>
        private double GetAbsoluteProportion()
        {
            var absoluteRelativePosition = m_displayProportion * m_parentHeight;
            if (absoluteRelativePosition > m_parentHeight - 1)
            {
                absoluteRelativePosition = m_parentHeight - 1;
            }
            if (absoluteRelativePosition < 0)
            {
                absoluteRelativePosition = 0;
            }
            return Math.Ceiling(absoluteRelativePosition);
        }

        

        private void UpdateBarPos()
        {
            double prevDisplayProportion = m_displayProportion;
            m_displayProportion = m_meteredSignalLevel.SignalMeterFillProportion;
            
            double newAbsoluteProportion = GetAbsoluteProportion();
            // Only a change of whole pixels counts. Changes too small to move the rounded height
            // are ignored.
            if (Math.Abs(newAbsoluteProportion - m_previousAbsoluteProportion) > double.Epsilon)
            {
                m_previousAbsoluteProportion = newAbsoluteProportion;
                if (m_useLazyUpdate)
                {
                    // A write is forced after more than 4 pending changes, or after a proportion
                    // jump above 0.05. Example: 0.30 to 0.37 forces a write. Five small steps
                    // leave the count at 5, so the sixth forces one unless the 0.2 s timeout fires
                    // first.
                    if (m_lazyUpdateCnt > 4 || Math.Abs(prevDisplayProportion - m_displayProportion) > LazyUpdateProportionChangeThreshold)
                    {
                        m_lazyUpdateCnt = 0;
                        m_forceSignalDisplayUpdate = true;
                    }
                    m_lazyUpdateCnt++;
                }
                else
                {
                    m_forceSignalDisplayUpdate = true;
                }
            }

            // Writing the height resets the lazy counter and the force flag. This write is the
            // only place both are cleared together.
            if (FlaggedForSignalDisplayUpdate)
            {
                meterbar.Height = m_previousAbsoluteProportion;                
                m_lastSignalDisplayUpdateTime = Stopwatch.GetTimestamp();
                m_lazyUpdateCnt = 0;
                m_forceSignalDisplayUpdate = false;

            }

            if (m_peakHoldVisibility)
            {
                // Example: a height of 100 and a peak of 0.8 give a bottom margin of 79. Only the
                // lower end is clamped.
                double peakHoldPos = m_meteredSignalLevel.PeakMeterFillProportion*m_parentHeight - 1;
                if (peakHoldPos < 0)
                {
                    peakHoldPos = 0;
                }

                // Thickness is a struct, so the changed copy has to be reassigned to Margin to
                // take effect.
                if (Math.Abs(m_peakHoldPos.Bottom - peakHoldPos) > double.Epsilon)
                {
                    m_peakHoldPos.Bottom = peakHoldPos;
                    rect_PeakHold.Margin = m_peakHoldPos;
                }
            }

            var isOverloadShown = m_meteredSignalLevel.IsOverloaded && ShowOverload;
            if (isOverloadShown)
            {
                rect_OverloadHold.Visibility = Visibility.Visible;
                overloadBorder.Visibility = Visibility.Visible;

                // The brush is assigned only when it differs, so each tick does not reset
                // Foreground.
                if (!ReferenceEquals(tb_Label.Foreground, Brushes.Maroon))
                {
                    tb_Label.Foreground = Brushes.Maroon;
                }
            }
            else
            {
                // Both overload elements are hidden together, so checking one of them is enough.
                if (rect_OverloadHold.Visibility != Visibility.Hidden)
                {
                    rect_OverloadHold.Visibility = Visibility.Hidden;
                    overloadBorder.Visibility = Visibility.Hidden;
                }

                if (!ReferenceEquals(tb_Label.Foreground, Brushes.White))
                {
                    tb_Label.Foreground = Brushes.White;
                }
            }

            // Overload is set only when it changes, so bindings to Overload are not notified on
            // every tick.
            if (Overload != isOverloadShown)
            {
                SetValue(OverloadProperty, isOverloadShown);
            }
        }

        /// <summary>
        /// Attaches the tick handler, then resets and redraws, so a reloaded bar starts from the
        /// reset level.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick += s_refreshTimer_Tick;
            }
            m_meteredSignalLevel.Reset();
            UpdateBarPos();
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }
        #endregion
    }
}
