/*
 * Shows one meter as a bar with a signal range plus an overload range above it, a peak-hold clip
 * line and two overload indicators, driven by a dispatcher timer shared by every instance of this
 * class. Each tick reads raw and peak values of all MeterEntries of the selected
 * SingleMeterBarInfo and takes the highest in dB. It then moves displayDbVal toward that level at
 * a rate scaled by the real time elapsed, and latches a +6 dB indicator for a configured time.
 * UpdateMeterMask then redraws the mask, the clip line and the indicators.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

using PRIRORA.DisplayUtils;
using PRIRORA.GUIFramework.Assigner.Meters;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using System.Windows.Controls;
using SingleMeterBarInfo = PRIRORA.DisplayUtils.MeterFormatConverter.SingleMeterBarInfo;

namespace GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Overloadable signal meter bar control
	/// </summary>
	partial class OverloadableSignalMeterBar
	{
        #region Fields and properties
        private int barIndex;

        private const MeterDisplayType DisplayType = MeterDisplayType.OverloadQuantifyAlwaysDisplay;

        /// <summary>
        /// -43 dB is the level used on reset and for entries whose values are NaN, zero or
        /// negative.
        /// </summary>
        private const double InitDisplayDbVal = -43.0;

        private double meterFill = 0,
            maskLength = 0,
            maskPosition=0,
            signalRangeHeight=0,
              
            overloadRangeHeight=0;
             

        private double displayDbVal = InitDisplayDbVal,
           peakDbVal = InitDisplayDbVal;

        /// <summary>
        /// Thickness is a struct, so this field is one margin shared by both clip lines; its Bottom
        /// records the last offset written to whichever clip was shown.
        /// </summary>
        Thickness peakClipMargin = new Thickness(2, 0, 2, 0);

        /// <summary>
        /// Separate from the timer in BidirectionalMeterBar, because static fields belong to each
        /// class; the first constructor creates it.
        /// </summary>
        static System.Windows.Threading.DispatcherTimer s_refreshTimer=null;

        /// <summary>
        /// overloaded holds the overload flags of the latest tick, while overload6dBHeld latches
        /// after a +6 dB reading and is cleared only when the hold time runs out.
        /// </summary>
        bool overloaded = false, overload6dBHeld = false;
        bool peakHoldEnabled = true;

        /// <summary>
        /// Stopwatch timestamps; lastTickTimestamp starts at 0, so the first tick sees a very large
        /// elapsed time and the bar jumps straight to the measured level.
        /// </summary>
        long lastTickTimestamp=0,overload6dBTimestamp=0;
        private double totalHeight=0;
       
        /// <summary>
        /// The ends of the dB scale converted to linear amplitude by 10^(dB/20), for example -40 dB
        /// gives 0.01; the tick clamps raw values to this range before taking the log.
        /// </summary>
        private readonly double minRawVal = Math.Pow(10, 0.05 * MeterTableScale.MinScaleVal(DisplayType));
        private readonly double maxRawVal = Math.Pow(10, 0.05 * MeterTableScale.MaxScaleVal(DisplayType));

        private readonly List<SingleMeterBarInfo> meterBars = new List<SingleMeterBarInfo>();
        private SingleMeterBarInfo MeterInfo
        {
            get
            {
                if (barIndex >= 0 && barIndex < meterBars.Count)
                    return meterBars[barIndex];
                else
                    return null;
            }
        }
        #endregion
		public OverloadableSignalMeterBar()
		{
			InitializeComponent();

			if(s_refreshTimer==null)
			{
                s_refreshTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send)
                {
                    Interval = System.TimeSpan.FromMilliseconds(MeterSettings.METER_UPDATE_MS),
                    IsEnabled = true
                };
			}
         
        }

		#region Dependency properties

		#region BarNo

		/// <summary>
		/// Bar number dependency property
		/// </summary>
		public static readonly DependencyProperty BarNoProperty =
			DependencyProperty.Register("BarNo", typeof(int), typeof(OverloadableSignalMeterBar),
			new UIPropertyMetadata(-1, OnBarNoPropertyChanged));

		private static void OnBarNoPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			OverloadableSignalMeterBar thisbar = (OverloadableSignalMeterBar)source;
			thisbar.barIndex = thisbar.BarNo;
			// Reruns the list handler, so a new BarNo re-copies the list, clears the 6 dB
			// timestamp and collapses or shows the bar for the new index; that handler does not
			// read the event args.
			OnSingleMeterBarsPropertyChanged(source, e);
		}

		/// <summary>
		/// Sets index into meterinfo which indicates which meter this bar is showing
		/// </summary>
		public int BarNo
		{
			get { return (int)GetValue(BarNoProperty); }
			set { SetValue(BarNoProperty, value); }
		}

		#endregion

		#region SingleMeterBars

		public static readonly DependencyProperty SingleMeterBarsProperty =
			DependencyProperty.Register("SingleMeterBars", typeof(List<SingleMeterBarInfo>), typeof(OverloadableSignalMeterBar),
				new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

		static void OnSingleMeterBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			OverloadableSignalMeterBar thisbar = (OverloadableSignalMeterBar)source;

			thisbar.meterBars.Clear();

			if (thisbar.SingleMeterBars == null)
			{
				thisbar.Visibility = Visibility.Collapsed;
				return;
			}

			thisbar.meterBars.AddRange(thisbar.SingleMeterBars.ToArray());

			// An index out of range, including the default -1, collapses the bar and leaves the
			// previous mask state as it was.
			if (thisbar.barIndex < 0 || thisbar.barIndex >= thisbar.meterBars.Count)
			{
				thisbar.Visibility = Visibility.Collapsed;
				return;
			}

			thisbar.overload6dBTimestamp = 0;
			thisbar.displayDbVal = InitDisplayDbVal;
			thisbar.UpdateMeterMask();

			thisbar.Visibility = Visibility.Visible;
		}

		public List<SingleMeterBarInfo> SingleMeterBars
		{
			get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
			set { SetValue(SingleMeterBarsProperty, value); }
		}

		#endregion

		#region Overload0dB

		/// <summary>
		/// Indicates whether or not the meter has overloaded
		/// </summary>
		public static readonly DependencyProperty Overload0dBProperty =
			DependencyProperty.Register("Overload0dB", typeof(bool), typeof(OverloadableSignalMeterBar),
				new UIPropertyMetadata(false));

		/// <summary>
		/// Read-only from outside; UpdateOverloadIndicators pushes the value with SetValue after
		/// each redraw, so bindings can follow it.
		/// </summary>
		public bool Overload0dB
		{ get { return (bool)GetValue(Overload0dBProperty); }}
		#endregion

		#region Overload6dB
		/// <summary>
		/// Indicates whether or not the peak +6dB overload indicator is held
		/// </summary>
		public static readonly DependencyProperty Overload6dBProperty =
			DependencyProperty.Register("Overload6dB", typeof(bool), typeof(OverloadableSignalMeterBar),
				new UIPropertyMetadata(false));

		public bool Overload6dB
		{ get { return (bool)GetValue(Overload6dBProperty); }}

		#endregion

        #region PeakHoldVisibility

        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility", typeof(Visibility), typeof(OverloadableSignalMeterBar),
                new UIPropertyMetadata(Visibility.Visible,OnPeakHoldVisibilityChanged));

        private static void OnPeakHoldVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            OverloadableSignalMeterBar thisBar = (OverloadableSignalMeterBar)source;

            // Hidden and Collapsed both stop clip-line updates, and the line stays where it was
            // last placed.
            thisBar.peakHoldEnabled = thisBar.PeakHoldVisibility == Visibility.Visible;
        }

        /// <summary>
        /// Whether the peak hold clip line is updated
        /// </summary>
        public Visibility PeakHoldVisibility
        {
            get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        #endregion



        #endregion

        #region overrides


        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);


             // The height of the highest element is the signal range and overloadRange is the part
             // above it; the mask and the clip line work over their sum.
             signalRangeHeight = highest.ActualHeight;
             overloadRangeHeight = overloadRange.ActualHeight;
             totalHeight = signalRangeHeight + overloadRangeHeight;
            
             
			UpdateMeterMask();
		}
		#endregion


		private void s_refreshTimer_Tick(object sender, EventArgs e)
		{
			double maxMeterDb = InitDisplayDbVal, maxPeakDb = InitDisplayDbVal;
		    var info = MeterInfo;
		    if (info != null && IsVisible)
			{
                // Reset only when there is a bar to read and it is visible; otherwise the flag
                // from the last such tick is kept.
                overloaded = false;

				foreach (MeterEntry me in info.MeterEntries)
				{					

					double[] rawsAndPeaks = MeterSlots.GetRawAndPeakMeterValue(me);

                    double tmpMeterDb;
					if(Double.IsNaN(rawsAndPeaks[0]) || rawsAndPeaks[0]<=0)
						tmpMeterDb = InitDisplayDbVal;
					else
						tmpMeterDb = 20.0 * Math.Log10(Math.Max(Math.Min(rawsAndPeaks[0],maxRawVal), minRawVal)); //limit range so we don't get INF

                    // Peak values are not clamped, so a peak above the scale maximum still raises
                    // peakDbVal.
                    double tmpPeakDb;
					if(Double.IsNaN(rawsAndPeaks[1]) || rawsAndPeaks[1]<=0)
						tmpPeakDb = InitDisplayDbVal;
					else
						tmpPeakDb = 20.0 * Math.Log10(rawsAndPeaks[1]);

					maxMeterDb = Math.Max(maxMeterDb, tmpMeterDb);
					// The highest raw level and the highest peak are kept separately across
					// entries, each floored at -43 dB.
					maxPeakDb = Math.Max(maxPeakDb, tmpPeakDb);

					if (!overloaded ) //keep going to highlight any/all others
						overloaded = MeterSlots.GetMeterOverload(me);
                  
				}
			}

            //Hold mechanism that shows peak value over a certain threshold for a user-definable duration.
            #region Hold new value for a duration

            long rtcValue = Stopwatch.GetTimestamp();
            // Elapsed seconds since the previous tick, whether that tick came from the timer or
            // from OnVisibilityChanged.
            double diffTmrSec = (double)(rtcValue - lastTickTimestamp) / Stopwatch.Frequency;
            
            //set internal timer to current snapshot of tick counter
            lastTickTimestamp = rtcValue;

            bool isRising = (maxMeterDb >= this.displayDbVal);
            // GetScaledDeltaDb gives a per-second change that depends on the direction and the
            // current level; multiplying by the elapsed seconds makes the speed independent of how
            // often ticks arrive.
            double diffMeasuredVal = MeterTableScale.GetScaledDeltaDb(isRising, displayDbVal, DisplayType);
            diffMeasuredVal *= diffTmrSec;

            //Apply differential; compares to see if we subtracted rather than add
            if(isRising) //rising edge -- ensure we don't add more than needed
                diffMeasuredVal = Math.Min(diffMeasuredVal, maxMeterDb-this.displayDbVal); 
            else
                diffMeasuredVal = Math.Max(diffMeasuredVal, maxMeterDb - displayDbVal); //falling edge - make sure we didn't subtract too much

            //Update the display database value by sum.
                this.displayDbVal += diffMeasuredVal;

			// The clip line never sits below the smoothed bar, even when the reported peak is
			// lower.
			this.peakDbVal = Math.Max(maxPeakDb,this.displayDbVal);

            //Implement Logic for holding peak 6dB indicator
            //Start hold mechanism for 6dB indicator
            if ( maxMeterDb >= 6)
            {
                // maxMeterDb comes from clamped raw values, so this latch depends on the scale
                // maximum reaching +6 dB; each qualifying tick restarts the hold time.
                overload6dBHeld = true;
                overload6dBTimestamp = rtcValue;
            }
            else if (overload6dBHeld)
            {
                bool ok = MeterSettings.Instance.OverloadHoldDuration == 61;

                //if OverloadHoldDuration is set to 61 then forever, otherwise use timer

                if (ok||rtcValue - overload6dBTimestamp <=
                       Stopwatch.Frequency * MeterSettings.Instance.OverloadHoldDuration
                    )
                {
                    //Remain until timer has expired
                }
                else
                {
                    // Cleared once more than OverloadHoldDuration seconds of Stopwatch ticks have
                    // passed since the last +6 dB reading; with a Frequency of 10,000,000 and a
                    // duration of 3, that is 30,000,000 ticks.
                    overload6dBHeld = false;
                }
			 }
            #endregion

			// Runs even when there is no bar to read or it is hidden, so the falling level still
			// reaches the mask.
			UpdateMeterMask();
		}
        #region Update helper functions

        private void UpdateMask()
        {

            meterFill = MeterTableScale.GetMeterFill(displayDbVal, DisplayType);

            // Example: a signal range of 200 and an overload range of 40 give totalHeight 240; a
            // fill of 0.5 gives maskLength 120 and newPos 120.
            maskLength = meterFill * totalHeight;

            // Capping at one below the total keeps newPos at 1 or more.
            if (maskLength > (totalHeight - 1))
                maskLength = totalHeight - 1;
            
                if (maskLength < 0)
                    maskLength = 0;

                double newPos = Math.Ceiling(totalHeight - maskLength);

            if (newPos != maskPosition)
			{
                
                     maskPosition = newPos;
                   
                    // The mask position is split across the two overload elements: with newPos 120
                    // and overloadRangeHeight 40, overload0dB gets 40 and overload6dB gets 80;
                    // with newPos 24, overload0dB gets 24 and overload6dB gets 0.
                    if (maskPosition > overloadRangeHeight)
                    {
                        overload0dB.Value = overloadRangeHeight;
                        overload6dB.Value = (maskPosition - overloadRangeHeight);
                    }
                    else
                    {
                        overload0dB.Value = maskPosition;
                        overload6dB.Value = 0;
                    }
             
            }
        }

        private void UpdatePeakClip()
        {
            //Update clip line
            if (peakHoldEnabled)
            {

                // Height of the peak above the bottom of the bar, less one, floored at 0.
                double newPos = MeterTableScale.GetMeterFill(peakDbVal, DisplayType) * totalHeight - 1;

                if (newPos < 0) newPos = 0;

                //determine which is appropriate
                if (newPos <= signalRangeHeight - 1)
                {
                    // Within the signal range peakClip is shown at that offset; above it
                    // oldPeakClip is shown, offset from the top of the signal range, so 227 with a
                    // signal range of 200 gives a bottom margin of 27.
                    if (peakClipMargin.Bottom != newPos)
                    {
                        // Switching Opacity changes which line is seen without affecting layout.
                        oldPeakClip.Opacity = 0;
                        peakClip.Opacity = 1;
                        peakClipMargin.Bottom = newPos;
                        // Margin receives a copy of the struct, so later edits to the field do not
                        // move this clip until it is assigned again.
                        peakClip.Margin = peakClipMargin;
                    }
                }
                else
                {
                    if (peakClipMargin.Bottom != (newPos - signalRangeHeight))
                    {
                        oldPeakClip.Opacity = 1;
                        peakClip.Opacity = 0;
                        peakClipMargin.Bottom = (newPos - signalRangeHeight);
                        oldPeakClip.Margin = peakClipMargin;
                    }
                }
            }
        }


        private void UpdateOverloadIndicators()
        {
            //Update overload graphics (if changed)
            if (this.overloaded)
            {
                if (overload0dBRect.Visibility != Visibility.Visible)
                {
                    // Hidden keeps the indicators' layout space, and the elements are written only
                    // when the state changes.
                    overload0dBRect.Visibility = Visibility.Visible;
                    overload0dBBorder.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (overload0dBRect.Visibility != Visibility.Hidden)
                {
                    overload0dBRect.Visibility = Visibility.Hidden;
                    overload0dBBorder.Visibility = Visibility.Hidden;
                }
            }
            this.SetValue(Overload0dBProperty, this.overloaded);

            if (this.overload6dBHeld)
            {
                if (overload6dBRect.Visibility != Visibility.Visible)
                {
                    overload6dBRect.Visibility = Visibility.Visible;
                    overload6dBBorder.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (overload6dBRect.Visibility != Visibility.Hidden)
                {
                    overload6dBRect.Visibility = Visibility.Hidden;
                    overload6dBBorder.Visibility = Visibility.Hidden;
                }
            }
            this.SetValue(Overload6dBProperty, this.overload6dBHeld);
        }

        /// <summary>
        /// Sets the mask value/position based on current meter value and updates the overload indicators if necessary
        /// </summary>
        private void UpdateMeterMask()
        {
            UpdateMask();

            UpdatePeakClip();

            UpdateOverloadIndicators();
        }

        #endregion

        #region event handlers

        private void OnLoad(object sender, RoutedEventArgs e)
		{
			if (this.IsVisible)
			{
				// Resets both level and peak before the first draw, so a reloaded bar starts at
				// -43 dB instead of its last value.
				displayDbVal = InitDisplayDbVal;
				peakDbVal = InitDisplayDbVal;
                UpdateMeterMask();

                if (s_refreshTimer != null)
                {
                    // Removing before adding leaves one subscription per instance even if Loaded
                    // fires more than once.
                    s_refreshTimer.Tick -=new EventHandler(s_refreshTimer_Tick);
                    s_refreshTimer.Tick +=new EventHandler(s_refreshTimer_Tick);
                }
			}
		}

		private void OnUnload(object sender, RoutedEventArgs e)
		{
            if (s_refreshTimer != null)
                s_refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
		}

		private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{

			if (this.IsVisible)
			{
				// Runs one tick at once so the bar shows the current level without waiting for the
				// timer; since lastTickTimestamp is old by then, the elapsed time is large and the
				// level jumps to the measured value.
				s_refreshTimer_Tick(sender, null);

                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
                    s_refreshTimer.Tick += new EventHandler(s_refreshTimer_Tick);
                }
			}
			else
            {
                // A hidden bar gets no ticks and keeps its last drawn state until it is shown
                // again.
                if (s_refreshTimer != null)
                    s_refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
			}
		}

		#endregion
	}
}
