/*
 * Supplies one shared severity trace source named for the metering namespace.
 */
using PRIRORA.Severity;

namespace TempestDante.Metering
{
    internal static class Logging
    {
        public static readonly SeverityTraceSource Log = new SeverityTraceSource("TempestDante.Metering");
    }
}
