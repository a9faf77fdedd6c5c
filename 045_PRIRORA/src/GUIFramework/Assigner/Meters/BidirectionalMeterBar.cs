/*
 * Shows one meter as a bar that grows up or down from its middle, depending on the sign of a dB
 * level, and is driven by one dispatcher timer shared by every instance. On each tick the handler
 * reads the raw values of all MeterEntries of the selected SingleMeterBarInfo. It converts them to
 * dB and keeps the one with the largest magnitude. UpdateMeterMask then turns that level into
 * values for the upperMask and lowerMask elements. BarNo and SingleMeterBars together choose the
 * bar. Loading or showing the control subscribes it to the timer, and unloading or hiding it
 * unsubscribes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using PRIRORA.GUIFramework.Assigner.Meters;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using SingleMeterBarInfo = PRIRORA.DisplayUtils.MeterFormatConverter.SingleMeterBarInfo;

namespace GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Bidirectional (digital audio) meter bar control
	/// </summary>
	partial class BidirectionalMeterBar
	{
		#region Fields and private properties

		private int barIndex;

		private const double INIT_DISPLAY_DB_VAL = 0.0;

		/// <summary>
		/// A displayDbVal of exactly 0 takes the branch that sets both mask values to
		/// maxMaskLength, so resetting to INIT_DISPLAY_DB_VAL draws an empty bar.
		/// </summary>
		private double displayDbVal = INIT_DISPLAY_DB_VAL,
			meterFill = 0,
			maskLength = 0,
            upperMaskValue=0,
			lowerMaskValue=0;

        private bool maskChanged = false;

		private MeterDisplayType displayType = MeterDisplayType.BiDirDigital;

		/// <summary>
		/// Max width or height of the meter mask
		/// </summary>
		private double maxMaskLength=0;

        /// <summary>
        /// Static, so one timer serves every BidirectionalMeterBar; the first constructor creates
        /// it and nothing here stops it, and instances join or leave it only by adding or removing
        /// their Tick handler.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer s_refreshTimer = null;

        private List<SingleMeterBarInfo> meterBars = new List<SingleMeterBarInfo>();

        /// <summary>
        /// Returns null while BarNo is still at its default of -1 or the copied list is shorter
        /// than the index; every caller treats null as nothing to show.
        /// </summary>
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

		#region constructor

		public BidirectionalMeterBar()
		{
			InitializeComponent();

            if (s_refreshTimer == null)
            {
                // Send is the highest dispatcher priority, so ticks run ahead of other queued work
                // on the dispatcher of the thread that builds the first bar.
                s_refreshTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
                s_refreshTimer.Interval = TimeSpan.FromMilliseconds(MeterSettings.METER_UPDATE_MS);
                s_refreshTimer.IsEnabled = true;
            }
		}

		#endregion

		#region properties

		#region BarNo

		/// <summary>
		/// Bar number dependency property
		/// </summary>
		public static readonly DependencyProperty BarNoProperty =
			DependencyProperty.Register("BarNo", typeof(int), typeof(BidirectionalMeterBar),
			new UIPropertyMetadata(-1, OnBarNoPropertyChanged));

		private static void OnBarNoPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			BidirectionalMeterBar thisbar = (BidirectionalMeterBar)source;
			// This handler only ever makes the bar visible; if SingleMeterBars is not set yet,
			// MeterInfo is null and the later SingleMeterBars change does the showing, so either
			// order of setting works.
			thisbar.barIndex = thisbar.BarNo;			
			if (thisbar.MeterInfo != null)
			{
				thisbar.displayDbVal = INIT_DISPLAY_DB_VAL;
				thisbar.UpdateMeterMask();
				thisbar.Visibility = System.Windows.Visibility.Visible;
			}
		}

		/// <summary>
		/// Index into SingleMeterBars which indicates which meter this bar is showing
		/// </summary>
		public int BarNo
		{
			get { return (int)GetValue(BarNoProperty); }
			set { SetValue(BarNoProperty, value); }
		}

		#endregion

		#region SingleMeterBars

		public static readonly DependencyProperty SingleMeterBarsProperty =
			DependencyProperty.Register("SingleMeterBars", typeof(List<SingleMeterBarInfo>), typeof(BidirectionalMeterBar),
				new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

		static void OnSingleMeterBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			BidirectionalMeterBar thisbar = (BidirectionalMeterBar)source;

			// The bound list is copied with ToArray, so later edits to that same list object are
			// not seen until the property is assigned again.
			thisbar.meterBars.Clear();

			if (thisbar.SingleMeterBars == null)
			{
				thisbar.Visibility = System.Windows.Visibility.Collapsed;
				return;
			}

			thisbar.meterBars.AddRange(thisbar.SingleMeterBars.ToArray());

			// Collapsing here covers the case where the list arrives while BarNo is still -1 or
			// points past the end.
			if (thisbar.barIndex < 0 || thisbar.barIndex >= thisbar.meterBars.Count)
			{
				thisbar.Visibility = System.Windows.Visibility.Collapsed;
				return;
			}

			thisbar.displayDbVal = INIT_DISPLAY_DB_VAL;
            thisbar.UpdateMeterMask();
            thisbar.Visibility = System.Windows.Visibility.Visible;
		}

		public List<SingleMeterBarInfo> SingleMeterBars
		{
			get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
			set { SetValue(SingleMeterBarsProperty, value); }
		}

		#endregion

		#endregion

		#region overrides

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);

			// Each mask can span at most half the grid height, since a positive level moves only
			// the upper mask and a negative one only the lower.
			maxMaskLength = this.meterGrid.ActualHeight / 2.0;
			
			UpdateMeterMask();
		}
		#endregion

		private void s_refreshTimer_Tick(object sender, EventArgs e)
		{
			double dMax = INIT_DISPLAY_DB_VAL;
			double tmpVal;
			var info= MeterInfo;
		

			if (info != null && IsVisible)
			{
				foreach (MeterEntry me in info.MeterEntries)
				{
					double val = MeterSlots.GetRawMeterValue(me);

					// NaN, zero or negative raw values count as 0 dB; positive values become
					// 20·log10, so 1.0 gives 0 dB, 10 gives +20 dB and 0.1 gives -20 dB.
					if(double.IsNaN(val) || val<=0)
						tmpVal = 0;
					else
						tmpVal = 20.0 * Math.Log10(val);

					// Keeps the entry farthest from 0 dB in either direction, so -30 beats +10;
					// with no entries, or while hidden, the result stays 0.
					if (Math.Abs(dMax) < Math.Abs(tmpVal))
						dMax = tmpVal;
				}
			}

			displayDbVal = dMax;

			UpdateMeterMask();
		}

		/// <summary>
		/// Sets the mask value/position based on current meter value
		/// </summary>
		private void UpdateMeterMask()
		{
			// Example: a grid height of 100 gives maxMaskLength 50; a fill of 0.3 makes maskLength
			// 15 and newPos ceil(50 - 15) = 35.
			meterFill = MeterTableScale.GetMeterFill(displayDbVal,displayType);            

			maskLength = meterFill * maxMaskLength;
			if(maskLength > maxMaskLength)
				maskLength = maxMaskLength;

			if(maskLength < 0)
				maskLength = 0;

			double newPos = Math.Ceiling(maxMaskLength - maskLength);

			// At exactly 0 both masks are set to maxMaskLength and written on every call, without
			// the change test used by the other two branches.
			if (displayDbVal == 0)
			{

				upperMaskValue = maxMaskLength;
				lowerMaskValue = maxMaskLength;
				maskChanged = true;
				

			}
			else if (displayDbVal > 0)
			{

				// Positive levels move only the upper mask and reset the lower one, negative
				// levels do the reverse, and a write happens only when the new position differs
				// from the stored one.
				if (newPos != upperMaskValue)
				{

					upperMaskValue = newPos;
					lowerMaskValue = maxMaskLength;
					maskChanged = true;
					

				}
			}
			else
			{
				if (newPos != lowerMaskValue)
				{

					upperMaskValue = maxMaskLength;
					lowerMaskValue = newPos;
					maskChanged = true;
					
				}
			}

			if (maskChanged)
			{

				
					this.upperMask.Value = upperMaskValue;
					this.lowerMask.Value = lowerMaskValue;
					maskChanged = false;
				

			}
		}

		#region event handlers
		private void OnLoad(object sender, RoutedEventArgs e)
		{
			if (this.IsVisible)
			{
				displayDbVal = INIT_DISPLAY_DB_VAL;
				UpdateMeterMask();

                if(s_refreshTimer!=null)
                {
                    // Removing first keeps a single subscription per instance if Loaded fires
                    // again, because a new delegate for the same method and target matches the one
                    // already added.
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
                displayDbVal = INIT_DISPLAY_DB_VAL;
                UpdateMeterMask();
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
                    s_refreshTimer.Tick += new EventHandler(s_refreshTimer_Tick);
                }
			}
			else
            {
                if (s_refreshTimer != null)
                    s_refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
			}
		}


		#endregion
	}
}
