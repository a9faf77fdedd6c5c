/*
 * Draws a grid of vertical and horizontal lines with value labels for a graph. Each GraphGridValue
 * is placed between the first and last entries of its axis, on a linear or base-10 logarithmic
 * scale. UpdateGridPen builds and freezes the pen whenever GridBrush or GridDashes changes, while
 * every other property change just invalidates the visual. OnRender draws the X axis first, then
 * the Y axis. Each axis is drawn as a pixel-snapped set of lines followed by labels placed just
 * outside the control's bounds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

// ReSharper disable once CheckNamespace
namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    ///     Grid for graphs
    /// </summary>
    public class GraphGrid : FrameworkElement
    {
        /// <summary>
        /// Only created by UpdateGridPen, which the constructor calls and GridBrush or GridDashes
        /// changes call again.
        /// </summary>
        private Pen _gridPen;

        #region Construction and Destruction

        /// <summary>
        ///     Construction
        /// </summary>
        public GraphGrid()
        {
            // Builds the pen from the default GridBrush and GridDashes, because their change
            // callbacks run only when a value changes. This way OnRender has a pen even if neither
            // property is ever set.
            UpdateGridPen();
        }

        #endregion //Construction and Destruction

        #region DependencyProperties

        /// <summary>
        ///     Scale of X Axis
        /// </summary>
        public static readonly DependencyProperty XAxisScaleProperty =
            DependencyProperty.Register("XAxisScale", typeof (GraphGridAxisScale), typeof (GraphGrid),
                                        new PropertyMetadata(GraphGridAxisScale.Log,
                                                             (d, e) => ((GraphGrid) d).InvalidateVisual()));

        /// <summary>
        ///     Scale of Y Axis
        /// </summary>
        public static readonly DependencyProperty YAxisScaleProperty =
            DependencyProperty.Register("YAxisScale", typeof (GraphGridAxisScale), typeof (GraphGrid),
                                        new PropertyMetadata(GraphGridAxisScale.Linear,
                                                             (d, e) => ((GraphGrid) d).InvalidateVisual()));

        /// <summary>
        ///     Font family of value labels
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty =
            DependencyProperty.Register("FontFamily", typeof (FontFamily), typeof (GraphGrid),
                                        new PropertyMetadata(new FontFamily("Arial"),
                                                             (d, e) => ((GraphGrid) d).InvalidateVisual()));

        /// <summary>
        ///     Font size for Value labels
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof (double), typeof (GraphGrid),
                                        new PropertyMetadata(8.0,
                                                             (d, e) => ((GraphGrid) d).InvalidateVisual()));

        /// <summary>
        ///     Brush to use for text
        /// </summary>
        public static readonly DependencyProperty TextBrushProperty =
            DependencyProperty.Register("TextBrush", typeof (Brush), typeof (GraphGrid),
                                        new PropertyMetadata(Brushes.White,
                                                             (d, e) => ((GraphGrid) d).InvalidateVisual()));

        /// <summary>
        ///     Brush to use for grid
        /// </summary>
        public static readonly DependencyProperty GridBrushProperty =
            DependencyProperty.Register("GridBrush", typeof (Brush), typeof (GraphGrid),
                                        new PropertyMetadata(Brushes.White,
                                                             (d, e) => ((GraphGrid) d).UpdateGridPen()));

        /// <summary>
        ///     Style for Grid Dashes
        /// </summary>
        public static readonly DependencyProperty GridDashesProperty =
            DependencyProperty.Register("GridDashes", typeof (DoubleCollection), typeof (GraphGrid),
                                        new PropertyMetadata(null,
                                                             (d, e) => ((GraphGrid) d).UpdateGridPen()));

        /// <summary>
        ///     Values for X Axis
        /// </summary>
        public static readonly DependencyProperty XValuesProperty =
            DependencyProperty.Register("XValues", typeof (GraphGridValue[]), typeof (GraphGrid),
                                        new PropertyMetadata(null,
                                                             (d, e) => ((GraphGrid) d).InvalidateVisual()));

        /// <summary>
        ///     Values for Y Axis
        /// </summary>
        public static readonly DependencyProperty YValuesProperty =
            DependencyProperty.Register("YValues", typeof (GraphGridValue[]), typeof (GraphGrid),
                                        new PropertyMetadata(null,
                                                             (d, e) => ((GraphGrid) d).InvalidateVisual()));

        /// <summary>
        ///     Format for Y Axis Values
        /// </summary>
        public static readonly DependencyProperty YValueTextFormatProperty =
            DependencyProperty.Register("YValueTextFormat", typeof (string), typeof (GraphGrid),
                                        new PropertyMetadata("0",
                                                             (d, e) => ((GraphGrid) d).InvalidateVisual()));

        #endregion //DependencyProperties

        #region Properties

        /// <summary>
        ///     Scale of X Axis
        /// </summary>
        public GraphGridAxisScale XAxisScale
        {
            get { return (GraphGridAxisScale) GetValue(XAxisScaleProperty); }
            set { SetValue(XAxisScaleProperty, value); }
        }

        /// <summary>
        ///     Scale of Y Axis
        /// </summary>
        public GraphGridAxisScale YAxisScale
        {
            get { return (GraphGridAxisScale) GetValue(YAxisScaleProperty); }
            set { SetValue(YAxisScaleProperty, value); }
        }

        /// <summary>
        ///     Font family of value labels
        /// </summary>
        public FontFamily FontFamily
        {
            get { return (FontFamily) GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        ///     Font size for Value labels
        /// </summary>
        public double FontSize
        {
            get { return (double) GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        ///     Brush to use for text
        /// </summary>
        public Brush TextBrush
        {
            get { return (Brush) GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        /// <summary>
        ///     Brush to use for grid
        /// </summary>
        public Brush GridBrush
        {
            get { return (Brush) GetValue(GridBrushProperty); }
            set { SetValue(GridBrushProperty, value); }
        }

        /// <summary>
        ///     Style for Grid Dashes
        /// </summary>
        public DoubleCollection GridDashes
        {
            get { return (DoubleCollection) GetValue(GridDashesProperty); }
            set { SetValue(GridDashesProperty, value); }
        }

        /// <summary>
        ///     Values for X Axis
        /// </summary>
        public GraphGridValue[] XValues
        {
            get { return (GraphGridValue[]) GetValue(XValuesProperty); }
            set { SetValue(XValuesProperty, value); }
        }

        /// <summary>
        ///     Values for Y Axis
        /// </summary>
        public GraphGridValue[] YValues
        {
            get { return (GraphGridValue[]) GetValue(YValuesProperty); }
            set { SetValue(YValuesProperty, value); }
        }

        /// <summary>
        ///     Format for Y Axis Values
        /// </summary>
        public string YValueTextFormat
        {
            get { return (string) GetValue(YValueTextFormatProperty); }
            set { SetValue(YValueTextFormatProperty, value); }
        }

        #endregion //Properties

        /// <summary>
        ///     Setup visuals
        /// </summary>
        private void UpdateGridPen()
        {
            // The thickness is fixed at 1, which OnRender halves to get the 0.5 px guideline
            // offset.
            _gridPen = new Pen(GridBrush, 1);
            if (GridDashes!=null)
            {
                _gridPen.DashStyle = new DashStyle {Dashes = GridDashes};
            }
            // A frozen pen cannot be modified, so a change of brush or dashes builds a new pen
            // rather than editing this one.
            _gridPen.Freeze();
            InvalidateVisual();
        }

        /// <summary>
        ///     Apply the axis scale to a value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="axisScale"></param>
        /// <returns></returns>
        private double ApplyAxisScale(double value, GraphGridAxisScale axisScale)
        {
            // Only Log changes the value; any other scale returns it unchanged. Log10 of 20 is
            // about 1.301 and of 20000 about 4.301. Zero gives negative infinity and negative
            // values give NaN, so a log axis needs positive values.
            switch (axisScale)
            {
                case GraphGridAxisScale.Log:
                    value = Math.Log10(value);
                    break;
            }
            return value;
        }

        /// <summary>
        ///     Render the grid lines and labels
        /// </summary>
        /// <param name="drawingContext">the drawing context</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (_gridPen == null)
            {
                return;
            }

            //Get typeface from provided FontFamily
            Typeface typeface = FontFamily?.GetTypefaces().FirstOrDefault();

            // One FormattedText variable is reused for every label on both axes.
            FormattedText text;

            //Adjust guidelines location to fade into surface
            double guidelinesOffset = _gridPen.Thickness / 2;

            //Render X axis
            GraphGridValue[] xValues = XValues;
            // A null or empty XValues skips only the X axis; the Y axis is still drawn below.
            if (xValues != null && xValues.Length > 0)
            {
                // The first and last entries fix the left and right edges whether or not they show
                // a line. Entries between them are placed relative to these two, in the given
                // order, without sorting.
                double firstValue = ApplyAxisScale(xValues[0].Value, XAxisScale);
                double lastValue = ApplyAxisScale(xValues[xValues.Length - 1].Value, XAxisScale);

                // This is pixels per scaled unit. For a log axis from 20 to 20000 on a 300 px
                // width, 4.301 - 1.301 gives 3 decades, so 100 px each. The value 1000 then lands
                // at (3 - 1.301) * 100, about 170 px. Equal first and last values make this factor
                // infinite.
                double adjustmentCount = ActualWidth/(lastValue - firstValue);
                List<double> xPoints = new List<double>(xValues.Length);

                GuidelineSet gl = new GuidelineSet();
                // Horizontal guidelines at the top and bottom edges snap the ends of every
                // vertical line. The half-thickness offset puts a 1 px line on a whole device
                // pixel instead of spreading it across two.
                gl.GuidelinesY.Add(0 + guidelinesOffset);
                gl.GuidelinesY.Add(ActualHeight + guidelinesOffset);

                // Positions are worked out in a first pass and kept in xPoints. This way the
                // guideline set holds every line's guideline before it is pushed.
                foreach (
                    GraphGridValue value in
                        xValues.Where(value => value.ShowLine))
                {
                    double x = (ApplyAxisScale(value.Value, XAxisScale) - firstValue)*adjustmentCount;
                    double lastX = x;

                    gl.GuidelinesX.Add(x + guidelinesOffset);

                    xPoints.Add(lastX);
                }

                drawingContext.PushGuidelineSet(gl);

                foreach (double lastX in xPoints)
                {
                    drawingContext.DrawLine(_gridPen, new Point(lastX, 0), new Point(lastX, ActualHeight));
                }

                // Popping here keeps the labels drawn below from being snapped to the grid
                // guidelines.
                drawingContext.Pop();

                // Labels need a typeface. If FontFamily yields none, the lines stay drawn but no
                // labels are drawn.
                if (typeface != null)
                {
                    //Render text for X Axis
                    double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
                    foreach (
                        GraphGridValue value in
                            xValues.Where(value => value.ShowLabel))
                    {
                        double x = (ApplyAxisScale(value.Value, XAxisScale) - firstValue)*adjustmentCount;

                        // Values under 1000 print as whole numbers. Larger ones are divided by
                        // 1000 and get a literal k, so 2000 shows as 2k and 15000 as 15k.
                        if (value.Value < 1000)
                        {
                            text = new FormattedText(value.Value.ToString("0"), CultureInfo.InvariantCulture,
                                                     FlowDirection.LeftToRight, typeface, FontSize, TextBrush,
                                                     pixelsPerDip);
                        }
                        else
                        {
                            // ReSharper disable once PossibleLossOfFraction
                            text = new FormattedText((value.Value/1000).ToString("0k"), CultureInfo.InvariantCulture,
                                                     FlowDirection.LeftToRight, typeface, FontSize, TextBrush,
                                                     pixelsPerDip);
                        }
                        // Centre alignment makes x the middle of the label, so it sits under its
                        // line. The y of ActualHeight + 2 puts its top 2 px below the bottom edge.
                        text.TextAlignment = TextAlignment.Center;
                        // ReSharper disable once PossibleLossOfFraction
                        drawingContext.DrawText(text, new Point(x, ActualHeight + 2));
                    }
                }
            }

            //Render Y axis
            GraphGridValue[] yValues = YValues;
            // Without Y values rendering ends here, after the X axis has been drawn.
            if (yValues == null || yValues.Length <= 0)
            {
                return;
            }

            {
                // The first entry maps to the top edge and the last to the bottom, since screen y
                // grows downward.
                double firstValue = ApplyAxisScale(yValues[0].Value, YAxisScale);
                double lastValue = ApplyAxisScale(yValues[yValues.Length - 1].Value, YAxisScale);

                // The factor is negative when values fall from first to last. Linear values 10, 0
                // and -10 on 200 px give 200 / -20 = -10, so 10 sits at y 0, 0 at y 100 and -10 at
                // y 200.
                double adjustmentCount = ActualHeight/(lastValue - firstValue);
                List<double> yPoints = new List<double>(yValues.Length);

                // Mirrors the X axis: vertical guidelines at the left and right edges snap the
                // ends of each horizontal line.
                GuidelineSet gl = new GuidelineSet();
                gl.GuidelinesX.Add(0 + guidelinesOffset);
                gl.GuidelinesX.Add(ActualWidth + guidelinesOffset);

                foreach (
                    GraphGridValue value in
                        yValues.Where(value => value.ShowLine))
                {
                    // Uses the same mapping as the X axis, starting at 0 for the first entry and
                    // moving adjustmentCount pixels per scaled unit.
                    double y = (ApplyAxisScale(value.Value, YAxisScale) - firstValue)*adjustmentCount;
                    double lastY = y;

                    gl.GuidelinesY.Add(y + guidelinesOffset);

                    yPoints.Add(lastY);
                }

                drawingContext.PushGuidelineSet(gl);

                foreach (double lastY in yPoints)
                {
                    drawingContext.DrawLine(_gridPen, new Point(0, lastY), new Point(ActualWidth, lastY));
                }

                drawingContext.Pop();

                if (typeface != null)
                {
                    //Render text for Y Axis
                    double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
                    foreach (
                        GraphGridValue value in
                            yValues.Where(value => value.ShowLabel))
                    {
                        // Subtracting half the font size lifts the label so it sits roughly
                        // centred on its grid line.
                        double y = (ApplyAxisScale(value.Value, YAxisScale) - firstValue)*adjustmentCount -
                                   FontSize/2;

                        // Invariant culture keeps the number format independent of the user's
                        // locale. Right alignment makes the drawing x the end of the text.
                        text = new FormattedText(value.Value.ToString(YValueTextFormat), CultureInfo.InvariantCulture,
                                                 FlowDirection.LeftToRight, typeface, FontSize, TextBrush,
                                                 pixelsPerDip)
                               {
                                   TextAlignment = TextAlignment.Right
                               };
                        // One copy ends 2 px left of the grid and the other ends 15 px past its
                        // right edge, so each label appears on both sides.
                        drawingContext.DrawText(text, new Point(-2, y));
                        drawingContext.DrawText(text, new Point(ActualWidth + 15, y));
                    }
                }
            }
        }
    }
}
