/*
 * Holds a shared severity trace source named for the metering namespace.
 */
namespace TempestDante.Metering
{
    internal static class Logging
    {
        public static readonly PRIRORA.Severity.SeverityTraceSource Log = new PRIRORA.Severity.SeverityTraceSource("TempestDante.Metering");
    }
}
