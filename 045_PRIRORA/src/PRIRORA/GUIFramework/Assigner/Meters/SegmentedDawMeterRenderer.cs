using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Displays a daw-style meter that can be positioned in design time to offer greater versatility
    /// </summary>
    public class SegmentedDawMeterRenderer : Control, IHandlesSegmentedDawMeterUpdates
    {
        /// <summary>
        /// Gap in pixels left on every side of each segment until UpdateSegmentMargin supplies
        /// another thickness.
        /// </summary>
        private const double DefaultSegmentMargin = 1;

        #region fields
        private static SeverityTraceSource sTrace = new SeverityTraceSource("SegmentedDawMeterRenderer");
        private readonly int myNumMeterSegments;
        private readonly SegmentLed[] mySegmentLeds;
        private Size meterDimensions = new Size(0, 0);
        private Thickness segmentMargins = new Thickness(DefaultSegmentMargin);
        #endregion fields

        public SegmentedDawMeterRenderer(int numMeterSegments)
        {
            // Aliased edges keep the segment rectangles on whole pixels, so neighbouring LEDs do
            // not blur into each other across the gaps.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);

            this.myNumMeterSegments = numMeterSegments;
            // The segment count is fixed here; every later brush or state array must have exactly
            // this length or it is rejected.
            mySegmentLeds = new SegmentLed[myNumMeterSegments];

            for (var i = 0; i < myNumMeterSegments; i++)
            {
                // Segments start gray when on and transparent when off, and all have an empty
                // rectangle until dimensions are known.
                mySegmentLeds[i] = new SegmentLed(i, Brushes.Gray, Brushes.Transparent);
            }
        }

        #region UpdateSegmentBrushes

        public void UpdateSegmentBrushes(Brush[] segmentBrushes, Brush backgroundBrush)
        {
            // Calls from other threads are re-queued on the display thread and return at once, so
            // the change lands later, not when this returns.
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                    (Action)(() => UpdateSegmentBrushes(segmentBrushes, backgroundBrush)));
                return;
            }

            // Failures are traced and swallowed, so a caller never sees an exception and a
            // rejected array leaves the brushes unchanged.
            try 
            {
                if(segmentBrushes.Length == myNumMeterSegments)
                { 
                    for(int i = 0; i < segmentBrushes.Length; i++)
                    {
                        mySegmentLeds[i].OnBrush = segmentBrushes[i];
                        mySegmentLeds[i].OffBrush = backgroundBrush;
                    }

                    // New brushes alone would not repaint, so the layout pass also serves to
                    // invalidate the visual.
                    UpdateLedRectangles();
                }
                else
                {
                    throw new InvalidOperationException("Brush array length must match the expected number of meter segments.");
                }
            }
            catch(Exception e)
            {
                sTrace.TraceEvent(TraceEventType.Error, 0, "UpdateSegmentBrushes threw {0}", e);
            }
        }

        #endregion

        #region UpdateSegmentLedStates

        public void UpdateSegmentLedStates(bool[] segmentStates)
        {
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                    (Action)(() => UpdateSegmentLedStates(segmentStates)));
                return;
            }

            try
            {
                // A mismatched array is rejected whole rather than partially applied, leaving
                // every segment in its previous on/off state.
                if (segmentStates.Length == myNumMeterSegments)
                {
                    for (int i = 0; i < mySegmentLeds.Length; i++)
                    {
                        mySegmentLeds[i].IsOn = segmentStates[i];
                    }

                    // Only the fill brush depends on the state, so a repaint is enough and the
                    // rectangles are not recomputed.
                    InvalidateVisual();
                }
                else
                {
                    throw new InvalidOperationException("Segment state array length must match the expected number of meter segments.");
                }
            }
            catch(Exception e)
            {
                sTrace.TraceEvent(TraceEventType.Error, 0, "UpdateSegmentLedStates threw {0}", e);
            }
        }

        #endregion

        #region UpdateSegmentMargin

        public void UpdateSegmentMargin(Thickness thickness)
        {
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                    (Action)(() => UpdateSegmentMargin(thickness)));
                return;
            }

            try
            {
                this.segmentMargins = thickness;
                UpdateLedRectangles();
            }
            catch (Exception e)
            {
                sTrace.TraceEvent(TraceEventType.Error, 0, "UpdateSegmentSpacing threw {0}", e);
            }
        }

        #endregion UpdateSegmentMargin

        #region UpdateMeterDimensions

        /// <summary>
        /// Set the meter dimensions
        /// </summary>
        /// <param name="width">Width in pixels</param>
        /// <param name="height">Height in number of pixels</param>
        public void UpdateMeterDimensions(double width, double height)
        {
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(() => UpdateMeterDimensions(width, height));

                return;
            }

            try
            {
                // Negative sizes are ignored and the previous dimensions kept.
                if (width >= 0 && height >= 0)
                {
                    meterDimensions = new Size(width, height);
                    UpdateLedRectangles();
                }
            }
            catch(Exception e)
            {
                sTrace.TraceEvent(TraceEventType.Error, 0, "UpdateMeterDimensions threw {0}", e);
            }
        }
        #endregion UpdateMeterDimensions

        #region Format managability

        /// <summary>
        /// Set the led rectangles and margins to fit the latest designated size
        /// </summary>
        private void UpdateLedRectangles()
        {
            // Every segment's rectangle depends on the shared size, margins and segment count, so
            // all are recomputed together.
            foreach (var led in mySegmentLeds)
            {
                UpdateLedRectangle(led);
            }

            InvalidateVisual();
        }

        private void UpdateLedRectangle(SegmentLed signalBar)
        {
            // Until dimensions are set the rectangles stay empty; this also avoids laying out
            // against a zero height.
            if (this.meterDimensions == new Size(0, 0))
            {
                return;
            }

            int numSegments = this.mySegmentLeds.Length;
            double width = this.meterDimensions.Width - segmentMargins.Left - segmentMargins.Right;       // width of signal bar
            // Each segment gets an equal slice of the height minus its own top and bottom margin;
            // e.g. height 100, 10 segments, margin 1 gives slices of (100 - 10*2)/10 = 8 pixels.
            double height = (this.meterDimensions.Height - numSegments * (segmentMargins.Top + segmentMargins.Bottom)) / numSegments;
            // Segment i starts at i slice-heights plus its top margin, so index 0 is the top row;
            // with the numbers above segment 3 starts at 10*3 + 1 = 31.
            double top = (this.meterDimensions.Height / numSegments) * (signalBar.Index) + segmentMargins.Top;
            // Margins larger than the available space would give negative sizes, which Rect
            // rejects, so they are clamped to zero.
            if(height < 0)
            {
                height = 0;
            }
            if(width < 0)
            {
                width = 0;
            }
            // set led
            Size ledSize = new Size(width, height);
            Point ledLocation = new Point(this.segmentMargins.Left, top);
            signalBar.RenderRectangle = new Rect(ledLocation, ledSize);
        }

        #endregion Format Management

        #region Draw

        protected override void OnRender(DrawingContext dc)
        {
            foreach(var segmentLed in mySegmentLeds)
            {
                // No pen is passed, so each segment is a plain filled rectangle with no outline.
                dc.DrawRectangle(segmentLed.FillBrush, null, segmentLed.RenderRectangle);
            }
        }

        #endregion Draw

        /// <summary>
        /// Record of a single segment of an LED meter - for performance reasons it's a mutable reference type
        /// </summary>
        private class SegmentLed
        {
            private readonly int index;
            
            /// <summary>
            /// Link to the UI rendering rectangle - can be thought of as rows like: 
            /// R0
            /// R1
            /// R2
            /// R3
            /// R4
            /// R5
            /// R6
            /// R7
            /// </summary>
            private Rect renderRectangle;

            /// <summary>
            /// Brushes to show when state is on or off
            /// </summary>
            private Brush onBrush;
            /// <summary>
            /// Brushes to show when state is on or off
            /// </summary>
            private Brush offBrush;

            /// <summary>
            /// Whether led is on or off
            /// </summary>
            private bool ledOnOffState;

            #region Constructor
            /// <summary>
            /// Initialize an empty meter segment LED
            /// </summary>
            /// <param name="index"></param>
            public SegmentLed(int index, Brush onBrush, Brush offBrush)
            {
                this.index = index;
                this.OnBrush = onBrush;
                this.OffBrush = offBrush;
                this.RenderRectangle = new Rect(new Size(0,0));
            }
            #endregion Constructor

            #region Properties

            public int Index => this.index;

            /// <summary>
            /// Rectangle to draw
            /// </summary>
            public Rect RenderRectangle
            {
                get { return renderRectangle; }
                set { renderRectangle = value; }
            }

            /// <summary>
            /// The brush to use when the "on" state is active
            /// </summary>
            public Brush OnBrush
            {
                get { return onBrush; }
                set { onBrush = value; }
            }

            /// <summary>
            /// The brush to use when the "on" state is inactive
            /// </summary>
            public Brush OffBrush
            {
                get { return offBrush; }
                set { offBrush = value; }
            }

            /// <summary>
            /// Whether this segment is on or off
            /// </summary>
            public bool IsOn
            {
                get { return ledOnOffState; }
                set { ledOnOffState = value; }
            }

            /// <summary>
            /// Gets the fill brush to use for rendering
            /// </summary>
            public Brush FillBrush
            {
                get
                {
                    // A null brush here simply draws nothing for that segment.
                    return IsOn ? OnBrush : OffBrush;
                }
            }

            #endregion Properties
        }
    }
}
