/*
 * Draws a one-pixel-high horizontal line across a meter to mark the peak-hold level. Each setter
 * for the level, size and brush re-posts itself to the control's Dispatcher when called from
 * another thread. It then stores the value and calls InvalidateVisual, so OnRender redraws with
 * the latest state. Exceptions raised on the dispatcher side are traced, not thrown. The level is
 * read as a distance in pixels up from the bottom of the meter.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class PeakHoldRenderer : Control, IHandlesMeterPeakHoldUpdates
    {
        private const double LineThickness = 1.0; // thickness is hardcoded (not general use)
        private static SeverityTraceSource trace =
            new SeverityTraceSource("PeakHoldRenderer");

        private double currentPeakHoldLevel;
        /// <summary>
        /// White and a zero size until the update methods supply values, so the line has zero width
        /// until UpdatePeakHoldDimensions runs.
        /// </summary>
        private Brush lineBrush = Brushes.White;
        private Size meterSize = new Size(0.0, 0.0); // how big the window is

        public PeakHoldRenderer()
        {
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased); // don't anti-alias this rectangle
        }

        #region IHandlesMeterPeakHoldUpdates

        public void UpdatePeakHoldLevel(double peakHoldLevel)
        {
            // BeginInvoke is asynchronous, so a call from another thread returns before the value
            // is stored.
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(() => { UpdatePeakHoldLevel(peakHoldLevel); });
            }
            else
            {
                try
                {
                    currentPeakHoldLevel = peakHoldLevel;
                    InvalidateVisual();
                }
                catch(System.Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "UpdatePeakHoldLevel threw {0}", e);
                }
            }
        }

        public void UpdatePeakHoldDimensions(double width, double height)
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(() => { UpdatePeakHoldDimensions(width, height); });
            }
            else
            {
                try
                {
                    // Negative dimensions are ignored and the previous size is kept, since
                    // constructing a Size with a negative value throws.
                    if(height >= 0.0 && width >= 0.0)
                    {
                        meterSize = new Size(width, height);
                        InvalidateVisual();
                    }
                }
                catch(System.Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "UpdatePeakHoldDimensions threw {0}", e);
                }
            }
        }

        public void UpdatePeakHoldLineBrush(Brush brush)
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(() => { UpdatePeakHoldLineBrush(brush); });
            }
            else
            {
                try
                {
                    lineBrush = brush;
                    InvalidateVisual();
                }
                catch(System.Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "UpdatePeakHoldLineBrush threw {0}", e);
                }
            }
        }

        #endregion

        protected override void OnRender(DrawingContext dc)
        {
            // Example: with a 100-pixel-high meter and a level of 30, the line's top edge is at y
            // = 70 and it extends one pixel down. A level greater than the height gives a negative
            // y, which places the line above the control.
            var point = new Point(0, meterSize.Height - currentPeakHoldLevel); // parameters for drawing rectangle
            var size = new Size(meterSize.Width, LineThickness);
            dc.DrawRectangle(lineBrush, null, new Rect(point, size));
        }
    }
}
