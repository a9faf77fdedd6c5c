/*
 * Lays out a row of signal meter bars by working out one shared bar width and whether bar labels
 * fit. It also copies the base class's SingleMeterBars into an observable collection for binding.
 * UpdateBarWidth is the only method that writes BarWidth and BarLabelsVisible. It reruns on a
 * StandardBarWidth change, a NumBarsForBarWidthCalculation change and each render size change, and
 * uses the per-bar border width the constructor reads from the MeterBarBorderThickness resource.
 * Fewer bars than MinBarsForStandardWidth get wider bars, and a finite MaxWidth caps the width.
 */
using System;
using System.Windows;
using PRIRORA.UtilsLib;
using PRIRORA.UIFramework;
using PRIRORA.WpfCustomControls;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.MeterSlotsLib;
using PRIRORA.DisplayUtils;
using static PRIRORA.DisplayUtils.MeterFormatConverter;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Interaction logic for BroadcastSignalMeter.xaml
	/// </summary>
	public partial class BroadcastSignalMeter : MeterView
	{
		// Limit to the maximum size we will use for bar width.
		private const double MaxBarWidth = 21.0;

		// Limit to the standard bar width - used until we get to MinBarsForStandardWidth
		private const double DefaultStandardBarWidth = 7.0;

		// Minimum number of bars that use the standard bar width; fewer bars get wider ones
		private const int MinBarsForStandardWidth = 3;

		/// <summary>
		/// Sum of the left and right border thickness of one bar, fixed at construction and 0 when
		/// the resource is missing.
		/// </summary>
		private readonly double singleMeterBarThickness;

		/// <summary>
		/// InitializeComponent runs first so resources declared in the control's XAML are visible
		/// to TryFindResource. Only the horizontal parts of the Thickness are kept because they add
		/// to each bar's width.
		/// </summary>
		public BroadcastSignalMeter()
		{
			InitializeComponent();
			var barBorderThickness = TryFindResource("MeterBarBorderThickness");
			if (barBorderThickness != null)
			{
				var thickness = (Thickness)barBorderThickness;
				// We only care about left/right since we're calculating width and not height
				singleMeterBarThickness = thickness.Left + thickness.Right;
			}
			else
			{
				// A missing resource leaves no border in the width cap and raises an assertion.
				singleMeterBarThickness = 0;
				PriroraAssert.Assert(false, "BroadcastSignalMeter.xaml.cs c'tor failed to find resource for \"MeterBarBorderThickness\"");
			}
		}

		private double MeterBarBorderWidth
		{
			get { return singleMeterBarThickness; }
		}

		#region StandardBarWidth property
		/// <summary>
		/// Width used once there are MinBarsForStandardWidth or more bars, and the base that wider
		/// widths for fewer bars scale from; changing it recomputes BarWidth.
		/// </summary>
		public static readonly DependencyProperty StandardBarWidthProperty = DependencyProperty.Register(
			"StandardBarWidth",
			typeof(double),
			typeof(BroadcastSignalMeter),
			new PropertyMetadata(DefaultStandardBarWidth, (d, s) => { ((BroadcastSignalMeter)d).UpdateBarWidth(); }));

		public double StandardBarWidth
		{
			get { return (double)GetValue(StandardBarWidthProperty); }
			set { SetValue(StandardBarWidthProperty, value); }
		}
		#endregion

		#region MinBarWidthForLabelDisplay property
		/// <summary>
		/// Labels need a bar at least as wide as the standard width, so a MaxWidth cap that narrows
		/// bars below it hides them.
		/// </summary>
		private double MinBarWidthForLabelDisplay
		{
			get { return StandardBarWidth; }
		}
		#endregion

		#region SingleMeterBarsCollection property
		/// <summary>
		/// Range-enabled copy of SingleMeterBars; it stays null until the base class first supplies
		/// bars.
		/// </summary>
		public static readonly DependencyProperty SingleMeterBarsCollectionProperty = DependencyProperty.Register(
			"SingleMeterBarsCollection",
			typeof(RangeEnabledObservableCollection<SingleMeterBarInfo>),
			typeof(BroadcastSignalMeter),
			new PropertyMetadata(null));

		public RangeEnabledObservableCollection<SingleMeterBarInfo> SingleMeterBarsCollection
		{
			get { return (RangeEnabledObservableCollection<SingleMeterBarInfo>)GetValue(SingleMeterBarsCollectionProperty); }
			set { SetValue(SingleMeterBarsCollectionProperty, value); }
		}
		#endregion

		#region LargeScale property
		public static readonly DependencyProperty LargeScaleProperty = DependencyProperty.Register(
			"LargeScale",
			typeof(bool),
			typeof(BroadcastSignalMeter),
			new UIPropertyMetadata(false));

		public bool LargeScale
		{
			get { return (bool)GetValue(LargeScaleProperty); }
			set { SetValue(LargeScaleProperty, value); }
		}

		#endregion

		#region PeakHoldVisibility property
		public static readonly DependencyProperty PeakHoldVisibilityProperty = DependencyProperty.Register(
			"PeakHoldVisibility",
			typeof(Visibility),
			typeof(BroadcastSignalMeter),
			new UIPropertyMetadata(Visibility.Visible));

		public Visibility PeakHoldVisibility
		{
			get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
			set { SetValue(PeakHoldVisibilityProperty, value); }
		}
		#endregion

		#region LazyUpdate property
		public static readonly DependencyProperty LazyUpdateProperty = DependencyProperty.Register(
			"LazyUpdate",
			typeof(bool),
			typeof(BroadcastSignalMeter),
			new UIPropertyMetadata(false));

		public bool LazyUpdate
		{
			get { return (bool)GetValue(LazyUpdateProperty); }
			set { SetValue(LazyUpdateProperty, value); }
		}
		#endregion

		#region ShowOverload property
		public static readonly DependencyProperty ShowOverloadProperty =
			DependencyProperty.Register(
				"ShowOverload",
				typeof(bool),
				typeof(BroadcastSignalMeter),
				new PropertyMetadata(false));

		public bool ShowOverload
		{
			get { return (bool)GetValue(ShowOverloadProperty); }
			set { SetValue(ShowOverloadProperty, value); }
		}
		#endregion

		#region ShowOfflineIoIndication property
		public static readonly DependencyProperty ShowOfflineIoIndicationProperty =
			DependencyProperty.Register(
				"ShowOfflineIoIndication",
				typeof(bool),
				typeof(BroadcastSignalMeter),
				new PropertyMetadata(false));

		public bool ShowOfflineIoIndication
		{
			get { return (bool)GetValue(ShowOfflineIoIndicationProperty); }
			set { SetValue(ShowOfflineIoIndicationProperty, value); }
		}
		#endregion

		#region OfflineIoIndication property
		public static readonly DependencyProperty OfflineIoIndicationProperty =
				DependencyProperty.Register(
					"OfflineIoIndication",
					typeof(bool),
					typeof(BroadcastSignalMeter),
					new PropertyMetadata(false));

		public bool OfflineIoIndication
		{
			get { return (bool)GetValue(OfflineIoIndicationProperty); }
			set { SetValue(OfflineIoIndicationProperty, value); }
		}
		#endregion

		#region BarWidth property
		/// <summary>
		/// Output of UpdateBarWidth; its default matches the default standard width, so it has a
		/// usable value before the first calculation.
		/// </summary>
		public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register(
			"BarWidth",
			typeof(double),
			typeof(BroadcastSignalMeter),
			new PropertyMetadata(DefaultStandardBarWidth));

		public double BarWidth
		{
			get { return (double)GetValue(BarWidthProperty); }
			set { SetValue(BarWidthProperty, value); }
		}
		#endregion

		#region BarLabelsVisible property
		public static readonly DependencyProperty BarLabelsVisisbleProperty = DependencyProperty.Register(
			"BarLabelsVisible",
			typeof(bool),
			typeof(BroadcastSignalMeter),
			new PropertyMetadata(true));

		/// <summary>
		/// Written only by this control, in UpdateBarWidth.
		/// </summary>
		public bool BarLabelsVisible
		{
			get { return (bool)GetValue(BarLabelsVisisbleProperty); }
			private set { SetValue(BarLabelsVisisbleProperty, value); }
		}
		#endregion

		#region NumBarsForBarWidthCalculation property
		/// <summary>
		/// Zero by default, which makes UpdateBarWidth keep the standard width; every change
		/// recomputes the width.
		/// </summary>
		public static readonly DependencyProperty NumBarsForBarWidthCalculationProperty = DependencyProperty.Register(
			"NumBarsForBarWidthCalculation",
			typeof(int),
			typeof(BroadcastSignalMeter),
			new UIPropertyMetadata(0, (d, s) => { ((BroadcastSignalMeter)d).OnNumBarsChanged(); }));

		/// <summary>
		/// Number of bars shown in the meter. Used for bar width calculation.
		/// </summary>
		public int NumBarsForBarWidthCalculation
		{
			get { return (int)GetValue(NumBarsForBarWidthCalculationProperty); }
			set { SetValue(NumBarsForBarWidthCalculationProperty, value); }
		}
		#endregion

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			UpdateBarWidth();
		}

		/// <summary>
		/// Picks a width from the bar count, caps it so the bars and their borders fit in MaxWidth,
		/// and hides labels if the result is narrower than the standard width. With the defaults,
		/// three bars, a 2-unit border and MaxWidth 20, the cap is Math.Floor(20 / 3 - 2) = 4, so
		/// BarWidth becomes 4 and labels are hidden; with MaxWidth 40 the cap is 11 and BarWidth
		/// stays 7.
		/// </summary>
		private void UpdateBarWidth()
		{
			double calculatedBarWidth = StandardBarWidth;
			int calculatedNumBars = NumBarsForBarWidthCalculation;

			if (calculatedNumBars > 0)
			{
				if (calculatedNumBars < MinBarsForStandardWidth)
				{
					// Grows geometrically from the standard width toward MaxBarWidth as bars drop
					// below the minimum: with standard 7, one bar gives 7 * 3^1 = 21 and two bars
					// give 7 * 3^0.5 ≈ 12.12.
					calculatedBarWidth = StandardBarWidth * Math.Pow(MaxBarWidth / StandardBarWidth, (MinBarsForStandardWidth - calculatedNumBars) / 2.0);
				}
				else
				{
					calculatedBarWidth = StandardBarWidth;
				}
			}

			if (!double.IsInfinity(MaxWidth))
			{
				// We need to factor in the border around each individual bar (MeterBarBorderThickness resource).
				double maxBarWidth = Math.Floor(MaxWidth / calculatedNumBars - MeterBarBorderWidth);
				calculatedBarWidth = Math.Min(calculatedBarWidth, maxBarWidth);
			}

			BarWidth = calculatedBarWidth;
			BarLabelsVisible = calculatedBarWidth >= MinBarWidthForLabelDisplay;
		}


		/// <summary>
		/// Each time the base class's bars change, their contents are copied into
		/// SingleMeterBarsCollection in one range operation. The collection is created once and
		/// reused, and a null SingleMeterBars leaves the previous contents in place.
		/// </summary>
		protected override void OnSingleMeterBarsPropertyChanged()
		{
			base.OnSingleMeterBarsPropertyChanged();

			if (SingleMeterBars != null)
			{
				if (SingleMeterBarsCollection == null)
					SingleMeterBarsCollection = new RangeEnabledObservableCollection<SingleMeterBarInfo>();
				SingleMeterBarsCollection.ClearAndAddRange(SingleMeterBars);
			}
		}

		private void OnNumBarsChanged()
		{
			UpdateBarWidth();
		}
	}
}
