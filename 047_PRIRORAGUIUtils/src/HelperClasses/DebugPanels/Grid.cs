/*
 * A Grid subclass that logs how long each measure and arrange pass takes, in milliseconds and with
 * the grid's Name, then returns the base result unchanged.
 */
using System.Diagnostics;
using System.Windows;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils.HelperClasses.DebugPanels {
    public class Grid : System.Windows.Controls.Grid {
        public Grid() : base() {
        }

        /// <summary>
        /// Shared by all instances of this Grid, so their timings appear under one source name.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DebugGrid", SourceLevels.Information);

        protected override Size MeasureOverride(Size constraint) {
            int start = System.Environment.TickCount;

            Size result = base.MeasureOverride(constraint);

            // The measured time covers the base Grid's own work together with its children's
            // measure calls.
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("MeasureOverride on Grid '{0}' took {1}ms", this.Name, System.Environment.TickCount - start));

            return result;
        }

        protected override Size ArrangeOverride(Size arrangeSize) {
            int start = System.Environment.TickCount;

            Size result = base.ArrangeOverride(arrangeSize);

            // Arrange timing also includes arranging every child.
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("ArrangeOverride on Grid '{0}' took {1}ms", this.Name, System.Environment.TickCount - start));

            return result;
        }
    }
}
