/*
 * Draws PlotPoints as small dots, treating the list as a ring buffer whose oldest entry sits at
 * OldestPointIndex. OnRender walks every point once, starting from the oldest and wrapping to
 * zero, and splits the walk into quarters. Older points get darker, larger dots; the newest
 * quarter gets the brightest, smallest ones. All instances share four frozen brushes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Threading;

namespace PRIRORA.WpfCustomControls {
    public class LissajousPlot : FrameworkElement {
        private static readonly Brush[] s_brushes;
        /// <summary>
        /// A point with either coordinate equal to this value is not drawn, but it still counts
        /// toward its position in the walk.
        /// </summary>
        private const float IgnorePoint = 999999;

        static LissajousPlot() {
            s_brushes = new Brush[4];
            s_brushes[0] = new SolidColorBrush(Color.FromRgb(39, 78, 0));
            s_brushes[1] = new SolidColorBrush(Color.FromRgb(49, 99, 0));
            s_brushes[2] = new SolidColorBrush(Color.FromRgb(64, 129, 0));
            s_brushes[3] = new SolidColorBrush(Color.FromRgb(124, 249, 0));
            s_brushes[0].Freeze();
            s_brushes[1].Freeze();
            s_brushes[2].Freeze();
            s_brushes[3].Freeze();
        }

        public LissajousPlot() {
            PlotPoints = new List<Point>();
        }

        public List<Point> PlotPoints { get; set; }

        public int OldestPointIndex { get; set; }

        protected override void OnRender(DrawingContext dc) {
            int index = OldestPointIndex;
            // Quarter boundaries by walk position: with 8 points the stops are 2, 4 and 6, so x
            // 0–1 use the darkest brush at radius 1.25 and x 6–7 the brightest at radius 0.8.
            double stop1 = PlotPoints.Count * .25;
            double stop2 = PlotPoints.Count * .5;
            double stop3 = PlotPoints.Count * .75;
            for (int x = 0; x < PlotPoints.Count; x++) {
                // Wrapping here lets the walk start mid-list and continue from zero; an
                // OldestPointIndex at or past Count starts the walk at zero.
                if (index >= PlotPoints.Count) {
                    index = 0;
                }
                if (!PlotPoints[index].X.Equals(IgnorePoint) &&
                    !PlotPoints[index].Y.Equals(IgnorePoint)) {
                    Brush brush;
                    double radius;
                    if (x < stop1) {
                        brush = s_brushes[0];
                        radius = 1.25;
                    }
                    else if (x < stop2) {
                        brush = s_brushes[1];
                        radius = 1.1;
                    }
                    else if (x < stop3) {
                        brush = s_brushes[2];
                        radius = .95;
                    }
                    else {
                        brush = s_brushes[3];
                        radius = .8;
                    }
                    dc.DrawEllipse(brush, null, PlotPoints[index], radius, radius);
                }
                index++;
            }
        }
    }
}
