/*
 * Draws a three-part traffic-light meter by splitting the meter area into equal thirds for the
 * closed, transition and open states, each filled with its own brush at its own opacity. Update
 * methods store the new orientation, size, brushes or opacities, recompute the rectangles when
 * geometry changes, and call InvalidateVisual so that OnRender draws the stored state. In
 * horizontal layout the order is closed, transition, open from left to right; in vertical layout
 * open is on top and closed is at the bottom.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
    public class TrafficLightMeterRenderer : Control, IHandlesTrafficLightMeterUpdates
    {
        private readonly RectangleInfo closedRectangle = new RectangleInfo();
        private readonly RectangleInfo transitionRectangle = new RectangleInfo();
        private readonly RectangleInfo openRectangle = new RectangleInfo();
        private Orientation orientation;
        private Size meterSize;

        public TrafficLightMeterRenderer()
        {
            // Aliased edges keep the borders between adjacent thirds sharp instead of
            // anti-aliased.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            // Vertical is the starting layout; because meterSize is still zero, every rectangle
            // stays empty until UpdateMeterDimensions runs.
            orientation = Orientation.Vertical;
        }

        #region Implementation of IHandlesTrafficLightMeterUpdates

        public void UpdateOrientation(Orientation meterOrientation)
        {
            // Skipping an unchanged orientation avoids a needless layout recompute and redraw.
            if (orientation != meterOrientation)
            {
                orientation = meterOrientation;
                UpdateRectangles();
            }
        }

        public void UpdateMeterDimensions(double width, double height)
        {
            // Negative sizes are ignored and the previous size is kept; zero is accepted and
            // yields empty rectangles.
            if (width >= 0 && height >= 0)
            {
                meterSize = new Size(width, height);
                UpdateRectangles();
            }
        }

        public void UpdateRectangleBrushes(Brush closedBrush, Brush transitionBrush, Brush openBrush)
        {
            // CloneCurrentValue stores a snapshot, so later changes to the caller's brushes do not
            // alter what is drawn until this method is called again.
            closedRectangle.RenderBrush = closedBrush.CloneCurrentValue();
            transitionRectangle.RenderBrush = transitionBrush.CloneCurrentValue();
            openRectangle.RenderBrush = openBrush.CloneCurrentValue();
            InvalidateVisual();
        }

        public void UpdateRectangleOpacities(double closedOpacity, double transitionOpacity, double openOpacity)
        {
            // Opacities start at 0 in each RectangleInfo, so nothing is visible until this method
            // is first called.
            closedRectangle.Opacity = closedOpacity;
            transitionRectangle.Opacity = transitionOpacity;
            openRectangle.Opacity = openOpacity;
            InvalidateVisual();
        }

        #endregion

        protected override void OnRender(DrawingContext dc)
        {
            // Each PushOpacity is popped before the next rectangle so that the opacity applies to
            // that rectangle alone; the null pen means no outline is drawn.
            dc.PushOpacity(closedRectangle.Opacity);
            dc.DrawRectangle(closedRectangle.RenderBrush, null, closedRectangle.Rectangle);
            dc.Pop();
            dc.PushOpacity(transitionRectangle.Opacity);
            dc.DrawRectangle(transitionRectangle.RenderBrush, null, transitionRectangle.Rectangle);
            dc.Pop();
            dc.PushOpacity(openRectangle.Opacity);
            dc.DrawRectangle(openRectangle.RenderBrush, null, openRectangle.Rectangle);
            dc.Pop();
        }

        /// <summary>
        /// Places the three rectangles edge to edge along the orientation axis; for example, a
        /// vertical 30 x 90 meter gives 30 x 30 rectangles with open at y 0, transition at y 30 and
        /// closed at y 60.
        /// </summary>
        private void UpdateRectangles()
        {
            if (orientation == Orientation.Horizontal)
            {
                var xpos = 0.0;
                var windowWidth = meterSize.Width / 3;
                closedRectangle.Rectangle = new Rect(new Point(xpos, 0), GetRectangleSize());
                xpos += windowWidth;
                transitionRectangle.Rectangle = new Rect(new Point(xpos, 0), GetRectangleSize());
                xpos += windowWidth;
                openRectangle.Rectangle = new Rect(new Point(xpos, 0), GetRectangleSize());
            }
            else
            {
                var ypos = 0.0;
                var windowHeight = meterSize.Height / 3;
                openRectangle.Rectangle = new Rect(new Point(0, ypos), GetRectangleSize());
                ypos += windowHeight;
                transitionRectangle.Rectangle = new Rect(new Point(0, ypos), GetRectangleSize());
                ypos += windowHeight;
                closedRectangle.Rectangle = new Rect(new Point(0, ypos), GetRectangleSize());
            }

            InvalidateVisual();
        }

        private Size GetRectangleSize()
        {
            // Uses one third of the length along the orientation axis and the full extent across
            // it, matching the step used in UpdateRectangles.
            return orientation == Orientation.Horizontal ? new Size(meterSize.Width / 3, meterSize.Height) : new Size(meterSize.Width, meterSize.Height / 3);
        }

        /// <summary>
        /// Holds mutable drawing state for one rectangle: the brush (Aqua until set), the bounds
        /// (empty until laid out) and the opacity (0 until set).
        /// </summary>
        private class RectangleInfo
        {
            private Brush renderBrush;
            private Rect rectangle;
            private double opacity;

            public RectangleInfo()
            {
                RenderBrush = Brushes.Aqua;
                Rectangle = new Rect(0, 0, 0, 0);
            }

            public Brush RenderBrush
            {
                get => renderBrush;
                set => renderBrush = value;
            }

            public Rect Rectangle
            {
                get => rectangle;
                set => rectangle = value;
            }

            public double Opacity
            {
                get => opacity;
                set => opacity = value;
            }
        }
    }
}
