/*
 * Holds one shared trace source named "EnumToSwitch", exposed read-only through Trace.
 */
using PRIRORA.Severity;

namespace Assigner {
    internal static class ConnectionCollection {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("EnumToSwitch");
        public static SeverityTraceSource Trace { get { return trace; } }
    }
}
