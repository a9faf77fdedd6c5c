/*
 * A Canvas subclass that times each measure and arrange pass and writes how long it took, with the
 * element's Name, to an information-level trace source. Other than that, layout is left entirely
 * to the base Canvas.
 */
using System.Diagnostics;
using System.Windows;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils.HelperClasses.DebugPanels {
    public class Canvas : System.Windows.Controls.Canvas {
        public Canvas() : base() {
        }

        /// <summary>
        /// Static, so every instance of this Canvas logs through this one source.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DebugCanvas", SourceLevels.Information);

        protected override Size MeasureOverride(Size constraint) {
            int start = System.Environment.TickCount;

            Size result = base.MeasureOverride(constraint);

            // The base measure also measures the child elements, so this figure includes their
            // time. It is in whole milliseconds.
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("MeasureOverride on Canvas '{0}' took {1}ms", this.Name, System.Environment.TickCount - start));

            return result;
        }

        protected override Size ArrangeOverride(Size arrangeSize) {
            int start = System.Environment.TickCount;

            Size result = base.ArrangeOverride(arrangeSize);

            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("ArrangeOverride on Canvas '{0}' took {1}ms", this.Name, System.Environment.TickCount - start));

            return result;
        }
    }
}
