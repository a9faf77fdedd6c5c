/*
 * Shares one severity-aware trace source named for this implementation namespace.
 */
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.WelveZo.Implementation
{
    public static class Tracing
    {
        public static readonly TraceSource TraceSource = new SeverityTraceSource("WelveZo.Implementation");
    }
}
