using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.WpfCustomControls.Utils;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Class that can plot the goal points on the screen using a block rendering.
    /// </summary>
    public class PlotLine : VisualContainer
    {
        private readonly List<Point> plot = new List<Point>();

        /// <summary>
        /// The thickness of the edge of the plot.
        /// </summary>
        private const double defaultStrokeThickness = 1d;

        /// <summary>
        /// The geometry container.
        /// </summary>
        private Geometry displayGeometry;

        /// <summary>
        /// The path geometry.
        /// </summary>
        private PathGeometry pathGeometry;

        /// <summary>
        /// The block break brush.
        /// </summary>
        private Brush fill;

        /// <summary>
        /// The drawing visual.
        /// </summary>
        private readonly DrawingVisual drawingVisual = new DrawingVisual();

        /// <summary>
        /// The dash style.
        /// </summary>
        private DashStyle dashStyle;

        /// <summary>
        /// The stroke pen.
        /// </summary>
        private Pen strokePen;

        /// <summary>
        /// The stroke thickness.
        /// </summary>
        private double strokeThickness = defaultStrokeThickness;

        /// <summary>
        /// The stroke.
        /// </summary>
        private Brush stroke = Brushes.White;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotLine"/> class.
        /// </summary>
        public PlotLine()
        {
            // The visual must be added before any redraw, since every setter renders into it.
            AddChild(drawingVisual);
            ComputePen();
            Focusable = false;
            IsEnabledChanged += PlotLine_IsEnabledChanged;
        }

        private void ComputePen()
        {
            // A new pen is built on every change, because the previous one may be frozen and cannot
            // be edited.
            strokePen = new Pen(stroke, strokeThickness)
            {
                EndLineCap = PenLineCap.Round,
                StartLineCap = PenLineCap.Round
            };
            if (dashStyle != null)
            {
                strokePen.DashStyle = dashStyle;
            }
            // Freezing lets WPF share the pen across renders without change tracking; once frozen,
            // any setting made after this line would throw.
            if (strokePen.CanFreeze)
            {
                strokePen.Freeze();
            }
        }

        /// <summary>
        /// Sets the fill.
        /// </summary>
        /// <param name="fill">The fill.</param>
        public void SetFill(Brush fill)
        {
            // A brush that cannot freeze is still used as it is; null clears the fill.
            if (fill != null && fill.CanFreeze)
            {
                fill.Freeze();
            }
            this.fill = fill;
            TryRedraw();
        }

        /// <summary>
        /// Sets the stroke.
        /// </summary>
        /// <param name="stroke">The stroke.</param>
        public void SetStroke(Brush stroke)
        {
            // Null is ignored, so the pen always has a brush and the previous stroke stays.
            if (stroke == null)
            {
                return;
            }
            if (stroke.CanFreeze)
            {
                stroke.Freeze();
            }
            this.stroke = stroke;
            ComputePen();
            TryRedraw();
        }

        /// <summary>
        /// Sets the stroke thickness.
        /// </summary>
        /// <param name="thickness">The thickness.</param>
        public void SetStrokeThickness(double thickness)
        {
            // No range check is made: zero or a negative thickness goes straight into the pen.
            strokeThickness = thickness;
            ComputePen();
            TryRedraw();
        }

        /// <summary>
        /// Sets the dash style.
        /// </summary>
        /// <param name="dashStyle">The dash style.</param>
        public void SetDashStyle(DashStyle dashStyle)
        {
            this.dashStyle = dashStyle;
            ComputePen();
            TryRedraw();
        }

        private void PlotLine_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TryRedraw();
        }

        /// <summary>
        /// Sets the new geometry. Returns if any visual changes need to be made.
        /// </summary>
        /// <param name="newPoints">The new points.</param>
        public void SetNewLineGeometry(List<Point> newPoints)
        {
            // The points are copied, so later changes to the caller's list do not alter the line
            // until the next call.
            plot.Clear();
            plot.AddRange(newPoints);
            ComputeGeometry();
            TryRedraw();
        }

        private void ComputeGeometry()
        {
            // Zero points give an empty figure, one point gives a start point with no segments,
            // and n points give one polyline of n-1 segments after the start point.
            Point[] points = plot.ToArray();
            var figure = new PathFigure();
            if (points.Length > 0)
            {
                figure.StartPoint = points[0];
                if (points.Length > 1)
                {
                    var polyPoints = new Point[points.Length - 1];
                    for(int s = 1; s < points.Length; s++)
                    {
                        polyPoints[s - 1] = points[s];
                    }
                    figure.Segments.Add(new PolyLineSegment(polyPoints, true));
                }
            }
            pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(figure);
            // EvenOdd decides which enclosed areas the fill covers where the line crosses itself.
            pathGeometry.FillRule = FillRule.EvenOdd;
            if (pathGeometry.CanFreeze)
            {
                pathGeometry.Freeze();
            }
        }

        private void TryRedraw()
        {
            // Before any geometry is set, or while disabled, Geometry.Empty is drawn, so the line
            // is cleared rather than left showing stale points.
            if (IsEnabled && (pathGeometry != null && pathGeometry.Bounds != Rect.Empty))
            {
                displayGeometry = pathGeometry;
            }
            else
            {
                displayGeometry = Geometry.Empty;
            }
            // The geometry's own bounds are passed along, so an empty geometry gives empty bounds.
            DrawingVisualUtils.RenderGeometry(drawingVisual, displayGeometry, fill, strokePen, displayGeometry.Bounds);
        }
    }
}
