/*
 * Draws the curve of a DynTimeGraphCalc as a filled WPF polyline scaled to the control. Setting
 * GraphCalc subscribes to its GraphChanged event and asks it for one sample per pixel of width,
 * with a minimum of four; a resize asks again. Each GraphChanged pulls the value array into
 * plotPoints and calls the base class's UpdateLine, and DoUpdateLine is the override that rebuilds
 * the point list. A value of 1 maps to the top of the control and 0 to the bottom. The GetPointAt
 * overloads give screen positions for a sample index or for the attack and release markers.
 */
using System;                               // For ArgumentOutOfRangeException
using System.Windows;                       // For Point, SizeChangedInfo, DependencyPropertyChangedEventArgs
using System.Windows.Data;                  // For BindingBase, Binding
using System.Windows.Media;                 // For PointCollection, PenLineCap, PenLineJoin
using System.Windows.Shapes;                // For Polyline
using PRIRORA.DisplayUtils;                     // For DynTimeGraphCalc, DynTimePlotType

namespace PRIRORA.WpfCustomControls {
    public class DynTimePlot : Plot {

        /// <summary>
        /// Lowest sample count requested from GraphCalc, used whenever ActualWidth is under four
        /// pixels, as it is before layout when the width is 0.
        /// </summary>
        public const int MinPlotPoints = 4;

        /// <summary>
        /// Last array returned by GraphCalc.GetPlotValueArray; stays null until a GraphCalc is set
        /// and reports values.
        /// </summary>
        double[] plotPoints;
        readonly Polyline polyline;
        /// <summary>
        /// One collection is reused for every redraw: FillPolyline clears it and refills it.
        /// </summary>
        readonly PointCollection polylinePoints = new PointCollection();

        /// <summary>
        /// The change callback moves the GraphChanged subscription from the old calculator to the
        /// new one.
        /// </summary>
        public static readonly DependencyProperty GraphCalcProperty = DependencyProperty.Register("GraphCalc", typeof(DynTimeGraphCalc), typeof(DynTimePlot), new FrameworkPropertyMetadata(delegate(DependencyObject source, DependencyPropertyChangedEventArgs e) { ((DynTimePlot) source).OnGraphCalcChanged(e); }));

        public DynTimePlot() {
            polyline = new Polyline {
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap   = PenLineCap.Round,
                StrokeLineJoin     = PenLineJoin.Round,
                StrokeThickness    = 1.0
            };
            // Stroke follows PlotStroke and fill follows Foreground through bindings, so changing
            // either on this control recolours the shape without rebuilding its points.
            polyline.SetBinding(Shape.StrokeProperty, new Binding {
                Source = this,
                Path   = new PropertyPath(PlotStrokeProperty)
            });
            polyline.SetBinding(Shape.FillProperty, new Binding {
                Source = this,
                Path   = new PropertyPath(ForegroundProperty)
            });
            Content = polyline;
        }

        public DynTimeGraphCalc GraphCalc {
            get { return (DynTimeGraphCalc)GetValue(GraphCalcProperty); }
            set { SetValue(GraphCalcProperty, value); }
        }

        /// <summary>
        /// The old calculator is unhooked first so it can no longer trigger redraws. The sample
        /// count is set before values are pulled so that the first array matches the current width.
        /// When GraphCalc becomes null, UpdatePlotValues does nothing.
        /// </summary>
        void OnGraphCalcChanged(DependencyPropertyChangedEventArgs e) {
            DynTimeGraphCalc oldGraphCalc = e.OldValue as DynTimeGraphCalc;

            if(oldGraphCalc != null)
                oldGraphCalc.GraphChanged -= GraphCalc_GraphChanged;

            if(GraphCalc != null) {
                GraphCalc.GraphChanged += GraphCalc_GraphChanged;
                UpdateNumPlotPoints();
            }

            UpdatePlotValues();
        }

        int DesiredNumPlotPoints {
            // Example: a width of 250.7 gives 250 points, and a width of 2 gives 4.
            get { return (ActualWidth >= MinPlotPoints) ? (int)ActualWidth : MinPlotPoints; }
        }

        /// <summary>
        /// Only the requested sample count changes here; new values arrive through the calculator's
        /// GraphChanged event.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateNumPlotPoints();
        }

