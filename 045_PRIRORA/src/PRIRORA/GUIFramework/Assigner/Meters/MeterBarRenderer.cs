using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Independent UIElement (essentially a rectangle) which
    /// displays the loudness level of the parent meter. Can be
    /// set to emulate a bargraph meter.
    /// </summary>
    public class MeterBarRenderer : Control, IHandlesMeterBarUpdates         
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("MeterBarRenderer");
        private static readonly Brush DefaultBrush = Brushes.Black;

        private MaskDrawDirection drawDirection;
        private Brush currentMaskBrush; // the brush the mask is drawn with
        private Size meterSize;
        private double meterLevel;

        /// <summary>
        /// Constructor for this type.
        /// </summary>
        /// <param name="direction">The direction the display is being masked in.</param>
        public MeterBarRenderer(MaskDrawDirection direction)
        {
            drawDirection = direction;
            currentMaskBrush = DefaultBrush;
            Background = DefaultBrush;
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);    // don't anti-alias this rectangle
        }

        #region IHandlesMeterBarUpdates implementation
        /// <summary>
        /// This is called by the parent meter visual host in response to
        /// a changed meter level.
        /// </summary>
        /// <param name="newlevel">The new meter reading.</param>
        public void UpdateMeterBarLevel(double newlevel)
        {
            // Calls from any other thread are queued onto the owning dispatcher and return at
            // once, so the new level takes effect later.
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(() => UpdateMeterBarLevel(newlevel));
            }
            else
            {
                try
                {
                    meterLevel = newlevel;
                    InvalidateVisual();     // trigger OnRender()
                }
                catch(System.Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "UpdateMeterBarLevel: threw {0}", e);
                }
            }
        }


        /// <summary>
        /// This method is called by the parent meter visual host in response to
        /// a changed draw direction.
        /// </summary>
        /// <param name="direction">Enum providing the spatial drawing direction</param>
        public void UpdateDrawDirection(MaskDrawDirection direction)
        {
            // Unlike the other update methods, this one does not switch threads, so it has to be
            // called on the renderer's own thread.
            drawDirection = direction;
            InvalidateVisual();     // trigger OnRender()
        }


        /// <summary>
        /// This is called by the parent meter visual host in response to
        /// a new meter size
        /// </summary>
        /// <param name="width">New width in pixels.</param>
        /// <param name="height">New height in pixels</param>
        public void UpdateMeterBarDimensions(double width, double height)
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(() => UpdateMeterBarDimensions(width, height));
            }
            else
            {
                try
                {
                    // Negative sizes are ignored and the previous size is kept.
                    if(width >= 0 && height >= 0)
                    {
                        meterSize = new Size(width, height);
                        InvalidateVisual();
                    }
                }
                catch(System.Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "UpdateMeterBarDimensions: threw {0}", e);
                }
            }
        }

        /// <summary>
        /// This method is called by the parent meter visual host in response
        /// to a change in mask color. The color changes when the number of
        /// meter bar segments which are on is changed. Different bar segment
        /// colors map to their relevant loudness scale (by meter type).
        /// This number of bar segments on does not always relate to the loudness
        /// of the signal.
        /// </summary>
        /// <param name="maskBrush">The Brush which describes the mask colour.</param>
        public void UpdateBarMaskBrush(Brush maskBrush)
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(() => UpdateBarMaskBrush(maskBrush));
            }
            else
            {
                try
                {
                    // A frozen brush can be read from any thread. An unfrozen one is copied frozen
                    // before it is stored.
                    if(!maskBrush.IsFrozen)
                    {
                        maskBrush = (Brush)maskBrush.GetAsFrozen();
                    }
                    currentMaskBrush = maskBrush;
                    InvalidateVisual();         // trigger OnRender()
                }
                catch(System.Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "UpdateBarMaskBrush: threw {0}", e);
                }
            }
        }

        /// <summary>
        /// Update the background brush colour at runtime.
        /// </summary>
        /// <param name="newBrush">The Brush which describes the background colour.</param>
        public void UpdateBarBgndBrush(Brush newBrush)
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(() => UpdateBarBgndBrush(newBrush));
            }
            else
            {
                try
                {
                    if(!newBrush.IsFrozen)
                    {
                        newBrush = (Brush)newBrush.GetAsFrozen();
                    }
                    Background = newBrush;
                    InvalidateVisual();         // trigger OnRender()
                }
                catch(System.Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "UpdateBarMaskBrush: threw {0}", e);
                }
            }
        }
        #endregion

        /// <summary>
        /// Overriding virtual method which is called by the UI thenin response to InvalidateVisual().
        /// This method is actually called when the window is first put on the screen, too.
        /// </summary>
        /// <param name="dc">The drawing context to draw to.</param>
        protected override void OnRender(DrawingContext dc)
        {
            // The background fills the whole area first, and the mask is drawn over it. Reversing
            // the order would hide the mask.
            dc.DrawRectangle(Background, null, new Rect(meterSize));     // background
            dc.DrawRectangle(currentMaskBrush, null, GetMaskRect());     // mask
        }

        /// <summary>
        /// Called when the visual needs to be re-drawn. 
        /// </summary>
        /// <returns>The region of the rectangle which should be unmasked based on 
        /// current settings such as meter size, draw direction and meter level.</returns>
        private Rect GetMaskRect()
        {
            // meterLevel is in pixels along the draw direction. The mask covers whatever the level
            // does not reach.
            Size unmaskSize = new Size(meterSize.Width, meterSize.Height);       // initialize to full size

            if(drawDirection == MaskDrawDirection.LeftToRight || drawDirection == MaskDrawDirection.RightToLeft)
            {
                // The mask size is clamped at 0 so a level larger than the meter gives an empty
                // mask, not a negative size.
                var width = unmaskSize.Width - meterLevel;
                unmaskSize.Width = width >= 0 ? width : 0;
            }
            else
            {
                var height = unmaskSize.Height - meterLevel;
                unmaskSize.Height = height >= 0 ? height : 0;
            }

            // For example, with height 100, level 30 and BottomToTop, the mask is 70 high starting
            // at y = 30. It covers the top and leaves the bottom 30 px showing the background.
            var yBase = drawDirection == MaskDrawDirection.BottomToTop ? meterSize.Height - unmaskSize.Height : 0;
            var xBase = drawDirection == MaskDrawDirection.RightToLeft ? meterSize.Width - unmaskSize.Width : 0;

            return new Rect(new Point(xBase, yBase), unmaskSize);
        }
    }
}
