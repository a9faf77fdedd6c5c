/*
 * Draws a plot's grid background in OnRender: dim gridlines split the area into LineCount cells
 * inset by half of PlotThumbSize, with optional bold centre cross, concentric squares, concentric
 * ellipses, diagonals and numeric scale labels. Both pens come from GraphBrush in
 * OnGraphBrushChanged, the dim one at half opacity, so drawing relies on that brush having been
 * set. The straight grid lines are drawn under a GuidelineSet so they snap to pixel positions;
 * ellipses, diagonals and text are drawn after it is popped. IsFullSize stretches the outer ends
 * of the lines to the control's edge instead of stopping at the inset.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
	public class RasterGraph : Graph
	{
		/// <summary>
		/// Also fixes drawingOffset in OnRender at half this thickness, 0.5, which shifts every
		/// guideline.
		/// </summary>
		public const double PenThickness = 1.0;
		public const int DefaultPlotThumbSize = 22;
		public const int DefaultLineCount = 10;
		public const double DefaultScaleRange = 80;

		public static readonly DependencyProperty IsFullSizeProperty = DependencyProperty.Register(nameof(IsFullSize), typeof (bool), typeof (RasterGraph), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty LineCountProperty = DependencyProperty.Register(nameof(LineCount), typeof (int), typeof (RasterGraph), new PropertyMetadata(DefaultLineCount));
		public static readonly DependencyProperty ShowDiagonalInclineProperty = DependencyProperty.Register(nameof(ShowDiagonalIncline), typeof(bool), typeof(RasterGraph), new PropertyMetadata(false));
		public static readonly DependencyProperty ShowDiagonalDeclineProperty = DependencyProperty.Register(nameof(ShowDiagonalDecline), typeof(bool), typeof(RasterGraph), new PropertyMetadata(false));
		public static readonly DependencyProperty ShowCentreHorizontalAndVerticalProperty = DependencyProperty.Register(nameof(ShowCentreHorizontalAndVertical), typeof(bool), typeof(RasterGraph), new PropertyMetadata(false));
		public static readonly DependencyProperty ShowShowConcentricSquaresProperty = DependencyProperty.Register(nameof(ShowConcentricSquares), typeof(bool), typeof(RasterGraph), new PropertyMetadata(false));
		public static readonly DependencyProperty ShowShowConcentricCirclesProperty = DependencyProperty.Register(nameof(ShowConcentricCircles), typeof(bool), typeof(RasterGraph), new PropertyMetadata(false));
		public static readonly DependencyProperty ShowVerticalScaleProperty = DependencyProperty.Register(nameof(ShowVerticalScale), typeof (bool), typeof (RasterGraph), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty HideHorizontalGridlinesProperty = DependencyProperty.Register(nameof(HideHorizontalGridlines), typeof(bool), typeof(RasterGraph), new PropertyMetadata(false));
		public static readonly DependencyProperty HideVerticalGridlinesProperty = DependencyProperty.Register(nameof(HideVerticalGridlines), typeof(bool), typeof(RasterGraph), new PropertyMetadata(false));
		public static readonly DependencyProperty VerticalScaleRangeProperty = DependencyProperty.Register(nameof(VerticalScaleRange), typeof(double), typeof(RasterGraph), new PropertyMetadata(DefaultScaleRange));
		public static readonly DependencyProperty PlotThumbSizeProperty = DependencyProperty.Register(nameof(PlotThumbSize), typeof(int), typeof (RasterGraph), new PropertyMetadata(DefaultPlotThumbSize));
		/// <summary>
		/// Separate from any inherited font properties; these build the typeface and size used for
		/// the scale labels.
		/// </summary>
		public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register(nameof(FontFamily), typeof (FontFamily), typeof (RasterGraph), new PropertyMetadata(new FontFamily("Arial")));
		public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(nameof(FontSize), typeof (double), typeof (RasterGraph), new PropertyMetadata(10.0));
		
		/// <summary>
		/// Stay null until GraphBrush is first set non-null; OnRender then uses a drawingOffset of
		/// 1 instead of half the pen thickness.
		/// </summary>
		private Pen _dimPen;
		private Pen _boldPen;

		public bool IsFullSize {
			get { return (bool)GetValue(IsFullSizeProperty); }
			set { SetValue(IsFullSizeProperty, value); }
		}
		public int LineCount {
			get { return (int)GetValue(LineCountProperty); }
			set { SetValue(LineCountProperty, value); }
		}
		public bool ShowDiagonalIncline {
			get { return (bool)GetValue(ShowDiagonalInclineProperty); }
			set { SetValue(ShowDiagonalInclineProperty, value); }
		}
		public bool ShowDiagonalDecline {
			get { return (bool)GetValue(ShowDiagonalDeclineProperty); }
			set { SetValue(ShowDiagonalDeclineProperty, value); }
		}
		public bool ShowCentreHorizontalAndVertical {
			get { return (bool)GetValue(ShowCentreHorizontalAndVerticalProperty); }
			set { SetValue(ShowCentreHorizontalAndVerticalProperty, value); }
		}
		public bool ShowConcentricSquares {
			get { return (bool)GetValue(ShowShowConcentricSquaresProperty); }
			set { SetValue(ShowShowConcentricSquaresProperty, value); }
		}
		public bool ShowConcentricCircles {
			get { return (bool)GetValue(ShowShowConcentricCirclesProperty); }
			set { SetValue(ShowShowConcentricCirclesProperty, value); }
		}
		public bool ShowVerticalScale {
			get { return (bool)GetValue(ShowVerticalScaleProperty); }
			set { SetValue(ShowVerticalScaleProperty, value); }
		}
		public bool HideHorizontalGridlines {
			get { return (bool)GetValue(HideHorizontalGridlinesProperty); }
			set { SetValue(HideHorizontalGridlinesProperty, value); }
		}
		public bool HideVerticalGridlines {
			get { return (bool)GetValue(HideVerticalGridlinesProperty); }
			set { SetValue(HideVerticalGridlinesProperty, value); }
		}
		public double VerticalScaleRange {
			get { return (double)GetValue(VerticalScaleRangeProperty); }
			set { SetValue(VerticalScaleRangeProperty, value); }
		}
		public int PlotThumbSize {
			get { return (int)GetValue(PlotThumbSizeProperty); }
			set { SetValue(PlotThumbSizeProperty, value); }
		}
		public FontFamily FontFamily {
			get { return (FontFamily)GetValue(FontFamilyProperty); }
			set { SetValue(FontFamilyProperty, value); }
		}
		public double FontSize {
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		protected override void OnGraphBrushChanged()
		{
			// A null brush leaves the previously built pens in place.
			if(GraphBrush == null)
				return;

			// Cloned so that lowering the opacity does not alter the shared GraphBrush, which the
			// bold pen uses directly; both pens are frozen as they are never modified afterwards.
			var dimBrush = GraphBrush.Clone();
			dimBrush.Opacity = 0.5;

			_dimPen = new Pen(dimBrush, PenThickness);
			_boldPen = new Pen(GraphBrush, PenThickness);
			_dimPen.Freeze();
			_boldPen.Freeze();
		}

		/// <remarks>
		/// Some of the in-scope variables here told be paired as <c>x</c> and <c>y</c>, but all apply to the whole.
		/// </remarks>
		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);

			// Spacing:
			var spacingBetweenHorizontalLines = (ActualWidth - PlotThumbSize) / LineCount;
			var spacingBetweenVerticalLines = (ActualHeight - PlotThumbSize) / LineCount;

			var offset = PlotThumbSize/2.0; // Lines on which the content of the plot can touch the boundary of the graph.
			// With the default thumb of 22, offset is 11 and minSize is 11, or 0 when IsFullSize.
			var minSize = IsFullSize ? 0 : offset;
			var drawingOffset = _dimPen == null ? 1 : _dimPen.Thickness / 2;

			// Guidelines:
			//  Lining-up the rasters in this manner solves problems which result from the way in which lines are drawn given thicknesses other than 1.0;
			//  that is, beyond the points recognised during pixel-snapping, which is handled by setting UseLayoutRounding to true.
			var gs = new GuidelineSet();
			// Example: width 222, minSize 11, drawingOffset 0.5 give X guidelines at 11.5 and
			// 210.5.
			gs.GuidelinesX.Add(minSize + drawingOffset); // Start vertical
			gs.GuidelinesX.Add(ActualWidth - 1 - minSize + drawingOffset); // End vertical
			gs.GuidelinesY.Add(minSize + drawingOffset); // Start horizontal
			gs.GuidelinesY.Add(ActualHeight - 1 - minSize + drawingOffset); // End horizontal

			// Interior guidelines sit at offset + i*spacing + drawingOffset, e.g. 31.5, 51.5 …
			// 191.5 for the example above.
			for (double i = 1; i < LineCount; i++) {
				gs.GuidelinesY.Add(offset + (i*spacingBetweenVerticalLines) + drawingOffset); // Horizontal
				gs.GuidelinesX.Add(offset + (i*spacingBetweenHorizontalLines) + drawingOffset); // Vertical
			}

			// Gridlines:
			var left = minSize - drawingOffset;
			var right = ActualWidth - 1 - minSize + drawingOffset;
			var top = minSize - drawingOffset;
			var bottom = ActualHeight - 1 - minSize + drawingOffset;

			dc.PushGuidelineSet(gs);
			// Only the LineCount-1 interior lines are drawn; nothing is drawn on the outer
			// boundary.
			for (double i = 1; i < LineCount; i++)
			{
				if (!HideHorizontalGridlines)
				{
					var horizontalOffset = offset + (i*spacingBetweenVerticalLines);
					var start = new Point(left, horizontalOffset);
					var end = new Point(right, horizontalOffset);
					dc.DrawLine(_dimPen, start, end);
				}

				if (!HideVerticalGridlines)
				{
					var verticalOffset = offset + (i*spacingBetweenHorizontalLines);
					var start = new Point(verticalOffset, top);
					var end = new Point(verticalOffset, bottom);
					dc.DrawLine(_dimPen, start, end);
				}
			}
			if (ShowCentreHorizontalAndVertical)
			{
				// Uses the true middle; when LineCount is even this coincides with the middle
				// gridline, since offset + (LineCount/2)*spacing equals half the size.
				var lineY = ActualHeight/2;
				var startHorizontal = new Point(left, lineY);
				var endHorizontal = new Point(right, lineY);
				dc.DrawLine(_boldPen, startHorizontal, endHorizontal);

				var lineX = ActualWidth/2;
				var startVertical = new Point(lineX, top);
				var endVertical = new Point(lineX, bottom);
				dc.DrawLine(_boldPen, startVertical, endVertical);
			}
			if (ShowConcentricSquares)
			{
				// Integer division: LineCount 10 gives four squares. Each edge lies on a gridline,
				// because ActualWidth - (offset + i*spacing) equals the gridline at index
				// LineCount - i.
				for (var i = 1; i <= ((LineCount - 1) / 2); i++)
				{
					var boldVerticalOffset = offset + (i * spacingBetweenVerticalLines);
					var boldHorizontalOffset = offset + (i * spacingBetweenHorizontalLines);

					var sqaureLeft = boldHorizontalOffset;
					var squareRight = ActualWidth - boldHorizontalOffset;
					var squareTop = boldVerticalOffset;
					var squareBottom = ActualHeight - boldVerticalOffset;

					var tl = new Point(sqaureLeft, squareTop);
					var tr = new Point(squareRight, squareTop);
					var bl = new Point(sqaureLeft, squareBottom);
					var br = new Point(squareRight, squareBottom);

					// The square edges follow the gridline hide flags, so hiding horizontal
					// gridlines also hides the squares' top and bottom edges.
					if (!HideHorizontalGridlines)
					{
						dc.DrawLine(_boldPen, tl, tr);
						dc.DrawLine(_boldPen, bl, br);
					}
					if (!HideVerticalGridlines) {
						dc.DrawLine(_boldPen, tr, br);
						dc.DrawLine(_boldPen, tl, bl);
					}
				}
			}
			// Removes the guideline set, so the shapes below are not snapped.
			dc.Pop();

			#region Draw Circles

			if (ShowConcentricCircles)
			{
				var centre = new Point(ActualWidth/2, ActualHeight/2);
				// LineCount 10 gives five ellipses; the outermost has radius 5*20 = 100 about a
				// centre at 111, reaching the inset. Separate x and y spacings make ellipses on a
				// non-square control.
				for (var i = 1; i <= LineCount/2; i++)
				{
					var radiusX = i*spacingBetweenHorizontalLines;
					var radiusY = i*spacingBetweenVerticalLines;
					dc.DrawEllipse(null, _boldPen, centre, radiusX, radiusY);
				}
			}

			#endregion

			#region Draw Diagonal Lines

			if (ShowDiagonalIncline || ShowDiagonalDecline) {
				// Diagonals run corner to corner of the inset area without the half-pen
				// drawingOffset adjustment.
				var diagonalLeft = minSize;
				var diagonalRight = ActualWidth - minSize;
				var diagonalTop = minSize;
				var diagonalBottom = ActualHeight - minSize;

				if (ShowDiagonalIncline) {
					var p0 = new Point(diagonalLeft, diagonalBottom);
					var p1 = new Point(diagonalRight, diagonalTop);

					dc.DrawLine(_boldPen, p0, p1);
				}
				if (ShowDiagonalDecline) {
					var p0 = new Point(diagonalLeft, diagonalTop);
					var p1 = new Point(diagonalRight, diagonalBottom);

					dc.DrawLine(_boldPen, p0, p1);
				}
			}

			#endregion

			// The first typeface of the family is used; a null family or one with no typefaces
			// skips the scale.
			var typeface = FontFamily != null ? FontFamily.GetTypefaces().FirstOrDefault() : null;
			if (ShowVerticalScale && typeface != null)
			{
				var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
				// With the defaults, range 80 over 10 lines gives a step of 8 and labels 0, 8 …
				// 80.
				var step = VerticalScaleRange/LineCount;
				// The left column gets LineCount+1 labels, starting with 0 at the top; the bottom
				// row gets LineCount labels, starting with 0 at the right and increasing
				// leftwards.
				for(double i = 0; i <= LineCount; i++)
				{
					var currentValue = i*step;

					// Invariant culture keeps the decimal separator fixed regardless of locale;
					// PixelsPerDip scales the text for the monitor's DPI.
					var horizontalScaleValue = new FormattedText(currentValue.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, FontSize, Brushes.White, pixelsPerDip);
					horizontalScaleValue.TextAlignment = TextAlignment.Right;
					// Right alignment places the text's right end at x = offset, with its top half
					// a text height below the i-th multiple of the spacing.
					dc.DrawText(horizontalScaleValue, new Point(offset, i*spacingBetweenVerticalLines + horizontalScaleValue.Height/2));

					if (i < LineCount) {
						// The same FormattedText is reused, now centred on xOffset with its top at
						// the inset bottom edge.
						horizontalScaleValue.TextAlignment = TextAlignment.Center; // Centred on the bottom.
						var xOffset = ActualWidth - (offset + i*spacingBetweenHorizontalLines);
						var yOffset = ActualHeight - offset;
						dc.DrawText(horizontalScaleValue, new Point(xOffset, yOffset));
					}
				}
			}
		}
	}
}
