using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// This class provides resources associated with the diagnostic events in <see cref="DiagnosticEvent{TEventParameterId}"/>.
    /// </summary>
    public static class DiagnosticEventResources
    {
        /// <summary>
        /// Severity trace source used for diagnostic events in <see cref="DiagnosticEvent{TEventParameterId}"/>.
        /// </summary>
        public static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("TempestDante.IODevice.DiagnosticEvent",
            SourceLevels.Information);
    }
}
