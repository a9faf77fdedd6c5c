/*
 * A WPF analogue needle meter that reads one metered value and shows it as a needle over a drawn
 * scale, plus a peak LED. The dependency properties push their settings into a private
 * MeteredValue or recompute cached geometry and ballistics. Every instance shares one static 8 ms
 * DispatcherTimer, and each loaded, visible instance subscribes RefreshTimerCallback to it. On
 * each tick the callback refreshes the metered value, converts it to a needle angle, then moves
 * the needle and fades the LED hue. Size-changed handlers rebuild the scale, needle and case
 * geometry, because real sizes are only known after layout.
 */
using PRIRORA.MeterSlotsLib;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using PRIRORA.UtilsLib.Ranges;
using static PRIRORA.MeterSlotsLib.MeteredValue;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public partial class GenericNeedleMeter : MeterView
	{
		#region Dependency Properties

		#region Metarings

		/// <summary>
		/// The default PeakHold is also copied into the MeteredValue by the constructor, since a
		/// change callback never fires for a default value.
		/// </summary>
		public static readonly DependencyProperty SlotValueConversionMethodProperty =
			DependencyProperty.Register
			(
				nameof(SlotValueConversionMethod),
				typeof(SlotValueConversionMethod),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					SlotValueConversionMethod.PeakHold,
					(d, e) => { ((GenericNeedleMeter)d).UpdateConversionMethod(); })
			);

		public SlotValueConversionMethod SlotValueConversionMethod
		{
			get { return (SlotValueConversionMethod)GetValue(SlotValueConversionMethodProperty); }
			set { SetValue(SlotValueConversionMethodProperty, value); }
		}

		private void UpdateConversionMethod()
		{
			metaring.ConversionMethod = SlotValueConversionMethod;
		}

		/// <summary>
		/// A change is forwarded at once to the MeteredValue, and the constructor copies the
		/// default AverageAll there.
		/// </summary>
		public static readonly DependencyProperty MultiSlotCombinationMethodProperty =
			DependencyProperty.Register
			(
				nameof(MultiSlotCombinationMethod),
				typeof(MultiSlotCombinationMethod),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					MultiSlotCombinationMethod.AverageAll,
					(d, e) => { ((GenericNeedleMeter)d).UpdateCombinationMethod(); })
			);

		public MultiSlotCombinationMethod MultiSlotCombinationMethod
		{
			get { return (MultiSlotCombinationMethod)GetValue(MultiSlotCombinationMethodProperty); }
			set { SetValue(MultiSlotCombinationMethodProperty, value); }
		}

		private void UpdateCombinationMethod()
		{
			metaring.CombinationMethod = MultiSlotCombinationMethod;
		}

		#endregion

		#region Scaling

		/// <summary>
		/// A change updates the rise and fall direction of the needle and the LED, then redraws the
		/// labels. The needle itself is re-angled on the next timer tick.
		/// </summary>
		public static readonly DependencyProperty MeterTypeProperty =
			DependencyProperty.Register
			(
				nameof(MeterType),
				typeof(MeterDisplayType),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					MeterDisplayType.Dbfs_Minus50_Plus3,
					(d, e) => { ((GenericNeedleMeter)d).UpdateMeterType(); })
			);

		public MeterDisplayType MeterType
		{
			get { return (MeterDisplayType)GetValue(MeterTypeProperty); }
			set { SetValue(MeterTypeProperty, value); }
		}

		private void UpdateMeterType()
		{
			UpdateNeedleBallistics();
			UpdateLedInversion();
			DrawScale();
		}

		/// <summary>
		/// When true, labels are drawn as absolute values, so a scale value of -20 is printed as
		/// 20.
		/// </summary>
		public static readonly DependencyProperty UseAbsValueScaleLabelsProperty =
			DependencyProperty.Register
			(
				nameof(UseAbsValueScaleLabels),
				typeof(bool),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					false,
					(d, e) => { ((GenericNeedleMeter)d).DrawScale(); })
			);

		public bool UseAbsValueScaleLabels
		{
			get { return (bool)GetValue(UseAbsValueScaleLabelsProperty); }
			set { SetValue(UseAbsValueScaleLabelsProperty, value); }
		}

		/// <summary>
		/// There is no change callback, so nothing in this class reacts when the value changes.
		/// </summary>
		public static readonly DependencyProperty UnitsProperty =
			DependencyProperty.Register
			(
				nameof(Units),
				typeof(string),
				typeof(GenericNeedleMeter),
				new PropertyMetadata("dB")
			);

		public string Units
		{
			get { return (string)GetValue(UnitsProperty); }
			set { SetValue(UnitsProperty, value); }
		}

		public static readonly DependencyProperty LegendProperty =
			DependencyProperty.Register
			(
				nameof(Legend),
				typeof(string),
				typeof(GenericNeedleMeter),
				new PropertyMetadata("")
			);

		public string Legend
		{
			get { return (string)GetValue(LegendProperty); }
			set { SetValue(LegendProperty, value); }
		}

		/// <summary>
		/// This must stay declared above ScaleBrushProperty. Static field initializers run in
		/// textual order, so otherwise the registered default would be null.
		/// </summary>
		private static readonly SolidColorBrush s_defaultScaleBrush = new SolidColorBrush(Color.FromRgb(187, 193, 193));

		public static readonly DependencyProperty ScaleBrushProperty =
			DependencyProperty.Register
			(
				nameof(ScaleBrush),
				typeof(Brush),
				typeof(GenericNeedleMeter),
				new PropertyMetadata(s_defaultScaleBrush)
			);

		public Brush ScaleBrush
		{
			get { return (Brush)GetValue(ScaleBrushProperty); }
			set { SetValue(ScaleBrushProperty, value); }
		}

		public static readonly DependencyProperty NeedleBrushProperty =
			DependencyProperty.Register
			(
				nameof(NeedleBrush),
				typeof(Brush),
				typeof(GenericNeedleMeter),
				new PropertyMetadata(Brushes.White)
			);

		public Brush NeedleBrush
		{
			get { return (Brush)GetValue(NeedleBrushProperty); }
			set { SetValue(NeedleBrushProperty, value); }
		}

		/// <summary>
		/// This is the full needle sweep in degrees. The default of 90 gives a sweep from -45 to
		/// +45. A change recomputes both limits and the label arc radius, which in turn redraws the
		/// scale and lays out the needle again.
		/// </summary>
		public static readonly DependencyProperty AngleRangeProperty =
			DependencyProperty.Register
			(
				nameof(AngleRange),
				typeof(double),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					90.0,
					(d, e) => { ((GenericNeedleMeter)d).UpdateAngleRange(); })
			);

		public double AngleRange
		{
			get { return (double)GetValue(AngleRangeProperty); }
			set { SetValue(AngleRangeProperty, value); }
		}

		private void UpdateAngleRange()
		{
			SetAngle();
			CalculateScaleRadius();
		}

		/// <summary>
		/// This value is used as the MeteredValue null value and as the position the needle returns
		/// to on reset, when hidden, or when MeterIn is false.
		/// </summary>
		public static readonly DependencyProperty RestingValueProperty =
			DependencyProperty.Register
			(
				nameof(RestingValue),
				typeof(double),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					0.0,
					(d, e) => { ((GenericNeedleMeter)d).UpdateRestingValue(); })
			);

		public double RestingValue
		{
			get { return (double)GetValue(RestingValueProperty); }
			set { SetValue(RestingValueProperty, value); }
		}

		private void UpdateRestingValue()
		{
			metaring.NullValue = RestingValue;
		}

		#endregion

		#region Release

		/// <summary>
		/// Zero makes the needle fall instantly. Any other value sets the exponential fall rate
		/// computed in UpdateNeedleBallistics.
		/// </summary>
		public static readonly DependencyProperty ReleaseMsProperty =
			DependencyProperty.Register
			(
				nameof(ReleaseMs),
				typeof(double),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					0.0,
					(d, e) => { ((GenericNeedleMeter)d).UpdateNeedleBallistics(); })
			);

		public double ReleaseMs
		{
			get { return (double)GetValue(ReleaseMsProperty); }
			set { SetValue(ReleaseMsProperty, value); }
		}

		#endregion

		#region LED

		/// <summary>
		/// The threshold is read on every tick, so it needs no change callback.
		/// </summary>
		public static readonly DependencyProperty LedPeakThresholdProperty =
			DependencyProperty.Register
			(
				nameof(LedPeakThreshold),
				typeof(double),
				typeof(GenericNeedleMeter),
				new PropertyMetadata(0.0)
			);

		public double LedPeakThreshold
		{
			get { return (double)GetValue(LedPeakThresholdProperty); }
			set { SetValue(LedPeakThresholdProperty, value); }
		}

		/// <summary>
		/// A value of zero or less switches off all LED logic in RefreshTimerCallback.
		/// </summary>
		public static readonly DependencyProperty LedPeakHoldSecondsProperty =
			DependencyProperty.Register
			(
				nameof(LedPeakHoldSeconds),
				typeof(double),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					0.0,
					(d, e) => { ((GenericNeedleMeter)d).UpdateLedPeakHold(); })
			);

		public double LedPeakHoldSeconds
		{
			get { return (double)GetValue(LedPeakHoldSecondsProperty); }
			set { SetValue(LedPeakHoldSecondsProperty, value); }
		}

		private void UpdateLedPeakHold()
		{
			// The hold time is converted to Stopwatch ticks so it can be compared with
			// Stopwatch.GetTimestamp. For example, 1.5 s at a frequency of 10,000,000 gives
			// 15,000,000 ticks.
			ledPeakHoldTicks = (long)(LedPeakHoldSeconds * Stopwatch.Frequency);
			ResetLed();
		}

		/// <summary>
		/// This property, DefaultLedColourHue and LedPeakReleaseMs all feed ledHueReleaseStep, so
		/// each one recomputes it.
		/// </summary>
		public static readonly DependencyProperty LedPeakThresholdColourHueProperty =
			DependencyProperty.Register
			(
				nameof(LedPeakThresholdColourHue),
				typeof(double),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					0.0,
					(d, e) => { ((GenericNeedleMeter)d).UpdateLedRelease(); })
			);

		public double LedPeakThresholdColourHue
		{
			get { return (double)GetValue(LedPeakThresholdColourHueProperty); }
			set { SetValue(LedPeakThresholdColourHueProperty, value); }
		}

		public static readonly DependencyProperty DefaultLedColourHueProperty =
			DependencyProperty.Register
			(
				nameof(DefaultLedColourHue),
				typeof(double),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					GreenHue,
					(d, e) => { ((GenericNeedleMeter)d).UpdateLedRelease(); })
			);

		public double DefaultLedColourHue
		{
			get { return (double)GetValue(DefaultLedColourHueProperty); }
			set { SetValue(DefaultLedColourHueProperty, value); }
		}

		public static readonly DependencyProperty LedPeakReleaseMsProperty =
			DependencyProperty.Register
			(
				nameof(LedPeakReleaseMs),
				typeof(double),
				typeof(GenericNeedleMeter),
				new PropertyMetadata
				(
					250.0,
					(d, e) => { ((GenericNeedleMeter)d).UpdateLedRelease(); })
			);

		public double LedPeakReleaseMs
		{
			get { return (double)GetValue(LedPeakReleaseMsProperty); }
			set { SetValue(LedPeakReleaseMsProperty, value); }
		}

		#endregion

		#endregion

		#region Construction and Destruction

		/// <summary>
		/// This one interval drives the timer and also appears in the needle and LED step formulas.
		/// Changing it keeps the release times in milliseconds consistent, as long as ticks arrive
		/// on time.
		/// </summary>
		private const double RefreshMs = 8.0;

		/// <summary>
		/// One timer serves all instances, and it is created on the thread that first touches this
		/// type. Each subscribed instance stays reachable from the timer until it unsubscribes.
		/// </summary>
		private static readonly DispatcherTimer s_refreshTimer;

		private readonly MeteredValue metaring = new MeteredValue();

		private const double GreenHue = 120.0;
		private const double RedHue = 0.0;

		/// <summary>
		/// This holds the hue currently painted on the LED, so repainting can be skipped when it is
		/// unchanged.
		/// </summary>
		private double hue = GreenHue;

		static GenericNeedleMeter()
		{
			// The brush is frozen before any instance uses it, because the same default brush
			// object is shared by every meter.
			s_defaultScaleBrush.Freeze();

			s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
							 {
								 Interval = TimeSpan.FromMilliseconds(RefreshMs),
								 IsEnabled = true
							 };
		}

		/// <summary>
		/// The current property values are copied into the MeteredValue here, because defaults
		/// raise no change callbacks. SetAngle must run before anything that calls
		/// ConvertToDegrees. The geometry calls return early while the canvases still have zero
		/// size.
		/// </summary>
		public GenericNeedleMeter()
		{
			InitializeComponent();

			metaring.NullValue = RestingValue;
			metaring.ConversionMethod = SlotValueConversionMethod;
			metaring.CombinationMethod = MultiSlotCombinationMethod;

			UpdateLedColour();

			SetAngle();
			CalculateScaleRadius();
			UpdateNeedleBallistics();
			UpdateLedInversion();
			UpdateLedRelease();
			UpdateMeterInfo();
			ResetNeedle();
		}

		#endregion

		#region Event Handlers

		private void OnScaleCanvasSizeChanged(object sender, SizeChangedEventArgs e)
		{
			CalculateScaleRadius();
		}

		private void OnNeedleCanvasSizeChanged(object sender, SizeChangedEventArgs e)
		{
			LayoutNeedle();
		}

		private void OnCaseCanvasSizeChanged(object sender, SizeChangedEventArgs e)
		{
			LayoutCase();
		}

		private void OnDisabledGlassCanvasSizeChanged(object sender, SizeChangedEventArgs e)
		{
			LayoutDisabledGlass();
		}

		/// <summary>
		/// The handler is removed before it is added, so repeated Loaded events still leave exactly
		/// one subscription on the shared timer.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			metaring.Reset();
			ResetNeedle();

			s_refreshTimer.Tick -= RefreshTimerCallback;
			s_refreshTimer.Tick += RefreshTimerCallback;
		}

		/// <summary>
		/// Unsubscribing stops ticks and lets the shared static timer release this instance.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			s_refreshTimer.Tick -= RefreshTimerCallback;
		}

		/// <summary>
		/// While hidden, the meter takes no ticks and its needle rests. When it becomes visible
		/// again, the -= then += pattern prevents a double subscription.
		/// </summary>
		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			s_refreshTimer.Tick -= RefreshTimerCallback;
			if (IsVisible)
			{
				s_refreshTimer.Tick += RefreshTimerCallback;
			}
			else
			{
				ResetNeedle();
			}
		}

		#endregion

		#region Overrides

		protected override void OnSingleMeterBarsPropertyChanged()
		{
			UpdateMeterInfo();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Only the first entry of SingleMeterBars is metered. A null or empty list gives a null
		/// MeterInfo. Reset clears state gathered from the previous source.
		/// </summary>
		private void UpdateMeterInfo()
		{
			metaring.MeterInfo = SingleMeterBars?.Count >= 1 ? SingleMeterBars[0] : null;
			metaring.Reset();
		}

		private double timeConstant;
		private bool needleIsInverted;

		private void UpdateNeedleBallistics()
		{
			// This is a one-pole smoothing factor applied per 8 ms tick. ReleaseMs 300 gives 1 -
			// exp(-8/300) ≈ 0.0263, so each tick closes 2.63% of the gap. After 300 ms, or 37.5
			// ticks, about 37% of the gap remains. A value of 1.0 marks an instant fall.
			timeConstant = ReleaseMs.Equals(0.0) ? 1.0 : 1.0 - Math.Exp(-RefreshMs / ReleaseMs);
			// On an inverted scale, a smaller angle counts as rising. This sets which direction
			// jumps and which direction is smoothed.
			needleIsInverted = MeterTableScale.IsInverted(MeterType);
		}

		private bool ledIsInverted;

		private void UpdateLedInversion()
		{
			ledIsInverted = MeterTableScale.IsInverted(MeterType);
		}

		private double ledHueReleaseStep;

		private void UpdateLedRelease()
		{
			// This is the hue change per tick while the LED fades back. The defaults give (120 -
			// 0) * 8 / 250 = 3.84 degrees per tick, so the fade takes about 31 ticks. The sign
			// follows whether the default hue is above or below the peak hue.
			ledHueReleaseStep = (DefaultLedColourHue - LedPeakThresholdColourHue) * RefreshMs / LedPeakReleaseMs;
		}

		private const double DegsToRads = Math.PI / 180.0;

		private double angle;

		/// <summary>
		/// middleAngle holds the upper limit and minAngle its negative. For example, AngleRange 90
		/// gives limits of -45 and +45.
		/// </summary>
		private void SetAngle()
		{
			middleAngle = 0.5 * AngleRange;
			minAngle = -middleAngle;
		}

		private double minAngle;
		private double middleAngle;

		/// <summary>
		/// Metered values and label values both go through this method. The fill fraction m from
		/// MeterTableScale is flipped for inverted scales and then mapped linearly across the
		/// sweep. With a 90 degree range and m = 0.75, the result is -45 + 0.75 * 90 = 22.5, or
		/// -22.5 when inverted. The clamp keeps the needle inside the sweep.
		/// </summary>
		private double ConvertToDegrees(double percentage)
		{
			var m = MeterTableScale.GetMeterFill(percentage, MeterType);
			var m1 = MeterTableScale.IsInverted(MeterType) ? (1.0 - m) : m;
			var degs = minAngle + m1 * (middleAngle - minAngle);

			return RangeLimitHelper.RangeLimit(degs, minAngle, middleAngle);
		}

		private const double CanvasMargin = 6.0;

		private const double ScaleLineLength = 18.0;
		private const double ScaleLineWidth = 2.0;
		private const double ScaleTextBlockHeight = 12.0;
		private const double ScaleBoxWidth = 20.0;
		private const double ScaleBoxHeight = 32.0;

		/// <summary>
		/// This computes the label arc radius and stores it in the field angle. It sizes the radius
		/// so that the outermost label box, rotated by half the range, just fits the canvas width
		/// inside the margin. A zero width or zero range sets it to 0, which stops DrawScale and
		/// LayoutNeedle from drawing.
		/// </summary>
		private void CalculateScaleRadius()
		{
			var caw = ScaleCanvas.ActualWidth;
			var ca = AngleRange;
			if (caw.Equals(0.0) || ca.Equals(0.0))
			{
				angle = 0.0;
				return;
			}

			// Calculate the length of the lines between the arc of the centre points of the labels and the apex/origin of the arc.

			var h = 0.5 * caw - ScaleBoxWidth * 0.5 * Math.Cos(0.5 * ca * DegsToRads);
			h -= CanvasMargin;

			// For example, width 200 and range 90 give h = 100 - 10 * 0.7071 - 6 ≈ 86.9, so the
			// radius is 86.9 / 0.7071 ≈ 122.9.
			angle = h / Math.Sin(0.5 * ca * DegsToRads);

			DrawScale();
			LayoutNeedle();
		}

		private void DrawScale()
		{
			var caw = ScaleCanvas.ActualWidth;
			var ar = angle;
			if (caw.Equals(0.0) || ar <= 0.0)
			{
				return;
			}

			// Child 0 of ScaleCanvas is kept. Every other child, meaning the label boxes from the
			// last draw, is removed before the labels are rebuilt.
			ScaleCanvas.Children.RemoveRange(1, ScaleCanvas.Children.Count - 1);

			var vals = MeterTableScale.Labels(MeterType);

			foreach (var val in vals)
			{
				var box = new Canvas { Width = ScaleBoxWidth, Height = ScaleBoxHeight };

				var line = new Rectangle { Width = ScaleLineWidth, Height = ScaleLineLength };
				// A binding is used instead of a copied value, so later ScaleBrush or font changes
				// reach existing labels without a redraw.
				line.SetBinding(Shape.FillProperty, new Binding { Source = this, Path = new PropertyPath(ScaleBrushProperty) });
				box.Children.Add(line);
				line.SetValue(Canvas.LeftProperty, 0.5 * (ScaleBoxWidth - ScaleLineWidth));
				line.SetValue(Canvas.TopProperty, ScaleBoxHeight - ScaleLineLength);

				var symbol = UseAbsValueScaleLabels ? Math.Abs(val) : val;
				var text = new TextBlock
						   {
							   Width = ScaleBoxWidth,
							   Height = ScaleTextBlockHeight,
							   FontWeight = FontWeights.Normal,
							   TextAlignment = TextAlignment.Center,
							   Text = symbol.ToString(System.Globalization.CultureInfo.InvariantCulture)
						   };
				text.SetBinding(TextBlock.FontFamilyProperty, new Binding { Source = this, Path = new PropertyPath(FontFamilyProperty) });
				text.SetBinding(TextBlock.FontSizeProperty, new Binding { Source = this, Path = new PropertyPath(FontSizeProperty) });
				text.SetBinding(TextBlock.ForegroundProperty, new Binding { Source = this, Path = new PropertyPath(ScaleBrushProperty) });
				box.Children.Add(text);

				ScaleCanvas.Children.Add(box);
				box.SetValue(Canvas.LeftProperty, 0.5 * (caw - ScaleBoxWidth));
				box.SetValue(Canvas.TopProperty, CanvasMargin);
				// Every box starts centred at the top. It is then rotated about a point the radius
				// length below its own top, so all boxes fan out around one shared pivot at their
				// value's angle.
				box.RenderTransform = new RotateTransform(ConvertToDegrees(val), 0.5 * ScaleBoxWidth, ar);
			}

			UnitsTextBlock.SetValue(Canvas.BottomProperty, 8.0);
			UnitsTextBlock.Width = caw;
		}

		private const double NeedleWidth = 3.0;
		private const double NeedleScaleLineOverlap = 0.5;

		private void LayoutNeedle()
		{
			var ar = angle;
			if (NeedleCanvas.ActualWidth.Equals(0.0) || ar <= 0.0)
			{
				return;
			}

			// The needle length is shortened so its tip ends halfway up the tick marks. A radius
			// of 122.9 gives 122.9 - 32 + 9 = 99.9.
			var lineLength = ar - ScaleBoxHeight + 0.5 * ScaleLineLength;

			if (lineLength > 0.0)
			{
				// The needle's bottom lands at CanvasMargin plus the radius, which is the same
				// vertical offset the label rotations pivot around. The rotation centre is set to
				// that bottom middle point.
				Needle.SetValue(Canvas.TopProperty, CanvasMargin + ar - lineLength);
				Needle.SetValue(Canvas.LeftProperty, 0.5 * (NeedleCanvas.ActualWidth - NeedleWidth));
				Needle.Width = NeedleWidth;
				Needle.Height = lineLength;

				NeedleRotateTransform.CenterX = 0.5 * NeedleWidth;
				NeedleRotateTransform.CenterY = lineLength;
			}

			// The clip keeps a long rotated needle from drawing outside its canvas. When the
			// computed length is not positive, the needle keeps its previous geometry and only the
			// clip is renewed.
			NeedleCanvas.Clip = new RectangleGeometry(new Rect(0, 0, NeedleCanvas.ActualWidth, NeedleCanvas.ActualHeight));
		}

		private void ResetNeedle()
		{
			// This jumps straight to the resting angle, with no ballistics.
			NeedleRotateTransform.Angle = ConvertToDegrees(RestingValue);
			ResetLed();
		}

		/// <summary>
		/// Clearing the hold end lets the next tick start fading. The gradient stops are rebuilt
		/// only when the hue actually differs from the default.
		/// </summary>
		private void ResetLed()
		{
			ledHoldEndTicks = 0L;
			if (!hue.Equals(DefaultLedColourHue))
			{
				hue = DefaultLedColourHue;
				SetLed(hue);
			}
		}

		private const double CaseOuterWidth = 4.0;
		private const double CaseInnerWidth = 2.0;

		/// <summary>
		/// The bevel is built from four strips, left, top, right and bottom, each running between a
		/// canvas corner and a point 4 px in. The disabled rectangle is then inset 4 px on every
		/// side.
		/// </summary>
		private void LayoutCase()
		{
			var cw = CaseCanvas.ActualWidth;
			var ch = CaseCanvas.ActualHeight;

			OuterPathFigure.StartPoint = new Point(0.0, 0.0);
			OuterLine1.Point = new Point(CaseOuterWidth, CaseOuterWidth);
			OuterLine2.Point = new Point(CaseOuterWidth, ch - CaseOuterWidth);
			OuterLine3.Point = new Point(0.0, ch);
			InnerPathFigure1.StartPoint = new Point(cw, 0.0);
			InnerLine1.Point = new Point(cw - CaseOuterWidth, CaseOuterWidth);
			InnerLine2.Point = new Point(CaseOuterWidth, CaseOuterWidth);
			InnerLine3.Point = new Point(0.0, 0.0);
			InnerPathFigure2.StartPoint = new Point(cw, ch);
			InnerLine4.Point = new Point(cw - CaseOuterWidth, ch - CaseOuterWidth);
			InnerLine5.Point = new Point(cw - CaseOuterWidth, CaseOuterWidth);
			InnerLine6.Point = new Point(cw, 0.0);
			CaseDisabledPathFigure.StartPoint = new Point(0.0, ch);
			CaseDisabledLine1.Point = new Point(CaseOuterWidth, ch - CaseOuterWidth);
			CaseDisabledLine2.Point = new Point(cw - CaseOuterWidth, ch - CaseOuterWidth);
			CaseDisabledLine3.Point = new Point(cw, ch);
			CaseDisabledRectangle.StrokeThickness = CaseInnerWidth;
			CaseDisabledRectangle.Margin = new Thickness(CaseOuterWidth);
			CaseDisabledRectangle.Width = cw - CaseDisabledRectangle.Margin.Left - CaseDisabledRectangle.Margin.Right;
			CaseDisabledRectangle.Height = ch - CaseDisabledRectangle.Margin.Top - CaseDisabledRectangle.Margin.Bottom;
		}

		private void LayoutDisabledGlass()
		{
			var dgcw = DisabledGlassCanvas.ActualWidth;
			var dgch = DisabledGlassCanvas.ActualHeight;

			DisabledGlassPathFigure.StartPoint = new Point(CaseOuterWidth, dgch - CaseOuterWidth);
			DisabledGlassLine1.Point = new Point(CaseOuterWidth, CaseOuterWidth);
			DisabledGlassLine2.Point = new Point(dgcw - CaseOuterWidth, CaseOuterWidth);
			// The sheen runs from the inner bottom-left corner across the top edge, and its right
			// edge drops 12% of the inner height. A height of 100 puts it at 4 + 0.12 * 92 =
			// 15.04.
			DisabledGlassLine3.Point = new Point(dgcw - CaseOuterWidth, CaseOuterWidth + 0.12 * (dgch - 2.0 * CaseOuterWidth));
		}

		/// <summary>
		/// This performs an HSV to RGB conversion with hue in degrees and saturation and value from
		/// 0 to 1. Each 60 degree sector picks which channel takes chroma and which takes the
		/// secondary x. Any hue above 360 falls through to black plus the offset. For example, hue
		/// 120, s 0.5 and v 0.9 give c = 2, chroma 114.75 and x = 0, which becomes RGB(115, 230,
		/// 115).
		/// </summary>
		private static Color HsvToColour(double alpha, double ledHue, double saturation, double value)
		{
			var first = Convert.ToByte(alpha * 255d);

			var c = ledHue / 60.0;
			var v = value * 255.0;
			var chroma = saturation * v;
			var x = chroma * (1.0 - Math.Abs(c % 2.0 - 1.0));

			var temp = v - chroma;

			double tempR;
			double tempG;
			double tempB;

			if (c <= 1.0)
			{
				tempR = chroma;
				tempG = x;
				tempB = 0.0;
			}
			else if (c <= 2.0)
			{
				tempR = x;
				tempG = chroma;
				tempB = 0.0;
			}
			else if (c <= 3.0)
			{
				tempR = 0.0;
				tempG = chroma;
				tempB = x;
			}
			else if (c <= 4.0)
			{
				tempR = 0.0;
				tempG = x;
				tempB = chroma;
			}
			else if (c <= 5.0)
			{
				tempR = x;
				tempG = 0.0;
				tempB = chroma;
			}
			else if (c <= 6.0)
			{
				tempR = chroma;
				tempG = 0.0;
				tempB = x;
			}
			else
			{
				tempR = 0.0;
				tempG = 0.0;
				tempB = 0.0;
			}

			return Color.FromArgb(first, Convert.ToByte(tempR + temp), Convert.ToByte(tempG + temp), Convert.ToByte(tempB + temp));
		}

		/// <summary>
		/// Each pair sets saturation and value for one LED gradient stop, so one hue can tint the
		/// whole LED.
		/// </summary>
		private const double LightSaturation = 0.5;
		private const double LightValue = 0.9;

		private const double HighlightSaturation = 0.75;
		private const double HighlightValue = 0.05;

		private const double ShadowSaturation = 1.0;
		private const double ShadowValue = 0.13;

		private const double CenterSaturation = 0.57;
		private const double CenterValue = 0.64;

		private const double OuterShadowSaturation = 1.0;
		private const double OuterShadowValue = 0.15;

		private void UpdateLedColour()
		{
			SetLed(hue);
		}

		private long ledPeakHoldTicks;
		private long ledHoldEndTicks;

		/// <summary>
		/// The default arguments let this method be called directly as well as from the timer.
		/// </summary>
		private void RefreshTimerCallback(object sender = null, EventArgs e = null)
		{
			if (!IsVisible)
			{
				return;
			}

			// MeterIn comes from MeterView. While it is false, the needle is parked at rest on
			// every tick and no metering is done.
			if (!MeterIn)
			{
				ResetNeedle();
				return;
			}

			metaring.Refresh();

			// Update display.

			var newDegs = ConvertToDegrees(metaring.Value);
			// Rising readings and instant release jump straight to the new angle. Falling readings
			// move a timeConstant fraction of the way each tick.
			if (timeConstant.Equals(1.0) || (needleIsInverted && newDegs <= NeedleRotateTransform.Angle) || (!needleIsInverted && newDegs >= NeedleRotateTransform.Angle))
			{
				NeedleRotateTransform.Angle = newDegs;
			}
			else
			{
				NeedleRotateTransform.Angle += (newDegs - NeedleRotateTransform.Angle) * timeConstant;
			}

			if (LedPeakHoldSeconds <= 0.0)
			{
				return;
			}

			var newLedHue = hue;
			var now = Stopwatch.GetTimestamp();
			// Since && binds tighter than ||, this reads as a crossing on either scale direction.
			// Each tick at or over the threshold shows the peak hue and restarts the hold.
			if (ledIsInverted && metaring.Value <= LedPeakThreshold || !ledIsInverted && metaring.Value >= LedPeakThreshold)
			{
				ledHoldEndTicks = now + ledPeakHoldTicks;
				newLedHue = LedPeakThresholdColourHue;
			}
			else if (now >= ledHoldEndTicks)
			{
				// Once the hold expires, the hue steps toward the default and is clamped so it
				// never overshoots. With peak 0, default 120 and a step of +3.84, it climbs back
				// to 120 and stays there.
				newLedHue += ledHueReleaseStep;
				if (ledHueReleaseStep < 0.0)
				{
					if (newLedHue < DefaultLedColourHue)
					{
						newLedHue = DefaultLedColourHue;
					}
				}
				else
				{
					if (newLedHue > DefaultLedColourHue)
					{
						newLedHue = DefaultLedColourHue;
					}
				}
			}

			// The gradient stops are rebuilt only when the hue changes.
			if (!hue.Equals(newLedHue))
			{
				hue = newLedHue;
				SetLed(hue);
			}
		}

		/// <summary>
		/// All five gradient stops are derived from one hue. The two shadow stops use zero alpha,
		/// so they carry the hue but are fully transparent.
		/// </summary>
		private void SetLed(double h)
		{
			LightGradientStop.Color = HsvToColour(1.0, h, LightSaturation, LightValue);
			HighlightGradientStop.Color = HsvToColour(1.0, h, HighlightSaturation, HighlightValue);
			ShadowGradientStop.Color = HsvToColour(0.0, h, ShadowSaturation, ShadowValue);
			CenterGradientStop.Color = HsvToColour(1.0, h, CenterSaturation, CenterValue);
			OuterShadowGradientStop.Color = HsvToColour(0.0, h, OuterShadowSaturation, OuterShadowValue);
		}

		#endregion
	}
}
