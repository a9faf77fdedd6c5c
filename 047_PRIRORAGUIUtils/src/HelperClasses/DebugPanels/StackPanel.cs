/*
 * A StackPanel subclass that wraps the base measure and arrange passes with TickCount timing and
 * writes each elapsed time, tagged with the panel's Name, to a trace source. This leaves layout
 * behaviour itself unchanged.
 */
using System.Diagnostics;
using System.Windows;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils.HelperClasses.DebugPanels {
    public class StackPanel : System.Windows.Controls.StackPanel {
        public StackPanel() : base() {
        }

        /// <summary>
        /// Static, so all instances of this StackPanel share this one source.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DebugStackPanel", SourceLevels.Information);

        protected override Size MeasureOverride(Size constraint) {
            int start = System.Environment.TickCount;

            Size result = base.MeasureOverride(constraint);

            // The time includes measuring the child elements. TickCount is in whole milliseconds,
            // so fast passes can report 0ms.
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("MeasureOverride on StackPanel '{0}' took {1}ms", this.Name, System.Environment.TickCount - start));

            return result;
        }

        protected override Size ArrangeOverride(Size arrangeSize) {
            int start = System.Environment.TickCount;

            Size result = base.ArrangeOverride(arrangeSize);

            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("ArrangeOverride on StackPanel '{0}' took {1}ms", this.Name, System.Environment.TickCount - start));

            return result;
        }
    }
}