        void UpdateNumPlotPoints() {
            if(GraphCalc != null)
                GraphCalc.SetNumPoints(DesiredNumPlotPoints);
        }

        void GraphCalc_GraphChanged(object sender, System.EventArgs e) {
            UpdatePlotValues();
        }

        /// <summary>
        /// Nothing happens without a GraphCalc, so plotPoints keeps its last array.
        /// </summary>
        void UpdatePlotValues() {
            if(GraphCalc != null) {
                plotPoints = GraphCalc.GetPlotValueArray();
                UpdateLine(this, EventArgs.Empty);
            }
        }

        protected override bool DoUpdateLine() {
            FillPolyline();
            polyline.Points = polylinePoints;
            return true;
        }

        void FillPolyline() {
            polylinePoints.Clear();

            if(plotPoints == null || plotPoints.Length == 0)
                return;

            // Spacing spreads NumPoints samples across the full width. Example: a width of 200
            // with 201 points gives dx = 1.0, which puts the last sample at x = 200.
            double dx = ActualWidth / (GraphCalc.NumPoints-1);

            // Points 4 pixels outside the left, right and bottom edges close the shape under the
            // curve, so Fill paints the area below it and the line's ends fall outside the visible
            // area.
            polylinePoints.Add(new Point(-4, ActualHeight + 4));                       // Left Below
            polylinePoints.Add(new Point(-4, GetPlotValueScreenYOrdinate(plotPoints[0])));      // Left Above

            for (int i = 0; i < plotPoints.Length; i++)
                polylinePoints.Add(new Point(i * dx, GetPlotValueScreenYOrdinate(plotPoints[i])));

            polylinePoints.Add(new Point(ActualWidth + 4, GetPlotValueScreenYOrdinate(plotPoints[plotPoints.Length - 1])));   // Right Above
            polylinePoints.Add(new Point(ActualWidth + 4, ActualHeight + 4));                  // Right Below
        }

        /// <summary>
        /// Inverts and scales a value, then offsets it by half this control's StrokeThickness.
        /// Example: height 100 and thickness 2 map 0.25 to 100 × 0.75 + 1 = 76.
        /// </summary>
        double GetPlotValueScreenYOrdinate(double plotValue) {
            return ActualHeight * (1 - plotValue) + StrokeThickness / 2;
        }

        /// <summary>
        /// Unlike dx in FillPolyline, this divides the width by the array length and clamps the
        /// index to 0..length. Example: width 100, 4 values and index 2 give 50.
        /// </summary>
        double GetStandardIndexScreenXOrdinate(int index) {
            if(index < 0)
                return 0;

            if(plotPoints == null || plotPoints.Length == 0)
                return 0;

            int numPoints = plotPoints.Length;

            if(index > numPoints)
                index = numPoints;

            return ActualWidth / numPoints * index;
        }

        /// <summary>
        /// Only the x position is clamped; offset also indexes plotPoints directly, so it must lie
        /// inside the array.
        /// </summary>
        public override Point GetPointAt(int offset) {
            if(GraphCalc==null || plotPoints==null)
                return new Point(0, 0);
            return new Point(GetStandardIndexScreenXOrdinate(offset), GetPlotValueScreenYOrdinate(plotPoints[offset]));
        }

        public Point GetPointAt(PointId pointId) {
            if(GraphCalc == null)
                return new Point(0, 0);
            // Each marker takes its x position from the calculator's AttackPoint or ReleasePoint
            // through the same index-to-x mapping.
            switch(pointId) {
                case PointId.Attack:
                    // For a StartClosed plot the attack marker sits at the top and the release marker at
                    // the bottom; any other plot type swaps them.
                    return new Point(GetStandardIndexScreenXOrdinate(GraphCalc.AttackPoint),
                                     GraphCalc.PlotType==DynTimePlotType.StartClosed ? 0 : ActualHeight);
                case PointId.Release:
                    return new Point(GetStandardIndexScreenXOrdinate(GraphCalc.ReleasePoint),
                                     GraphCalc.PlotType == DynTimePlotType.StartClosed ? ActualHeight : 0);
                // Any value outside the two enum members is rejected.
                default: throw new ArgumentOutOfRangeException("pointId");
            }
        }

        /// <summary>
        /// Selects which marker GetPointAt(PointId) positions.
        /// </summary>
        public enum PointId {
            Attack,Release
        }
    }
}
