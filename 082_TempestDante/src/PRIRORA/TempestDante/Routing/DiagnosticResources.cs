namespace PRIRORA.TempestDante.Routing
{
    using System.Diagnostics;
    using PRIRORA.Severity;

    /// <summary>
    /// Resources used in diagnostic services.
    /// </summary>
    public static class DiagnosticResources
    {
        /// <summary>
        /// Trace source for TempestDante.Routing.
        /// </summary>
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("TempestDante.Routing", SourceLevels.Information);
    }
}
