/*
 * Draws a function curve by turning the normalised values from a FuncGenPlusGraphCalc into a
 * Polyline, which becomes the control's content. Values are fetched again when GraphCalc is
 * replaced or raises GraphChanged. The points are rebuilt in DoUpdateLine from the current
 * ActualWidth and ActualHeight. When the values do not repeat, extra corner points close the shape
 * so GraphFillBrush fills the area under the curve.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using PRIRORA.DisplayUtils;
using PRIRORA.UtilsLib.Ranges;

// ReSharper disable once CheckNamespace
namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    ///     Draws a plot
    /// </summary>
    public class FuncGenPlusPlot : Plot
    {
        /// <summary>
        ///     Normalised values of the graph
        /// </summary>
        private double[] _plotValues;

        /// <summary>
        /// Set by GetPlotValues together with _plotValues. When true, BuildPoints leaves the
        /// polyline open at both ends instead of adding the four closing corner points.
        /// </summary>
        private bool _repeats;
        private readonly Polyline _polyline;
        /// <summary>
        /// A single PointCollection is kept for the life of the control. BuildPoints clears and
        /// refills it, and DoUpdateLine hands this same instance to the polyline each time.
        /// </summary>
        private readonly PointCollection _points = new PointCollection();

        /// <summary>
        ///     Constructor (ini)
        /// </summary>
        public FuncGenPlusPlot()
        {
            // The stroke settings are copied from the base Plot properties here. Later changes
            // reach the polyline only through the OnStrokeThicknessChanged and OnPlotStrokeChanged
            // overrides below.
            _polyline = new Polyline
                        {
                            Fill = Brushes.Transparent,
                            StrokeThickness = StrokeThickness,
                            Stroke = PlotStroke,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            StrokeLineJoin = PenLineJoin.Round
                        };
            Content = _polyline;
        }

        #region Dependency Properties

        /// <summary>
        ///     Graph Function
        /// </summary>
        public static readonly DependencyProperty GraphCalcProperty =
            DependencyProperty.Register("GraphCalc", typeof (FuncGenPlusGraphCalc), typeof (FuncGenPlusPlot),
                                        new FrameworkPropertyMetadata(
                                            (d, e) => ((FuncGenPlusPlot) d).OnGraphCalcChanged(e)));

        /// <summary>
        ///     Lower Fill Brush used to draw under the plot
        /// </summary>
        public static readonly DependencyProperty GraphFillBrushProperty =
            DependencyProperty.Register("GraphFillBrush", typeof (Brush), typeof (FuncGenPlusPlot),
                                        new PropertyMetadata(Brushes.Transparent,
                                                             (d, e) => ((FuncGenPlusPlot) d).OnGraphFillBrushChanged()));

        #endregion //Dependency Properties

        #region Properties

        /// <summary>
        ///     Method used to generate graph
        /// </summary>
        public FuncGenPlusGraphCalc GraphCalc
        {
            get { return (FuncGenPlusGraphCalc) GetValue(GraphCalcProperty); }
            set { SetValue(GraphCalcProperty, value); }
        }

        /// <summary>
        ///     Brush used to fill in the low part under a graph
        /// </summary>
        public Brush GraphFillBrush
        {
            get { return (Brush) GetValue(GraphFillBrushProperty); }
            set { SetValue(GraphFillBrushProperty, value); }
        }

        #endregion //Properties

        #region Events

        /// <summary>
        ///     Listen for graph changes
        /// </summary>
        /// <param name="e"></param>
        private void OnGraphCalcChanged(DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old calculator first means a replaced GraphCalc no longer
            // triggers refreshes on this plot.
            var oldGraphCalc = e.OldValue as FuncGenPlusGraphCalc;
            if (oldGraphCalc != null)
            {
                oldGraphCalc.GraphChanged -= GraphCalc_GraphChanged;
            }
            if (GraphCalc != null)
            {
                GraphCalc.GraphChanged += GraphCalc_GraphChanged;
            }
            RefreshPlotValues();
        }

        private void GraphCalc_GraphChanged(object obj, EventArgs e)
        {
            RefreshPlotValues();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Every point position depends on ActualWidth and ActualHeight, so a size change needs
            // the line rebuilt.
            UpdateLine(this, EventArgs.Empty);
        }

        protected override void OnStrokeThicknessChanged()
        {
            base.OnStrokeThicknessChanged();
            _polyline.StrokeThickness = StrokeThickness;
            UpdateLine(this, EventArgs.Empty);
        }

        protected override void OnPlotStrokeChanged()
        {
            base.OnPlotStrokeChanged();
            _polyline.Stroke = PlotStroke;
            UpdateLine(this, EventArgs.Empty);
        }

        #endregion //Events

        /// <summary>
        ///     Use the supplied fill brush under the plot.
        /// </summary>
        private void OnGraphFillBrushChanged()
        {
            _polyline.Fill = GraphFillBrush;
            UpdateLine(this, EventArgs.Empty);
        }

        private void RefreshPlotValues()
        {
            // With no GraphCalc nothing is fetched, so the previous values and _repeats are kept
            // and no redraw is requested here.
            if (GraphCalc != null)
            {
                _plotValues = GraphCalc.GetPlotValues(out _repeats);
                UpdateLine(this, EventArgs.Empty);
            }
        }

        protected override bool DoUpdateLine()
        {
            BuildPoints();
            _polyline.Points = _points;
            return true;
        }

        private double GetYPosition(int index)
        {
            // Maps a normalised value onto the height, leaving a 1 px margin at top and bottom.
            // With ActualHeight 102, value 0 gives 101, value 1 gives 1 and 0.5 gives 51. The
            // bounds passed to RangeLimit match the off-screen corner points used in BuildPoints.
            return RangeLimitHelper.RangeLimit(((ActualHeight - 2)*(1 - _plotValues[index])) + 1, -4,
                                      ActualHeight + 4);
        }

        private void BuildPoints()
        {
            _points.Clear();

            // At least two values are needed. This also keeps the divisor Length - 1 below from
            // being zero.
            if ((_plotValues == null) || (_plotValues.Length < 2))
            {
                return;
            }

            // Without repetition the curve is closed into a shape. It starts 4 px left of the
            // control and below its bottom edge, then rises to the first value. After the last
            // value it runs 4 px past the right edge and back down, so the polyline's Fill covers
            // the area under the curve.
            if (!_repeats)
            {
                _points.Add(new Point(-4, ActualHeight + 4));
                _points.Add(new Point(-4, GetYPosition(0)));
            }

            // Spreads the values evenly, with the first at x = 0 and the last at ActualWidth. For
            // example, 5 values across 200 px sit 50 px apart, at 0, 50, 100, 150 and 200.
            double width = ActualWidth/(_plotValues.Length - 1);
            for (int index = 0; index < _plotValues.Length; index++)
            {
                _points.Add(new Point(index*width, GetYPosition(index)));
            }

            if (!_repeats)
            {
                _points.Add(new Point(ActualWidth + 4, GetYPosition(_plotValues.Length - 1)));
                _points.Add(new Point(ActualWidth + 4, ActualHeight + 4));
            }
        }
    }
}
